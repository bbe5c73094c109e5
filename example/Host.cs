/*
 * The host's part, which the game, the mod loader and the engine play in a real run: the game
 * fills its resources and starts, the loader adds the plug-in to a GameObject of its own, a body
 * spawns, and the engine runs frames, here through the stand-ins in stubs/.
 */
using RoR2;
using SandevistanMod;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
    public const float Step = 1f / 60f;

    public static SandevistanPlugin Boot()
    {
        LegacyResourcesAPI.assets["Shaders/Deferred/HGStandard"] = new Shader("HGStandard");
        GameObject game = new GameObject("RoR2Application");
        Object.DontDestroyOnLoad(game);
        game.AddComponent<RoR2Application>();

        GameObject loader = new GameObject("BepInEx_Manager");
        Object.DontDestroyOnLoad(loader);
        return loader.AddComponent<SandevistanPlugin>();
    }

    /// <summary>A body whose model holds one skinned mesh, owned by a master; a player's when asked.</summary>
    public static CharacterBody SpawnBody(string name, bool player)
    {
        GameObject masterObject = new GameObject(name + "Master");
        if (player) masterObject.AddComponent<PlayerCharacterMasterController>();

        GameObject bodyObject = new GameObject(name + "Body");
        bodyObject.AddComponent<HealthComponent>();
        GameObject model = new GameObject("mdl" + name);
        model.transform.SetParent(bodyObject.transform, false);
        model.transform.localPosition = new Vector3(0f, 1f, 0f);
        GameObject skin = new GameObject(name + "Mesh");
        skin.transform.SetParent(model.transform, false);
        SkinnedMeshRenderer renderer = skin.AddComponent<SkinnedMeshRenderer>();
        renderer.sharedMesh = new Mesh { name = name, vertices = new[] { Vector3.zero, Vector3.one } };
        renderer.bones = new[] { model.transform };
        bodyObject.AddComponent<ModelLocator>().modelTransform = model.transform;

        CharacterBody body = bodyObject.AddComponent<CharacterBody>();
        body.master = masterObject.AddComponent<CharacterMaster>();
        body.isPlayerControlled = player;
        return body;
    }

    /// <summary>One frame: the body, if any, runs along x at its move speed.</summary>
    public static void Frame(CharacterBody body, params KeyCode[] keys)
    {
        if (body != null) body.transform.position += new Vector3(body.moveSpeed * Step, 0f, 0f);
        Engine.RunFrame(Step, keys);
    }

    public static void Run(float seconds, CharacterBody body)
    {
        for (int i = 0; i < seconds / Step; i++) Frame(body);
    }
}

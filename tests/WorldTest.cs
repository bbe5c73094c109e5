/*
 * Shared base for the tests, with the test runner's parallel runs turned off. Its constructor
 * clears the world, the config file, the loaded assets and the static manager state before each
 * test.
 */
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;
using M = SandevistanMod.SandevistanGlobalManager;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The code keeps static state, so each test starts from an empty world and no config file.</summary>
public abstract class WorldTest
{
    protected const string ConfigPath = "BepInEx/config/com.torsania.sandevistan.cfg";

    protected WorldTest()
    {
        Engine.DestroyAll();
        if (File.Exists(ConfigPath)) File.Delete(ConfigPath);
        LegacyResourcesAPI.assets.Clear();
        M.CachedGhostShader = null;
        M.ManualActiveTimer = 0f;
        M.IsSandevistanCurrentlyActive = false;
        Util.playedSounds.Clear();
    }

    /// <summary>
    /// Boots, spawns a Commando body, and runs one frame so the body has started before the test
    /// acts on it.
    /// </summary>
    protected static CharacterBody BootWithPlayer()
    {
        Host.Boot();
        CharacterBody body = Host.SpawnBody("Commando", true);
        Host.Frame(body);
        return body;
    }

    /// <summary>
    /// Returns the items that GUI recorded as drawn with the given kind.
    /// </summary>
    protected static GUIItem[] Drawn(string kind) => GUI.drawn.Where(item => item.kind == kind).ToArray();
}

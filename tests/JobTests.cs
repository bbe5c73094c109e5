/*
 * Tests that boot the plug-in through Host, advance frames with Host.Frame and Host.Run, and check
 * what it produces. They cover the manager, per-body controllers, speed and manual activation,
 * ghosts, palettes, the F6 menu and the screen border. Most tests start from BootWithPlayer, so a
 * Commando body has already had one frame. Static settings changed inside a test carry into later
 * frames of that test.
 */
using System;
using System.IO;
using System.Linq;
using RoR2;
using SandevistanMod;
using UnityEngine;
using Xunit;
using M = SandevistanMod.SandevistanGlobalManager;
using Object = UnityEngine.Object;

/// <summary>One test for each thing the plug-in does, run as the host runs the plug-in.</summary>
public class JobTests : WorldTest
{
    [Fact]
    public void LoadingBindsTheConfigLogsAndKeepsOneManagerAcrossScenes()
    {
        // Console output is captured around Boot only, and the finally block restores it even if
        // Boot throws.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { Host.Boot(); } finally { Console.SetOut(console); }

        Assert.Contains("Sandevistan Cyberware Effect v1.3.1 loaded! Press [F6] for settings or [V] to test.", log.ToString());
        Assert.Contains("ManualActivationKey = V", File.ReadAllText(ConfigPath));
        SandevistanGlobalManager manager = Object.FindObjectsOfType<SandevistanGlobalManager>().Single();
        // After a scene load and one frame there is still exactly one manager, and it is the same
        // instance.
        Engine.LoadScene();
        Host.Frame(null);
        Assert.Same(manager, Object.FindObjectsOfType<SandevistanGlobalManager>().Single());
    }

    [Fact]
    public void AStartedPlayerBodyGetsOneController()
    {
        CharacterBody body = BootWithPlayer();
        // A full second of frames still leaves exactly one active controller, so repeated frames
        // do not add a second one.
        Host.Run(1f, body);
        Assert.Single(body.GetComponentsInChildren<SandevistanController>(false));
    }

    [Fact]
    public void DoubleSpeedActivatesWithOneSoundAndDeathStopsIt()
    {
        CharacterBody body = BootWithPlayer();
        Host.Run(0.5f, body);
        Assert.False(M.IsSandevistanCurrentlyActive);

        // Doubling speed gives 7 base and 14 current, so the bonus is (14 / 7 - 1) × 100 = 100
        // percent. That reaches the default threshold, and the sound plays once.
        body.moveSpeed = body.baseMoveSpeed * 2f;
        Host.Run(0.5f, body);
        Assert.True(M.IsSandevistanCurrentlyActive);
        Assert.Equal(new[] { 7f, 14f, 100f }, new[] { M.CurrentBaseSpeed, M.CurrentMoveSpeed, M.CurrentBonusSpeedPercent });
        Assert.Equal(new[] { "Play_huntress_shift_end on CommandoBody" }, Util.playedSounds);

        // Zero health ends the effect within a single frame.
        body.healthComponent.health = 0f;
        Host.Frame(body);
        Assert.False(M.IsSandevistanCurrentlyActive);
    }

    [Fact]
    public void TheManualKeyActivatesForItsDurationAndTestModeAlways()
    {
        CharacterBody body = BootWithPlayer();
        Host.Frame(body, KeyCode.V);
        // The V press plus 7.9 s keeps the effect on, but 0.2 s more turns it off, so the manual
        // duration falls between those two totals.
        Host.Run(7.9f, body);
        Assert.True(M.IsSandevistanCurrentlyActive);
        Host.Run(0.2f, body);
        Assert.False(M.IsSandevistanCurrentlyActive);

        // Test mode turns the effect on in the next frame without any key or speed change.
        SandevistanPlugin.AlwaysActiveTestMode.Value = true;
        Host.Frame(body);
        Assert.True(M.IsSandevistanCurrentlyActive);
    }

    [Fact]
    public void GhostsAreLeftAtTheModelInTheirOwnColourThenFadeAndExpire()
    {
        CharacterBody body = BootWithPlayer();
        SkinnedMeshRenderer skin = body.GetComponentsInChildren<SkinnedMeshRenderer>(false).Single();
        SandevistanPlugin.AlwaysActiveTestMode.Value = true;
        while (M.ActiveGhostsCount == 0) Host.Frame(body);

        // The first ghost uses palette step 1 and sits at the skinned mesh's position, with a
        // baked copy of its vertices.
        MeshFilter part = Object.FindObjectsOfType<SandevistanAfterimage>().Single().GetComponentsInChildren<MeshFilter>(false).Single();
        MeshRenderer renderer = part.GetComponent<MeshRenderer>();
        Material material = renderer.sharedMaterial;
        Mesh baked = part.sharedMesh;
        Color first = M.EvaluatePaletteColor(1);
        Assert.Equal(skin.transform.position, part.transform.position);
        Assert.Equal(skin.sharedMesh.vertices, baked.vertices);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, renderer.shadowCastingMode);
        Assert.Equal("HGStandard", material.shader.name);
        // It starts at alpha 0.85. Its emission is the colour times 2.5 times 0.85, which is
        // 2.125.
        Assert.Equal(new Color(first.r, first.g, first.b, 0.85f), material.color);
        Assert.Equal(first * (2.5f * 0.85f), material.GetColor("_EmColor"));

        while (M.ActiveGhostsCount < 2) Host.Frame(body);
        // The second ghost takes palette step 2, and by then the first ghost's alpha has dropped
        // below 0.85.
        Material[] materials = Object.FindObjectsOfType<MeshRenderer>().Select(r => r.sharedMaterial).ToArray();
        Assert.Equal(new[] { first.r, M.EvaluatePaletteColor(2).r }, materials.Select(m => m.color.r));
        Assert.True(material.color.a < 0.85f);

        SandevistanPlugin.AlwaysActiveTestMode.Value = false;
        Host.Run(0.5f, body);
        // Half a second after test mode is off, the ghost's part, baked mesh and material have all
        // been destroyed. Unity's == null is true for destroyed objects.
        Assert.True(part == null && baked == null && material == null);
        Assert.Equal(0, M.ActiveGhostsCount);
    }

    [Fact]
    public void EachColourModeGivesItsColours()
    {
        Host.Boot();
        var firstColours = new[]
        {
            (SandevistanColorMode.EdgerunnersGradient, new Color(0.1f, 1f, 0.4f, 1f)),
            (SandevistanColorMode.CyberpunkCyan, new Color(0f, 0.95f, 1f, 1f)),
            (SandevistanColorMode.ArasakaRed, new Color(1f, 0.08f, 0.18f, 1f)),
            (SandevistanColorMode.MilitechGold, new Color(1f, 0.92f, 0.1f, 1f)),
            (SandevistanColorMode.NetrunnerPurple, new Color(0.65f, 0.1f, 1f, 1f)),
            (SandevistanColorMode.CustomSingle, new Color(0f, 1f, 0.65f, 1f)),
        };
        foreach (var (mode, colour) in firstColours)
        {
            SandevistanPlugin.ColorMode.Value = mode;
            // Step 0 of each mode must equal the colour listed beside it.
            Assert.Equal(colour, M.EvaluatePaletteColor(0));
        }
        // CustomSingle is still the mode here, and step 7 gives the same colour as step 0.
        Assert.Equal(new Color(0f, 1f, 0.65f, 1f), M.EvaluatePaletteColor(7));

        SandevistanPlugin.ColorMode.Value = SandevistanColorMode.EdgerunnersGradient;
        // In the Edgerunners gradient, red goes from 0.1 at step 0 to about 0.38 at step 1. Step 5
        // is cyan, and step 15 is back to the step 0 colour.
        Assert.Equal(0.38, M.EvaluatePaletteColor(1).r, 4);
        Assert.Equal(new Color(0f, 0.95f, 0.95f, 1f), M.EvaluatePaletteColor(5));
        Assert.Equal(new Color(0.1f, 1f, 0.4f, 1f), M.EvaluatePaletteColor(15));

        SandevistanPlugin.ColorMode.Value = SandevistanColorMode.CustomGradient;
        // The custom swatches have reds of 0 and 0.75. Step 2 gives 0.75 × 2/5 = 0.3, step 5 gives
        // the second swatch, and step 10 gives the first swatch again.
        Assert.Equal(new[] { 0, 0.3, 0.75, 0 }, new[] { 0, 2, 5, 10 }.Select(step => Math.Round(M.EvaluatePaletteColor(step).r, 4)));
    }

    [Fact]
    public void TheF6MenuAppliesClicksAndSavesWhenClosed()
    {
        CharacterBody body = BootWithPlayer();
        // The cursor starts hidden and locked, so the later assert shows that opening the menu
        // frees it.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Host.Frame(body, KeyCode.F6);
        Assert.Equal("SANDEVISTAN OS // НАСТРОЙКИ ИМПЛАНТА [F6]", Drawn("Window").Single().text);
        Assert.True(Cursor.visible && Cursor.lockState == CursorLockMode.None);

        // Each click gets its own frame, so the language, colour mode and test button are each
        // applied in turn.
        foreach (string control in new[] { "ENGLISH", "3. Arasaka Red (Crimson Neon)", "TEST: ACTIVATE SANDEVISTAN FOR 10 SECONDS" })
        {
            GUI.Click(control);
            Host.Frame(body);
        }
        // The test button sets the manual timer to exactly 10 s, and the title switches to
        // English.
        Assert.Equal(10f, M.ManualActiveTimer);
        Assert.Equal(SandevistanColorMode.ArasakaRed, SandevistanPlugin.ColorMode.Value);
        Assert.Equal("SANDEVISTAN OS // CYBERWARE SETTINGS [F6]", Drawn("Window").Single().text);

        // A second F6 closes the window, and the language and colour chosen are then found in the
        // saved file.
        Host.Frame(body, KeyCode.F6);
        Assert.Empty(Drawn("Window"));
        string saved = File.ReadAllText(ConfigPath);
        Assert.Contains("Language = English", saved);
        Assert.Contains("ColorMode = ArasakaRed", saved);
    }

    [Fact]
    public void TheActiveEffectFramesTheScreenInAPulsingPaletteColour()
    {
        CharacterBody body = BootWithPlayer();
        SandevistanPlugin.AlwaysActiveTestMode.Value = true;
        Host.Run(0.5f, body);
        GUIItem[] borders = Drawn("Texture");
        // On a 1920 × 1080 screen there are four 10-pixel strips. The side strips span 1080 − 2 ×
        // 10 = 1060 rows between the top and bottom strips.
        Assert.Equal(new[] { new Rect(0, 0, 1920, 10), new Rect(0, 1070, 1920, 10), new Rect(0, 10, 10, 1060), new Rect(1910, 10, 10, 1060) }, borders.Select(b => b.rect));
        // The palette step is floor(unscaledTime × 8), and alpha pulses somewhere within 0.09 to
        // 0.19.
        Color palette = M.EvaluatePaletteColor(Mathf.FloorToInt(Time.unscaledTime * 8f));
        Assert.All(borders, b => Assert.Equal(palette.r, b.color.r));
        Assert.All(borders, b => Assert.InRange(b.color.a, 0.09f, 0.19f));

        // Turning the vignette off removes every border texture in the next frame.
        SandevistanPlugin.EnableScreenVignette.Value = false;
        Host.Frame(body);
        Assert.Empty(Drawn("Texture"));
    }
}

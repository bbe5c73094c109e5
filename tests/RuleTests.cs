/*
 * Tests for the branches the main jobs depend on. They cover reading and filling the config,
 * rebuilding the manager, which bodies get controllers, scan and rescan timing, the threshold
 * edge, the shader fallback, and menu clamping and saving. Each test builds its own state with
 * Host and the static settings.
 */
using System.IO;
using RoR2;
using SandevistanMod;
using UnityEngine;
using Xunit;
using M = SandevistanMod.SandevistanGlobalManager;
using Object = UnityEngine.Object;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : WorldTest
{
    [Fact]
    public void SavedSettingsAreReadAndMissingOnesWritten()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        // The file sets only some keys. Boot must read them and write the missing ones, such as
        // OnlyPlayers, with their defaults.
        File.WriteAllText(ConfigPath, "[General]\n## Hotkey\nManualActivationKey = B\nBonusSpeedPercentThreshold = 50.5\nLanguage = English\n\n[Visuals]\nEnableActivationSound = False\n");
        Host.Boot();

        Assert.Equal(KeyCode.B, SandevistanPlugin.ManualActivationKey.Value);
        Assert.Equal(50.5f, SandevistanPlugin.BonusSpeedPercentThreshold.Value);
        Assert.Equal(SandevistanLanguage.English, SandevistanPlugin.MenuLanguage.Value);
        Assert.False(SandevistanPlugin.EnableActivationSound.Value);
        string written = File.ReadAllText(ConfigPath);
        Assert.Contains("ManualActivationKey = B", written);
        Assert.Contains("OnlyPlayers = True", written);
    }

    [Fact]
    public void TheManagerIsRebuiltUntilThePluginIsDestroyed()
    {
        SandevistanPlugin plugin = Host.Boot();
        // A destroyed manager is rebuilt after one frame while the plug-in object exists.
        Object.Destroy(M.Instance.gameObject);
        Host.Frame(null);
        Assert.False(M.Instance == null);

        // With the plug-in gone as well, the manager is not rebuilt and a new body gets no
        // controller.
        Object.Destroy(plugin.gameObject);
        Object.Destroy(M.Instance.gameObject);
        CharacterBody body = Host.SpawnBody("Commando", true);
        Host.Run(0.5f, body);
        Assert.True(M.Instance == null);
        Assert.Null(body.GetComponent<SandevistanController>());
    }

    [Fact]
    public void OnlyPlayersKeepsControllersFromOtherBodiesUntilTurnedOff()
    {
        Host.Boot();
        CharacterBody monster = Host.SpawnBody("Lemurian", false);
        // The drone is spawned with true but has isPlayerControlled cleared, and it still gets a
        // controller. The Lemurian, spawned with false, gets none until OnlyPlayers is off.
        CharacterBody owned = Host.SpawnBody("Drone", true);
        owned.isPlayerControlled = false;
        Host.Run(1f, null);
        Assert.Null(monster.GetComponent<SandevistanController>());
        Assert.NotNull(owned.GetComponent<SandevistanController>());

        SandevistanPlugin.OnlyPlayers.Value = false;
        Host.Run(0.5f, null);
        Assert.NotNull(monster.GetComponent<SandevistanController>());
    }

    [Fact]
    public void TheScanAttachesToBodiesThatStartedBeforeLoadingEveryFourTenths()
    {
        CharacterBody body = Host.SpawnBody("Commando", true);
        Host.Frame(body);
        Host.Boot();
        // The body started before boot has no controller at 0.3 s but has one by 0.45 s, which
        // fits a 0.4 s scan.
        Host.Run(0.3f, body);
        Assert.Null(body.GetComponent<SandevistanController>());
        Host.Run(0.15f, body);
        Assert.Single(body.GetComponentsInChildren<SandevistanController>(false));
    }

    [Fact]
    public void TheThresholdIsInclusiveAndTheSoundCanBeTurnedOff()
    {
        CharacterBody body = BootWithPlayer();
        SandevistanPlugin.EnableActivationSound.Value = false;
        // A 1.99× speed is a 99 percent bonus. That is below the default threshold but at or above
        // 95, and the sound stays silent because it was turned off.
        body.moveSpeed = body.baseMoveSpeed * 1.99f;
        Host.Run(0.2f, body);
        Assert.False(M.IsSandevistanCurrentlyActive);

        SandevistanPlugin.BonusSpeedPercentThreshold.Value = 95f;
        Host.Frame(body);
        Assert.True(M.IsSandevistanCurrentlyActive);
        Assert.Empty(Util.playedSounds);
    }

    [Fact]
    public void AModelWithoutRenderersIsRescannedEveryHalfSecond()
    {
        Host.Boot();
        CharacterBody body = Host.SpawnBody("Commando", true);
        GameObject skin = body.GetComponentsInChildren<SkinnedMeshRenderer>(false)[0].gameObject;
        skin.SetActive(false);
        SandevistanPlugin.AlwaysActiveTestMode.Value = true;
        // The skin comes back at 0.3 s, but no ghost appears by 0.45 s. Ghosts appear by 0.65 s,
        // once the half-second rescan finds the renderer.
        Host.Run(0.3f, body);
        skin.SetActive(true);
        Host.Run(0.15f, body);
        Assert.Equal(0, M.ActiveGhostsCount);
        Host.Run(0.2f, body);
        Assert.True(M.ActiveGhostsCount > 0);
    }

    [Fact]
    public void TheGhostShaderFallsBackToTheFlashMaterialsShader()
    {
        // With no assets loaded and no cached shader, which the base constructor clears, the
        // lookup returns null. It returns the flash material's shader once that material is
        // registered.
        Assert.Null(M.FindBestShader());
        Shader flash = new Shader("HGFlash");
        LegacyResourcesAPI.assets["Materials/matHuntressFlashBright"] = new Material(flash);
        Assert.Same(flash, M.FindBestShader());
    }

    [Fact]
    public void TheMenuClampsSlidersShowsCustomSwatchesAndItsButtonSaves()
    {
        CharacterBody body = BootWithPlayer();
        SandevistanPlugin.BonusSpeedPercentThreshold.Value = 103f;
        SandevistanPlugin.EmissionIntensity.Value = 9f;
        // Opening the menu raises 103 to 105 and lowers 9 to 6.
        Host.Frame(body, KeyCode.F6);
        Assert.Equal(105f, SandevistanPlugin.BonusSpeedPercentThreshold.Value);
        Assert.Equal(6f, SandevistanPlugin.EmissionIntensity.Value);
        // Colour swatch boxes are not drawn for the non-custom mode set up here. CustomGradient
        // then shows its two custom colours.
        Assert.Empty(Drawn("Box"));

        SandevistanPlugin.ColorMode.Value = SandevistanColorMode.CustomGradient;
        Host.Frame(body);
        Assert.Equal(new[] { new Color(0f, 1f, 0.65f, 1f), new Color(0.75f, 0.1f, 1f, 1f) }, System.Array.ConvertAll(Drawn("Box"), box => box.color));

        // The button saves within the frame that handles the click, and the window is gone after
        // one more frame.
        GUI.Click("Сохранить настройки и закрыть [F6]");
        Host.Frame(body);
        Assert.Contains("BonusSpeedPercentThreshold = 105", File.ReadAllText(ConfigPath));
        Host.Frame(body);
        Assert.Empty(Drawn("Window"));
    }
}

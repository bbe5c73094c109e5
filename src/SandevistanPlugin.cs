/*
 * Sets up the afterimage plugin: it binds every setting to the BepInEx config file and keeps one
 * persistent manager object alive, ticking it from the game's update event. It also attaches a
 * controller component to each character body when that body starts. The manager and controllers
 * read these settings through the public static ConfigEntry fields. Awake binds the config before
 * creating the manager or subscribing to events, because the body hook and the startup log both
 * read entry values.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SandevistanMod
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class SandevistanPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.torsania.sandevistan";
        public const string PluginName = "Sandevistan Cyberware Effect";
        public const string PluginVersion = "1.3.1";

        /// <summary>
        /// Set once in Awake and never cleared, so it keeps pointing at this plugin after OnDestroy
        /// runs.
        /// </summary>
        public static SandevistanPlugin Instance { get; private set; }

        /// <summary>
        /// These static entries stay null until InitConfig runs, so any code that reads them before
        /// Awake would throw.
        /// </summary>
        public static ConfigEntry<SandevistanLanguage> MenuLanguage;

        public static ConfigEntry<float> BonusSpeedPercentThreshold;
        public static ConfigEntry<bool> OnlyPlayers;
        public static ConfigEntry<bool> AlwaysActiveTestMode;
        public static ConfigEntry<bool> EnableManualKey;
        public static ConfigEntry<KeyCode> ManualActivationKey;
        public static ConfigEntry<float> ManualDuration;

        public static ConfigEntry<SandevistanColorMode> ColorMode;
        public static ConfigEntry<float> CustomColor1R;
        public static ConfigEntry<float> CustomColor1G;
        public static ConfigEntry<float> CustomColor1B;
        public static ConfigEntry<float> CustomColor2R;
        public static ConfigEntry<float> CustomColor2G;
        public static ConfigEntry<float> CustomColor2B;
        public static ConfigEntry<float> EmissionIntensity;

        public static ConfigEntry<float> SpawnInterval;
        public static ConfigEntry<float> AfterimageLifetime;
        public static ConfigEntry<float> MinMoveDistance;
        public static ConfigEntry<float> InitialAlpha;
        public static ConfigEntry<float> GhostScaleMultiplier;
        public static ConfigEntry<bool> EnableScreenVignette;
        public static ConfigEntry<bool> EnableActivationSound;

        /// <summary>
        /// Unity's overloaded null check treats a destroyed object as null, so EnsureManagerExists
        /// rebuilds the manager if something destroys it.
        /// </summary>
        private GameObject _managerObject;

        private void Awake()
        {
            Instance = this;
            // Must run before the subscriptions below, since OnBodyStartGlobal reads
            // OnlyPlayers.Value as soon as a body starts.
            InitConfig();
            EnsureManagerExists();

            // Creating the manager again is harmless because EnsureManagerExists returns early
            // while the existing object is still alive.
            RoR2Application.onLoad += EnsureManagerExists;
            // The manager's per-frame work runs through TickUpdate, called from here as well as from
            // the manager's own Update; its frame check keeps it to once a frame.
            RoR2Application.onUpdate += OnRoR2Update;
            CharacterBody.onBodyStartGlobal += OnBodyStartGlobal;

            Logger.LogInfo(string.Format("{0} v{1} loaded! Press [F6] for settings or [{2}] to test.", PluginName, PluginVersion, ManualActivationKey.Value));
        }

        /// <summary>
        /// The events are static, so a destroyed plugin stays subscribed unless it removes its
        /// handlers here.
        /// </summary>
        private void OnDestroy()
        {
            RoR2Application.onLoad -= EnsureManagerExists;
            RoR2Application.onUpdate -= OnRoR2Update;
            CharacterBody.onBodyStartGlobal -= OnBodyStartGlobal;
        }

        private void EnsureManagerExists()
        {
            if (_managerObject == null)
            {
                _managerObject = new GameObject("SandevistanGlobalManager");
                Object.DontDestroyOnLoad(_managerObject);
                _managerObject.AddComponent<SandevistanGlobalManager>();
            }
        }

        private void OnRoR2Update()
        {
            // Runs every frame, so a lost manager is rebuilt before the tick. The Instance check
            // skips the tick on any frame where the manager's static Instance is not set.
            EnsureManagerExists();
            if (SandevistanGlobalManager.Instance != null)
            {
                SandevistanGlobalManager.Instance.TickUpdate();
            }
        }

        private void OnBodyStartGlobal(CharacterBody body)
        {
            if (body == null || body.gameObject == null) return;

            // A body counts as a player's if it reports player control directly, or if its master
            // has a player controller attached.
            bool isPlayer = body.isPlayerControlled ||
                            (body.master != null && body.master.playerCharacterMasterController != null);

            // The filter applies only when a body starts. Toggling OnlyPlayers later neither adds
            // nor removes controllers on bodies that already exist.
            if (OnlyPlayers.Value && !isPlayer)
            {
                return;
            }

            // This guard ensures a body never gets a second controller if the start event fires
            // for it again.
            if (body.GetComponent<SandevistanController>() == null)
            {
                body.gameObject.AddComponent<SandevistanController>();
            }
        }

        private void InitConfig()
        {
            // Bind loads the saved value when the key exists in the file, and writes the default
            // otherwise. Russian is the default language.
            MenuLanguage = Config.Bind("General", "Language", SandevistanLanguage.Russian, "UI Language in F6 Menu (Russian / English).");

            // The threshold is a percentage of bonus movement speed. For example, 100 means +100%,
            // which is double the base speed.
            BonusSpeedPercentThreshold = Config.Bind("General", "BonusSpeedPercentThreshold", 100f, "Bonus movement speed percentage required to trigger Sandevistan (100 = +100% bonus speed).");
            AlwaysActiveTestMode = Config.Bind("General", "AlwaysActiveTestMode", false, "Test mode: Sandevistan trail is always active regardless of movement speed.");
            EnableManualKey = Config.Bind("General", "EnableManualKey", true, "Allow manual activation by pressing a hotkey.");
            ManualActivationKey = Config.Bind("General", "ManualActivationKey", KeyCode.V, "Hotkey for manual Sandevistan activation.");
            ManualDuration = Config.Bind("General", "ManualDuration", 8.0f, "Duration of manual Sandevistan activation in seconds.");
            OnlyPlayers = Config.Bind("General", "OnlyPlayers", true, "Apply the effect only to player-controlled characters.");

            ColorMode = Config.Bind("Colors", "ColorMode", SandevistanColorMode.EdgerunnersGradient, "Color preset or custom color mode for the Sandevistan trail.");
            // These entries have no acceptable-value range attached, so the 0–1 range in the
            // description is guidance the entry itself does not enforce.
            CustomColor1R = Config.Bind("Colors", "CustomColor1_R", 0.0f, "Primary Custom Color Red (0.0 - 1.0).");
            CustomColor1G = Config.Bind("Colors", "CustomColor1_G", 1.0f, "Primary Custom Color Green (0.0 - 1.0).");
            CustomColor1B = Config.Bind("Colors", "CustomColor1_B", 0.65f, "Primary Custom Color Blue (0.0 - 1.0).");
            CustomColor2R = Config.Bind("Colors", "CustomColor2_R", 0.75f, "Secondary Custom Color Red (0.0 - 1.0).");
            CustomColor2G = Config.Bind("Colors", "CustomColor2_G", 0.1f, "Secondary Custom Color Green (0.0 - 1.0).");
            CustomColor2B = Config.Bind("Colors", "CustomColor2_B", 1.0f, "Secondary Custom Color Blue (0.0 - 1.0).");
            EmissionIntensity = Config.Bind("Colors", "EmissionIntensity", 2.5f, "Neon glow intensity of afterimages (0.5 - 6.0).");

            // SpawnInterval sets how often afterimages appear, and MinMoveDistance sets how far
            // the character must move before a new one spawns.
            SpawnInterval = Config.Bind("Visuals", "SpawnInterval", 0.035f, "Time interval in seconds between spawning 3D afterimages.");
            AfterimageLifetime = Config.Bind("Visuals", "AfterimageLifetime", 0.45f, "Lifetime in seconds of each 3D afterimage.");
            MinMoveDistance = Config.Bind("Visuals", "MinMoveDistance", 0.12f, "Minimum distance moved required to spawn a new afterimage.");
            InitialAlpha = Config.Bind("Visuals", "InitialAlpha", 0.85f, "Initial opacity/intensity of each afterimage (0.1 - 1.0).");
            GhostScaleMultiplier = Config.Bind("Visuals", "GhostScaleMultiplier", 1.00f, "Scale multiplier of the afterimage relative to character size (1.0 = exact 1:1 size).");
            EnableScreenVignette = Config.Bind("Visuals", "EnableScreenVignette", true, "Show a pulsing neon border around the screen while Sandevistan is active.");
            EnableActivationSound = Config.Bind("Visuals", "EnableActivationSound", true, "Play a sound effect when Sandevistan activates.");
        }
    }
}

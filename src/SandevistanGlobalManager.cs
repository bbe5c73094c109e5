/*
 * Runs the global side of the effect: a singleton that attaches controllers to character bodies,
 * holds the static state the controllers publish, picks palette colors, and draws the GUI. Each
 * frame, TickUpdate handles the menu and manual keys, counts down the manual timer and
 * periodically scans for new bodies. Controllers write speed and active state into the static
 * fields, and OnGUI reads them for the edge vignette and the status panel. The F6 window edits the
 * plugin's config entries directly and saves them when closed. FindBestShader caches the ghost
 * shader once a load succeeds.
 */
using System;
using UnityEngine;
using RoR2;

namespace SandevistanMod
{
    public class SandevistanGlobalManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points to the most recently awakened manager.
        /// </summary>
        public static SandevistanGlobalManager Instance { get; private set; }
        public static Shader CachedGhostShader = null;

        // Runtime Status variables for GUI display
        public static float CurrentBonusSpeedPercent = 0f;
        public static float CurrentMoveSpeed = 0f;
        public static float CurrentBaseSpeed = 0f;
        public static bool IsSandevistanCurrentlyActive = false;
        /// <summary>
        /// Seconds left of manual activation, counted down in unscaled time. Any value above zero
        /// counts as active, and small negative leftovers are harmless.
        /// </summary>
        public static float ManualActiveTimer = 0f;
        /// <summary>
        /// Shown in the status panel as the number of ghosts in the world.
        /// </summary>
        public static int ActiveGhostsCount = 0;

        private bool _showMenu = false;
        /// <summary>
        /// Window position and size. GUILayout.Window returns the dragged rectangle, which is
        /// stored back each frame.
        /// </summary>
        private Rect _windowRect = new Rect(40, 40, 520, 680);
        private Vector2 _scrollPos = Vector2.zero;
        private float _scanTimer = 0f;
        /// <summary>
        /// Frame of the last TickUpdate run, so repeated calls in one frame do the work once.
        /// </summary>
        private int _lastProcessedFrame = -1;

        /// <summary>
        /// Default palette, also used for any mode the switch below does not map. The other
        /// palettes have three colors each.
        /// </summary>
        private static readonly Color[] EdgerunnersPalette = new Color[]
        {
            new Color(0.1f, 1.0f, 0.4f, 1.0f),   // Spring Green
            new Color(0.8f, 1.0f, 0.1f, 1.0f),   // Acid Lime
            new Color(0.0f, 0.95f, 0.95f, 1.0f), // Electric Cyan
            new Color(0.15f, 0.45f, 1.0f, 1.0f), // Royal Azure
            new Color(0.68f, 0.15f, 1.0f, 1.0f), // Electric Violet
            new Color(1.0f, 0.1f, 0.55f, 1.0f)   // Proper Magenta
        };

        private static readonly Color[] CyberpunkCyanPalette = new Color[]
        {
            new Color(0.0f, 0.95f, 1.0f, 1.0f),  // Pure Cyan
            new Color(0.05f, 0.6f, 1.0f, 1.0f),  // Deep Sky
            new Color(0.25f, 1.0f, 0.85f, 1.0f)  // Cyan-Mint
        };

        private static readonly Color[] ArasakaRedPalette = new Color[]
        {
            new Color(1.0f, 0.08f, 0.18f, 1.0f), // Arasaka Crimson
            new Color(1.0f, 0.35f, 0.05f, 1.0f), // Deep Orange-Red
            new Color(0.85f, 0.0f, 0.35f, 1.0f)  // Burgundy
        };

        private static readonly Color[] MilitechGoldPalette = new Color[]
        {
            new Color(1.0f, 0.92f, 0.1f, 1.0f),  // Gold
            new Color(1.0f, 0.55f, 0.0f, 1.0f),  // Militech Orange
            new Color(0.85f, 1.0f, 0.25f, 1.0f)  // Golden Lime
        };

        private static readonly Color[] NetrunnerPurplePalette = new Color[]
        {
            new Color(0.65f, 0.1f, 1.0f, 1.0f),  // Electric Purple
            new Color(1.0f, 0.1f, 0.7f, 1.0f),   // Hot Pink
            new Color(0.35f, 0.2f, 1.0f, 1.0f)   // Indigo
        };

        /// <summary>
        /// Returns the cached shader if a load already succeeded. Otherwise it tries a standard
        /// shader, then the shader of a known material. Load errors are swallowed, and a null
        /// result is not cached, so the next call tries again.
        /// </summary>
        public static Shader FindBestShader()
        {
            if (CachedGhostShader != null) return CachedGhostShader;

            try { CachedGhostShader = RoR2.LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard"); } catch {}
            if (CachedGhostShader == null)
            {
                try
                {
                    Material mat = RoR2.LegacyResourcesAPI.Load<Material>("Materials/matHuntressFlashBright");
                    if (mat != null && mat.shader != null) CachedGhostShader = mat.shader;
                }
                catch { }
            }
            return CachedGhostShader;
        }

        /// <summary>
        /// Turns a step counter into a color. Custom modes use the configured RGB values with full
        /// alpha, and palette modes blend between neighbouring palette entries.
        /// </summary>
        public static Color EvaluatePaletteColor(int stepIndex)
        {
            SandevistanColorMode mode = SandevistanPlugin.ColorMode.Value;

            if (mode == SandevistanColorMode.CustomSingle)
            {
                return new Color(
                    SandevistanPlugin.CustomColor1R.Value,
                    SandevistanPlugin.CustomColor1G.Value,
                    SandevistanPlugin.CustomColor1B.Value,
                    1f
                );
            }
            else if (mode == SandevistanColorMode.CustomGradient)
            {
                Color c1 = new Color(
                    SandevistanPlugin.CustomColor1R.Value,
                    SandevistanPlugin.CustomColor1G.Value,
                    SandevistanPlugin.CustomColor1B.Value,
                    1f
                );
                Color c2 = new Color(
                    SandevistanPlugin.CustomColor2R.Value,
                    SandevistanPlugin.CustomColor2G.Value,
                    SandevistanPlugin.CustomColor2B.Value,
                    1f
                );

                // PingPong moves 0.2 per step and bounces between the two colors every 5 steps,
                // for a 10-step cycle. Step 3 gives 0.6, step 5 gives 1, and step 7 gives 0.6
                // again.
                float gradientTime = Mathf.PingPong(stepIndex * 0.2f, 1f);
                return Color.Lerp(c1, c2, gradientTime);
            }

            Color[] activePalette = EdgerunnersPalette;
            switch (mode)
            {
                case SandevistanColorMode.CyberpunkCyan: activePalette = CyberpunkCyanPalette; break;
                case SandevistanColorMode.ArasakaRed: activePalette = ArasakaRedPalette; break;
                case SandevistanColorMode.MilitechGold: activePalette = MilitechGoldPalette; break;
                case SandevistanColorMode.NetrunnerPurple: activePalette = NetrunnerPurplePalette; break;
            }

            // Each palette color takes 2.5 steps. With six colors, step 4 gives 1.6, so colors 1
            // and 2 are blended at 0.6. Step 14 gives 5.6, which blends the last color with the
            // first because colorB wraps around.
            float step = (stepIndex / 2.5f) % activePalette.Length;
            int colorA = Mathf.FloorToInt(step) % activePalette.Length;
            int colorB = (colorA + 1) % activePalette.Length;
            return Color.Lerp(activePalette[colorA], activePalette[colorB], step - Mathf.FloorToInt(step));
        }

        private Texture2D _windowBgTex;
        private Texture2D _vignetteTex;

        /// <summary>
        /// Also loads the shader early and builds the two 1x1 textures that OnGUI stretches.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            FindBestShader();

            _windowBgTex = MakeSolidTexture(new Color(0.05f, 0.07f, 0.11f, 0.95f));
            _vignetteTex = MakeSolidTexture(Color.white);
        }

        /// <summary>
        /// A one-pixel texture that GUI.DrawTexture stretches over any rectangle. Apply uploads the
        /// pixel so it is drawn.
        /// </summary>
        private static Texture2D MakeSolidTexture(Color color)
        {
            Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            tex.SetPixel(0, 0, color);
            tex.Apply();
            return tex;
        }

        private void Update()
        {
            TickUpdate();
        }

        public void TickUpdate()
        {
            // TickUpdate is public, so this guard keeps it from toggling keys or counting down
            // twice when it is called more than once in a frame.
            if (_lastProcessedFrame == Time.frameCount) return;
            _lastProcessedFrame = Time.frameCount;

            if (Input.GetKeyDown(KeyCode.F6))
            {
                _showMenu = !_showMenu;
                // Closing the menu by key saves the config, just like the close button.
                if (!_showMenu && SandevistanPlugin.Instance != null)
                {
                    SandevistanPlugin.Instance.Config.Save();
                }
            }

            // Manual Activation Key Check
            if (SandevistanPlugin.EnableManualKey.Value && Input.GetKeyDown(SandevistanPlugin.ManualActivationKey.Value))
            {
                // Pressing the key again restarts the full duration; durations do not add up.
                ManualActiveTimer = SandevistanPlugin.ManualDuration.Value;
            }

            // Countdown timer
            if (ManualActiveTimer > 0f)
            {
                // Unscaled time keeps the countdown real-time even when the game's time scale
                // changes.
                ManualActiveTimer -= Time.unscaledDeltaTime;
            }

            // Periodic Scan: Attach controllers to existing character bodies
            _scanTimer += Time.unscaledDeltaTime;
            // Bodies are picked up within 0.4 real seconds of appearing, without searching every
            // frame.
            if (_scanTimer >= 0.4f)
            {
                _scanTimer = 0f;
                AttachControllers();
            }
        }

        private void AttachControllers()
        {
            var allBodies = CharacterBody.readOnlyInstancesList;
            if (allBodies == null) return;

            for (int i = 0; i < allBodies.Count; i++)
            {
                CharacterBody body = allBodies[i];
                if (body == null || body.gameObject == null) continue;

                // A body counts as a player if it is player-controlled or its master has a player
                // controller.
                bool isPlayer = body.isPlayerControlled || (body.master != null && body.master.playerCharacterMasterController != null);
                // With OnlyPlayers on, non-player bodies are skipped. Controllers that were
                // already added stay where they are.
                if (SandevistanPlugin.OnlyPlayers.Value && !isPlayer) continue;

                // The check keeps each body to one controller no matter how many scans pass.
                if (body.GetComponent<SandevistanController>() == null)
                {
                    body.gameObject.AddComponent<SandevistanController>();
                }
            }
        }

        private void OnGUI()
        {
            // 1. Screen Neon Vignette Overlay
            if (SandevistanPlugin.EnableScreenVignette.Value && IsSandevistanCurrentlyActive && _vignetteTex != null)
            {
                // Eight palette steps per real second, so at 2.5 steps per color the border moves
                // through about 3.2 colors per second.
                Color vignetteColor = EvaluatePaletteColor(Mathf.FloorToInt(Time.unscaledTime * 8f));
                // Alpha swings between 0.09 and 0.19, so the border pulses without hiding the
                // screen.
                float pulse = 0.14f + Mathf.Sin(Time.unscaledTime * 8f) * 0.05f;
                GUI.color = new Color(vignetteColor.r, vignetteColor.g, vignetteColor.b, pulse);

                float thickness = 10f;
                GUI.DrawTexture(new Rect(0, 0, Screen.width, thickness), _vignetteTex);
                GUI.DrawTexture(new Rect(0, Screen.height - thickness, Screen.width, thickness), _vignetteTex);
                // The side strips skip the top and bottom strips' height so the corners are not
                // drawn twice and made brighter.
                GUI.DrawTexture(new Rect(0, thickness, thickness, Screen.height - thickness * 2), _vignetteTex);
                GUI.DrawTexture(new Rect(Screen.width - thickness, thickness, thickness, Screen.height - thickness * 2), _vignetteTex);
                // GUI.color is global, so it is reset before the menu draws.
                GUI.color = Color.white;
            }

            // 2. F6 Configuration Menu (High-Contrast Cyberpunk Panel)
            if (_showMenu)
            {
                // Set on every GUI pass while the menu is open, so the game cannot re-lock the
                // cursor in the meantime.
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;

                if (_windowBgTex != null) GUI.DrawTexture(_windowRect, _windowBgTex);

                string title = SandevistanPlugin.MenuLanguage.Value == SandevistanLanguage.Russian
                    ? "SANDEVISTAN OS // НАСТРОЙКИ ИМПЛАНТА [F6]"
                    : "SANDEVISTAN OS // CYBERWARE SETTINGS [F6]";

                // The fixed id keeps the window's drag and focus state tied to this window across
                // frames.
                _windowRect = GUILayout.Window(88889, _windowRect, DrawWindow, title);
            }
        }

        /// <summary>
        /// Builds the settings window. It writes slider and toggle results straight into the config
        /// entries each pass, so changes apply at once, and saves only when closed.
        /// </summary>
        private void DrawWindow(int id)
        {
            bool isRu = SandevistanPlugin.MenuLanguage.Value == SandevistanLanguage.Russian;

            // Language Switch Toggle
            GUILayout.BeginHorizontal("box");
            GUILayout.Label(isRu ? "<b>Язык интерфейса / Language:</b>" : "<b>Language / Язык интерфейса:</b>");
            // The arrows mark the current language. Clicking switches the labels on the next GUI
            // pass.
            if (GUILayout.Button(isRu ? ">> РУССКИЙ <<" : "РУССКИЙ", GUILayout.Width(120))) SandevistanPlugin.MenuLanguage.Value = SandevistanLanguage.Russian;
            if (GUILayout.Button(!isRu ? ">> ENGLISH <<" : "ENGLISH", GUILayout.Width(120))) SandevistanPlugin.MenuLanguage.Value = SandevistanLanguage.English;
            GUILayout.EndHorizontal();

            _scrollPos = GUILayout.BeginScrollView(_scrollPos);

            // Live Runtime Status Panel
            GUILayout.BeginVertical("box");
            string statusLabel = IsSandevistanCurrentlyActive 
                ? (isRu ? "<color=#00FF88>АКТИВЕН</color>" : "<color=#00FF88>ACTIVE</color>")
                : (isRu ? "<color=#FFCC00>ОЖИДАНИЕ СКОРОСТИ</color>" : "<color=#FFCC00>STANDBY (WAITING FOR SPEED)</color>");

            GUILayout.Label(isRu 
                ? $"<b>Статус импланта:</b> {statusLabel}  |  Фантомов в мире: <b>{ActiveGhostsCount}</b>"
                : $"<b>Implant Status:</b> {statusLabel}  |  Active Ghosts: <b>{ActiveGhostsCount}</b>");

            GUILayout.Label(isRu
                ? $"Бонус скорости: <b>+{CurrentBonusSpeedPercent:F0}%</b> (База: {CurrentBaseSpeed:F1} | Текущая: {CurrentMoveSpeed:F1})"
                : $"Bonus Speed: <b>+{CurrentBonusSpeedPercent:F0}%</b> (Base: {CurrentBaseSpeed:F1} | Current: {CurrentMoveSpeed:F1})");

            GUILayout.Label(isRu
                ? $"Порог срабатывания: <b>+{SandevistanPlugin.BonusSpeedPercentThreshold.Value:F0}%</b>"
                : $"Activation Threshold: <b>+{SandevistanPlugin.BonusSpeedPercentThreshold.Value:F0}%</b>");

            if (ManualActiveTimer > 0f)
            {
                GUILayout.Label(isRu
                    ? $"<color=#00FFFF>Ручной запуск активен: {ManualActiveTimer:F1} сек.</color>"
                    : $"<color=#00FFFF>Manual Override Active: {ManualActiveTimer:F1} sec.</color>");
            }
            GUILayout.EndVertical();

            GUILayout.Space(4f);

            // Activation Controls
            GUILayout.BeginVertical("box");
            SandevistanPlugin.AlwaysActiveTestMode.Value = GUILayout.Toggle(SandevistanPlugin.AlwaysActiveTestMode.Value, isRu ? " <b>Тестовый режим (Сандевистан включён всегда)</b>" : " <b>Test Mode (Always Active)</b>");
            SandevistanPlugin.EnableManualKey.Value = GUILayout.Toggle(SandevistanPlugin.EnableManualKey.Value, isRu ? $" <b>Ручная активация по клавише [{SandevistanPlugin.ManualActivationKey.Value}] ({SandevistanPlugin.ManualDuration.Value:F0} сек.)</b>" : $" <b>Manual Activation via Key [{SandevistanPlugin.ManualActivationKey.Value}] ({SandevistanPlugin.ManualDuration.Value:F0} sec.)</b>");
            
            // A fixed 10 seconds, separate from the configured manual duration.
            if (GUILayout.Button(isRu ? "ТЕСТ: ВКЛЮЧИТЬ САНДЕВИСТАН НА 10 СЕКУНД" : "TEST: ACTIVATE SANDEVISTAN FOR 10 SECONDS"))
            {
                ManualActiveTimer = 10f;
            }
            GUILayout.EndVertical();

            GUILayout.Space(4f);

            // Color Palette Controls
            GUILayout.BeginVertical("box");
            GUILayout.Label(isRu ? "<b>ЦВЕТОВАЯ СХЕМА САНДЕВИСТАНА:</b>" : "<b>SANDEVISTAN COLOR MODE:</b>");
            
            string[] modeNamesRu = new string[] {
                "1. Edgerunners (Классический градиент)",
                "2. Cyberpunk Cyan (Голубой неон)",
                "3. Arasaka Red (Красный багровый)",
                "4. Militech Gold (Золотой жёлтый)",
                "5. Netrunner Purple (Фиолетовый неон)",
                "6. Свой одиночный цвет (RGB)",
                "7. Свой градиент из 2 цветов (RGB)"
            };
            
            string[] modeNamesEn = new string[] {
                "1. Edgerunners (Classic Gradient)",
                "2. Cyberpunk Cyan (Electric Blue)",
                "3. Arasaka Red (Crimson Neon)",
                "4. Militech Gold (Cyber Yellow)",
                "5. Netrunner Purple (Violet Neon)",
                "6. Custom Single Color (RGB)",
                "7. Custom 2-Color Gradient (RGB)"
            };

            // The grid index is the enum's integer value, so both label arrays must list the seven
            // modes in the enum's order.
            int currentModeIdx = (int)SandevistanPlugin.ColorMode.Value;
            int selectedIdx = GUILayout.SelectionGrid(currentModeIdx, isRu ? modeNamesRu : modeNamesEn, 1);
            if (selectedIdx != currentModeIdx) SandevistanPlugin.ColorMode.Value = (SandevistanColorMode)selectedIdx;

            if (SandevistanPlugin.ColorMode.Value == SandevistanColorMode.CustomSingle || SandevistanPlugin.ColorMode.Value == SandevistanColorMode.CustomGradient)
            {
                GUILayout.Space(4f);
                GUILayout.Label(isRu ? "<b>Основной цвет (Цвет 1):</b>" : "<b>Primary Color (Color 1):</b>");
                SandevistanPlugin.CustomColor1R.Value = DrawColorSlider("R", SandevistanPlugin.CustomColor1R.Value);
                SandevistanPlugin.CustomColor1G.Value = DrawColorSlider("G", SandevistanPlugin.CustomColor1G.Value);
                SandevistanPlugin.CustomColor1B.Value = DrawColorSlider("B", SandevistanPlugin.CustomColor1B.Value);

                // Preview swatch: GUI.color tints the empty box with the chosen color and is then
                // reset.
                GUI.color = new Color(SandevistanPlugin.CustomColor1R.Value, SandevistanPlugin.CustomColor1G.Value, SandevistanPlugin.CustomColor1B.Value, 1f);
                GUILayout.Box("", GUILayout.Height(14f), GUILayout.ExpandWidth(true));
                GUI.color = Color.white;
            }

            if (SandevistanPlugin.ColorMode.Value == SandevistanColorMode.CustomGradient)
            {
                GUILayout.Space(4f);
                GUILayout.Label(isRu ? "<b>Второй цвет градиента (Цвет 2):</b>" : "<b>Secondary Gradient Color (Color 2):</b>");
                SandevistanPlugin.CustomColor2R.Value = DrawColorSlider("R", SandevistanPlugin.CustomColor2R.Value);
                SandevistanPlugin.CustomColor2G.Value = DrawColorSlider("G", SandevistanPlugin.CustomColor2G.Value);
                SandevistanPlugin.CustomColor2B.Value = DrawColorSlider("B", SandevistanPlugin.CustomColor2B.Value);

                GUI.color = new Color(SandevistanPlugin.CustomColor2R.Value, SandevistanPlugin.CustomColor2G.Value, SandevistanPlugin.CustomColor2B.Value, 1f);
                GUILayout.Box("", GUILayout.Height(14f), GUILayout.ExpandWidth(true));
                GUI.color = Color.white;
            }

            GUILayout.Space(4f);
            GUILayout.Label(isRu ? $"<b>Яркость неонового свечения: {SandevistanPlugin.EmissionIntensity.Value:F1}x</b>" : $"<b>Neon Glow Intensity: {SandevistanPlugin.EmissionIntensity.Value:F1}x</b>");
            SandevistanPlugin.EmissionIntensity.Value = GUILayout.HorizontalSlider(SandevistanPlugin.EmissionIntensity.Value, 0.5f, 6.0f);
            GUILayout.EndVertical();

            GUILayout.Space(4f);

            // Advanced Physical & Motion Sliders
            GUILayout.BeginVertical("box");
            GUILayout.Label(isRu ? $"<b>Порог бонусной скорости: +{SandevistanPlugin.BonusSpeedPercentThreshold.Value:F0}%</b>" : $"<b>Bonus Speed Threshold: +{SandevistanPlugin.BonusSpeedPercentThreshold.Value:F0}%</b>");
            // Snaps the threshold to steps of 5. For example, 47 gives 9.4, which rounds to 9,
            // then 45.
            SandevistanPlugin.BonusSpeedPercentThreshold.Value = Mathf.Round(GUILayout.HorizontalSlider(SandevistanPlugin.BonusSpeedPercentThreshold.Value, 0f, 300f) / 5f) * 5f;

            GUILayout.Label(isRu ? $"<b>Интервал создания копий: {SandevistanPlugin.SpawnInterval.Value:F3} сек.</b>" : $"<b>Afterimage Spawn Interval: {SandevistanPlugin.SpawnInterval.Value:F3} sec.</b>");
            SandevistanPlugin.SpawnInterval.Value = GUILayout.HorizontalSlider(SandevistanPlugin.SpawnInterval.Value, 0.015f, 0.15f);

            GUILayout.Label(isRu ? $"<b>Время жизни фантома: {SandevistanPlugin.AfterimageLifetime.Value:F2} сек.</b>" : $"<b>Afterimage Lifetime: {SandevistanPlugin.AfterimageLifetime.Value:F2} sec.</b>");
            SandevistanPlugin.AfterimageLifetime.Value = GUILayout.HorizontalSlider(SandevistanPlugin.AfterimageLifetime.Value, 0.15f, 1.5f);

            GUILayout.Label(isRu ? $"<b>Масштаб копии (1.00 = точный размер 1:1): {SandevistanPlugin.GhostScaleMultiplier.Value:F2}x</b>" : $"<b>Ghost Scale (1.00 = exact 1:1 size): {SandevistanPlugin.GhostScaleMultiplier.Value:F2}x</b>");
            SandevistanPlugin.GhostScaleMultiplier.Value = GUILayout.HorizontalSlider(SandevistanPlugin.GhostScaleMultiplier.Value, 0.20f, 2.00f);

            SandevistanPlugin.EnableScreenVignette.Value = GUILayout.Toggle(SandevistanPlugin.EnableScreenVignette.Value, isRu ? " Неоновая рамка по краям экрана" : " Screen Neon Vignette Border");
            SandevistanPlugin.EnableActivationSound.Value = GUILayout.Toggle(SandevistanPlugin.EnableActivationSound.Value, isRu ? " Звуковой эффект при активации" : " Activation Sound Effect");
            GUILayout.EndVertical();

            GUILayout.EndScrollView();

            GUILayout.Space(6f);
            if (GUILayout.Button(isRu ? "Сохранить настройки и закрыть [F6]" : "Save Settings & Close [F6]", GUILayout.Height(28f)))
            {
                _showMenu = false;
                if (SandevistanPlugin.Instance != null) SandevistanPlugin.Instance.Config.Save();
            }
            // Only the top 25 pixels start a drag. The huge width covers the whole title bar at
            // any window size.
            GUI.DragWindow(new Rect(0, 0, 10000, 25));
        }

        private float DrawColorSlider(string label, float val)
        {
            GUILayout.BeginHorizontal();
            // Shows the 0 to 1 value as 0 to 255, truncated. For example, 0.5 shows as 127.
            GUILayout.Label($"{label}: {(int)(val * 255)}", GUILayout.Width(55f));
            float newVal = GUILayout.HorizontalSlider(val, 0f, 1f);
            GUILayout.EndHorizontal();
            return newVal;
        }
    }
}

/*
 * Spawns colored afterimage copies of a character's model while the character moves fast enough,
 * or while the manual or test trigger is on. The manager attaches one controller to each
 * qualifying character body. Each frame, Update measures the body's speed bonus, publishes it to
 * the manager's static fields for player bodies, and decides whether the effect is active. At a
 * configured interval it bakes the current pose of every visible skinned renderer into static
 * meshes. Those meshes go to a SandevistanAfterimage component together with a palette color, a
 * starting alpha and a lifetime.
 */
using System.Collections.Generic;
using UnityEngine;
using RoR2;

namespace SandevistanMod
{
    public class SandevistanController : MonoBehaviour
    {
        private CharacterBody _body;
        /// <summary>
        /// Skinned renderers of the model, filled by RefreshRenderers. It stays empty until the
        /// model exists, and while empty Update rescans every half second instead of spawning.
        /// </summary>
        private SkinnedMeshRenderer[] _renderers;
        private float _spawnTimer = 0f;
        private float _rescanTimer = 0f;
        /// <summary>
        /// Position where the last afterimage spawned, or the start position from Awake. Movement
        /// is measured from here, so a body that stands still spawns nothing even while active.
        /// </summary>
        private Vector3 _lastPos;
        /// <summary>
        /// Goes up once per spawned afterimage, so consecutive ghosts step along the palette in
        /// EvaluatePaletteColor.
        /// </summary>
        private int _colorStepIndex = 0;
        /// <summary>
        /// Active state from the previous frame. It detects the rising edge for the sound and lets
        /// the shared flag be cleared only once after death.
        /// </summary>
        private bool _wasActive = false;

        private void Awake()
        {
            _body = GetComponent<CharacterBody>();
            _lastPos = transform.position;
            RefreshRenderers();
        }

        private void RefreshRenderers()
        {
            // Prefers the model transform from the model locator and falls back to this object's
            // own children. Passing false skips renderers on inactive objects.
            if (_body == null) return;
            if (_body.modelLocator != null && _body.modelLocator.modelTransform != null)
            {
                _renderers = _body.modelLocator.modelTransform.GetComponentsInChildren<SkinnedMeshRenderer>(false);
            }
            else
            {
                _renderers = GetComponentsInChildren<SkinnedMeshRenderer>(false);
            }
        }

        private void Update()
        {
            // A dead or incomplete body spawns nothing. If it was active, the shared GUI flag is
            // reset once for player bodies so the vignette stops.
            if (_body == null || _body.healthComponent == null || !_body.healthComponent.alive)
            {
                if (_wasActive)
                {
                    _wasActive = false;
                    if (_body != null && _body.isPlayerControlled) SandevistanGlobalManager.IsSandevistanCurrentlyActive = false;
                }
                return;
            }

            // Continuously update runtime movement status variables for the GUI
            float currentBaseSpeed = Mathf.Max(0.01f, _body.baseMoveSpeed);
            float currentGameMoveSpeed = _body.moveSpeed;
            // Bonus is the percent above base speed. For example, base 7 and current 10.5 give
            // (10.5 / 7 - 1) * 100 = 50. The Max above keeps a base speed of 0 from dividing by
            // zero.
            float currentPercentBonus = ((currentGameMoveSpeed / currentBaseSpeed) - 1f) * 100f;

            // Only player-controlled bodies write the shared GUI values. With several player
            // bodies, whichever updates last in a frame decides what is shown.
            if (_body.isPlayerControlled)
            {
                SandevistanGlobalManager.CurrentBaseSpeed = currentBaseSpeed;
                SandevistanGlobalManager.CurrentMoveSpeed = currentGameMoveSpeed;
                SandevistanGlobalManager.CurrentBonusSpeedPercent = currentPercentBonus;
            }

            bool speedTriggerActive = (currentPercentBonus >= SandevistanPlugin.BonusSpeedPercentThreshold.Value);
            // The manual trigger lasts while the manager's countdown is above zero.
            bool manualTriggerActive = SandevistanPlugin.AlwaysActiveTestMode.Value || (SandevistanGlobalManager.ManualActiveTimer > 0f);

            bool isSandevistanActive = speedTriggerActive || manualTriggerActive;

            if (_body.isPlayerControlled)
            {
                SandevistanGlobalManager.IsSandevistanCurrentlyActive = isSandevistanActive;
            }

            // Play cybernetic activation startup sound
            if (isSandevistanActive && !_wasActive && SandevistanPlugin.EnableActivationSound.Value)
            {
                Util.PlaySound("Play_huntress_shift_end", _body.gameObject);
            }
            // Recorded before the early return so the edge check works on the next frame.
            _wasActive = isSandevistanActive;

            if (!isSandevistanActive) return;

            // Without renderers, the rescan timer is the only work done here.
            if (_renderers == null || _renderers.Length == 0)
            {
                _rescanTimer += Time.deltaTime;
                if (_rescanTimer >= 0.5f)
                {
                    _rescanTimer = 0f;
                    RefreshRenderers();
                }
                return;
            }

            _spawnTimer += Time.deltaTime;
            // The spawn timer keeps growing while the body is still, so the first frame that
            // covers the minimum distance spawns at once and restarts both measurements.
            if (_spawnTimer >= SandevistanPlugin.SpawnInterval.Value && Vector3.Distance(transform.position, _lastPos) >= SandevistanPlugin.MinMoveDistance.Value)
            {
                _spawnTimer = 0f;
                _lastPos = transform.position;
                SpawnSnapshot();
            }
        }

        private void SpawnSnapshot()
        {
            if (_renderers == null || _renderers.Length == 0) return;

            _colorStepIndex++;
            Color ghostColor = SandevistanGlobalManager.EvaluatePaletteColor(_colorStepIndex);

            float finalLifetime = SandevistanPlugin.AfterimageLifetime.Value;
            float initialAlpha = SandevistanPlugin.InitialAlpha.Value;
            float scaleMultiplier = SandevistanPlugin.GhostScaleMultiplier.Value;

            GameObject ghostRoot = new GameObject("Sandevistan_Ghost");
            List<Mesh> allBakedMeshes = new List<Mesh>();
            List<Renderer> ghostPartRenderers = new List<Renderer>();

            for (int r = 0; r < _renderers.Length; r++)
            {
                SkinnedMeshRenderer smr = _renderers[r];
                // Disabled, hidden or mesh-less renderers would bake nothing useful, so they get
                // no ghost part.
                if (smr == null || !smr.enabled || !smr.gameObject.activeInHierarchy || smr.sharedMesh == null) continue;

                Mesh bakedMesh = new Mesh();
                bool isSkinned = smr.bones != null && smr.bones.Length > 0;
                smr.BakeMesh(bakedMesh, false);
                allBakedMeshes.Add(bakedMesh);

                GameObject ghostPart = new GameObject("GhostPart");
                ghostPart.transform.SetParent(ghostRoot.transform, false);
                ghostPart.transform.SetPositionAndRotation(smr.transform.position, smr.transform.rotation);
                // Skinned parts get unit scale and unskinned parts copy the renderer's world
                // scale. Both are then multiplied by the configured ghost scale.
                ghostPart.transform.localScale = (isSkinned ? Vector3.one : smr.transform.lossyScale) * scaleMultiplier;

                MeshFilter mf = ghostPart.AddComponent<MeshFilter>();
                mf.sharedMesh = bakedMesh;

                MeshRenderer mr = ghostPart.AddComponent<MeshRenderer>();
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mr.receiveShadows = false;

                // Every part shares one material from SandevistanAfterimage. If that returns null,
                // the part keeps the renderer's default material.
                Material mat = SandevistanAfterimage.GetOrCreateMaterial();
                if (mat != null) mr.sharedMaterial = mat;

                ghostPartRenderers.Add(mr);
            }

            // If no renderer qualified, the empty root is removed so no bare objects pile up.
            if (allBakedMeshes.Count == 0)
            {
                Destroy(ghostRoot);
                return;
            }

            SandevistanAfterimage comp = ghostRoot.AddComponent<SandevistanAfterimage>();
            // The afterimage gets the baked meshes, the renderers to fade, the color, the start
            // alpha and the lifetime.
            comp.Init(allBakedMeshes, ghostPartRenderers, ghostColor, initialAlpha, finalLifetime);
        }
    }
}

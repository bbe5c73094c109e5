/*
 * A ghost that fades out. Init takes the baked meshes, the part renderers and a colour, and points
 * every renderer at one material copy for this ghost. Each Update then lowers the alpha in a
 * straight line with age, and the ghost destroys itself once its lifetime is up. Awake and
 * OnDestroy keep SandevistanGlobalManager.ActiveGhostsCount equal to the ghosts that exist.
 * OnDestroy also frees the material copy and the baked meshes, which the ghost owns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SandevistanMod
{
    public class SandevistanAfterimage : MonoBehaviour
    {
        /// <summary>
        /// Built the first time it is needed, from the manager's chosen shader. While no shader is
        /// found it stays null, so ghosts get no material and ApplyAlpha does nothing.
        /// </summary>
        private static Material _ghostMaterial;

        private List<Mesh> _bakedMeshes;
        private Material _material;
        private Color _color;
        private float _initialAlpha;
        private float _lifetime;
        private float _age = 0f;

        public static Material GetOrCreateMaterial()
        {
            if (_ghostMaterial == null)
            {
                Shader shader = SandevistanGlobalManager.FindBestShader();
                if (shader != null) _ghostMaterial = new Material(shader);
            }
            return _ghostMaterial;
        }

        private void Awake()
        {
            SandevistanGlobalManager.ActiveGhostsCount++;
        }

        public void Init(List<Mesh> bakedMeshes, List<Renderer> partRenderers, Color color, float initialAlpha, float lifetime)
        {
            _bakedMeshes = bakedMeshes;
            _color = color;
            _initialAlpha = initialAlpha;
            _lifetime = lifetime;

            // A copy of the shared material per ghost, so that each ghost keeps its own colour
            Material shared = GetOrCreateMaterial();
            if (shared != null)
            {
                _material = new Material(shared);
                for (int i = 0; i < partRenderers.Count; i++) partRenderers[i].sharedMaterial = _material;
            }
            ApplyAlpha(initialAlpha);
        }

        private void Update()
        {
            _age += Time.deltaTime;
            if (_age >= _lifetime)
            {
                Destroy(gameObject);
                return;
            }
            // Linear fade: with an initial alpha of 0.6 and a lifetime of 0.5 s, at age 0.25 s the
            // alpha is 0.6 × (1 − 0.5) = 0.3.
            ApplyAlpha(_initialAlpha * (1f - _age / _lifetime));
        }

        private void ApplyAlpha(float alpha)
        {
            if (_material == null) return;
            _material.color = new Color(_color.r, _color.g, _color.b, alpha);
            // Emission is scaled by alpha as well, so the glow fades with the body.
            _material.SetColor("_EmColor", _color * (SandevistanPlugin.EmissionIntensity.Value * alpha));
        }

        private void OnDestroy()
        {
            SandevistanGlobalManager.ActiveGhostsCount--;
            if (_material != null) Destroy(_material);
            if (_bakedMeshes == null) return;
            for (int i = 0; i < _bakedMeshes.Count; i++) Destroy(_bakedMeshes[i]);
        }
    }
}

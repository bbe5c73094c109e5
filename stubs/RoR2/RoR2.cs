/*
 * Stand-in for the game: its application object with the load and update events, character bodies
 * with their masters, models and health, sounds that are printed and recorded instead of played,
 * and the table of the game's resources, which the host fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public class RoR2Application : MonoBehaviour
    {
        public static event Action onLoad;
        public static event Action onUpdate;

        private void Start() => onLoad?.Invoke();
        private void Update() => onUpdate?.Invoke();
    }

    public class CharacterBody : MonoBehaviour
    {
        private static readonly List<CharacterBody> instances = new List<CharacterBody>();
        public static readonly ReadOnlyCollection<CharacterBody> readOnlyInstancesList = instances.AsReadOnly();
        public static event Action<CharacterBody> onBodyStartGlobal;

        public bool isPlayerControlled;
        public CharacterMaster master;
        /// <summary>
        /// Both speeds are plain fields that the host sets directly here, whereas in the game
        /// moveSpeed is worked out again in RecalculateStats from base speed, level, items and
        /// buffs.
        /// </summary>
        public float baseMoveSpeed = 7f;
        public float moveSpeed = 7f;

        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        private void Awake() => instances.Add(this);
        private void Start() => onBodyStartGlobal?.Invoke(this);
        private void OnDestroy() => instances.Remove(this);
    }

    public class CharacterMaster : MonoBehaviour
    {
        public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();
    }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health = 100f;
        public bool alive => health > 0f;
    }

    public static class Util
    {
        public static readonly List<string> playedSounds = new List<string>();

        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            playedSounds.Add(soundString + " on " + gameObject.name);
            Console.WriteLine("[Sound] " + playedSounds[playedSounds.Count - 1]);
            return (uint)playedSounds.Count;
        }
    }

    public static class LegacyResourcesAPI
    {
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object asset) ? asset as T : null;
    }
}

/*
 * Stand-in for the Unity engine (no renderer, no scenes on disk): objects and components with the
 * engine's null check, a transform hierarchy, and the life cycle run one frame at a time by
 * Engine.RunFrame, which a host calls in place of the engine's own loop.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool persistent;

        public string name { get; set; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => this == other as Object;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction here happens at once, inside the call, with OnDestroy run and the object
        /// comparing equal to null straight away, whereas Unity waits until the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.gameObject.Remove(c);
            obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).persistent = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake runs here even on an inactive GameObject, whereas Unity holds back Awake until
            // the object first becomes active.
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) child.gameObject.Collect(found, includeInactive);
        }

        internal void Remove(Component component)
        {
            components.Remove(component);
            Engine.Call(component, "OnDestroy");
            component.destroyed = true;
        }

        internal void DestroyAll()
        {
            foreach (Transform child in transform.children.ToArray()) Destroy(child.gameObject);
            transform.SetParent(null, false);
            foreach (Component component in components.ToArray()) Remove(component);
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool started;
        /// <summary>
        /// A plain flag here: changing it, or calling SetActive, never calls OnEnable or OnDisable
        /// as it would in Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                Vector3 scale = parent.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(worldPosition, worldRotation);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }
    }

    /// <summary>The engine's loop, run by the host: one call, one frame.</summary>
    public static class Engine
    {
        public static void RunFrame(float step, params KeyCode[] keysPressed)
        {
            Time.frameCount++;
            // deltaTime always equals unscaledDeltaTime here, as there is no Time.timeScale,
            // whereas in Unity deltaTime is scaled by timeScale and capped by maximumDeltaTime.
            Time.deltaTime = Time.unscaledDeltaTime = step;
            Time.unscaledTime += step;
            Input.keysDown = new HashSet<KeyCode>(keysPressed);

            foreach (Behaviour b in Live().Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (Behaviour b in Live().Where(b => b.started)) Call(b, "Update");
            GUI.BeginFrame();
            // OnGUI runs once per frame here, whereas Unity calls it at least twice, for the
            // Layout and Repaint events, and again for input events.
            foreach (Behaviour b in Live()) Call(b, "OnGUI");
        }

        /// <summary>Loads a new scene: every root object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene()
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (go.transform.parent == null && !go.persistent) Object.Destroy(go);
            }
        }

        public static void DestroyAll()
        {
            foreach (GameObject go in GameObject.all.ToArray()) Object.Destroy(go);
        }

        // Taken before the pass, so components added during it wait for the next frame; checked
        // again as it runs, so one destroyed during it is skipped.
        private static IEnumerable<Behaviour> Live()
        {
            return GameObject.all.SelectMany(go => go.components).OfType<Behaviour>().ToList()
                .Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);
        }

        internal static void Call(Component component, string method)
        {
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Cursor
    {
        public static bool visible;
        /// <summary>
        /// Locked is the starting state here, whereas Unity starts with CursorLockMode.None.
        /// </summary>
        public static CursorLockMode lockState = CursorLockMode.Locked;
    }

    public enum CursorLockMode { None, Locked, Confined }

    /// <summary>
    /// The names match Unity's but the numbers do not, so Space is 3 here and 32 in Unity.
    /// </summary>
    public enum KeyCode
    {
        None, Escape, Return, Space, Tab,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }
}

/*
 * Stand-in for the Unity engine: shaders, materials, textures, meshes and renderers as plain data
 * (nothing is drawn), and IMGUI, which records each frame's drawing in GUI.drawn for the host to
 * read, and lets the host click a control by its text (GUI.Click) for the next frame.
 */
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) : this(source.shader) { _colors = new Dictionary<string, Color>(source._colors); }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => _colors[property] = value;
        public Color GetColor(string property) => _colors.TryGetValue(property, out Color c) ? c : Color.white;
    }

    public class Texture : Object
    {
    }

    public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;
        private readonly int _width;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            _width = width;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * _width + x] = color;
        public void Apply() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];

        // No skeleton moves here, so the current pose is the shared mesh as it stands.
        public void BakeMesh(Mesh mesh, bool useScale) => mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
    }

    /// <summary>One thing IMGUI drew this frame: its kind, text, place and the GUI.color then.</summary>
    public class GUIItem
    {
        public string kind;
        public string text;
        public Rect rect;
        public Color color;
        public override string ToString() => kind + ": " + text;
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static readonly List<GUIItem> drawn = new List<GUIItem>();
        public static Color color = Color.white;
        private static string _clickNext;
        private static string _clicked;

        /// <summary>The host clicks the button, toggle or grid entry with this text in the next frame.</summary>
        public static void Click(string text) => _clickNext = text;

        internal static void BeginFrame()
        {
            drawn.Clear();
            _clicked = _clickNext;
            _clickNext = null;
        }

        internal static bool Record(string kind, string text, Rect rect = default(Rect))
        {
            drawn.Add(new GUIItem { kind = kind, text = text, rect = rect, color = color });
            return text == _clicked;
        }

        public static void DrawTexture(Rect position, Texture image) => Record("Texture", image.name, position);
        /// <summary>
        /// Empty here, so a window never moves, whereas in Unity it lets the user drag the window
        /// by the given area.
        /// </summary>
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            GUI.Record("Window", text, screenRect);
            func(id);
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Record("Label", text);
        public static void Box(string text, params GUILayoutOption[] options) => GUI.Record("Box", text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Record("Button", text);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Record(value ? "Toggle [x]" : "Toggle [ ]", text) ? !value : value;

        public static int SelectionGrid(int selected, string[] texts, int xCount)
        {
            int chosen = selected;
            for (int i = 0; i < texts.Length; i++)
            {
                if (GUI.Record(i == selected ? "Grid [x]" : "Grid [ ]", texts[i])) chosen = i;
            }
            return chosen;
        }

        /// <summary>
        /// This only clamps the value it is given, so neither the host nor GUI.Click can change it,
        /// whereas in Unity the user drags the slider to a new value.
        /// </summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Mathf.Clamp(value, leftValue, rightValue);
        /// <summary>
        /// Returns the position unchanged, so nothing ever scrolls, whereas in Unity the returned
        /// position follows the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
        public static void EndScrollView() { }
        public static void BeginHorizontal(string style = "") { }
        public static void EndHorizontal() { }
        public static void BeginVertical(string style = "") { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
    }
}

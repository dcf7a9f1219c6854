// Unity engine stand-in: immediate-mode GUI. Nothing is rendered: each repaint pass records what is
// drawn (text, boxes, textures by name, buttons, toggles, windows) with its rect on the screen, and
// a queued click reaches the button under it in a pass of its own, as the engine's event pass.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        Repaint = 7,
        Layout = 8,
        Used = 12,
    }

    public sealed class Event
    {
        private static readonly Event s_current = new Event();

        public EventType type;

        public static Event current
        {
            get { return s_current; }
        }
    }

    public sealed class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public sealed class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public sealed class GUIStyle
    {
        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = new GUIStyleState();
            normal.textColor = other.normal.textColor;
            normal.background = other.normal.background;
            padding = new RectOffset();
            padding.left = other.padding.left;
            padding.right = other.padding.right;
            padding.top = other.padding.top;
            padding.bottom = other.padding.bottom;
            fontSize = other.fontSize;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }

        internal GUIStyle(string name)
        {
            this.name = name;
        }

        public static GUIStyle none
        {
            get { return new GUIStyle("none"); }
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        private readonly List<GUIStyle> m_styles = new List<GUIStyle>();

        public GUIStyle box = new GUIStyle("box");
        public GUIStyle label = new GUIStyle("label");
        public GUIStyle button = new GUIStyle("button");
        public GUIStyle window = new GUIStyle("window");

        internal void AddStyle(string styleName)
        {
            m_styles.Add(new GUIStyle(styleName));
        }

        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in new[] { box, label, button, window })
            {
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
                    return s;
            }
            return m_styles.Find(s => string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A missing name is logged, then created and kept in the skin, so later lookups of it
        /// succeed silently; Unity returns a fallback style and adds nothing to the skin.
        /// </summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s == null)
            {
                Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
                s = new GUIStyle(styleName);
                m_styles.Add(s);
            }
            return s;
        }
    }

    /// <summary>One thing a GUI pass drew, with its rect on the screen.</summary>
    public sealed class DrawnItem
    {
        public string Kind;
        public string Text;
        public Rect Rect;

        public override string ToString()
        {
            return Kind + " \"" + Text + "\" (" + Rect.x.ToString("0") + ", " + Rect.y.ToString("0") + ", " + Rect.width.ToString("0") + ", " + Rect.height.ToString("0") + ")";
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin s_skin;
        private static GUISkin s_defaultSkin;
        private static readonly List<Vector2> s_groupOffsets = new List<Vector2>();
        private static readonly List<Rect> s_clips = new List<Rect>();
        private static List<DrawnItem> s_recording;
        private static Vector2? s_click;
        private static string s_nextControlName;
        private static string s_focusedControl = string.Empty;

        /// <summary>
        /// Colors and depth are only stored and reset for each script; nothing recorded uses them,
        /// where Unity tints drawing with the colors and orders scripts' GUI by depth.
        /// </summary>
        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static Color backgroundColor = Color.white;
        public static bool enabled = true;
        public static int depth;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        /// <summary>What the last repaint pass drew, in drawing order.</summary>
        public static List<DrawnItem> LastFrame = new List<DrawnItem>();

        public static GUISkin skin
        {
            get
            {
                if (s_skin == null)
                {
                    if (s_defaultSkin == null)
                    {
                        s_defaultSkin = new GUISkin();
                        s_defaultSkin.name = "GameSkin";
                    }
                    s_skin = s_defaultSkin;
                }
                return s_skin;
            }
            set { s_skin = value; }
        }

        internal static void Reset()
        {
            LastFrame = new List<DrawnItem>();
            s_recording = null;
            s_click = null;
            s_skin = null;
            s_defaultSkin = null;
            s_focusedControl = string.Empty;
            BeginScript();
        }

        internal static void BeginPass(EventType type, Vector2? click)
        {
            Event.current.type = type;
            s_click = click;
            s_recording = type == EventType.Repaint ? new List<DrawnItem>() : null;
        }

        internal static void EndPass()
        {
            if (s_recording != null)
                LastFrame = s_recording;
            s_recording = null;
            s_click = null;
        }

        // The state each script's OnGUI starts with.
        internal static void BeginScript()
        {
            matrix = Matrix4x4.identity;
            color = Color.white;
            contentColor = Color.white;
            backgroundColor = Color.white;
            enabled = true;
            depth = 0;
            s_groupOffsets.Clear();
            s_clips.Clear();
        }

        private static Rect ToScreen(Rect rect)
        {
            float x = rect.x, y = rect.y;
            foreach (Vector2 offset in s_groupOffsets)
            {
                x += offset.x;
                y += offset.y;
            }
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(x, y, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(x + rect.width, y + rect.height, 0f));
            return Rect.MinMaxRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
        }

        private static bool Visible(Rect screenRect)
        {
            if (s_clips.Count == 0)
                return true;
            Rect clip = s_clips[s_clips.Count - 1];
            return screenRect.xMax > clip.xMin && screenRect.xMin < clip.xMax && screenRect.yMax > clip.yMin && screenRect.yMin < clip.yMax;
        }

        private static void Record(string kind, string text, Rect rect)
        {
            if (s_recording == null)
                return;
            Rect screenRect = ToScreen(rect);
            if (!Visible(screenRect))
                return;
            DrawnItem item = new DrawnItem();
            item.Kind = kind;
            item.Text = text ?? string.Empty;
            item.Rect = screenRect;
            s_recording.Add(item);
        }

        internal static void RecordTexture(Rect screenRect, Texture texture)
        {
            if (texture != null && Event.current.type == EventType.Repaint)
                Record("Texture", texture.name, screenRect);
        }

        // True once for the first control of the event pass under the queued click.
        private static bool TakeClick(Rect rect)
        {
            if (!s_click.HasValue || !enabled)
                return false;
            Rect screenRect = ToScreen(rect);
            Vector2 p = s_click.Value;
            if (!screenRect.Contains(p))
                return false;
            if (s_clips.Count > 0 && !s_clips[s_clips.Count - 1].Contains(p))
                return false;
            s_click = null;
            return true;
        }

        private static string TakeControlName()
        {
            string n = s_nextControlName;
            s_nextControlName = null;
            return n;
        }

        public static void Label(Rect position, string text)
        {
            Record("Label", text, position);
        }

        /// <summary>
        /// The style is ignored here and in every overload below that takes one, where Unity draws
        /// with its font, padding, alignment and background.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("Label", text, position);
        }

        public static void Box(Rect position, string text)
        {
            Record("Box", text, position);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Record("Box", text, position);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            if (image != null)
                Record("Texture", image.name, position);
        }

        /// <summary>
        /// texCoords is ignored, where Unity draws only that part of the texture.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            DrawTexture(position, image);
        }

        /// <summary>
        /// A queued click inside the rect returns true in that pass, without the press and release
        /// that Unity's button needs; a name set by SetNextControlName is dropped.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            TakeControlName();
            Record("Button", text, position);
            return TakeClick(position);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            TakeControlName();
            Record(value ? "Toggle[on]" : "Toggle[off]", text, position);
            return TakeClick(position) ? !value : value;
        }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            return Toggle(position, value, text);
        }

        public static bool Toggle(Rect position, bool value, Texture image)
        {
            return Toggle(position, value, image != null ? image.name : string.Empty);
        }

        public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style)
        {
            return Toggle(position, value, image);
        }

        public static void BeginGroup(Rect position)
        {
            Rect screenRect = ToScreen(position);
            s_groupOffsets.Add(new Vector2(position.x, position.y));
            s_clips.Add(s_clips.Count == 0 ? screenRect : Intersect(s_clips[s_clips.Count - 1], screenRect));
        }

        public static void EndGroup()
        {
            if (s_groupOffsets.Count > 0)
            {
                s_groupOffsets.RemoveAt(s_groupOffsets.Count - 1);
                s_clips.RemoveAt(s_clips.Count - 1);
            }
        }

        /// <summary>
        /// Nothing scrolls here, so the position comes back unchanged, where Unity returns the
        /// position the user scrolled to.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Rect screenRect = ToScreen(position);
            s_groupOffsets.Add(new Vector2(position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y));
            s_clips.Add(s_clips.Count == 0 ? screenRect : Intersect(s_clips[s_clips.Count - 1], screenRect));
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            EndGroup();
        }

        private static Rect Intersect(Rect a, Rect b)
        {
            float xMin = Math.Max(a.xMin, b.xMin), yMin = Math.Max(a.yMin, b.yMin);
            float xMax = Math.Min(a.xMax, b.xMax), yMax = Math.Min(a.yMax, b.yMax);
            return Rect.MinMaxRect(xMin, yMin, Math.Max(xMin, xMax), Math.Max(yMin, yMax));
        }

        public static void SetNextControlName(string name)
        {
            s_nextControlName = name;
        }

        /// <summary>
        /// The name is stored but no control reads it, unlike Unity, which moves keyboard focus to
        /// that control.
        /// </summary>
        public static void FocusControl(string name)
        {
            s_focusedControl = name ?? string.Empty;
        }

        // A window is drawn where it is asked and its function lays out its contents inside it.
        internal static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Record("Window", text, clientRect);
            BeginGroup(clientRect);
            try
            {
                // The function runs at once inside the caller's OnGUI, where Unity runs window
                // functions after OnGUI; windows can't be dragged, so the rect comes back as
                // given.
                func(id);
            }
            finally
            {
                EndGroup();
            }
            return clientRect;
        }

        /// <summary>The last frame's drawing as lines of text.</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DrawnItem item in LastFrame)
                sb.AppendLine(item.ToString());
            return sb.ToString();
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The rect is kept as given, where Unity fits a layout window to its contents.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style)
        {
            return GUI.Window(id, screenRect, func, text);
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            return GUI.Window(id, screenRect, func, text);
        }

        /// <summary>
        /// Both calls do nothing, where Unity stacks the controls between them vertically.
        /// </summary>
        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
    }

    public sealed class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard s_open;

        public string text;
        public bool active;
        public bool done;

        /// <summary>
        /// keyboardType is ignored.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            TouchScreenKeyboard k = new TouchScreenKeyboard();
            k.text = text;
            k.active = true;
            s_open = k;
            return k;
        }

        /// <summary>Types text into the open keyboard and closes it with Done; false when none is open.</summary>
        public static bool Type(string typed)
        {
            TouchScreenKeyboard k = s_open;
            if (k == null || !k.active)
                return false;
            k.text = typed;
            k.done = true;
            k.active = false;
            s_open = null;
            return true;
        }

        internal static void Reset()
        {
            s_open = null;
        }
    }
}

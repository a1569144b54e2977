// Part of the stand-in for the game engine: the immediate-mode GUI (textures, styles, skins and the
// GUI controls), written from what the scripts call; it is not the real engine's code. Controls
// draw nothing: they record what one OnGUI pass shows (GUI.LastPass), which the text shell prints
// with GUI.Format, and they answer the mouse and typing that Input holds for this frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public Texture() { }
        public Texture(string name) { this.name = name; }
    }

    /// <summary>A blank placeholder image that only carries a name (what it would show).</summary>
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(string name) : base(name) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public bool wordWrap;
        public int fontSize;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment; wordWrap = other.wordWrap; fontSize = other.fontSize;
            normal = new GUIStyleState { background = other.normal?.background, textColor = other.normal?.textColor ?? Color.black };
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(),
            window = new GUIStyle(), toggle = new GUIStyle(), textField = new GUIStyle();
    }

    public class GUIContent
    {
        public string text = "";
        public Texture image;

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }

        // Not in the engine's API: lets GUI.Button(Rect, Texture, GUIStyle) calls bind (see GUI.Button).
        public static implicit operator GUIContent(string text) => new GUIContent(text);
        public static implicit operator GUIContent(Texture image) => new GUIContent(image);
    }

    /// <summary>One thing an OnGUI pass drew (host side: what the shell prints and clicks).</summary>
    public class GUIControl
    {
        /// <summary>Title of the window it is in; "" for a top-level control. For a Window, its own title.</summary>
        public string Window;
        /// <summary>Label, Button, RepeatButton, Box, Toggle, TextField, Toolbar or Window.</summary>
        public string Kind;
        /// <summary>Text or texture name; Toggle "[x] text" / "[ ] text"; TextField its text; Toolbar "a|b|c [selected]".</summary>
        public string Caption;
        /// <summary>The caption without state: what `click TEXT` matches (Toggle text, Window title; null for a Toolbar).</summary>
        public string Text;
        /// <summary>Toolbar cells (they split Rect's width evenly); null for other kinds.</summary>
        public string[] Cells;
        /// <summary>Absolute screen rect, GUI coordinates (y down, 800 x 600).</summary>
        public Rect Rect;
        /// <summary>GUI.enabled when it was drawn.</summary>
        public bool Enabled;
        /// <summary>Which GUI.Window call of the pass it belongs to (0, 1, ...); -1 for top level.</summary>
        public int WindowIndex = -1;
        /// <summary>For a Window: the id given to GUI.Window, and whether BringWindowToFront named it.</summary>
        public int WindowId = -1;
        public bool Front;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        sealed class PendingWindow { public int id, index; public Rect rect; public WindowFunction func; public string title; public GUISkin skin; public bool enabled; }

        static GUISkin skinSet, defaultSkin = new GUISkin();
        static List<GUIControl> current = new List<GUIControl>();
        static List<GUIControl> last = new List<GUIControl>();
        static readonly Queue<PendingWindow> pending = new Queue<PendingWindow>();
        static readonly List<Vector2> origins = new List<Vector2>();
        static string windowTitle = "";
        static int windowIndex = -1, windowCount;
        static string focusWindow; static Rect focusRect; static bool focusFresh;

        // ---- state the scripts set ----

        /// <summary>Never null: setting null falls back to the default skin.</summary>
        public static GUISkin skin { get => skinSet ?? defaultSkin; set => skinSet = value; }
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        // ---- host side ----

        /// <summary>What the last finished pass drew, in drawing order.</summary>
        public static IReadOnlyList<GUIControl> LastPass => last;

        /// <summary>Starts an OnGUI pass: clears the record, enabled = true, colours white (the skin is kept).</summary>
        public static void BeginPass()
        {
            current = new List<GUIControl>();
            pending.Clear(); origins.Clear();
            windowTitle = ""; windowIndex = -1; windowCount = 0;
            enabled = true; color = contentColor = backgroundColor = Color.white;
        }

        /// <summary>Runs the window functions queued by GUI.Window; call right after each OnGUI returns.
        /// A window function that throws is reported through Engine.Fail and the others still run.</summary>
        public static void RunPendingWindows()
        {
            while (pending.Count > 0)
            {
                var w = pending.Dequeue();
                GUISkin keptSkin = skinSet; bool keptEnabled = enabled;
                var keptOrigins = origins.ToList();
                skinSet = w.skin; enabled = w.enabled;
                origins.Clear(); origins.Add(new Vector2(w.rect.x, w.rect.y));
                windowTitle = w.title; windowIndex = w.index;
                // A script error in a window function is reported like one in OnGUI and the pass goes on.
                try { w.func?.Invoke(w.id); }
                catch (Exception e) { Engine.Fail((w.func?.Method.DeclaringType?.Name ?? "GUI") + "." + w.func?.Method.Name, e); }
                finally
                {
                    windowTitle = ""; windowIndex = -1;
                    origins.Clear(); origins.AddRange(keptOrigins);
                    skinSet = keptSkin; enabled = keptEnabled;
                }
            }
        }

        /// <summary>Ends the pass (running any window still queued): the record becomes LastPass.</summary>
        public static void EndPass()
        {
            RunPendingWindows();
            last = current;
            current = new List<GUIControl>();
            origins.Clear();
        }

        /// <summary>Back to the start state (default skin, no focus, empty record), e.g. between tests.</summary>
        public static void Reset()
        {
            skinSet = null; defaultSkin = new GUISkin();
            focusWindow = null; focusFresh = false;
            last = new List<GUIControl>();
            BeginPass();
        }

        /// <summary>The controls in the order Format prints them: top-level ones, then each window and its controls.</summary>
        public static List<GUIControl> Ordered(IReadOnlyList<GUIControl> pass)
        {
            var list = pass.Where(c => c.WindowIndex < 0).ToList();
            foreach (var w in pass.Where(c => c.Kind == "Window").OrderBy(c => c.WindowIndex))
            {
                list.Add(w);
                list.AddRange(pass.Where(c => c.WindowIndex == w.WindowIndex && c.Kind != "Window"));
            }
            return list;
        }

        /// <summary>The screen as the shell's `screen` command prints it.</summary>
        public static string Format(IReadOnlyList<GUIControl> pass)
        {
            var sb = new StringBuilder();
            var ordered = Ordered(pass ?? new List<GUIControl>());
            if (ordered.Count == 0 || ordered[0].WindowIndex < 0) sb.Append("[screen]\n");
            foreach (var c in ordered)
            {
                if (c.Kind == "Window") sb.Append('[').Append(OneLine(c.Caption)).Append("] ").Append(Fmt(c.Rect)).Append('\n');
                else sb.Append("  ").Append(c.Kind).Append(" \"").Append(OneLine(c.Caption)).Append("\" ").Append(Fmt(c.Rect))
                        .Append(c.Enabled ? "" : " disabled").Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Where to click the nth (1-based, in Format order) control whose Text or Caption is text, or the
        /// toolbar cell named text: the centre of the control or cell, GUI coordinates. False if none.
        /// </summary>
        public static bool FindClickPoint(IReadOnlyList<GUIControl> pass, string text, int nth, out Vector2 point)
        {
            point = Vector2.zero;
            foreach (var c in Ordered(pass ?? new List<GUIControl>()))
            {
                var r = c.Rect;
                if (c.Cells != null)
                {
                    int i = Array.IndexOf(c.Cells, text);
                    if (i < 0 && c.Caption != text) continue;
                    if (--nth > 0) continue;
                    float w = r.width / Math.Max(1, c.Cells.Length);
                    point = new Vector2(r.x + w * Math.Max(0, i) + w / 2, r.y + r.height / 2);
                    return true;
                }
                if (c.Text != text && c.Caption != text && OneLine(c.Caption) != text) continue;
                if (--nth > 0) continue;
                point = new Vector2(r.x + r.width / 2, r.y + r.height / 2);
                return true;
            }
            return false;
        }

        static string OneLine(string s) => (s ?? "").Replace("\r\n", "\n").Replace("\n", " / ");
        static string Num(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
        static string Fmt(Rect r) => "(" + Num(r.x) + "," + Num(r.y) + "," + Num(r.width) + "," + Num(r.height) + ")";

        // ---- helpers for the controls ----

        static Vector2 Origin => origins.Count > 0 ? origins[origins.Count - 1] : Vector2.zero;
        static Rect Abs(Rect r) { var o = Origin; return new Rect(o.x + r.x, o.y + r.y, r.width, r.height); }

        static bool Inside(Rect a)
        {
            var m = Input.guiMousePosition;
            return m.x >= a.x && m.x < a.x + a.width && m.y >= a.y && m.y < a.y + a.height;
        }

        static bool Clicked(Rect abs) => enabled && Input.GetMouseButtonDown(0) && Inside(abs);

        static GUIControl Record(string kind, string caption, Rect abs, string text = null)
        {
            var c = new GUIControl { Window = windowTitle, Kind = kind, Caption = caption ?? "", Text = text ?? caption ?? "", Rect = abs, Enabled = enabled, WindowIndex = windowIndex };
            current.Add(c);
            return c;
        }

        static bool Same(Rect p, Rect q) => p.x == q.x && p.y == q.y && p.width == q.width && p.height == q.height;
        static string Name(Texture t) => t is null ? "" : t.name ?? "";
        static string Caption(GUIContent c) => c is null ? "" : !string.IsNullOrEmpty(c.text) ? c.text : Name(c.image);

        // ---- windows, groups, scroll views ----

        /// <summary>Records the window and queues its function (run by RunPendingWindows); returns the rect unchanged.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            var index = windowCount++;
            var c = new GUIControl { Window = text ?? "", Kind = "Window", Caption = text ?? "", Text = text ?? "", Rect = clientRect, Enabled = enabled, WindowIndex = index, WindowId = id };
            current.Add(c);
            pending.Enqueue(new PendingWindow { id = id, index = index, rect = clientRect, func = func, title = text ?? "", skin = skinSet, enabled = enabled });
            return clientRect;
        }

        /// <summary>Only recorded (the window's Front flag): the stand-in has no z-order.</summary>
        public static void BringWindowToFront(int windowID)
        {
            var w = current.LastOrDefault(c => c.Kind == "Window" && c.WindowId == windowID);
            if (w != null) w.Front = true;
        }

        public static void BeginGroup(Rect position) { var a = Abs(position); origins.Add(new Vector2(a.x, a.y)); }
        public static void EndGroup() { if (origins.Count > 0) origins.RemoveAt(origins.Count - 1); }

        /// <summary>Offsets what follows by position minus scroll; returns scroll unchanged (the shell cannot scroll).</summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            var a = Abs(position);
            origins.Add(new Vector2(a.x - scrollPosition.x, a.y - scrollPosition.y));
            return scrollPosition;
        }
        public static void EndScrollView() => EndGroup();

        // ---- controls ----

        public static void Label(Rect position, string text) => Record("Label", text, Abs(position));
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
        public static void Label(Rect position, Texture image) => Record("Label", Name(image), Abs(position));
        public static void Label(Rect position, GUIContent content) => Record("Label", Caption(content), Abs(position));
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Label(position, content);

        public static void Box(Rect position, string text) => Record("Box", text, Abs(position));
        public static void Box(Rect position, string text, GUIStyle style) => Box(position, text);
        public static void Box(Rect position, Texture image) => Record("Box", Name(image), Abs(position));
        public static void Box(Rect position, GUIContent content) => Record("Box", Caption(content), Abs(position));
        public static void Box(Rect position, GUIContent content, GUIStyle style) => Box(position, content);

        static bool DoButton(Rect position, string caption)
        {
            var a = Abs(position);
            Record("Button", caption, a);
            return Clicked(a);
        }
        public static bool Button(Rect position, string text) => DoButton(position, text);
        public static bool Button(Rect position, string text, GUIStyle style) => DoButton(position, text);
        public static bool Button(Rect position, Texture image) => DoButton(position, Name(image));
        public static bool Button(Rect position, GUIContent content) => DoButton(position, Caption(content));
        // A Texture with a style goes through GUIContent's implicit conversion: with a separate
        // (Rect, Texture, GUIStyle) overload, a dynamic call whose texture is null (MinionSpawn.cs:180)
        // would be ambiguous; this way null picks the string overload and a texture this one.
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => DoButton(position, Caption(content));

        /// <summary>True while mouse button 0 is held inside it (and GUI.enabled).</summary>
        public static bool RepeatButton(Rect position, string text)
        {
            var a = Abs(position);
            Record("RepeatButton", text, a);
            return enabled && Input.GetMouseButton(0) && Inside(a);
        }

        /// <summary>Flips value when clicked.</summary>
        public static bool Toggle(Rect position, bool value, string text)
        {
            var a = Abs(position);
            if (Clicked(a)) value = !value;
            Record("Toggle", (value ? "[x] " : "[ ] ") + text, a, text);
            return value;
        }

        /// <summary>Index of the clicked cell (cells split the width evenly), else selected.</summary>
        public static int Toolbar(Rect position, int selected, string[] texts)
        {
            var a = Abs(position);
            texts = texts ?? new string[0];
            if (texts.Length > 0 && Clicked(a))
                selected = Math.Min(texts.Length - 1, Math.Max(0, (int)((Input.guiMousePosition.x - a.x) / (a.width / texts.Length))));
            var c = Record("Toolbar", string.Join("|", texts) + " [" + selected + "]", a);
            c.Text = null; c.Cells = (string[])texts.Clone();
            return selected;
        }

        /// <summary>
        /// A click inside gives it focus (the next typing replaces the whole text, later typing
        /// appends; '\b' erases); a click elsewhere takes focus away. The result is cut to maxLength.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength)
        {
            var a = Abs(position);
            text = text ?? "";
            bool focused = focusWindow == windowTitle && Same(focusRect, a);
            if (enabled && Input.GetMouseButtonDown(0))
            {
                if (Inside(a)) { focusWindow = windowTitle; focusRect = a; focusFresh = focused = true; }
                else if (focused) { focusWindow = null; focused = false; }
            }
            var typed = Input.typedText;
            if (enabled && focused && typed.Length > 0)
            {
                var sb = new StringBuilder(focusFresh ? "" : text);
                focusFresh = false;
                foreach (var ch in typed)
                    if (ch == '\b') { if (sb.Length > 0) sb.Length--; }
                    else sb.Append(ch);
                text = sb.ToString();
            }
            if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
            Record("TextField", text, a);
            return text;
        }
    }
}

// Stand-in for Unity 4's immediate-mode GUI, recorded as text: each OnGUI pass lists what it draws
// (labels, buttons, text fields) in order. A button returns true once when the host clicked a button
// of that text; a text field returns what the host typed into it (cut to its length).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState { public Texture2D background; public Color textColor = Color.white; }
	public class GUIStyle {
		public string name = "";
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public float fixedWidth, fixedHeight;
		public GUIStyle() {}
		public GUIStyle(GUIStyle other) { name = other.name; alignment = other.alignment; normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor }; hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor }; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; }
	}
	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), textArea = new GUIStyle(), textField = new GUIStyle(), box = new GUIStyle(), verticalScrollbar = new GUIStyle();
		public GUIStyle[] customStyles = { new GUIStyle(), new GUIStyle(), new GUIStyle(), new GUIStyle() };
		readonly Dictionary<string, GUIStyle> named = new Dictionary<string, GUIStyle>();
		public GUIStyle GetStyle(string name) { GUIStyle s; if (!named.TryGetValue(name, out s)) named[name] = s = new GUIStyle { name = name }; return s; }
	}
	public class GUIContent {
		public string text = "", tooltip = "";
		public Texture image;
		public GUIContent() {}
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
		internal string Caption() { return !string.IsNullOrEmpty(text) ? text : !string.IsNullOrEmpty(tooltip) ? tooltip : image ? "<" + image.name + ">" : ""; }
	}
	public class GUILayoutOption {}

	public static class GUI {
		static GUISkin defaultSkin = new GUISkin(), current = defaultSkin;
		static List<string> pass = new List<string>();
		/// <summary>What the last complete OnGUI pass drew, in order.</summary>
		public static List<string> LastPass = new List<string>();
		static readonly Dictionary<string, int> buttonsSeen = new Dictionary<string, int>();
		static int fieldsSeen;
		static string clickText; static int clickIndex;
		static int typeIndex; static string typeText;
		public static bool ClickPending { get { return clickText != null; } }
		public static bool TypePending { get { return typeText != null; } }
		public static bool changed;
		public static string tooltip = "";
		public static Color color = Color.white;
		public static GUISkin skin { get { return current; } set { current = value ?? defaultSkin; } }

		/// <summary>The host clicks the Nth (from 1) button of that text in the next pass.</summary>
		public static void Click(string text, int n = 1) { clickText = text; clickIndex = n; }
		/// <summary>The host types into the Nth (from 1) text field of the next pass.</summary>
		public static void Type(int n, string text) { typeIndex = n; typeText = text; }
		internal static void Reset() { clickText = typeText = null; LastPass = new List<string>(); current = defaultSkin = new GUISkin(); color = Color.white; }
		internal static void BeginPass() {
			pass = new List<string>(); buttonsSeen.Clear(); fieldsSeen = 0; changed = false; tooltip = "";
			Event.current = new Event { type = EventType.Repaint, keyCode = Input.FirstKeyDown };
			if (Input.AnyKeyDown) Event.current.type = EventType.KeyDown;
		}
		internal static void EndPass() { LastPass = pass; }

		internal static void Record(string kind, string text) { pass.Add(kind + ": " + text + (color == Color.white ? "" : " " + color)); }
		internal static bool Pressed(string text) {
			Record("Button", text);
			int n; buttonsSeen.TryGetValue(text, out n); buttonsSeen[text] = ++n;
			if (clickText != null && clickText == text && clickIndex == n) { clickText = null; changed = true; return true; }
			return false;
		}
		internal static string Field(string text, int maxLength) {
			fieldsSeen++;
			if (typeText != null && typeIndex == fieldsSeen) {
				text = maxLength >= 0 && typeText.Length > maxLength ? typeText.Substring(0, maxLength) : typeText;
				typeText = null; changed = true;
			}
			Record("TextArea", text);
			return text;
		}

		/// <summary>
		/// In this stub the Rect and any style are ignored and nothing is drawn; a button returns
		/// true only when the host asked for it through Click, unlike Unity, where it returns true
		/// when the user clicks inside the rectangle.
		/// </summary>
		public static bool Button(Rect r, string text) { return Pressed(text); }
		public static bool Button(Rect r, GUIContent content) { return Pressed(content.Caption()); }
		public static bool Button(Rect r, Texture image) { return Pressed(new GUIContent(image).Caption()); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Pressed(text); }
		public static void Label(Rect r, string text) { Record("Label", text); }
		public static void Label(Rect r, string text, GUIStyle style) { Record("Label", text); }
		public static void Label(Rect r, Texture image) { Record("Image", image ? image.name : ""); }
		public static void Label(Rect r, GUIContent content) { Record("Label", content.Caption()); }
		public static void Label(Rect r, GUIContent content, GUIStyle style) { Record("Label", content.Caption()); }
		public static void DrawTexture(Rect r, Texture image) { Record("Image", image ? image.name : ""); }
	}

	public static class GUILayoutUtility {
		// Nothing is laid out here (no rendering): every element has one label's size.
		public static Rect GetLastRect() { return new Rect(0, 0, 100, 20); }
	}

	public static class GUILayout {
		/// <summary>
		/// The width is ignored and the option carries no size, unlike Unity's, which fixes the
		/// element's width.
		/// </summary>
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static bool Button(string text, params GUILayoutOption[] o) { return GUI.Pressed(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) { return GUI.Pressed(text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] o) { return GUI.Pressed(content.Caption()); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] o) { return GUI.Pressed(content.Caption()); }
		public static bool Button(Texture image, params GUILayoutOption[] o) { return GUI.Pressed(new GUIContent(image).Caption()); }
		public static void Label(string text, params GUILayoutOption[] o) { GUI.Record("Label", text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) { GUI.Record("Label", text); }
		public static void Label(GUIContent content, params GUILayoutOption[] o) { GUI.Record("Label", content.Caption()); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] o) { GUI.Record("Label", content.Caption()); }
		public static void Label(Texture image, params GUILayoutOption[] o) { GUI.Record("Image", image ? image.name : ""); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] o) { GUI.Record("Image", image ? image.name : ""); }
		public static string TextArea(string text, params GUILayoutOption[] o) { return GUI.Field(text, -1); }
		public static string TextArea(string text, int maxLength, params GUILayoutOption[] o) { return GUI.Field(text, maxLength); }
		/// <summary>
		/// Spacing, areas and layout groups do nothing here, unlike Unity, which uses them to
		/// position the elements that follow.
		/// </summary>
		public static void Space(float pixels) {}
		public static void FlexibleSpace() {}
		public static void BeginArea(Rect r) {}
		public static void EndArea() {}
		public static void BeginHorizontal(params GUILayoutOption[] o) {}
		public static void EndHorizontal() {}
		public static void BeginVertical(params GUILayoutOption[] o) {}
		public static void EndVertical() {}
		/// <summary>
		/// This returns the position it was given, unlike Unity, which returns the scroll position
		/// after the user has scrolled.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) { return pos; }
		public static Vector2 BeginScrollView(Vector2 pos, GUIStyle style) { return pos; }
		public static void EndScrollView() {}
	}
}

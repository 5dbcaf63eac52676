// Stand-in for the Unity engine: the immediate-mode GUI and gizmos. Nothing is drawn (OnGUI is never sent);
// these are holders so the debug screens compile.
namespace UnityEngine
{
	public enum TextAnchor { MiddleCenter = 4 }
	public enum TextClipping { Overflow = 0, Clip = 1 }
	public enum FontStyle { Normal = 0 }

	public class GUIStyle
	{
		internal GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; clipping = other.clipping; wordWrap = other.wordWrap; fixedHeight = other.fixedHeight; }
		public int fontSize { get; set; }
		public TextClipping clipping { get; set; }
		public bool wordWrap { get; set; }
		public float fixedHeight { get; set; }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle toggle { get; set; } = new GUIStyle();
		public GUIStyle horizontalSlider { get; set; } = new GUIStyle();
		public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
	}

	public sealed class GUILayoutOption { internal GUILayoutOption() { } }

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		/// <summary>
		/// Always false in this stub, so code behind a button never runs; in Unity it is true in
		/// the frame the button is clicked.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) { return value; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

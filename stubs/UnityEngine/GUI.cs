// Stand-in for UnityEngine.GUI, GUIStyle, GUIStyleState and Gizmos (Unity engine): immediate-mode
// drawing draws nothing; controls return the value they are given; styles keep their settings.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize;
		public bool wordWrap;
		public bool richText = true;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			alignment = other.alignment;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			richText = other.richText;
		}
	}

	public class GUI
	{
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return false; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}

	public class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

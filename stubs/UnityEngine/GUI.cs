// Stand-in for UnityEngine.GUI, GUIStyle, GUIStyleState and Gizmos (Unity engine): immediate-mode
// drawing draws nothing; controls return the value they are given; styles keep their settings.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize;

		public GUIStyle() { }
	}

	public class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
	}

	public class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
	}
}

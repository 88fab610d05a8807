// Stand-in for UnityEngine.GUI, GUIStyle, GUIStyleState and Gizmos (Unity engine): immediate-mode
// drawing draws nothing; a label's text is logged when the text at its place changes; controls
// return the value they are given; styles keep their settings.
using System.Collections.Generic;
using UnityEngine.Hosting;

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
		// The text last drawn at each place (a label's top left corner), since the world was reset or a
		// scene loaded.
		static readonly Dictionary<(float, float), string> s_Labels = new Dictionary<(float, float), string>();

		public static void Label(Rect position, string text, GUIStyle style)
		{
			var place = (position.x, position.y);
			string shown;
			if (s_Labels.TryGetValue(place, out shown) && shown == text) return;
			s_Labels[place] = text;
			if (!string.IsNullOrEmpty(text)) Engine.Log("Label: " + text);
		}

		internal static void ClearLabels() { s_Labels.Clear(); }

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

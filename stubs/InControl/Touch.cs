// Stand-in for InControl.Touch (InControl plug-in): one finger on the screen in pixels. TouchManager
// keeps one object a finger and updates it each frame, so a kept reference sees the finger end.
using UnityEngine;

namespace InControl
{
	public class Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}
}

// Stand-in for InControl.TouchManager (InControl plug-in): the component the host puts on the
// "InControl" object, and the static list of touches, built each frame from the engine stand-in's
// UnityEngine.Input.touches. A new finger is Began, then Moved or Stationary; a finger that is gone
// (or that the engine reports ended) stays one frame as Ended, then leaves the list.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
	public class TouchManager : SingletonMonoBehavior<TouchManager>
	{
		public Camera touchCamera;

		static readonly List<Touch> touches = new List<Touch>();
		static readonly ReadOnlyCollection<Touch> readOnlyTouches = touches.AsReadOnly();
		static bool started;

		public static ReadOnlyCollection<Touch> Touches
		{
			get
			{
				// The first use reads this frame's touches at once; later frames update from PreUpdate.
				if (!started)
				{
					started = true;
					InputUpdater.Hook();
					UpdateTouches();
				}
				return readOnlyTouches;
			}
		}

		void Awake()
		{
			// The input manager's object is kept across scene loads, as the plug-in's manager keeps it.
			DontDestroyOnLoad(gameObject);
			InputUpdater.Hook();
		}

		internal static void UpdateTouches()
		{
			started = true;
			touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);

			HashSet<int> seen = new HashSet<int>();
			foreach (UnityEngine.Touch input in Input.touches)
			{
				seen.Add(input.fingerId);
				Touch touch = touches.Find(t => t.fingerId == input.fingerId);
				if (touch == null)
				{
					touch = new Touch { fingerId = input.fingerId, position = input.position, deltaPosition = Vector2.zero, phase = TouchPhase.Began };
					touches.Add(touch);
				}
				else
				{
					touch.deltaPosition = input.position - touch.position;
					touch.position = input.position;
					touch.phase = touch.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
				}
				if (input.phase == TouchPhase.Ended || input.phase == TouchPhase.Canceled)
					touch.phase = input.phase;
			}

			// A lifted finger keeps its last position and movement for its Ended frame.
			foreach (Touch touch in touches)
				if (!seen.Contains(touch.fingerId))
					touch.phase = TouchPhase.Ended;
		}
	}
}

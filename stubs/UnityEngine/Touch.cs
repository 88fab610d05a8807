// Stand-in for UnityEngine.Touch and UnityEngine.TouchPhase (Unity engine): one finger's state in a
// frame; the host builds them (HostInput.SetTouches) and Input.touches hands them to the game.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
}

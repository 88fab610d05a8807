// Stand-in for InControl.OneAxisInputControl (InControl plug-in): one input value with its pressed
// state this frame and last frame, so that presses and releases show as edges for one frame.
namespace InControl
{
	public class OneAxisInputControl
	{
		// A value at or above this counts as pressed (keys and buttons give 1, a stick its analog value).
		public const float PressThreshold = 0.5f;

		float value;
		bool thisState, lastState;

		public float Value { get { return value; } }
		public bool IsPressed { get { return thisState; } }
		public bool WasPressed { get { return thisState && !lastState; } }
		public bool WasReleased { get { return !thisState && lastState; } }

		// Called once a frame with the new value.
		internal void UpdateWithValue(float newValue)
		{
			lastState = thisState;
			value = newValue;
			thisState = newValue >= PressThreshold;
		}

		internal void ClearInputState()
		{
			value = 0f;
			thisState = lastState = false;
		}
	}
}

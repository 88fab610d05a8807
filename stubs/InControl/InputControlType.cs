// Stand-in for InControl.InputControlType (InControl plug-in): the controls of a game pad, by name.
// The host's `button NAME` / `unbutton NAME` commands parse NAME as one of these.
namespace InControl
{
	public enum InputControlType
	{
		None,
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
		RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftTrigger, RightTrigger, LeftBumper, RightBumper,
		Action1, Action2, Action3, Action4,
		Back, Start, Select, Options, Menu, Pause, System
	}
}

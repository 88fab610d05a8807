// Stand-in for InControl.InputControlType (InControl plug-in): the controls of a game pad that the
// game binds, by name. The host's `button NAME` / `unbutton NAME` commands parse NAME as one of these.
namespace InControl
{
	public enum InputControlType
	{
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftBumper, RightBumper,
		Action1, Action2, Action3, Action4,
		Options
	}
}

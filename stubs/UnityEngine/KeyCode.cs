// Stand-in for UnityEngine.KeyCode (Unity engine): the keys that the game's scripts, the host and
// its commands use (the host maps a command's key name to a key with Enum.Parse).
namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Return,
		Escape,
		Space,
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow,
		C,
		K,
		L,
		P
	}
}

// Stand-in for Steamworks.NET's SteamFriends and its SteamManager helper script (platform service,
// not rebuilt): there is no Steam client here, so SteamManager.Initialized is always false.
using UnityEngine;

// The helper script that starts the Steam API; kept as a component (it sits on the "Steamworks" prefab).
public class SteamManager : MonoBehaviour
{
	// No client to connect to: never initialized.
	public static bool Initialized
	{
		get { return false; }
	}
}

namespace Steamworks
{
	public static class SteamFriends
	{
		// Only reachable when SteamManager.Initialized is true, which it never is here.
		public static string GetPersonaName()
		{
			return string.Empty;
		}
	}
}

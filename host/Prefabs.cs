using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// Prefabs for Resources.Load that every kind of scene loads: the input manager, the platform object
	/// and the audio object. Scene groups add their own in their files.
	/// </summary>
	public static partial class Scenes
	{
		static void RegisterCommonPrefabs()
		{
			Engine.Prefabs["InControl"] = () =>
			{
				var go = new GameObject("InControl") { tag = "InControl" };
				go.AddComponent<InControl.TouchManager>();
				return go;
			};
			Engine.Prefabs["Steamworks"] = () =>
			{
				var go = new GameObject("Steamworks") { tag = "Steamworks" };
				go.AddComponent<SteamManager>();
				go.AddComponent<PavilionSteamworks>();
				return go;
			};
			Engine.Prefabs["MasterAudio"] = () =>
			{
				var go = new GameObject("MasterAudio") { tag = "AudioManager" };
				go.AddComponent<DarkTonic.MasterAudio.MasterAudio>();
				go.AddComponent<BGMManager>();
				new GameObject("PlaylistController") { tag = "PlaylistController" }.transform.parent = go.transform;
				return go;
			};
		}
	}
}

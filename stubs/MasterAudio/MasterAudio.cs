// Stand-in for DarkTonic.MasterAudio.MasterAudio (MasterAudio plug-in): a sound device that is not
// rebuilt. Nothing is heard; every sound played, stopped or faded is logged (one line each, through
// Engine.Log), group, bus and playlist volumes are kept, and fades run over time, then call their
// completion callbacks (a level change waits on one). The static calls work whether or not a
// "MasterAudio" object exists; the class is a MonoBehaviour only so that the prefab can carry it.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Hosting;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		// Volumes by name; an unknown group or bus is at full volume.
		static readonly Dictionary<string, float> groupVolumes = new Dictionary<string, float>();
		static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
		static float playlistVolume = 1f;

		// The audio object persists between scenes, as the plug-in's setting on the game's prefab has it.
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		// A fade in progress: moves one volume from `from` to `to` over `duration` seconds.
		class Fade
		{
			public string key;          // what it fades ("group:x", "bus:x", "playlists", "out:x")
			public Action<float> set;
			public float from, to, duration, elapsed;
			public Action done;         // run when the fade ends (a stop or the caller's callback)
		}

		static readonly List<Fade> fades = new List<Fade>();
		static bool hooked;

		// ---- sounds ----

		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1)
		{
			string line = "Sound: play " + sType;
			if (volumePercentage != 1f) line += " volume " + Num(volumePercentage);
			Engine.Log(line);
			return new PlaySoundResult();
		}

		public static void StopAllOfSound(string sType)
		{
			Engine.Log("Sound: stop " + sType);
		}

		// Fades the playing sounds of a group out, then stops them; the group volume is untouched.
		public static void FadeOutAllOfSound(string sType, float fadeTime)
		{
			Engine.Log("Sound: fade out " + sType + " over " + Num(fadeTime) + "s");
			float level = 1f;
			StartFade("out:" + sType, () => level, v => level = v, 0f, fadeTime, () => StopAllOfSound(sType));
		}

		// ---- groups ----

		public static float GetGroupVolume(string sGroupName)
		{
			float v;
			return groupVolumes.TryGetValue(sGroupName, out v) ? v : 1f;
		}

		public static void SetGroupVolume(string sGroupName, float volumeLevel)
		{
			groupVolumes[sGroupName] = volumeLevel;
		}

		public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime, Action completionCallback = null)
		{
			Engine.Log("Sound: fade " + sType + " to " + Num(newVolume) + " over " + Num(fadeTime) + "s");
			StartFade("group:" + sType, () => GetGroupVolume(sType), v => groupVolumes[sType] = v, newVolume, fadeTime, completionCallback);
		}

		// ---- buses ----

		public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, Action completionCallback = null)
		{
			Engine.Log("Sound: fade bus " + busName + " to " + Num(newVolume) + " over " + Num(fadeTime) + "s");
			StartFade("bus:" + busName, () => GetBusVolume(busName), v => busVolumes[busName] = v, newVolume, fadeTime, completionCallback);
		}

		public static void StopBus(string busName)
		{
			Engine.Log("Sound: stop bus " + busName);
		}

		static float GetBusVolume(string busName)
		{
			float v;
			return busVolumes.TryGetValue(busName, out v) ? v : 1f;
		}

		// ---- playlists ----

		public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
		{
			Engine.Log("Sound: fade playlists to " + Num(targetVolume) + " over " + Num(fadeTime) + "s");
			StartFade("playlists", () => playlistVolume, v => playlistVolume = v, targetVolume, fadeTime, null);
		}

		public static void StopAllPlaylists()
		{
			Engine.Log("Sound: stop playlists");
		}

		// For the host (a fresh world in tests): all volumes full, no fade in progress.
		public static void HostReset()
		{
			groupVolumes.Clear();
			busVolumes.Clear();
			playlistVolume = 1f;
			fades.Clear();
		}

		// ---- fading ----

		// A new fade of the same thing replaces the one in progress (its callback is dropped). A fade
		// of no length ends at once.
		static void StartFade(string key, Func<float> get, Action<float> set, float to, float duration, Action done)
		{
			if (!hooked)
			{
				hooked = true;
				Engine.PreUpdate += Advance;
			}
			fades.RemoveAll(f => f.key == key);
			if (duration <= 0f)
			{
				set(to);
				if (done != null) done();
				return;
			}
			fades.Add(new Fade { key = key, set = set, from = get(), to = to, duration = duration, done = done });
		}

		// Audio runs on real time: a fade keeps going while the game is paused (Time.timeScale 0),
		// as sound does.
		static void Advance()
		{
			if (fades.Count == 0) return;
			float dt = Time.unscaledDeltaTime;
			foreach (Fade f in fades.ToArray())
			{
				if (!fades.Contains(f)) continue;   // replaced by a callback earlier in this pass
				f.elapsed += dt;
				float t = Math.Min(1f, f.elapsed / f.duration);
				f.set(f.from + (f.to - f.from) * t);
				if (t >= 1f)
				{
					fades.Remove(f);
					if (f.done != null) f.done();
				}
			}
		}

		static string Num(float v)
		{
			return v.ToString("0.###", CultureInfo.InvariantCulture);
		}
	}
}

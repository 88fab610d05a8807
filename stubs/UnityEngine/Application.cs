// Stand-in for UnityEngine.Application (Unity engine): data paths, the loaded scene's name and build
// index, scene loads (LoadLevel at the end of the frame, LoadLevelAsync held at progress 0.9 until
// allowSceneActivation) and Quit (OnApplicationQuit, prefs saved, Engine.QuitRequested set).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Application
	{
		static string s_DataPath, s_PersistentDataPath;
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;

		static string s_PendingLoad;
		static readonly List<AsyncOperation> s_PendingAsync = new List<AsyncOperation>();

		/// <summary>The host sets it (the repository's Assets/ folder).</summary>
		public static string dataPath { get { return s_DataPath; } }

		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
					s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-host");
				return s_PersistentDataPath;
			}
		}

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>Loads the scene at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			if (!Known(name)) return;
			s_PendingLoad = name;
		}

		/// <summary>Loads in the background: progress reaches 0.9 at the end of the frame; the scene is
		/// activated at the end of a frame once allowSceneActivation is true.</summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation(name);
			if (Known(name)) s_PendingAsync.Add(op);
			return op;
		}

		static bool Known(string name)
		{
			if (name != null && Engine.Scenes.ContainsKey(name)) return true;
			Engine.Log("Unknown scene: " + name + " (not loaded)");
			return false;
		}

		/// <summary>End of frame: a LoadLevel request first, else the first background load when ready.</summary>
		internal static void LoadPendingScene()
		{
			if (s_PendingLoad != null)
			{
				string name = s_PendingLoad;
				s_PendingLoad = null;
				Engine.LoadScene(name);
				return;
			}
			if (s_PendingAsync.Count == 0) return;
			AsyncOperation op = s_PendingAsync[0];
			if (op.m_Progress < 0.9f) op.m_Progress = 0.9f;
			if (!op.allowSceneActivation) return;
			s_PendingAsync.RemoveAt(0);
			Engine.LoadScene(op.m_Scene);
			op.m_Progress = 1f;
		}

		/// <summary>Ends the run: OnApplicationQuit on the live scripts, prefs saved, Engine.QuitRequested.</summary>
		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			World.RunApplicationQuit();
			PlayerPrefs.SaveOnQuit();
			Engine.Log("Application quit");
		}

		internal static void Reset(string dataPath, string persistentDataPath)
		{
			s_DataPath = dataPath;
			s_PersistentDataPath = persistentDataPath;
			s_LoadedLevelName = "";
			s_LoadedLevel = -1;
			s_PendingLoad = null;
			s_PendingAsync.Clear();
		}
	}

	/// <summary>Stand-in for UnityEngine.AsyncOperation: a background scene load.</summary>
	public class AsyncOperation
	{
		internal readonly string m_Scene;
		internal float m_Progress;

		internal AsyncOperation(string scene) { m_Scene = scene; }

		public bool allowSceneActivation { get; set; } = true;
		public float progress { get { return m_Progress; } }
	}
}

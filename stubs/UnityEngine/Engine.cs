// Stand-in for the Unity engine's player loop (Unity engine), host-facing: the registries the host
// fills (scenes, prefabs, script execution order), the output sink, scene loading and the frame.
// One frame (Step): advance Time; take the host's input; trigger enter/exit; PreUpdate; pending
// Starts; due Invokes; Update; PostUpdate; LateUpdate; OnGUI; end-of-frame destroys; a pending
// scene load.
using System;
using System.Collections.Generic;

namespace UnityEngine.Hosting
{
	public static class Engine
	{
		/// <summary>Each frame after Time advanced, input set and triggers checked, before any Start/Update.</summary>
		public static event Action PreUpdate;

		/// <summary>Each frame after all Update calls, before LateUpdate.</summary>
		public static event Action PostUpdate;

		/// <summary>The output sink: Debug.Log and every stand-in that logs write here.</summary>
		public static Action<string> Log = line => Console.Out.WriteLine(line);

		/// <summary>Scene builders by name; registration order is the build index.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		/// <summary>Prefab builders for Resources.Load, by name.</summary>
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();

		/// <summary>Script execution order: lower runs Start/Update first; default 0.</summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void AddScene(string name, Action builder) { Scenes[name] = builder; }

		/// <summary>Counts the fresh worlds Reset made, so that plug-ins can drop what an old world left.</summary>
		public static int Generation { get; private set; }

		/// <summary>Fresh world (tests): destroys everything, clears time, input, prefs cache, prefab cache and
		/// the loaded scene; keeps the registries.</summary>
		public static void Reset(string dataPath, string persistentDataPath)
		{
			Generation++;
			World.ResetAll();
			Resources.ResetCache();
			Time.Reset();
			Random.Reset();
			Input.Reset();
			Screen.Reset();
			Cursor.visible = true;
			GUI.ClearLabels();
			Application.Reset(dataPath, persistentDataPath);
			PlayerPrefs.Reset();
			QuitRequested = false;
		}

		/// <summary>Loads a scene now: destroys the objects not kept by DontDestroyOnLoad, then runs the
		/// scene's builder (Awake/OnEnable wait until it returns). An unknown name is logged and loads nothing.</summary>
		public static void LoadScene(string name)
		{
			Action builder;
			if (name == null || !Scenes.TryGetValue(name, out builder))
			{
				Log("Unknown scene: " + name);
				return;
			}
			World.Unload();
			int index = 0;
			foreach (var key in Scenes.Keys) { if (key == name) break; index++; }
			Application.s_LoadedLevelName = name;
			Application.s_LoadedLevel = index;
			Time.LevelLoaded();
			GUI.ClearLabels();
			int mark = World.BeginDefer();
			try { builder(); }
			finally { World.EndDefer(mark); }
			World.Compact();
			Log("Loaded scene: " + name);
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();
			World.CheckTriggers();
			Raise(PreUpdate);
			World.RunStarts();
			World.RunInvokes();
			World.RunPhase(World.Phase.Update);
			Raise(PostUpdate);
			World.RunPhase(World.Phase.LateUpdate);
			World.RunPhase(World.Phase.OnGUI);
			World.ProcessPendingDestroys();
			Application.LoadPendingScene();
			World.Compact();
		}

		// Each handler on its own, so that one failing (logged) does not stop the others.
		static void Raise(Action handlers)
		{
			if (handlers == null) return;
			foreach (Action h in handlers.GetInvocationList())
			{
				try { h(); }
				catch (Exception e) { World.LogException(e); }
			}
		}

		/// <summary>The live scene objects (inactive ones too; not prefab assets), in creation order.</summary>
		public static IEnumerable<GameObject> AllGameObjects() { return new List<GameObject>(World.LiveObjects()); }
	}
}

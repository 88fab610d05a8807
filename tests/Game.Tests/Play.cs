using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the host in a scene with a fresh temporary persistentDataPath and keeps its log.</summary>
	public sealed class Play
	{
		public readonly Runner Runner;
		public readonly List<string> Log = new List<string>();
		public readonly string DataPath;

		public Play(string scene, string dataPath = null)
		{
			DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Runner = new Runner(DataPath);
			Engine.Log = Log.Add;
			Runner.Start(scene);
		}

		/// <summary>Runs host commands, one a line.</summary>
		public Play Do(params string[] commands)
		{
			foreach (var c in commands) Runner.Command(c);
			return this;
		}

		public bool Logged(string text) => Log.Exists(l => l.Contains(text));
	}

	/// <summary>
	/// A test of the game: the game's statics outlive a scene load (and a test's fresh world), so each test
	/// starts from none and leaves none; and the lookups the tests share.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected GameTest() { ResetStatics(); }
		public void Dispose() { ResetStatics(); }

		protected static void ResetStatics()
		{
			Host.Scenes.MenuBuildSettings = MenuManager.MISC_BUILD_SETTINGS.STEAM;
			Host.Scenes.MenuMouse = Host.Scenes.MenuControllerIntro = Host.Scenes.SessionCameraRecord = false;
			Host.Scenes.SessionInputMode = -1;
			MenuManager.isDemo = MenuManager.isEyetracking = false;
			menuScript.startedThroughMenu = false;
			LevelManager.firstTime = true;
			Save.level_name = Save.start_tile = Save.last_level_name = Save.last_level_start_tile = string.Empty;
			Save.items.Clear();
			Save.DeleteAll();
			PavilionInput.Destroy();
			MainMenuInput.Destroy();
			OSFCamera.all_osf_camera.Clear();
			UnityEngine.Time.timeScale = 1f;
		}

		protected static UnityEngine.GameObject Go(string name) { return Engine.AllGameObjects().First(g => g.name == name); }
		protected static UnityEngine.Vector3 Pos(string name) { return Go(name).transform.position; }
		protected static float Alpha(string name) { return Go(name).GetComponent<tk2dSprite>().color.a; }
		/// <summary>Runs frames until the text is logged, at most `seconds`.</summary>
		protected static void Until(Play p, string text, float seconds = 10f)
		{
			Until(p, () => p.Logged(text), seconds, "not logged: " + text);
		}

		/// <summary>Runs frames until `done` holds, at most `seconds`.</summary>
		protected static void Until(Play p, Func<bool> done, float seconds = 30f, string what = null)
		{
			for (int i = 0; i < seconds * 60 && !done(); i++) p.Do("frames 1");
			Assert.True(done(), what);
		}

		/// <summary>Moves the cursor with the stick towards `to` until `done` holds (at most 5 s), then lets go.</summary>
		protected static void Steer(Play p, Transform to, Func<bool> done)
		{
			var cursor = Go("Cursor").transform;
			for (int i = 0; i < 300 && !done(); i++)
			{
				var d = ((Vector2)(to.position - cursor.position)).normalized;
				p.Do("stick " + d.x + " " + d.y, "frames 1");
			}
			p.Do("stick 0 0", "frames 1");
			Assert.True(done());
		}

		protected static bool NoException(Play p) { return !p.Log.Exists(l => l.Contains("Exception")); }
	}
}

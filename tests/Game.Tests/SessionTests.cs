/*
 * Tests of the pause menu, weather, recording, input modes and platform services, each of which
 * builds a Play on a scene, drives it with host commands and checks game statics, object
 * positions, sprite alpha and the captured log. GameTest resets the statics before and after each
 * test, so a setting such as MenuManager.isDemo or Scenes.SessionInputMode lasts for that test
 * only. Such a setting must be made before the Play is constructed, because its constructor starts
 * the scene. Some tests build a second Play, and statics set between the two carry over into it.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>Pause menu, weather, recording, input modes, platform services.</summary>
	public sealed class SessionTests : GameTest
	{
		/// <summary>
		/// The scene most tests load; the positions, tiles and timings asserted below assume its
		/// layout.
		/// </summary>
		const string Room = "a1_bell_room_second";

		/// <summary>
		/// Valid only once a Play has started a scene that has a level manager.
		/// </summary>
		static bool Paused { get { return LevelManager.instance.m_paused; } }

		// ---- pause menu ----

		[Fact]
		public void EscapeOpensTheMenuAndStopsTime_DownDownReturnGoesToTheMainMenu()
		{
			// The 60 frames let the level settle before Escape, and the 40 frames after it let the
			// pause menu open.
			var p = new Play("a1_water_entrance").Do("frames 60", "tap Escape", "frames 40");
			Assert.True(Paused);
			Assert.Equal(0f, Time.timeScale);
			var repin = Pos("Repin");
			p.Do("frames 30");
			// With timeScale at 0, two reads taken 30 frames apart must match exactly.
			Assert.Equal(repin, Pos("Repin"));                        // Repin's walk stands still
			p.Do("tap DownArrow", "frames 15", "tap DownArrow", "frames 15");
			// Two DownArrow taps, separated by frames, move the selection from entry 0 to entry 2.
			Assert.Equal(2, Go("PauseMenu").GetComponent<Menu>().current_menu_id);
			p.Do("tap Return", "frames 60");
			Assert.Equal("main_menu", Application.loadedLevelName);
		}

		[Fact]
		public void ResumeClosesTheMenuAndTimeRunsAgain()
		{
			// Return on the first entry resumes play.
			new Play("a1_water_entrance").Do("frames 60", "tap Escape", "frames 40", "tap Return", "frames 40");
			Assert.False(Paused);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0f, Alpha("Black"));
		}

		[Fact]
		public void BumpersSkipToThePreviousAndNextLevelOfTheRoute()
		{
			// A bumper is pressed for 2 frames and then released, while the menu is open.
			var p = new Play(Room).Do("frames 20", "tap Escape", "frames 40", "button LeftBumper", "frames 2", "unbutton LeftBumper");
			// Until runs at most 600 frames (10 s at 60 per second) waiting for the load line.
			Until(p, "Loaded scene: a1_inside_church");

			p = new Play("a1_water_entrance").Do("frames 20", "tap Escape", "frames 40", "button RightBumper", "frames 2", "unbutton RightBumper");
			Until(p, "Loaded scene: a1_infront_church");
			Assert.Equal("start", Save.GetString("door"));
		}

		[Fact]
		public void InTheDemo60SecondsWithoutInputOpenTheMenu()
		{
			MenuManager.isDemo = true;
			// 59 idle seconds stay below the 60-second limit, and the further 2 seconds cross it.
			var p = new Play(Room).Do("seconds 59");
			Assert.False(Paused);
			p.Do("seconds 2");
			Assert.True(Paused);
		}

		// ---- weather ----

		[Fact]
		public void LightningStrikesEveryThreeSecondsWithThunderAndTheLevelFlash()
		{
			var p = new Play(Room);
			Until(p, "Sound: play thunder");
			Assert.Equal(1f, Alpha("LightningBolt"));
			Assert.InRange(Alpha("LightningFlash"), 0.4f, 0.5f);
			p.Do("seconds 1.5");
			Assert.Equal(0f, Alpha("LightningBolt"));
			Assert.Equal(0f, Alpha("LightningFlash"));
			// Counts use exact matches, so only the first strike falls within the 1.5 s, and a
			// second one follows 1.6 s later.
			Assert.Equal(1, p.Log.Count(l => l == "Sound: play thunder"));
			p.Do("seconds 1.6");
			Assert.Equal(2, p.Log.Count(l => l == "Sound: play thunder"));
			Assert.True(p.Logged("Starting fog"));

			// A level without colour correction flashes too.
			Engine.AddScene("room_without_grading", () => { Engine.Scenes[Room](); UnityEngine.Object.FindObjectOfType<LevelManager>().color_correction = null; });
			p = new Play("room_without_grading");
			Until(p, "Sound: play thunder");
			Assert.InRange(Alpha("LightningFlash"), 0.4f, 0.5f);
			Assert.True(NoException(p));
		}

		// ---- recording and playback ----

		[Fact]
		public void TheLevelPlaysItsRecordingByTimeAndTheTrailerCameraReplaysItsFile()
		{
			var p = new Play(Room).Do("frames 3");
			// After 3 frames the recording named by Scenes.SessionRecording is playing.
			Assert.True(p.Logged("Playing recording " + Scenes.SessionRecording));
			Assert.Equal(new Vector3(1.7f, -0.45f, -10f), Pos("TrailerCamera"));   // one entry a frame
			var recorder = Go("Recorder").GetComponent<PavilionRecorder>();
			p.Do("seconds 1.2");
			Assert.Equal("LampA", recorder.activate_lamp);
			p.Do("seconds 1");
			Assert.Equal("LampB", recorder.activate_lamp);              // the block event only stepped past
			Assert.True(p.Logged("Recorded ended"));
			Assert.Equal(new Vector3(2f, -0.3f, -10f), Pos("TrailerCamera"));
		}

		[Fact]
		public void ARecordingCameraWritesOnePositionAFrameOnQuit()
		{
			Scenes.SessionCameraRecord = true;
			// The take is written under Application.dataPath, and the finally block deletes it
			// even when an assert fails.
			string file = Path.Combine(Application.dataPath, Scenes.SessionCameraTake + ".txt");
			try
			{
				// The eye tracker's camera drifts toward the gaze at the right edge.
				Scenes.SessionInputMode = PavilionInput.InputMode.eyetracker_mode;
				var p = new Play(Room).Do("frames 60", "mouse 1900 540", "frames 60");
				var cam = Pos("LevelCamera");
				Assert.True(cam.x > 1.6f);
				p.Do("quit");
				string[] lines = File.ReadAllLines(file);
				Assert.Equal("1", lines[0]);                              // POSITION
				// One header line plus 120 positions, one for each of the 120 frames run before
				// quit.
				Assert.Equal(121, lines.Length);
				Assert.Equal("1.5 -0.5 -10", lines[1]);
				// The last written x matches the camera read before quit to 3 decimals.
				Assert.Equal(cam.x, float.Parse(lines[120].Split(' ')[0]), 3);
			}
			finally { File.Delete(file); }
		}

		// ---- input modes ----

		[Fact]
		public void KeyboardModeHasNoGamepadBindings_ArrowsMoveTheCursor()
		{
			// Keyboard mode, set before the scene starts.
			Scenes.SessionInputMode = 0;
			var p = new Play(Room).Do("frames 60");
			float x = Pos("Cursor").x;
			p.Do("press RightArrow", "frames 30", "release RightArrow", "button Options", "frames 2", "unbutton Options", "frames 40");
			// 30 frames at 60 per second is half a second.
			Assert.InRange(Pos("Cursor").x - x, 3.5f, 4.5f);            // 8 units/s for half a second
			// The Options button opens nothing in this mode, while Escape still does.
			Assert.False(Paused);
			p.Do("tap Escape", "frames 40");
			Assert.True(Paused);
		}

		[Fact]
		public void GamepadStickMovesTheCursor_OptionsOpensTheMenu()
		{
			var p = new Play(Room).Do("frames 60");
			// With SessionInputMode left at -1 by the reset, the level reports input mode 1.
			Assert.Equal(1, LevelManager.instance.input_mode);
			float y = Pos("Cursor").y;
			p.Do("stick 0 1", "frames 15", "stick 0 0", "button Options", "frames 2", "unbutton Options", "frames 40");
			// 15 frames is a quarter second of stick.
			Assert.InRange(Pos("Cursor").y - y, 1.5f, 2.5f);
			Assert.True(Paused);
		}

		[Fact]
		public void ATouchPutsTheCursorUnderTheFinger()
		{
			var p = new Play(Room).Do("frames 60", "touch 1260 340", "frames 2");
			var cam = Pos("LevelCamera");
			// The touched point maps to 3 units right of and 2 below the camera, to 2 decimals.
			Assert.Equal(cam.x + 3f, Pos("Cursor").x, 2);
			Assert.Equal(cam.y - 2f, Pos("Cursor").y, 2);
		}

		[Fact]
		public void EyetrackerGazeMovesTheCursor_DwellRingsTheBell_TheCameraFollows()
		{
			Scenes.SessionInputMode = PavilionInput.InputMode.eyetracker_mode;
			var p = new Play(Room).Do("frames 60", "mouse 1210 640", "frames 2");
			Assert.True(LevelManager.instance.hasEyetracker);
			Assert.Equal(4f, Pos("Cursor").x, 1);                     // the bell's bottom
			Assert.Equal(0.5f, Pos("Cursor").y, 1);
			p.Do("frames 30");
			// After 32 frames of gaze the dwell has not yet rung the bell.
			Assert.False(p.Logged("Sound: play bell"));
			p.Do("frames 30");                                        // 0.75 s of dwell, no key pressed
			Assert.True(p.Logged("Sound: play bell"));
			Assert.True(p.Logged("Walk to bell"));
			Assert.True(Pos("LevelCamera").x > 1.52f);                 // drifting toward the gaze
		}

		[Fact]
		public void Mode2_ClosingTheMenuQuits()
		{
			Scenes.SessionInputMode = PavilionInput.InputMode.touch_mode;
			var p = new Play(Room).Do("frames 60", "tap Escape", "frames 40");
			Assert.True(Paused);
			// Escape while paused in touch mode ends the run instead of resuming.
			Assert.False(p.Runner.Ended);
			p.Do("tap Escape");
			Assert.True(p.Runner.Ended);
		}

		// ---- platform services ----

		[Fact]
		public void ATileCallbackReportsTheAchievement_NotInTheDemo()
		{
			var p = new Play(Room);
			Until(p, "Achievement ACHIEVEMENT_ID_VANTAGE_POINT");
			Assert.True(p.Logged("Social: achievement ACHIEVEMENT_ID_VANTAGE_POINT progress 100 (not reported"));

			MenuManager.isDemo = true;
			// A fresh Play in demo mode runs 6 s; Repin stands on t1, yet no achievement line is
			// logged.
			p = new Play(Room).Do("seconds 6");
			Assert.Equal("t1", Repin.inst.onTile.tile_data.name);
			Assert.False(p.Logged("achievement"));
		}

		[Fact]
		public void TheMainMenuSignsInToGooglePlayAndStartsSteamworks_NoClientAnswers()
		{
			// Five frames are enough for the main menu's sign-in and Steamworks start-up to log.
			var p = new Play("main_menu").Do("frames 5");
			Assert.True(p.Logged("PlayGamesPlatform: activated"));
			Assert.True(p.Logged("Social: sign-in failed"));
			Assert.False(p.Logged("PlayGamesPlatform: event"));       // incremented only on success
			Assert.NotNull(GameObject.FindGameObjectWithTag("Steamworks").GetComponent<PavilionSteamworks>());
			Assert.False(p.Logged("Steam user:"));                     // no Steam client: not initialized
		}
	}
}

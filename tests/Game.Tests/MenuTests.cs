/*
 * Drives the boot scene, the main menu, the Menu router scene, the intro and the demo end through
 * Play sessions by feeding taps, stick values, mouse positions and console lines, then checks the
 * log, the loaded scene, the page selection and the saved values. Saved games are made with
 * SaveGame, which leaves a level only in the save file, the way a restart finds it. Static
 * switches on Scenes (MenuMouse, MenuBuildSettings, MenuControllerIntro) are set before the Play
 * is created. The main-menu tests mostly wait 40 frames before their first input, by which time
 * the menu has started and its fade is clear.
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
	/// <summary>Boot, main menu, menu router, intro and demo end.</summary>
	public sealed class MenuTests : GameTest
	{
		/// <summary>
		/// Each menu page is a GameObject with its own MainMenu, whose current_option indexes its
		/// entries; on Main these are 0 Continue, 1 New Game, 2 Options, 3 Level Select, 4 Credits
		/// and 5 Quit.
		/// </summary>
		static MainMenu Page(string name) { return Go(name).GetComponent<MainMenu>(); }

		// A saved game, as a level's exit writes it (door kept in the file only).
		static void SaveGame(string level, string door = "start")
		{
			// The door is set first so that doSave writes it into the saved string; DeleteAll then
			// clears the prefs, so level and door survive only in what doSave stored.
			Save.SetString("door", door);
			Save.doSave(level);
			Save.DeleteAll();
		}

		[Fact]
		public void BootPlaysTheMovieThenLoadsTheMainMenu()
		{
			var p = new Play(Scenes.Boot).Do("frames 3");
			// The order is checked by log index: the movie entry must come before the main_menu
			// load.
			int movie = p.Log.IndexOf("Movie: intro");
			Assert.True(movie >= 0);
			Assert.True(p.Log.IndexOf("Loaded scene: main_menu") > movie);
			Assert.Equal("main_menu", Application.loadedLevelName);
		}

		[Fact]
		public void MenuStartMakesItsPrefabsOncePlaysMusicAndFadesIn()
		{
			var p = new Play("main_menu").Do("frames 40");
			Assert.True(p.Logged("Sound: play end_music"));
			Assert.Equal(0f, Go("Fade").GetComponent<tk2dSprite>().color.a);
			// A second load of main_menu must not duplicate the objects kept from the first: each
			// of the three tags still matches exactly one object.
			Engine.LoadScene("main_menu");
			p.Do("frames 5");
			foreach (var tag in new[] { "InControl", "Steamworks", "AudioManager" })
				Assert.Single(GameObject.FindGameObjectsWithTag(tag));
			Assert.True(NoException(p));
		}

		[Fact]
		public void KeysStickAndMouseMoveTheSelectionSkippingGreyEntries()
		{
			var p = new Play("main_menu").Do("frames 40");
			var main = Page("Main");
			// Without a save the selection starts on New Game at 1; with one it starts on Continue
			// at 0.
			Assert.Equal(1, main.current_option);                   // Continue is grey without a save
			// The tap and the stick push move one step each, 1 to 2, then 2 to 4 because 3 is
			// grey.
			p.Do("tap DownArrow", "stick 0 -1", "frames 1", "stick 0 0", "frames 20");
			Assert.Equal(4, main.current_option);                   // past the grey Level Select
			// From 4: up to 2 past the grey 3, up to 1, then past the grey 0 the selection wraps
			// round to 5, Quit.
			p.Do("tap UpArrow", "tap UpArrow", "tap UpArrow", "frames 2");
			Assert.Equal(5, main.current_option);                   // past the grey Continue to the last
			// The selected entry is scaled to 1.2; the others stay at 1.
			Assert.Equal(1.2f, Go("Quit").transform.localScale.x, 3);
			Assert.Equal(1f, Go("New Game").transform.localScale.x, 3);

			Scenes.MenuMouse = true;
			p = new Play("main_menu").Do("frames 40", "mouse 960 594", "frames 2");
			Assert.Equal(2, Page("Main").current_option);
			Assert.Equal(1.2f, Go("Options").transform.localScale.x, 3);
		}

		[Fact]
		public void NewGameLoadsMenu()
		{
			Save.level_name = "a1_infront_church";
			var p = new Play("main_menu").Do("frames 40", "tap Return", "frames 40");
			Assert.True(p.Logged("Loaded scene: Menu"));
			Assert.Equal(string.Empty, Save.level_name);
		}

		[Fact]
		public void ContinueLoadsMenuOrLevelMenuAfterTheEnd()
		{
			var p = new Play("main_menu");
			SaveGame("a1_infront_church");
			p.Do("frames 40");
			Assert.Equal(0, Page("Main").current_option);
			p.Do("tap Return", "frames 40");
			Assert.True(p.Logged("Loaded scene: menu"));

			p = new Play("main_menu");
			SaveGame("a1_end");
			p.Do("frames 40", "tap Return", "frames 40");
			Assert.True(p.Logged("scene: level_menu"));
			Assert.False(p.Logged("Loaded scene: menu"));
		}

		[Fact]
		public void QuitEndsTheRun()
		{
			// From New Game at 1, the downs reach 2, then 4 past the grey Level Select, then Quit
			// at 5.
			var p = new Play("main_menu").Do("frames 40", "tap DownArrow", "tap DownArrow", "tap DownArrow", "tap Return");
			Assert.True(p.Runner.Ended);
			Assert.True(p.Logged("Application quit"));
		}

		[Fact]
		public void OptionsOpensItsPageAndBackReturnsToTheSameEntry()
		{
			var p = new Play("main_menu").Do("frames 40", "tap DownArrow", "tap Return", "frames 2");
			var manager = UnityEngine.Object.FindObjectOfType<MenuManager>();
			Assert.Equal("Options", manager.current_menu.name);
			Assert.Equal(0, manager.current_menu.current_option);
			// Back returns to Main with the entry it was opened from, Options at 2, still
			// selected.
			p.Do("tap DownArrow", "tap DownArrow", "tap DownArrow", "tap Return", "frames 2");
			Assert.Equal("Main", manager.current_menu.name);
			Assert.Equal(2, manager.current_menu.current_option);
		}

		[Fact]
		public void LevelSelectIsGreyWithoutASave_WithOneItLoadsTheLevelMenu()
		{
			new Play("main_menu").Do("frames 40");
			Assert.Equal(Color.grey, Go("Level Select").GetComponent<MenuOption>().current_color);

			var p = new Play("main_menu");
			SaveGame("a1_infront_church");
			// With a save nothing is grey, so three downs from Continue at 0 land on Level Select
			// at 3.
			p.Do("frames 40", "tap DownArrow", "tap DownArrow", "tap DownArrow", "tap Return", "frames 40");
			Assert.True(p.Logged("Sound: fade bus BackgroundBus"));
			Assert.True(p.Logged("Loaded scene: level_menu"));
			p.Do("frames 70", "tap RightArrow", "frames 70", "tap Return", "frames 5");
			Assert.Equal("start", Save.GetString("door"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void CyclingValueAndCounterChangeAndAreSaved()
		{
			var p = new Play("main_menu");
			// Volume starts at 99, so the first press on the counter's right button takes it to
			// 100 and the second is held there.
			Save.SetInt("Volume", 99);
			// Two downs and Return open the Options page; each further Return flips Sounds, so it
			// is 1 and then 0.
			p.Do("frames 40", "tap DownArrow", "tap Return", "frames 2", "tap Return");
			Assert.Equal("Sounds: Off", Go("Sounds").GetComponent<tk2dTextMesh>().text);
			Assert.Equal(1, Save.GetInt("Sounds"));
			p.Do("tap Return");
			Assert.Equal(0, PlayerPrefs.GetInt("Sounds", -1));
			Assert.Equal("Resolution: 1920x1080", Go("Resolution").GetComponent<tk2dTextMesh>().text);

			// The counter: Activate over its right button, up to 100 and no further.
			p.Do("tap DownArrow", "mouse 1284 702", "tap Return", "tap Return");
			Assert.Equal("100", Go("Volume").GetComponent<tk2dTextMesh>().text);
			Assert.Equal(100, Save.GetInt("Volume"));
			// The left button lowers the value by one, 100 back to 99.
			p.Do("mouse 636 702", "tap Return");
			Assert.Equal(99, PlayerPrefs.GetInt("Volume"));
		}

		[Fact]
		public void CreditSpritesFadeInOneASecondAndOutAgain()
		{
			// Two downs from New Game reach Credits at 4; at 0.4 seconds only the first sprite is
			// partly shown.
			var p = new Play("main_menu").Do("frames 40", "tap DownArrow", "tap DownArrow", "tap Return", "seconds 0.4");
			var c1 = Go("Credits1").GetComponent<tk2dSprite>();
			var c2 = Go("Credits2").GetComponent<tk2dSprite>();
			Assert.InRange(c1.color.a, 0.3f, 0.95f);
			Assert.Equal(0f, c2.color.a);
			p.Do("seconds 1.8");
			Assert.Equal(1f, c1.color.a, 2);
			Assert.Equal(1f, c2.color.a, 2);
			p.Do("tap DownArrow");
			Assert.Equal(4, Page("Main").current_option);           // the menu waits while they show
			// Escape fades both sprites back to zero within 2.2 seconds.
			p.Do("tap Escape", "seconds 2.2");
			Assert.Equal(0f, c1.color.a, 2);
			Assert.Equal(0f, c2.color.a, 2);
		}

		[Fact]
		public void DeleteSaveMarksHideWithoutASave()
		{
			new Play("main_menu").Do("frames 2");
			Assert.False(Go("DeleteSave").activeSelf);
			var p = new Play("main_menu");
			SaveGame("a1_infront_church");
			p.Do("frames 2");
			Assert.True(Go("DeleteSave").activeSelf);
		}

		[Fact]
		public void EyetrackerScreenActivateStartsOptionQuits()
		{
			// With EYETRACKING the Main page is hidden behind a screen where Space starts the game
			// and Escape ends the run.
			Scenes.MenuBuildSettings |= MenuManager.MISC_BUILD_SETTINGS.EYETRACKING;
			var p = new Play("main_menu").Do("frames 40");
			Assert.False(Go("Main").activeSelf);
			p.Do("tap Space", "frames 40");
			Assert.True(p.Logged("Loaded scene: Menu"));

			p = new Play("main_menu").Do("frames 40", "tap Escape");
			Assert.True(p.Runner.Ended);
		}

		[Fact]
		public void DemoBuildSetsIsDemoIgnoresTheSaveAndSkipsSignIn()
		{
			Scenes.MenuBuildSettings |= MenuManager.MISC_BUILD_SETTINGS.DEMO;
			var p = new Play("main_menu");
			SaveGame("a1_infront_church");
			p.Do("frames 40");
			Assert.True(MenuManager.isDemo);
			Assert.Equal(1, Page("Main").current_option);           // Continue grey: no saves in the demo
			Assert.Equal(Color.grey, Go("Level Select").GetComponent<MenuOption>().current_color);
			p.Do("tap DownArrow", "frames 20", "tap DownArrow", "frames 20");
			Assert.Equal(4, Page("Main").current_option);           // Options, then past Level Select to Credits
			Assert.False(p.Logged("PlayGamesPlatform"));
			Assert.Single(p.Log, l => l.StartsWith("Label: ") && l.Contains(" on twitter for more info"));   // OnGUI's demo label, shown once
			Assert.True(NoException(p));
		}

		[Fact]
		public void DemoEndWipesTheSaveAndReturnsToANewMainMenu()
		{
			// The AudioManager is taken before the load so that its destruction can be checked
			// afterwards.
			var p = new Play("main_menu").Do("frames 5");
			var audio = GameObject.FindGameObjectWithTag("AudioManager");
			SaveGame("a1_infront_church");
			PlayerPrefs.SetInt("Sounds", 1);
			// Loading a1_apartment deletes the save file and the Sounds pref and brings back a
			// fresh main_menu.
			Engine.LoadScene("a1_apartment");
			p.Do("frames 5");
			Assert.False(File.Exists(Path.Combine(p.DataPath, "userData.sav")));
			Assert.False(PlayerPrefs.HasKey("Sounds"));
			Assert.Equal("main_menu", Application.loadedLevelName);
			Assert.False(audio);                                      // destroyed, a fresh one made
			Assert.Single(GameObject.FindGameObjectsWithTag("AudioManager"));
		}

		[Fact]
		public void IntroStartsTheFirstLevelAfterBothInputsAndTheFade_EscapeQuits()
		{
			// Space alone only clears the black; the level waits for the RightArrow too.
			var p = new Play("intro").Do("frames 5", "tap Space", "frames 30");
			Assert.Equal(0f, Go("Black").GetComponent<tk2dSprite>().color.a);
			p.Do("tap RightArrow", "seconds 3.5");
			Assert.Equal("intro", Application.loadedLevelName);
			// 3.5 seconds after the second input the fade is under way but not done, and the level
			// is still not loaded.
			Assert.InRange(Go("Black").GetComponent<tk2dSprite>().color.a, 0.8f, 0.95f);
			p.Do("seconds 1");
			Assert.True(p.Logged("scene: " + Scenes.StartLevel));
			Assert.Contains("0.9", p.Log);                           // the loader held ready until the fade ended

			p = new Play("intro").Do("frames 5", "tap Escape");
			Assert.True(p.Runner.Ended);
		}

		[Fact]
		public void MenuRoutesToTheStartOrSavedLevelAndWritesTheSettings()
		{
			// Both spellings, Menu and menu, are loaded as the router scene.
			var p = new Play("Menu").Do("frames 2");
			Assert.True(p.Logged("Loaded scene: " + Scenes.StartLevel));
			Assert.True(menuScript.startedThroughMenu);
			Assert.Equal(1, Save.GetInt("input_mode"));
			// The router writes its settings to the prefs, input_mode 1 and isDemo 0, before it
			// loads the level.
			Assert.Equal(0, PlayerPrefs.GetInt("isDemo", -1));

			// A level name on Save sends the router to that level instead of the start level.
			Save.level_name = "a1_infront_church";
			p = new Play("menu").Do("frames 2");
			Assert.True(p.Logged("Loaded scene: a1_infront_church"));
		}

		[Fact]
		public void ControllerIntroRingsScrollsWhitesOutThenStarts_OptionGoesBack()
		{
			Scenes.MenuControllerIntro = true;
			var p = new Play("main_menu").Do("frames 40", "tap Return", "frames 40");
			// A Space this early is ignored: no bell sounds while the black fade is still up.
			p.Do("tap Space", "frames 2");
			Assert.False(p.Logged("BELL G"));                         // still behind the black fade
			// Space and a stick push, made after the fade, ring the two bells.
			p.Do("seconds 2", "tap Space", "stick 1 0", "frames 2", "stick 0 0");
			Assert.True(p.Logged("Sound: play BELL G"));
			Assert.True(p.Logged("Sound: play BELL A"));
			p.Do("seconds 10.2");
			// After the scroll the MenuScript object stands at x 40, and the end sound has played.
			Assert.Equal(40f, Go("MenuScript").transform.position.x, 2);
			Assert.True(p.Logged("Sound: play ElectricityEnd"));
			p.Do("seconds 7");
			Assert.True(p.Logged("Sound: fade end_music to 0 over 1s"));
			Assert.True(p.Logged("scene: " + Scenes.StartLevel));
			Assert.Equal(1, Save.GetInt("input_mode"));                // the menu's settings outlive the wiped save

			// Escape in the controller intro goes back to main_menu within 2.5 seconds.
			p = new Play("main_menu").Do("frames 40", "tap Return", "frames 40", "tap Escape", "seconds 2.5");
			Assert.Equal("main_menu", Application.loadedLevelName);
		}

		[Fact]
		public void TheConsolesStartLevelFadesTheMenuIntoTheTypedLevel()
		{
			Scenes.MenuControllerIntro = true;
			// The console command starts the typed level from the router scene, logged before its
			// load.
			var p = new Play("Menu").Do("frames 2", "console startLevel a1_coast");
			Assert.True(p.Logged("Started level a1_coast"));
			Until(p, "Loaded scene: a1_coast", 5f);
		}
	}
}

using System;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The program's first scenes: the boot scene (also "a1_apartment", the demo's end), the main menu,
	/// the menu router ("Menu" and "menu", one builder) and the intro prompt screen. Only the objects
	/// and inspector values the code reads are made.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The first level: where a new game starts.</summary>
		public const string StartLevel = "a1_water_entrance";

		// Build switches of the menu scenes (a build's settings, not scene names). Tests set them before
		// a load; the program takes them from the environment (MENU_BUILD="STEAM, DEMO", MENU_MOUSE=1,
		// MENU_CONTROLLER_INTRO=1).
		/// <summary>MenuManager.build_settings of main_menu.</summary>
		public static MenuManager.MISC_BUILD_SETTINGS MenuBuildSettings = EnvBuild();
		/// <summary>MenuManager.isMouse of main_menu: the pointer selects entries.</summary>
		public static bool MenuMouse = Environment.GetEnvironmentVariable("MENU_MOUSE") == "1";
		/// <summary>menuScript.controller_intro of Menu/menu: the controller intro before a new game.</summary>
		public static bool MenuControllerIntro = Environment.GetEnvironmentVariable("MENU_CONTROLLER_INTRO") == "1";

		static MenuManager.MISC_BUILD_SETTINGS EnvBuild()
		{
			string s = Environment.GetEnvironmentVariable("MENU_BUILD");
			return string.IsNullOrEmpty(s) ? MenuManager.MISC_BUILD_SETTINGS.STEAM
				: (MenuManager.MISC_BUILD_SETTINGS)Enum.Parse(typeof(MenuManager.MISC_BUILD_SETTINGS), s, true);
		}

		static partial void RegisterMenus()
		{
			Engine.AddScene(Boot, BuildBoot);
			Engine.AddScene("a1_apartment", BuildBoot);
			Engine.AddScene("main_menu", BuildMainMenu);
			Engine.AddScene("Menu", BuildMenu);
			Engine.AddScene("menu", BuildMenu);
			Engine.AddScene("intro", BuildIntro);
		}

		// ---- helpers ----

		static readonly Color Black = new Color(0f, 0f, 0f, 1f);

		static GameObject AddCamera()
		{
			var cam = new GameObject("Camera") { tag = "MainCamera" };
			cam.transform.position = new Vector3(0f, 0f, -10f);
			cam.AddComponent<Camera>();
			cam.AddComponent<tk2dCamera>();
			return cam;
		}

		// ---- boot / a1_apartment: Startup plays the movie, then loads main_menu ----

		static void BuildBoot()
		{
			new GameObject("Startup").AddComponent<Startup>().video_name = "intro";
		}

		// ---- main_menu ----

		// One entry: text, a hover box and its sprite (the counter takes its two child sprites instead).
		static MenuOption MenuEntry(tk2dSpriteCollectionData coll, MainMenu page, string name, float y, bool ownSprite = true)
		{
			var go = new GameObject(name);
			go.transform.parent = page.transform;
			go.transform.position = new Vector3(0f, y, 0f);
			go.AddComponent<tk2dTextMesh>().text = name;
			go.AddComponent<BoxCollider2D>().size = new Vector2(4f, 0.8f);
			if (ownSprite) tk2dSprite.AddComponent(go, coll, 0);
			var o = go.AddComponent<MenuOption>();
			if (ownSprite) o.sprite = go.GetComponent<tk2dSprite>();
			return o;
		}

		// Entries are one world unit apart (108 px on the 1080 px screen, camera at the origin):
		// rows y = 2.5, 1.5, 0.5, -0.5, -1.5, -2.5 are screen y = 810, 702, 594, 486, 378, 270 at x = 960.
		static void BuildMainMenu()
		{
			var coll = tk2dSpriteCollectionData.Create("menu_sprites", Vector2.one, "blank");
			var fade = Sprite(null, "Fade", coll, null);
			fade.color = Black;
			var touchText = new GameObject("TouchText").AddComponent<tk2dTextMesh>();
			var credits = new[] { Sprite(null, "Credits1", coll, null), Sprite(null, "Credits2", coll, null) };
			var saveMark = Sprite(null, "DeleteSave", coll, null, 1f, new Vector3(3f, 2.5f, 0f));

			// Pages are made before their entries, so that MainMenu.Start (which hands the entries their
			// manager) runs before MenuOption.Start.
			var main = new GameObject("Main").AddComponent<MainMenu>();
			var o = MenuEntry(coll, main, "Continue", 2.5f);
			o.loadSave = true; o.toMenu = "Continue"; o.delete_save.Add(saveMark);
			MenuEntry(coll, main, "New Game", 1.5f).toMenu = "New Game";
			MenuEntry(coll, main, "Options", 0.5f).toMenu = "Options";
			o = MenuEntry(coll, main, "Level Select", -0.5f);
			o.loadSave = true; o.toScene = "level_menu"; o.toMenu = "LevelMenu";
			MenuEntry(coll, main, "Credits", -1.5f).show_sprites.AddRange(credits);
			MenuEntry(coll, main, "Quit", -2.5f).toMenu = "Quit";

			var options = new GameObject("Options").AddComponent<MainMenu>();
			MenuEntry(coll, options, "Sounds", 2.5f).cycle_values.AddRange(new[] { "On", "Off" });
			var volume = MenuEntry(coll, options, "Volume", 1.5f, false);
			volume.counter = true;
			volume.GetComponent<tk2dTextMesh>().text = "50";
			// Left and right buttons: screen (636, 702) and (1284, 702).
			foreach (var side in new[] { "Left", "Right" })
				Sprite(volume.gameObject, side, coll, null, 1f, new Vector3(side == "Left" ? -3f : 3f, 1.5f, 0f))
					.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.8f);
			MenuEntry(coll, options, "Resolution", 0.5f).isResolution = true;
			MenuEntry(coll, options, "Back", -0.5f).toMenu = "Main";

			var mm = AddCamera().AddComponent<MenuManager>();
			mm.build_settings = MenuBuildSettings;
			mm.isMouse = MenuMouse;
			mm.fade = fade;
			mm.touch_text = touchText;
			mm.current_menu = main;
			if ((MenuBuildSettings & MenuManager.MISC_BUILD_SETTINGS.EYETRACKING) != 0)
				mm.eyetracker_text = new GameObject("EyetrackerText").AddComponent<tk2dTextMesh>();
		}

		// ---- Menu / menu: menuScript routes to the saved or the first level (or the controller intro) ----

		static void BuildMenu()
		{
			var coll = tk2dSpriteCollectionData.Create("menu_intro_sprites", Vector2.one, "blank");
			var black = Sprite(null, "BlackFade", coll, null);
			black.color = Black;
			var loader = Sprite(null, "RepinLoader", coll, null).gameObject.AddComponent<tk2dSpriteAnimator>();
			new GameObject("Console").AddComponent<PavilionConsoleCommands>();

			var menu = new GameObject("MenuScript").AddComponent<menuScript>();
			menu.start_level = StartLevel;
			menu.controller_intro = MenuControllerIntro;
			menu.blackFade = black;
			menu.repin_loader = loader;

			if (MenuControllerIntro)
			{
				// The prompt (SHIELD pad: others are switched off) and the scroll's far end with the symbol.
				var entity = new GameObject("ControllerIntro").AddComponent<ControllerIntroEntity>();
				entity.platform = ControllerIntroEntity.CONTROLLER_PLATFORM.SHIELD;
				entity.action_button = Sprite(entity.gameObject, "ActionButton", coll, null, 0f, Vector3.zero);
				entity.action_button_glow = Sprite(entity.gameObject, "ActionButtonGlow", coll, null, 0f, Vector3.zero);
				entity.directions = Sprite(entity.gameObject, "Directions", coll, null, 0f, Vector3.zero);
				entity.directions_glow = Sprite(entity.gameObject, "DirectionsGlow", coll, null, 0f, Vector3.zero);
				entity.background = new GameObject("PromptBackground");
				entity.background.SetActive(false);

				menu.scroll_to = new GameObject("ScrollTo");
				menu.scroll_to.transform.position = new Vector3(40f, 0f, 0f);
				menu.symbol = Sprite(null, "Symbol", coll, null, 0f, new Vector3(40f, 0f, 0f));
				Sprite(menu.symbol.gameObject, "SymbolPart", coll, null, 0f, new Vector3(40f, 1f, 0f));
				menu.lightning = Sprite(null, "Lightning", coll, null, 1f, new Vector3(40f, 0f, 0f));
				menu.whiteout = Sprite(null, "Whiteout", coll, null, 0f, new Vector3(40f, 0f, 0f));
				menu.dustBeginning = new GameObject("Dust").AddComponent<ParticleSystem>();
			}
			AddCamera();
		}

		// ---- intro: the prompt screen before the first level ----

		static void BuildIntro()
		{
			var coll = tk2dSpriteCollectionData.Create("intro_sprites", Vector2.one, "blank");
			// The intro follows the game's end, so a level's LevelManager.instance and the audio object
			// are still there; a disabled LevelManager (Awake only) stands in for the former.
			var lm = new GameObject("LastLevel").AddComponent<LevelManager>();
			lm.enabled = false;
			if (GameObject.FindGameObjectWithTag("AudioManager") == null)
				UnityEngine.Object.Instantiate(Resources.Load("MasterAudio"));

			var intro = new GameObject("Intro").AddComponent<introScript>();
			intro.start_level = StartLevel;
			intro.controller_intro = true;
			intro.pavilion = Sprite(null, "Logo", coll, null, 1f);
			intro.stick = Sprite(null, "Stick", coll, null, 1f);
			intro.button = Sprite(null, "Button", coll, null, 1f);
			intro.controller = Sprite(null, "Controller", coll, null, 1f);
			intro.button_feedback = Sprite(null, "ButtonFeedback", coll, null, 1f);
			intro.stick_feedback = Sprite(null, "StickFeedback", coll, null, 1f);
			intro.black = Sprite(null, "Black", coll, null);
			intro.black.color = new Color(0f, 0f, 0f, 0f);
			AddCamera();
		}
	}
}

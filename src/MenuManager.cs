/*
 * Runs a title menu scene. Start spawns any missing InControl, Steamworks and MasterAudio objects,
 * reads the build flags into static mode switches and registers named actions. Menu items go
 * through changeMenu or doCallback, which either swap the visible MainMenu or run an action.
 * Scene-changing actions fade the fade sprite to black and load the next scene when the tween
 * completes; Update separately watches async_loader and activates a preloaded scene.
 * change_scene_tween is shared by every fade, so doCallback ignores input while any fade is
 * running.
 */
using UnityEngine;
using System.Collections.Generic;
using tk2dRuntime.TileMap;
using DarkTonic.MasterAudio;
using DG.Tweening;
using InControl;
using Steamworks;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class MenuManager : MonoBehaviour
{
	public static bool isEyetracking;
	
	public static bool isMobile;
	
	public static bool hasSignedIn;
	
	[System.Flags]
	public enum MISC_BUILD_SETTINGS
	{
		STEAM = 1 << 0,
		SHIELD = 1 << 1,
		DEMO = 1 << 2,
		MOBILE = 1 << 3, 
		EYETRACKING = 1 << 4

	};

	/// <summary>
	/// Defaults to STEAM only, so demo, mobile and eyetracking behaviour stay off unless the flags
	/// are set on the component.
	/// </summary>
	[EnumFlagAttribute]
	public MISC_BUILD_SETTINGS build_settings = MISC_BUILD_SETTINGS.STEAM;

	public bool demo;

	/// <summary>
	/// Static, so once any instance sets it the value persists across scene loads; nothing shown
	/// ever sets it back to false.
	/// </summary>
	public static bool isDemo = false;

	public bool isMouse;
	
	public MainMenu current_menu;
	public List<MainMenu> menues = new List<MainMenu>();
	
	public tk2dSprite fade;
	
	private Tweener change_scene_tween;

	public tk2dSpriteAnimator loader;

	public tk2dTextMesh touch_text;
	
	public tk2dTextMesh eyetracker_text;

	/// <summary>
	/// Stays at -1 until async_loader is assigned, then mirrors its progress each frame.
	/// </summary>
	private float loader_prog = -1;

	private GameObject audioManager;
	
	private int audioManagerChildCounter;

	private int audioManagerChildCounterMax;

	public Tweener touch_text_tween;

	public AsyncOperation async_loader;
	
	/// <summary>
	/// Keys are matched exactly against the strings menu options pass in. Start uses Add, which
	/// throws if a key is already present.
	/// </summary>
	public Dictionary<string,System.Action> callbacks = new Dictionary<string, System.Action>();

	public void updateIsDemo()
	{
		if( (build_settings & MISC_BUILD_SETTINGS.DEMO) != 0)
		{
			isDemo = true;
		}

	}
	
	void Start ()
	{
		if(GameObject.FindGameObjectWithTag("InControl") == null)
		{
			Instantiate(Resources.Load("InControl"));
		}
		if(GameObject.FindGameObjectWithTag("Steamworks") == null && (build_settings & MISC_BUILD_SETTINGS.STEAM) != 0)
		{
			Instantiate(Resources.Load("Steamworks"));
		}

		if((build_settings & MISC_BUILD_SETTINGS.DEMO) != 0 )
		{
			isDemo = true;
		}
		
		if((build_settings & MISC_BUILD_SETTINGS.EYETRACKING) != 0)
		{
			isEyetracking = true;
		}

		// Update hides the cursor again on every frame, so this only applies until the first
		// Update.
		UnityEngine.Cursor.visible = true;

		audioManager = GameObject.FindGameObjectWithTag("AudioManager");
		
		if(audioManager == null)
		{
			audioManager = Instantiate(Resources.Load("MasterAudio")) as GameObject;
		}

		// The audio object is moved to the camera position, presumably so its sounds play at the
		// listener's location.
		audioManagerChildCounterMax = audioManager.transform.childCount;
		
		
		audioManager.transform.position = tk2dCamera.Instance.transform.position;

		MasterAudio.PlaySound("end_music");

		PavilionInput.Destroy();
		PavilionInput.Create(PavilionInput.CONTROL_LOC.MENU);

		// Sounds, Music and Fullscreen map to empty methods, so selecting them does nothing.
		callbacks.Add("New Game", newGame);
		callbacks.Add("Continue", continueGame);
		callbacks.Add("Quit", quit);
		callbacks.Add("Sounds", sounds);
		callbacks.Add("Music", music);
		callbacks.Add("Fullscreen", fullscreen);
		// Fades the overlay from its current colour to transparent black, revealing the scene.
		fadeOut ();

		if(!Application.isEditor)
		{
			if(!isDemo)
			{
				PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.RequireGooglePlus().Build();
				
				PlayGamesPlatform.InitializeInstance(config);
				PlayGamesPlatform.DebugLogEnabled = true;
				PlayGamesPlatform.Activate();
			}
		}

		touch_text.gameObject.SetActive(false);

		// Signing in is skipped in the editor, in demo builds and when a user is already
		// authenticated. A successful sign-in increments the event by 1.
		if(!Application.isEditor && !Social.localUser.authenticated && !isDemo)
		{
			Social.localUser.Authenticate(
				(bool success) => 
				{
					if(success)
					{
						PlayGamesPlatform.Instance.Events.IncrementEvent("CgkItq_s-MUcEAIQAQ", 1);
					}
			}
			);
		}
	}
	
	public void fadeOut(float a_delay = 0)
	{
		change_scene_tween = DOTween.To(()=> fade.color, x=> fade.color = x, new Color(0.0f, 0.0f,0.0f,0), 0.5f)
			.SetDelay(a_delay)
			.SetEase(Ease.Linear);
	}
	
	public void fadeIn(float a_delay = 0)
	{
		change_scene_tween = DOTween.To(()=> fade.color, x=> fade.color = x, new Color(0.0f, 0.0f,0.0f,1), 0.5f)
			.SetDelay(a_delay)
			.SetEase(Ease.Linear);
	}

	public void fadeOutTouchText()
	{
		// Together with fadeInTouchText this forms an endless pulse: each 1.5 second tween starts
		// the other on completion, swinging alpha between 0.2 and 1.
		touch_text_tween = DOTween.To(()=> touch_text.color, x=> touch_text.color = x, new Color(1.0f, 1.0f,1.0f,0.2f), 1.5f)
			.SetEase(Ease.Linear)
				.OnComplete(fadeInTouchText);
	}
	
	public void fadeInTouchText()
	{
		touch_text_tween = DOTween.To(()=> touch_text.color, x=> touch_text.color = x, new Color(1.0f, 1.0f,1.0f,1.0f), 1.5f)
			.SetEase(Ease.Linear)
				.OnComplete(fadeOutTouchText);
	}
	
	void Update ()
	{
		UnityEngine.Cursor.visible = false;
		
		if(async_loader != null)
		{
			loader_prog = async_loader.progress;
		}

		// Unity reports 0.9 once loading is done while activation is held back. The scene switch
		// then waits until the loader sprite's alpha is exactly 1.
		if(async_loader != null && loader_prog >= 0.9f)
		{
			if(loader.Sprite.color.a == 1.0f)
			{
				doChangeLevel();
			}
		}

		// A non-null eyetracker_text switches on simplified input, where Option quits and Activate
		// starts a new game.
		if(eyetracker_text != null && PavilionInput.Option.WasPressed)
		{
			quit();
		}

		if(eyetracker_text != null && PavilionInput.Activate.WasPressed)
		{
			DOTween.To(()=> eyetracker_text.color, x=> eyetracker_text.color = x,  new Color(1.0f, 1.0f,1.0f, 0.0f), 0.5f)
				.SetEase(Ease.Linear);

			newGame();
		}
	}

	void OnGUI()
	{
		int width = Screen.width;
		int height = Screen.height;
		GUIStyle style = new GUIStyle();
		
		Rect rect = new Rect(0, 0, width, height * 2 / 150);

		style.alignment = TextAnchor.UpperLeft;
		// Integer division: a 1080-pixel-high screen gives 2160 / 150 = 14 pixels for both the
		// font size and the label height.
		style.fontSize = height * 2 / 150;
		style.normal.textColor = Color.white;

		GUI.Label(rect, isDemo ? "@BradeTro on twitter for more info !" : "", style);

	}
	
	public void changeMenu(string a_menu)
	{
		for(int i = 0; i < menues.Count; i++)
		{
			if(menues[i].name == a_menu)
			{
				current_menu.hide();
				current_menu = menues[i];
				current_menu.show();
				current_menu.justChanged = true;
				// Every menu except Main starts at its first option, so returning to Main keeps
				// the previous selection.
				if(a_menu != "Main")
				{
					current_menu.current_option =0;
				}
				return;
			}
		}
		
		// Names that match no menu fall back to callbacks. Unlike doCallback, this path is not
		// blocked by a running fade, and unknown names do nothing.
		if(callbacks.ContainsKey(a_menu))
		{
			callbacks[a_menu]();
		}
	}

	public void doCallback(string a_callback)
	{
		// An active change_scene_tween blocks every callback, so menu actions wait until the
		// current fade has finished. Start calls fadeOut, which always assigns it.
		if(callbacks.ContainsKey(a_callback) && (change_scene_tween == null || !change_scene_tween.IsActive()))
		{
			callbacks[a_callback]();
		}
	}

	public void sounds()
	{

	}

	public void music()
	{

	}

	public void fullscreen()
	{

	}
	
	public void continueGame()
	{
		// Overwrites the selected option's target scene, so changeToScene loads "menu" unless the
		// saved level is a1_end.
		current_menu.options[current_menu.current_option].toScene = "menu";
        toScene();
    }
    public void toScene()
    {
        change_scene_tween = DOTween.To(()=> fade.color, x=> fade.color = x, new Color(0.0f, 0.0f, 0.0f, 1), 0.5f)
            .SetEase(Ease.Linear).OnComplete(changeToScene);
    }

    public void changeToScene()
    {
        MasterAudio.FadeBusToVolume("BackgroundBus", 0, 0.5f);

        // Save.level_name set to a1_end overrides the option's target and loads level_menu.
        if (Save.level_name == "a1_end")
        {
            Application.LoadLevel("level_menu");
        }
        else
        {
            Application.LoadLevel(current_menu.options[current_menu.current_option].toScene);
        }
    }
	
	public void newGame()
	{
        change_scene_tween = DOTween.To(()=> fade.color, x=> fade.color = x, new Color(0.0f, 0.0f,0.0f,1), 0.5f)
            .SetEase(Ease.Linear).OnComplete(changeToNewGame);
	}
	
	public void changeToNewGame()
	{
		// Clearing the saved level name before loading Menu means later Continue calls skip the
		// a1_end redirect.
		Save.level_name = "";
		Application.LoadLevel("Menu");
	}
	
	public void doChangeLevel()
	{		
		// The loader sprite tweens to the colour LevelManager.spriteColor returns, and only on
		// completion does doSceneChange let the preloaded scene activate.
		DOTween.To(()=> loader.Sprite.color, x=> loader.Sprite.color = x, LevelManager.spriteColor(loader.Sprite, true), 1.0f)
			.SetEase(Ease.Linear)
			.OnComplete(doSceneChange);
	}
	
	public void doSceneChange()
	{
		async_loader.allowSceneActivation = true;
	}
	
	public void quit()
	{
		// Ignored in the editor, so this only closes built players.
		Application.Quit();
	}
}

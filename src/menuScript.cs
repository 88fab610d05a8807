/*
 * Runs a startup scene that either jumps straight into a level or plays a controller intro before
 * starting a fresh game. Start ensures an InControl object exists, sets native fullscreen
 * resolution, writes the start settings through Save and rebuilds PavilionInput. It then loads
 * Save.level_name or start_level directly, or stays in the intro and fades the black overlay. From
 * the intro, scrollTo and fadeBlackIn (also reached through startLevel) run tween chains that end
 * in startGame. Update lets the Option button leave the intro for main_menu instead.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using Rewired;
using System.Text;

public class menuScript : MonoBehaviour {
	/// <summary>
	/// Static copy of isJp, assigned in Start, so other code can read it without a reference to
	/// this component.
	/// </summary>
	public static bool isJapan = false;
	public bool isJp;
	public static bool startedThroughMenu;
	public bool sd;
	public bool debug_mode;
	public bool controller_intro;
	public bool eyeTracker;
	public bool isDemo;
	public string start_level = string.Empty;
	public string start_door = string.Empty;
	public string debug_mode_layer = string.Empty;

	public tk2dSprite blackFade;
	public GameObject background;
	private Tweener bg1tween, bg2tween;
	public bool loadSave = true;
	private Tweener black_tween;
	private Tweener button_tween, stick_tween;
	private bool active_x, active_stick;
	private float loader_prog = -1;
	private AsyncOperation loader;
	public GameObject movie_texture;
	/// <summary>
	/// Stored in the save under "input_mode" and passed to PavilionInput.Create.
	/// </summary>
	private int input_mode = 1;
	public int last_input_mode;
	public List<ControllerIntroEntity> controllers = new List<ControllerIntroEntity>();
	public bool mouse;
	private Vector3 start_mouse_pos = Vector3.zero;
	public float space_counter;
	public tk2dSpriteAnimator repin_loader;
	public GameObject scroll_to;
	public tk2dSprite whiteout, symbol, lightning;
	public ParticleSystem dustBeginning;
	private Tween scroll_tween, repin_loader_tween;
	public tk2dSprite logo;

	/// <summary>
	/// Filled in Start with only the SHIELD-platform intro entities.
	/// </summary>
	private List<ControllerIntroEntity> current_controllers = new List<ControllerIntroEntity> ();

	/// <summary>
	/// Encodes value as UTF-8 and writes the bytes at the stream's current position; the caller
	/// owns opening and closing the stream.
	/// </summary>
	public static void AddText(FileStream fs, string value) {
		Debug.Log ("Saving text file "+value);
		byte[] info = new UTF8Encoding(true).GetBytes(value);
		fs.Write(info, 0, info.Length);
	}

	// Use this for initialization
	void Start () {
		// The InControl prefab is only instantiated when no object with that tag exists, so
		// reloading this scene adds no second copy.
		if (!GameObject.FindGameObjectWithTag("InControl"))
		{
			Instantiate(Resources.Load("InControl"));
		}

		setResolution ();
				
		isJapan = isJp;
		menuScript.startedThroughMenu = true;


		UnityEngine.Cursor.visible = false;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// With mouse set, the intro is skipped and Start takes the direct-load path.
		if(mouse) {
			controller_intro = false;
		}

		// Check controller platform
		var controller_objects = FindObjectsOfType<ControllerIntroEntity> ();
		// Non-SHIELD entities are deactivated; SHIELD ones get a back-reference to this menu and
		// are enabled.
		for (int i = 0; i < controller_objects.Length; i++)
		{
			if (controller_objects [i].platform == ControllerIntroEntity.CONTROLLER_PLATFORM.SHIELD) {
				this.current_controllers.Add(controller_objects[i]);
				controller_objects [i].menu = this;
				controller_objects [i].setEnable ();
			} else {
				controller_objects [i].gameObject.SetActive (false);
			}
		}

		// A non-empty Save.level_name resumes that level; both branches store prefs and recreate
		// input first.
		if(Save.level_name != string.Empty) {

			setPlayerPrefs();

			PavilionInput.Destroy();
			PavilionInput.Create( this.input_mode );

			Application.LoadLevel(Save.level_name);

		} else {
			setPlayerPrefs ();

			PavilionInput.Destroy ();
			PavilionInput.Create (this.input_mode);

			// eyeTracker forces a direct load even when controller_intro is set.
			if (!this.controller_intro || this.eyeTracker) {
				Application.LoadLevel (start_level);
			} else {
				GameObject go = GameObject.FindGameObjectWithTag ("AudioManager");
				if (go != null) {
					go.transform.position = tk2dCamera.Instance.transform.position;

					// Placed at the camera position and parented here, the audio manager then
					// follows this object's movement, such as the scroll in scrollTo.
					go.transform.parent = this.transform;
				}
				this.fadeBlackOut ();
				this.start_mouse_pos = Input.mousePosition;
			}
		}
	}

	public void scrollTo() {
		// Only the first call starts the sequence; later calls return while scroll_tween is set.
		if (scroll_tween != null)
			return;
		MasterAudio.PlaySound ("BoxLightLoopForward");
		scroll_tween = this.transform.DOMove (new Vector3 (scroll_to.transform.position.x, this.transform.position.y, this.transform.position.z), 10f).SetEase(Ease.OutSine).OnComplete(delegate {
			// The relative zero-distance moves act only as timers while the symbol's alpha toggles
			// 1/0. The step times 0.2, 0.2, 0.2, 0.2, 0.3, 0.3, 0.4, 0.5 sum to 2.3 s, which this
			// factor halves to 1.15 s, and the last step leaves the symbol visible.
			float time_scale = 0.5f;
			MasterAudio.StopAllOfSound("BoxLightLoopForward");
			MasterAudio.PlaySound("ElectricityEnd");
			MasterAudio.PlaySound("beam_activate");
			LevelManager.setSpriteAlphaColor(symbol, 1, true);
			symbol.transform.DOLocalMoveY(0,0.2f*time_scale).SetRelative().OnComplete(delegate {
				LevelManager.setSpriteAlphaColor(symbol, 0, true);
				symbol.transform.DOLocalMoveY(0,0.2f*time_scale).SetRelative().OnComplete(delegate {
					LevelManager.setSpriteAlphaColor(symbol, 1, true);
					symbol.transform.DOLocalMoveY(0,0.2f*time_scale).SetRelative().OnComplete(delegate {
						LevelManager.setSpriteAlphaColor(symbol, 0, true);
						symbol.transform.DOLocalMoveY(0,0.2f*time_scale).SetRelative().OnComplete(delegate {
							LevelManager.setSpriteAlphaColor(symbol, 1, true);
							symbol.transform.DOLocalMoveY(0,0.3f*time_scale).SetRelative().OnComplete(delegate {
								LevelManager.setSpriteAlphaColor(symbol, 0, true);
								symbol.transform.DOLocalMoveY(0,0.3f*time_scale).SetRelative().OnComplete(delegate {
									LevelManager.setSpriteAlphaColor(symbol, 1, true);
									symbol.transform.DOLocalMoveY(0,0.4f*time_scale).SetRelative().OnComplete(delegate {
										LevelManager.setSpriteAlphaColor(symbol, 0, true);
										symbol.transform.DOLocalMoveY(0,0.5f*time_scale).SetRelative().OnComplete(delegate {
											LevelManager.setSpriteAlphaColor(symbol, 1, true);
											// Child sprites fade after a 1 s delay over 1 s. The
											// lightning fades over 3 s, then the loader and
											// whiteout fade in over 1 s each.
											tk2dSprite[] childrenSprites = symbol.GetComponentsInChildren<tk2dSprite>();
											dustBeginning.Play();
											foreach(tk2dSprite spr in childrenSprites)
												DOTween.To(()=>spr.color, x=>spr.color=x, new Color(1,1,1,0), 1).SetDelay(1f).SetEase(Ease.Linear);
											DOTween.To(()=>lightning.color, x=>lightning.color=x, new Color(1,1,1,0), 3).SetEase(Ease.Linear).OnComplete(delegate {
												repin_loader_tween = DOTween.To(()=>repin_loader.Sprite.color, x=>repin_loader.Sprite.color=x, new Color(1,1,1,1), 1).SetEase(Ease.Linear);
												DOTween.To(()=>whiteout.color, x=>whiteout.color=x, new Color(1,1,1,1), 1).SetEase(Ease.Linear).OnComplete(delegate {
													// The group volume is saved, faded to 0 over 1 s,
													// then restored after stopping, so later plays of
													// end_music use the original level.
													float vol = MasterAudio.GetGroupVolume("end_music");
													MasterAudio.FadeSoundGroupToVolume("end_music",0,1,delegate {
														MasterAudio.StopAllOfSound("end_music");
														MasterAudio.SetGroupVolume("end_music",vol);
														startGame();
													});
												});
											});
										});
									});
								});
							});
						});
					});
				});
			});
		});
		
	}

	/// <summary>
	/// Bools are stored as 0 or 1; "door" is written only when Save.start_tile is non-empty,
	/// otherwise its stored value is left as is.
	/// </summary>
	public void setPlayerPrefs() {

		Save.SetInt ("input_mode", this.input_mode);
		Save.SetInt ("debug_mode", Convert.ToInt32(this.debug_mode));
		Save.SetInt ("eyeTracker", Convert.ToInt32(this.eyeTracker));
		Save.SetInt ("isDemo", Convert.ToInt32(this.isDemo));
		Save.SetString ("debug_mode_layer", this.debug_mode_layer);

		if (Save.start_tile.Length > 0) {
			Save.SetString("door", Save.start_tile);
		}
	}

	public void setResolution() {
			// sets native, fullscreen resolution
		Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
	}

	public void moveBackground() {
		// Moves the background by the offset over 40 × RESOLUTION_FIX seconds. The second tween
		// moves it back after a 40 s delay and calls this method on completion, so the motion
		// repeats indefinitely.
		bg1tween = background.transform.DOMove(new Vector2(-12.36f, -13.36f),40f*TileData.RESOLUTION_FIX).SetRelative();

		bg2tween = background.transform.DOMove(new Vector2(12.36f, 13.36f),40f*TileData.RESOLUTION_FIX).SetRelative().OnComplete(moveBackground).SetDelay(40f);
	}

	public void fadeBlackOut() {
 	   // Tweens blackFade over 2 s toward the colour LevelManager.spriteColor returns for true.
 	   black_tween = DOTween.To( ()=> (Color)blackFade.color, x=> blackFade.color = x, LevelManager.spriteColor (blackFade, true), 2f).SetEase(Ease.Linear);
	}

	public void fadeBlackIn() {
		// Returns if the loader tween already exists, whether from an earlier call or from
		// scrollTo's chain, so startGame is not queued twice.
		if (repin_loader_tween != null)
			return;

		repin_loader_tween = DOTween.To( ()=> (Color)repin_loader.Sprite.color, x=> repin_loader.Sprite.color = x, new Color(1,1,1,1), 1f).SetDelay(1f).SetEase(Ease.Linear);


		black_tween = DOTween.To( ()=> (Color)blackFade.color, x=> blackFade.color = x, LevelManager.spriteColor (blackFade, false), 2f).SetEase(Ease.Linear).OnComplete(delegate {
			float vol = MasterAudio.GetGroupVolume("end_music");
			MasterAudio.FadeSoundGroupToVolume("end_music",0,1,delegate {
				MasterAudio.StopAllOfSound("end_music");
				MasterAudio.SetGroupVolume("end_music",vol);
				startGame();
			});
		});
	}

	/// <summary>
	/// Needs at least one argument; args[0] becomes start_level before the fade begins.
	/// </summary>
	public string startLevel(params string[] args) {
		start_level = args [0];
		fadeBlackIn ();
		return "Started level "+args[0];
	}

	public void startGame() {
		// The save is wiped before loading and the start settings are stored again, so this always
		// starts a fresh game.
		Save.DeleteAll ();
		Save.clearSave ();
		setPlayerPrefs ();
		// The black tween is only dropped here, not killed, while both background tweens are
		// killed.
		black_tween = null;
		bg1tween.Kill ();
		bg1tween = null;
		bg2tween.Kill ();
		bg2tween = null;
		Application.LoadLevel(start_level);
	}

	// Update is called once per frame
	void Update () {
		// Input is polled only during the intro. Clearing controller_intro right after the press
		// means the fade and the load of main_menu are triggered once.
		if (!this.controller_intro)
			return;
		if (PavilionInput.Option.WasPressed) {
			MasterAudio.FadeOutAllOfSound("end_music",1);
			black_tween = DOTween.To( ()=> (Color)blackFade.color, x=> blackFade.color = x, LevelManager.spriteColor (blackFade, false), 2f).SetEase(Ease.Linear).OnComplete(delegate {
				UnityEngine.SceneManagement.SceneManager.LoadScene ("main_menu");
			});
			this.controller_intro = false;
		}
	}
}

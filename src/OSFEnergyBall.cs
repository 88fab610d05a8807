/*
 * Drives one light-ball puzzle piece that, once activated, travels along a sequence of splines,
 * with a lever ("spak") as an optional way to trigger it. Start wires SplineWalker and
 * crystal-animation callbacks, which move the ball between phases: forward completion leads to
 * ballComplete, a return trip restores the start position, and the last phase ends in
 * ballCompletePost. Balls sharing an id are coordinated through the static allEnergyBalls list, so
 * a group only finishes when every member is in position. Update handles hover glow, the lever
 * drag, clicking to activate, and clicking outside the close collider to close the puzzle early.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class OSFEnergyBall : MonoBehaviour {

	/// <summary>
	/// Copied into the player's path flag on completion, and its negation is used when the puzzle
	/// is closed without finishing.
	/// </summary>
	public bool handleAfterOSF = true;
	[HideInInspector]
	public CRYSTAL_STATE crystal_state;

	public enum CRYSTAL_STATE
	{
		NONE,
		UP,
		LOOP,
		DOWN,
	}
	
	public bool doNothingAfterOSF;
	public bool isComplete;
	private HighlightInterface highlightInterface;
	/// <summary>
	/// Activated together with this ball when the player activates it by clicking.
	/// </summary>
	public OSFEnergyBall pair;
	
	/// <summary>
	/// Registry of every started ball, shared by all instances and used to coordinate balls with
	/// the same id; destroyed entries are removed before most scans.
	/// </summary>
	public static List<OSFEnergyBall> allEnergyBalls = new List<OSFEnergyBall>();
	/// <summary>
	/// Keys added by completed balls through set_actie_on_complete; a ball whose activde_id is not
	/// yet here hides itself in Start.
	/// </summary>
	public static List<string> activatedEnergyBalls = new List<string>();
	/// <summary>
	/// Group key: balls with equal id complete together and share collider setup.
	/// </summary>
	public int id;
	public GameObject active_id_counter;
	/// <summary>
	/// Ignores balls with other ids, so a group with no live members counts as in position.
	/// </summary>
	public static bool allIDsInPosition(int a_id){
		allEnergyBalls.RemoveAll(e=>e == null);
		for (int i = 0; i < allEnergyBalls.Count; i++) {
			if (allEnergyBalls[i].id == a_id && !allEnergyBalls[i].isInPosition) {
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Points every ball of the group at its parent's BoxCollider2D as the area that must be
	/// clicked outside of to close.
	/// </summary>
	public static void setColliders(int a_id){
		allEnergyBalls.RemoveAll(e=>e == null);
		for (int i = 0; i < allEnergyBalls.Count; i++) {
			if (allEnergyBalls[i].id == a_id) {
				allEnergyBalls[i].setCollider();
			}
		}
	}
	/// <summary>
	/// True only if every live ball of this id has its GameObject active; hidden, locked balls make
	/// it false.
	/// </summary>
	public static bool allIDsActive(int a_id){
		allEnergyBalls.RemoveAll(e=>e == null);
		for (int i = 0; i < allEnergyBalls.Count; i++) {
			if (allEnergyBalls[i].id == a_id && !allEnergyBalls[i].gameObject.activeSelf) {
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// With close_collider null, the close-by-clicking-outside check in Update is skipped for these
	/// balls.
	/// </summary>
	public static void disableAllColliderId(int a_id){
		allEnergyBalls.RemoveAll(e=>e == null);
		for (int i = 0; i < allEnergyBalls.Count; i++) {
			if (allEnergyBalls[i].id == a_id) {
				allEnergyBalls[i].close_collider = null;
			}
		}
	}
	public List<string> start_lamps_on_complete = new List<string>();
	public List<tk2dSprite> indicators_on = new List<tk2dSprite>();
	/// <summary>
	/// One duration per spline, indexed by current_spline, so it needs at least as many entries as
	/// splines.
	/// </summary>
	public List<float> durations = new List<float>();
	
	/// <summary>
	/// Hover-glow sprite per phase, indexed by current_spline.
	/// </summary>
	public List<tk2dSprite> glows;
	public List<tk2dSprite> on_complete_sprites = new List<tk2dSprite>();
	
	public bool isInPosition;
	
	public List<BezierSpline> splines = new List<BezierSpline>();
	
	public tk2dSpriteAnimator crystal_anim;
	public bool crystal_anim_rewind;
	public tk2dSpriteAnimator crystal_anim_alt;
	public tk2dSprite crystal_glow;
	
	private GameObject cursor;
	/// <summary>
	/// Index of the phase being walked; ballComplete advances it, and reaching splines.Count means
	/// all phases are done.
	/// </summary>
	private int current_spline = 0;
	/// <summary>
	/// Blocks activation and closing while the ball is moving, so a second press cannot restart a
	/// walk in progress.
	/// </summary>
	private bool canActivate = true;
	/// <summary>
	/// Original parent, saved in activate when the ball is detached, and restored on completion or
	/// close.
	/// </summary>
	private Transform parent;
	private BoxCollider2D close_collider;
	public bool closedByPlayer;
	/// <summary>
	/// Lets the collider fallback in Update run only once.
	/// </summary>
	private bool canClose = true;
	
	public bool disableTarget = true;
	public string hatch_name = string.Empty;
	public string external_tile_name = string.Empty;
	public string external = string.Empty;
	public tk2dSprite error_crystal;
	public OSFEnergyBall companion_ball;
	public string activde_id = string.Empty;
	public string set_actie_on_complete = string.Empty;
	public tk2dSprite spak;
	public tk2dSprite spak_highlight;
	public tk2dSprite spak_on;
	/// <summary>
	/// Accumulated lever angle in degrees; passing 85 pulls the lever and starts the ball.
	/// </summary>
	private float myRotation;
	private bool spakDone;
	public GameObject spak_head;
	public tk2dSpriteAnimator spak_direction;
	public bool inverseSpak;
	
	public string on_complete_callback = string.Empty;
	public List<SplineWalker> sparkles_1 = new List<SplineWalker>();
	public List<SplineWalker> sparkles_2 = new List<SplineWalker>();
	public List<tk2dSprite> dark_crystal = new List<tk2dSprite>();
	[HideInInspector]
	public bool canActivateCrystal = true;
	public bool ballCompletePre;

	// Use this for initialization
	void Start () 
	{
		if (disableTarget)
        {
			// Clears the target flag on the player's current tile.
			Repin.inst.onTile.tile_data.target = false;
		}
		allEnergyBalls.Add(this);
		highlightInterface = gameObject.AddComponent<HighlightInterface>();
		LevelManager.instance.addInteractList(new KeyValuePair<GameObject,float>(gameObject, 1), gameObject);
		cursor = GameObject.FindGameObjectWithTag("cursor");
		// The walker starts on the first spline with the first duration; current_spline is still 0
		// here.
		GetComponent<SplineWalker>().spline = splines[0];
		// Default pause at the far end before returning; replaced by the crystal clip length below
		// when a crystal exists.
		GetComponent<SplineWalker>().ping_pong_pause = 1;
		GetComponent<SplineWalker>().duration = durations[current_spline];
		// Each indicator gets a child glow sprite, offset 0.1 toward negative z and created fully
		// transparent.
		foreach (tk2dSprite s in indicators_on) {
			GameObject g = new GameObject();
			g.transform.position = new Vector3(s.transform.position.x, s.transform.position.y, s.transform.position.z - 0.1f);
			g.transform.parent = s.transform;
			tk2dSprite g_s = tk2dSprite.AddComponent(g, s.Collection, s.Collection.GetSpriteIdByName("underground_box_0000_LIGHT_glow"));
			g_s.color = new Color(1,1,1,0);
			g_s.gameObject.layer = gameObject.layer;
		}
		if (crystal_anim != null) {
			// Pause equals the crystal clip's frame count divided by its fps, i.e. its length in
			// seconds (24 frames at 12 fps give 2), so the ball waits while the crystal plays; the
			// sparkles of the second set, or the first if the second is empty, get the same pause.
			GetComponent<SplineWalker>().ping_pong_pause = crystal_anim.GetClipByName(crystal_anim.name.Contains("left") ? "CrystalLeft" : "CrystalRight").frames.Length / crystal_anim.GetClipByName(crystal_anim.name.Contains("left") ? "CrystalLeft" : "CrystalRight").fps;
			for(int i = 0; i < (sparkles_2.Count > 0 ? sparkles_2.Count : sparkles_1.Count); i++){
				(sparkles_2.Count > 0 ? sparkles_2 : sparkles_1)[i].ping_pong_pause = crystal_anim.GetClipByName(crystal_anim.name.Contains("left") ? "CrystalLeft" : "CrystalRight").frames.Length / crystal_anim.GetClipByName(crystal_anim.name.Contains("left") ? "CrystalLeft" : "CrystalRight").fps;
			}
			
			crystal_anim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip, int a_frame) {
				// Frame events drive crystal_state; the frame index is checked against the clip
				// length before its event is read.
				if (a_frame < a_clip.frames.Length) {

					if(a_clip.GetFrame(a_frame).eventInfo == "rewind")
					{
						crystal_state = CRYSTAL_STATE.DOWN; 
					}else if(a_clip.GetFrame(a_frame).eventInfo == "crystalFull")
					{
						crystal_state = CRYSTAL_STATE.LOOP;
						// The last phase already ended while the crystal was rising, so the loop
						// starts now, and once every ball of this id has reached that point each
						// of them runs ballCompletePost.
						if(ballCompletePre){
							crystal_anim.Play(crystal_anim.name.Contains("left") ? "CrystalLeftLoop" : "CrystalRightLoop");
							bool b = true;
							foreach(OSFEnergyBall e in allEnergyBalls){
								if(e.id == id && !e.ballCompletePre){
									b = false;
								}
							}
							if(b){
								foreach(OSFEnergyBall e in allEnergyBalls){
									if(e.id == id){
										e.ballCompletePost();
									}
								}
							}
						}
					}
				}
			};

			crystal_anim.Sprite.color = LevelManager.spriteColor(crystal_anim.Sprite, true);
			// When the clip ends the crystal is down again: state resets and the ball's second
			// sprite is hidden.
			crystal_anim.AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
				crystal_state = CRYSTAL_STATE.NONE; 
				
				crystal_anim.Sprite.color = LevelManager.spriteColor(crystal_anim.Sprite, true);
				GetComponentsInChildren<tk2dSprite>()[1].color = new Color(1,1,1,0);
				crystal_anim_rewind = false;
			};
		}
		// Fires when the walker pauses at the far end before travelling back: the ball is no
		// longer in position, so the group check fails until it walks forward again.
		GetComponent<SplineWalker>().on_ping_pong_pause_callback = delegate() {
			LevelManager.instance.playSound("BoxLightLoopReverse", null, 0f);
			showSparkles(true);
			isInPosition = false;
			if (indicators_on.Count > 0) {
				LevelManager.setSpriteAlphaColor(indicators_on[0], 0f);
			}
			float v = GetComponent<SplineWalker>().duration;
			tk2dSprite glow = glows[current_spline];
		};
		// Fires when the forward walk along the current spline ends; current_spline has not been
		// advanced yet.
		GetComponent<SplineWalker>().on_complete_callback = delegate() {
			LevelManager.instance.stopAllOfSound("BoxLightLoopForward");
			if (current_spline == splines.Count - 1) {
				isInPosition = true;
			}
			
			// Snaps the ball onto the marker of the next phase, if such a marker exists.
			if (current_spline + 1 < dark_crystal.Count) {
				transform.position = new Vector3(dark_crystal[(current_spline + 1)].transform.position.x, dark_crystal[(current_spline + 1)].transform.position.y, transform.position.z);
			}

			// On the last spline the indicators blink: relative moves by zero act as timers, and
			// with time_scale 0.5 the steps last 0.1, 0.1, 0.1, 0.1, 0.15, 0.15, 0.2 and 0.25
			// seconds, about 1.15 s in total, ending visible.
			if (current_spline + 1 == splines.Count && indicators_on.Count > 0) {
				foreach (tk2dSprite s in indicators_on) {
					float time_scale = 0.5f;
					tk2dSprite sprt = s;
					LevelManager.setSpriteAlphaColor(sprt, 1f);
					sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
						LevelManager.setSpriteAlphaColor(sprt, 0f);
						sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
							LevelManager.setSpriteAlphaColor(sprt, 1f);
							sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
								LevelManager.setSpriteAlphaColor(sprt, 0f);
								sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
									LevelManager.setSpriteAlphaColor(sprt, 1f);
									sprt.transform.DOLocalMoveY(0, 0.3f * time_scale).SetRelative(true).OnComplete(delegate() {
										LevelManager.setSpriteAlphaColor(sprt, 0f);
										sprt.transform.DOLocalMoveY(0, 0.3f * time_scale).SetRelative(true).OnComplete(delegate() {
											LevelManager.setSpriteAlphaColor(sprt, 1f);
											sprt.transform.DOLocalMoveY(0, 0.4f * time_scale).SetRelative(true).OnComplete(delegate() {
												LevelManager.setSpriteAlphaColor(sprt, 0f);
												sprt.transform.DOLocalMoveY(0, 0.5f * time_scale).SetRelative(true).OnComplete(delegate() {
													LevelManager.setSpriteAlphaColor(sprt, 1f);
												});
											});
										});
									});
								});
							});
						});
					});
				}
			}
			GetComponentsInChildren<tk2dSprite>()[1].color = new Color(1,1,1,1);
			// Hides the sparkles of the phase just walked: set 1 for phase 0, set 2 otherwise.
			for(int i = 0; i < (current_spline == 0 ? sparkles_1.Count : sparkles_2.Count); i++){
				tk2dSprite[] _sprites = (current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).GetComponentsInChildren<tk2dSprite>();
				foreach(tk2dSprite s in _sprites){
					s.color = new Color(1,1,1,0);
				}
			}
			// If the whole group is in position, every member advances a phase together, this ball
			// included.
			if (allIDsInPosition(id)) {
				GetComponent<tk2dSprite>().color = new Color(1,1,1,1);
				foreach(OSFEnergyBall e in allEnergyBalls){
					if(e.id == id){
						e.ballComplete();
					}
				}
			} else {
				// Otherwise, on the last spline the crystal rises while the ball waits and then
				// returns; on earlier splines only this ball advances a phase.
				if (crystal_anim != null && current_spline + 1 == splines.Count) {
					crystal_anim.Sprite.color = LevelManager.spriteColor(crystal_anim.Sprite, false);
					crystal_anim.Play();
					crystal_state = CRYSTAL_STATE.UP;
					LevelManager.instance.playSound("BoxLightFire", null, 0f);
				} else {
					ballComplete();
				}
			}
		};
		// Fires when the ball is back at the start of its spline after the pause, meaning the
		// puzzle was not completed this time.
		GetComponent<SplineWalker>().on_ping_pong_complete_callback = delegate() {
			LevelManager.instance.stopAllOfSound("BoxLightLoopReverse");
			LevelManager.instance.playSound("BoxLightButtonTurnOff", null, 0f);
			
			// Snaps to the marker of the current phase, restores the visible sprites and allows
			// activation again.
			if (current_spline < dark_crystal.Count) {
				transform.position = new Vector3(dark_crystal[(current_spline)].transform.position.x, dark_crystal[(current_spline)].transform.position.y, transform.position.z);
			}
			
			showSparkles(false);
			GetComponent<tk2dSprite>().color = new Color(1,1,1,1);
			GetComponentsInChildren<tk2dSprite>()[1].color = new Color(1,1,1,1);
			canActivate = true;
			
			// When the companion disabled the crystal, activation stays blocked and after a
			// one-second zero move the puzzle closes as if the player had left it.
			if (!canActivateCrystal && error_crystal != null) {
				canActivate = false;
				error_crystal.transform.DOMove(new Vector3(0, 0, 0), 1).SetRelative(true).OnComplete(delegate() {
					Repin.inst.repin_walk.m_repin_path.m_act_after_osf = !handleAfterOSF;
					allEnergyBalls.Remove(this);
					isComplete = true;
					closedByPlayer = true;
					if (parent != null) {
						transform.parent = parent;
					}
				});
			}
		};
		// A ball gated by activde_id stays hidden, along with its glows, until another ball has
		// completed with that key; its companion then cannot finish through the crystal.
		if (activde_id != string.Empty && !activatedEnergyBalls.Contains(activde_id)) {
			if (companion_ball != null) {
				companion_ball.canActivateCrystal = false;
			}
			gameObject.SetActive(false);
			foreach (tk2dSprite s in glows) {
				s.gameObject.SetActive(false);
			}
		} else {
			((LevelManager.instance.osfManager().current()) as UndergroundBoxOSF).ball = this;
			if (active_id_counter != null) {
				active_id_counter.SetActive(false);
			}
		}
		// May be null; Update then falls back to the parent's collider for groups with hidden
		// members.
		close_collider = GetComponent<BoxCollider2D>();
		// Used for hover and click tests around the ball, with a radius of 1.
		gameObject.AddComponent<CircleCollider2D>().radius = 1f;
		Repin.inst.repin_walk.dontUpdate = true;
	}
	
	/// <summary>
	/// Requires a parent with a BoxCollider2D; a missing component leaves close_collider null.
	/// </summary>
	public void setCollider(){
		close_collider = transform.parent.GetComponent<BoxCollider2D>();
	}
	
	/// <summary>
	/// Sets both the animator sprite and the second child sprite of each sparkle of the current
	/// phase to fully visible or fully hidden.
	/// </summary>
	public void showSparkles(bool a_show = true){
		for(int i = 0; i < (current_spline == 0 ? sparkles_1.Count : sparkles_2.Count); i++){
			(current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(1, 1, 1, a_show ? 1 : 0);
			(current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).GetComponentsInChildren<tk2dSprite>()[1].color = new Color(1,1,1,a_show ? 1 : 0);
		}
	}
	
	public void ballComplete(){//just phase complete, not actual complete all phases
		Debug.Log("Ball Complete");
		// Advancing past the last index means all phases are done.
		current_spline++;
		if ( current_spline < splines.Count) {
			isInPosition = false;
			GetComponent<SplineWalker>().start_automatic = false;
			GetComponent<SplineWalker>().spline = splines[current_spline];
			// Prepares the next phase without starting it; the player must activate the ball
			// again.
			GetComponent<SplineWalker>().resetPosition();
			GetComponent<SplineWalker>().duration = durations[current_spline];
			canActivate = true;
		}else if(crystal_anim != null)
        {
			//play complete after crystal animation 
			ballCompletePre = true;
			GetComponent<SplineWalker>().start_automatic = false;
			// The final branch depends on where the crystal is: down starts it rising, looping
			// restarts the loop, and the "crystalFull" event then finishes the group.
			if (crystal_state == CRYSTAL_STATE.NONE) {//crystal is down  
				LevelManager.instance.playSound("BoxLightFire", null, 0f);
				crystal_anim.Sprite.color = LevelManager.spriteColor(crystal_anim.Sprite, false);
				crystal_anim.Play();
				crystal_state = CRYSTAL_STATE.UP;
			}else if (crystal_state == CRYSTAL_STATE.LOOP) {//crystal is in loop state 
				crystal_anim.Play(crystal_anim.name.Contains("left") ? "CrystalLeftLoop" : "CrystalRightLoop");
			}else if (crystal_state == CRYSTAL_STATE.DOWN) {//crystal coming down from loop state
				// Restarts from the mirrored frame so the animation picks up at the matching
				// point: with 20 frames and the current frame 5, it continues from frame 15.
				int resume_frame = crystal_anim.CurrentClip.frames.Length - crystal_anim.CurrentFrame;
				crystal_anim.Stop();
				crystal_anim.PlayFromFrame(resume_frame);
				crystal_state = CRYSTAL_STATE.UP;
			}
		}
        else
        {
			ballCompletePost();
		}
	}
	
	public void ballCompletePost( ){
		//the complete phase 

		GetComponent<tk2dSprite>().color = new Color(1,1,1,1);
		// Tells the player's path the puzzle is solved; closing instead sets the negated value.
		Repin.inst.repin_walk.m_repin_path.m_act_after_osf = handleAfterOSF;
		if (set_actie_on_complete != string.Empty) {
			// Unlocks balls whose activde_id equals this key the next time they start.
			activatedEnergyBalls.Add(set_actie_on_complete);
		}
		LevelManager.instance.playSound("BoxLightFirePuzzleComplete", null, 0f);
		for (int i = 0; i < on_complete_sprites.Count; ++i) {
			// Sprites whose name contains "indicator" blink with the same 1.15 s timer chain as
			// the indicators above; others are simply set to opaque white.
			if (on_complete_sprites[i] != null && on_complete_sprites[i].name.Contains("indicator")) {
				float time_scale = 0.5f;
				tk2dSprite sprt = on_complete_sprites[i];
				LevelManager.setSpriteAlphaColor(sprt, 1f);
				sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
					LevelManager.setSpriteAlphaColor(sprt, 0f);
					sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
						LevelManager.setSpriteAlphaColor(sprt, 1f);
						sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
							LevelManager.setSpriteAlphaColor(sprt, 0f);
							sprt.transform.DOLocalMoveY(0, 0.2f * time_scale).SetRelative(true).OnComplete(delegate() {
								LevelManager.setSpriteAlphaColor(sprt, 1f);
								sprt.transform.DOLocalMoveY(0, 0.3f * time_scale).SetRelative(true).OnComplete(delegate() {
									LevelManager.setSpriteAlphaColor(sprt, 0f);
									sprt.transform.DOLocalMoveY(0, 0.3f * time_scale).SetRelative(true).OnComplete(delegate() {
										LevelManager.setSpriteAlphaColor(sprt, 1f);
										sprt.transform.DOLocalMoveY(0, 0.4f * time_scale).SetRelative(true).OnComplete(delegate() {
											LevelManager.setSpriteAlphaColor(sprt, 0f);
											sprt.transform.DOLocalMoveY(0, 0.5f * time_scale).SetRelative(true).OnComplete(delegate() {
												LevelManager.setSpriteAlphaColor(sprt, 1f);
											});
										});
									});
								});
							});
						});
					});
				});
			} else if (on_complete_sprites[i] != null) {
				on_complete_sprites[i].color = new Color(1, 1, 1);
			}
		}
		// Only when the group is in position is isComplete set, after the glow pulses (alpha 1,
		// 0.5, 1, 0.5 at one-second steps, about four seconds) or after a zero move of 2 s with
		// indicators or 1 s without, used as a delay.
		if(allIDsInPosition(id))
        {
			if (crystal_glow != null)
			{
                DOTween.To<Color>(() => { return crystal_glow.color; }, x => { crystal_glow.color = x; },  new Color(crystal_glow.color.r, crystal_glow.color.g, crystal_glow.color.b, 1), 1.0f).SetEase(Ease.Linear);
				
				DOTween.To<Color>(() => { return crystal_glow.color; }, x => { crystal_glow.color = x; }, new Color(crystal_glow.color.r, crystal_glow.color.g, crystal_glow.color.b, 0.5f), 1.0f).SetEase(Ease.Linear).SetDelay(1f);
				DOTween.To<Color>(() => { return crystal_glow.color; }, x => { crystal_glow.color = x; }, new Color(crystal_glow.color.r, crystal_glow.color.g, crystal_glow.color.b, 1), 1.0f).SetEase(Ease.Linear).SetDelay(2f);
				DOTween.To<Color>(() => { return crystal_glow.color; }, x => { crystal_glow.color = x; }, new Color(crystal_glow.color.r, crystal_glow.color.g, crystal_glow.color.b, 0.5f), 1.0f).SetEase(Ease.Linear).SetDelay(3f).OnComplete(delegate() {
						isComplete = true;
					});
			}else
            {
				transform.DOLocalMoveY(0, indicators_on.Count > 0 ? 2 : 1).SetRelative(true).OnComplete(delegate ()
				{
					isComplete = true;
				});
			}
		}
		GetComponent<SplineWalker>().start_automatic = false;
		// Restores the saved parent; if the ball was never activated, parent is null and the ball
		// is unparented.
		transform.parent = parent;
		openHatch();
		// Marks a named tile elsewhere as a target carrying the external message.
		if (external_tile_name != string.Empty) {
			Tile external_tile = LevelManager.instance.getCurrentLevel().tileFromName(external_tile_name, string.Empty);
			if (external_tile != null) {
				external_tile.tile_data.message = external;
				external_tile.tile_data.target = true;
			}
		}
	}
	
	/// <summary>
	/// Returns how many lamps were activated; a lamp matching several entries in the list is
	/// activated and counted once per entry.
	/// </summary>
	public int startLamps(){
		if (start_lamps_on_complete.Count == 0) {
			return 0;
		}
		int i = 0;
		foreach (string s in start_lamps_on_complete) {
			foreach(SerialLampTrigger l in LevelManager.instance.m_serial_lamps){
				if (l.id == s) { 
					i++;
					l.activate(1.5f);
				}
			}
		}
		return i;
	}
	
	/// <summary>
	/// Starts the forward walk of the current phase; sounds and sparkles begin, and the ball's own
	/// sprites hide while it moves.
	/// </summary>
	public void activate(){
		LevelManager.instance.playSound("BoxLightButtonTurnOn", null, 0f);
		LevelManager.instance.playSound("BoxLightLoopForward", null, 0f);
		// Detaches the ball only on the first activation so it moves in world space, and keeps the
		// first saved parent.
		if (parent == null) {
			parent = transform.parent;
			transform.parent = null;
		}
		
		GetComponent<tk2dSprite>().color = new Color(1,1,1,0);
		GetComponentsInChildren<tk2dSprite>()[1].color = new Color(1,1,1,0);

		canActivate = false;
		
		GetComponent<SplineWalker>().start_automatic = true;
		// Sparkles of the current phase are unparented along with their splines and use the ball's
		// duration so they travel alongside it.
		for(int i = 0; i < (current_spline == 0 ? sparkles_1.Count : sparkles_2.Count); i++){
			(current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).GetComponent<tk2dSpriteAnimator>().Play();
			(current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).spline.transform.parent = null;
			(current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).transform.parent = null;
			(current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).duration = GetComponent<SplineWalker>().duration;
			(current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).start_automatic = true;
			tk2dSprite[] _sprites = (current_spline == 0 ? sparkles_1[i] : sparkles_2[i]).GetComponentsInChildren<tk2dSprite>();
			foreach(tk2dSprite s in _sprites){
				s.color = new Color(1,1,1,1);
			}
		}
		// From the second phase on, the first indicator is turned off as the ball leaves again.
		if (current_spline > 0) {
			if (indicators_on.Count > 0) {
				LevelManager.setSpriteAlphaColor(indicators_on[0], 0f);
			}
		}
	}
	
	public void openHatch(){
		// Opens every hatch in the scene whose id matches hatch_name.
		Hatch[] hatches = FindObjectsOfType<Hatch>();
		for(int i = 0; i < hatches.Length; i++){
			if(hatches[i].id == hatch_name){
				hatches[i].openHatch();
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Runs once: if the group has hidden members and no collider was found, every group member
		// takes its parent's collider.
		if (canClose && close_collider == null) {
			if (!allIDsActive(id)) {
				setColliders(id);
			}
			canClose = false;
		}
		
		// Finished or closed balls ignore input.
		if (isComplete) {
			return;
		}
		
		Vector2 mouse_pos = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
		
		if (!spakDone) {
			// Lever grabbed (spak_on visible): a press releases it and briefly locks the cursor on
			// the lever head, using a 0.5 s zero move as a timer.
			if (spak != null && spak_on.color.a > 0.5f) {
				if (canActivate) {
					if (PavilionInput.Activate.WasPressed || PavilionInput.wasTouched()) {
						spak_highlight.color = new Color(1, 1, 1, 1);
						spak_on.color = new Color(1, 1, 1, 0);
						LevelManager.instance.m_cursor.PlayActive();
						LevelManager.instance.m_cursor.transform.position = new Vector3(spak_head.transform.position.x, spak_head.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
						LevelManager.instance.cursor_is_locked = true;
						LevelManager.instance.m_cursor.isLocked = true;
						LevelManager.instance.m_cursor.transform.DOMove(new Vector3(0, 0, 0), 0.5f).SetRelative(true).OnComplete(delegate() {
							LevelManager.instance.cursor_is_locked = false;
							LevelManager.instance.m_cursor.isLocked = false;
						});
						return;
					}
				}
				// Past 85 degrees the lever snaps to 90 (sign set by inverseSpak) and, after a 0.5
				// s delay, the ball is activated.
				if (myRotation > 85) {
					spak_direction.Sprite.color = spak_on.color = new Color(1, 1, 1, 0);
					LevelManager.instance.m_cursor.PlayActive();
					LevelManager.instance.m_cursor.transform.position = new Vector3(spak_head.transform.position.x, spak_head.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
					LevelManager.instance.cursor_is_locked = true;
					LevelManager.instance.m_cursor.isLocked = true;
					LevelManager.instance.m_cursor.transform.DOMove(new Vector3(0, 0, 0), 0.5f).SetRelative(true).OnComplete(delegate() {
							LevelManager.instance.cursor_is_locked = false;
							LevelManager.instance.m_cursor.isLocked = false;
						});
					spak.transform.eulerAngles = new Vector3(0,0,!inverseSpak ? -90 : 90);
					spakDone = true;
					
					LevelManager.instance.stopAllOfSound("furniture_drag");
					spak.transform.DOMove(new Vector3(0,0,0), 0.5f).SetRelative(true).OnComplete(delegate() {
						activate();
					});
					return;
				}else if(PavilionInput.pushedArrowKeys().Contains(inverseSpak ? "Left" : "Right") || (inverseSpak ? PavilionInput.Stick.Left.IsPressed || PavilionInput.Stick.Down.IsPressed : PavilionInput.Stick.Right.IsPressed || PavilionInput.Stick.Down.IsPressed)){//drag spak backward
					spak_direction.Sprite.color = new Color(1, 1, 1, 1);
					// Dragging jitters: with v from 0 to 10, values below 8 (8 of 11 cases) add
					// 20–30 degrees per second and the rest subtract the same amount.
					float n = UnityEngine.Random.Range(20f, 30f);
					int v = UnityEngine.Random.Range(0, 11);
					if (v < 8) {
						myRotation += n * Time.deltaTime;
						spak.transform.Rotate(Vector3.forward,!inverseSpak ? -n * Time.deltaTime : n  * Time.deltaTime);
						LevelManager.instance.playSound("furniture_drag", null, 0f);
					} else {
						myRotation -= n * Time.deltaTime;
						spak.transform.Rotate(Vector3.forward,!inverseSpak ? n * Time.deltaTime : -n  * Time.deltaTime);
						LevelManager.instance.playSound("furniture_drag", null, 0f);
					}
				} else {
					// Without input the lever falls back at 10 degrees per second until its angle
					// is 0.
					if (myRotation > 0) {
						spak_direction.Sprite.color = new Color(1, 1, 1, 0);
						myRotation -= 10 * Time.deltaTime;
						spak.transform.Rotate(Vector3.forward,!inverseSpak ? 10 * Time.deltaTime : -10  * Time.deltaTime);
						LevelManager.instance.playSound("furniture_drag", null, 0f);
					}else {
						LevelManager.instance.stopAllOfSound("furniture_drag");
					}
				}
			} else {
				// Lever not grabbed: it still falls back, and hovering highlights it; a press
				// grabs it and locks the cursor.
				if (myRotation > 0) {
					myRotation -= 10 * Time.deltaTime;
					spak.transform.Rotate(Vector3.forward,!inverseSpak ? 10 * Time.deltaTime : -10  * Time.deltaTime);
					LevelManager.instance.playSound("furniture_drag", null, 0f);
				}else {
					LevelManager.instance.stopAllOfSound("furniture_drag");
				}
				if (spak != null && spak.GetComponent<CircleCollider2D>().OverlapPoint(mouse_pos)) {
					spak_highlight.color = new Color(1, 1, 1, 1);
					if (canActivate) {
						if (PavilionInput.Activate.WasPressed || PavilionInput.wasTouched()) {
							spak_highlight.color = new Color(1, 1, 1, 0);
							spak_on.color = new Color(1, 1, 1, 1);
							LevelManager.instance.m_cursor.Stop();
							LevelManager.instance.m_cursor.isLocked = true;
						}
					}
				} else if (spak != null) {
					spak_highlight.color = new Color(1, 1, 1, 0);
				}
			}
		}
		// Hover glow of the current phase fades at 5 alpha per second, so 0 to 1 takes 0.2 s,
		// clamped to 0–1.
		if (current_spline < glows.Count) {
			tk2dSprite glow = glows[current_spline];
			bool b = false;
			if (canActivate && GetComponent<CircleCollider2D>().OverlapPoint(mouse_pos)) {
				b = true;
			}
			
			float f = b ? glow.color.a + Time.deltaTime * 5 : glow.color.a - Time.deltaTime * 5;
			f = Mathf.Clamp(f, 0f, 1f);
			glow.color = new Color(1,1,1,f);
		}
		
		// Pressing outside the close collider while idle closes the puzzle unfinished and removes
		// the ball from the group.
		if (spak == null) {
			if (canActivate && close_collider != null) {
				if (PavilionInput.Activate.WasPressed || PavilionInput.wasTouched()) {
					if (!close_collider.OverlapPoint(mouse_pos)) {
						Repin.inst.repin_walk.m_repin_path.m_act_after_osf = !handleAfterOSF;
						allEnergyBalls.Remove(this);
						isComplete = true;
						closedByPlayer = true;
						if (parent != null) {
							transform.parent = parent;
						}
						return;
					}
				}
			}
		}

		if (spak == null) {
			if (canActivate) {
				// Automatic activation from the highlight component counts like a press; the
				// cursor must be within 1 unit of the ball.
				if (PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate || PavilionInput.wasTouched()) {
					Vector2 pos = new Vector2(transform.position.x, transform.position.y);
					Vector2 pos_b = new Vector2(cursor.transform.position.x, cursor.transform.position.y);
					float distance = Mathf.Abs(Vector2.Distance(pos, pos_b));
					if (distance > 1) {
						return;
					}
					activate();
					if(pair != null){
						pair.activate();
					}
				}
			}
		}
	}
}

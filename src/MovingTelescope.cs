/*
 * Runs a telescope puzzle worked by a lever. startBeam flickers the beam sprites. The sprites then
 * pulse in a loop between fadeIn and fadeOut. The player engages the highlighted lever (isOn) and
 * holds right or down to turn the lever and the telescope a random amount each frame. When
 * released, the rotation drifts back toward zero. Every move checks which door highlight circle
 * the aim point lies in. Reaching the last circle calls openDoor, which fades everything out,
 * turns the mansion_goal tile into a linked goal and hands back the cursor. isStarted gates the
 * puzzle, and isDoorOpen stops the pulse loop and any second opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class MovingTelescope: MonoBehaviour {

	HighlightInterface highlightInterface;

	bool isOn;
	float current_rotation;

	public float interaction_distance = 150f;

	public tk2dSprite highlight_Sprite;


	public List<tk2dSprite> beam_sprites = new List<tk2dSprite>();

	public GameObject camera_to;

	public tk2dSprite door_full_highlight;
	public tk2dSprite door_bg;
	public tk2dSprite door_fg;

	[SerializeField]
	public List<tk2dSprite> door_highlights = new List<tk2dSprite>();

	/// <summary>
	/// Index of the furthest door highlight reached so far; -1 means none.
	/// </summary>
	public int current_highlight = -1;

	public tk2dSprite spak;
	public tk2dSprite spak_highlight;
	public tk2dSprite spak_glow;

	public tk2dSprite spak_on;
	public tk2dSprite spak_on_glow;

	public tk2dSpriteAnimator spak_direction;

	public GameObject spak_head;

	/// <summary>
	/// Degrees the lever has been pushed forward; forward moves stop adding once it reaches 180,
	/// and it drifts back toward 0 when released.
	/// </summary>
	float myRotation;

	public GameObject aim;

	/// <summary>
	/// Tweens of the current pulse pass, kept so openDoor can kill them.
	/// </summary>
	List<Tweener> fade_tweens = new List<Tweener>();

	bool isDoorOpen;

	public bool isStarted;

	void Start()
	{
		// The lever's highlight sprite is registered with a reach one less than
		// interaction_distance; highlighting stays off until startBeam.
		LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(spak_highlight.gameObject, interaction_distance-1), spak.gameObject);
		highlightInterface = spak.gameObject.AddComponent<HighlightInterface>();
		highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(spak_highlight, 0.5f));
		highlightInterface.canHighlight = false;
	}

	public void openDoor()
	{

		// Runs at most once, and only after startBeam.
		if(isDoorOpen || !isStarted)
		{
			return;
		}

		isDoorOpen = true;

		LevelManager.instance.playSound("beam_activate");


		// After a 2 s delay the full highlight fades over 1 s; when it completes, the goal tile is
		// linked and unlocked and Repin's animation is allowed to play again.
		DOTween.To(() => door_full_highlight.color, x => door_full_highlight.color = x, new Color(1,1,1,0), 1f).SetDelay(2).SetEase(Ease.Linear).OnComplete( delegate{
			
			Tile mansion_goal = LevelManager.instance.getCurrentLevel().tileFromName("mansion_goal");
			mansion_goal.tile_data.link = "a1_mansion_entrance";
			mansion_goal.tile_data.unlockDoor = "start";
			mansion_goal.tile_data.goal = true;
			Repin.inst.repin_walk.m_repin_animation.lockSetAnimation = false;
			Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;

		});

		DOTween.To(() => door_bg.color, x => door_bg.color = x, new Color(1,1,1,0), 1f).SetDelay(2).SetEase(Ease.Linear);

		DOTween.To(() => door_fg.color, x => door_fg.color = x, new Color(1,1,1,0), 1f).SetDelay(2).SetEase(Ease.Linear);
		
		// Copying into a local gives each closure its own sprite instead of the shared loop index.
		for(int i = 0; i < door_highlights.Count; i++)
		{
			tk2dSprite sprite = door_highlights[i];
		DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1,1,1,0), 1f).SetDelay(2).SetEase(Ease.Linear);
		}

		// Stops the running pulse so it cannot fight the fade-out of the beam sprites below.
		foreach(Tweener t in fade_tweens)
		{
			t.Kill();
		}

		for(int i = 0; i < beam_sprites.Count; i++)
		{
			tk2dSprite sprt = beam_sprites[i];
		DOTween.To(() => sprt.color, x => sprt.color = x, new Color(1,1,1,0), 1f).SetDelay(2).SetEase(Ease.Linear);
		}

		LevelManager.instance.camera().followObject(null);  

		// Without an eyetracker the cursor is snapped to the lever head and locked; the zero
		// relative move works as a 0.5 s timer before the sound fade, the callback and the unlock.
		if(!LevelManager.instance.hasEyetracker)
		{
			spak_direction.Sprite.color = new Color(1,1,1, 0);
			LevelManager.instance.m_cursor.PlayActive();
			LevelManager.instance.m_cursor.transform.position = new Vector3(spak_head.transform.position.x, spak_head.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
			LevelManager.instance.cursor_is_locked = true;
			LevelManager.instance.m_cursor.isLocked = true;

			LevelManager.instance.m_cursor.transform.DOMove(new Vector3(0,0,0), .5f).SetRelative().OnComplete(delegate{
				LevelManager.instance.fadeOutAllOfSound("beam_loop", 1f, true);
				Repin.inst.repin_walk.m_repin_path.doCallback("callback:achievement:beam");
				LevelManager.instance.cursor_is_locked = false;
				LevelManager.instance.m_cursor.isLocked = false;

				LevelManager.instance.playSound("beam_after_activation");
			});
		}
		else
		{
			LevelManager.instance.fadeOutAllOfSound("beam_loop", 1f, true);
			Repin.inst.repin_walk.m_repin_path.doCallback("callback:achievement:beam");
			LevelManager.instance.playSound("beam_after_activation");
		}

		// This runs at once, while m_cursor.isLocked stays true until the timer tween above
		// completes.
		LevelManager.instance.cursor_is_locked = false;
		isOn = false;
	}

	public void OnDestroy()
	{
		// The sound is only faded if the lever is still engaged when destroyed.
		if(isOn)
		{
			LevelManager.instance.fadeOutAllOfSound("beam", 0.5f, true);
		}
	}

	public void startBeam()
	{
		highlightInterface.canHighlight = true;
		DOTween.To(() => spak_on.color, x => spak_on.color = x, Color.white, 1f).SetDelay(2).SetEase(Ease.Linear);
		DOTween.To(() => spak_on_glow.color, x => spak_on_glow.color = x, Color.white, 1f).SetDelay(2).SetEase(Ease.Linear);

		isStarted = true;

		LevelManager.instance.playSound("beam_loop");


		// Each beam sprite flickers using zero relative moves as timers: with time_scale 0.5 the
		// steps are 0.1, 0.1, 0.1, 0.1, 0.15, 0.15, 0.2 and 0.25 s, which is 1.15 s in total and
		// ends visible. Then the pulse loop starts and the highlights are checked once per sprite.
		for(int i = 0; i < beam_sprites.Count; i++)
		{
			float time_scale = 0.5f;
			tk2dSprite sprt = beam_sprites[i];
			LevelManager.setSpriteAlphaColor(sprt, 1.0f, true);

			sprt.transform.DOLocalMoveY(0, .2f*time_scale).SetRelative().OnComplete( delegate {
				LevelManager.setSpriteAlphaColor(sprt, 0, true);
				sprt.transform.DOLocalMoveY(0, .2f*time_scale).SetRelative().OnComplete( delegate {
					LevelManager.setSpriteAlphaColor(sprt, 1.0f, true);
					sprt.transform.DOLocalMoveY(0, .2f*time_scale).SetRelative().OnComplete( delegate {
						LevelManager.setSpriteAlphaColor(sprt, 0, true);
						sprt.transform.DOLocalMoveY(0, .2f*time_scale).SetRelative().OnComplete( delegate {
							LevelManager.setSpriteAlphaColor(sprt, 1.0f, true);
							sprt.transform.DOLocalMoveY(0, .3f*time_scale).SetRelative().OnComplete( delegate {
								LevelManager.setSpriteAlphaColor(sprt, 0, true);
								sprt.transform.DOLocalMoveY(0, .3f*time_scale).SetRelative().OnComplete( delegate {
									LevelManager.setSpriteAlphaColor(sprt, 1.0f, true);
									sprt.transform.DOLocalMoveY(0, .4f*time_scale).SetRelative().OnComplete( delegate {
										LevelManager.setSpriteAlphaColor(sprt, 0, true);
										sprt.transform.DOLocalMoveY(0, .5f*time_scale).SetRelative().OnComplete( delegate {
											LevelManager.setSpriteAlphaColor(sprt, 1.0f, true);
											fadeOut();

											updateDoorHighlights();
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

	public void fadeIn()
	{

		if(isDoorOpen)
		{
			return;
		}

		// Only the first sprite's tween chains on to fadeOut, so one callback drives the loop and
		// the rest follow in step: 2 s up to full alpha, then 2 s down to half.
		fade_tweens.Clear();
		for(int i = 0; i < beam_sprites.Count; i++)
		{
			tk2dSprite sprt = beam_sprites[i];

		if( i == 0)
		{
			fade_tweens.Add(DOTween.To(() => sprt.color, x => sprt.color = x, Color.white, 2f).SetEase(Ease.Linear).OnComplete(fadeOut) );
		} 
			else
		{
			fade_tweens.Add(DOTween.To(() => sprt.color, x => sprt.color = x, Color.white, 2f).SetEase(Ease.Linear) );

		}
		}

	}
	public void fadeOut()
	{

		if(isDoorOpen)
		{
			return;
		}

		// Drops the previous pass's tweens, which have already finished when fadeOut is reached
		// through fadeIn's callback.
		fade_tweens.Clear();
	
		for(int i = 0; i < beam_sprites.Count; i++)
		{
			tk2dSprite sprt = beam_sprites[i];

		if( i == 0)
		{
			fade_tweens.Add(DOTween.To(() => sprt.color, x => sprt.color = x, new Color(1,1,1,0.5f), 2f).SetEase(Ease.Linear).OnComplete(fadeIn) );
			
		} 
			else
		{

			fade_tweens.Add(DOTween.To(() => sprt.color, x => sprt.color = x, new Color(1,1,1,0.5f), 2f).SetEase(Ease.Linear) );
			
		}

		}

	}

	public void updateDoorHighlights()
	{
		if(!isStarted)
		{
			return;
		}

		
		// The aim's world position is reduced to 2D for the collider test.
		Vector2 point = new Vector2(aim.transform.position.x, aim.transform.position.y);

		int new_highlight = -1;
		// If several circles overlap the point, the highest index wins.
		for(int i = 0; i < door_highlights.Count; i++)
		{


			tk2dSprite sprt = door_highlights[i];
			if(sprt.GetComponent<CircleCollider2D>().OverlapPoint(point))
			{
				new_highlight = i;
			}

		}

		// Leaving every circle keeps the current highlight.
		if( new_highlight == -1 || new_highlight == current_highlight)
		{
			return;
		}

		// Moving back fades out only the old sprite, and moving forward fades in only the new one.
		// For example, going from 1 to 3 lights sprite 3 and leaves sprite 2 unchanged. Going from
		// 3 to 0 fades only sprite 3.
		if(new_highlight < current_highlight)
		{
			tk2dSprite sprite = door_highlights[current_highlight];
			DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1,1,1,0), 1f).SetEase(Ease.Linear);
			current_highlight = new_highlight;
		}
		else
		{
			tk2dSprite sprite = door_highlights[new_highlight];
			DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1,1,1,1), 1f).SetEase(Ease.Linear);
			current_highlight = new_highlight;
		}

		// On reaching the last index, the full highlight fades in after 2 s. OnStart calls
		// openDoor as that fade begins, and repeat calls are stopped by openDoor's isDoorOpen
		// guard.
		if(current_highlight == (door_highlights.Count-1))
		{
			DOTween.To(() => door_full_highlight.color, x => door_full_highlight.color = x, new Color(1,1,1,1), 1f).SetDelay(2).SetEase(Ease.Linear).OnStart(delegate{
				openDoor();
			});
		}

	}

	void Update()
	{

		// While an osf plays, an engaged lever is released and the cursor and highlighting are
		// restored.
		if(LevelManager.instance.osfManager().isPlayingOsf())
		{

			if(isOn)
			{
				
			if(!LevelManager.instance.hasEyetracker)
			{
				LevelManager.instance.m_cursor.PlayActive();
			}
				highlightInterface.canHighlight = true;
				LevelManager.instance.cursor_is_locked = false;
				isOn = false;

			}
		}
		if(isStarted)
		{
		// can_auto_activate toggles the lever just as the button does, but only while it is
		// highlighted and no osf is playing.
		if(PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate)
		{

			if(highlightInterface.isHighlighted && ! LevelManager.instance.osfManager().isPlayingOsf())
			{

				if(!isOn)
				{
					// Engaging moves the camera to camera_to, stops the cursor effect and locks
					// it.
					LevelManager.instance.camera().followObject(camera_to);
					LevelManager.instance.m_cursor.activePS().Stop();
					LevelManager.instance.cursor_is_locked = true;
					
					highlightInterface.canHighlight = false;

					updateDoorHighlights();

					spak_glow.color = new Color(1,1,1,1);

				} else
				{

					spak_glow.color = new Color(1,1,1,0);

					LevelManager.instance.camera().followObject(null);

					if(!LevelManager.instance.hasEyetracker)
						{LevelManager.instance.m_cursor.PlayActive();}
					highlightInterface.canHighlight = true;
					LevelManager.instance.cursor_is_locked = false;

				}

				isOn = !isOn;

			}
		}
		}

		string arrow_key_pushed = PavilionInput.pushedArrowKeys();
		// Right arrow, stick right or stick down turns the lever only while it is engaged.
		if((isOn && (arrow_key_pushed.Contains("Right") || PavilionInput.Stick.Right.IsPressed || PavilionInput.Stick.Down.IsPressed)) )
		{

			spak_direction.Sprite.color = new Color(1,1,1,1);

			// Speed is 20 to 30 degrees per second. Range(0, 11) gives 0 to 10, so 8 of the 11
			// outcomes move forward when myRotation is below 180. For example, decision 9, or any
			// decision at 180, turns backward. The telescope turns at 15% of the lever's rate in
			// the opposite direction.
			float speed = UnityEngine.Random.Range(20.0f, 30.0f);
			int decision = UnityEngine.Random.Range(0, 11);
			if(decision < 8 && myRotation < 180f)
			{
				myRotation +=  speed * Time.deltaTime;;
				spak.transform.Rotate(Vector3.forward, -speed  * Time.deltaTime);
				transform.Rotate(Vector3.forward, speed*0.15f  * Time.deltaTime);
			}
			else
			{
				myRotation -=  speed * Time.deltaTime;;
				spak.transform.Rotate(Vector3.forward, speed  * Time.deltaTime);
				transform.Rotate(Vector3.forward, -(speed*0.15f)  * Time.deltaTime);
			}

			updateDoorHighlights();
		} else if(!isDoorOpen && myRotation > 0)
		{

			spak_direction.Sprite.color = new Color(1,1,1,0);

			// When released, the lever returns at 30 degrees per second and the telescope at 4.5.
			// The last frame can leave myRotation slightly below zero, which ends the drift.
			myRotation -=  30f  * Time.deltaTime;;
			spak.transform.Rotate(Vector3.forward,  30f  * Time.deltaTime);
			transform.Rotate(Vector3.forward, -(30f * 0.15f) * Time.deltaTime);

			updateDoorHighlights();
			
		} else
		{
			// With the lever idle or the door open, the drag sound is stopped every frame.
			LevelManager.instance.stopAllOfSound("furniture_drag");
		}

	}
	
}

/*
 * Drives the two-sided crystal gate of a mansion scene. Start reads the saved gateState and lowers
 * it by one when the level's repin tile is a startLeft or startRight tile; otherwise it resets it
 * to 3. From that value it sets the darkness objects, the music and any crystal that is already
 * lit. openGate is called with "left" or another side value: it saves the state, lights that side
 * after two seconds and, unless the state has reached 1, hands control back to Repin's walk after
 * five seconds. At state 1 it runs fullPortal instead, which stops the glow pulses, slides both
 * halves apart and, through portalDone, walks Repin to the matching goal tile. Many delays use a
 * zero-distance relative DOMove as a timer whose OnComplete runs the next step.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class MansionPortal : MonoBehaviour {

	public tk2dSprite left_side;
	public tk2dSprite right_side;
	public tk2dSprite left_glow;
	public tk2dSprite right_glow;
	/// <summary>
	/// Loaded from the save in Start but only written back in openGate, so the decrement made in
	/// Start persists only once a gate is opened.
	/// </summary>
	public int gateState;
	// gateState counts visits down from 3 to 1; 1 is the full darkness
	public enum gateStates { darkness = 1 }

	public List<GameObject> smokes = new List<GameObject>();
	private PortalGate portal_gate;
	public string last_side = string.Empty;

	public tk2dSprite roses;
	/// <summary>
	/// When gateState is below 3, entries from index 0 up to Count - gateState are switched on;
	/// with 3 entries, state 2 lights entries 0 and 1 and state 1 lights all three.
	/// </summary>
	public List<GameObject> darkness = new List<GameObject>();
	public List<GameObject> disable_on_full = new List<GameObject>();

	public List<CircleCollider2D> end_triggers = new List<CircleCollider2D>();

	public List<tk2dSprite> end_portal = new List<tk2dSprite>();
	public List<tk2dSprite> portal_back = new List<tk2dSprite>();
	public List<tk2dSprite> portal_front = new List<tk2dSprite>();
	public tk2dSprite portal_fg;
	public GameObject block_to;
	/// <summary>
	/// Holds the tweens of the current glow pulse cycle so fullPortal can kill them; each pulse
	/// call replaces the contents with its new pair.
	/// </summary>
	List<Tweener> glow_tweens = new List<Tweener>();

	void Start () {
		if(!Save.HasKey("gateState")){
			Save.SetInt("gateState", 3);
		}
		gateState = Save.GetInt("gateState");

		// Only a repin tile whose name holds startRight or startLeft counts as a return to the
		// gate; any other start resets the countdown both in memory and in the save.
		if( LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.name.Contains("startRight") ||
		    LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.name.Contains("startLeft")){
			gateState--;
			// Clamped so repeated returns stay at the full-darkness state.
			if(gateState < 1){
				gateState = 1;
			}
		} else {
			Save.SetInt("gateState", 3);
			gateState = 3;
		}
		if(gateState == 1){
			LevelManager.instance.m_background_music.Clear();
			Repin.inst.repin_walk.m_repin_path.bgm("church_monks");
		}
		if(gateState < 3){
			for(int x = 0; x < darkness.Count - (gateState - 1); x ++){
				darkness[x].SetActive(true);
			}
		}
		portal_gate = FindObjectOfType<PortalGate>();
		string last_door = Save.GetString("door");
		// The saved door names the side Repin came in by; at state 1 the crystal on the opposite
		// side is shown already lit and looping.
		if(gateState == 1 && last_door == "startLeft"){
			right_side.GetComponentInChildren<tk2dSpriteAnimator>().Play("CrystalRightLoop");
			right_side.GetComponentInChildren<tk2dSpriteAnimator>().Sprite.color = new Color(1f, 1f, 1f, 1f);

			right_glow.color = new Color(1f, 1f, 1f, 0f);
		} else if(gateState == 1 && last_door == "startRight"){
			left_side.GetComponentInChildren<tk2dSpriteAnimator>().Play("CrystalLeftLoop");
			left_side.GetComponentInChildren<tk2dSpriteAnimator>().Sprite.color = new Color(1f, 1f, 1f, 1f);
			left_glow.color = Color.white;
		}
		if(gateState == 1){
			foreach(GameObject go in disable_on_full){
				go.SetActive(false);
			}
		}
	}


	void Update () {
	
	}

	/// <summary>
	/// Fades the five front and five back layers from index 4 down to 0, each step starting when
	/// the previous one finishes, while portal_fg fades at once; indexes 0 to 4 must exist in both
	/// lists. The returned zero-distance move only measures 0.5 s per front entry, 2.5 s for five,
	/// so callers can chain on the end of the sequence.
	/// </summary>
	public Tween fadeOutPortal(){
		float fade_speed = 0.5f;
		DOTween.To(()=> portal_front[4].color, x=> portal_front[4].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
			DOTween.To(()=> portal_front[3].color, x=> portal_front[3].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
				DOTween.To(()=> portal_front[2].color, x=> portal_front[2].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
					DOTween.To(()=> portal_front[1].color, x=> portal_front[1].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
						DOTween.To(()=> portal_front[0].color, x=> portal_front[0].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear);
					});
				});
			});
		});
		DOTween.To(()=> portal_back[4].color, x=> portal_back[4].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
			DOTween.To(()=> portal_back[3].color, x=> portal_back[3].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
				DOTween.To(()=> portal_back[2].color, x=> portal_back[2].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
					DOTween.To(()=> portal_back[1].color, x=> portal_back[1].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
						DOTween.To(()=> portal_back[0].color, x=> portal_back[0].color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear);
					});
				});
			});
		});
		DOTween.To(()=> portal_fg.color, x=> portal_fg.color = x, new Color(1f, 1f, 1f, 0f), fade_speed).SetEase(Ease.Linear);
		return transform.DOMove(new Vector3(0f, 0f, 0f), fade_speed * portal_front.Count).SetRelative();
	}

	/// <summary>
	/// Mirror of fadeOutPortal, raising the layers from index 0 up to 4; portal_fg waits 0.5 ×
	/// Count − 1 s, which is 1.5 s for five entries, so it finishes at 2 s, half a second before
	/// the returned 2.5 s timer ends.
	/// </summary>
	public Tween fadeInPortal(){
		float fade_speed = 0.5f;
		DOTween.To(()=> portal_front[0].color, x=> portal_front[0].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
			DOTween.To(()=> portal_front[1].color, x=> portal_front[1].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
				DOTween.To(()=> portal_front[2].color, x=> portal_front[2].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
					DOTween.To(()=> portal_front[3].color, x=> portal_front[3].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
						DOTween.To(()=> portal_front[4].color, x=> portal_front[4].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear);
					});
				});
			});
		});
		DOTween.To(()=> portal_back[0].color, x=> portal_back[0].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
			DOTween.To(()=> portal_back[1].color, x=> portal_back[1].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
				DOTween.To(()=> portal_back[2].color, x=> portal_back[2].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
					DOTween.To(()=> portal_back[3].color, x=> portal_back[3].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear).OnComplete(delegate(){
						DOTween.To(()=> portal_back[4].color, x=> portal_back[4].color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetEase(Ease.Linear);
					});
				});
			});
		});
		DOTween.To(()=> portal_fg.color, x=> portal_fg.color = x, new Color(1f, 1f, 1f, 1f), fade_speed).SetDelay(fade_speed * portal_front.Count - 1f).SetEase(Ease.Linear);

		return transform.DOMove(new Vector3(0f, 0f, 0f), fade_speed * portal_front.Count).SetRelative();
	}

	/// <summary>
	/// Returns true for the first end trigger that contains Repin's current tile position, and
	/// after a one-second timer marks the block Repin holds as pulled toward block_to. The block is
	/// read at call time, so the delayed callback acts on that block even if Repin's held block
	/// changes in the meantime.
	/// </summary>
	public bool updateEndTriggers(){
		Block block = Repin.inst.hasBlock;
		foreach(CircleCollider2D cc2d in end_triggers){
			if(cc2d.OverlapPoint(Repin.inst.onTile.tile_data.position)){
				Tweener tween = transform.DOMove(new Vector3(0f, 0f, 0f), 1f).SetRelative();
				tween.OnComplete(delegate(){
					// A trigger whose name contains Left clears fromRight and dims the right
					// arrow; every other trigger dims the left arrow and leaves fromRight
					// unchanged.
					if(cc2d.name.Contains("Left")){
						block.fromRight = false;
						block.block_dir_right.Sprite.color = LevelManager.spriteColor(block.block_dir_right.Sprite, false);
					} else {
						block.block_dir_left.Sprite.color = LevelManager.spriteColor(block.block_dir_left.Sprite, false);
					}
					block.mansion_portal = block_to;
					block.pulled_by_portal = true;
					LevelManager.instance.playSound("lastportal");
				});
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each cycle fades the glow out between 1 s and 3 s and back in between 4 s and 6 s, then
	/// restarts itself from the fade-in's OnComplete, so it loops until fullPortal kills the stored
	/// tweens.
	/// </summary>
	public void portalGlowLeftPulse(){
		glow_tweens.Clear();
		glow_tweens.Add(DOTween.To(()=> left_glow.color, x=> left_glow.color = x, new Color(1f, 1f, 1f, 0f), 2f).SetDelay(1f).SetEase(Ease.Linear));
		glow_tweens.Add(DOTween.To(()=> left_glow.color, x=> left_glow.color = x, new Color(1f, 1f, 1f, 1f), 2f).SetDelay(4f).SetEase(Ease.Linear).OnComplete(portalGlowLeftPulse));

	}

	public void portalGlowRightPulse(){
		glow_tweens.Clear();

		glow_tweens.Add(DOTween.To(()=> right_glow.color, x=> right_glow.color = x, new Color(1f, 1f, 1f, 0f), 2f).SetDelay(1f).SetEase(Ease.Linear));
		glow_tweens.Add(DOTween.To(()=> right_glow.color, x=> right_glow.color = x, new Color(1f, 1f, 1f, 1f), 2f).SetDelay(4f).SetEase(Ease.Linear).OnComplete(portalGlowRightPulse));
	}

	/// <summary>
	/// Timeline from the call: the glows fade out between 2 s and 3 s, portalDone runs at 4 s, the
	/// drag sound starts at 4.5 s, and both halves slide 2 units apart from 5 s to 7 s, after which
	/// Spak is reset and the drag sound is faded.
	/// </summary>
	public void fullPortal(){
		// Kill(false) skips completion, so the pulse's OnComplete does not fire and the loop ends.
		foreach(Tweener t in glow_tweens){
			t.Kill(false);
		}

		transform.DOMove(new Vector3(0f, 0f, 0f), 2f).SetRelative().SetDelay(4.5f)
			.OnStart(delegate(){LevelManager.instance.playSound("furniture_drag");})
			.OnComplete(delegate(){LevelManager.instance.playSound("RumbleEnd");});
		left_side.transform.DOMove(new Vector3(-2f, 0f, 0f), 2f).SetRelative().SetDelay(5f).SetEase(Ease.Linear);
		right_side.transform.DOMove(new Vector3(2f, 0f, 0f), 2f).SetRelative().SetDelay(5f).SetEase(Ease.Linear)
			.OnComplete(delegate(){
				FindObjectOfType<Spak>().isDone = false;
				LevelManager.instance.fadeOutAllOfSound("furniture_drag", 1f);
			});
		Repin.inst.repin_walk.m_repin_path.pause(-2f);
		//wait till done, then do door and end scene
		right_glow.transform.DOMove(new Vector3(0f, 0f, 0f), 4f).SetRelative().
			OnComplete(portalDone);
			
		DOTween.To(()=> left_glow.color, x=> left_glow.color = x, new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.Linear).SetDelay(2f);
		DOTween.To(()=> right_glow.color, x=> right_glow.color = x, new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.Linear).SetDelay(2f);
	}

	/// <summary>
	/// A last_side of "left" picks goalFromLeft; any other value, including the empty default,
	/// picks goalFromRight.
	/// </summary>
	public void portalDone(){
		Tile exit = null;
		if(last_side == "left"){
			exit = LevelManager.instance.getCurrentLevel().tileFromName("goalFromLeft");
		} else {
			exit = LevelManager.instance.getCurrentLevel().tileFromName("goalFromRight");
		}
		// Repin's updates and animation are resumed and its traverse data reset before walkTo is
		// given the exit, and only then is the walk put into traverse.
		Repin.inst.repin_walk.dontUpdate = false;
		Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;
		Repin.inst.repin_walk.m_repin_path.resetTraverseData();
		LevelManager.instance.walkTo(exit);

		Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
		// FindObjectOfType in Start leaves this null when the scene has no PortalGate.
		if(portal_gate != null){
			portal_gate.fadeIn();
		}
	}

	/// <summary>
	/// Saves the current gateState under "a1_end" before anything animates, then lights the chosen
	/// crystal. Returns true when this opening completes the gate at state 1 and starts fullPortal;
	/// otherwise it returns false and resumes Repin after a 5 s timer.
	/// </summary>
	public bool openGate(string a_side){
		Save.SetInt("gateState", gateState);
		Save.doSave("a1_end");
		last_side = a_side;
		LevelManager.instance.playSound("BoxLightFire");
		if(a_side == "left"){
			// Only the left side switches Repin to the one-handed animation.
			Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinInvestOneHandAlt", false);
			left_side.transform.DOMove(new Vector3(0f, 0f, 0f), 2f).SetRelative().OnComplete(delegate(){
				left_side.GetComponentInChildren<tk2dSpriteAnimator>().Play();
				left_side.GetComponentInChildren<tk2dSpriteAnimator>().Sprite.color = new Color(1f, 1f, 1f, 1f);
				// Assigning with = replaces any earlier handler, and the frame index is
				// bounds-checked before its event info is read. On the crystalFull event the glow
				// starts pulsing, except at state 1 where fullPortal drives the glow instead, and
				// the animator moves on to the loop clip.
				left_side.GetComponentInChildren<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip, int a_frame)
				{
					if(a_frame < a_clip.frames.Length && a_clip.frames[a_frame].eventInfo == "crystalFull")
					{
						if(gateState != 1){
							portalGlowLeftPulse();
						}
						left_side.GetComponentInChildren<tk2dSpriteAnimator>().Play("CrystalLeftLoop");
					}
				};
			
			});
		} else {
			right_side.transform.DOMove(new Vector3(0f, 0f, 0f), 2f).SetRelative().OnComplete(delegate(){
				right_side.GetComponentInChildren<tk2dSpriteAnimator>().Play();
				right_side.GetComponentInChildren<tk2dSpriteAnimator>().Sprite.color = new Color(1f, 1f, 1f, 1f);

				right_side.GetComponentInChildren<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip, int a_frame)
				{
					if(a_frame < a_clip.frames.Length && a_clip.frames[a_frame].eventInfo == "crystalFull")
					{
						if(gateState != 1){
							portalGlowRightPulse();
						}
						right_side.GetComponentInChildren<tk2dSpriteAnimator>().Play("CrystalRightLoop");
					}
				};
			
			});
		}
		// At state 1 the side animation above still runs, but fullPortal takes over moving Repin
		// on.
		if(gateState == 1){
			fullPortal();
			return true;
		}
		transform.DOMove(new Vector3(0f, 0f, 0f), 5f).SetRelative().OnComplete(delegate(){
			Repin repin = Repin.inst;
			repin.repin_walk.dontUpdate = false;
			repin.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;		
			// Traverse is resumed only when handleBasic reports true.
			if(repin.repin_walk.m_repin_path.handleBasic(false)){
				repin.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
			}
		});
		return false;
	}
}

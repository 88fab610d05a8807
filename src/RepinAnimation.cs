/*
 * Plays and switches the character's sprite clips as it moves tile to tile, and turns frame events
 * fired by those clips into game actions. animateToTile looks at the source and target tiles
 * (ladder, bridge, link, block and drop flags plus message strings) and at flags on Repin.inst to
 * pick a clip, and it tells the caller whether the movement tween should go on. When a clip
 * reaches a tagged frame, AnimationEventDelegate splits the frame's event text and runs a handler
 * from the callbacks table filled in the constructor. Those handlers advance m_path_index on the
 * current level, set start tiles, change the path object's state and start the next step, so a
 * walk moves forward through a chain of clip events. m_current_animation records which clip was
 * asked for; the interrupt, climbing, facing and idle checks all read it, and most clip changes go
 * through setRepinAnimation.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class RepinAnimation {

	/// <summary>
	/// Path controller passed to the constructor; the event handlers call its setState, traverse,
	/// startTraverse, setIdle and handleBasic to move the walk on.
	/// </summary>
	public RepinPathBase	 m_path;
	public tk2dSpriteAnimator m_animated_sprite;
	/// <summary>
	/// Optional second animator. When it is non-null, setRepinAnimation plays the same clip on it,
	/// and showMirror and hideMirror fade its alpha. It is still null when the constructor runs, so
	/// the first idle clip plays only on the main sprite.
	/// </summary>
	public tk2dSpriteAnimator m_mirror;

	/// <summary>
	/// Raised by the "runDownCounter" frame event. Once it reaches 3, the plain movement branch of
	/// animateToTile plays RunDownAltAnimation in place of RunDownAnimation and sets the counter
	/// back to 0.
	/// </summary>
	private int	m_runDownCounter;

	/// <summary>
	/// While true, setRepinAnimation returns -1 and leaves the clip unchanged. Callers that treat
	/// the return value as a duration then receive -1.
	/// </summary>
	public bool lockSetAnimation = false;
	/// <summary>
	/// Written only through setPaused, from the a_pause arguments. It does not pause the animator
	/// itself; pause() and Pause() calls do that.
	/// </summary>
	public bool m_paused;

	/// <summary>
	/// Frame whose event is being handled, stored by AnimationEventDelegate before any callback
	/// runs. ladderEndDown and RepinPrayLoop read frame.eventInfo, so they only work when called
	/// from that dispatch.
	/// </summary>
	public tk2dSpriteAnimationFrame frame;

	/// <summary>
	/// Set by finishedLongJump before a forced fall. While set, repinFallScaredStart skips its 0.7
	/// sideways nudge, and it clears the flag.
	/// </summary>
	public bool longJumpShort;
	/// <summary>
	/// Step counter for repinWarm. repinWarmStart sets it to 1 and repinWarm raises it to 2, which
	/// picks a warm clip and resets it to 0.
	/// </summary>
	private int m_warm_state;

	/// <summary>
	/// Clips that canInteruptAnimation reports as not interruptible while they play. The
	/// constructor fills it.
	/// </summary>
	List<string>	m_interupt_animation = new List<string>();

	string m_current_animation = string.Empty;
	/// <summary>
	/// Clip that was playing before playRandomIdle; returnToIdle switches back to it.
	/// </summary>
	string				 m_lastIdleAnimation = string.Empty;
	/// <summary>
	/// Created along with each instance. setRepinAnimationWithTween tweens it by zero distance, so
	/// the tween works only as a timer that lasts as long as the clip.
	/// </summary>
	GameObject tween_object = new GameObject();

	// NORMAL
	public string IdleAnimation = "RepinIdleBack";
	public string IdleBackAnimation = "RepinIdle";
	public string StopAnimation = "RepinStop";
	public string KnockAnimation = "Knock";

	public string ClimbUpAnimation = "RepinClimbUp";
	public string ClimbDownAnimation = "RepinClimbDown";
	public string RepinTurn = "RepinTurn";
	public string RepinTurnHalf = "RepinTurnHalf";
	/// <summary>
	/// RunUpAnimation and RunDownAnimation are not constants. setHurt swaps them to the hurt walk
	/// clips and back, and the plain movement branch of animateToTile uses whatever they hold at
	/// that moment.
	/// </summary>
	public string RunUpAnimation = "RunUp";
	public string RunDownAnimation = "RunDown";
	public string RunDownAltAnimation = "RunDownAlt";
	public string RepinStartAnimation = "RepinStart";

	public string RepinStairsDown = "RepinStairsDown";
	public string RepinStairsUp = "RepinStairsUp";
	public string RepinStartUp = "RepinStartUp";
	public string RepinJumpDownTile = "RepinJumpDownTile";
	public string RepinJumpDown = "RepinJumpDown";
	public string RepinJumpDownHigh = "RepinJumpDownHigh";
	public string RepinLadderStartDown = "RepinLadderStartDown";
	public string RepinLadderStartUp = "RepinLadderStartUp";
	public string RepinLadderEndDown = "RepinLadderEndDown";
	public string RepinLadderEndUp = "RepinLadderEndUp";
	public string RepinWarmStart = "RepinWarmStart";
	public string RepinWarmArms = "RepinWarmArms";
	public string RepinWarmHands = "RepinWarmHands";
	public string RepinWarmHandsAlt = "RepinWarmHandsAlt";
	public string RepinHalfLadder = "RepinHalfLadder";
	public string RepinPickUp = "RepinPickUp";
	public string RepinFallScaredStart = "RepinFallScaredStart";
	public string RepinFallScaredLoop = "RepinFallScaredLoop";
	public string RepinFallScaredAltLoop = "RepinFallScaredAltLoop";
	public string RepinFallScaredGround = "RepinFallScaredGround";
	public string RepinFallScaredStand = "RepinFallScaredStand";
	public string RepinIdleSpejj = "RepinIdleSpejj";
	public string RepinRunScaredUp = "RepinRunScaredUp";
	public string RepinRunScaredDown = "RepinRunScaredDown";
	public string RepinRunScaredUpStair = "RepinRunScaredUpStair";
	public string RepinRunScaredDownStair = "RepinRunScaredDownStair";
	public string RepinJumpLadder = "RepinJumpLadder";
	public string RepinHurtStand = "RepinHurtStand";
	public string RepinHurtIntoHunch = "RepinHurtIntoHunch";
	public string RepinHurtHunch = "RepinHurtHunch";
	public string RepinHurtLadder = "RepinHurtLadder";
	public string RepinChasedBlockDown = "RepinChasedBlockDown";
	public string RepinChasedBlockUp = "RepinChasedBlockUp";

	public string RepinTieShoe = "RepinTieShoe";

	public string RepinAgainstWall = "RepinAgainstWall";
	public string RepinAgainstWallLoop = "RepinAgainstWallLoop";

	public string RepinBetweenBlocks = "RepinBetweenBlocks";
	public string RepinBetweenBlocksLoop = "RepinBetweenBlocksLoop";

	public string RepinSlideUp = "RepinSlideUp";
	public string RepinSlideDown = "RepinSlide";

	public string RepinStopUp = "RepinStopUp";
	public string RepinStopDown = "RepinStopDown";

	/// <summary>
	/// Pool that playRandomIdle picks from. The constructor adds only RepinTieShoe. The list must
	/// hold at least one entry, because Random.Range(0, 0) returns 0 and indexing an empty list
	/// throws.
	/// </summary>
	public List<string> m_randomIdleAnimations = new List<string>();

	/// <summary>
	/// Maps the single-word event text on a clip frame to its handler. Keys are compared exactly,
	/// including case, so "RepinHalfLadder" and "repinHurtLadder" must match the clip data letter
	/// for letter.
	/// </summary>
	public Dictionary<string, Action> callbacks = new Dictionary<string, Action>();
	
	/// <summary>
	/// Stores the path and animator, starts the first idle clip, then fills the interrupt list, the
	/// random idle pool and the event table. The constructor does not attach AnimationEventDelegate
	/// to the animator, so frame events reach this class only after that delegate is hooked up.
	/// </summary>
	public RepinAnimation(RepinPathBase a_repin_path, tk2dSpriteAnimator a_animation)
	{		
		m_path = a_repin_path;
		m_animated_sprite = a_animation;
		
		// Runs before m_interupt_animation is filled, so this first clip change never meets the
		// interrupt list.
		setRepinAnimation(IdleBackAnimation, false);

		// UNINTERUPTED ANIMATIONS
		m_interupt_animation.Add(KnockAnimation);
		m_interupt_animation.Add(RepinJumpDown);
		m_interupt_animation.Add(RepinJumpDownHigh);
		m_interupt_animation.Add(RepinJumpDownTile);
		m_interupt_animation.Add(RepinLadderEndDown);
		m_interupt_animation.Add(RepinLadderEndUp);
		m_interupt_animation.Add(RepinLadderStartDown);
		m_interupt_animation.Add(RepinLadderStartUp);
		m_interupt_animation.Add(RepinHalfLadder);
		m_interupt_animation.Add(RepinIdleSpejj);

		m_randomIdleAnimations.Add(RepinTieShoe);

		// Dictionary.Add throws if a key repeats, so each event name must be added once. A handler
		// may appear under several keys.
		callbacks.Add("knockEnd", knockEnd);
		callbacks.Add("machineStarted", machineStarted);
		callbacks.Add("ladderEndUp", ladderEndUp);
		callbacks.Add("ladderEndDown", ladderEndDown);
		callbacks.Add("ladderStartUp", ladderStartUp);
		callbacks.Add("ladderStartDown", ladderStartDown);		
		callbacks.Add("RepinHalfLadder", repinHalfLadder);		
		callbacks.Add("repinHurtLadder", repinHurtLadder);		
		callbacks.Add("jumpedDown", jumpedDown);
		// Both jump clips end through the same jumpedDown handler.
		callbacks.Add("jumpedDownTile", jumpedDown);		
		callbacks.Add("RepinPrayLoop", RepinPrayLoop);
		callbacks.Add("RepinStarted", RepinStarted);
		callbacks.Add("repinFallScaredStart", repinFallScaredStart);
		callbacks.Add("RepinPrayBellEnded", RepinPrayBellEnded);
		callbacks.Add("RepinPickUpMid", RepinPickUpMid);
		callbacks.Add("RepinPickUp", repinPickUp);
		callbacks.Add("RepinWarmStart", repinWarmStart);
		callbacks.Add("repinFallScaredStand", repinFallScaredStand);
		// A hurt stand ends the same way as a scared fall stand.
		callbacks.Add("repinHurtStand", repinFallScaredStand);
		callbacks.Add("repinHurtStandAlt", repinHurtStandAlt);
		callbacks.Add("repinDimension", repinDimension);
		callbacks.Add("repinStandSound", repinStandSound);
		callbacks.Add("repinFallScaredGround", repinFallScaredGround);
		callbacks.Add("repinSuckedIn", repinSuckedIn);
		callbacks.Add("portalOpen", portalOpen);
		callbacks.Add("runDownCounter", runDownCounter);
		callbacks.Add("returnToIdle", returnToIdle);
		callbacks.Add("slideEnd", slideEnd);
		callbacks.Add("repinTurned", repinTurned);
		callbacks.Add("scareIdleStarted", scaredIdleStart);
		callbacks.Add("scareIdleEnded", scaredIdleEnd);
		callbacks.Add("RepinHitGround", repinHitGround);
		callbacks.Add("awareEnd", awareEnd);
		// Both event names end the aware state by sending the walker back to idle.
		callbacks.Add("spejjDone", awareEnd);
		callbacks.Add("finishedLongJump", finishedLongJump);
		callbacks.Add("checkFallDownInJump", checkFallDownInJump);
		callbacks.Add("repinFallDownInJump", repinFallDownInJump);
		callbacks.Add("waterSplash", waterSplash);
		callbacks.Add("outOfWater", outOfWater);
		callbacks.Add("pushBoxEnded", pushBoxEnded);
		callbacks.Add("pause", pause);
		callbacks.Add("updateZ", updateZ);
		callbacks.Add("repinFallMansion", repinFallMansion);
	}

	/// <summary>
	/// Stores the flag only; the animator keeps playing.
	/// </summary>
	public void setPaused(bool a_paused)
	{
		m_paused = a_paused;
	}

	public string currentAnimation()
	{
		return m_current_animation;
	}

	/// <summary>
	/// Plain string equality against the recorded clip name, not against the animator's actual
	/// clip.
	/// </summary>
	public bool isAnimation(string a_animation)
	{
		if(a_animation == m_current_animation)
		{
			return true;
		}

		return false;
	}

	public void update()
	{
	}

	/// <summary>
	/// Starts the clip, then returns a zero-distance relative move on tween_object that lasts as
	/// long as the clip. Callers can add OnComplete to act when one pass of the clip is over; for
	/// example, 12 frames at 24 fps gives a 0.5 s tween.
	/// </summary>
	public Tween setRepinAnimationWithTween(string a_animation, bool a_pause = false)
	{
		float t = setRepinAnimation(a_animation, a_pause);
		Tween tw = tween_object.transform.DOMove(new Vector3(0,0,0), t).SetRelative();
		return tw;
	}

	/// <summary>
	/// Switches the main sprite (and the mirror, if set) to a_animation and returns the clip length
	/// in seconds, frames divided by fps. When the clip is already the current one, it is not
	/// restarted: a_pause, the mirror and the highlight refresh are all skipped, and only the
	/// length comes back.
	/// </summary>
	public float setRepinAnimation(string a_animation, bool a_pause = false)
	{
		if(lockSetAnimation)
			return -1;
		
		if(a_animation.Contains("Idle"))
		{
			Debug.Log("SD");
		}

		// Asking again for the same clip leaves it running, so repeated per-step calls do not
		// reset a loop to frame 0.
		if(a_animation == m_current_animation)
		{
			return (((float)m_animated_sprite.CurrentClip.frames.Length) / m_animated_sprite.CurrentClip.fps);
		}

		if(a_animation.Contains("Idle"))
		{
			Debug.Log("sdsdsD");
		}

		if(m_current_animation == RepinChasedBlockDown)
		{
			Debug.Log("SDDS");
		}
		
		// The clip plays before its name is recorded, so CurrentClip below is already the new clip
		// when the length is measured.
		m_animated_sprite.Play(a_animation);
		
		m_current_animation = a_animation;

		if(m_mirror != null)
		{
			m_mirror.Play(a_animation);
		}

		setPaused(a_pause);

		// When the sprite object has a HighlightableObject, its materials are reinitialised after
		// every real clip switch.
		if(m_animated_sprite.gameObject.GetComponent<HighlightableObject>() != null)
		{
			m_animated_sprite.gameObject.GetComponent<HighlightableObject>().ReinitMaterials();
		}

		// For example, 8 frames at 16 fps returns 0.5.
		return ((float)m_animated_sprite.CurrentClip.frames.Length) / m_animated_sprite.CurrentClip.fps;
	}

	public bool isPraying()
	{
		// Reads the animator's actual clip name, not m_current_animation. Clips started with Play
		// directly, like the pray loops, are detected here too.
		return m_animated_sprite.CurrentClip.name.Contains("Pray");
	}

	public bool isPlayingRandomAnimation()
	{
		if(m_randomIdleAnimations.Contains(currentAnimation()))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Frame-event handler that moves into the scared idle clip.
	/// </summary>
	public void scaredIdleStart()
	{
		setRepinAnimation("RepinScaredIdle", false);
	}

	public void scaredIdleEnd()
	{
		// Frame-event handler that sends the path controller back to idle with no tiles.
		m_path.setIdle(null, null, false);
	}

	public void runDownCounter()
	{
		m_runDownCounter++;
	}

	public void showMirror()
	{
		// Fades the mirror sprite to full alpha over 0.5 s. m_mirror must be set.
		DOTween.To(() => (Color)m_mirror.Sprite.color,  x => m_mirror.Sprite.color = x, new Color(1, 1, 1, 1), 0.5f).SetEase(Ease.Linear);
	}

	public void hideMirror()
	{
		// Fades the mirror sprite to zero alpha over 0.5 s. m_mirror must be set.
		DOTween.To(() => (Color)m_mirror.Sprite.color,  x => m_mirror.Sprite.color = x, new Color(1, 1, 1, 0), 0.5f).SetEase(Ease.Linear);
	}

	public void fadeIn(float a_time)
	{
		// First sets the colour LevelManager.spriteColor gives for true, then tweens to the colour
		// it gives for false over a_time seconds.
		m_animated_sprite.Sprite.color = LevelManager.spriteColor(m_animated_sprite.Sprite, true);
		DOTween.To(() => (Color)m_animated_sprite.Sprite.color,  
			x => m_animated_sprite.Sprite.color = x, 
			LevelManager.spriteColor(m_animated_sprite.Sprite, false), a_time).SetEase(Ease.Linear);
	}

	public void cancelCurrentState()
	{
	}

	public void updateZ()
	{
		// Keeps x and y and takes z from the z_value of the tile Repin.inst stands on.
		m_animated_sprite.transform.position = new Vector3(m_animated_sprite.transform.position.x, m_animated_sprite.transform.position.y, Repin.inst.onTile.z_value);
	}

	public void initState()
	{
	}


	/// <summary>
	/// Picks a jump clip from the distance between the two tiles in tile-index units and snaps the
	/// sprite to the target's x and y, keeping its z. For example, an index step of (0,0) gives
	/// RepinJumpDownTile, (1,-2) gives about 2.24 and RepinJumpDown, and (3,-4) gives exactly 5 and
	/// RepinJumpDownHigh. Each case passes true for a_pause.
	/// </summary>
	private void jumpDown(Tile a_from_tile, Tile a_to_tile)
	{
		float x = a_to_tile.tile_data.tile_index.x - a_from_tile.tile_data.tile_index.x;
		float y = a_to_tile.tile_data.tile_index.y - a_from_tile.tile_data.tile_index.y;
	
		float magnitude = Mathf.Sqrt(x * x + y * y);

		if(magnitude < 0.03f)
		{
			m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, m_animated_sprite.transform.position.z);
			setRepinAnimation(RepinJumpDownTile, true);
		}
		else if(magnitude >= 5)
		{
			m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, m_animated_sprite.transform.position.z);
			
			setRepinAnimation(RepinJumpDownHigh, true);
		}
		else
		{
			m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, m_animated_sprite.transform.position.z);
			setRepinAnimation(RepinJumpDown, true);
		}

		// Substring(7) drops the first seven characters, which is the length of "setName" when the
		// message starts with it. The rest becomes the tile's name.
		if(a_to_tile.tile_data.message.Contains("setName"))
		{
			a_to_tile.tile_data.name = a_to_tile.tile_data.message.Substring(7);
		}
	}

	private void jumpUp(Tile a_to_tile)
	{
		// Resets facing to +1 and places the sprite on the target tile, using that tile's z.
		m_animated_sprite.transform.localScale = new Vector3(1, 1, 1);
		m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, a_to_tile.z_value);
	}

	public void awareEnd()
	{
		Repin.inst.repin_walk.m_repin_path.setIdle(null, null, false);
	}

	/// <summary>
	/// Sets facing by the sign of localScale.x from the index step between the two tiles. Facing is
	/// left alone while a climb or jump-to-tile clip plays, and also when both tiles share an
	/// index.
	/// </summary>
	public void setScaleDirection(Tile a_to_tile, Tile a_from_tile)
	{
		if(a_to_tile == null || a_from_tile == null)
		{
			Debug.Log("No ToTile");
			return;
		}

		// Step from a_from_tile to a_to_tile in index units; only the exact values below are
		// matched.
		Vector2 t = new Vector2(a_to_tile.tile_data.tile_index.x - a_from_tile.tile_data.tile_index.x, a_to_tile.tile_data.tile_index.y - a_from_tile.tile_data.tile_index.y);


		// Facing must not flip mid-ladder or mid-jump, so these clips keep their current scale.
		if(m_current_animation == ClimbUpAnimation || m_current_animation == ClimbDownAnimation ||
			m_current_animation == RepinHalfLadder || m_current_animation == RepinJumpDownTile)
			return;

		// Two-and-one steps are checked first because the general rule below would treat them by
		// their positive part. For example, (1,-2) has x growing and would give -1 below, but here
		// it gets +1.
		if((t.x == 1 && t.y == -2) || (t.x == -2 && t.y == 1))
		{
			m_animated_sprite.transform.localScale = new Vector3(1, 1, m_animated_sprite.transform.localScale.z);
		}
		else if((t.x == -1 && t.y == 2) || (t.x == 2 && t.y == -1))
		{
			m_animated_sprite.transform.localScale = new Vector3(-1, 1, m_animated_sprite.transform.localScale.z);
		}
		else if(a_to_tile.tile_data.tile_index.y > a_from_tile.tile_data.tile_index.y || a_to_tile.tile_data.tile_index.x > a_from_tile.tile_data.tile_index.x)
		{
			m_animated_sprite.transform.localScale = new Vector3(-1, 1, m_animated_sprite.transform.localScale.z);
		}
		else if(a_to_tile.tile_data.tile_index.x < a_from_tile.tile_data.tile_index.x || a_to_tile.tile_data.tile_index.y < a_from_tile.tile_data.tile_index.y)
		{
			m_animated_sprite.transform.localScale = new Vector3(1, 1, m_animated_sprite.transform.localScale.z);
		}
	}

	/// <summary>
	/// True during either start clip.
	/// </summary>
	public bool isStarting()
	{
		if(m_current_animation == RepinStartAnimation || m_current_animation == RepinStartUp)
		{
			return true;
		}

		return false;
	}

	public void repinHurtStandAlt()
	{
		// Frame-event handler that lets the walker update again.
		Repin.inst.repin_walk.dontUpdate = false;
	}

	/// <summary>
	/// True for plain climbing and for each ladder start, end or half-ladder clip.
	/// </summary>
	public bool isClimbing()
	{
		if(m_current_animation == ClimbUpAnimation || m_current_animation == ClimbDownAnimation || 
			m_current_animation == RepinLadderEndDown || m_current_animation == RepinHalfLadder ||
			m_current_animation == RepinLadderEndUp ||
			m_current_animation == RepinLadderStartDown ||
			m_current_animation == RepinLadderStartUp)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns false when the recorded clip is in m_interupt_animation, otherwise true.
	/// </summary>
	public bool canInteruptAnimation()
	{
		for(int i = 0; i < m_interupt_animation.Count; i++)
		{
			if(m_current_animation == m_interupt_animation[i])
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Bridge tile that last stopped a walk in animateToTile.
	/// </summary>
	private Tile current_bridge_tile;

	/// <summary>
	/// Chooses the clip for one step and returns whether the caller should go on with the move to
	/// a_to_tile. False means an animation and its frame events take over, or the walk stops. The
	/// branches are tried in a fixed order: slide, sudden stop, push box, undiscovered bridge,
	/// first step, side run, one-way drop, ladder, stairs, scared, then plain movement. The bridge
	/// branch replaces a_to_tile through ref with the tile to step back to.
	/// </summary>
	public bool animateToTile(Tile a_from_tile, ref Tile a_to_tile)
	{
		// During a slide the slide clip plays and the move goes on.
		if(Repin.inst.slide)
		{
			setDirectionAnimation(a_to_tile, RepinSlideUp, 
				RepinSlideDown, m_animated_sprite.gameObject, false);

			return true;
		}
		else if(Repin.inst.suddenStop)
		{
			setDirectionAnimation(a_to_tile, RepinStopUp, 
				RepinStopDown, m_animated_sprite.gameObject, false);

			return false;
		}
		else if(Repin.inst.onTile.tile_data.message.Contains("pushBox"))
		{
			return true;
		}
		else if(a_to_tile.tile_data.bridge && !a_to_tile.tile_data.message.Contains("train"))
		{
			current_bridge_tile = a_to_tile;
			a_to_tile.tile_data.bridge = false;

			if(a_from_tile == null)
			{
				// With no source tile, the tile under the sprite on the target's layer is looked
				// up and used for facing.
				a_from_tile = LevelManager.instance.getCurrentLevel().tileFromPosition(new Vector2(m_animated_sprite.transform.position.x, m_animated_sprite.transform.position.y), a_to_tile.tile_data.layer);
			}


			Repin.inst.repin_walk.m_repin_animation.setDirectionAnimation(a_to_tile, "RepinDiscoverPath", "RepinDiscoverPathDown", Repin.inst.repin_walk.gameObject, false);
			setScaleDirection(a_to_tile, a_from_tile);

			// frames.Length is an int and fps a float, so this is float division; for example, 20
			// frames at 10 fps gives 2 s of idle.
			m_path.m_max_idle_time = m_animated_sprite.CurrentClip.frames.Length / m_animated_sprite.CurrentClip.fps;
			m_path.setState(RepinWalk.RepinState.idle);

			// set back from and new to Tile
			Tile from = null;

			// An index of -1 means no path step has been taken, so the current tile is the one to
			// return to. Otherwise the index goes back by one; for example, 3 becomes 2 and the
			// tile at entry 2 is used.
			if(LevelManager.instance.getCurrentLevel().m_path_index == -1)
			{
				from = Repin.inst.onTile;
			}
			else
			{
				LevelManager.instance.getCurrentLevel().m_path_index--;
				from = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
			}

			LevelManager.instance.getCurrentLevel().setHasRepinTile(from);
			LevelManager.instance.getCurrentLevel().setStartTile(from, true);

			// The caller receives the tile to step back to through ref.
			a_to_tile = from;

			return false;
		}
		else if(a_from_tile != null && LevelManager.instance.getCurrentLevel().wasBridge(a_to_tile) && 
			!a_to_tile.tile_data.ladder)
		{
			a_to_tile.tile_data.bridge = true;
		}
		// A null source tile marks the first step of a walk. Normally the flag is set to paused
		// and the start clip plays toward the target, and the RepinStarted frame event later calls
		// traverse. A hurt character skips the start clip and traverses at once.
		if(a_from_tile == null)
		{
			Debug.Log("Start Animation " + m_paused + " " + m_current_animation);

			// Repin got hurt, no animation yet
			if(!Repin.inst.isHurt)
			{
				setPaused(true);

				setDirectionAnimation(a_to_tile, RepinStartUp, RepinStartAnimation, m_animated_sprite.gameObject, true);
			}
			else {
				m_path.traverse(true);
			}

			Repin.inst.knockedDoor = null;


			return true;
		}
		else if(a_from_tile.tile_data.objectGraphicsOverride == "runSide" && a_to_tile.tile_data.objectGraphicsOverride == "runSide")
		{
			setRepinAnimation("RepinRunSide", false);
			return true;
		}
		else if(a_from_tile.hasLink(a_to_tile) && !a_to_tile.hasLink(a_from_tile) && a_to_tile.hasBackLinkedtiles() && 
			a_to_tile.hasBackLinedTileOf(a_from_tile.tile_data.name) && a_from_tile.tile_data.single_linked)
		{
			// From a ladder, the half-ladder clip plays and the sprite snaps to the target. The
			// repinHalfLadder event moves on from there.
			if(a_from_tile.tile_data.ladder)
			{
				LevelManager.instance.stopBus("LadderBus");
				setRepinAnimation(RepinHalfLadder, false);
				m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, m_animated_sprite.transform.position.z);
				
				Debug.Log("Scale " + m_animated_sprite.transform.localScale.x);
			}
			else if(a_to_tile.tile_data.name.Contains("drop"))
			{
				// A drop tile with a smaller x is climbed onto; otherwise the sprite jumps down
				// onto it. The facing is -1 only when x is exactly one less. The two-argument
				// Vector3 sets scale z to 0.
				if(a_to_tile.tile_data.tile_index.x < a_from_tile.tile_data.tile_index.x)
				{
					// While pushing a box, only the push-box end clip, facing and tile mark are
					// set, and the sprite is not moved. The pushBoxEnded event then plays the
					// climb clip and places the sprite.
					if(m_current_animation == "RepinPushBox")
					{
						setRepinAnimation("RepinPushBoxEnd", false);
						if(a_to_tile.tile_data.tile_index.x == a_from_tile.tile_data.tile_index.x - 1)
						{
							m_animated_sprite.transform.localScale = new Vector3(-1, m_animated_sprite.transform.localScale.y);
						}
						else
						{
							m_animated_sprite.transform.localScale = new Vector3(1, m_animated_sprite.transform.localScale.y);	
						}
						
						LevelManager.instance.getCurrentLevel().setHasRepinTile(a_to_tile);

						// repin is on tile and will walk to next.
						// So we wait for next animation.
						return false;
					}


					setRepinAnimation("RepinClimbTile", false);

					if(a_to_tile.tile_data.tile_index.x == a_from_tile.tile_data.tile_index.x - 1)
					{
						m_animated_sprite.transform.localScale = new Vector3(-1, m_animated_sprite.transform.localScale.y);
					}
					else
					{
						m_animated_sprite.transform.localScale = new Vector3(1, m_animated_sprite.transform.localScale.y);	
					}
				}
				else
				{
					setRepinAnimation(RepinJumpDownTile, false);
				}

				// The shadow fades out, the sprite snaps to the drop tile with that tile's z, the
				// tile is marked as holding the character, and block transparency is refreshed.
				LevelManager.instance.fadeOutRepinShadow(0.5f, false);

				m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, a_to_tile.z_value);
				LevelManager.instance.getCurrentLevel().setHasRepinTile(a_to_tile);
				LevelManager.instance.updateBlockTransparancy();
			}
			else
			{
				Debug.Log("Jump down");
				// Needs an object tagged "shadow" in the scene; its colour is set before the jump
				// clip.
				GameObject go = GameObject.FindGameObjectWithTag("shadow");
				tk2dSprite sprt_shadow = go.GetComponent<tk2dSprite>();
				sprt_shadow.color = LevelManager.spriteColor(sprt_shadow, true);
				jumpDown(a_from_tile, a_to_tile);
			}

			// repin is on tile and will walk to next.
			// So we wait for next animation.
			return false;
		}
		else if((a_from_tile.tile_data.ladder && a_to_tile.tile_data.ladder) || a_to_tile.tile_data.message.Contains("topLadder"))
		{
			if(a_to_tile.tile_data.position.y > a_from_tile.tile_data.position.y) //goingUp
			{
				// At a top-of-ladder tile going up: if the next path tile is disabled by a lamp, a
				// sudden stop is set and the move is refused. Otherwise the ladder-end clip plays,
				// and its ladderEndUp event moves the path on.
				if(a_to_tile.tile_data.message.Contains("topLadder"))
				{
					// The bounds check keeps index + 1 inside the path when the top tile is the
					// last entry.
					if(LevelManager.instance.getCurrentLevel().m_path_index + 1 < LevelManager.instance.getCurrentLevel().m_current_path.Count)
					{
						Tile next_from = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;

						Tile t = next_from;

						if(t.disabledByLamp != null)
						{
							Repin.inst.suddenStop = true;
							return false;
						}
					}

					LevelManager.instance.getCurrentLevel().setHasRepinTile(a_to_tile);
					LevelManager.instance.stopBus("LadderBus");
					setRepinAnimation(RepinLadderEndUp, false);
					
					if(a_to_tile.tile_data.upper)
					{
						Block.blockMove = true;
					}
					
					return false;
				}
				else if(a_from_tile.tile_data.message.Contains("bottomLadder"))
				{
					if(a_from_tile.tile_data.message.Contains("bottomLadderRight"))
					{
						m_animated_sprite.transform.localScale = new Vector3(-1, 1, 1);
					}
					else
					{
						m_animated_sprite.transform.localScale = new Vector3(1, 1, 1);
					}
					LevelManager.instance.stopBus("LadderBus");
					
					// A hurt character plays the hurt-ladder clip, and its repinHurtLadder event
					// sends the walk to a healing shrine. Otherwise blocks are told to move, and
					// in darkness the from-water ladder clip plays.
					if(!Repin.inst.isHurt)
					{
						Block.blockMove = true;

						if(!Repin.inst.inDarkness)
						{
							
							setRepinAnimation(RepinLadderStartUp, false);
						}
						else 
						{
						
							setRepinAnimation("RepinLadderFromWater", false);
							
						}
					
						
						LevelManager.instance.fadeOutRepinShadow(0.5f, false);
					}
					else {

						setRepinAnimation(RepinHurtLadder, false);
					}



					return false;
				}
				else if(a_from_tile.tile_data.ladder && a_to_tile.tile_data.ladder)
				{
					setRepinAnimation(ClimbUpAnimation, false);
				}
			}
			else //goingDown
			{
				// Stepping down onto a top-of-ladder tile. Facing is worked out from the reversed
				// step and then mirrored; for example, an index step of (0,-1) reverses to (0,1),
				// which gives -1, and the mirror makes it +1.
				if(a_to_tile.tile_data.message.Contains("topLadder"))
				{
					setScaleDirection(a_from_tile, a_to_tile);
					
					m_animated_sprite.transform.localScale = new Vector3(-m_animated_sprite.transform.localScale.x, 1, 1);
					LevelManager.instance.stopBus("LadderBus");
					
					LevelManager.instance.fadeOutRepinShadow(0.5f, false);
					
					// A single-linked top tile uses the half-ladder clip. It faces and snaps
					// toward the path entry after the current one, so the path must have an entry
					// at index + 1.
					if(!a_to_tile.tile_data.single_linked)
					{
						if(a_from_tile.tile_data.upper)
						{
							Block.blockMove = true;
						}
						
						setRepinAnimation(RepinLadderStartDown, false);
					}
					else
					{
						setRepinAnimation(RepinHalfLadder, false);
						
						Tile t = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
						setScaleDirection(a_to_tile, t);
						
						m_animated_sprite.transform.localScale = new Vector3(-m_animated_sprite.transform.localScale.x, 1, 1);
						m_animated_sprite.transform.position = new Vector3(t.tile_data.position.x, t.tile_data.position.y, m_animated_sprite.transform.position.z);
					}

					return false;
				}
				else if(a_to_tile.tile_data.message.Contains("bottomLadder"))
				{
					m_animated_sprite.transform.localScale = new Vector3(-m_animated_sprite.transform.localScale.x, 1, 1);
					LevelManager.instance.stopBus("LadderBus");
					
					if(Repin.inst.hasBlock != null)
					{
						Block.blockMove = true;
					}
					
					setRepinAnimation(RepinLadderEndDown, false);

					return false;
				}
				else if(a_from_tile.tile_data.ladder && a_to_tile.tile_data.ladder)
				{
					setRepinAnimation(ClimbDownAnimation, false); // Climb animation
				}
			}

			return true;
		}
		else if(!a_from_tile.tile_data.block && 
			!a_to_tile.tile_data.block && a_from_tile.tile_data.link.Length > 0 &&
			a_to_tile.tile_data.link.Length > 0 && a_from_tile.tile_data.layer == a_to_tile.tile_data.layer && 
			!a_from_tile.tile_data.bridge && !a_to_tile.tile_data.bridge &&
			a_to_tile.hasLink(a_from_tile))
		{
			if(!Repin.inst.scared)
				setDirectionAnimation(a_to_tile, RepinStairsUp, RepinStairsDown, m_animated_sprite.gameObject, false);
			else
				setDirectionAnimation(a_to_tile, RepinRunScaredUpStair, RepinRunScaredDownStair, m_animated_sprite.gameObject, false);
			return true;
		}
		else if(Repin.inst.scared)
		{
			setDirectionAnimation(a_to_tile, RepinRunScaredUp, RepinRunScaredDown, m_animated_sprite.gameObject, false);
			return true;
		}
		else if(a_from_tile.tile_data.block || a_to_tile.tile_data.block || 
			a_from_tile.tile_data.link.Length == 0 ||
			a_to_tile.tile_data.link.Length == 0 || !a_from_tile.hasLink(a_to_tile) || a_from_tile.tile_data.layer != a_to_tile.tile_data.layer ||
			a_to_tile.tile_data.bridge || (a_from_tile.tile_data.link.Length > 0 && a_from_tile.tile_data.bridge))
		{
				if(Repin.inst.fallToTile == null)
				{
					if(a_from_tile.tile_data.message == "swim")
					{
						setDirectionAnimation(a_to_tile, "RepinSwimUp", "RepinSwim", m_animated_sprite.gameObject, false);
					}
					else if(a_to_tile.tile_data.name == "walk" || Repin.inst.isWalking)
					{
						setDirectionAnimation(a_to_tile, "RepinWalkUp", "RepinWalkDown", m_animated_sprite.gameObject, false);
					}
					else if(m_runDownCounter < 3)
					{
		                // For example, after three runDownCounter events the counter is 3, so the
		                // next step uses RunDownAltAnimation and sets the counter back to 0.
		                setDirectionAnimation(a_to_tile, RunUpAnimation, RunDownAnimation, m_animated_sprite.gameObject, false, null);
					}
					else
		            {
		                setDirectionAnimation(a_to_tile, RunUpAnimation, RunDownAltAnimation, m_animated_sprite.gameObject, false, null);
		                m_runDownCounter = 0;
					}	
				}
				else
				{
					// While a fall target is set, the scared run is used.
					setDirectionAnimation(a_to_tile, RepinRunScaredUp, RepinRunScaredDown, m_animated_sprite.gameObject, false, null);
				}

                return true;
		}


		// Reached when the source links to the target but not back, on one layer, neither is a
		// block or bridge, and the one-way jump rule above did not hold. No clip changes and the
		// move is refused.
		Debug.Log("XXXXXX");
		return false;
	}

	// a_animation_a means going up
	// a_animation_b means going down
	// if a_last_tile is not null then use that to compare
	public void setDirectionAnimation(Tile a_to_tile, string a_animation_a, string a_animation_b, GameObject a_game_object, bool a_pause = false, Tile a_last_tile = null)
	{	
		if(a_to_tile == null)
		{
			Debug.Log("No ToTile");
			return;
		}

		Tile from = LevelManager.instance.getCurrentLevel().getStartTile();

		if(a_last_tile != null)
		{
			from = a_last_tile;
		}

		if(a_to_tile.tile_data.tile_index.y > from.tile_data.tile_index.y || a_to_tile.tile_data.tile_index.x < from.tile_data.tile_index.x)
		{
			setRepinAnimation(a_animation_a, a_pause);
			// The name is stored even when lockSetAnimation made setRepinAnimation skip the clip
			// change.
			m_current_animation = a_animation_a;
		}
		else if(a_to_tile.tile_data.tile_index.x > from.tile_data.tile_index.x || a_to_tile.tile_data.tile_index.y < from.tile_data.tile_index.y)
		{
			setRepinAnimation(a_animation_b, a_pause);
			m_current_animation = a_animation_b;
		}
	}

	/// <summary>
	/// True during the start of warming at the fire and any of the three warm clips.
	/// </summary>
	public bool isAtFire()
	{
		if(m_current_animation == RepinWarmArms || m_current_animation == RepinWarmHands || 
			m_current_animation == RepinWarmHandsAlt || RepinWarmStart == m_current_animation)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// True only for the two standard idle clips, not for random idles.
	/// </summary>
	public bool isIdling()
	{
		if(m_current_animation == IdleBackAnimation || m_current_animation == IdleAnimation)
		{
			return true;
		}

		return false;
	}

	public void playRandomIdle()
	{
		// Saves the clip that is playing so the returnToIdle event can restore it, then plays a
		// random entry from the pool.
		m_lastIdleAnimation = currentAnimation();
		setRepinAnimation(m_randomIdleAnimations[UnityEngine.Random.Range(0, m_randomIdleAnimations.Count)], false);
	}

	public void returnToIdle()
	{
		setRepinAnimation(m_lastIdleAnimation, false);
	}

	#region ANIMATION EVENTS

	/// <summary>
	/// Frame-event handler. If no train tile is found, handleBasic decides whether to start
	/// traversing. Otherwise the walk goes to the closest train tile and traverses if walkTo
	/// succeeds.
	/// </summary>
	public void machineStarted()
	{
		Tile t = Train.closestTrainTile();

		if(t == null)
		{
			if(Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
			{
				Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
			}
		}
		else if(t != null && LevelManager.instance.walkTo(t, false, null))
		{
			Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
		}
	}
	
	/// <summary>
	/// Frame-event handler. At an active block shrine, the knock activates the shrine and the idle
	/// clip is skipped.
	/// </summary>
	public void knockEnd()
	{
		// if repin is at shrine then this must be for getting block
		GameObject t = GameObject.FindGameObjectWithTag("blockShrine");
		if(t != null && t.GetComponent<BlockShrine>().atShrine)
		{
			t.GetComponent<BlockShrine>().activate();
			return;
		}

		setRepinAnimation(IdleAnimation, false);
	}

	/// <summary>
	/// Second half of the push-box case in animateToTile. It plays the climb clip, fades the
	/// shadow, and now moves the sprite onto the current tile with that tile's z.
	/// </summary>
	public void pushBoxEnded()
	{
		setRepinAnimation("RepinClimbTile", false);

		LevelManager.instance.fadeOutRepinShadow(0.5f, true);
		m_animated_sprite.transform.position = new Vector3(Repin.inst.onTile.tile_data.position.x, Repin.inst.onTile.tile_data.position.y, Repin.inst.onTile.z_value);
		LevelManager.instance.updateBlockTransparancy();
	}

	/// <summary>
	/// Frame-event handler at the end of a downward ladder. It reads the current path entry and the
	/// next one, so the path must have an entry at index + 1. It snaps to the finished tile, faces
	/// the next tile with an idle clip, picks the next step's clip, and restarts traversal.
	/// </summary>
	public void ladderEndDown()
	{
		Debug.Log(frame.eventInfo); 
		Tile done_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		Tile next_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
		m_animated_sprite.transform.position = new Vector3(done_tile.tile_data.position.x, done_tile.tile_data.position.y, m_animated_sprite.transform.position.z);

		setDirectionAnimation(next_tile, IdleAnimation, IdleBackAnimation, null, false, done_tile);
    	animateToTile(done_tile, ref next_tile);

    	m_path.startTraverse();

    	LevelManager.instance.fadeInRepinShadow(0.5f);
	}

	/// <summary>
	/// Frame-event handler at the top of a ladder. With no path, it looks for a nearby lit tile
	/// instead. With a path, it moves the index past the ladder and then either stops at the
	/// target, takes the next step, or finishes at the path's end.
	/// </summary>
	public void ladderEndUp()
	{
		if(LevelManager.instance.getCurrentLevel().m_current_path == null)
		{
			Repin.inst.scared = true;
			List<KeyValuePair<Tile, float>> list = LevelManager.instance.getCurrentLevel().closestLightTilesList();
			
			// Lit tiles are tried in list order. A path of 1 to 6 nodes moves the character
			// straight onto the last node and stops the search; for example, a 4-node path places
			// it on the 4th node. An empty or longer path clears scared and tries the next tile,
			// and an empty one also sets idle.
			for(int i = 0; i < list.Count; i++)
			{
				Tile t = list[i].Key;
				Repin.inst.scared = true;
				List<SearchNode> path = LevelManager.instance.getCurrentLevel().getPathTo(t, true, null, null);

				if(path.Count == 0)
				{
					Repin.inst.scared = false;
					Repin.inst.repin_walk.m_repin_path.setIdle(null, null, true);
				}
				else if(path.Count <= 6)
				{
					Tile goal = path[path.Count - 1].owner;
					
					LevelManager.instance.getCurrentLevel().setHasRepinTile(goal);
					LevelManager.instance.getCurrentLevel().setStartTile(goal, true);
			
					m_animated_sprite.transform.position = new Vector3(goal.tile_data.position.x, goal.tile_data.position.y, m_animated_sprite.transform.position.z);
					
					Repin.inst.repin_walk.m_repin_path.setIdle(null, null, false);
					m_path.endTraverse(goal);
					break;
				}
				else
				{
					Repin.inst.scared = false;
				}
			}
			
			return;
		}

		// From index 0 the index rises twice, to 2; from any other value it rises once, for
		// example 3 becomes 4.
		if(LevelManager.instance.getCurrentLevel().m_path_index == 0)
		{
			LevelManager.instance.getCurrentLevel().m_path_index++;
		}

		LevelManager.instance.getCurrentLevel().m_path_index++;

		Tile a_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;

		// The top tile is the walk target, so the walk ends here and the entry before it is given
		// to setIdle.
		if(Repin.inst.target != null && a_tile.index == Repin.inst.target.index)
		{
			LevelManager.instance.getCurrentLevel().setStartTile(a_tile, true);

			m_animated_sprite.transform.position = new Vector3(a_tile.tile_data.position.x, a_tile.tile_data.position.y, m_animated_sprite.transform.position.z);

			LevelManager.instance.fadeInRepinShadow(0.5f);

			Tile t = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner;

			if(m_path.handleBasic(true, true))
			{
				m_path.setState(RepinWalk.RepinState.traverse);
			}
			else
				m_path.setIdle(t, a_tile, false);


			return;
		}


		// More path remains: snap to the top tile, make it the start tile, pick the next step's
		// clip, and resume traversal.
		if(LevelManager.instance.getCurrentLevel().m_current_path != null &&
			LevelManager.instance.getCurrentLevel().m_path_index + 1 < LevelManager.instance.getCurrentLevel().m_current_path.Count)
		{
			Tile to_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
			
			m_animated_sprite.transform.position = new Vector3(a_tile.tile_data.position.x, a_tile.tile_data.position.y, m_animated_sprite.transform.position.z);

			LevelManager.instance.getCurrentLevel().setStartTile(a_tile, true);

			animateToTile(a_tile, ref to_tile);
			
    		m_path.startTraverse();
		}
		else {
			// End of the path: setIdle receives the last and second-last entries, so the path
			// needs at least two.
			Tile last = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner;
			
			m_animated_sprite.transform.position = new Vector3(a_tile.tile_data.position.x, a_tile.tile_data.position.y, m_animated_sprite.transform.position.z);

			LevelManager.instance.getCurrentLevel().setStartTile(a_tile, true);

			if(m_path.handleBasic(true, true))
			{
				m_path.setState(RepinWalk.RepinState.traverse);
			}
			else
				m_path.setIdle(last, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 2].owner, false);
		}

		LevelManager.instance.fadeInRepinShadow(0.5f);
	}

	/// <summary>
	/// Frame-event handler that switches from the ladder start to the climb loop, snaps to the
	/// current path tile, plays a vine or ladder sound by the tile's name, and resumes traversal.
	/// </summary>
	public void ladderStartUp()
	{
		setRepinAnimation(ClimbUpAnimation, false);

		Tile a_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;

		m_animated_sprite.transform.position = new Vector3(a_tile.tile_data.position.x, a_tile.tile_data.position.y, m_animated_sprite.transform.position.z);

		// Sound
		Debug.Log(a_tile.tile_data.tile_index);
		
		if(a_tile.tile_data.name.Contains("vine") || a_tile.tile_data.name.Contains("Vine"))
		{
			LevelManager.instance.playSound("climb_vines", null, 0);
		}
		else
		{
			LevelManager.instance.playSound("ladder", null, 0);
		}

		m_path.startTraverse();
	}

	/// <summary>
	/// The same one-way link test as in animateToTile, limited to a ladder source.
	/// </summary>
	public bool canJumpDownLadder(Tile a_from, Tile a_to)
	{
		if(a_from.hasLink(a_to) && !a_to.hasLink(a_from) 
			&& a_to.hasBackLinkedtiles() && 
			a_to.hasBackLinedTileOf(a_from.tile_data.name) && a_from.tile_data.single_linked && a_from.tile_data.ladder)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Frame-event handler that starts climbing down. The index moves forward first, so the source
	/// is the entry before the new index and the target is the entry at it.
	/// </summary>
	public void ladderStartDown()
	{
		setRepinAnimation(ClimbDownAnimation, false);
		m_animated_sprite.transform.localScale = new Vector3(-m_animated_sprite.transform.localScale.x, 1, 1);

		LevelManager.instance.getCurrentLevel().m_path_index++;

		Tile a_from_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner;
		Tile a_to_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;

		if(a_from_tile.hasLink(a_to_tile) && !a_to_tile.hasLink(a_from_tile) &&
			a_to_tile.hasBackLinkedtiles() && 
			a_to_tile.hasBackLinedTileOf(a_from_tile.tile_data.name) && a_from_tile.tile_data.single_linked && a_from_tile.tile_data.ladder)
		{
			setRepinAnimation(RepinHalfLadder, false);

			m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, m_animated_sprite.transform.position.z);
			return;
		}

		// A disabled target sends the character back. It snaps there, picks a clip toward the
		// source (which animateToTile may replace through ref), drops the path, and marks the
		// source tile.
		if(a_to_tile.DISABLED)
		{
			m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, m_animated_sprite.transform.position.z);
			animateToTile(a_to_tile, ref a_from_tile);
			
			LevelManager.instance.getCurrentLevel().m_path_index = -1;
			LevelManager.instance.getCurrentLevel().m_current_path = null;

			LevelManager.instance.getCurrentLevel().setHasRepinTile(a_from_tile);
			return;
		}

		m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, m_animated_sprite.transform.position.z);


		if(a_to_tile.tile_data.name.Contains("vine") || a_to_tile.tile_data.name.Contains("Vine"))
		{
			LevelManager.instance.playSound("climb_vines", null, 0);
		}
		else
		{
			LevelManager.instance.playSound("ladder", null, 0);
		}

		// When a block has ended, the animator freezes and the path goes idle instead of
		// traversing.
		if(!Repin.inst.endedBlock)
		{
			m_path.startTraverse();
		}
		else 
		{
			m_animated_sprite.Pause();
			m_path.setState(RepinWalk.RepinState.idle);
		}
	}

	/// <summary>
	/// Frame-event handler after a half-ladder hop. It reads the current and next path entries,
	/// snaps to the current one, picks the next step's clip, resumes traversal and fades the shadow
	/// back in.
	/// </summary>
	public void repinHalfLadder()
	{
		Tile a_from_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		Tile a_to_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;

		m_animated_sprite.transform.position = new Vector3(a_from_tile.tile_data.position.x, a_from_tile.tile_data.position.y, m_animated_sprite.transform.position.z);


		animateToTile(a_from_tile, ref a_to_tile);
    	m_path.startTraverse();

    	LevelManager.instance.fadeInRepinShadow(0.5f);
	}

	/// <summary>
	/// Frame-event handler for a hurt character on a ladder. It steps the index back to the tile
	/// below, resets traversal, and walks to the closest healing shrine, or to the closest train
	/// tile if that walk fails. The index moves forward again only when a walk was started.
	/// </summary>
	public void repinHurtLadder()
	{
		LevelManager.instance.getCurrentLevel().m_path_index--;
		
		Tile t = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		LevelManager.instance.getCurrentLevel().setStartTile(t, true);
		
		m_path.resetTraverseData();
		Tile shrine = LevelManager.instance.walkToClosestTileByName("healShrine");
		
		Repin.inst.target = shrine;
		
		bool has_to_walk = LevelManager.instance.walkTo(shrine, true, null);
		
		if(!has_to_walk)
		{
			has_to_walk = LevelManager.instance.walkTo(Train.closestTrainTile(), true, null);
		}
		
		if(has_to_walk)
		{
			LevelManager.instance.getCurrentLevel().m_path_index++;
			
			m_path.setState(RepinWalk.RepinState.traverse);
			m_path.traverse(false);
		}
		else {
			m_path.setIdle(null, null, false);
			m_path.setState(RepinWalk.RepinState.idle);
		}
	}

	/// <summary>
	/// Frame-event handler after a long jump. On a "forcefallDown" tile, its whole message is used
	/// as the name of the fall target. Otherwise the character turns around and, after a one-second
	/// zero-distance tween used as a timer, handleBasic decides whether to traverse again.
	/// </summary>
	public void finishedLongJump()
	{
		if(Repin.inst.onTile.tile_data.message.Contains("forcefallDown"))
		{
			longJumpShort = true;

			m_animated_sprite.transform.position = new Vector3(Repin.inst.onTile.tile_data.position.x, Repin.inst.onTile.tile_data.position.y, 
				m_animated_sprite.transform.position.z);
			Repin.inst.repin_walk.m_repin_path.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(Repin.inst.onTile.tile_data.message, string.Empty), Repin.inst.onTile, "left", string.Empty , true);
		}
		else 
		{
			setRepinAnimation("RepinIdleBack", false);

			m_animated_sprite.transform.localScale = new Vector3(-m_animated_sprite.transform.localScale.x, 
				m_animated_sprite.transform.localScale.y,
				m_animated_sprite.transform.localScale.z);
			m_animated_sprite.transform.position = new Vector3(Repin.inst.onTile.tile_data.position.x, Repin.inst.onTile.tile_data.position.y, m_animated_sprite.transform.position.z);
			m_animated_sprite.transform.DOLocalMoveX(0, 1).SetRelative().OnComplete(delegate(){

					if(m_path.handleBasic(true, true))
					{
						m_path.setState(RepinWalk.RepinState.traverse);
					}

				});
		}
	}

	/// <summary>
	/// Frame-event handler after a jump down. It returns early if traversal changed mid-jump, or
	/// sets idle at the path's end. Otherwise it marks the landing tile and plays the start clip
	/// toward the next entry, and the RepinStarted event then resumes traversal.
	/// </summary>
	public void jumpedDown()
	{
		Block.blockMove = false;

		if(m_path.hasTraverseChanged())
		{
			LevelManager.instance.fadeInRepinShadow(0.5f);
			Debug.Log("Traverse has changed");

			setPaused(false);
			return;
		}

		// The final entry is index Count - 1, so index + 1 equal to Count means no next tile.
		if(LevelManager.instance.getCurrentLevel().m_path_index + 1 == LevelManager.instance.getCurrentLevel().m_current_path.Count)
		{
			LevelManager.instance.fadeInRepinShadow(0.5f);
			LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
			m_path.resetTraverseData();
			m_path.setIdle(null, null, false);
			return;
		}

		Tile next_to_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;

		// With index -1, the line above reads entry 0, the tile just landed on, so entry 1 is used
		// instead.
		if(LevelManager.instance.getCurrentLevel().m_path_index == -1)
		{
			next_to_tile = LevelManager.instance.getCurrentLevel().m_current_path[1].owner;
		}

		// Before a drop tile, the shadow stays hidden and no tile is marked here.
		if(!next_to_tile.tile_data.name.Contains("drop"))
		{
			LevelManager.instance.fadeInRepinShadow(0.5f);
			
			if(LevelManager.instance.getCurrentLevel().m_path_index > -1
				&& LevelManager.instance.getCurrentLevel().m_current_path != null
				&& LevelManager.instance.getCurrentLevel().m_current_path.Count > LevelManager.instance.getCurrentLevel().m_path_index)
			{
				LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
			}
			else
			{
				// Without a usable index, the closest free tile to the walker's position on the
				// current layer is marked, and handleBasic decides what to do next.
				LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().closestAvailableTile(new Vector2(Repin.inst.repin_walk.transform.position.x, Repin.inst.repin_walk.transform.position.y), LevelManager.instance.getCurrentLevel().currentLayer()));
				Repin.inst.repin_walk.m_repin_path.handleBasic(true, true);
			}
		}
		
		setDirectionAnimation(next_to_tile, RepinStartUp, RepinStartAnimation, m_animated_sprite.gameObject, true);
	}

	/// <summary>
	/// Frame-event handler for prayer. It moves the cursor to z -1900, stops it, sets its particle
	/// start colour and cursor colour together, locks it and upgrades it. Then it plays the clip
	/// named by the frame's event text directly, so m_current_animation keeps the earlier name.
	/// </summary>
	public void RepinPrayLoop()
	{
		GameObject t = GameObject.FindGameObjectWithTag("bigBell");

		LevelManager.instance.moveCursor(new Vector3(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y, -1900), 4);

				LevelManager.instance.m_cursor.Stop();
				LevelManager.instance.m_cursor.activePS().startColor = LevelManager.instance.m_cursor.cursor_color = LevelManager.rgbToColor(197f, 155f, 55f, 255f);
				LevelManager.instance.m_cursor.activePS().startSize = 0.5f;
				LevelManager.instance.m_cursor.isLocked = true;
				LevelManager.instance.m_cursor.upgrade();
			
				m_animated_sprite.Play(frame.eventInfo);
	}

	public void repinFallMansion()
	{
		UnityEngine.Object.FindObjectOfType<Spak>().kullerbytta();
	}

	/// <summary>
	/// Pairs with the start clips chosen in animateToTile and jumpedDown: it clears the paused flag
	/// and begins traversing.
	/// </summary>
	public void RepinStarted()
	{
		Debug.Log("STARTED");

		setPaused(false);
		m_path.traverse(true);
	}

	/// <summary>
	/// Starts a fall toward Repin.inst.fallToTile, which must be set. The sprite is nudged 0.7
	/// toward its facing side unless longJumpShort is set. A linear move to the tile, with that
	/// tile's z, then calls enFallToTile when done.
	/// </summary>
	public void repinFallScaredStart()
	{
		if(!longJumpShort)
		{
		if(m_animated_sprite.transform.localScale.x == 1)
		{
			m_animated_sprite.transform.position = new Vector3(m_animated_sprite.transform.position.x + 0.7f, m_animated_sprite.transform.position.y, m_animated_sprite.transform.position.z);
		}
		else
		{
			m_animated_sprite.transform.position = new Vector3(m_animated_sprite.transform.position.x - 0.7f, m_animated_sprite.transform.position.y, m_animated_sprite.transform.position.z);
		}
	}
		longJumpShort = false;

		Debug.Log("Fall to " + Repin.inst.fallToTile.tile_data.tile_index);

		float magnitude = new Vector2(m_animated_sprite.transform.position.x - Repin.inst.fallToTile.tile_data.position.x, 
		                              m_animated_sprite.transform.position.y - Repin.inst.fallToTile.tile_data.position.y).magnitude;
		// The duration is 0.12 s per 0.64 units of distance; for example, a distance of 1.28 gives
		// 2, so the move takes 0.24 s.
		magnitude /= 0.64f;

		Debug.Log(magnitude);

		float start_height = m_animated_sprite.transform.position.z;
		
		Tweener tw = m_animated_sprite.transform.DOMove(new Vector3(Repin.inst.fallToTile.tile_data.position.x, 
			Repin.inst.fallToTile.tile_data.position.y, 
			Repin.inst.fallToTile.z_value), magnitude * 0.12f).SetEase(Ease.Linear).OnComplete(enFallToTile);
	

		setRepinAnimation(RepinFallScaredAltLoop, false);
		LevelManager.instance.fadeOutBlock(Repin.inst.fallToTile);
	}

	/// <summary>
	/// Frame-event handler after the bell prayer. It fades the shadow in, plays the start clip,
	/// nudges the sprite, and walks to the tile named "BigBell", traversing when walkTo succeeds.
	/// </summary>
	public void RepinPrayBellEnded()
	{
		LevelManager.instance.fadeInRepinShadow(0.5f);
		setRepinAnimation(RepinStartAnimation, false);
		m_animated_sprite.transform.position = new Vector3(m_animated_sprite.transform.position.x - 0.18f, 
           m_animated_sprite.transform.position.y - 0.08f, m_animated_sprite.transform.position.z);

		Tile t = LevelManager.instance.getCurrentLevel().tileFromName("BigBell", string.Empty);
		Repin.inst.target = t;

		LevelManager.instance.isWalking = false;
		if(LevelManager.instance.walkTo(t, false, null))
		{
			if(LevelManager.instance.getCurrentLevel().m_path_index != -1)
				LevelManager.instance.getCurrentLevel().m_path_index = -1;//Had to set to -1 to reset correct walk
			Repin.inst.target = t;
			LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().setState(RepinWalk.RepinState.traverse);
		}
	}

	/// <summary>
	/// Frame-event handler that holds the pick-up clip mid-way, with the path idle.
	/// </summary>
	public void RepinPickUpMid()
	{
		LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_path.setState(RepinWalk.RepinState.idle);
		m_animated_sprite.Pause();
	}

	/// <summary>
	/// Frame-event handler at the end of a pick-up. It steps the path index back and clears the
	/// recorded clip, so the next setRepinAnimation call plays even a clip with the same name as
	/// before.
	/// </summary>
	public void repinPickUp()
	{
		LevelManager.instance.getCurrentLevel().m_path_index--;
		LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_path.setState(RepinWalk.RepinState.idle);
		m_current_animation = string.Empty;

		m_path.m_osf_ended = true;
	}

	/// <summary>
	/// Sets the counter to 1 so that repinWarm's increment reaches 2 and picks a warm clip on this
	/// call.
	/// </summary>
	public void repinWarmStart()
	{
		m_warm_state = 1;
		repinWarm();
	}

	/// <summary>
	/// Frame-event handler after standing up from a fall. It makes the fall tile the start tile,
	/// drops the current path and clears the fall, scared, lamp and wolf state. A hurt character
	/// then heads to a shrine if one is found; otherwise the landing tile's target flag chooses
	/// between after-fall handling and the tile's message.
	/// </summary>
	public void repinFallScaredStand()
	{
		Debug.Log("Set new start tile " + Repin.inst.fallToTile.tile_data.tile_index);

		LevelManager.instance.getCurrentLevel().setStartTile(Repin.inst.fallToTile, true);
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
		LevelManager.instance.getCurrentLevel().m_current_path = null;

		m_animated_sprite.transform.position = new Vector3(m_animated_sprite.transform.position.x, m_animated_sprite.transform.position.y, 
			Repin.inst.fallToTile.z_value);
		Repin.inst.scared = false;

		// Cleared only after its z is read above, and before the tile lookups that follow.
		Repin.inst.fallToTile = null;
		Repin.inst.lampHasChange = false;

		Repin.inst.m_wolf = null;
		Repin.inst.repin_walk.dontUpdate = false;

		Tile current_tile = LevelManager.instance.getCurrentLevel().getRepinTile();

		if(Repin.inst.isHurt)
		{
			Tile shrine = LevelManager.instance.walkToClosestTileByName("healShrine");

			if(shrine != null)
			{
				LevelManager.instance.walkTo(shrine, false, null);
				m_path.setState(RepinWalk.RepinState.traverse);
				return;
			}
		}

		if(current_tile.tile_data.target == false)
		{
			if(m_path.handleAfterFall())
			{
				Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
			}
		}
		else 
		{
			m_path.handleTileMessage(current_tile.tile_data.message, current_tile, null);
		}
	}

	public void repinDimension()
	{
		GameObject.FindGameObjectWithTag("endPortal").GetComponent<EndSwitch>().portal_anim.Play("EndPortalClose");
	}

	/// <summary>
	/// Frame-event handler that coughs and, if the landing tile's message names a known fade,
	/// starts that fade and disables the message for 5 s. It reads Repin.inst.fallToTile, so it
	/// must fire before repinFallScaredStand or outOfWater clear it.
	/// </summary>
	public void repinStandSound()
	{
		LevelManager.instance.playSound("cough", null, 0);
		Tile landed_tile = Repin.inst.fallToTile;

		if(landed_tile.tile_data.message.Length > 0 && LevelManager.instance.hasFade(landed_tile.tile_data.message))
		{
			LevelManager.instance.activateFade(landed_tile.tile_data.message, 0);
			
			landed_tile.disableMessage(5.0f);
		}
	}

	/// <summary>
	/// Frame-event handler for landing. Outside darkness, the ground clip plays. In darkness, the
	/// sprite is hidden for a one-second timer tween and then placed one unit above a
	/// "repinInDarkness" tile.
	/// </summary>
	public void repinHitGround()
	{
		if(!Repin.inst.inDarkness)
		{
			setRepinAnimation(RepinFallScaredGround, false);
		}
		else
		{
			Repin.inst.fallToTile = null;
			Repin.inst.repin_walk.dontUpdate = true;
			m_animated_sprite.Sprite.color = new Color(1, 1, 1, 0);
			m_animated_sprite.transform.DOMove(new Vector3(0, 0, 0), 1).SetRelative().OnComplete(delegate() {
				List<Tile> t = LevelManager.instance.getCurrentLevel().tilesFromName("repinInDarkness", false);
				
				int a = -1;
				float distance = 0;
				Block blck = UnityEngine.Object.FindObjectOfType<Block>();
				// Picks the enabled candidate farthest from the block's middle tile; for example,
				// distances 2, 5 and 3 pick the second. At least one tile must be enabled, or a
				// stays -1 and the lookup below fails.
				for(int i = 0; i < t.Count; i++)
				{
					if(t[i].DISABLED)
						continue;
					
					float d = Vector2.Distance(t[i].tile_data.position, blck.mid_tile.tile_data.position);
					
					if(a == -1 || d > distance)
					{
						a = i;
						distance = d;
					}
				}

				LevelManager.instance.getCurrentLevel().setHasRepinTile(t[a]);
				LevelManager.instance.getCurrentLevel().setStartTile(t[a], true);

				m_animated_sprite.transform.position = new Vector3(t[a].tile_data.position.x, t[a].tile_data.position.y +1, 
					m_animated_sprite.transform.position.z);
				
				m_animated_sprite.Sprite.color = new Color(1, 1, 1, 1);
				
				setRepinAnimation("RepinOutOfWaterLoop", false);

			});
		}
	}

	/// <summary>
	/// Frame-event handler after hitting the ground. It re-enables the fall tile. A tile named with
	/// "Hurt" reactivates the heal shrine and switches to hurt walking; if its message contains
	/// "wait", it sets waitForCamera instead of playing the hurt stand clip.
	/// </summary>
	public void repinFallScaredGround()
	{
		Repin.inst.fallToTile.DISABLED = false;
		
		if(Repin.inst.fallToTile.tile_data.name.Contains("Hurt"))
		{
			LevelManager.instance.reActivateHealShrine();
			
			setHurt(true);
			
			if(!Repin.inst.fallToTile.tile_data.message.Contains("wait"))
			{
				setRepinAnimation(RepinHurtStand, false);
			}
			else
			{
				Repin.inst.waitForCamera = true;
			}
		}
		else
		{
			setRepinAnimation(RepinFallScaredStand, false);
		}
	}

	/// <summary>
	/// Frame-event handler that fades out the portal sound and each background track, then loads
	/// the next level from the goal tile.
	/// </summary>
	public void repinSuckedIn()
	{
		LevelManager.instance.fadeOutAllOfSound("lastportal", 2, true);

		foreach(string t in LevelManager.instance.m_background_music)
		{
			LevelManager.instance.fadeOutAllOfSound(t, 1.5f, true);
		}

		LevelManager.instance.nextLevel(LevelManager.instance.getCurrentLevel().m_goal_tile);
	}

	public void portalOpen()
	{
		GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().Play("portalLoop");
	}

	/// <summary>
	/// Sets the path's tween ease to OutSine; slideEnd sets it back to Linear.
	/// </summary>
	public void midSlide()
	{
		m_path.m_tween_ease = Ease.OutSine;
	}

	/// <summary>
	/// Places the sprite 0.64 right of and 0.32 below the current path tile, then starts the fall
	/// the same way repinFallScaredStart does.
	/// </summary>
	public void repinFallDownInJump()
	{
		Tile t = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;

		m_animated_sprite.transform.position = new Vector3(t.tile_data.position.x + 0.64f, 
			t.tile_data.position.y - 0.32f, m_animated_sprite.transform.position.z);

		repinFallScaredStart();
	}

	/// <summary>
	/// Frame-event handler during a jump. If the next path tile is disabled, it plays the fall clip
	/// and sets the fall target to the "blockLadder" tile at index offset (+3, -4) from it, marks
	/// that tile and disables it. Otherwise it only lets blocks move.
	/// </summary>
	public void checkFallDownInJump()
	{
		Tile t = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;

		Block block = LevelManager.instance.hasBlockUpperTile(t, null);

		if(t.DISABLED)
		{
			setRepinAnimation("RepinFallDownInJump", false);
			

			Tile new_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)t.tile_data.tile_index.x + 3, (int)t.tile_data.tile_index.y - 4, string.Empty, "blockLadder");
			Repin.inst.fallToTile = new_tile;


			LevelManager.instance.getCurrentLevel().setHasRepinTile(new_tile);
			LevelManager.instance.getCurrentLevel().setStartTile(new_tile, true);
			
			new_tile.DISABLED = true;
		}
		else
		{
			Block.blockMove = true;
		}
	}

	// Called when a slide ends
	public void slideEnd()
	{
		// suddenStop is read before it is cleared, because only a slide ended by a sudden stop
		// resumes traversal.
		bool m_sudden_stop_tween = Repin.inst.suddenStop;
		
		Repin.inst.slide = false;
		Repin.inst.suddenStop = false;
		Repin.inst.lampHasChange = true;
		m_path.m_tween_ease = Ease.Linear;

		if(m_sudden_stop_tween)
		{
			m_path.resetPause();
			m_path.startTraverse();
		}
	}
	
	/// <summary>
	/// Frame-event handler after turning. On a dark level, it walks to the current underground
	/// waypoint; otherwise handleBasic decides whether to traverse.
	/// </summary>
	public void repinTurned()
	{
		setRepinAnimation("RepinIdle", false);

		if(LevelManager.instance.m_dark_level)
		{
			if(LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().current_underground_wp, false, null))
			{
				m_path.setState(RepinWalk.RepinState.traverse);
			}
		}
		else 
		{
		if(m_path.handleBasic(true, true))
		{
			m_path.setState(RepinWalk.RepinState.traverse);
		}
	}
	}

	public void pause()
	{
		// In scenes whose loaded name contains "coast", the pause event does nothing.
		if(Application.loadedLevelName.Contains("coast"))
		{
			return;
		}
		
		m_animated_sprite.Paused = true;
	}
	#endregion

	/// <summary>
	/// Handles every frame event. Single-word text runs the matching callback, and unknown words
	/// are ignored. "sound:step" plays the step sound of the current tile's material, "sound:X"
	/// plays X and "anim:X" switches to clip X. Later checks run even after a callback has run: an
	/// eventInt of 66 also plays the text as a sound, and a few fixed names are handled at the end.
	/// </summary>
	public void AnimationEventDelegate(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		frame = clip.GetFrame(frameNo);

		String[] parts = frame.eventInfo.Split(':');

		if(parts.Length == 1)
		{
			if(callbacks.ContainsKey(parts[0]))
			{
				callbacks[parts[0]].Invoke();
			}
		}
		else if(parts[0] == "sound")
		{
			// SOUND
			if(parts[1] == "step")
			{
				// For example, a tile with step_sound "grass" plays "step_grass", while "basic"
				// uses the level's basic step sound.
				string stepMaterial = LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.step_sound;
				if(stepMaterial == "basic")
				{
					LevelManager.instance.playSound(LevelManager.instance.basic_step_sound, null, 0);
				}
				else
				{
					LevelManager.instance.playSound("step_" + stepMaterial, null, 0);
				}
			}
			else
			{
				LevelManager.instance.playSound(parts[1], null, 0);
			}
		}
		else if(parts[0] == "anim")
		{
			// ANIMATION PLAY
			setRepinAnimation(parts[1], false);
		}

		// SOUND
		if(frame.eventInfo.Length > 0 && frame.eventInt == 66)
		{
			LevelManager.instance.playSound(frame.eventInfo, null, 0);
		}	

		// These names are not keys in the callbacks table, so they are handled here by direct
		// comparison.
		if(frame.eventInfo == "RepinPrayStartLoop")
		{
			m_animated_sprite.Play(frame.eventInfo);
			return;
		}
		else if(frame.eventInfo == "repinHurtIntoHunch")
		{
			setRepinAnimation(RepinHurtHunch, false);
			return;
		}
		else if(frame.eventInfo == "repinHurtHunch")
		{
			// The end of the hunch clip clears the hurt state and lets the character start again.
			Repin.inst.canStart = true;
			setHurt(false);
			return;
		}
		else if(frame.eventInfo == "hurtStandShort")
		{
			HealingShrine shrine = UnityEngine.Object.FindObjectOfType<HealingShrine>();
			
			if(shrine)
				shrine.postHealed();
			return;
		}
		else if(frame.eventInfo == "repinInvest")
		{
			setRepinAnimation("RepinSuckedIn", false);
			GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().Play("EndportalSmudge");
		}
		else if(frame.eventInfo == "endportalStartGlow")
		{
			GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().Play("EndportalFlickr");
		}
		else if(frame.eventInfo == "endportalSmudge")
		{
			GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().Play("EndportalOpenSpace");
		}
	}

	/// <summary>
	/// Sets the hurt flag and swaps the run clip names used by animateToTile: walking clips while
	/// hurt, normal run clips otherwise.
	/// </summary>
	public void setHurt(bool a_hurt)
	{
		Repin.inst.isHurt = a_hurt;
		if(a_hurt == true)
		{
			RunUpAnimation = "WalkUpHurt";
			RunDownAnimation = "WalkDownHurt";

		}
		else
		{
			RunUpAnimation = "RunUp";
			RunDownAnimation = "RunDown";
		}
	}

	#region WATER FUNCTIONS

	/// <summary>
	/// Frame-event handler on leaving water. It resets like repinFallScaredStand, then swims on or
	/// handles the tile's message, and always moves the index forward by one and traverses.
	/// </summary>
	public void outOfWater()
	{
		Debug.Log("Set new start tile " + Repin.inst.fallToTile.tile_data.tile_index);
		
		LevelManager.instance.getCurrentLevel().setStartTile(Repin.inst.fallToTile, true);
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
		LevelManager.instance.getCurrentLevel().m_current_path = null;
		
		m_animated_sprite.transform.position = new Vector3(m_animated_sprite.transform.position.x, m_animated_sprite.transform.position.y, 
			Repin.inst.fallToTile.z_value);
		Repin.inst.scared = false;
		
		Repin.inst.fallToTile = null;
		Repin.inst.lampHasChange = false;
		
		Repin.inst.m_wolf = null;
		Repin.inst.repin_walk.dontUpdate = false;
		
		Tile current_tile = LevelManager.instance.getCurrentLevel().getRepinTile();
		
		if(current_tile.tile_data.target == false)
		{
			m_path.handleAfterFall();
			setRepinAnimation("RepinSwim", false);
			LevelManager.instance.playSound("swim", null, 0f);
		}
		else 
		{
			m_path.handleTileMessage(current_tile.tile_data.message, current_tile, null);
		}
		
		// Runs after both branches, so traversal always starts here whatever handleAfterFall
		// returned.
		LevelManager.instance.getCurrentLevel().m_path_index++;
		m_path.setState(RepinWalk.RepinState.traverse);
		m_path.traverse(false);
	}

	/// <summary>
	/// Hides the splash animator's own sprite, plays the out-of-water clip and shows the character.
	/// Each child sprite of the "Splash" object then scales to 1 and fades to zero alpha over 1 s,
	/// each starting 0.2 s after the one before it; for example, child 2 starts at 0.4 s.
	/// </summary>
	public void waterSplash()
	{
		GameObject tt = GameObject.Find("Splash");

		
		tk2dSpriteAnimator ts = tt.GetComponent<tk2dSpriteAnimator>();
		ts.Sprite.color = new Color(1,1,1,0f);
		setRepinAnimation("RepinOutOfWater", false);
		m_animated_sprite.Sprite.color = new Color(1,1,1,1);
		 


		tk2dSprite[] components = tt.gameObject.GetComponentsInChildren<tk2dSprite>();

		for(int i = 0; i < components.Length; i++)
		{
			tk2dSprite sprt = components[i];
			sprt.transform.DOScale(new Vector3(1,1,1), 1).SetEase(Ease.Linear).SetDelay(i * 0.2f).OnStart(delegate() {
						// Each child's colour is set only when its delayed tween actually starts.
						sprt.color = LevelManager.spriteColor(sprt, false);
					});

			DOTween.To(() => (Color)sprt.color, x => sprt.color = x, new Color(1, 1, 1, 0), 1).SetEase(Ease.Linear).SetDelay(i * 0.2f);
		}
	}

	/// <summary>
	/// Runs when the fall tween ends. A "swim" tile hides the character, plays the splash clip and
	/// sound, and calls waterSplash after a 3 s timer tween. Any other tile plays the hit-ground
	/// clip, whose event reaches repinHitGround.
	/// </summary>
	public void enFallToTile()
	{
		if(Repin.inst.fallToTile.tile_data.message.Contains("swim"))
		{
			m_animated_sprite.Sprite.color = new Color(1,1,1,0f);
			GameObject tt = GameObject.Find("Splash");

			tk2dSpriteAnimator ts = tt.GetComponent<tk2dSpriteAnimator>();
			
			ts.Sprite.color = new Color(1,1,1,1f);
			ts.Play("WaterSplash");
			
			LevelManager.instance.playSound("splash_1", null, 0f);
			
			
			m_animated_sprite.transform.DOMove(new Vector3(0, 0, 0), 3).SetRelative().OnComplete(delegate () {
				waterSplash();
			});
		}
		else{
			setRepinAnimation("RepinHitGround", false);
		}
	}

	#endregion
	
	/// <summary>
	/// Raises the warm counter, and on reaching 2 resets it and plays one warm clip at random.
	/// Random.Range with int bounds excludes the upper value, so 1, 2 and 3 each choose one of the
	/// three clips.
	/// </summary>
	private void repinWarm()
	{
		m_warm_state++;
		
		if(m_warm_state == 2)
		{
			m_warm_state = 0;
			
			int random_select = UnityEngine.Random.Range(1, 4);
			
			if(random_select == 1)
			{
				setRepinAnimation(RepinWarmArms, false);
			}
			else if(random_select == 2)
			{
				setRepinAnimation(RepinWarmHands, false);
			}
			else if(random_select > 2)
			{
				setRepinAnimation(RepinWarmHandsAlt, false);
			}
		}
	}
}

/*
 * Moves the character along a tile path with a two-state machine, idle and traverse, and reacts to
 * the tiles it passes. update runs every frame: it waits while OSF playback, the pick-up
 * animation, a fall or a timed pause is active. In idle it turns flags on the shared Repin
 * singleton (endedBlock, lampHasChange, the end of OSF, a queued bell target) into a new path
 * through LevelManager. In traverse it starts a fresh path, meaning one whose m_path_index is
 * still -1. traverse then advances one tile per call and starts a DOTween move whose OnComplete
 * calls traverse again, so a walk is a chain of tweens that endTraverse or resetTraverseData ends.
 * The path and its index live on the current level and are shared with LevelManager.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Overrides the path hooks of RepinPathBase; m_animation, next_target and m_osf_ended are
/// inherited, since they are not declared here.
/// </summary>
public class RepinPathAct3 : RepinPathBase 
{
	/// <summary>
	/// The tween moving the sprite to the next tile; it is killed by resetTraverseData and
	/// startTraverse, so no stale OnComplete keeps advancing the path.
	/// </summary>
	public Tweener m_traverse_tween = null;
	/// <summary>
	/// Current state; it changes only through setState.
	/// </summary>
	public RepinWalk.RepinState m_state = RepinWalk.RepinState.idle;
	/// <summary>
	/// Holds the state that was active before the latest setState call.
	/// </summary>
	public RepinWalk.RepinState m_last_state = RepinWalk.RepinState.idle;
	/// <summary>
	/// Set back to zero on every setState call.
	/// </summary>
	private float m_idle_timer = 0.0f;
	private bool m_investigated = false;
	private string m_qued_event = string.Empty;
	/// <summary>
	/// Tile offset written by checkForceDirection, as (1, 0) for "scare_right"; forceDirection
	/// reads it and traverse clears it on its next step.
	/// </summary>
	private Vector2 force_direction = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Holds -1 when no pause is running, otherwise the duration in seconds set by pause; update
	/// counts down only positive values.
	/// </summary>
	private float m_pause_time = -1.0f;
	/// <summary>
	/// Seconds elapsed in the current pause; pause sets it to 0 and update adds Time.deltaTime each
	/// frame.
	/// </summary>
	private float m_pause_current = -1.0f;
	/// <summary>
	/// Decides whether handleAfterPause runs when the pause ends; the church animation passes
	/// false, so nothing resumes the walk afterwards.
	/// </summary>
	private bool m_pause_traverse = true;

	public override RepinWalk.RepinState getState()
	{
		return m_state;
	}

	/// <summary>
	/// Runs on every call, even when the state stays the same, so the idle timer and the
	/// investigation flag always restart.
	/// </summary>
	public override void setState(RepinWalk.RepinState a_state)
	{
		m_investigated = false;
		m_idle_timer = 0.0f;

		m_last_state = m_state;
		m_state = a_state;
	}

	public override void update()
	{
		// While OSF plays, m_osf_ended stays true. On the first frame after OSF stops it is still
		// true from the previous frame, which is what triggers the replan in the idle branch
		// below.
		if (LevelManager.instance.isOsfPlaying() || m_animation.currentAnimation() == m_animation.RepinPickUp)
		{
			m_osf_ended = LevelManager.instance.isOsfPlaying();
			return;
		}

		// A fall started by fallToTile sets this field, and all pathing waits until it is cleared
		// again.
		if (Repin.inst.fallToTile != null)
		{
			return;
		}

		// Each frame of a pause returns early, so no state logic runs until the full duration has
		// passed.
		if (m_pause_time > 0.0f)
		{
			if (m_pause_time == -2.0f)
			{
				return;
			}

			m_pause_current += Time.deltaTime;
			if (m_pause_current >= m_pause_time)
			{
				// Puts both fields back to -1 so the next frame skips this block.
				m_pause_time = -1.0f;
				m_pause_current = -1.0f;

				if (m_pause_traverse)
				{
					handleAfterPause();
				}
			}
			return;
		}

		if (m_state == RepinWalk.RepinState.idle)
		{
			// A block move ended and Repin is not on a target tile: it replans. If it stands
			// inside an illumination area, it walks to that area's mid tile instead, which
			// overrides any path handleChangeOnTraverse just set.
			if (Repin.inst.endedBlock && !LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
			{
				handleChangeOnTraverse();
				Repin.inst.endedBlock = false;
				if (Repin.inst.withinIllumination != null &&
					LevelManager.instance.walkTo(Repin.inst.withinIllumination.mid_tile, false))
				{
					setState(RepinWalk.RepinState.traverse);
				}
			}
			// A block move ended while Repin stands on a target tile: it heads for the level's
			// goal. The flag is cleared whether or not a path was found.
			if (Repin.inst.endedBlock && LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
			{
				if (LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true))
				{
					setState(RepinWalk.RepinState.traverse);
				}
				Repin.inst.endedBlock = false;
			}
			else if (Repin.inst.endedBlock)
			{
				Repin.inst.endedBlock = false;
			}

			// A lamp change replans only when canUpdatePath allows it (no wolf, not scared, not on
			// a target) and canStart is set. The sprite is unpaused first so the walk can animate.
			if (Repin.inst.lampHasChange && canUpdatePath() && Repin.inst.canStart)
			{
				m_animation.m_animated_sprite.Paused = false;
				handleChangeOnTraverse();
				Repin.inst.lampHasChange = false;
			}
			else if (Repin.inst.lampHasChange &&
				LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.message.Contains("fallDown"))
			{
				// The fallDown message is also the name of the tile to fall to.
				Tile nextTile = LevelManager.instance.getCurrentLevel().tileFromName(LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.message);
				if (nextTile != null)
				{
					if (LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
					{
						// On a target tile the sprite is turned to face left with x scale -1 and
						// faded in before the fall.
						m_animation.m_animated_sprite.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
						m_animation.fadeIn(0.5f);
					}
					fallToTile(nextTile, LevelManager.instance.getCurrentLevel().getRepinTile());
				}
			}

			// First idle frame after OSF ends. The path is cleared, and handleAfterOSF either
			// finds a walk or lets the current tile's message decide the pose.
			if (m_osf_ended == true)
			{
				resetTraverseData();
				if (handleAfterOSF())
				{
					setState(RepinWalk.RepinState.traverse);
				}
				m_osf_ended = false;
			}

			// A bell target set on the base class takes priority and is consumed by
			// handleBellCall.
			if (next_target != null)
			{
				handleBellCall();
			}
		}
		else if (m_state == RepinWalk.RepinState.traverse)
		{
			// A fresh path: it exists, has entries and has not begun, because m_path_index is
			// still -1. It is only started while the animation is unpaused and no block is moving.
			if (m_animation.m_paused == false && Repin.inst.block_is_moving == false &&
				LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_current_path.Count > 0 && 
				LevelManager.instance.getCurrentLevel().m_path_index == -1)
			{
				if (next_target != null)
				{
					handleBellCall();
					return;
				}
				// The last node of the path becomes Repin's target, which traverse compares by
				// index to detect arrival.
				Repin.inst.target = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner;
				Repin.inst.endedBlock = false;
				LevelManager.instance.stopAllOfSound("fire");
				Debug.Log("Starting traverse " + m_animation.currentAnimation() + " " + LevelManager.instance.getCurrentLevel().m_current_path.Count);
				Debug.Log(Repin.inst.lampHasChange);
				if (m_animation.isStarting())
				{
					m_animation.setRepinAnimation(m_animation.IdleAnimation);
				}

				// Ladder start: either already climbing, or the first two path tiles are both
				// ladders. Reading entry [1] requires the path to hold at least two nodes.
				if (m_animation.isClimbing() || (LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.ladder &&
					LevelManager.instance.getCurrentLevel().m_current_path[1].owner.tile_data.ladder))
				{
					m_animation.m_animated_sprite.Paused = false;
					bool animated = m_animation.animateToTile(LevelManager.instance.getCurrentLevel().m_current_path[0].owner,
						ref LevelManager.instance.getCurrentLevel().m_current_path[1].owner);
					traverse();
				}
				else if (Repin.inst.isHurt && 
					LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.name.Contains("Hurt"))
				{
					traverse();
				}
				else if (!LevelManager.instance.getCurrentLevel().m_current_path[0].owner.visited &&
					LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.unlockDoor.Length > 0 &&
					!LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.single_linked)
				{
					LevelManager.instance.openDoorSwitch(LevelManager.instance.getCurrentLevel().m_current_path[0].owner, true);
					Debug.Log("Pausing");
					pause(1.0f);
				}
				else
				{
					// Passes null as the from-tile, so animateToTile gets no previous tile to work
					// from.
					m_animation.animateToTile(null, ref LevelManager.instance.getCurrentLevel().m_current_path[1].owner);
				}
				Debug.Log("Starting traverse " + m_animation.currentAnimation());
			}
			else if (Repin.inst.isWaiting == true)
			{
				if (LevelManager.instance.withinCamera(new Vector2(m_animation.m_animated_sprite.transform.position.x, m_animation.m_animated_sprite.transform.position.y)))
				{
					Debug.Log("Waiting");
					Repin.inst.isWaiting = false;
					startTraverse();
				}
			}

			// Standing on a block's ladder: the path is dropped, the sprite pauses, and it is
			// locked to the held block's object so it moves with the block.
			if (Repin.inst.onBlockLadder)
			{
				resetTraverseData();
				m_animation.m_animated_sprite.Pause();
				LevelManager.instance.lockRepinToObject(m_animation.m_animated_sprite.gameObject, Repin.inst.hasBlock.gameObject);
				return;
			}
		}
	}

	/// <summary>
	/// Tries the closest goal first, then the current Repin target, then handleBasic with a direct
	/// path. Any success switches to traverse.
	/// </summary>
	public override void handleChangeOnTraverse()
	{
		resetTraverseData();
		Tile closestTarget = LevelManager.instance.getCurrentLevel().getClosestGoal(null, true);
		if (LevelManager.instance.walkTo(closestTarget, true))
		{
			setState(RepinWalk.RepinState.traverse);
		}
		else if (!LevelManager.instance.walkTo(Repin.inst.target))
		{
			if (handleBasic(true))
			{
				setState(RepinWalk.RepinState.traverse);
			}
		}
		else
		{
			setState(RepinWalk.RepinState.traverse);
		}
	}

	public override bool handleOnInvestigate()
	{
		// A null list means there is nothing to investigate here, so no walk is attempted.
		List<Tile> investigationOptions = LevelManager.instance.getCurrentLevel().setBridgeTilesDisabled(false, new Vector2(m_animation.m_animated_sprite.transform.position.x,
			m_animation.m_animated_sprite.transform.position.y));
		if (investigationOptions == null)
		{
			return false;
		}

		bool walkTo = false;
		// A linked target is preferred; an explorable tile is the fallback.
		Tile linkedTile = LevelManager.instance.walkToClosestLinkedTarget(true, true, true);
		if (linkedTile != null)
		{
			walkTo = LevelManager.instance.walkTo(linkedTile, true);
		}
		else
		{
			walkTo = LevelManager.instance.walkToExplorable();
		}

		if (walkTo)
		{
			setState(RepinWalk.RepinState.traverse);
			return true;
		}

		return false;
	}
	/// <summary>
	/// The first walkTo tests whether the bell target can be reached. resetTraverseData then clears
	/// that path, so walkTo is called again to rebuild it. next_target is cleared on both outcomes,
	/// so each bell is handled once.
	/// </summary>
	public override bool handleBellCall()
	{
		if (LevelManager.instance.walkTo(next_target))
		{
			resetTraverseData();
			LevelManager.instance.walkTo(next_target);
			setState(RepinWalk.RepinState.traverse);
			next_target = null;
			return true;
		}

		next_target = null;
		return false;
	}

	/// <summary>
	/// Falls back from the closest target to a linked target to an explorable tile. Only when all
	/// three fail does it go idle and return false. It does not change the state on success.
	/// </summary>
	public override bool handleAfterFall()
	{
		if (!LevelManager.instance.walkToClosestTarget())
		{
			Tile linkedTarget = LevelManager.instance.walkToClosestLinkedTarget(true, true, true);
			if (linkedTarget == null)
			{
				if (!LevelManager.instance.walkToExplorable(0))
				{
					setIdle(null, null);
					return false;
				}
			}
			else
			{
				LevelManager.instance.walkTo(linkedTarget, true);
			}
		}

		return true;
	}

	/// <summary>
	/// scared is set before the search so Repin stays scared when no lamp is found.
	/// resetTraverseData clears it, which is why it is set again once a walk to the lamp starts.
	/// </summary>
	public override bool handleOnDark()
	{
		Repin.inst.scared = true;
		Tile closestLamp = LevelManager.instance.getCurrentLevel().closestLightTile();
		if (closestLamp != null)
		{
			resetTraverseData();
			if (LevelManager.instance.walkTo(closestLamp))
			{
				Repin.inst.scared = true;
				setState(RepinWalk.RepinState.traverse);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Plans with a non-direct path. When no walk is found, the message of the tile Repin stands on
	/// chooses a pose, for example warming at a fire.
	/// </summary>
	public override bool handleAfterOSF()
	{
		bool walkTo = handleBasic(false);
		if (!walkTo)
		{
			Tile repinTile = LevelManager.instance.getCurrentLevel().getRepinTile();
			handleTileMessage(repinTile.tile_data.message, repinTile, null);
		}

		return walkTo;
	}

	/// <summary>
	/// Order of preference: a linked target, then the closest target, then an explorable tile. When
	/// a linked target exists it returns true without checking walkTo's result.
	/// </summary>
	public override bool handleBasic(bool a_directh_path = true, bool a_linked_target_direct = true)
	{
		Tile linkedTarget = LevelManager.instance.walkToClosestLinkedTarget(true, true, true);
		if (linkedTarget != null)
		{
			LevelManager.instance.walkTo(linkedTarget, true);
			return true;
		}
		else if (LevelManager.instance.walkToClosestTarget(0, a_directh_path))
		{
			return true;
		}
		else
		{
			return LevelManager.instance.walkToExplorable();
		}
	}
	/// <summary>
	/// The linked target is looked up before the bell check, yet a queued bell still wins. With
	/// neither, traverse resumes at the same m_path_index, because the pause returned before the
	/// index was advanced.
	/// </summary>
	public override void handleAfterPause()
	{
		Tile linkedTarget = LevelManager.instance.walkToClosestLinkedTarget(false, true, true);
		if (next_target != null)
		{
			handleBellCall();
		}
		else if (linkedTarget != null)
		{
			Debug.Log("Walk through linking targets");
			resetTraverseData();
			LevelManager.instance.walkTo(linkedTarget, true);
			setState(RepinWalk.RepinState.traverse);
		}
		else
		{
			Debug.Log("Keep same traverse after pause");
			traverse();
		}
	}

	/// <summary>
	/// The sprite flips when falling from a tile whose name contains "Right". Setting
	/// Repin.inst.fallToTile makes update wait until the fall finishes.
	/// </summary>
	public override void fallToTile(Tile a_tile, Tile a_from_tile = null, string a_force_direction = "", string a_animation_override = "", bool a_fall_direct = false)
	{
		resetRepinColor();
		if (a_from_tile != null && a_from_tile.tile_data.name.Contains("Right"))
		{
			m_animation.m_animated_sprite.transform.localScale = new Vector3(-m_animation.m_animated_sprite.transform.localScale.x, 1.0f, 1.0f);
		}

		// z shifts by -5, or by -100 when the tile fallen from is disabled by a lamp.
		float zOffset = -5.0f;
		if (a_from_tile.disabledByLamp != null)
		{
			zOffset = -100.0f;
		}

		m_animation.m_animated_sprite.transform.position = new Vector3(m_animation.m_animated_sprite.transform.position.x, m_animation.m_animated_sprite.transform.position.y, 
			m_animation.m_animated_sprite.transform.position.z + zOffset);
		Tile nextTile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_tile.tile_data.tile_index.x + 1, (int)a_tile.tile_data.tile_index.y, "");
		Repin.inst.fallToTile = a_tile;
		LevelManager.instance.playSound("repinfall");
		m_animation.setRepinAnimation(m_animation.RepinFallScaredStart);
		// The landing tile becomes both Repin's tile and the start tile, so the next plan starts
		// from it.
		LevelManager.instance.getCurrentLevel().setHasRepinTile(a_tile);
		LevelManager.instance.getCurrentLevel().setStartTile(a_tile, true);
	}

	/// <summary>
	/// Clears only the path and its index. Unlike resetTraverseData, it leaves the tween and the
	/// scared flag alone.
	/// </summary>
	public void cancelClimb()
	{
		LevelManager.instance.getCurrentLevel().m_current_path = null;
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
	}

	/// <summary>
	/// Nulls the shared path and resets the index to -1. It kills the tween; DOTween's Kill does
	/// not run OnComplete by default, so callbackTraverse no longer advances the walk. It also
	/// clears scared.
	/// </summary>
	public override void resetTraverseData()
	{
		LevelManager.instance.getCurrentLevel().m_current_path = null;
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
		if (m_traverse_tween != null)
		{
			m_traverse_tween.Kill();
		}
		m_traverse_tween = null;
		Repin.inst.scared = false;
	}

	public override bool handleTileMessage(string a_message, Tile a_current_tile, Tile a_last_tile)
	{
		// Fire, fallDown and pray messages first try to walk to an explorable tile; only if that
		// fails does Repin stay and pose here.
		if (a_message == "fireLeft" || a_message == "fireRight" || 
			a_message.Contains("fallDown") || a_message == "RepinPrayLoop")
		{
			if (!LevelManager.instance.walkToExplorable(5))
			{
				LevelManager.instance.playSound("fire");
				if (a_message == "RepinPrayLoop")
				{
					m_animation.setRepinAnimation("RepinInvestOneHand");
				}
				else
				{
					m_animation.setRepinAnimation(m_animation.RepinWarmStart);
				}

				// fireLeft and fallDown face right with scale 1; every other handled message faces
				// left with -1.
				if (a_message == "fireLeft" || a_message.Contains("fallDown") || 
					a_message == "RepinInvestOneHand")
				{
					m_animation.m_animated_sprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
				else
				{
					m_animation.m_animated_sprite.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
				}
				setState(RepinWalk.RepinState.idle);
			}
			else
			{
				Debug.Log("Found explorable");
				setState(RepinWalk.RepinState.traverse);
			}
		}

		// Returns true for every message, handled or not.
		return true;
	}

	/// <summary>
	/// Moves the sprite to the tile's position and z_value with no animation, after dropping any
	/// path.
	/// </summary>
	public override void transportToTile(Tile a_to_tile)
	{
		resetTraverseData();
		LevelManager.instance.getCurrentLevel().setHasRepinTile(a_to_tile);
		m_animation.m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, a_to_tile.z_value);
	}

	/// <summary>
	/// With both tiles known, the front or back idle is chosen from the direction of travel;
	/// otherwise the back idle is used.
	/// </summary>
	public override void setIdle(Tile a_current_tile, Tile a_last_tile, bool a_scared = false)
	{
		if (a_current_tile != null && a_last_tile != null)
		{
			m_animation.setDirectionAnimation(a_current_tile, m_animation.IdleAnimation, m_animation.IdleBackAnimation, 
				null, false, a_last_tile);
		}
		else
		{
			m_animation.setRepinAnimation(m_animation.IdleBackAnimation);
		}
		setState(RepinWalk.RepinState.idle);
	}

	/// <summary>
	/// Runs when a walk stops, either because it reached the end or because it was cut short. Path
	/// entries are read before resetTraverseData nulls the path. The entry at m_path_index - 1 is
	/// read only when m_path_index is at least 1.
	/// </summary>
	public override void endTraverse(Tile a_tile = null)
	{
		Tile repinTile = LevelManager.instance.getCurrentLevel().getRepinTile();
		Tile lastTile = null;
		if (LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_current_path.Count > 0 &&
			LevelManager.instance.getCurrentLevel().m_path_index > 0)
		{
			lastTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner;
		}
		// Indexes the path directly, so it needs m_current_path non-null and m_path_index in
		// range. Callers here reach it from traverse while a path is active.
		Tile currentTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		resetTraverseData();
		// Arriving on a goal that unlocks no door disables the goal tiles that share its name.
		if (currentTile.tile_data.goal && currentTile.tile_data.unlockDoor.Length == 0)
		{
			LevelManager.instance.getCurrentLevel().disableGoalTiles(currentTile.tile_data.name);
		}
		// The block shrine is marked disabled and visited, and the BlockShrine object found by tag
		// is told Repin is there.
		if (currentTile.tile_data.name == "blockShrine")
		{
			currentTile.DISABLED = true;
			currentTile.visited = true;
			GameObject.FindGameObjectWithTag("blockShrine").GetComponent<BlockShrine>().atShrine = true;
		}
		if (repinTile.tile_data.message.Length > 0 && repinTile.tile_data.message.Contains("fallDown") &&
			repinTile.tile_data.target)
		{
			handleTileMessage(repinTile.tile_data.message, repinTile, lastTile);
		}
		else if (repinTile.tile_data.message.Length > 0 && !repinTile.tile_data.message.Contains("fallDown") &&
			!repinTile.tile_data.ladder && !repinTile.tile_data.message.Contains("setName"))
		{
			handleTileMessage(repinTile.tile_data.message, repinTile, lastTile);
			if (repinTile.isTimedSwitch())
			{
				LevelManager.instance.openDoorSwitch(repinTile, false);
			}
			if (repinTile.tile_data.unlockDoor.Length > 0 && !repinTile.visited)
			{
				LevelManager.instance.openDoorSwitch(repinTile, true);
			}

			if (repinTile.tile_data.target)
			{
				int length = LevelManager.instance.getCurrentLevel().lengthToTile(LevelManager.instance.getCurrentLevel().m_goal_tile, true, repinTile);
				if (length > 0 && length <= 5)
				{
					LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true);
					setState(RepinWalk.RepinState.traverse);
				}
				m_investigated = true;
			}
		}
		else if (repinTile.tile_data.goal && repinTile.tile_data.unlockDoor.Length > 0)
		{
			if (repinTile.tile_data.name.Contains("secret_goal"))
			{
				Save.SetInt(repinTile.tile_data.name, 1);
				LevelManager.instance.saveLevelState();
			}
			m_animation.setDirectionAnimation(repinTile, m_animation.IdleAnimation, m_animation.IdleBackAnimation, 
				null, false, lastTile);
			LevelManager.instance.nextLevel(a_tile);
		}
		else
		{
			// Hurt Repin at the heal shrine stops and plays the hunch animation, and canStart is
			// cleared.
			if (currentTile.tile_data.name == "healShrine" && Repin.inst.isHurt)
			{
				Repin.inst.canStart = false;
				m_animation.setRepinAnimation(m_animation.RepinHurtIntoHunch);
				setState(RepinWalk.RepinState.idle);
				return;
			}

			// handleBasic plans the next walk. On success the state stays traverse, and the
			// m_path_index of -1 left by resetTraverseData is what update's traverse branch looks
			// for. On failure, or while a block moves, Repin stops.
			if (!handleBasic() || Repin.inst.block_is_moving)
			{
				Debug.Log("Set inactive state");
				// On flat ground it plays a directional idle; on a ladder, or while climbing, it
				// freezes the sprite and stops the ladder sound.
				if (!currentTile.tile_data.ladder && !m_animation.isClimbing())
				{
					setIdle(currentTile, lastTile);
				}
				else
				{
					if (m_animation.isClimbing())
					{
						LevelManager.instance.stopAllOfSound("ladder");
					}
					m_animation.m_animated_sprite.Pause();
					setState(RepinWalk.RepinState.idle);
				}
			}
		}
	}

	public bool canWalkTile(Tile a_tile, Tile a_last_tile)
	{
		// A lamp-disabled tile that is not stuck to anything is blocked only when entered from a
		// tile that is not lamp-disabled, so movement within a lamp-disabled stretch continues.
		if (a_tile.disabledByLamp && a_tile.stuckTo == null)
		{
			Debug.Log("Disabled by lamp " + a_tile.tile_data.tile_index);
			if (!a_last_tile.disabledByLamp)
			{
				return false;
			}
		}
		else if (LevelManager.instance.getCurrentLevel().checkDisable(a_tile))
		{
			return false;
		}

		// A closed gate stops the step and sets at_gate; traverse clears that flag at the start of
		// each step.
		if (a_tile.tile_data.gate_door && !a_tile.gate_open)
		{
			Repin.inst.at_gate = true;
			Debug.Log("At gate");
			return false;
		}
		else if (a_tile.tile_data.gate_door && a_tile.gate_open && a_tile.m_door_switch_interface.triggers[0].tile_data.single_linked &&
			!a_tile.visited)
		{
			Repin.inst.at_gate = true;
			Debug.Log("Open Gate");
			GameObject[] fences = GameObject.FindGameObjectsWithTag("fence");
			GameObject closeFence = null;
			a_tile.visited = true;
			float distance = 0;
			for (int i = 0; i < fences.Length; ++i)
			{
				float distx = a_tile.tile_data.position.x - fences[i].transform.position.x;
				float disty = a_tile.tile_data.position.y - fences[i].transform.position.y;

				float dist = Mathf.Sqrt((distx * distx) + (disty * disty));
				if (dist < distance || closeFence == null)
				{
					distance = dist;
					closeFence = fences[i];
				}
			}
			if (closeFence != null)
			{
				closeFence.GetComponent<Fence>().play();
			}

			return true;
		}

		return true;
	}

	/// <summary>
	/// Starting a pause resets the elapsed time to 0; update then handles the countdown.
	/// </summary>
	public override void pause(float a_time = -2.0f, bool a_traverse = true)
	{
		m_pause_traverse = a_traverse;
		m_pause_time = a_time;
		m_pause_current = 0.0f;
	}

	/// <summary>
	/// Only the "scare_right" message forces a direction, and only one step to the right.
	/// </summary>
	public bool checkForceDirection(Tile a_tile)
	{
		if (a_tile.tile_data.message.Length > 0 && a_tile.tile_data.message == "scare_right")
		{
			force_direction = new Vector2(1.0f, 0.0f);
			return true;
		}

		return false;
	}

	public bool checkEvent(Tile a_tile, Tile a_last_tile)
	{
		// A single-linked, unvisited tile that unlocks a closed gate plays its optional script,
		// opens the gate and idles. The true result makes traverse redirect to the goal.
		Tile gateToUnlock = LevelManager.instance.getCurrentLevel().tileFromName(a_tile.tile_data.unlockDoor);
		if (gateToUnlock != null && a_tile.tile_data.unlockDoor.Length > 0 && 
			!gateToUnlock.gate_open && a_tile.tile_data.single_linked && !a_tile.visited)
		{
			if (a_tile.tile_data.item.Length > 0)
			{
				LevelManager.instance.playScript(a_tile.tile_data.item);
			}
			a_tile.visited = true;
			LevelManager.instance.openDoorSwitch(a_tile, true);
			setIdle(a_tile, a_last_tile);
			return true;
		}

		// Drawers
		if (a_last_tile.tile_data.message.Contains("drawer") || a_last_tile.tile_data.message.Contains("letter") ||
			a_last_tile.tile_data.message.Contains("Shoe"))
		{
			// Each drawer, letter or shoe tile fires once. The wife trigger adds a 6-second quit
			// timer and advances its waypoint.
			if (a_last_tile.visited == false)
			{
				float quitTimer = 0.0f;
				if (a_last_tile.tile_data.name == "wifeTrigger")
				{
					quitTimer = 6.0f;
					WifeTrigger triggers =  GameObject.FindObjectOfType<WifeTrigger>().GetComponent<WifeTrigger>();
					triggers.nextWaypoint();
				}

				// Items and the locket key play the pick-up animation, which update waits on; an
				// item's object fades out over 1.8 seconds.
				if (a_last_tile.tile_data.item.Length > 0 || a_last_tile.tile_data.message == "drawerLocketKey")
				{
					m_animation.setRepinAnimation(m_animation.RepinPickUp);
					if (a_last_tile.tile_data.item.Length > 0)
					{
						a_last_tile.fadeOutObject(1.8f);
					}
				}
				else
				{
					setIdle(a_tile, a_last_tile);
				}
				a_last_tile.visited = true;
				LevelManager.instance.playScript(a_last_tile.tile_data.message, true, quitTimer);
				return true;
			}
		}
		else if (a_last_tile.tile_data.message == "piano")
		{
			// The piano sound plays on every pass and does not stop the walk.
			LevelManager.instance.playSound("piano");
		}

		return false;
	}

	/// <summary>
	/// Replanning is allowed only when no wolf is active, Repin is not scared and is not standing
	/// on a target tile.
	/// </summary>
	public bool canUpdatePath()
	{
		if (Repin.inst.m_wolf == null && !Repin.inst.scared &&
			!LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Called by traverse on each step so that block or lamp changes replan mid-walk; a finished
	/// block move is checked before a lamp change.
	/// </summary>
	public override bool hasTraverseChanged()
	{
		if (Repin.inst.endedBlock && canUpdatePath())
		{
			handleChangeOnTraverse();
			Repin.inst.endedBlock = false;
			return true;
		}
		else if (Repin.inst.lampHasChange && canUpdatePath())
		{
			handleChangeOnTraverse();
			Repin.inst.lampHasChange = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Kills any running tween first so two OnComplete chains never advance the same path.
	/// </summary>
	public override bool startTraverse()
	{
		if (m_traverse_tween != null)
		{
			Debug.Log("Already have active traverse");
			m_traverse_tween.Kill();
		}

		traverse();
		return true;
	}

	/// <summary>
	/// Takes one step: it checks end, interrupt and message conditions for the tile reached, then
	/// advances m_path_index and tweens to the next tile. Early returns stop the chain until
	/// something calls traverse again.
	/// </summary>
	public override void traverse(bool a_restart = false)
	{
		// Cleared each step; canWalkTile sets it again when a gate is reached.
		Repin.inst.at_gate = false;

		Tile nextTile = null;
		if (LevelManager.instance.getCurrentLevel().m_path_index > -1 && LevelManager.instance.getCurrentLevel().m_path_index < LevelManager.instance.getCurrentLevel().m_current_path.Count)
		{
			nextTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		}

		// Next target
		if (next_target != null && !m_animation.isClimbing() && m_animation.canInteruptAnimation() && nextTile != null &&
			nextTile.tile_data.unlockDoor.Length == 0 && handleBellCall())
		{
			return;
		}

		if (Repin.inst.door_closed != null)
		{
			// A closed door still ahead on the path forces a replan. With m_path_index 3, a door
			// at index 2 is ignored because 2 > 2 is false, while a door at index 5 triggers a
			// replan.
			float indexOfCurrent = LevelManager.instance.getCurrentLevel().hasPathTile(Repin.inst.door_closed);
			if  (indexOfCurrent > -1.0f && indexOfCurrent > (LevelManager.instance.getCurrentLevel().m_path_index - 1))
			{
				Repin.inst.door_closed = null;
				resetTraverseData();
				if (!handleBasic())
				{
					resetTraverseData();
					setIdle(null, null);
					setState(RepinWalk.RepinState.idle);
				}
				return;
			}
			Repin.inst.door_closed = null;
		}

		if (LevelManager.instance.getCurrentLevel().m_current_path == null)
		{
			return;
		}

		// A path that has not started begins at its first node.
		if (LevelManager.instance.getCurrentLevel().m_path_index == -1)
		{
			LevelManager.instance.getCurrentLevel().m_path_index = 0;
		}

		if (LevelManager.instance.getCurrentLevel().m_current_path.Count >= LevelManager.instance.getCurrentLevel().m_path_index)
		{
			LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
		}

		// In lit levels, scared ends on a tile not disabled by a lamp, unless a scared run
		// animation is playing.
		if (LevelManager.instance.m_dark_level == false && LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.disabledByLamp == null &&
			(m_animation.isAnimation(m_animation.RepinRunScaredUp) == false && m_animation.isAnimation(m_animation.RepinRunScaredDown) == false))
		{
			Repin.inst.scared = false;
		}

		// Last tile in list
		if (LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.tile_data.target &&
			Repin.inst.target.index == LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.index)
		{
			endTraverse();
			return;
		}
		else
		{
			// Reaching the last index ends the walk; with Count 4 that is index 3, and the last
			// tile is passed on for nextLevel.
			if (LevelManager.instance.getCurrentLevel().m_path_index == LevelManager.instance.getCurrentLevel().m_current_path.Count - 1)
			{
				endTraverse(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner);
				return;
			}
		}

		// Interupted
		if (Repin.inst.block_is_moving == true && Repin.inst.m_wolf == null && Repin.inst.scared == false && !m_animation.isClimbing())
		{
			// A moving block interrupts the walk; Repin idles facing the next path tile when one
			// exists.
			Tile possibleTile = null;
			Tile fromTile = null;
			{
				if (LevelManager.instance.getCurrentLevel().m_path_index + 1 < LevelManager.instance.getCurrentLevel().m_current_path.Count)
				{
					possibleTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
					fromTile = LevelManager.instance.getCurrentLevel().getStartTile();
					resetTraverseData();
					setIdle(possibleTile, fromTile);
				}
				else
				{
					setIdle(null, null);
				}
			}
			return;
		}

		// Holds the start tile, which the previous step set to the tile it moved to, so this is
		// the tile Repin now stands on.
		Tile lastTile = LevelManager.instance.getCurrentLevel().getStartTile();
		// A scare tile sends Repin running down, unless the path started on it. The distance comes
		// from the tile's name; a name of "3" runs 3 tiles, and a name that does not parse gives
		// 0.
		if (lastTile.tile_data.message == "scare" && LevelManager.instance.getCurrentLevel().m_current_path[0].owner.index != lastTile.index && Repin.inst.scared == false)
		{
			Debug.Log("SCARE");
			Repin.inst.target = null;
			LevelManager.instance.getCurrentLevel().m_current_path = null;
			LevelManager.instance.getCurrentLevel().m_path_index = -1;
			resetTraverseData();
			Repin.inst.scared = true;
			float dirDist = 0.0f;
			float.TryParse(lastTile.tile_data.name, out dirDist);
			LevelManager.instance.getCurrentLevel().runInDirection("down", (int)dirDist, lastTile);
			return;
		}

		// Goal for switches
			if (lastTile != null && lastTile.tile_data.unlockDoor.Length > 0 && !lastTile.tile_data.single_linked)
			{
				// First visit to a multi-linked switch: Repin faces it, the door opens, and after
				// the one-second pause the walk continues.
				if (!lastTile.visited)
				{
					Debug.Log("Last tile index " + lastTile.tile_data.tile_index);
					Debug.Log(LevelManager.instance.getCurrentLevel().m_current_path.Count + " " + LevelManager.instance.getCurrentLevel().m_path_index);
					if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
					{
						m_animation.setDirectionAnimation(
							lastTile, 
							m_animation.IdleAnimation, 
							m_animation.IdleBackAnimation,
							null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
					}
					LevelManager.instance.openDoorSwitch(lastTile, true);
					Debug.Log("Pausing");
					pause(1.0f);					
					return;
				}
				
				// A visited switch with an item either restarts its timer and pauses, or, on the
				// first pass with start_directly unset, activates the timed switch for its door
				// once.
				if (lastTile.m_reset_timer_on || !lastTile.start_directly)
				{
					if (lastTile.tile_data.item.Length > 0)
					{
						if (lastTile.m_reset_timer_on)
						{
							if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
							{
								m_animation.setDirectionAnimation(
									lastTile, 
									m_animation.IdleAnimation, 
									m_animation.IdleBackAnimation,
									null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
							}
							lastTile.resetVisitedTimer();
							Debug.Log("Pausing");
							pause(1.0f);					
							return;						
						}
						else
						{
							if (!lastTile.start_directly)
							{
								lastTile.start_directly = true;
								lastTile.m_reset_timer_on = true;
								LevelManager.instance.activateTimedSwitch(lastTile.tile_data.unlockDoor, 
									LevelManager.instance.closestTimedSwitchFloor(lastTile.tile_data.position, lastTile.tile_data.unlockDoor).isInner());
							}
						}
					}
				}
				else if (lastTile.tile_data.item.Length > 0)
				{
					lastTile.m_reset_timer_on = true;
				}
			}
			else if ((lastTile != null && lastTile.tile_data.message == "churchAnimation") && !lastTile.visited)
			{
				// The church animation starts once; the 2.5-second pause does not resume the walk
				// afterwards.
				lastTile.visited = true;
				GameObject.FindGameObjectWithTag(lastTile.tile_data.message).GetComponent<ChurchAnimation>().activate();
				if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
				{
					m_animation.setDirectionAnimation(
						lastTile, 
						m_animation.IdleAnimation, 
						m_animation.IdleBackAnimation,
						null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
				}
				pause(2.5f, false);
				return;
			}
			else if (lastTile != null && lastTile.tile_data.message == m_animation.RepinIdleSpejj && !lastTile.visited)
			{
				// Plays the animation named by the message and pauses slightly shorter than the
				// message stays disabled.
				lastTile.visited = true;
				m_animation.setRepinAnimation(lastTile.tile_data.message);
				lastTile.disableMessage(2.8f);
				pause(2.7f);
				return;
			}
			else if (lastTile != null && lastTile.tile_data.message == m_animation.RepinJumpLadder && !lastTile.visited)
			{
				lastTile.visited = true;
				m_animation.setRepinAnimation(lastTile.tile_data.message);
				lastTile.disableMessage(3.1f);
				pause(3.0f);
				return;
			}
			else if (lastTile != null && lastTile.tile_data.message == "wifeTrigger" && !lastTile.visited)
			{
				// Starts the wife sequence; on its second play Repin idles for 6 seconds.
				lastTile.visited = true;
				WifeTrigger wifeTrigger =  GameObject.FindObjectOfType<WifeTrigger>().GetComponent<WifeTrigger>();
				wifeTrigger.startWife();
				if (wifeTrigger.play_counter == 2)
				{
					setIdle(null, null);
					pause(6.0f);
					return;
				}
			}
			else if (lastTile != null && lastTile.tile_data.message == "cursorUpgrade" && !lastTile.visited)
			{
				// Drops the current path and heads to the level goal, going idle if no path
				// exists.
				lastTile.visited = true;
				resetTraverseData();
				if (!LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true))
				{
					setIdle(null, null);
				}
				return;
			}
			else if (lastTile != null && lastTile.tile_data.message.Contains("fallDown") && 
				lastTile.disabledByLamp != null && Repin.inst.scared == true)
			{
				// Scared on a lamp-disabled fallDown tile: the path is dropped and Repin falls to
				// the tile named by the message.
				Tile nextTile1 = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
				LevelManager.instance.getCurrentLevel().m_current_path = null;
				LevelManager.instance.getCurrentLevel().m_path_index = -1;
				m_traverse_tween = null;
				m_animation.fadeIn(0.5f);
				fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(lastTile.tile_data.message), nextTile1);
				return;
			}

		if (LevelManager.instance.getCurrentLevel().m_path_index > -1)
		{
			// After a forced step the sprite is off the path, so the start tile (the forced tile)
			// is used as the origin instead of the path node. The offset is then cleared.
			if (force_direction.x > 0 || force_direction.y > 0)
			{
				lastTile = LevelManager.instance.getCurrentLevel().getStartTile();
			}
			else
			{
				lastTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
			}
			force_direction.Set(0.0f, 0.0f);
		}

		// Leaving an upper tile for a lower one ends interaction with the closest block. Index + 1
		// is in range because the last-index case returned above.
		if (lastTile.tile_data.upper && !LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner.tile_data.upper)
		{
			Block block = LevelManager.instance.closestBlock();
			block.isInteracting = false;
		}

		string nextTileMessage = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.tile_data.message;
		// Off camera on a wait tile, the position is recorded and isWaiting set; update resumes
		// once the sprite is visible.
		if (nextTileMessage == "wait")
		{
			if (LevelManager.instance.withinCamera(new Vector2(m_animation.m_animated_sprite.transform.position.x, m_animation.m_animated_sprite.transform.position.y)) == false)
			{
				LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
				LevelManager.instance.getCurrentLevel().setStartTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner, true);
				Repin.inst.isWaiting = true;
				return;
			}
		}
		else if ((nextTileMessage == "scareLeft" || nextTileMessage == "scareRight"))
		{
			// Scare tiles trigger a fall to the tile named by the message, with the sprite flipped
			// for scareLeft, unless a fall is already running.
			if (Repin.inst.fallToTile == null)
			{
				if (nextTileMessage == "scareLeft")
				{
					m_animation.m_animated_sprite.transform.localScale = new Vector3(-m_animation.m_animated_sprite.transform.localScale.x, 1.0f, 1.0f);
				}

				Tile currentTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
				LevelManager.instance.getCurrentLevel().m_current_path = null;
				LevelManager.instance.getCurrentLevel().m_path_index = -1;
				m_traverse_tween = null;
				fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(nextTileMessage), currentTile);
				return;
			}
		}

		if (lastTile.tile_data.message == "secret_bush_right" && !lastTile.visited)
		{
			// The tile is rewritten and the level state saved before moving on to the next level.
			lastTile.tile_data.name = string.Empty;
			lastTile.tile_data.link = "secret_bush";
			lastTile.tile_data.unlockDoor = "start_right";
			LevelManager.instance.saveLevelState();
			LevelManager.instance.nextLevel(lastTile);
			return;
		}
		else if (lastTile.tile_data.message == "secret_thing" && !lastTile.visited)
		{
			lastTile.visited = true;
			bool hasSet = false;
			// hasSet keeps only the result of the last active bush checked.
			foreach (SecretBush secretBush in LevelManager.instance.m_secret_bush)
			{
				if (secretBush.gameObject.activeSelf)
				{
					hasSet = secretBush.setSign(Save.GetString("secret_bush_name", string.Empty), 1, true);
				}
			}
			if (hasSet)
			{
				m_animation.m_animated_sprite.transform.localScale = new Vector3(-m_animation.m_animated_sprite.transform.localScale.x, 1.0f, 1.0f);
				m_animation.setRepinAnimation("RepinPrayLoop");
				if (LevelManager.instance.m_secret_bush[0].hasAll())
				{
					// Once every sign is set, pause uses its default.
					pause();
				}
				else
				{
					pause(4.0f);
				}
				return;
			}
		}
		else if (lastTile.tile_data.message == "portal" && !lastTile.visited)
		{
			lastTile.visited = true;
			LevelManager.instance.getCurrentLevel().m_current_path = null;
			LevelManager.instance.getCurrentLevel().m_path_index = -1;
			LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().dontUpdate = true;
			m_animation.m_animated_sprite.Play("RepinInvest");
			GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = m_animation.AnimationEventDelegate;
			// Moving the portal to its own position for 3.5 seconds acts as a timer that calls
			// startPortal when it completes.
			GameObject.FindGameObjectWithTag("endPortal").transform.DOMove(GameObject.FindGameObjectWithTag("endPortal").transform.position, 3.5f).OnComplete(startPortal);
			return;
		}
		else if (lastTile.tile_data.message.Contains("invest"))
		{
			// Substring(6) drops the first six characters of the next tile's message, so
			// "investAbc" gives "Abc". The message is cleared so it fires once.
			m_animation.setRepinAnimation(nextTileMessage.Substring(6));
			lastTile.tile_data.message = string.Empty;
			pause(4.0f);
			return;
		}
		else if (lastTile.tile_data.message.Length > 0)
		{

			// Any other message on the current tile starts a fade named by that message.
			LevelManager.instance.activateFade(lastTile.tile_data.message);
		}

		// Advances to the next node, which becomes the destination of this step.
		LevelManager.instance.getCurrentLevel().m_path_index++;
		Tile tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		if (tile.tile_data.goal && tile.tile_data.unlockDoor.Length == 0)
		{
			LevelManager.instance.getCurrentLevel().disableGoalTiles(tile.tile_data.name);
		}

		// Looks one tile further ahead. A scare message there wakes the nearest wolf, and setting
		// m_wolf then blocks canUpdatePath.
		if (LevelManager.instance.getCurrentLevel().m_path_index != LevelManager.instance.getCurrentLevel().m_current_path.Count - 1)
		{
			if (LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner.tile_data.message.Length > 0)
			{
				Tile lastPathTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
				Tile possibleMessageTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
				if (possibleMessageTile.tile_data.message == "scareRight" || possibleMessageTile.tile_data.message == "scareLeft")
				{
					tk2dSpriteAnimator wolf = LevelManager.instance.closestWolf(lastTile);
					if (wolf)
					{
						Repin.inst.m_wolf = wolf;
						wolf.Play("Wolf");
						LevelManager.instance.playSound("wolf");
					}
				}
				else if (possibleMessageTile.tile_data.message == "scare")
				{
					tk2dSpriteAnimator wolf = LevelManager.instance.closestWolf(lastTile);
					if (wolf)
					{
						Repin.inst.m_wolf = wolf;
						wolf.Play("Wolf");
						LevelManager.instance.playSound("wolf");
					}
				}
			}
		}

		if (hasTraverseChanged())
		{
			return;
		}

		// A blocked destination ends the walk at the current tile.
		if (!canWalkTile(tile, lastTile))
		{
			endTraverse();
			return;
		}

		// An event on this step redirects the walk to the level goal.
		bool hadEvent = checkEvent(tile, lastTile);
		if (hadEvent)
		{
			Debug.Log("Path index " + LevelManager.instance.getCurrentLevel().m_path_index + " of " + LevelManager.instance.getCurrentLevel().m_current_path.Count);
			if (LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile))
			{
				Repin.inst.target = LevelManager.instance.getCurrentLevel().m_goal_tile;
			}
			return;
		}

		bool hasForced = checkForceDirection(lastTile);
		if (hasForced)
		{
			bool result = forceDirection(ref tile, lastTile);
			if (result)
			{
				return;
			}
		}

		// animateToTile may replace tile through ref. Setting the start tile before the tween
		// makes it the origin of the next step.
		bool animated = m_animation.animateToTile(lastTile, ref tile);
		LevelManager.instance.getCurrentLevel().setStartTile(tile, true);
		// A hurt Repin takes twice as long per tile.
		float time = getSpeedForTile(lastTile, tile);
		if (Repin.inst.isHurt)
		{
			time *= 2.0f;
		}

		// Without an animation no tween starts, so there is no OnComplete and the walk halts here.
		if (animated)
		{
			LevelManager.instance.fadeOutBlock(tile);
			LevelManager.instance.getCurrentLevel().m_current_layer = tile.tile_data.layer;
			LevelManager.instance.getCurrentLevel().setHasRepinTile(tile);
			m_animation.setScaleDirection(tile, lastTile);
			m_traverse_tween = m_animation.m_animated_sprite.transform.DOMove(new Vector3(tile.tile_data.position.x, tile.tile_data.position.y, tile.z_value), time).SetEase(Ease.Linear).OnComplete(callbackTraverse);
			// The dark copy moves by the same index delta and duration, with the same animation
			// and facing.
			LevelManager.instance.moveDarkRepin((int)(tile.xIndex() - lastTile.xIndex()), (int)(tile.yIndex() - lastTile.yIndex()), time, m_animation.currentAnimation(), m_animation.m_animated_sprite.transform.localScale.x);
		}
	}
	
	public void callbackTraverse()
	{
		traverse();
	}

	/// <summary>
	/// Sets the tint to opaque white.
	/// </summary>
	public void resetRepinColor()
	{
		m_animation.m_animated_sprite.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	private bool forceDirection(ref Tile a_current_tile, Tile a_last_tile)
	{
		// An enabled tile at the offset becomes the destination, and false lets traverse animate
		// to it.
		Tile possibleTile = LevelManager.instance.getCurrentLevel().getTileAt(a_last_tile.xIndex() + (int)force_direction.x,
			a_last_tile.yIndex() + (int)force_direction.y);
		if (possibleTile != null && !possibleTile.DISABLED)
		{
			// a_current_tile is passed by ref, so on a false return the caller steps to it.
			a_current_tile = possibleTile;
		}
		else if (possibleTile != null && possibleTile.DISABLED && possibleTile.tile_data.upper)
		{
			Tile tile = null;
			if (possibleTile.tile_data.upper)
			{
				Debug.Log("look for lower tile");
				// For a disabled upper tile, it searches diagonally down-right for a tile in
				// another layer. From (10, 4) it tries (11, 3) up to (15, -1); with no tile found,
				// the walk ends.
				for (int i = 1; i < 6; ++i)
				{
					tile = LevelManager.instance.getCurrentLevel().closestTileInOtherLayer(a_last_tile.xIndex() + i, a_last_tile.yIndex() - i, a_last_tile.tile_data.layer);
					if (tile != null)
					{
						break;
					}
				}
			}
			
			if (tile != null)
			{
				a_current_tile = tile; 
			}
			else
			{
				endTraverse();
				return true;
			}
		}
		else
		{
			endTraverse();
			return true;
		}

		return false;
	}

	public void startPortal()
	{
		LevelManager.instance.playSound("surprise");
		LevelManager.instance.playSound("lastportal");
		GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().Play();
	}

	/// <summary>
	/// Maps the distance between tiles to a tween duration in seconds: above 110 gives 0.7, above
	/// 70 gives 0.35, above 60 gives distance/128 (64 gives 0.5), and 60 or less gives 0.35.
	/// </summary>
	private float getSpeedForTile(Tile a_from_tile, Tile a_to_tile)
	{
		float dist = Vector2.Distance(a_from_tile.tile_data.position, a_to_tile.tile_data.position);
		if (dist > 110)
		{
			return 0.7f;
		}
		else if (dist > 70)
		{
			return 0.35f;
		}
		else if (dist > 60)
		{
			return dist / 128.0f;
		}

		return 0.35f;
	}
}

/*
 * Moves the Repin character along the current level's tile path, one DOTween move per tile, and
 * decides where it should walk next. update() runs each frame as a two-state machine. In idle it
 * reacts to flags on Repin.inst (endedBlock, lampHasChange, an ended OSF) and to a bell target by
 * asking LevelManager for a new path. In traverse it starts walking once a path exists with
 * m_path_index still at -1. traverse() then handles the tile at m_path_index (messages, doors,
 * scares, events), advances the index and tweens the sprite, and the tween's completion calls
 * traverse() again until endTraverse chooses what follows. The path and index live on the current
 * level and are shared with LevelManager, so resetTraverseData clears them and raises shouldStop
 * to halt a chain that is mid-tween.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;

public class RepinPathAct4 : RepinPathBase
{
	/// <summary>
	/// Tween for the step in progress; its OnComplete re-enters traverse(). resetTraverseData only
	/// raises shouldStop while this is non-null, and the start branch in update and startTraverse
	/// kill it before a new walk begins.
	/// </summary>
	public DG.Tweening.Tweener m_traverse_tween;

	/// <summary>
	/// Current walk state, changed through setState; update branches only on idle and traverse.
	/// </summary>
	public RepinWalk.RepinState m_state;

	/// <summary>
	/// State held before the most recent setState call.
	/// </summary>
	public RepinWalk.RepinState m_last_state;

	/// <summary>
	/// Zeroed by setState on every state change.
	/// </summary>
	private float m_idle_timer;

	/// <summary>
	/// Cleared by setState and set by endTraverse when Repin stops on a target tile.
	/// </summary>
	private bool m_investigated;

	private string m_qued_event = string.Empty;

	/// <summary>
	/// Raised by resetTraverseData while a step tween exists and consumed by the next traverse()
	/// call, which then stops the chain instead of stepping.
	/// </summary>
	private bool shouldStop;

	/// <summary>
	/// Tile-index offset for a forced step, set by checkForceDirection ((1,0) for scare_right) and
	/// zeroed at the next traverse() call. While it is positive, traverse takes its start tile from
	/// getStartTile instead of the path node.
	/// </summary>
	private Vector2 force_direction = new Vector2(0, 0);

	/// <summary>
	/// Tile chosen by forceDirection, read back by traverse when no traverse end was triggered.
	/// </summary>
	private Tile m_force_tile;

	/// <summary>
	/// Pause length in seconds; -1 means no pause. update only counts a pause while this is above
	/// zero.
	/// </summary>
	private float m_pause_time = -1f;

	/// <summary>
	/// Seconds elapsed in the current pause, reset to 0 by pause() and to -1 when the pause ends.
	/// </summary>
	private float m_pause_current = -1f;

	/// <summary>
	/// When true, handleAfterPause runs as the pause ends; when false the pause just expires.
	/// </summary>
	private bool m_pause_traverse = true;

	/// <summary>
	/// False while a step chain is running, so update's start branch cannot launch a second chain;
	/// restored by endTraverse and by a consumed shouldStop.
	/// </summary>
	private bool canStart = true;

	private ChaseCursor m_chase_cursor;

	public RepinPathAct4()
	{
		// The cursor gets a back-reference to this path; update() feeds it m_state every unpaused
		// frame.
		this.m_chase_cursor = new ChaseCursor();
		this.m_chase_cursor.path = this;
	}

	public override RepinWalk.RepinState getState()
	{
		return RepinWalk.RepinState.inactive;
	}

	public override void setState(RepinWalk.RepinState a_state)
	{
		// Every state change restarts the idle timer and the investigated flag, and keeps the
		// previous state in m_last_state.
		this.m_investigated = false;
		this.m_idle_timer = 0f;
		this.m_last_state = this.m_state;
		this.m_state = a_state;
	}

	public override void update()
	{
		// While an OSF plays or the pick-up animation runs, nothing else happens. m_osf_ended is
		// true on the last frame the OSF played, and the idle branch below consumes it once the
		// OSF stops.
		if (LevelManager.instance.isOsfPlaying() || this.m_animation.currentAnimation() == this.m_animation.RepinPickUp)
		{
			this.m_osf_ended = LevelManager.instance.isOsfPlaying();
			return;
		}
		// fallToTile sets Repin.inst.fallToTile, so all updating is held while a fall is under
		// way.
		if (Repin.inst.fallToTile != null)
		{
			return;
		}
		// Example: pause(1f) sets m_pause_time to 1 and m_pause_current to 0. At about 60 frames
		// per second deltaTime is near 0.0167, so roughly 60 frames pass before the sum reaches 1.
		// Both fields then return to -1, and handleAfterPause runs if m_pause_traverse was set.
		if (this.m_pause_time > 0f)
		{
			if (this.m_pause_time == -2f)
			{
				return;
			}
			this.m_pause_current += Time.deltaTime;
			if (this.m_pause_current >= this.m_pause_time)
			{
				this.m_pause_time = -1f;
				this.m_pause_current = -1f;
				if (this.m_pause_traverse)
				{
					this.handleAfterPause();
				}
			}
			return;
		}
		// The chase cursor only runs when no OSF, fall or pause holds the update.
		this.m_chase_cursor.update(this.m_state);
		if (this.m_state == RepinWalk.RepinState.idle)
		{
			// A finished block move while Repin is not on a target tile triggers a full repath. If
			// Repin stands within an illumination, the walk to its middle tile replaces that path.
			if (Repin.inst.endedBlock && !LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
			{
				this.handleChangeOnTraverse();
				Repin.inst.endedBlock = false;
				if (Repin.inst.withinIllumination != null)
				{
					if (LevelManager.instance.walkTo(Repin.inst.withinIllumination.mid_tile, false, null))
					{
						this.setState(RepinWalk.RepinState.traverse);
					}
				}
			}
			// The branch above has already cleared endedBlock, so this only fires when Repin
			// stands on a target tile and then heads for the goal; the else just drops the flag.
			if (Repin.inst.endedBlock && LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
			{
				if (LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true, null))
				{
					this.setState(RepinWalk.RepinState.traverse);
				}
				Repin.inst.endedBlock = false;
			}
			else
			{
				if (Repin.inst.endedBlock)
				{
					Repin.inst.endedBlock = false;
				}
			}
			// A lamp change repaths only when canUpdatePath allows it and Repin.inst.canStart is
			// set; the sprite is unpaused first.
			if (Repin.inst.lampHasChange && this.canUpdatePath() && Repin.inst.canStart)
			{
				this.m_animation.m_animated_sprite.Paused = false;
				this.handleChangeOnTraverse();
				Repin.inst.lampHasChange = false;
			}
			else
			{
				// lampHasChange stays set on this path, so the check repeats each frame until a
				// repath is allowed. If the current tile's message holds fallDown, Repin falls to
				// the tile named by that message.
				if (Repin.inst.lampHasChange)
				{
					if (LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.message.Contains("fallDown"))
					{
						Tile tile = LevelManager.instance.getCurrentLevel().tileFromName(LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.message, string.Empty);
						if (tile != null)
						{
							if (LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
							{
								// On a target tile the sprite is mirrored on x and faded in before
								// the fall.
								this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-1f, 1f, 1f);
								this.m_animation.fadeIn(0.5f);
							}
							this.fallToTile(tile, LevelManager.instance.getCurrentLevel().getRepinTile(), string.Empty, string.Empty, false);
						}
					}
				}
			}
			// After an OSF the old path is dropped and a new one is sought, with the tile message
			// handled when none is found.
			if (this.m_osf_ended)
			{
				this.resetTraverseData();
				if (this.handleAfterOSF())
				{
					this.setState(RepinWalk.RepinState.traverse);
				}
				this.m_osf_ended = false;
			}
			// A pending bell target wins over staying idle.
			if (this.next_target != null)
			{
				this.handleBellCall();
			}
		}
		else
		{
			if (this.m_state == RepinWalk.RepinState.traverse)
			{
				// Start a walk only when a fresh path is waiting. m_path_index -1 marks a path
				// built by walkTo but not yet stepped, canStart is false while a chain runs, and a
				// moving block or paused animation holds the start back.
				if (!this.m_animation.m_paused && this.canStart && !Repin.inst.block_is_moving && LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_current_path.Count > 0 && LevelManager.instance.getCurrentLevel().m_path_index == -1)
				{
					if (this.m_traverse_tween != null)
					{
						this.m_traverse_tween.Kill(false);
					}
					this.m_traverse_tween = null;
					if (this.next_target != null)
					{
						this.handleBellCall();
						return;
					}
					// The last node of the path becomes Repin's target, which traverse compares
					// against to end early.
					Repin.inst.target = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner;
					Repin.inst.endedBlock = false;
					LevelManager.instance.stopAllOfSound("fire");
					Debug.Log("Starting traverse " + this.m_animation.currentAnimation() + " " + LevelManager.instance.getCurrentLevel().m_current_path.Count);
					Debug.Log(Repin.inst.lampHasChange);
					// A starting animation is replaced by the idle one before moving.
					if (this.m_animation.isStarting())
					{
						this.m_animation.setRepinAnimation(this.m_animation.IdleAnimation, false);
					}
					// This reads nodes 0 and 1, so the path needs at least two nodes. Climbing, or
					// a path that starts ladder-to-ladder, animates to the second node and begins
					// stepping at once.
					if (this.m_animation.isClimbing() || (LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.ladder && LevelManager.instance.getCurrentLevel().m_current_path[1].owner.tile_data.ladder))
					{
						this.m_animation.m_animated_sprite.Paused = false;
						// The second node is passed by ref, so animateToTile can write a different
						// tile into that path entry.
						bool a_start_tile = this.m_animation.animateToTile(LevelManager.instance.getCurrentLevel().m_current_path[0].owner, ref LevelManager.instance.getCurrentLevel().m_current_path[1].owner);
						this.traverse(false);
					}
					else
					{
						// A hurt Repin on a tile whose name contains Hurt steps without any start
						// animation.
						if (Repin.inst.isHurt && LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.name.Contains("Hurt"))
						{
							this.traverse(false);
						}
						else
						{
							// An unvisited door-switch tile that is not single_linked opens its
							// door and pauses one second; handleAfterPause then continues the
							// walk.
							if (!LevelManager.instance.getCurrentLevel().m_current_path[0].owner.visited && LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.unlockDoor.Length > 0 && !LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.single_linked)
							{
								LevelManager.instance.openDoorSwitch(LevelManager.instance.getCurrentLevel().m_current_path[0].owner, true);
								Debug.Log("Pausing");
								this.pause(1f, true);
							}
							else
							{
								// Otherwise only the animation toward the second node is started
								// here; this branch does not call traverse.
								this.m_animation.animateToTile(null, ref LevelManager.instance.getCurrentLevel().m_current_path[1].owner);
							}
						}
					}
					Debug.Log("Starting traverse " + this.m_animation.currentAnimation());
				}
				else
				{
					// A wait tile left Repin.inst.isWaiting set while the sprite was off camera;
					// once it is within the camera the chain resumes through startTraverse.
					if (Repin.inst.isWaiting && LevelManager.instance.withinCamera(new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y), default(Vector2)))
					{
						Debug.Log("Waiting");
						Repin.inst.isWaiting = false;
						this.startTraverse();
					}
				}
				// Standing on a block's ladder drops the path, freezes the sprite and attaches it
				// to the block's object.
				if (Repin.inst.onBlockLadder)
				{
					this.resetTraverseData();
					this.m_animation.m_animated_sprite.Pause();
					LevelManager.instance.lockRepinToObject(this.m_animation.m_animated_sprite.gameObject, Repin.inst.hasBlock.gameObject);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Tries targets in order: the closest goal, then Repin.inst.target, then handleBasic. The
	/// state becomes traverse only when one of them yields a walk.
	/// </summary>
	public override void handleChangeOnTraverse()
	{
		this.resetTraverseData();
		Tile closestGoal = LevelManager.instance.getCurrentLevel().getClosestGoal(null, true, null, true);
		if (LevelManager.instance.walkTo(closestGoal, true, null))
		{
			this.setState(RepinWalk.RepinState.traverse);
			return;
		}
		if (LevelManager.instance.walkTo(Repin.inst.target, false, null))
		{
			this.setState(RepinWalk.RepinState.traverse);
		}
		else
		{
			if (this.handleBasic(true, true))
			{
				this.setState(RepinWalk.RepinState.traverse);
			}
		}
	}

	public override bool handleOnInvestigate()
	{
		// A null result from disabling bridge tiles around the sprite's position means nothing to
		// investigate.
		List<Tile> bridgeTiles = LevelManager.instance.getCurrentLevel().setBridgeTilesDisabled(false, new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y));
		if (bridgeTiles == null)
		{
			return false;
		}
		bool walkStarted = false;
		// A linked target is preferred; otherwise any explorable tile within 10 is tried.
		Tile tile = LevelManager.instance.walkToClosestLinkedTarget(true, true, true);
		if (tile != null)
		{
			walkStarted = LevelManager.instance.walkTo(tile, true, null);
		}
		else
		{
			walkStarted = LevelManager.instance.walkToExplorable(10);
		}
		if (walkStarted)
		{
			this.setState(RepinWalk.RepinState.traverse);
			return true;
		}
		return false;
	}

	public override bool handleBellCall()
	{
		// The first walkTo only tests that a path exists. resetTraverseData then clears the path
		// it built, so the second call rebuilds it as the active one.
		if (LevelManager.instance.walkTo(this.next_target, false, null))
		{
			this.resetTraverseData();
			LevelManager.instance.walkTo(this.next_target, false, null);
			this.setState(RepinWalk.RepinState.traverse);
			// next_target is one-shot: it is cleared whether or not the walk could start.
			this.next_target = null;
			return true;
		}
		this.next_target = null;
		return false;
	}

	public override bool handleAfterFall()
	{
		// After a fall: the closest target first, then a linked target, then any explorable tile.
		// Only when all three fail does Repin go idle and the method return false.
		if (!LevelManager.instance.walkToClosestTarget(0, true))
		{
			Tile tile = LevelManager.instance.walkToClosestLinkedTarget(true, true, true);
			if (tile == null)
			{
				if (!LevelManager.instance.walkToExplorable(0))
				{
					this.setIdle(null, null, false);
					return false;
				}
			}
			else
			{
				LevelManager.instance.walkTo(tile, true, null);
			}
		}
		return true;
	}

	public override bool handleOnDark()
	{
		// scared is set before the search, so it stays true even when no light tile is found.
		Repin.inst.scared = true;
		Tile tile = LevelManager.instance.getCurrentLevel().closestLightTile();
		if (tile != null)
		{
			this.resetTraverseData();
			if (LevelManager.instance.walkTo(tile, false, null))
			{
				// resetTraverseData cleared scared, so it is set again for the walk toward the
				// light.
				Repin.inst.scared = true;
				this.setState(RepinWalk.RepinState.traverse);
				return true;
			}
		}
		return false;
	}

	public override bool handleAfterOSF()
	{
		// On failure the tile Repin stands on gets its message handled instead, for example a fire
		// or fallDown message.
		bool walkStarted = this.handleBasic(false, true);
		if (!walkStarted)
		{
			Tile tile = LevelManager.instance.getCurrentLevel().getRepinTile();
			this.handleTileMessage(tile.tile_data.message, tile, null);
		}
		return walkStarted;
	}

	public override bool handleBasic(bool a_directh_path = true, bool a_linked_target_direct = true)
	{
		// Linked targets come first and count as success regardless of walkTo's result. Next comes
		// the closest target, using a_directh_path, and then an explorable tile within 10.
		Tile tile = LevelManager.instance.walkToClosestLinkedTarget(true, true, true);
		if (tile != null)
		{
			LevelManager.instance.walkTo(tile, true, null);
			return true;
		}
		if (LevelManager.instance.walkToClosestTarget(0, a_directh_path))
		{
			return true;
		}
		return LevelManager.instance.walkToExplorable(10);
	}

	public override void handleAfterPause()
	{
		// The linked target is looked up before the bell check, but a pending bell target still
		// takes priority.
		Tile tile = LevelManager.instance.walkToClosestLinkedTarget(false, true, true);
		if (this.next_target != null)
		{
			this.handleBellCall();
		}
		else
		{
			if (tile != null)
			{
				Debug.Log("Walk through linking targets");
				this.resetTraverseData();
				LevelManager.instance.walkTo(tile, true, null);
				this.setState(RepinWalk.RepinState.traverse);
			}
			else
			{
				Debug.Log("Keep same traverse after pause");
				// With no new target the same path continues from m_path_index.
				this.traverse(false);
			}
		}
	}

	public override void fallToTile(Tile a_tile, Tile a_from_tile = null, string a_force_direction = "", string a_animation_override = "", bool a_fall_direct = false)
	{
		// The tint is reset to plain white before the fall animation starts.
		this.resetRepinColor();
		if (a_from_tile != null)
		{
			// A source tile whose name contains Right mirrors the sprite's x scale.
			if (a_from_tile.tile_data.name.Contains("Right"))
			{
				this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-this.m_animation.m_animated_sprite.transform.localScale.x, 1f, 1f);
			}
		}
		// The offset is added to the sprite's current z. For example, z 0 becomes -5, or -100 when
		// the source tile is disabled by a lamp.
		float zOffset = -5f;
		if (a_from_tile.disabledByLamp != null)
		{
			zOffset = -100f;
		}
		this.m_animation.m_animated_sprite.transform.position = new Vector3(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y, this.m_animation.m_animated_sprite.transform.position.z + zOffset);
		Tile tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)a_tile.tile_data.tile_index.x + 1, (int)a_tile.tile_data.tile_index.y, string.Empty, string.Empty);
		// Setting this freezes update() until it is cleared again.
		Repin.inst.fallToTile = a_tile;
		LevelManager.instance.playSound("repinfall", null, 0f);
		this.m_animation.setRepinAnimation(this.m_animation.RepinFallScaredStart, false);
		// The landing tile becomes both Repin's tile and the start tile for the next path.
		LevelManager.instance.getCurrentLevel().setHasRepinTile(a_tile);
		LevelManager.instance.getCurrentLevel().setStartTile(a_tile, true);
	}

	public void cancelClimb()
	{
		// Clears the path like resetTraverseData but leaves scared and shouldStop untouched.
		LevelManager.instance.getCurrentLevel().m_current_path = null;
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
	}

	public override void resetTraverseData()
	{
		LevelManager.instance.getCurrentLevel().m_current_path = null;
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
		// Every reset also ends the scared state; callers that keep Repin scared set it again
		// afterwards.
		Repin.inst.scared = false;
		// A running step tween is not killed here. shouldStop makes its OnComplete call to
		// traverse stop the chain and restore canStart.
		if (this.m_traverse_tween != null)
		{
			this.shouldStop = true;
		}
	}

	public override bool handleTileMessage(string a_message, Tile a_current_tile, Tile a_last_tile)
	{
		// Only fire, fallDown and pray messages are acted on; all other messages fall through, and
		// the method returns true in every case.
		if (a_message == "fireLeft" || a_message == "fireRight" || a_message.Contains("fallDown") || a_message == "RepinPrayLoop")
		{
			// An explorable tile within 5 keeps Repin walking. Otherwise Repin stays put, with
			// fire sound and warming or praying animation.
			if (!LevelManager.instance.walkToExplorable(5))
			{
				LevelManager.instance.playSound("fire", null, 0f);
				if (a_message == "RepinPrayLoop")
				{
					this.m_animation.setRepinAnimation("RepinInvestOneHand", false);
				}
				else
				{
					this.m_animation.setRepinAnimation(this.m_animation.RepinWarmStart, false);
				}
				// Facing: x scale 1 for fireLeft and fallDown messages, -1 for the others.
				if (a_message == "fireLeft" || a_message.Contains("fallDown") || a_message == "RepinInvestOneHand")
				{
					this.m_animation.m_animated_sprite.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				else
				{
					this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				this.setState(RepinWalk.RepinState.idle);
			}
			else
			{
				Debug.Log("Found explorable");
				this.setState(RepinWalk.RepinState.traverse);
			}
		}
		return true;
	}

	public override void transportToTile(Tile a_to_tile)
	{
		// Teleports the sprite to the tile's position and z, dropping any path first.
		this.resetTraverseData();
		LevelManager.instance.getCurrentLevel().setHasRepinTile(a_to_tile);
		this.m_animation.m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, a_to_tile.z_value);
	}

	public override void setIdle(Tile a_current_tile, Tile a_last_tile, bool a_scared = false)
	{
		// With both tiles known, the idle animation faces along the last move; otherwise the
		// back-facing idle plays.
		if (a_current_tile != null && a_last_tile != null)
		{
			this.m_animation.setDirectionAnimation(a_current_tile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, a_last_tile);
		}
		else
		{
			this.m_animation.setRepinAnimation(this.m_animation.IdleBackAnimation, false);
		}
		this.setState(RepinWalk.RepinState.idle);
	}

	public override void endTraverse(Tile a_tile = null)
	{
		// Reads the current and previous path nodes before resetTraverseData clears them. It
		// assumes a path exists; the previous node is read only when m_path_index is at least 1.
		Tile repinTile = LevelManager.instance.getCurrentLevel().getRepinTile();
		Tile a_last_tile = null;
		// Ending a walk lets update start the next path and clears the chase cursor's target.
		this.canStart = true;
		this.m_chase_cursor.hasTarget = false;
		// With m_path_index 0 there is no previous node and a_last_tile stays null.
		if (LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_current_path.Count > 0 && LevelManager.instance.getCurrentLevel().m_path_index > 0)
		{
			a_last_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner;
		}
		Tile owner = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		// owner is read from the path before this reset clears it.
		this.resetTraverseData();
		// Reaching a goal that opens no door disables goal tiles with that name.
		if (owner.tile_data.goal && owner.tile_data.unlockDoor.Length == 0)
		{
			LevelManager.instance.getCurrentLevel().disableGoalTiles(owner.tile_data.name);
		}
		// The block shrine is used once: it is disabled, marked visited and the shrine object is
		// told Repin is there.
		if (owner.tile_data.name == "blockShrine")
		{
			owner.DISABLED = true;
			owner.visited = true;
			GameObject.FindGameObjectWithTag("blockShrine").GetComponent<BlockShrine>().atShrine = true;
		}
		// A fallDown message on a target tile is handled before any other check.
		if (repinTile.tile_data.message.Length > 0 && repinTile.tile_data.message.Contains("fallDown") && repinTile.tile_data.target)
		{
			this.handleTileMessage(repinTile.tile_data.message, repinTile, a_last_tile);
		}
		else
		{
			// Other messages, except on ladders and setName tiles, are handled. Timed or unvisited
			// door switches on the tile are then triggered.
			if (repinTile.tile_data.message.Length > 0 && !repinTile.tile_data.message.Contains("fallDown") && !repinTile.tile_data.ladder && !repinTile.tile_data.message.Contains("setName"))
			{
				this.handleTileMessage(repinTile.tile_data.message, repinTile, a_last_tile);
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
					// A target tile within 1 to 5 steps of the goal sends Repin straight on. For
					// example 3 steps walks on, while 0 or 6 does not.
					int stepsToGoal = LevelManager.instance.getCurrentLevel().lengthToTile(LevelManager.instance.getCurrentLevel().m_goal_tile, true, repinTile);
					if (stepsToGoal > 0 && stepsToGoal <= 5)
					{
						LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true, null);
						this.setState(RepinWalk.RepinState.traverse);
					}
					this.m_investigated = true;
				}
			}
			else
			{
				// A goal tile that unlocks a door ends the level. A secret_goal name is saved as 1
				// before nextLevel.
				if (repinTile.tile_data.goal && repinTile.tile_data.unlockDoor.Length > 0)
				{
					if (repinTile.tile_data.name.Contains("secret_goal"))
					{
						Save.SetInt(repinTile.tile_data.name, 1);
						LevelManager.instance.saveLevelState();
					}
					this.m_animation.setDirectionAnimation(repinTile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, a_last_tile);
					LevelManager.instance.nextLevel(a_tile);
				}
				else
				{
					// A hurt Repin at the heal shrine blocks restarts via Repin.inst.canStart and
					// plays the hurt-to-hunch animation.
					if (owner.tile_data.name == "healShrine" && Repin.inst.isHurt)
					{
						Repin.inst.canStart = false;
						this.m_animation.setRepinAnimation(this.m_animation.RepinHurtIntoHunch, false);
						this.setState(RepinWalk.RepinState.idle);
						return;
					}
					// If no new walk starts, or a block is moving, Repin is set idle. This also
					// happens when handleBasic did start a walk while a block was moving.
					if (!this.handleBasic(true, true) || Repin.inst.block_is_moving)
					{
						Debug.Log("Set inactive state");
						// On a ladder or while climbing, the sprite is frozen in place instead of
						// switching to an idle animation, and the ladder sound stops.
						if (!owner.tile_data.ladder && !this.m_animation.isClimbing())
						{
							this.setIdle(owner, a_last_tile, false);
						}
						else
						{
							if (this.m_animation.isClimbing())
							{
								LevelManager.instance.stopAllOfSound("ladder");
							}
							this.m_animation.m_animated_sprite.Pause();
							this.setState(RepinWalk.RepinState.idle);
						}
					}
				}
			}
		}
	}

	public bool canWalkTile(Tile a_tile, Tile a_last_tile)
	{
		// A lamp-disabled tile that is not stuck is only refused when the previous tile was not
		// lamp-disabled, so a walk already inside such a region can go on.
		if (a_tile.disabledByLamp && !a_tile.stuckTo)
		{
			Debug.Log("Disabled by lamp " + a_tile.tile_data.tile_index);
			if (!a_last_tile.disabledByLamp)
			{
				return false;
			}
		}
		else
		{
			if (LevelManager.instance.getCurrentLevel().checkDisable(a_tile))
			{
				return false;
			}
		}
		// A closed gate stops the step and flags Repin.inst.at_gate, which traverse clears on its
		// next step.
		if (a_tile.tile_data.gate_door && !a_tile.gate_open)
		{
			Repin.inst.at_gate = true;
			Debug.Log("At gate");
			return false;
		}
		// The first pass through an open gate whose first trigger is single_linked marks the gate
		// visited and plays the fence nearest to it.
		if (a_tile.tile_data.gate_door && a_tile.gate_open)
		{
			if (a_tile.m_door_switch_interface.triggers[0].tile_data.single_linked)
			{
				if (!a_tile.visited)
				{
					Repin.inst.at_gate = true;
					Debug.Log("Open Gate");
					GameObject[] fences = GameObject.FindGameObjectsWithTag("fence");
					GameObject closestFence = null;
					a_tile.visited = true;
					float closestDistance = 0f;
					// Example: fences at distances 30, 12 and 50 give 30 first (seeded), then 12,
					// and 50 is skipped, so the fence at 12 plays.
					for (int i = 0; i < fences.Length; i++)
					{
						float deltaX = a_tile.tile_data.position.x - fences[i].transform.position.x;
						float deltaY = a_tile.tile_data.position.y - fences[i].transform.position.y;
						float distance = Mathf.Sqrt(deltaX * deltaX + deltaY * deltaY);
						// The null test seeds the minimum with the first fence, since closestDistance starts
						// at 0 and no distance would be below it.
						if (distance < closestDistance || closestFence == null)
						{
							closestDistance = distance;
							closestFence = fences[i];
						}
					}
					if (closestFence != null)
					{
						closestFence.GetComponent<Fence>().play();
					}
					return true;
				}
			}
		}
		return true;
	}

	public override void pause(float a_time = -2f, bool a_traverse = true)
	{
		// A positive a_time holds update() for that many seconds. a_traverse decides whether
		// handleAfterPause resumes walking when it ends.
		this.m_pause_traverse = a_traverse;
		this.m_pause_time = a_time;
		this.m_pause_current = 0f;
	}

	public bool checkForceDirection(Tile a_tile)
	{
		// Only the scare_right message forces a direction, one tile along +x.
		if (a_tile.tile_data.message.Length > 0 && a_tile.tile_data.message == "scare_right")
		{
			this.force_direction = new Vector2(1f, 0f);
			return true;
		}
		return false;
	}

	public bool checkEvent(Tile a_tile, Tile a_last_tile)
	{
		// a_tile's unlockDoor names the gate tile it controls. The gate is looked up by name
		// before the length check, so an empty name still goes through tileFromName.
		Tile tile = LevelManager.instance.getCurrentLevel().tileFromName(a_tile.tile_data.unlockDoor, string.Empty);
		if (tile != null && a_tile.tile_data.unlockDoor.Length > 0)
		{
			if (!tile.gate_open)
			{
				// The first step onto a closed gate's single_linked switch plays its item script,
				// opens the gate and stops Repin idle.
				if (a_tile.tile_data.single_linked && !a_tile.visited)
				{
					if (a_tile.tile_data.item.Length > 0)
					{
						LevelManager.instance.playScript(a_tile.tile_data.item, true, 0f);
					}
					a_tile.visited = true;
					LevelManager.instance.openDoorSwitch(a_tile, true);
					this.setIdle(a_tile, a_last_tile, false);
					return true;
				}
			}
		}
		// The tile just left carries drawer, letter or Shoe messages; each such tile fires once,
		// because visited is set below.
		if (a_last_tile.tile_data.message.Contains("drawer") || a_last_tile.tile_data.message.Contains("letter") || a_last_tile.tile_data.message.Contains("Shoe"))
		{
			if (!a_last_tile.visited)
			{
				float a_occlusion_time = 0f;
				// The wife trigger delays the script by 6 seconds and moves the wife to her next
				// waypoint.
				if (a_last_tile.tile_data.name == "wifeTrigger")
				{
					a_occlusion_time = 6f;
					WifeTrigger wifeTrigger = UnityEngine.Object.FindObjectOfType<WifeTrigger>().GetComponent<WifeTrigger>();
					wifeTrigger.nextWaypoint();
				}
				if (a_last_tile.tile_data.item.Length > 0 || a_last_tile.tile_data.message == "drawerLocketKey")
				{
					// The pick-up animation also freezes update() until it finishes, per its first
					// check.
					this.m_animation.setRepinAnimation(this.m_animation.RepinPickUp, false);
					if (a_last_tile.tile_data.item.Length > 0)
					{
						a_last_tile.fadeOutObject(1.8f);
					}
				}
				else
				{
					this.setIdle(a_tile, a_last_tile, false);
				}
				a_last_tile.visited = true;
				// The tile's message itself names the script that is played.
				LevelManager.instance.playScript(a_last_tile.tile_data.message, true, a_occlusion_time);
				return true;
			}
		}
		if (a_last_tile.tile_data.message == "piano")
		{
			LevelManager.instance.playSound("piano", null, 0f);
		}
		return false;
	}

	public bool canUpdatePath()
	{
		// Repaths are refused while a wolf is set, while Repin is scared, or while Repin stands on
		// a target tile.
		if (!Repin.inst.m_wolf && !Repin.inst.scared && !LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
		{
			return true;
		}
		return false;
	}

	public override bool hasTraverseChanged()
	{
		// A finished block move is checked before a lamp change. Each flag is cleared only when it
		// is the one handled.
		if (Repin.inst.endedBlock && this.canUpdatePath())
		{
			this.handleChangeOnTraverse();
			Repin.inst.endedBlock = false;
			return true;
		}
		if (Repin.inst.lampHasChange && this.canUpdatePath())
		{
			this.handleChangeOnTraverse();
			Repin.inst.lampHasChange = false;
			return true;
		}
		return false;
	}

	public override bool startTraverse()
	{
		// Any running step tween is killed so two chains cannot drive the sprite at once.
		if (this.m_traverse_tween != null)
		{
			Debug.Log("Already have active traverse");
			this.m_traverse_tween.Kill(false);
		}
		this.traverse(false);
		return true;
	}

	public override void traverse(bool a_restart = false)
	{
		// Consumes a stop raised by resetTraverseData: the chain ends here and update may start a
		// new one.
		if (this.shouldStop)
		{
			this.canStart = true;
			this.shouldStop = false;
			return;
		}
		// From here on a chain is running until endTraverse or a consumed stop restores canStart.
		this.canStart = false;
		Repin.inst.at_gate = false;

		Tile buildingTile = null;
		// Tile at the current index, used only to decide whether a bell call may interrupt.
		if (LevelManager.instance.getCurrentLevel().m_path_index > -1 && LevelManager.instance.getCurrentLevel().m_path_index < LevelManager.instance.getCurrentLevel().m_current_path.Count)
		{
			buildingTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		}
		// A bell target interrupts the walk only outside climbs, when the animation can be cut,
		// and not on a tile that unlocks a door.
		if (this.next_target != null && !this.m_animation.isClimbing() && this.m_animation.canInteruptAnimation() && buildingTile != null && buildingTile.tile_data.unlockDoor.Length == 0 && this.handleBellCall())
		{
			return;
		}
		if (Repin.inst.door_closed != null)
		{
			int doorPathIndex = LevelManager.instance.getCurrentLevel().hasPathTile(Repin.inst.door_closed);
			// A closed door at or ahead of the current node forces a repath. Example: with
			// m_path_index 3, a door at index 3 gives 3 > 2 and repaths, while a door at 2 lies
			// behind and is just forgotten.
			if (doorPathIndex > -1f && doorPathIndex > LevelManager.instance.getCurrentLevel().m_path_index - 1f)
			{
				Repin.inst.door_closed = null;
				this.resetTraverseData();
				if (!this.handleBasic(true, true))
				{
					this.resetTraverseData();
					this.setIdle(null, null, false);
					this.setState(RepinWalk.RepinState.idle);
				}
				return;
			}
			Repin.inst.door_closed = null;
		}
		if (LevelManager.instance.getCurrentLevel().m_current_path == null)
		{
			return;
		}
		// A path fresh from walkTo starts at its first node.
		if (LevelManager.instance.getCurrentLevel().m_path_index == -1)
		{
			LevelManager.instance.getCurrentLevel().m_path_index = 0;
		}
		if (LevelManager.instance.getCurrentLevel().m_current_path.Count >= LevelManager.instance.getCurrentLevel().m_path_index)
		{
			LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
		}
		// On lit levels, reaching a tile that is not lamp-disabled ends the scared state unless a
		// scared run animation is still playing.
		if (!LevelManager.instance.m_dark_level && !LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.disabledByLamp)
		{
			if (!this.m_animation.isAnimation(this.m_animation.RepinRunScaredUp))
			{
				if (!this.m_animation.isAnimation(this.m_animation.RepinRunScaredDown))
				{
					Repin.inst.scared = false;
				}
			}
		}
		// Reaching the target tile ends the walk even before the last node.
		if (LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.tile_data.target && Repin.inst.target.index == LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.index)
		{
			this.endTraverse(null);
			return;
		}
		// On the last node the walk ends, passing that tile to endTraverse.
		if (LevelManager.instance.getCurrentLevel().m_path_index == LevelManager.instance.getCurrentLevel().m_current_path.Count - 1)
		{
			this.endTraverse(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner);
			return;
		}
		// A moving block halts the walk unless a wolf chase, a scare or a climb is under way. If a
		// next node exists, Repin idles facing it from the start tile.
		if (Repin.inst.block_is_moving && !Repin.inst.m_wolf && !Repin.inst.scared && !this.m_animation.isClimbing())
		{
			Tile a_last_tile = null;
			Tile a_tile = null;
			if (LevelManager.instance.getCurrentLevel().m_path_index + 1 < LevelManager.instance.getCurrentLevel().m_current_path.Count)
			{
				a_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
				a_last_tile = LevelManager.instance.getCurrentLevel().getStartTile();
				this.resetTraverseData();
				this.setIdle(a_tile, a_last_tile, false);
			}
			else
			{
				this.setIdle(null, null, false);
			}
			return;
		}
		Tile startTile = LevelManager.instance.getCurrentLevel().getStartTile();
		// A scare tile that is not the path's first node sends Repin running down, unless already
		// scared.
		if (startTile.tile_data.message == "scare" && LevelManager.instance.getCurrentLevel().m_current_path[0].owner.index != startTile.index)
		{
			if (!Repin.inst.scared)
			{
				Debug.Log("SCARE");
				Repin.inst.target = null;
				LevelManager.instance.getCurrentLevel().m_current_path = null;
				LevelManager.instance.getCurrentLevel().m_path_index = -1;
				this.resetTraverseData();
				Repin.inst.scared = true;
				float runDistance = 0f;
				// The run length comes from the tile's name. For example the name "3" runs 3
				// tiles, and a name that does not parse leaves 0.
				float.TryParse(startTile.tile_data.name, out runDistance);
				LevelManager.instance.getCurrentLevel().runInDirection("down", (int)runDistance, startTile);
				return;
			}
		}
		// Door-switch tiles that are not single_linked: the first visit opens the door and pauses
		// one second, and handleAfterPause continues.
		if (startTile != null && startTile.tile_data.unlockDoor.Length > 0 && !startTile.tile_data.single_linked)
		{
			if (!startTile.visited)
			{
				Debug.Log("Last tile index " + startTile.tile_data.tile_index);
				Debug.Log(LevelManager.instance.getCurrentLevel().m_current_path.Count + " " + LevelManager.instance.getCurrentLevel().m_path_index);
				if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
				{
					this.m_animation.setDirectionAnimation(startTile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
				}
				LevelManager.instance.openDoorSwitch(startTile, true);
				Debug.Log("Pausing");
				this.pause(1f, true);
				return;
			}
			else
			{
				// Visited switches with items drive a timed switch. The first pass activates it
				// and sets both flags; later passes reset its timer and pause one second.
				if (startTile.m_reset_timer_on || !startTile.start_directly)
				{
					if (startTile.tile_data.item.Length > 0)
					{
						if (startTile.m_reset_timer_on)
						{
							if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
							{
								this.m_animation.setDirectionAnimation(startTile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
							}
							startTile.resetVisitedTimer();
							Debug.Log("Pausing");
							this.pause(1f, true);
							return;
						}
						if (!startTile.start_directly)
						{
							startTile.start_directly = true;
							startTile.m_reset_timer_on = true;
							LevelManager.instance.activateTimedSwitch(startTile.tile_data.unlockDoor, LevelManager.instance.closestTimedSwitchFloor(startTile.tile_data.position, startTile.tile_data.unlockDoor).isInner());
						}
					}
				}
				else if (startTile.tile_data.item.Length > 0)
				{
					// A switch already started directly only arms its reset timer here.
					startTile.m_reset_timer_on = true;
				}
			}
		}
		else
		{
			// Each message below fires once per tile, because visited is set before acting.
			if (startTile != null && startTile.tile_data.message == "churchAnimation" && !startTile.visited)
			{
				startTile.visited = true;
				GameObject.FindGameObjectWithTag(startTile.tile_data.message).GetComponent<ChurchAnimation>().activate();
				if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
				{
					this.m_animation.setDirectionAnimation(startTile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
				}
				// a_traverse is false, so when this pause ends update does not call
				// handleAfterPause to resume the chain.
				this.pause(2.5f, false);
				return;
			}
			if (startTile != null && startTile.tile_data.message == this.m_animation.RepinIdleSpejj && !startTile.visited)
			{
				startTile.visited = true;
				this.m_animation.setRepinAnimation(startTile.tile_data.message, false);
				// The message is disabled slightly longer than the pause (2.8 s against 2.7 s), so
				// it is not replayed when walking resumes.
				startTile.disableMessage(2.8f);
				this.pause(2.7f, true);
				return;
			}
			if (startTile != null && startTile.tile_data.message == this.m_animation.RepinJumpLadder && !startTile.visited)
			{
				startTile.visited = true;
				this.m_animation.setRepinAnimation(startTile.tile_data.message, false);
				startTile.disableMessage(3.1f);
				this.pause(3f, true);
				return;
			}
			// The cursorUpgrade and fallDown checks in the else below run only when this
			// wifeTrigger condition is false.
			if (startTile != null && startTile.tile_data.message == "wifeTrigger" && !startTile.visited)
			{
				startTile.visited = true;
				WifeTrigger wifeTrigger = UnityEngine.Object.FindObjectOfType<WifeTrigger>().GetComponent<WifeTrigger>();
				wifeTrigger.startWife();
				// On its second play the wife scene stops Repin idle for six seconds.
				if (wifeTrigger.play_counter == 2)
				{
					this.setIdle(null, null, false);
					this.pause(6f, true);
					return;
				}
			}
			else
			{
				// Collecting the cursor upgrade drops the path and heads straight for the goal.
				if (startTile != null && startTile.tile_data.message == "cursorUpgrade" && !startTile.visited)
				{
					startTile.visited = true;
					this.resetTraverseData();
					if (!LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true, null))
					{
						this.setIdle(null, null, false);
					}
					return;
				}
				// A scared Repin on a lamp-disabled fallDown tile falls to the tile named by the
				// message. The path is cleared and the tween reference dropped first.
				if (startTile != null && startTile.tile_data.message.Contains("fallDown") && startTile.disabledByLamp && Repin.inst.scared)
				{
					Tile tileTo = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
					LevelManager.instance.getCurrentLevel().m_current_path = null;
					LevelManager.instance.getCurrentLevel().m_path_index = -1;
					this.m_traverse_tween = null;
					this.m_animation.fadeIn(0.5f);
					Tile a_tile2 = LevelManager.instance.getCurrentLevel().tileFromName(startTile.tile_data.message, string.Empty);
					this.fallToTile(a_tile2, tileTo, string.Empty, string.Empty, false);
					return;
				}
			}
		}
		// Check the force direction
		if (LevelManager.instance.getCurrentLevel().m_path_index > -1)
		{
			// After a forced step the path node at m_path_index is not where Repin stands, so the
			// start tile stored at the end of that step is used instead.
			if (this.force_direction.x > 0f || this.force_direction.y > 0f)
			{
				startTile = LevelManager.instance.getCurrentLevel().getStartTile();
			}
			else
			{
				startTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
			}
			this.force_direction.Set(0f, 0f);
		}

		// Stepping from an upper tile to a lower one ends interaction with the closest block. The
		// node at index+1 exists because the last node returned earlier.
		if (startTile.tile_data.upper && !LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner.tile_data.upper)
		{
			Block block = LevelManager.instance.closestBlock();
			block.isInteracting = false;
		}

		// Check if Repin should stop
		string message2 = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.tile_data.message;
		// A wait tile reached off camera stores the position and stops. update resumes through
		// startTraverse once the sprite is visible.
		if (message2 == "wait" && !LevelManager.instance.withinCamera(new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y), default(Vector2)))
		{
			LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
			LevelManager.instance.getCurrentLevel().setStartTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner, true);
			Repin.inst.isWaiting = true;
			return;
		}
		else
		{
			// scareLeft and scareRight make Repin fall toward the tile named by the message,
			// mirrored first for scareLeft. This only happens when no fall is already running.
			if ((message2 == "scareLeft" || message2 == "scareRight") && Repin.inst.fallToTile == null)
			{
				if (message2 == "scareLeft")
				{
					this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-this.m_animation.m_animated_sprite.transform.localScale.x, 1f, 1f);
				}
				Tile tileTo2 = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
				LevelManager.instance.getCurrentLevel().m_current_path = null;
				LevelManager.instance.getCurrentLevel().m_path_index = -1;
				this.m_traverse_tween = null;
				this.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(message2, string.Empty), tileTo2, string.Empty, string.Empty, false);
				return;
			}
		}
		// Secret bush check
		if (startTile.tile_data.message == "secret_bush_right" && !startTile.visited)
		{
			// The secret bush tile is rewritten, with its name emptied, link and unlockDoor set,
			// before saving and moving to the next level through it.
			startTile.tile_data.name = string.Empty;
			startTile.tile_data.link = "secret_bush";
			startTile.tile_data.unlockDoor = "start_right";
			LevelManager.instance.saveLevelState();
			LevelManager.instance.nextLevel(startTile);
			return;
		}

		// Secret thing?
		if (startTile.tile_data.message == "secret_thing" && !startTile.visited)
		{
			startTile.visited = true;
			bool signSet = false;
			// signSet keeps only the result from the last active bush. For example, active bushes
			// returning true then false leave it false.
			foreach (SecretBush bush in LevelManager.instance.m_secret_bush)
			{
				if (bush.gameObject.activeSelf)
				{
					signSet = bush.setSign(Save.GetString("secret_bush_name", string.Empty), 1, true);
				}
			}
			if (signSet)
			{
				this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-this.m_animation.m_animated_sprite.transform.localScale.x, 1f, 1f);
				this.m_animation.setRepinAnimation("RepinPrayLoop", false);
				// The length of the praying pause depends on whether the first secret bush reports
				// hasAll.
				if (LevelManager.instance.m_secret_bush[0].hasAll())
				{
					this.pause(-2f, true);
				}
				else
				{
					this.pause(4f, true);
				}
				return;
			}
		}
		else
		{
			if (startTile.tile_data.message == "portal" && !startTile.visited)
			{
				startTile.visited = true;
				LevelManager.instance.getCurrentLevel().m_current_path = null;
				LevelManager.instance.getCurrentLevel().m_path_index = -1;
				// The portal stops both the path and RepinWalk updates for good. It routes the end
				// portal's animation events to this character's animation handler.
				LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().dontUpdate = true;
				this.m_animation.m_animated_sprite.Play("RepinInvest");
				GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.m_animation.AnimationEventDelegate);
				// Moving the portal to its own position works only as a 3.5 second timer before
				// startPortal runs.
				GameObject.FindGameObjectWithTag("endPortal").transform.DOMove(GameObject.FindGameObjectWithTag("endPortal").transform.position, 3.5f, false).OnComplete(new TweenCallback(this.startPortal));
				return;
			}
			if (startTile.tile_data.message.Contains("invest"))
			{
				// The first six characters are dropped, so a message of invest followed by an
				// animation name plays that animation. The message is then erased so it plays
				// once.
				this.m_animation.setRepinAnimation(message2.Substring(6), false);
				startTile.tile_data.message = string.Empty;
				this.pause(4f, true);
				return;
			}
			// Any other message on the start tile is passed to activateFade.
			if (startTile.tile_data.message.Length > 0)
			{
				LevelManager.instance.activateFade(startTile.tile_data.message, 0f);
			}
		}
		// Advance to the next node; it is the tile this step moves onto.
		LevelManager.instance.getCurrentLevel().m_path_index++;
		Tile tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		// A goal that opens no door disables same-named goal tiles as soon as it is entered.
		if (tile.tile_data.goal && tile.tile_data.unlockDoor.Length == 0)
		{
			LevelManager.instance.getCurrentLevel().disableGoalTiles(tile.tile_data.name);
		}
		if (LevelManager.instance.getCurrentLevel().m_path_index != LevelManager.instance.getCurrentLevel().m_current_path.Count - 1)
		{
			// When the node after this one is a scare tile, the wolf nearest the start tile is set
			// on Repin and starts its animation and sound.
			if (LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner.tile_data.message.Length > 0)
			{
				Tile owner = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
				Tile nextTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
				if (nextTile.tile_data.message == "scareRight" || nextTile.tile_data.message == "scareLeft")
				{
					tk2dSpriteAnimator wolf = LevelManager.instance.closestWolf(startTile);
					if (wolf)
					{
						Repin.inst.m_wolf = wolf;
						wolf.Play("Wolf");
						LevelManager.instance.playSound("wolf", null, 0f);
					}
				}
				if (nextTile.tile_data.message == "scare")
				{
					tk2dSpriteAnimator wolf = LevelManager.instance.closestWolf(startTile);
					if (wolf)
					{
						Repin.inst.m_wolf = wolf;
						wolf.Play("Wolf");
						LevelManager.instance.playSound("wolf", null, 0f);
					}
				}
			}
		}
		// A pending block-end or lamp change repaths here and abandons this step.
		if (this.hasTraverseChanged())
		{
			return;
		}
		// A refused tile ends the walk. endTraverse then reads the node at the advanced index.
		if (!this.canWalkTile(tile, startTile))
		{
			this.endTraverse(null);
			return;
		}
		// An event that takes over stops Repin and replaces the path with one to the goal without
		// starting a tween.
		bool eventTookOver = this.checkEvent(tile, startTile);
		if (eventTookOver)
		{
			Debug.Log("Path index " + LevelManager.instance.getCurrentLevel().m_path_index + " of " + LevelManager.instance.getCurrentLevel().m_current_path.Count);
			if (LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, false, null))
			{
				Repin.inst.target = LevelManager.instance.getCurrentLevel().m_goal_tile;
			}
		}
		else
		{
			// A forced direction either ends the walk inside forceDirection or swaps in
			// m_force_tile as the tile to move to.
			if (this.checkForceDirection(startTile))
			{
				if (this.forceDirection(tile, startTile))
				{
					return;
				}
				tile = this.m_force_tile;
			}
			// animateToTile gets the tile by ref and may change it; its result says whether a move
			// tween should follow.
			bool startTween = this.m_animation.animateToTile(startTile, ref tile);
			LevelManager.instance.getCurrentLevel().setStartTile(tile, true);
			// The value is a DOMove duration, so doubling it for a hurt Repin halves the walking
			// speed.
			float a_speed = this.getSpeedForTile(startTile, tile);
			if (Repin.inst.isHurt)
			{
				a_speed *= 2f;
			}
			// With no tween no OnComplete follows, so this call is the last of the chain.
			if (startTween)
			{
				LevelManager.instance.fadeOutBlock(tile);
				LevelManager.instance.getCurrentLevel().m_current_layer = tile.tile_data.layer;
				LevelManager.instance.getCurrentLevel().setHasRepinTile(tile);
				this.m_animation.setScaleDirection(tile, startTile);
				// Linear move to the tile's position and z; completion calls traverse again for
				// the next node.
				this.m_traverse_tween = this.m_animation.m_animated_sprite.transform.DOMove(new Vector3(tile.tile_data.position.x, tile.tile_data.position.y, tile.z_value), a_speed, false).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.callbackTraverse));
				// The dark Repin copy mirrors the step by tile-index deltas, timing, animation and
				// facing.
				LevelManager.instance.moveDarkRepin(tile.xIndex() - startTile.xIndex(), tile.yIndex() - startTile.yIndex(), a_speed, this.m_animation.currentAnimation(), this.m_animation.m_animated_sprite.transform.localScale.x);
			}
		}
	}

	public void callbackTraverse()
	{
		// OnComplete target that runs the next step of the chain.
		this.traverse(false);
	}

	public void resetRepinColor()
	{
		// Full white at alpha 1 leaves the sprite's own colours untinted.
		this.m_animation.m_animated_sprite.Sprite.color = new Color(1f, 1f, 1f, 1f);
	}

	/// <summary>
	/// Returns true when it ended the traverse. Otherwise the tile to walk to is left in
	/// m_force_tile for the caller.
	/// </summary>
	private bool forceDirection(Tile a_current_tile, Tile a_last_tile)
	{
		// Example: a last tile at (4,7) with force (1,0) gives (5,7). If that tile is usable it is
		// taken directly.
		Tile forcedTile = LevelManager.instance.getCurrentLevel().getTileAt(a_last_tile.xIndex() + (int)this.force_direction.x, a_last_tile.yIndex() + (int)this.force_direction.y);
		if (forcedTile != null && !forcedTile.DISABLED)
		{
			a_current_tile = forcedTile;
		}
		else
		{
			// A disabled upper tile leads to a diagonal search into another layer. A missing tile,
			// or a disabled tile that is not upper, ends the walk.
			if (forcedTile != null && forcedTile.DISABLED && forcedTile.tile_data.upper)
			{
				Tile tile = null;
				if (forcedTile.tile_data.upper)
				{
					Debug.Log("look for lower tile");
					// Tries offsets 1 to 5, so from (4,7) it checks (5,6), (6,5) and so on up to
					// (9,2), stopping at the first hit.
					for (int i = 1; i < 6; i++)
					{
						tile = LevelManager.instance.getCurrentLevel().closestTileInOtherLayer(a_last_tile.xIndex() + i, a_last_tile.yIndex() - i, a_last_tile.tile_data.layer);
						if (tile != null)
						{
							break;
						}
					}
					if (tile != null)
					{
						a_current_tile = tile;
					}
					else
					{
						this.endTraverse(null);
						return true;
					}
				}
			}
			else
			{
				this.endTraverse(null);
				return true;
			}
		}
		// The parameter was only reassigned locally, so the result reaches traverse through
		// m_force_tile.
		this.m_force_tile = a_current_tile;
		return false;
	}

	public void startPortal()
	{
		// Runs when the portal timer ends: plays both sounds and starts the end portal's animator.
		LevelManager.instance.playSound("surprise", null, 0f);
		LevelManager.instance.playSound("lastportal", null, 0f);
		GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().Play();
	}

	private float getSpeedForTile(Tile a_from_tile, Tile a_to_tile)
	{
		// Returns a step duration from the distance between tile positions. For example 120 gives
		// 0.7 s, 100 gives 0.35 s, 64 gives 64/128 = 0.5 s and 40 gives 0.35 s.
		float distance = Vector2.Distance(a_from_tile.tile_data.position, a_to_tile.tile_data.position);
		if (distance > 110f)
		{
			return 0.7f;
		}
		if (distance > 70f)
		{
			return 0.35f;
		}
		if (distance > 60f)
		{
			return distance / 128f;
		}
		return 0.35f;
	}
}

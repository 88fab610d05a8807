/*
 * Drives the walking character as a two-state machine (idle and traverse) that update polls every
 * frame, and reacts to the string messages stored on tiles. A walk is prepared by
 * LevelManager.walkTo or by assigning the current level's m_current_path, with m_path_index at -1
 * meaning "assigned but not started". traverse then advances one node per DOTween DOMove, and that
 * tween's OnComplete calls traverse again until endTraverse picks what to do next. Most route
 * choices fall back through linked targets, closest targets and explorable tiles before going
 * idle. State is shared through the Repin.inst flags, the level's path and index, and the pause
 * fields that update checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RepinPath : RepinPathBase
{
	/// <summary>
	/// Tween for the step now in progress. When it is null, inactive or not playing, update's
	/// traverse branch treats the walk as not yet started. resetTraverseData and startTraverse kill
	/// it.
	/// </summary>
	public Tweener m_traverse_tween;

	private string m_qued_event = string.Empty;

	/// <summary>
	/// Current mode, read by update to choose the idle or traverse branch; setState copies the old
	/// value into m_last_state before overwriting it.
	/// </summary>
	public RepinWalk.RepinState m_state;

	public RepinWalk.RepinState m_last_state;

	/// <summary>
	/// Seconds spent idle since the last setState call. It drives the one-time investigate in
	/// update.
	/// </summary>
	private float m_idle_timer;

	/// <summary>
	/// Keeps handleOnInvestigate to one call per idle stay. setState clears it, so entering any
	/// state re-arms it.
	/// </summary>
	private bool m_investigated;

	/// <summary>
	/// Grid offset for a forced step, set to (1, 0) by checkForceDirection for "scare_right" tiles.
	/// It lives for one step: forceDirection reads it in the same traverse call, and the next
	/// traverse call zeroes it.
	/// </summary>
	private Vector2 force_direction = new Vector2(0f, 0f);

	/// <summary>
	/// Registers named handlers in the base class's callbacks table, so a tile message can reach
	/// them by name.
	/// </summary>
	public RepinPath()
	{
		this.callbacks.Add("secondBellRoom", new Action<string>(this.secondBellRoom));
		this.callbacks.Add("tempUpgrade", new Action<string>(this.tempUpgrade));
	}

	/// <summary>
	/// Toggles the mirror sprite between its LevelManager.spriteColor value and half transparency.
	/// If the tile named "Center" can be reached, it also hides both waterfalls and disables the
	/// tile the character stands on.
	/// </summary>
	public void secondBellRoom(string a_info)
	{
		Color color = this.repin_walk.m_mirror.Sprite.color;
		// Alpha above 0.1 counts as visible. Example: alpha 1 takes the spriteColor branch, and
		// alpha 0 is raised to 0.5.
		if (color.a > 0.1f)
		{
			this.repin_walk.m_mirror.Sprite.color = LevelManager.spriteColor(this.repin_walk.m_mirror.Sprite, true);
		}
		else
		{
			this.repin_walk.m_mirror.Sprite.color = new Color(this.repin_walk.m_mirror.Sprite.color.r, this.repin_walk.m_mirror.Sprite.color.g, this.repin_walk.m_mirror.Sprite.color.b, 0.5f);
		}
		// A non-empty path means "Center" is reachable. An empty list skips the whole waterfall
		// change.
		if (LevelManager.instance.getCurrentLevel().getPathTo(LevelManager.instance.getCurrentLevel().tileFromName("Center", string.Empty), true, null, null).Count > 0)
		{
			Waterfall[] componentsInChildren = GameObject.Find("Waterfall 10").GetComponentsInChildren<Waterfall>();
			foreach (Waterfall tp_waterfall in componentsInChildren)
			{
				tp_waterfall.setAlpha(0f);
			}
			Waterfall[] componentsInChildren2 = GameObject.Find("Waterfall 9").GetComponentsInChildren<Waterfall>();
			foreach (Waterfall tp_waterfall2 in componentsInChildren2)
			{
				tp_waterfall2.setAlpha(0f);
			}
			tk2dBaseSprite temp_sprite = GameObject.Find("Waterfall 9").GetComponent<tk2dSpriteAnimator>().Sprite;
			// Fades the "Waterfall 9" animator sprite to transparent white over half a second, on
			// top of the setAlpha(0) calls above.
			DOTween.To(() => temp_sprite.color, delegate(Color x) {
				temp_sprite.color = x;
			}, new Color(1f, 1f, 1f, 0f), 0.5f).SetEase(Ease.Linear);
			// Marks the character's current tile as disabled after the waterfalls are hidden.
			LevelManager.instance.getCurrentLevel().getRepinTile().DISABLED = true;
		}
	}

	public override RepinWalk.RepinState getState()
	{
		return this.m_state;
	}

	/// <summary>
	/// Sets the mode and resets the idle bookkeeping on every call, even when the state does not
	/// change. Calling setState(idle) again restarts the investigate countdown.
	/// </summary>
	public override void setState(RepinWalk.RepinState a_state)
	{
		// Entering traverse clears hasRepin on every automatic bell.
		if (a_state == RepinWalk.RepinState.traverse)
		{
			for (int i = 0; i < BellAutomatic.allAutoBells.Count; i++)
			{
				BellAutomatic.allAutoBells[i].hasRepin = false;
			}
		}
		this.m_investigated = false;
		this.m_idle_timer = 0f;
		this.m_last_state = this.m_state;
		this.m_state = a_state;
	}

	public override void update()
	{
		// While OSF plays, or the pick-up animation runs, no movement logic runs. m_osf_ended
		// copies isOsfPlaying each frame here. On the first frame after OSF stops, control reaches
		// the else branch with the flag still true, and the idle branch handles it once.
		if (LevelManager.instance.isOsfPlaying() || this.m_animation.currentAnimation() == this.m_animation.RepinPickUp)
		{
			this.m_osf_ended = LevelManager.instance.isOsfPlaying();
		}
		else
		{
			// A pending fall only waits for the camera. Once the sprite is within 8 units of the
			// LevelManager transform in 2D, waiting ends and the hurt stand animation starts.
			if (Repin.inst.fallToTile != null)
			{
				if (Repin.inst.waitForCamera)
				{
					float tp_distance = Mathf.Abs(Vector2.Distance(new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y), new Vector2(LevelManager.instance.transform.position.x, LevelManager.instance.transform.position.y)));
					if (tp_distance <= 8f)
					{
						Repin.inst.waitForCamera = false;
						this.m_animation.setRepinAnimation(this.m_animation.RepinHurtStand, false);
					}
				}
			}
			else
			{
				// A positive pause time counts up with deltaTime. When it reaches the target,
				// resetPause in the base class ends the pause, and nothing else runs on those
				// frames.
				if (this.m_pause_time > 0f)
				{
					if (this.m_pause_time == -2f)
					{
						return;
					}
					this.m_pause_current += Time.deltaTime;
					if (this.m_pause_current >= this.m_pause_time)
					{
						this.resetPause();
					}
				}
				else
				{
					// The idle branch runs several independent checks every frame in a fixed
					// order: investigate timeout, finished block, lamp change, OSF end, and bell
					// call. More than one can act in the same frame.
					if (this.m_state == RepinWalk.RepinState.idle)
					{
						this.m_idle_timer += Time.deltaTime;
						// Fires once per idle stay after m_max_idle_time seconds. If the character
						// is hurt, the timer restarts instead, so the investigate waits for
						// recovery.
						if (this.m_idle_timer > this.m_max_idle_time && !this.m_investigated)
						{
							if (!Repin.inst.isHurt)
							{
								this.m_investigated = true;
								this.handleOnInvestigate();
							}
							else
							{
								this.m_idle_timer = 0f;
							}
						}
						// A block finished moving while a temp upgrade is not active. If the
						// character is not on a target tile, the flag is consumed and a new route
						// is looked for.
						if (Repin.inst.endedBlock)
						{
							if (Repin.inst.tempUpgrade == string.Empty)
							{
								if (!LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
								{
									Repin.inst.endedBlock = false;
									List<SearchNode> list = null;
									// In a dark level, the first choice is the current underground
									// waypoint. list stays null otherwise, which makes the
									// condition below false.
									if (LevelManager.instance.m_dark_level)
									{
										if (LevelManager.instance.getCurrentLevel().current_underground_wp != null)
										{
											list = LevelManager.instance.getCurrentLevel().getPathTo(LevelManager.instance.getCurrentLevel().current_underground_wp, true, null, null);
										}
									}
									// Short-circuiting means walkTo is only called when a path to
									// the waypoint exists.
									if (list != null && list.Count > 0 && LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().current_underground_wp, false, null))
									{
										this.setState(RepinWalk.RepinState.traverse);
									}
									else if (!Repin.inst.stuckOnFence)
									{
										this.handleChangeOnTraverse();
										// The character stands on one of the illumination's extra
										// priority tiles, matched by tile index. It then heads to
										// the illumination's middle tile, but only when that path
										// has 1 to 5 nodes.
										if (Repin.inst.withinIllumination != null && Repin.inst.withinIllumination.lightBlock && Repin.inst.withinIllumination.prio_illumi_tiles_extra.Exists((Tile item) => item.index == Repin.inst.onTile.index))
										{
											List<SearchNode> pathTo = LevelManager.instance.getCurrentLevel().getPathTo(Repin.inst.withinIllumination.mid_tile, false, null, null);
											if (pathTo.Count < 6 && pathTo.Count > 0 && LevelManager.instance.walkTo(Repin.inst.withinIllumination.mid_tile, false, null))
											{
												this.setState(RepinWalk.RepinState.traverse);
											}
										}
									}
									else
									{
										// Held at a fence: the fence flag is consumed and the
										// character goes idle instead of recomputing the route.
										Repin.inst.stuckOnFence = false;
										this.setIdle(null, null, false);
									}
								}
							}
						}
						// Complements the block above: that block handles off-target tiles, and
						// this one sends the character from a target tile to the level goal. The
						// else clears a flag left set while a temp upgrade is active, so it is not
						// reprocessed on later frames.
						if (Repin.inst.endedBlock && Repin.inst.tempUpgrade == string.Empty && LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
						{
							if (LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true, null))
							{
								this.setState(RepinWalk.RepinState.traverse);
							}
							Repin.inst.endedBlock = false;
						}
						else if (Repin.inst.endedBlock)
						{
							Repin.inst.endedBlock = false;
						}
						// A lamp change triggers a new route only when canUpdatePath allows it and
						// Repin.inst.canStart is set. The sprite is unpaused first, because it may
						// have been frozen on a ladder.
						if (Repin.inst.lampHasChange && this.canUpdatePath() && Repin.inst.canStart)
						{
							this.m_animation.m_animated_sprite.Paused = false;
							this.handleChangeOnTraverse();
							Repin.inst.lampHasChange = false;
						}
						else if (Repin.inst.lampHasChange && LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.message.Contains("fallDown"))
						{
							string tp_message = string.Empty;
							string[] message_parts = LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.message.Split(new char[]
							{
								':'
							});
							int i;
							for (i = 0; i < message_parts.Length; i++)
							{
								if (message_parts[i].Contains("fallDown"))
								{
									tp_message = message_parts[i];
									break;
								}
							}
							Tile tp_to_tile = LevelManager.instance.getCurrentLevel().tileFromName(tp_message, string.Empty);
							if (tp_to_tile != null)
							{
								// When falling from a target tile, the sprite is flipped to x
								// scale -1 and faded in before the fall starts.
								if (LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target)
								{
									this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-1f, 1f, 1f);
									this.m_animation.fadeIn(0.5f);
								}
								this.fallToTile(tp_to_tile, LevelManager.instance.getCurrentLevel().getRepinTile(), string.Empty, string.Empty, false);
							}
						}
						// The first OSF end only clears the walk and arms m_act_after_osf. Later
						// OSF ends run handleAfterOSF, unless Repin.inst.handleAfterOSF was
						// cleared. That flag is set back to true right away, so clearing it skips
						// only one OSF.
						if (this.m_osf_ended)
						{
							if (!this.m_act_after_osf)
							{
								this.resetTraverseData();
								this.m_osf_ended = false;
								this.m_act_after_osf = true;
							}
							else
							{
								if (Repin.inst.handleAfterOSF)
								{
									this.resetTraverseData();
									if (this.handleAfterOSF())
									{
										this.setState(RepinWalk.RepinState.traverse);
									}
								}
								Repin.inst.handleAfterOSF = true;
								this.m_osf_ended = false;
							}
						}
						// A bell call waiting while idle is handled here, after all the checks
						// above.
						if (this.next_target != null)
						{
							this.handleBellCall();
						}
					}
					else if (this.m_state == RepinWalk.RepinState.traverse)
					{
						// A walk is started only when no step tween is running, the animation is
						// not paused, no block is moving, and a non-empty path is assigned with
						// index -1. While a step is in flight, index is at least 0, so this block
						// does not fire again.
						if ((this.m_traverse_tween == null || !this.m_traverse_tween.IsActive() || !this.m_traverse_tween.IsPlaying()) && !this.m_animation.m_paused && !Repin.inst.block_is_moving && LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_current_path.Count > 0 && LevelManager.instance.getCurrentLevel().m_path_index == -1)
						{
							// Leaving while a temp upgrade is active ends it. The tile message is
							// disabled after 1 s, and the shrine sprite fades back to its
							// spriteColor(true) value.
							if (Repin.inst.tempUpgrade != string.Empty)
							{
								Repin.inst.onTile.disableMessage(1f);
								Repin.inst.tempUpgrade = string.Empty;
								tk2dSprite sprt = GameObject.FindGameObjectWithTag("tmpUpgradeShrine").GetComponent<tk2dSprite>();
								DOTween.To(() => sprt.color, delegate(Color x) {
									sprt.color = x;
								}, LevelManager.spriteColor(sprt, true), 0.5f).SetEase(Ease.Linear);
							}
							// A pending bell call replaces the new path before any of it is
							// walked.
							if (this.next_target != null)
							{
								this.handleBellCall();
								return;
							}
							// The target is the owner of the last path node. endedBlock is cleared
							// so the idle branch does not also react to it.
							Repin.inst.target = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner;
							Repin.inst.endedBlock = false;
							LevelManager.instance.stopAllOfSound("fire");
							Debug.Log("Starting traverse " + this.m_animation.currentAnimation() + " " + LevelManager.instance.getCurrentLevel().m_current_path.Count);
							Debug.Log(Repin.inst.lampHasChange);
							// A starting animation is swapped for plain idle before the first move
							// is chosen.
							if (this.m_animation.isStarting())
							{
								this.m_animation.setRepinAnimation(this.m_animation.IdleAnimation, false);
							}
							// Ladder start, when already climbing or when the first two nodes are
							// ladder tiles. The first move is animated from node 0 to node 1, then
							// traverse takes over.
							if (this.m_animation.isClimbing() || (LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.ladder && LevelManager.instance.getCurrentLevel().m_current_path[1].owner.tile_data.ladder))
							{
								LevelManager.instance.playSound("ladder", null, 0f);
								this.m_animation.m_animated_sprite.Paused = false;
								this.m_animation.animateToTile(LevelManager.instance.getCurrentLevel().m_current_path[0].owner, ref LevelManager.instance.getCurrentLevel().m_current_path[1].owner);
								this.traverse(false);
							}
							else if (Repin.inst.isHurt && LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.name.Contains("Hurt"))
							{
								this.traverse(false);
							}
							else if (!LevelManager.instance.getCurrentLevel().m_current_path[0].owner.visited && LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.unlockDoor.Length > 0 && !LevelManager.instance.getCurrentLevel().m_current_path[0].owner.tile_data.single_linked)
							{
								LevelManager.instance.openDoorSwitch(LevelManager.instance.getCurrentLevel().m_current_path[0].owner, true);
								Debug.Log("Pausing");
								this.pause(1f, true);
							}
							else if (Repin.inst.onTile != null && Repin.inst.onTile.tile_data.message.Contains("pushBox"))
							{
								if (this.handleBasic(true, true))
								{
									this.traverse(false);
								}
							}
							else
							{
								this.m_animation.animateToTile(null, ref LevelManager.instance.getCurrentLevel().m_current_path[1].owner);
							}
							Debug.Log("Starting traverse " + this.m_animation.currentAnimation());
						}
						else if (Repin.inst.isWaiting)
						{
							if (LevelManager.instance.withinCamera(new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y), default(Vector2)))
							{
								Debug.Log("Waiting");
								Repin.inst.isWaiting = false;
								this.startTraverse();
							}
						}
						// While riding a moving block's ladder, the walk is dropped. The sprite is
						// frozen and parented to the block so it moves with it.
						if (Repin.inst.onBlockLadder && Repin.inst.block_is_moving)
						{
							LevelManager.instance.stopAllOfSound("ladder");
							this.resetTraverseData();
							this.m_animation.m_animated_sprite.Pause();
							LevelManager.instance.lockRepinToObject(this.m_animation.m_animated_sprite.gameObject, Repin.inst.hasBlock.gameObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Recomputes the route after the world changed. It tries the closest goal first, then a bridge
	/// tile within reach, then Repin.inst.target or handleBasic. If none of these work and the
	/// animation is not idle, it falls back to idle.
	/// </summary>
	public override void handleChangeOnTraverse()
	{
		this.resetTraverseData();
		Tile closestGoal = LevelManager.instance.getCurrentLevel().getClosestGoal(null, true, null, true);
		if (LevelManager.instance.walkTo(closestGoal, true, null))
		{
			this.setState(RepinWalk.RepinState.traverse);
		}
		else
		{
			Vector2 t_pos = new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y);
			// A bridge tile is enabled only for the path search. If no path results, it is
			// disabled again, so a failed probe leaves the tile as it was.
			Tile t_tile = LevelManager.instance.getCurrentLevel().bridgeTileWithinReach(t_pos, true);
			if (t_tile != null)
			{
				t_tile.DISABLED = false;
				List<SearchNode> pathTo = LevelManager.instance.getCurrentLevel().getPathTo(t_tile, true, null, null);
				int count = pathTo.Count;
				if (count > 0)
				{
					// The bridge path is assigned directly with index -1, after reset. The 0.5 s
					// non-traversing pause lets the idle pose show before update starts the walk.
					this.resetTraverseData();
					this.setIdle(null, null, false);
					LevelManager.instance.getCurrentLevel().m_current_path = pathTo;
					this.setState(RepinWalk.RepinState.traverse);
					this.pause(0.5f, false);
					return;
				}
				t_tile.DISABLED = true;
			}
			// If walking to the remembered target fails, handleBasic picks any reachable goal
			// instead.
			if (!LevelManager.instance.walkTo(Repin.inst.target, false, null))
			{
				if (this.handleBasic(true, true))
				{
					this.setState(RepinWalk.RepinState.traverse);
				}
			}
			else if (!Repin.inst.onTile.DISABLED && LevelManager.instance.getCurrentLevel().m_current_path != null && !LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner.DISABLED)
			{
				this.setState(RepinWalk.RepinState.traverse);
			}
			else if (this.m_state == RepinWalk.RepinState.idle && !this.m_animation.isIdling())
			{
				this.setIdle(null, null, false);
			}
		}
	}

	/// <summary>
	/// Runs once after a long idle. It enables bridge tiles near the sprite and then tries to walk
	/// somewhere. It returns true only when the linked-target or explorable walk succeeded. A
	/// handleBasic fallback still returns false, although it switches to traverse.
	/// </summary>
	public override bool handleOnInvestigate()
	{
		List<Tile> list = LevelManager.instance.getCurrentLevel().setBridgeTilesDisabled(false, new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y));
		// A null list from setBridgeTilesDisabled ends the investigation without changing state.
		if (list == null)
		{
			return false;
		}
		bool tp_walk_to = false;
		// A linked target is preferred, and explorable tiles within 10 are the fallback when there
		// is none.
		Tile tp_closest = LevelManager.instance.walkToClosestLinkedTarget(true, true, false);
		if (tp_closest != null)
		{
			tp_walk_to = LevelManager.instance.walkTo(tp_closest, true, null);
		}
		else
		{
			tp_walk_to = LevelManager.instance.walkToExplorable(10);
		}
		if (tp_walk_to)
		{
			this.setState(RepinWalk.RepinState.traverse);
			return true;
		}
		if (this.handleBasic(true, true))
		{
			this.setState(RepinWalk.RepinState.traverse);
		}
		else
		{
			this.setIdle(null, null, false);
		}
		return false;
	}

	/// <summary>
	/// Heads for the bell target stored in next_target. walkTo is called twice: first as a
	/// reachability test, then again after resetTraverseData has cleared the first path.
	/// next_target is cleared on success and on failure, so an unreachable bell is dropped.
	/// </summary>
	public override bool handleBellCall()
	{
		if (LevelManager.instance.walkTo(this.next_target, false, null))
		{
			if (Repin.inst.repin_mirror != null)
			{
				// A mirrored character, if present, advances one waypoint so it stays in step with
				// the bell walk.
				Repin.inst.repin_mirror.stepWaypoint();
			}
			this.resetTraverseData();
			LevelManager.instance.walkTo(this.next_target, false, null);
			this.setState(RepinWalk.RepinState.traverse);
			this.next_target = null;
			return true;
		}
		this.next_target = null;
		return false;
	}

	/// <summary>
	/// Chooses a destination after landing from a fall: closest target, then linked target, then
	/// explorable tiles. It goes idle only if all three fail. The linked-target walkTo result is
	/// not checked, so finding the tile counts as success.
	/// </summary>
	public override bool handleAfterFall()
	{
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

	/// <summary>
	/// Sends the character to the closest light tile. scared is set first and stays true even when
	/// no walk is found. It is set again after resetTraverseData, because that call clears scared.
	/// </summary>
	public override bool handleOnDark()
	{
		Repin.inst.scared = true;
		Tile tile = LevelManager.instance.getCurrentLevel().closestLightTile();
		if (tile != null)
		{
			this.resetTraverseData();
			if (LevelManager.instance.walkTo(tile, false, null))
			{
				Repin.inst.scared = true;
				this.setState(RepinWalk.RepinState.traverse);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks a walk after OSF. The special underground gate tile looks for a lit nearby block or a
	/// close light tile. Other tiles use handleBasic or their own tile message.
	/// </summary>
	public override bool handleAfterOSF()
	{
		if (Repin.inst.onTile.tile_data.name == "undergroundGateSpecialOSF")
		{
			Block block = LevelManager.instance.closestBlock();
			// The closest block counts only when its light is on. Its middle tile is tried with
			// both path modes and accepted at 1 to 13 nodes.
			if (block != null && block.m_block_light.isOn)
			{
				List<SearchNode> pathTo = LevelManager.instance.getCurrentLevel().getPathTo(block.mid_tile, true, null, null);
				if (pathTo.Count > 0 && pathTo.Count < 14)
				{
					// scared is raised before each search and lowered when the path is rejected,
					// so it stays true only when a path is taken. The path is assigned with index
					// -1, so update starts it.
					Repin.inst.scared = true;
					LevelManager.instance.getCurrentLevel().m_current_path = pathTo;
					LevelManager.instance.getCurrentLevel().m_path_index = -1;
					Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
					return true;
				}
				Repin.inst.scared = true;
				List<SearchNode> pathTo2 = LevelManager.instance.getCurrentLevel().getPathTo(block.mid_tile, false, null, null);
				if (pathTo2.Count > 0 && pathTo2.Count < 14)
				{
					Repin.inst.scared = true;
					LevelManager.instance.getCurrentLevel().m_current_path = pathTo2;
					LevelManager.instance.getCurrentLevel().m_path_index = -1;
					Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
					return true;
				}
				Repin.inst.scared = false;
			}
			// Otherwise, light tiles are tried in the order closestLightTilesList gives them, and
			// the first path of 1 to 5 nodes is accepted.
			List<KeyValuePair<Tile, float>> list = LevelManager.instance.getCurrentLevel().closestLightTilesList();
			bool tp_walk_to = false;
			foreach (KeyValuePair<Tile, float> keyValuePair in list)
			{
				int tp_length = 6;
				Tile key = keyValuePair.Key;
				Repin.inst.scared = true;
				List<SearchNode> pathTo3 = LevelManager.instance.getCurrentLevel().getPathTo(key, true, null, null);
				if (pathTo3.Count > 0 && pathTo3.Count < tp_length)
				{
					Repin.inst.scared = true;
					LevelManager.instance.getCurrentLevel().m_current_path = pathTo3;
					LevelManager.instance.getCurrentLevel().m_path_index = -1;
					Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
					tp_walk_to = true;
					break;
				}
				Repin.inst.scared = false;
			}
			// No light tile is close enough, so the character goes idle in the scared pose.
			if (!tp_walk_to)
			{
				Repin.inst.scared = false;
				Repin.inst.repin_walk.m_repin_path.setIdle(null, null, true);
				return false;
			}
			return true;
		}
		else
		{
			// Any other tile: handleBasic without direct paths. If it finds nothing, the current
			// tile's message decides the pose.
			bool tp_walk_to2 = this.handleBasic(false, true);
			if (!tp_walk_to2)
			{
				Tile currentTile = LevelManager.instance.getCurrentLevel().getRepinTile();
				this.handleTileMessage(currentTile.tile_data.message, currentTile, null);
			}
			return tp_walk_to2;
		}
	}

	/// <summary>
	/// Shared fallback for choosing a destination, in order: closest linked target, closest target,
	/// explorable tiles within 10. m_state_type records which rule won, and endTraverse checks it
	/// for "closest_target".
	/// </summary>
	public override bool handleBasic(bool a_directh_path = true, bool a_linked_target_direct = true)
	{
		Tile tile = LevelManager.instance.walkToClosestLinkedTarget(a_linked_target_direct, true, true);
		if (tile != null)
		{
			// The walkTo result is not checked, so finding a linked tile alone returns true.
			LevelManager.instance.walkTo(tile, true, null);
			this.m_state_type = "linked_target";
			return true;
		}
		if (LevelManager.instance.walkToClosestTarget(0, a_directh_path))
		{
			this.m_state_type = "closest_target";
			return true;
		}
		this.m_state_type = "explore_target";
		return LevelManager.instance.walkToExplorable(10);
	}

	/// <summary>
	/// Resumes after a pause, in order: a pending bell call, a linked target (looked up before the
	/// bell check), or the existing path. Resuming reads the last node, so it expects
	/// m_current_path to still be set.
	/// </summary>
	public override void handleAfterPause()
	{
		Tile tile = LevelManager.instance.walkToClosestLinkedTarget(false, true, true);
		if (this.next_target != null)
		{
			this.handleBellCall();
		}
		else if (tile != null)
		{
			Debug.Log("Walk through linking targets");
			this.resetTraverseData();
			LevelManager.instance.walkTo(tile, true, null);
			this.setState(RepinWalk.RepinState.traverse);
		}
		else
		{
			Debug.Log("Keep same traverse after pause");
			Repin.inst.target = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner;
			this.traverse(false);
		}
	}

	/// <summary>
	/// Starts a fall onto a_tile. It sets facing and depth, registers the tile as both the
	/// character tile and the start tile, and plays the fall animation. update then waits on
	/// Repin.inst.fallToTile until the camera arrives.
	/// </summary>
	public override void fallToTile(Tile a_tile, Tile a_from_tile = null, string a_force_direction = "", string a_animation_override = "", bool a_fall_direct = false)
	{
		this.resetRepinColor();
		// An explicit "right" or "left" sets x scale to 1 or -1. Without one, a from-tile whose
		// name contains "Right" faces scale 1, and anything else keeps the current facing.
		if (a_force_direction != string.Empty)
		{
			if (a_force_direction == "right")
			{
				this.m_animation.m_animated_sprite.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else if (a_force_direction == "left")
			{
				this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
		}
		else if (a_from_tile != null && a_from_tile.tile_data.name.Contains("Right"))
		{
			this.m_animation.m_animated_sprite.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		// Depth shift for the fall: -5 normally, -100 when falling from a tile disabled by a lamp.
		// It is added to the current z, not set as an absolute value.
		float z_offset = -5f;
		if (a_from_tile != null && a_from_tile.disabledByLamp != null)
		{
			z_offset = -100f;
		}
		this.m_animation.m_animated_sprite.transform.position = new Vector3(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y, this.m_animation.m_animated_sprite.transform.position.z + z_offset);
		Repin.inst.fallToTile = a_tile;
		LevelManager.instance.playSound("repinfall", null, 0f);
		LevelManager.instance.getCurrentLevel().setHasRepinTile(a_tile);
		LevelManager.instance.getCurrentLevel().setStartTile(a_tile, true);
		// A non-direct fall uses the override animation when one is given, otherwise
		// RepinFallScaredStart. A direct fall uses the animation helper's own scared-fall start.
		if (!a_fall_direct)
		{
			this.m_animation.setRepinAnimation((!(a_animation_override == string.Empty)) ? a_animation_override : this.m_animation.RepinFallScaredStart, false);
		}
		else
		{
			this.m_animation.repinFallScaredStart();
		}
	}

	/// <summary>
	/// Drops the path and index only. Unlike resetTraverseData, it leaves the step tween and the
	/// scared flag untouched.
	/// </summary>
	public void cancelClimb()
	{
		LevelManager.instance.getCurrentLevel().m_current_path = null;
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
	}

	/// <summary>
	/// Clears the walk: no path, index -1, no tween, not scared. Callers that need scared again,
	/// such as handleOnDark, set it after this call.
	/// </summary>
	public override void resetTraverseData()
	{
		LevelManager.instance.getCurrentLevel().m_current_path = null;
		LevelManager.instance.getCurrentLevel().m_path_index = -1;
		if (this.m_traverse_tween != null)
		{
			this.m_traverse_tween.Kill(false);
		}
		this.m_traverse_tween = null;
		Repin.inst.scared = false;
	}

	/// <summary>
	/// Acts on a tile message and returns true when it used the message. Callers then stop their
	/// own handling, and false lets them continue.
	/// </summary>
	public override bool handleTileMessage(string a_message, Tile a_current_tile, Tile a_last_tile)
	{
		// Idle-type messages. "fireLeft", "fireRight" and "RepinPrayLoop" must match exactly,
		// while the other words may appear anywhere in the message. If an explorable tile within 5
		// exists, the character walks there instead of posing.
		if (a_message.Contains("idleLeft") || a_message.Contains("idleRight") || a_message == "fireLeft" || a_message == "fireRight" || a_message.Contains("fallDown") || a_message == "RepinPrayLoop")
		{
			if (!LevelManager.instance.walkToExplorable(5))
			{
				if (a_message.Contains("fire"))
				{
					LevelManager.instance.playSound("fire", null, 0f);
				}
				// Pose choice: RepinPrayLoop plays RepinInvestOneHand, any "fire" plays the warm
				// start plus the fire sound, "Back" plays the back idle, and everything else plays
				// plain idle.
				if (a_message == "RepinPrayLoop")
				{
					this.m_animation.setRepinAnimation("RepinInvestOneHand", false);
				}
				else if (a_message.Contains("fire"))
				{
					this.m_animation.setRepinAnimation(this.m_animation.RepinWarmStart, false);
				}
				else if (a_message.Contains("Back"))
				{
					this.m_animation.setRepinAnimation(this.m_animation.IdleBackAnimation, false);
				}
				else
				{
					this.m_animation.setRepinAnimation(this.m_animation.IdleAnimation, false);
				}
				// Facing: these substrings give x scale 1, and all others give -1. Example:
				// "fireRight" gives the warm start, the fire sound and scale -1.
				if (a_message.Contains("idleLeft") || a_message.Contains("fireLeft") || a_message.Contains("fallDown") || a_message.Contains("RepinInvestOneHand"))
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
			return true;
		}
		// Message of the form "startLamp:ID": every serial lamp whose id equals the part after the
		// first colon is activated. The tile message is then cleared, so it fires only once, and
		// facing follows "Left" in the message.
		if (a_message.Contains("startLamp"))
		{
			string[] lamp_parts = a_message.Split(new char[]
			{
				':'
			});
			foreach (SerialLampTrigger serialLampTrigger in LevelManager.instance.m_serial_lamps)
			{
				if (serialLampTrigger.id == lamp_parts[1])
				{
					serialLampTrigger.activate(1.5f);
				}
			}
			a_current_tile.tile_data.message = string.Empty;
			this.setIdle(a_current_tile, a_last_tile, false);
			this.m_animation.m_animated_sprite.transform.localScale = new Vector3((!a_message.Contains("Left")) ? -1f : 1f, this.m_animation.m_animated_sprite.transform.localScale.y, this.m_animation.m_animated_sprite.transform.localScale.z);
			Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinInvestOneHandAlt", false);
			return true;
		}
		// Message of the form "tempUpgrade:NAME": NAME is stored and the character prays idle.
		// While it is set, update's idle branch does not reroute after blocks, and the next walk
		// start clears it.
		if (a_message.Contains("tempUpgrade"))
		{
			string[] upgrade_parts = a_message.Split(new char[]
			{
				':'
			});
			Repin.inst.tempUpgrade = upgrade_parts[1];
			this.m_animation.setRepinAnimation("RepinPrayLoop", false);
			this.setState(RepinWalk.RepinState.idle);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Callback form of the temp upgrade. It also clears the target and sets return_after_callback.
	/// The shrine fades to its spriteColor(false) value, the opposite of the fade-back when the
	/// walk resumes.
	/// </summary>
	public void tempUpgrade(string a_upgrade)
	{
		Repin.inst.tempUpgrade = a_upgrade;
		this.m_animation.setRepinAnimation("RepinPrayLoop", false);
		Repin.inst.target = null;
		this.setState(RepinWalk.RepinState.idle);
		this.return_after_callback = true;
		tk2dSprite sprt = GameObject.FindGameObjectWithTag("tmpUpgradeShrine").GetComponent<tk2dSprite>();
		DOTween.To(() => sprt.color, delegate(Color x) {
			sprt.color = x;
		}, LevelManager.spriteColor(sprt, false), 0.5f).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Moves the sprite instantly to a tile's position and z_value, without animation, after
	/// dropping the current walk.
	/// </summary>
	public override void transportToTile(Tile a_to_tile)
	{
		this.resetTraverseData();
		LevelManager.instance.getCurrentLevel().setHasRepinTile(a_to_tile);
		this.m_animation.m_animated_sprite.transform.position = new Vector3(a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, a_to_tile.z_value);
	}

	/// <summary>
	/// Puts the character in the idle state. A calm pose faces the way it came when both tiles are
	/// given, otherwise it uses the back idle. The scared pose is used when a_scared or
	/// Repin.inst.forceScareIdle is set.
	/// </summary>
	public override void setIdle(Tile a_current_tile, Tile a_last_tile, bool a_scared = false)
	{
		if (!a_scared && !Repin.inst.forceScareIdle)
		{
			if (a_current_tile != null && a_last_tile != null)
			{
				this.m_animation.setDirectionAnimation(a_current_tile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, a_last_tile);
			}
			else
			{
				this.m_animation.setRepinAnimation(this.m_animation.IdleBackAnimation, false);
			}
		}
		else if (this.m_animation.currentAnimation() == "RepinScaredIdleStart")
		{
			int currentFrame = this.m_animation.m_animated_sprite.CurrentFrame;
			int frame_count = this.m_animation.m_animated_sprite.CurrentClip.frames.Length;
			this.m_animation.setRepinAnimation("RepinScaredIdleEndReverse", false);
			this.m_animation.m_animated_sprite.SetFrame(frame_count - currentFrame);
		}
		else
		{
			this.m_animation.setRepinAnimation("RepinScaredIdleStart", false);
		}
		this.setState(RepinWalk.RepinState.idle);
	}

	/// <summary>
	/// True when the message contains any entry as a substring. Example: "fence_gate" matches
	/// "fence". An empty list returns false.
	/// </summary>
	public bool containsMessage(string a_message, ref List<string> a_skip_list)
	{
		foreach (string value in a_skip_list)
		{
			if (a_message.Contains(value))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Finishes a walk and decides what happens next. The order is: path bookkeeping, goals and
	/// doors, tile messages, level exit, healing shrine, slide, train, bridge, and handleBasic with
	/// an idle fallback. Every read of the path happens before resetTraverseData clears it.
	/// </summary>
	public override void endTraverse(Tile a_tile = null)
	{
		// The slide flag is captured before it is cleared, because the slide rerouting near the
		// end needs it.
		bool slide = Repin.inst.slide;
		Repin.inst.slide = false;
		Repin.inst.suddenStop = false;
		// A pending restCanAffect restores canAffect exactly once.
		if (Repin.inst.restCanAffect)
		{
			Repin.inst.canAffect = true;
			Repin.inst.restCanAffect = false;
		}
		Tile repin_tile = LevelManager.instance.getCurrentLevel().getRepinTile();
		Tile last_tile = null;
		Tile path_end_tile = null;
		// The previous and final path tiles are known only when at least one step was taken (index
		// above 0).
		if (LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_current_path.Count > 0 && LevelManager.instance.getCurrentLevel().m_path_index > 0)
		{
			last_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner;
			path_end_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner;
		}
		// Without a_tile, the end tile is the node at the current index, which requires the path
		// to still be set.
		Tile end_tile = (a_tile == null) ? LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner : a_tile;
		Tile previous_tile = null;
		if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
		{
			previous_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner;
		}
		this.resetTraverseData();
		// Messages handled by other code. A repin tile whose message contains any of these skips
		// the generic message handling below.
		List<string> skip_list = new List<string>();
		skip_list.Add("fence");
		skip_list.Add("callback");
		skip_list.Add("blocked");
		skip_list.Add("blockPoint");
		skip_list.Add("run");
		skip_list.Add("fallDown");
		skip_list.Add("setName");
		skip_list.Add("water");
		skip_list.Add("corner");
		// In darkness, the character only idles, stops RepinWalk updates and frees blocks for use.
		if (Repin.inst.inDarkness)
		{
			this.setIdle(null, null, false);
			Repin.inst.repin_walk.dontUpdate = true;
			Block.canUseBlock = true;
			return;
		}
		// Reaching a sub-goal: one without a door disables goal tiles by name. One with a door
		// stops being a goal, leaves the target list and opens its door if not yet visited. In a
		// dark level, matching the current underground waypoint advances to the next one.
		if (end_tile.tile_data.goal && LevelManager.instance.getCurrentLevel().isSubGoal(end_tile))
		{
			if (end_tile.tile_data.unlockDoor.Length == 0)
			{
				LevelManager.instance.getCurrentLevel().disableGoalTiles(end_tile.tile_data.name);
			}
			else
			{
				end_tile.tile_data.goal = false;
				LevelManager.instance.getCurrentLevel().m_target_tiles.Remove(end_tile);
				if (!end_tile.visited)
				{
					LevelManager.instance.openDoorSwitch(end_tile, true);
				}
			}
			if (LevelManager.instance.m_dark_level && end_tile.index == LevelManager.instance.getCurrentLevel().current_underground_wp.index)
			{
				LevelManager.instance.getCurrentLevel().nextUndergroundWp();
			}
		}
		else if (repin_tile.tile_data.target && repin_tile.tile_data.unlockDoor.Length > 0 && !repin_tile.isTimedSwitch())
		{
			LevelManager.instance.openDoorSwitch(repin_tile, true);
		}
		// The block shrine is reached once: its tile is disabled and marked visited, and the
		// shrine object is told the character is there.
		if (end_tile.tile_data.name == "blockShrine")
		{
			end_tile.DISABLED = true;
			end_tile.visited = true;
			GameObject.FindGameObjectWithTag("blockShrine").GetComponent<BlockShrine>().atShrine = true;
		}
		// A "fallDown" message on a target tile is passed to handleTileMessage first, and if it is
		// used, nothing else runs.
		if (repin_tile.tile_data.message.Length > 0 && repin_tile.tile_data.message.Contains("fallDown") && repin_tile.tile_data.target && this.handleTileMessage(repin_tile.tile_data.message, repin_tile, last_tile))
		{
			Debug.Log("handled message");
			return;
		}
		// Callback tiles run their callback, then head for the lit bell whose closest target has
		// the shortest non-empty path. Example: path lengths 7, 0 and 4 pick the 4, because 0
		// means unreachable. Without a bell, handleBasic or idle is used, and the method always
		// returns here.
		if (repin_tile.tile_data.message.Contains("callback"))
		{
			this.doCallback(repin_tile.tile_data.message);
			Bell closest_bell = null;
			float closest_count = -1f;
			foreach (Bell bell in LevelManager.instance.m_bells)
			{
				if (bell.isOn())
				{
					Tile bell_target = bell.closest_target();
					if (bell_target != null)
					{
						float count = LevelManager.instance.getCurrentLevel().getPathTo(bell_target, true, null, null).Count;
						if (count > 0 && (closest_bell == null || count < closest_count))
						{
							closest_bell = bell;
							closest_count = count;
						}
					}
				}
			}
			if (closest_bell != null)
			{
				LevelManager.instance.walkTo(closest_bell.closest_target(), false, null);
				this.setState(RepinWalk.RepinState.traverse);
			}
			else
			{
				bool walk_found = this.handleBasic(true, true);
				if (walk_found)
				{
					this.setState(RepinWalk.RepinState.traverse);
				}
				else
				{
					this.resetTraverseData();
					this.setIdle(null, null, false);
				}
			}
			return;
		}
		if (repin_tile.tile_data.message.Length > 0 && !this.containsMessage(repin_tile.tile_data.message, ref skip_list) && !repin_tile.tile_data.ladder)
		{
			// A train tile locks the character to the first unbroken train whose current tile
			// index matches. If no train matches, handling falls through to the checks below.
			if (repin_tile.tile_data.message.Contains("train"))
			{
				for (int i = 0; i < LevelManager.instance.m_trains.Count; i++)
				{
					if (!LevelManager.instance.m_trains[i].broken && LevelManager.instance.m_trains[i].current_tile.tile_data.tile_index.Equals(repin_tile.tile_data.tile_index))
					{
						// The camera follows the train only when free camera movement is off.
						if (!LevelManager.instance.canMoveCamera)
						{
							LevelManager.instance.camera().followObject(LevelManager.instance.m_trains[i].gameObject, false, 1f);
						}
						if (!Repin.inst.isHurt)
						{
							this.setIdle(end_tile, previous_tile, false);
						}
						else
						{
							this.m_animation.setRepinAnimation(this.m_animation.RepinHurtIntoHunch, false);
							this.setState(RepinWalk.RepinState.idle);
						}
						LevelManager.instance.m_trains[i].lockRepin(this.repin_walk);
						return;
					}
				}
			}
			else if (repin_tile.tile_data.message == "telescope")
			{
				this.m_animation.setRepinAnimation(this.m_animation.IdleAnimation, false);
				Telescope telescope = LevelManager.instance.telescope;
				telescope.activate(repin_tile);
				this.pause(-2f, true);
				return;
			}
			// Timed switches open with false, and unvisited door triggers open with true.
			if (repin_tile.isTimedSwitch())
			{
				LevelManager.instance.openDoorSwitch(repin_tile, false);
			}
			if (repin_tile.tile_data.unlockDoor.Length > 0 && !repin_tile.visited)
			{
				LevelManager.instance.openDoorSwitch(repin_tile, true);
			}
			// On a target within 1 to 5 tiles of the goal, the walk continues to the goal.
			// m_investigated is set after setState, because setState clears it, so the idle
			// investigate stays off.
			if (repin_tile.tile_data.target)
			{
				int goal_length = LevelManager.instance.getCurrentLevel().lengthToTile(LevelManager.instance.getCurrentLevel().m_goal_tile, true, repin_tile);
				if (goal_length > 0 && goal_length <= 5)
				{
					LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true, null);
					this.setState(RepinWalk.RepinState.traverse);
				}
				this.m_investigated = true;
			}
			if (this.handleTileMessage(repin_tile.tile_data.message, repin_tile, last_tile))
			{
				return;
			}
		}
		else if (repin_tile.tile_data.goal && repin_tile.tile_data.unlockDoor.Length > 0 && repin_tile.tile_data.link.Length > 0)
		{
			if (repin_tile.tile_data.name.Contains("secret_goal"))
			{
				Save.SetInt(repin_tile.tile_data.name, 1);
				LevelManager.instance.saveLevelState();
			}
			this.m_animation.setDirectionAnimation(repin_tile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, last_tile);
			LevelManager.instance.nextLevel(a_tile);
			return;
		}
		// A hurt character at the healing shrine stops with canStart off and shows the shrine's
		// activate sprite, waiting for the player.
		if (end_tile.tile_data.name == "healShrine" && Repin.inst.isHurt)
		{
			Repin.inst.canStart = false;
			this.m_animation.setRepinAnimation(this.m_animation.RepinHurtIntoHunch, false);
			this.setState(RepinWalk.RepinState.idle);
			UnityEngine.Object.FindObjectOfType<HealingShrine>().showCanActivateSprite();
			return;
		}
		// After a slide, rerouting uses a linear ease for the next tweens.
		if (slide)
		{
			this.m_tween_ease = Ease.Linear;
			this.handleChangeOnTraverse();
			return;
		}
		// A reachable train tile takes priority over the general fallback.
		Tile train_tile = Train.closestTrainTile();
		if (train_tile != null && LevelManager.instance.walkTo(train_tile, false, null))
		{
			this.setState(RepinWalk.RepinState.traverse);
			return;
		}
		// The walk stopped before its final node: a reachable bridge tile is tried the same way as
		// in handleChangeOnTraverse. Here the pause is set before the path is assigned.
		if (repin_tile != null && path_end_tile != null && repin_tile.index != path_end_tile.index)
		{
			Vector2 t_pos = new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y);
			Tile t_tile = LevelManager.instance.getCurrentLevel().bridgeTileWithinReach(t_pos, false);
			if (t_tile != null)
			{
				t_tile.DISABLED = false;
				List<SearchNode> pathTo = LevelManager.instance.getCurrentLevel().getPathTo(t_tile, true, null, null);
				if (pathTo.Count > 0)
				{
					this.resetTraverseData();
					this.setIdle(end_tile, previous_tile, false);
					this.pause(0.5f, false);
					LevelManager.instance.getCurrentLevel().m_current_path = pathTo;
					this.setState(RepinWalk.RepinState.traverse);
					return;
				}
				t_tile.DISABLED = true;
			}
		}
		// A lamp-disabled tile sets scared before handleBasic searches.
		if (repin_tile.disabledByLamp != null)
		{
			Repin.inst.scared = true;
		}
		bool has_walk = this.handleBasic(true, true);
		// With no walk, or while a block is moving: a disabled tile gives the scared idle. On a
		// ladder that is not a bottom ladder, or while climbing, the sprite is frozen in place in
		// the idle state. Otherwise a calm idle is used.
		if (!has_walk || Repin.inst.block_is_moving)
		{
			Debug.Log("Set inactive state");
			if (Repin.inst.onTile.DISABLED)
			{
				this.setIdle(end_tile, previous_tile, true);
			}
			else if ((end_tile.tile_data.ladder && !end_tile.tile_data.message.Contains("bottomLadder")) || this.m_animation.isClimbing())
			{
				if (this.m_animation.isClimbing())
				{
					LevelManager.instance.stopAllOfSound("ladder");
				}
				this.m_animation.m_animated_sprite.Pause();
				this.setState(RepinWalk.RepinState.idle);
			}
			else
			{
				this.setIdle(end_tile, previous_tile, false);
			}
		}
		else if (LevelManager.instance.hasEyetracker && has_walk && this.m_state_type == "closest_target")
		{
			this.setIdle(end_tile, previous_tile, false);
			this.pause(2f, true);
			this.can_interupt_pause = true;
		}
		else if (has_walk)
		{
			this.setState(RepinWalk.RepinState.traverse);
		}
	}

	/// <summary>
	/// Decides whether the next step may enter a_tile, and also plays the nearest fence animation
	/// the first time an open fence gate is passed.
	/// </summary>
	public bool canWalkTile(Tile a_tile, Tile a_last_tile)
	{
		// A lamp-disabled tile not stuck to anything blocks the step, unless the character is
		// already coming from a lamp-disabled tile. This lets it keep moving inside the dark area.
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
		// A closed gate blocks the step and sets at_gate, which traverse resets at the start of
		// the next step.
		if (a_tile.tile_data.gate_door && !a_tile.gate_open)
		{
			Repin.inst.at_gate = true;
			Debug.Log("At gate");
			return false;
		}
		// First pass through an open fence gate with a single-linked trigger: the tile is marked
		// visited and the closest fence by straight-line distance plays. The step is still
		// allowed.
		if (a_tile.tile_data.gate_door && a_tile.gate_open && a_tile.m_door_switch_interface.triggers[0].tile_data.single_linked && !a_tile.visited && a_tile.tile_data.message.Contains("fence"))
		{
			Repin.inst.at_gate = true;
			Debug.Log("Open Gate");
			GameObject[] fences = GameObject.FindGameObjectsWithTag("fence");
			GameObject closest_fence = null;
			a_tile.visited = true;
			float closest_distance = 0f;
			for (int i = 0; i < fences.Length; i++)
			{
				float tp_x = a_tile.tile_data.position.x - fences[i].transform.position.x;
				float tp_y = a_tile.tile_data.position.y - fences[i].transform.position.y;
				float distance = Mathf.Sqrt(tp_x * tp_x + tp_y * tp_y);
				// The null check seeds the search with the first fence, because closest_distance
				// starts at 0.
				if (distance < closest_distance || closest_fence == null)
				{
					closest_distance = distance;
					closest_fence = fences[i];
				}
			}
			if (closest_fence != null)
			{
				closest_fence.GetComponent<Fence>().play();
			}
		}
		return true;
	}

	/// <summary>
	/// Stores the pause and restarts its clock. a_traverse is kept for the base class's resume
	/// logic. update only counts down positive times, so the default -2 is not counted there.
	/// </summary>
	public override void pause(float a_time = -2f, bool a_traverse = true)
	{
		this.m_pause_traverse = a_traverse;
		this.m_pause_time = a_time;
		this.m_pause_current = 0f;
	}

	/// <summary>
	/// Only the exact message "scare_right" forces a step one column to the right.
	/// </summary>
	public bool checkForceDirection(Tile a_tile)
	{
		if (a_tile.tile_data.message.Length > 0 && a_tile.tile_data.message == "scare_right")
		{
			this.force_direction = new Vector2(1f, 0f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handles one-off events when stepping from a_last_tile onto a_tile. Returns true when an
	/// event stopped normal stepping.
	/// </summary>
	public bool checkEvent(Tile a_tile, Tile a_last_tile)
	{
		// unlockDoor is a colon-separated list of door tile names, and empty parts are skipped.
		string[] door_names = a_tile.tile_data.unlockDoor.Split(new char[]
		{
			':'
		});
		for (int i = 0; i < door_names.Length; i++)
		{
			if (!(door_names[i] == string.Empty))
			{
				Tile door_tile = LevelManager.instance.getCurrentLevel().tileFromName(door_names[i], string.Empty);
				if (door_tile != null && a_tile.tile_data.unlockDoor.Length > 0 && door_tile.m_door_switch_interface != null)
				{
					// A single-linked trigger fires when its door is a flood gate, or when the
					// door is closed and the trigger is unvisited. A lamp-disabled trigger only
					// gives the scared idle. Otherwise its item script plays, it is marked
					// visited, and the door opens.
					if (door_tile.m_door_switch_interface.floodGate || (!door_tile.gate_open && !a_tile.visited))
					{
						if (a_tile.tile_data.single_linked)
						{
							if (a_tile.disabledByLamp)
							{
								this.setIdle(a_tile, a_last_tile, true);
								return true;
							}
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
			}
		}
		// Leaving an unvisited drawer, letter or shoe tile plays the script named by its message.
		// For "wifeTrigger" there is a 6 s delay and the wife moves to her next waypoint.
		if (a_last_tile.tile_data.message.Contains("drawer") || a_last_tile.tile_data.message.Contains("letter") || a_last_tile.tile_data.message.Contains("Shoe"))
		{
			if (!a_last_tile.visited)
			{
				float a_delay = 0f;
				if (a_last_tile.tile_data.name == "wifeTrigger")
				{
					a_delay = 6f;
					WifeTrigger wife_trigger = UnityEngine.Object.FindObjectOfType<WifeTrigger>().GetComponent<WifeTrigger>();
					wife_trigger.nextWaypoint();
				}
				// A pick-up animation plays when the tile has an item or is "drawerLocketKey", and
				// the item object fades over 1.8 s. Otherwise the character idles.
				if (a_last_tile.tile_data.item.Length > 0 || a_last_tile.tile_data.message == "drawerLocketKey")
				{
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
				LevelManager.instance.playScript(a_last_tile.tile_data.message, true, a_delay);
				return true;
			}
		}
		// The piano only plays a sound, and the walk continues because false is returned.
		if (a_last_tile.tile_data.message == "piano")
		{
			LevelManager.instance.playSound("piano", null, 0f);
		}
		return false;
	}

	/// <summary>
	/// Rerouting is allowed only without a wolf encounter, while not scared, and when the
	/// character's tile exists and is not a target tile.
	/// </summary>
	public bool canUpdatePath()
	{
		return !(Repin.inst.m_wolf != null) && !Repin.inst.scared && LevelManager.instance.getCurrentLevel().getRepinTile() != null && !LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target;
	}

	/// <summary>
	/// Checked before every step. A finished block (when canAffect is set) or a lamp change (when
	/// not hurt) reroutes through handleChangeOnTraverse and consumes its flag. true tells traverse
	/// to skip the step it was about to take.
	/// </summary>
	public override bool hasTraverseChanged()
	{
		if (Repin.inst.endedBlock && this.canUpdatePath() && Repin.inst.canAffect)
		{
			this.handleChangeOnTraverse();
			Repin.inst.endedBlock = false;
			return true;
		}
		if (Repin.inst.lampHasChange && this.canUpdatePath() && !Repin.inst.isHurt)
		{
			this.handleChangeOnTraverse();
			Repin.inst.lampHasChange = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Kills any running step tween before stepping, so two tweens never drive the sprite at once.
	/// The field is not cleared here, because traverse assigns a new tween.
	/// </summary>
	public override bool startTraverse()
	{
		if (this.m_traverse_tween != null)
		{
			Debug.Log("Already have active traverse");
			this.m_traverse_tween.Kill(false);
		}
		this.traverse(false);
		return true;
	}

	/// <summary>
	/// Takes one step along the path, or handles whatever the current and next tiles require. The
	/// DOMove it starts calls callbackTraverse on completion, which calls this method again. That
	/// loop keeps the walk going until endTraverse, a pause or a state change breaks it.
	/// </summary>
	public override void traverse(bool a_restart = false)
	{
		// Per-step flags reset here. This step sets them again if it rides a block ladder or meets
		// a gate.
		Block.blockMove = false;
		Repin.inst.at_gate = false;
		Tile current_tile = null;
		if (LevelManager.instance.getCurrentLevel().m_path_index > -1 && LevelManager.instance.getCurrentLevel().m_path_index < LevelManager.instance.getCurrentLevel().m_current_path.Count)
		{
			current_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
		}
		// A bell call may cut in only off a ladder, during an interruptible animation, and not on
		// a door-unlocking tile.
		if (this.next_target != null && !this.m_animation.isClimbing() && this.m_animation.canInteruptAnimation() && current_tile != null && current_tile.tile_data.unlockDoor.Length == 0 && this.handleBellCall())
		{
			return;
		}
		// Index -1 becomes 0 on the first call, so the first step runs from node 0 (the occupied
		// tile) to node 1 after the increment below.
		if (LevelManager.instance.getCurrentLevel().m_path_index == -1)
		{
			LevelManager.instance.getCurrentLevel().m_path_index = 0;
		}
		// A closed door that still lies ahead on the path (at or after the current node)
		// interrupts the walk. The character settles on its tile, and a timed switch there opens
		// and pauses for 1 s. door_closed is cleared either way.
		if (Repin.inst.door_closed != null)
		{
			int tp_compare_index = LevelManager.instance.getCurrentLevel().hasPathTile(Repin.inst.door_closed);
			if (tp_compare_index > -1 && tp_compare_index > LevelManager.instance.getCurrentLevel().m_path_index - 1)
			{
				Repin.inst.door_closed = null;
				if (LevelManager.instance.getCurrentLevel().m_current_path.Count >= LevelManager.instance.getCurrentLevel().m_path_index)
				{
					LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
				}
				Tile onTile = Repin.inst.onTile;
				if (onTile.tile_data.message.Length > 0)
				{
					LevelManager.instance.activateFade(onTile.tile_data.message, 0f);
				}
				if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
				{
					this.m_animation.setDirectionAnimation(onTile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
				}
				if (onTile.isTimedSwitch())
				{
					LevelManager.instance.openDoorSwitch(onTile, true);
					Debug.Log("Pausing");
					this.pause(1f, true);
					return;
				}
			}
			Repin.inst.door_closed = null;
		}
		// shouldStop is set in an earlier step when a box asks the character to wait. With a box,
		// the character faces back and pauses 1 s. Otherwise the walk ends.
		if (Repin.inst.shouldStop)
		{
			Repin.inst.shouldStop = false;
			if (Repin.inst.box != null)
			{
				this.m_animation.setRepinAnimation(this.m_animation.IdleBackAnimation, false);
				this.pause(1f, true);
				Repin.inst.box = null;
			}
			else
			{
				this.endTraverse(null);
			}
		}
		else if (LevelManager.instance.getCurrentLevel().m_current_path != null)
		{
			if (LevelManager.instance.getCurrentLevel().m_current_path.Count >= LevelManager.instance.getCurrentLevel().m_path_index)
			{
				LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
			}
			// Fear ends in a normal level when the node is not lamp-disabled and no scared run
			// animation plays. In a dark level, it ends only on a light tile.
			if (!LevelManager.instance.m_dark_level && LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.disabledByLamp == null && !this.m_animation.isAnimation(this.m_animation.RepinRunScaredUp) && !this.m_animation.isAnimation(this.m_animation.RepinRunScaredDown))
			{
				Repin.inst.scared = false;
			}
			else if (Repin.inst.scared && LevelManager.instance.m_dark_level && LevelManager.instance.getCurrentLevel().isLightTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner))
			{
				Repin.inst.scared = false;
			}
			Tile owner = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
			if (owner == null || Repin.inst.target == null)
			{
				Debug.Log("SD");
			}
			// The walk ends when the current node is the target tile or the last node of the path.
			if (Repin.inst.target != null && owner.tile_data.target && Repin.inst.target.index == owner.index)
			{
				this.endTraverse(null);
			}
			else if (LevelManager.instance.getCurrentLevel().m_path_index == LevelManager.instance.getCurrentLevel().m_current_path.Count - 1)
			{
				this.endTraverse(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_current_path.Count - 1].owner);
			}
			else if (Repin.inst.canAffect && Repin.inst.block_is_moving && Repin.inst.m_wolf == null && !Repin.inst.scared && !this.m_animation.isClimbing())
			{
				Tile lastTile = null;
				Tile startTile = null;
				if (LevelManager.instance.getCurrentLevel().m_path_index + 1 < LevelManager.instance.getCurrentLevel().m_current_path.Count)
				{
					lastTile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
					startTile = LevelManager.instance.getCurrentLevel().getStartTile();
					this.resetTraverseData();
					this.setIdle(lastTile, startTile, false);
				}
				else
				{
					this.setIdle(null, null, false);
				}
			}
			else
			{
				// startTile is the tile the previous step moved onto (setStartTile further down).
				// Its message can divert or stop this step.
				Tile startTile = LevelManager.instance.getCurrentLevel().getStartTile();
				if (startTile.tile_data.message.Contains("callback"))
				{
					if (this.doCallback(startTile.tile_data.message))
					{
						return;
					}
				}
				else if (startTile.tile_data.message == "scare" && LevelManager.instance.getCurrentLevel().m_current_path[0].owner.index != startTile.index && !Repin.inst.scared)
				{
					Debug.Log("SCARE");
					Repin.inst.target = null;
					LevelManager.instance.getCurrentLevel().m_current_path = null;
					LevelManager.instance.getCurrentLevel().m_path_index = 1;
					this.resetTraverseData();
					Repin.inst.scared = true;
					float x = 0f;
					float.TryParse(startTile.tile_data.name, out x);
					LevelManager.instance.getCurrentLevel().runInDirection("right", (int)x, startTile);
					startTile = LevelManager.instance.getCurrentLevel().getStartTile();
					LevelManager.instance.getCurrentLevel().m_path_index = 0;
				}
				else if (startTile.tile_data.message.Contains("run") && Repin.inst.scared)
				{
					string[] run_parts = startTile.tile_data.message.Split(new char[]
					{
						':'
					});
					Repin.inst.target = null;
					LevelManager.instance.getCurrentLevel().m_current_path = null;
					LevelManager.instance.getCurrentLevel().m_path_index = 1;
					this.resetTraverseData();
					Repin.inst.scared = true;
					float tiles = 0f;
					float.TryParse(startTile.tile_data.name, out tiles);
					LevelManager.instance.getCurrentLevel().runInDirection(run_parts[1], (int)tiles, startTile);
					startTile = LevelManager.instance.getCurrentLevel().getStartTile();
					LevelManager.instance.getCurrentLevel().m_path_index = 0;
				}
				else if (startTile.tile_data.message.Contains("pause"))
				{
					string[] pause_parts = startTile.tile_data.message.Split(new char[]
					{
						':'
					});
					if (pause_parts.Length == 1)
					{
						this.pause(-2f, true);
					}
					else
					{
						this.pause(float.Parse(pause_parts[1], System.Globalization.CultureInfo.InvariantCulture), true);
					}
					return;
				}
				// Tiles that do not drive a door, or drive one through a single link, check the
				// one-time scripted messages below. Multi-linked door triggers go to the else
				// branch.
				if (startTile == null || startTile.tile_data.unlockDoor.Length <= 0 || startTile.tile_data.single_linked)
				{
					// The church animation plays once, with the character facing it, during a 2.5
					// s non-traversing pause.
					if (startTile != null && startTile.tile_data.message == "churchAnimation" && !startTile.visited)
					{
						startTile.visited = true;
						GameObject.FindGameObjectWithTag(startTile.tile_data.message).GetComponent<ChurchAnimation>().activate();
						if (LevelManager.instance.getCurrentLevel().m_path_index > 0)
						{
							this.m_animation.setDirectionAnimation(startTile, this.m_animation.IdleAnimation, this.m_animation.IdleBackAnimation, null, false, LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner);
						}
						this.pause(2.5f, false);
						return;
					}
					// Same lamp start as in handleTileMessage, but here the character faces the
					// next path node.
					if (startTile != null && startTile.tile_data.message.Contains("startLamp") && !startTile.visited)
					{
						string tp_lamp_message = startTile.tile_data.message;
						string[] lamp_parts = startTile.tile_data.message.Split(new char[]
						{
							':'
						});
						foreach (SerialLampTrigger serialLampTrigger in LevelManager.instance.m_serial_lamps)
						{
							if (serialLampTrigger.id == lamp_parts[1])
							{
								serialLampTrigger.activate(1.5f);
							}
						}
						startTile.tile_data.message = string.Empty;
						this.setIdle(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner, startTile, false);
						this.m_animation.m_animated_sprite.transform.localScale = new Vector3((!tp_lamp_message.Contains("Left")) ? -1f : 1f, this.m_animation.m_animated_sprite.transform.localScale.y, this.m_animation.m_animated_sprite.transform.localScale.z);
						Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinInvestOneHandAlt", false);
						return;
					}
					// These two one-shot animations play the animation named by the message
					// itself. The message is disabled shortly after the pause ends (2.8 s against
					// 2.7 s, and 3.1 s against 3 s).
					if (startTile != null && startTile.tile_data.message == this.m_animation.RepinIdleSpejj && !startTile.visited)
					{
						startTile.visited = true;
						this.m_animation.setRepinAnimation(startTile.tile_data.message, false);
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
					// Starts the wife sequence. On its second play the character idles for 6 s,
					// otherwise the walk continues.
					if (startTile != null && startTile.tile_data.message == "wifeTrigger" && !startTile.visited)
					{
						startTile.visited = true;
						WifeTrigger wife_trigger = UnityEngine.Object.FindObjectOfType<WifeTrigger>().GetComponent<WifeTrigger>();
						wife_trigger.startWife();
						if (wife_trigger.play_counter == 2)
						{
							this.setIdle(null, null, false);
							this.pause(6f, true);
							return;
						}
					}
					else
					{
						// The cursor upgrade replaces the walk with one to the level goal, or
						// idles if the goal is unreachable.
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
						// Disables all blocks each time the tile is crossed, because the tile is
						// not marked visited.
						if (startTile != null && startTile.tile_data.message == "disableBlocks" && !startTile.visited)
						{
							LevelManager.instance.disableAllBlocks(true, false);
						}
						else if (startTile != null && startTile.tile_data.message.Contains("fallDown") && ((startTile.disabledByLamp && Repin.inst.scared) || startTile.tile_data.message.Contains("forcefallDown")))
						{
							Tile from_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
							LevelManager.instance.getCurrentLevel().m_current_path = null;
							LevelManager.instance.getCurrentLevel().m_path_index = -1;
							this.m_traverse_tween = null;
							this.m_animation.fadeIn(0.5f);
							string[] fall_parts = startTile.tile_data.message.Split(new char[]
							{
								':'
							});
							string tp_message = string.Empty;
							foreach (string fall_part in fall_parts)
							{
								if (fall_part.Contains("fallDown"))
								{
									tp_message = fall_part;
								}
							}
							this.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(tp_message, string.Empty), from_tile, string.Empty, string.Empty, false);
							return;
						}
					}
				}
				else
				{
					// An unvisited multi-linked trigger opens its doors. The character stops for 1
					// s unless the tile is named "no_pause".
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
						if (startTile.tile_data.name != "no_pause")
						{
							this.pause(1f, true);
							return;
						}
					}
					else if (startTile.m_reset_timer_on || !startTile.start_directly)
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
							else
							{
								if (!startTile.start_directly)
								{
									startTile.start_directly = true;
									startTile.m_reset_timer_on = true;
									string[] switch_names = startTile.tile_data.unlockDoor.Split(new char[]
									{
										':'
									});
									for (int k = 0; k < switch_names.Length; k++)
									{
										LevelManager.instance.activateTimedSwitch(switch_names[k], LevelManager.instance.closestTimedSwitchFloor(startTile.tile_data.position, switch_names[k]).isInner());
									}
								}
							}
						}
					}
					else if (startTile.tile_data.item.Length > 0)
					{
						startTile.m_reset_timer_on = true;
					}
				}
				// The step origin is the start tile when a forced direction is pending, otherwise
				// the current node. The pending direction is cleared here, one call after it was
				// set.
				if (LevelManager.instance.getCurrentLevel().m_path_index > -1)
				{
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
				// Stepping from an upper tile to a non-upper tile ends the closest block's
				// interaction.
				if (startTile.tile_data.upper && !LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner.tile_data.upper)
				{
					Block block = LevelManager.instance.closestBlock();
					block.isInteracting = false;
				}
				string message = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner.tile_data.message;
				// A "wait" node reached off screen settles the character there and sets isWaiting.
				// update resumes the walk once the sprite is inside the camera view.
				if (message == "wait" && !LevelManager.instance.withinCamera(new Vector2(this.m_animation.m_animated_sprite.transform.position.x, this.m_animation.m_animated_sprite.transform.position.y), default(Vector2)))
				{
					LevelManager.instance.getCurrentLevel().setHasRepinTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner);
					LevelManager.instance.getCurrentLevel().setStartTile(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner, true);
					Repin.inst.isWaiting = true;
					return;
				}
				else
				{
					// A scare node, when no fall is pending, ends the walk with a fall to the tile
					// named by the message. "scareLeft" flips the current facing first.
					if ((message == "scareLeft" || message == "scareRight") && Repin.inst.fallToTile == null)
					{
						if (message == "scareLeft")
						{
							this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-this.m_animation.m_animated_sprite.transform.localScale.x, 1f, 1f);
						}
						Tile scare_from_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
						LevelManager.instance.getCurrentLevel().m_current_path = null;
						LevelManager.instance.getCurrentLevel().m_path_index = -1;
						this.m_traverse_tween = null;
						this.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(message, string.Empty), scare_from_tile, string.Empty, string.Empty, false);
						return;
					}
					// The secret bush tile rewrites its own data into a level link, saves the
					// level state and changes level.
					if (startTile.tile_data.message == "secret_bush_right" && !startTile.visited)
					{
						startTile.tile_data.name = string.Empty;
						startTile.tile_data.link = "secret_bush";
						startTile.tile_data.unlockDoor = "start_right";
						LevelManager.instance.saveLevelState();
						LevelManager.instance.nextLevel(startTile);
						return;
					}
					if (startTile.tile_data.message == "telescope")
					{
						this.m_animation.setRepinAnimation(this.m_animation.IdleAnimation, false);
						Telescope telescope = LevelManager.instance.telescope;
						telescope.activate(startTile);
						this.pause(-2f, true);
						return;
					}
					// Each active secret bush gets the saved name. sign_set reflects the last
					// active bush processed. On success, the character prays for 4 s, or with
					// pause(-2) once the first bush reports all found.
					if (startTile.tile_data.message == "secret_thing" && !startTile.visited)
					{
						startTile.visited = true;
						bool sign_set = false;
						foreach (SecretBush secretBush in LevelManager.instance.m_secret_bush)
						{
							if (secretBush.gameObject.activeSelf)
							{
								sign_set = secretBush.setSign(Save.GetString("secret_bush_name", string.Empty), 1, true);
							}
						}
						if (sign_set)
						{
							this.m_animation.m_animated_sprite.transform.localScale = new Vector3(-this.m_animation.m_animated_sprite.transform.localScale.x, 1f, 1f);
							this.m_animation.setRepinAnimation("RepinPrayLoop", false);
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
						// The portal stops the walk and RepinWalk updates and routes the portal's
						// animation events to the character's animator. A 3.5 s move to its own
						// position serves as a timer whose completion calls startPortal.
						if (startTile.tile_data.message == "portal" && !startTile.visited)
						{
							startTile.visited = true;
							LevelManager.instance.getCurrentLevel().m_current_path = null;
							LevelManager.instance.getCurrentLevel().m_path_index = -1;
							LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().dontUpdate = true;
							this.m_animation.m_animated_sprite.Play("RepinInvest");
							GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.m_animation.AnimationEventDelegate);
							GameObject.FindGameObjectWithTag("endPortal").transform.DOMove(GameObject.FindGameObjectWithTag("endPortal").transform.position, 3.5f, false).OnComplete(new TweenCallback(this.startPortal));
							return;
						}
						// "invest" messages play the animation named after the first 6 characters,
						// which removes "invest". Example: "investAbc" plays "Abc". The message is
						// cleared and a 4 s pause follows.
						if (startTile.tile_data.message.Contains("invest"))
						{
							this.m_animation.setRepinAnimation(message.Substring(6), false);
							startTile.tile_data.message = string.Empty;
							this.pause(4f, true);
							return;
						}
						// Any other message fades in through activateFade, except on the first
						// node.
						if (startTile.tile_data.message.Length > 0 && LevelManager.instance.getCurrentLevel().m_path_index > 0)
						{
							LevelManager.instance.activateFade(startTile.tile_data.message, 0f);
						}
					}
				}
				// Advances to the next node, the tile this step moves onto.
				LevelManager.instance.getCurrentLevel().m_path_index++;
				Tile tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index].owner;
				// Entering water sets the water flag and plays a splash 0.03 above the tile, or
				// 0.03 below it during the side run. Leaving water clears the flag.
				if (tile.tile_data.message.Contains("water"))
				{
					Repin.inst.water = true;
					if (this.m_animation.currentAnimation() != "RepinRunSide")
					{
						this.step_animator.playAt(new Vector3(tile.tile_data.position.x, tile.tile_data.position.y + 0.03f, this.step_animator.transform.position.z), string.Empty);
					}
					else
					{
						this.step_animator.playAt(new Vector3(tile.tile_data.position.x, tile.tile_data.position.y - 0.03f, this.step_animator.transform.position.z), string.Empty);
					}
				}
				else if (Repin.inst.water)
				{
					Repin.inst.water = false;
				}
				// A sub-goal passed through, not at the path's end, is consumed the same way
				// endTraverse consumes one that is reached.
				if (tile.tile_data.goal && LevelManager.instance.getCurrentLevel().isSubGoal(tile) && LevelManager.instance.getCurrentLevel().m_path_index != LevelManager.instance.getCurrentLevel().m_current_path.Count - 1)
				{
					if (tile.tile_data.unlockDoor.Length == 0)
					{
						LevelManager.instance.getCurrentLevel().disableGoalTiles(tile.tile_data.name);
					}
					else
					{
						tile.tile_data.goal = false;
					}
					if (LevelManager.instance.m_dark_level && tile.index == LevelManager.instance.getCurrentLevel().current_underground_wp.index)
					{
						LevelManager.instance.getCurrentLevel().nextUndergroundWp();
					}
				}
				// When the node after this one carries a scare message, the closest wolf shows its
				// head and growls. Setting m_wolf stops rerouting (canUpdatePath) and blocks the
				// block-moving stop.
				if (LevelManager.instance.getCurrentLevel().m_path_index != LevelManager.instance.getCurrentLevel().m_current_path.Count - 1 && LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner.tile_data.message.Length > 0)
				{
					Tile next_tile = LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner;
					if (next_tile.tile_data.message == "scareRight" || next_tile.tile_data.message == "scareLeft")
					{
						tk2dSpriteAnimator wolf = LevelManager.instance.closestWolf(startTile);
						if (wolf)
						{
							Repin.inst.m_wolf = wolf;
							wolf.Play("WolfHead");
							LevelManager.instance.playSound("wolf", null, 0f);
						}
					}
					if (next_tile.tile_data.message == "scare")
					{
						tk2dSpriteAnimator scare_wolf = LevelManager.instance.closestWolf(startTile);
						if (scare_wolf)
						{
							Repin.inst.m_wolf = scare_wolf;
							scare_wolf.Play("WolfHead");
							LevelManager.instance.playSound("wolf", null, 0f);
						}
					}
				}
				// If hasTraverseChanged rerouted, this step is abandoned and the new walk starts
				// from update.
				if (!this.hasTraverseChanged())
				{
					// A blocked tile undoes the index increment. Backing up to node 0 also forgets
					// the target, and then the walk ends.
					if (!Repin.inst.suddenStop && !this.canWalkTile(tile, startTile))
					{
						LevelManager.instance.getCurrentLevel().m_path_index--;
						if (LevelManager.instance.getCurrentLevel().m_path_index == 0)
						{
							Repin.inst.target = null;
						}
						this.endTraverse(null);
					}
					else if (this.checkEvent(tile, startTile))
					{
						Debug.Log(string.Concat(new object[]
						{
							"Path index ",
							LevelManager.instance.getCurrentLevel().m_path_index,
							" of ",
							LevelManager.instance.getCurrentLevel().m_current_path.Count
						}));
						if (!this.m_animation.currentAnimation().Contains("RepinScaredIdle") && LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, false, null))
						{
							Repin.inst.target = LevelManager.instance.getCurrentLevel().m_goal_tile;
						}
					}
					else if (!this.checkForceDirection(startTile) || !this.forceDirection(ref tile, startTile))
					{
						// A box on the path animates. If it wants the character to wait,
						// shouldStop makes the next step stop.
						if (Repin.inst.box)
						{
							Repin.inst.box.animate();
							if (Repin.inst.box.repinWait)
							{
								Repin.inst.shouldStop = true;
							}
							else
							{
								Repin.inst.box = null;
							}
						}
						// animateToTile chooses the step animation, returns whether the sprite
						// should move, and may change tile through the ref.
						bool can_move = this.m_animation.animateToTile(startTile, ref tile);
						// A sudden stop undoes the step. At a ladder top, the walk ends and
						// continues to the goal. Elsewhere the character waits with a
						// non-traversing pause(-2).
						if (Repin.inst.suddenStop)
						{
							if (tile.tile_data.message.Contains("topLadder"))
							{
								Repin.inst.suddenStop = false;
								LevelManager.instance.getCurrentLevel().m_path_index--;
								this.endTraverse(null);
								if (LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, false, null))
								{
									this.setState(RepinWalk.RepinState.traverse);
								}
							}
							else
							{
								LevelManager.instance.getCurrentLevel().m_path_index--;
								this.pause(-2f, false);
							}
						}
						else
						{
							LevelManager.instance.getCurrentLevel().setStartTile(tile, true);
							// tp_speed is the DOMove duration in seconds, so doubling it for a
							// hurt character halves the walking speed.
							float tp_speed = this.getSpeedForTile(startTile, tile) * this.speed_multiplier;
							if (Repin.inst.isHurt)
							{
								tp_speed *= 2f;
							}
							if (startTile.tile_data.ladder)
							{
								Debug.Log("SD");
							}
							// A ladder-to-ladder step on block tiles marks that a block is
							// carrying the climb.
							if (startTile.tile_data.ladder && startTile.tile_data.block && tile.tile_data.ladder && tile.tile_data.block)
							{
								Block.blockMove = true;
							}
							if (can_move)
							{
								LevelManager.instance.fadeOutBlock(tile);
								LevelManager.instance.getCurrentLevel().m_current_layer = tile.tile_data.layer;
								LevelManager.instance.getCurrentLevel().setHasRepinTile(tile);
								this.m_animation.setScaleDirection(tile, startTile);
								// Target is the tile position plus pos_offset. The z is the tile's
								// z_value unless z_override holds a number other than NaN.
								Vector3 to = new Vector3(tile.tile_data.position.x + this.pos_offset.x, tile.tile_data.position.y + this.pos_offset.y, (float.IsNaN(this.z_override) ? tile.z_value : this.z_override));
								// The tween's OnComplete calls callbackTraverse, which continues
								// the walk. The one-time delay is applied and then reset to 0.
								this.m_traverse_tween = this.m_animation.m_animated_sprite.transform.DOMove(to, tp_speed, false).SetEase(this.m_tween_ease).OnComplete(new TweenCallback(this.callbackTraverse)).SetDelay(this.delay);
								if (this.repin_walk.m_mirror_layer != null)
								{
									// The mirror layer moves only in depth, to 0.1 plus offset
									// behind the tile's z, over the same duration with a linear
									// ease.
									this.repin_walk.m_mirror_layer.transform.DOMove(new Vector3(this.repin_walk.m_mirror_layer.transform.position.x, this.repin_walk.m_mirror_layer.transform.position.y, tile.z_value + 0.1f + this.offset), tp_speed, false).SetEase(Ease.Linear).SetDelay(this.delay);
								}
								this.delay = 0f;
								// The dark copy of the character is moved by the same grid step,
								// with the same duration, animation and facing.
								LevelManager.instance.moveDarkRepin(tile.xIndex() - startTile.xIndex(), tile.yIndex() - startTile.yIndex(), tp_speed, this.m_animation.currentAnimation(), this.m_animation.m_animated_sprite.transform.localScale.x);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Completion target of every step tween. It takes the next step.
	/// </summary>
	public void callbackTraverse()
	{
		this.traverse(false);
	}

	/// <summary>
	/// Restores full opacity and untinted color before a fall.
	/// </summary>
	public void resetRepinColor()
	{
		this.m_animation.m_animated_sprite.Sprite.color = new Color(1f, 1f, 1f, 1f);
	}

	/// <summary>
	/// Returns true when the walk ended. Otherwise the caller steps to a_current_tile, which it
	/// passes by ref.
	/// </summary>
	private bool forceDirection(ref Tile a_current_tile, Tile a_last_tile)
	{
		// The forced tile is the previous tile's grid position plus force_direction. Example: (5,
		// 2) with (1, 0) gives (5+1, 2) = (6, 2).
		Tile forced_tile = LevelManager.instance.getCurrentLevel().getTileAt(a_last_tile.xIndex() + (int)this.force_direction.x, a_last_tile.yIndex() + (int)this.force_direction.y);
		if (forced_tile != null && !forced_tile.DISABLED)
		{
			a_current_tile = forced_tile;
		}
		else if (forced_tile != null && forced_tile.DISABLED && forced_tile.tile_data.upper)
		{
			Tile lower_tile = null;
			if (forced_tile.tile_data.upper)
			{
				Debug.Log("look for lower tile");
				// A disabled upper tile makes the search go diagonally down and right for up to 5
				// steps, in other layers. Example: from (5, 2), steps 1 to 5 check (6, 1) through
				// (10, -3).
				for (int step = 1; step < 6; step++)
				{
					lower_tile = LevelManager.instance.getCurrentLevel().closestTileInOtherLayer(a_last_tile.xIndex() + step, a_last_tile.yIndex() - step, a_last_tile.tile_data.layer);
					if (lower_tile != null)
					{
						break;
					}
				}
				if (lower_tile != null)
				{
					a_current_tile = lower_tile;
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
			// A missing forced tile, or a disabled tile that is not upper, ends the walk.
			this.endTraverse(null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Completion of the portal timer tween: it plays both sounds and starts the portal's
	/// animation.
	/// </summary>
	public void startPortal()
	{
		LevelManager.instance.playSound("surprise", null, 0f);
		LevelManager.instance.playSound("lastportal", null, 0f);
		GameObject.FindGameObjectWithTag("endPortal").GetComponent<tk2dSpriteAnimator>().Play();
	}

	/// <summary>
	/// Returns the step tween's duration in seconds, with the first matching rule winning. pushBox
	/// on the current tile, swim and named "walk" tiles use fixed values. Otherwise the value
	/// depends on distance, scaled by TileData.RESOLUTION_FIX (r). Example with r = 1: distance 1.2
	/// gives 0.7, 0.8 gives 0.35, 0.65 gives 0.65 / 1.28 ≈ 0.51, and 0.5 gives 0.35.
	/// </summary>
	private float getSpeedForTile(Tile a_from_tile, Tile a_to_tile)
	{
		float distance = Vector2.Distance(a_from_tile.tile_data.position, a_to_tile.tile_data.position);
		if (Repin.inst.onTile.tile_data.message.Contains("pushBox"))
		{
			return 1f;
		}
		if (Repin.inst.slide || Repin.inst.suddenStop)
		{
			return 0.35f;
		}
		if (a_from_tile.tile_data.message == "swim")
		{
			return 1f;
		}
		if (a_to_tile.tile_data.name == "walk")
		{
			return 0.8f;
		}
		if (distance > 1.1f * TileData.RESOLUTION_FIX)
		{
			return 0.7f * TileData.RESOLUTION_FIX;
		}
		if (distance > 0.7f * TileData.RESOLUTION_FIX)
		{
			return 0.35f * TileData.RESOLUTION_FIX;
		}
		if (distance > 0.6f * TileData.RESOLUTION_FIX)
		{
			return distance / (1.28f * TileData.RESOLUTION_FIX);
		}
		return 0.35f * TileData.RESOLUTION_FIX;
	}
}

/*
 * Drives the player character's movement each frame and links the path and animation objects.
 * Start registers the walker on Repin.inst, fetches the path from LevelManager, wraps the sprite
 * animator in a RepinAnimation, and points each of the three at the others. Update handles, in
 * order: the start callback and start delay, a timed tent sequence, wind hits, release from a
 * locked moving object, and bell or first-run starts; it then ticks the path and then the
 * animation. forceMove steps or drops Repin to a tile, and forceMoveEnd runs when that step's
 * tween completes.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class RepinWalk : MonoBehaviour
{

	public enum RepinState
	{
		idle,
		traverse,
		sleep,
		inactive
	}

	public RepinAnimation m_repin_animation;
	public RepinPathBase m_repin_path;
	public tk2dSpriteAnimator m_mirror;
	public tk2dSprite m_mirror_layer;
	/// <summary>
	/// Pool of mirror animators; Start appends m_mirror to it, and changeAltMirror picks from it at
	/// random.
	/// </summary>
	public List<tk2dSpriteAnimator> m_alt_mirrors = new List<tk2dSpriteAnimator>();
	public float startDelay = 0f;
	public string start_callback = string.Empty;
	public string start_lying_tile = string.Empty;
	/// <summary>
	/// Time counter behind the glow: highlight adds Time.deltaTime while on and subtracts it while
	/// off, and passes counter * 300 as the alpha argument of rgbToColor.
	/// </summary>
	public float highlightCounter = 0f;
	/// <summary>
	/// Shown or hidden as a group by highlight when isHighlight flips.
	/// </summary>
	private List<PowerParticle> power_particles = new List<PowerParticle>();
	public tk2dSprite shadow;

	/// <summary>
	/// Circle collider on the shadow sprite, set in Start; Update tests wind object positions
	/// against it.
	/// </summary>
	private CircleCollider2D foot_collider;

	private tk2dSpriteAnimator animSprite;
	/// <summary>
	/// Index in m_alt_mirrors of the mirror in use; changeAltMirror never picks the same index
	/// twice in a row.
	/// </summary>
	private int current_alt_mirror = 0;

	public RepinState m_current_state = RepinState.inactive;
	/// <summary>
	/// When true, Update returns after the start callback, start delay and tent timer steps, so the
	/// path and animation are not updated at all.
	/// </summary>
	private bool m_dontUpdate = false;

	public bool isHighlight = false;
	private Color highlight_color = new Color(0, 0, 0, 0);

	public bool dontUpdate {
		get {
			return m_dontUpdate;
		}
		set {
			m_dontUpdate = value;
		}
	}

	/// <summary>
	/// Sets both this walker's state and the path's state. Other methods here call
	/// m_repin_path.setState directly, so m_current_state changes only through this method.
	/// </summary>
	public void setState (RepinState a_state)
	{
		m_current_state = a_state;
		m_repin_path.setState (a_state);
	}

	void cancelCurrentState ()
	{
		m_repin_animation.cancelCurrentState ();
	}

	void initState ()
	{
		m_repin_animation.initState ();
	}

	public bool isInState (RepinState a_state)
	{
		if (a_state == m_current_state) {	
			return true;
		}
		return false;
	}

	/// <summary>
	/// Completion handler of the forceMove tween. If the current tile's message contains
	/// "callback", the path runs it. Otherwise, on a dark level, standing on a block tile with an
	/// underground waypoint set, Repin walks to that waypoint. Both branches clear endedBlock; in
	/// any other case it is left as it was.
	/// </summary>
	public void forceMoveEnd ()
	{
		if (Repin.inst.onTile.tile_data.message.Contains ("callback")) {
			m_repin_path.doCallback (Repin.inst.onTile.tile_data.message);
			Repin.inst.endedBlock = false;
		} else if (Repin.inst.onTile.tile_data.block && LevelManager.instance.m_dark_level && LevelManager.instance.getCurrentLevel ().current_underground_wp != null) { 
			List<SearchNode> path = LevelManager.instance.getCurrentLevel ().getPathTo (LevelManager.instance.getCurrentLevel ().current_underground_wp, true);
			// Only short routes are taken: a path of 1 to 5 nodes walks, while 0 nodes
			// (unreachable) or 6 or more does nothing.
			if (path.Count > 0 && path.Count < 6) {
				m_repin_path.resetTraverseData ();
				LevelManager.instance.walkTo (LevelManager.instance.getCurrentLevel ().current_underground_wp, true);
				m_repin_path.setState (RepinState.traverse);
				Repin.inst.endedBlock = false;
			}
		}
	}

	/// <summary>
	/// Starts a one-step move or a fall to a_to_tile and returns true, or returns false if neither
	/// can start. A tile that is not upper, or an upper tile with a block on it, gets a linear
	/// tween lasting a_speed seconds. Any other upper tile makes Repin fall to the tile named by
	/// its message in a_block_layer. If that fails and a block sits above the current tile, Repin
	/// falls to the first enabled tile down a diagonal.
	/// </summary>
	public bool forceMove (Tile a_to_tile, float a_speed, Tile a_last_tile, string a_block_layer, bool a_close_to_block = true)
	{
		// The pending fall target and traverse data are cleared first. The block above the current
		// tile is looked up before anything moves, because the fallback fall below needs it.
		Repin.inst.fallToTile = null;
		m_repin_path.resetTraverseData ();
		Block block = LevelManager.instance.hasBlockUpperTile (Repin.inst.onTile);

		string layer_up = m_repin_animation.RepinChasedBlockUp;
		string layer_down = m_repin_animation.RepinChasedBlockDown;
		
		// Away from a block, the plain run animations replace the chased-by-block ones.
		if (!a_close_to_block) {
			layer_up = m_repin_animation.RunUpAnimation;
			layer_down = m_repin_animation.RunDownAnimation;
		}
		
		if (!a_to_tile.tile_data.upper || LevelManager.instance.hasBlockUpperTile (a_to_tile)) {
			// Coming from a block tile, or onto a tile marked "blocked", a step onto a block tile
			// is allowed only if the last tile links to it.
			if (a_last_tile.tile_data.block || a_to_tile.tile_data.message == "blocked") {
				if (a_to_tile.tile_data.block && !a_last_tile.hasLink (a_to_tile)) {
					return false;
				}
			}
			if (m_repin_animation.currentAnimation () == layer_down) {
				Debug.Log ("BAS");
			}
			
			// Start tile and Repin tile are updated as soon as the tween begins, not when it
			// arrives; forceMoveEnd runs on arrival.
			m_repin_animation.m_animated_sprite.transform.DOMove (new Vector3 (a_to_tile.tile_data.position.x, a_to_tile.tile_data.position.y, a_to_tile.z_value), a_speed).SetEase (Ease.Linear).OnComplete (forceMoveEnd);
			LevelManager.instance.getCurrentLevel ().setStartTile (a_to_tile);
			
			LevelManager.instance.getCurrentLevel ().setHasRepinTile (a_to_tile);
			
			m_repin_animation.setScaleDirection (a_to_tile, a_last_tile);

			m_repin_animation.setDirectionAnimation (a_to_tile, layer_up, layer_down, m_repin_animation.m_animated_sprite.gameObject, false, a_last_tile);
			m_repin_path.setState (RepinState.idle);
			return true;
		} else {
			Debug.Log ("Fall to tile");
			Tile tile = LevelManager.instance.getCurrentLevel ().tileFromName (a_to_tile.tile_data.message, a_block_layer);
			if (tile == null || a_to_tile.tile_data.message == string.Empty) {
				// This fallback runs only when the named tile is missing or the message is empty,
				// and a block was found above the current tile; facing comes from comparing x
				// indices.
				if (block != null) {
					if (a_to_tile.tile_data.tile_index.x > Repin.inst.onTile.tile_data.tile_index.x) {
						m_repin_animation.m_animated_sprite.transform.localScale = new Vector3 (1, 1, 1);
					} else {
						m_repin_animation.m_animated_sprite.transform.localScale = new Vector3 (-1, 1, 1);
					}
					// Tries the diagonal x+i, y-i for i = 1 to 5 in the block's layer. For
					// example, from index (4,10) it checks (5,9), (6,8) and so on to (9,5), falls
					// to the first enabled tile, and returns false if none is found.
					for (int i = 1; i < 6; i++) {
						Tile fallTile = LevelManager.instance.getCurrentLevel ().tileFromIndex ((int)a_to_tile.tile_data.tile_index.x + i, (int)a_to_tile.tile_data.tile_index.y - i, block.layer);
						if (fallTile != null && !fallTile.DISABLED) {
							LevelManager.instance.getCurrentLevel ().setHasRepinTile (fallTile);
							m_repin_path.fallToTile (fallTile, Repin.inst.onTile, string.Empty, string.Empty, false);
							return true;
						}
					}
					return false;
				}
			}
			if (tile != null && !tile.DISABLED) {
				// A target named "left" flips the current horizontal facing instead of setting it
				// outright.
				if (a_to_tile.tile_data.name == "left") {
					m_repin_animation.m_animated_sprite.transform.localScale = new Vector3 (-m_repin_animation.m_animated_sprite.transform.localScale.x, 1, 1);
				}
				LevelManager.instance.getCurrentLevel ().setHasRepinTile (tile);
				// This fall starts from a_last_tile, while the diagonal fall above starts from the
				// current tile.
				m_repin_path.fallToTile (tile, a_last_tile, string.Empty, string.Empty, false);
				return true;
			}			
			return false;
		}
	}
	
	/// <summary>
	/// Fades a gold glow in or out by one frame's step per call, so it has to be called every frame
	/// to finish. It does nothing without a HighlightableObject component. Particles are toggled
	/// only when isHighlight actually changes.
	/// </summary>
	public void highlight (bool a_on)
	{
		if (gameObject.GetComponent<HighlightableObject> () == null) {
			return;
		}
		if (a_on) {
			if (!isHighlight) {
				isHighlight = true;
				foreach (PowerParticle power_particle in power_particles) {
					power_particle.show (true);
				}
			}
			// The counter moves only while alpha is below 1 (fading in) or above 0 (fading out),
			// so it stops once the colour reaches either end.
			if (highlight_color.a < 1) {
				highlightCounter += Time.deltaTime;
				highlight_color = LevelManager.rgbToColor (197, 175, 55, highlightCounter * 300);
				gameObject.GetComponent<HighlightableObject> ().ConstantOn (highlight_color);
			} 
		} else {
			if (isHighlight) {
				foreach (PowerParticle power_particle in power_particles) {
					power_particle.hide (false);
				}
				isHighlight = false;
			}
			if (highlight_color.a > 0) {
				highlightCounter -= Time.deltaTime;
				highlight_color = LevelManager.rgbToColor (197, 175, 55, highlightCounter * 300);
				gameObject.GetComponent<HighlightableObject> ().ConstantOn (highlight_color);
			}
		}
	}


	// Use this for initialization
	void Start ()
	{
		// Order matters: RepinAnimation is built with the path, and the path then gets this walker
		// and that animation back.
		Repin.inst.repin_walk = this;

		animSprite = this.GetComponent<tk2dSpriteAnimator> ();
		// Assigning rather than adding makes this the animator's only frame-event handler; events
		// are passed on to RepinAnimation.
		animSprite.AnimationEventTriggered = AnimationEventDelegate;
		m_repin_path = LevelManager.instance.repinPath ();
		m_repin_path.repin_walk = this;
		m_repin_animation = new RepinAnimation (m_repin_path, animSprite);
		if (m_mirror != null) {
			m_repin_animation.m_mirror = m_mirror;
			// The main mirror joins the alternates and is marked current, so the first
			// changeAltMirror call picks a different one.
			m_alt_mirrors.Add (m_mirror);
			current_alt_mirror = m_alt_mirrors.Count - 1;
		}
		m_repin_path.m_animation = m_repin_animation;
		// Needs an object tagged "shadow" in the scene; its alpha is set to 0.5 and its circle
		// collider becomes the foot collider.
		shadow = GameObject.FindGameObjectWithTag ("shadow").GetComponent<tk2dSprite> ();
		shadow.color = new Color (shadow.color.r, shadow.color.g, shadow.color.b, 0.5f);
		foot_collider = shadow.GetComponent<CircleCollider2D> ();
		// The "shadow" and "fire" lightning colours keep the sprite's current alpha; "normal" is
		// the sprite's colour unchanged.
		Repin.inst.lightning_colors ["normal"] = m_repin_animation.m_animated_sprite.GetComponent<tk2dSprite> ().color;
		Repin.inst.lightning_colors ["shadow"] = new Color (0.96f, 0.9f, 0.3f, m_repin_animation.m_animated_sprite.GetComponent<tk2dSprite> ().color.a);
		Repin.inst.lightning_colors ["fire"] = new Color (0.945f, 0.839f, 0.509f, m_repin_animation.m_animated_sprite.GetComponent<tk2dSprite> ().color.a);

		m_repin_animation.setRepinAnimation (m_repin_animation.IdleBackAnimation, false);
		m_repin_path.setState (RepinState.idle);
		if (GetComponent<AnimationFactory> () != null) {
			m_repin_path.step_animator = GetComponent<AnimationFactory> ();
		}
	}
	
	public void OnApplicationQuit ()
	{
	}
	

	/// <summary>
	/// Loads the named shader from Resources and assigns it to the renderer's material twice, once
	/// with the idle-back animation set and once with the pick-up animation set. It then restores
	/// the animation that was playing before.
	/// </summary>
	public void setShader (string a_shader)
	{
		string currentAnimation = m_repin_animation.currentAnimation ();

		Shader shader = Resources.Load (a_shader, typeof(Shader)) as Shader;
		
		m_repin_animation.setRepinAnimation (m_repin_animation.IdleBackAnimation, false);
		(GetComponent<Renderer> ()).material.shader = shader;
		m_repin_animation.setRepinAnimation (m_repin_animation.RepinPickUp, false);
		(GetComponent<Renderer> ()).material.shader = shader;
		m_repin_animation.setRepinAnimation (currentAnimation, false);
	}

	void AnimationEventDelegate (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		m_repin_animation.AnimationEventDelegate (animator, clip, frameNo);
	}

	public void changeAltMirror ()
	{
		// With fewer than two mirrors the loop below could never find a different index and would
		// not end, so it returns at once.
		if (m_alt_mirrors.Count < 2) {
			return;
		}
		tk2dSpriteAnimator current_mirror = null;
		while (current_mirror == null) {
			// Random.Range with int bounds excludes the maximum. Indexes are redrawn until one
			// differs from the current index: with 3 mirrors and current 1, it draws until it gets
			// 0 or 2.
			int index = Random.Range (0, m_alt_mirrors.Count);
			if (index != current_alt_mirror) {
				current_mirror = m_alt_mirrors [index];
				current_alt_mirror = index;
			}
		}
		m_mirror = current_mirror;
		// The path's animation keeps its own mirror reference, so both references are updated.
		m_repin_path.m_animation.m_mirror = current_mirror;
	}

	void Update ()
	{
		// A pending start callback runs once, prefixed with "callback:", even before the start
		// delay has run out.
		if (start_callback != string.Empty) {
			m_repin_path.doCallback ("callback:"+start_callback);
			start_callback = string.Empty;
		} 
		if (startDelay > 0) {
			startDelay -= Time.deltaTime;
			return;
		}
		// A value of -1 means the tent timer is off; otherwise it counts seconds. At 14 s, once
		// (guarded by tentBats), lamps with a switch sprite are disabled, a fade starts, and
		// spline walkers named with "Bat" start moving, tinted black. At 15 s, trainStationEnd
		// runs and the timer switches off.
		if (m_repin_path.canFallInTentAuto > -1) {
			m_repin_path.canFallInTentAuto += Time.deltaTime;
			if (m_repin_path.canFallInTentAuto >= 15) {
				m_repin_path.trainStationEnd ("tentFallFadeLight");
				m_repin_path.canFallInTentAuto = -1;
			} else if (!m_repin_path.tentBats && m_repin_path.canFallInTentAuto >= 14) {
				for (int i = 0; i < LevelManager.instance.m_lamps.Count; i++) {
					if (LevelManager.instance.m_lamps [i].switch_sprite != null) {
						LevelManager.instance.m_lamps [i].disabled = true;
					}
				}
				LevelManager.instance.activateFade ("tentFallFadeLight", 0);
				m_repin_path.tentBats = true;
				SplineWalker[] bats = FindObjectsOfType<SplineWalker> ();
				for (int i = 0; i < bats.Length; i++) {
					if (bats [i].name.Contains ("Bat")) {
						bats [i].start_automatic = true;
						bats [i].GetComponent<tk2dSpriteAnimator> ().Sprite.color = new Color (0, 0, 0,1);
					}
				}
			}
		}
		

		if (m_dontUpdate) {
			return;
		}
		// While not idling, every wind object whose position lies inside the foot collider is hit,
		// on each frame it overlaps.
		if (!m_repin_animation.isIdling ()) {
			for (int i = 0; i < LevelManager.instance.m_wind_physics.Count; i++) {
				WindTree wind_physic = LevelManager.instance.m_wind_physics [i];
				if (foot_collider.OverlapPoint (new Vector2 (wind_physic.transform.position.x, wind_physic.transform.position.y))) {
					wind_physic.hit ();
				}
			}
		}

		// Repin is carried by a locked object. Once the block stops, Repin is detached and placed
		// on a tile. While it still moves, a nearby tile whose item is "block" triggers a fall to
		// the tile named in its message. Otherwise the rest of the frame is skipped.
		if (Repin.inst.lockedObject != null) {
			Tile closest_tile = LevelManager.instance.getCurrentLevel ().closestAvailableTile (new Vector2 (LevelManager.instance.m_repin_animation.transform.position.x, LevelManager.instance.m_repin_animation.transform.position.y), "blockLadder");
			if (!Repin.inst.block_is_moving) {
				GameObject block = Repin.inst.lockedObject;
				// The object and the parent are saved so they can be restored if no way off the
				// ladder is found.
				Transform parent_transform = base.transform.parent;
				Repin.inst.lockedObject = null;
				base.transform.parent = null;
				// Not climbing: the start tile and Repin tile snap to the nearest available tile
				// in the current layer, and Update carries on.
				if (!m_repin_animation.isClimbing ()) {
					Tile falling_tile = LevelManager.instance.getCurrentLevel ().closestAvailableTile (new Vector2 (this.transform.position.x, this.transform.position.y), Repin.inst.onTile.tile_data.layer);
					if (falling_tile != null) {
						LevelManager.instance.getCurrentLevel ().setStartTile (falling_tile);
						LevelManager.instance.getCurrentLevel ().setHasRepinTile (falling_tile);
					}
				} else if (m_repin_animation.isClimbing ()) {
					Block climbable_block = Repin.inst.setLadderBlock;
					closest_tile = climbable_block.closestLadderTile (new Vector2 (LevelManager.instance.m_repin_animation.transform.position.x, LevelManager.instance.m_repin_animation.transform.position.y));
					if (closest_tile != null) {
						m_repin_path.resetTraverseData ();
						LevelManager.instance.getCurrentLevel ().setStartTile (closest_tile);

						if (Repin.inst.target != null && LevelManager.instance.walkTo (Repin.inst.target, true)) {
							m_repin_animation.m_animated_sprite.Paused = false;
							m_repin_path.setState (RepinState.traverse);
						} else if (m_repin_path.handleBasic (true)) {
							m_repin_animation.m_animated_sprite.Paused = false;
							m_repin_path.setState (RepinState.traverse);
						} else {
							Repin.inst.lockedObject = block;
							this.transform.parent = parent_transform;
						}
					} else {
						Repin.inst.lockedObject = block;
						this.transform.parent = parent_transform;
					}
				}
			} else if (closest_tile.tile_data.item == "block") {
				Repin.inst.lockedObject = null;
				this.transform.parent = null;
				m_repin_path.resetTraverseData ();
				Tile jump_target = LevelManager.instance.getCurrentLevel ().tileFromName (closest_tile.tile_data.message, string.Empty);
				m_repin_animation.m_animated_sprite.Paused = false;
				m_repin_path.fallToTile (jump_target, closest_tile, string.Empty, string.Empty, false);
			} else {
				// The block is still moving and no jump tile is near, so the path and animation
				// are not updated this frame.
				return;
			}
		}

		// Entered when a bell is set and the current animation can be interrupted, or on the first
		// run (isWalking) outside a ritual.
		if ((Repin.inst.bell != null && m_repin_animation.canInteruptAnimation ()) ||
			((LevelManager.instance.isWalking) && LevelManager.instance.m_ritual == null)) {
			if (Repin.inst.lampHasChange) {
				Repin.inst.lampHasChange = false;
			}
			Tile bell_closest = null;
			Tile next_target_of_bell = null;
			// The bell's closest target is looked up only when Repin is not already on the tile
			// the bell links to.
			if (Repin.inst.bell != null && LevelManager.instance.getCurrentLevel ().getRepinTile ().tile_data.name != Repin.inst.bell.linked_target) {
				next_target_of_bell = Repin.inst.bell.closest_target ();
			}
			if (Repin.inst.bell != null) {
				// Repin heads for the bell when it has no target, or when the bell's nearest
				// target differs from the current target.
				if (Repin.inst.target == null || (next_target_of_bell != null && next_target_of_bell.index != Repin.inst.target.index)) {
					Debug.Log ("Walk to bell");
					bell_closest = Repin.inst.bell.closest_target ();
				}
			}

			if (!LevelManager.instance.isWalking) {
				// Outside the first run, the bell tile becomes the path's next target; this can be
				// null, which clears it.
				m_repin_path.next_target = bell_closest;
			} else { 
				Debug.Log ("CANT FIND PATH TO TILE");
				if (bell_closest != null) {
					Debug.Log (bell_closest.tile_data.tile_index);
				}
			}

			if (LevelManager.instance.isWalking) {
				Debug.Log ("Start first run");
				TileData data = LevelManager.instance.getCurrentLevel ().getStartTile ().tile_data;
				// First run: the sprite is placed on the start tile before any start behaviour is
				// chosen.
				m_repin_animation.m_animated_sprite.transform.position = new Vector3 (data.position.x, data.position.y, LevelManager.instance.getCurrentLevel ().getStartTile ().z_value);
				// Lying start on this tile, or on any tile with "all": a hurt-stand clip is
				// paused, the sprite fades from alpha 0 to 1 over 1 s after a 1 s delay, and
				// dontUpdate is set. Later frames then skip everything past the tent timer until
				// dontUpdate is cleared.
				if ((start_lying_tile == "all") || (data.name == start_lying_tile)) {
					m_repin_animation.setRepinAnimation ("RepinHurtStand", false);
					m_repin_animation.m_animated_sprite.Pause ();
					// Moving by 0 in relative Y acts as a 2-second timer that unpauses the clip.
					m_repin_animation.m_animated_sprite.transform.DOLocalMoveY (0, 2).SetRelative ().OnComplete ( ()=> { m_repin_animation.m_animated_sprite.Paused = false;});

					m_repin_animation.m_animated_sprite.Sprite.color = new Color (1, 1, 1, 0);
					DOTween.To (() => m_repin_animation.m_animated_sprite.Sprite.color, x => m_repin_animation.m_animated_sprite.Sprite.color = x, new Color (m_repin_animation.m_animated_sprite.Sprite.color.r, m_repin_animation.m_animated_sprite.Sprite.color.g, m_repin_animation.m_animated_sprite.Sprite.color.b, 1), 1).SetDelay (1).SetEase (Ease.Linear);
					Repin.inst.fallToTile = LevelManager.instance.getCurrentLevel ().getStartTile ();
					start_lying_tile = string.Empty;
					dontUpdate = true;
					if (data.message.Contains ("callback")) {
						m_repin_path.doCallback (data.message);
					}
					return;
				} else {
					// The first-run flag is cleared here, so this branch runs only once.
					LevelManager.instance.isWalking = false;
					for (int i = 0; i < LevelManager.instance.m_trains.Count; i++) {
						
						// On a train's start tile whose message contains "train", Repin is locked
						// to that train and the train is activated. The loop sound is the elevator
						// one for vertical trains. The camera follows the train unless free camera
						// movement is allowed.
						if (data.name == LevelManager.instance.m_trains [i].repin_start_tile && data.message.Contains ("train")) {
							if (!LevelManager.instance.canMoveCamera) {
								LevelManager.instance.camera ().followObject (LevelManager.instance.m_trains [i].gameObject,false,1);
							}
							m_repin_path.setIdle ();
							LevelManager.instance.m_trains [i].lockRepin (this);
							LevelManager.instance.m_trains [i].activate (false);
							if (!LevelManager.instance.m_trains [i].vertical) {
								LevelManager.instance.playSound ("train running loop", null);
							} else {
								LevelManager.instance.playSound ("elevator running loop", null);
							}
							LevelManager.instance.fadeBusToVolume ("TrainBus", 0.1f, 0.2f);
							return;
						}
					}
					// Non-target start tiles: on dark levels, changed static lights are
					// recomputed, then a basic move is tried, and Repin goes idle if it fails.
					// Target tiles hand their message to the path instead.
					if (!data.target) {
						if (LevelManager.instance.m_dark_level) {
							foreach (StaticLight static_light in LevelManager.instance.m_static_lights) {
								if (static_light.hasChanged) {
									static_light.calculateLight ();
									static_light.hasChanged = false;
								}
							}
						}
						if (m_repin_path.handleBasic ()) {
							m_repin_path.setState (RepinState.traverse);
						} else {
							m_repin_path.resetTraverseData ();
							m_repin_path.setIdle ();
						}
					} else
						m_repin_path.handleTileMessage (data.message, LevelManager.instance.getCurrentLevel ().getStartTile (), null);
				}
			}

			// An interruptible pause is reset, and the bell is cleared, so each bell ring is
			// handled only once.
			if (m_repin_path.m_pause_time > 0 && m_repin_path.can_interupt_pause) {
				m_repin_path.resetPause ();
			}

			Repin.inst.bell = null;
		}
		// Every frame that gets this far updates the path before the animation.
		m_repin_path.update ();
		m_repin_animation.update ();
	}
}

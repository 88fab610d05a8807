/*
 * Drives a lamp that lights while the cursor sits inside its circle collider, fades its sprites in
 * and then runs a self-rescheduling flicker loop that escalates through sprite variants into an
 * overload effect. Update turns the lamp on and off and runs the fades, while animate, started
 * once the fade-in completes, counts flickers and pushes an optional shared FuseBox up one state
 * at a time. When the lamp is off, Update steps the fuse box back down with cooldowns. On lighting
 * it may hand Repin.inst a shortest path to a target tile, and on going dark it may stop or idle
 * Repin. A static list of all instances is used to share the loop sound and to kill every lamp on
 * a broken fuse box.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BellAutomatic : MonoBehaviour
{
	private const float fade_speed = 4f;

	public SecretSign secretSignId;

	public bool canActivate = true;

	private CircleCollider2D interact_collider;

	private bool isOn;

	private List<Tile> target_tiles = new List<Tile>();

	private tk2dSprite sprite;

	private bool canDeactivateFuseBox;

	private bool canActivateFuseBox = true;

	/// <summary>
	/// Number of nextState steps this lamp has pushed onto fuse_box; Update undoes them one at a
	/// time while the lamp is off.
	/// </summary>
	private int activatedFuseBoxCount;

	/// <summary>
	/// Seconds spent off while a single-step lamp waits to release its fuse box step; the release
	/// happens at 8.
	/// </summary>
	private float canDeactivateFuseBoxTimer;

	/// <summary>
	/// Set once the fade-in reaches full brightness; stops further fade-in and marks the flicker
	/// loop as started.
	/// </summary>
	private bool constOn;

	/// <summary>
	/// Cooldown in seconds; -1 means idle. While it counts down, both fuse stepping up
	/// (canActivateFuseBox stays false) and the step-down branch are blocked.
	/// </summary>
	private float resetFuseBoxActivation = -1f;

	public bool hasRepin;

	public List<tk2dSprite> overload_sprites = new List<tk2dSprite>();

	public bool changeOffSpriteForTransparancy;

	public FuseBox fuse_box;

	public StaticLightFeedback feedback;

	public string[] animations = new string[]{"ON", "GLOW", "SUPERGLOW"};

	public string animation_name = string.Empty;

	public List<tk2dSprite> fade_sprites = new List<tk2dSprite>();

	public string id = string.Empty;

	public int maxDistance = 6;

	public List<string> targets = new List<string>();

	public bool color = true;

	/// <summary>
	/// Fuse box states this lamp contributes; Start adds it to fuse_box.maxState, so lamps sharing
	/// a box sum their steps.
	/// </summary>
	public int fuseBoxState = 1;

	/// <summary>
	/// Flicker-count thresholds: up to this count picks early variants, up to twice it picks middle
	/// ones, and beyond that is overload.
	/// </summary>
	public int flickerSpeed = 3;

	private bool overlapCollider;

	private bool inApartment;

	private LineRenderer line_render;

	private LineRenderer line_render_extra;

	private List<LineRenderer> line_renderes = new List<LineRenderer>();

	public string extra_sound = string.Empty;

	public bool disableRepinAffection;

	private bool isOverloadToggled;

	public string overload_sound = "lamp_overload_2";

	public float max_flickr_time = 0.3f;

	public float overload_speed = 1f;

	private int flicker_counter;

	private bool stopAnimate;

	private DG.Tweening.Tweener sprite_tween;

	public static List<BellAutomatic> allAutoBells = new List<BellAutomatic>();

	public static bool canAffectRepin = true;

	public float lineAlpha = 0.5f;

	private void OnDestroy()
	{
		BellAutomatic.allAutoBells.Remove(this);
	}

	private void Start()
	{
		// Reset to true by every lamp that starts, so any earlier false value is cleared on scene
		// load.
		canAffectRepin = true;
		// Registered in a static list, which it leaves when destroyed.
		BellAutomatic.allAutoBells.Add(this);
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("apartment"))
		{
			inApartment = true;
		}
		interact_collider = base.GetComponent<CircleCollider2D>();
		sprite = base.GetComponent<tk2dSprite>();
		if (feedback)
		{
			feedback.lbs = base.gameObject;
		}
		if (fuse_box)
		{
			fuse_box.maxState += fuseBoxState;
		}
		if (animations.Length > 0)
		{
			// Strips the state suffix to get a prefix: a name containing "_GLOW" loses 4
			// characters, any other loses 2, so "X_ON" and "X_GLOW" both give "X_". Later
			// animation names and "OFF" are appended to it.
			animation_name = sprite.CurrentSprite.name.Substring(0, sprite.CurrentSprite.name.Length - ((!sprite.CurrentSprite.name.Contains("_GLOW")) ? 2 : 4));
		}
		// Collects this object's renderer and, if present, the first fade sprite's renderer, used
		// to draw the spark arcs in animate.
		line_render = GetComponent<LineRenderer>();
		line_renderes.Add(line_render);
		if (fade_sprites.Count > 0)
		{
			line_render_extra = fade_sprites[0].GetComponent<LineRenderer>();
		}
		if (line_render_extra != null)
		{
			line_renderes.Add(line_render_extra);
		}
	}

	/// <summary>
	/// Disabling only marks the lamp off and stops its sounds; Update then dims the sprite every
	/// frame until it is re-enabled.
	/// </summary>
	public void toggleActive()
	{
		canActivate = !canActivate;
		if (!canActivate)
		{
			isOn = false;
			if (!inApartment)
			{
				LevelManager.instance.stopAllOfSound("light_block_1");
			}
			if (extra_sound != string.Empty)
			{
				LevelManager.instance.stopAllOfSound(extra_sound);
			}
		}
	}

	public bool overlapOther()
	{
		// Scans the static list for a lit lamp, skipping an entry whose GameObject instance ID
		// equals this component's instance ID. The result decides whether the shared light_block_1
		// loop may be stopped.
		foreach (BellAutomatic bellAutomatic in BellAutomatic.allAutoBells)
		{
			if (bellAutomatic.gameObject.GetInstanceID() != GetInstanceID() && bellAutomatic.isOn)
			{
				return true;
			}
		}
		return false;
	}

	public void toggleOverload(bool a_show, bool a_change_alpha = false)
	{
		// The sound is started or stopped on every call, even when the sprite state is unchanged.
		if (!a_show)
		{
			LevelManager.instance.stopAllOfSound(overload_sound);
		}
		else
		{
			LevelManager.instance.playSound(overload_sound);
		}
		// Sprites are restyled only on a real state change: when shown, the first overload sprite
		// is fully opaque and the others are at 0.25; when hidden, all are at 0. With no state
		// change, a_change_alpha re-rolls the alphas instead (first 0.25–1, others 0.05–0.25) for
		// per-flicker variation.
		if (overload_sprites.Count != 0 && a_show != isOverloadToggled)
		{
			isOverloadToggled = a_show;
			for (int i = 0; i < overload_sprites.Count; i++)
			{
				foreach (tk2dSprite overloadSprite in overload_sprites[i].GetComponentsInChildren<tk2dSprite>())
				{
					overloadSprite.color = new Color(1f, 1f, 1f, (!a_show) ? 0f : ((i != 0) ? 0.25f : 1f));
				}
			}
		}
		else if (a_change_alpha)
		{
			for (int j = 0; j < overload_sprites.Count; j++)
			{
				foreach (tk2dSprite overloadSprite in overload_sprites[j].GetComponentsInChildren<tk2dSprite>())
				{
					overloadSprite.color = new Color(1f, 1f, 1f, (j != 0) ? UnityEngine.Random.Range(0.05f, 0.25f) : UnityEngine.Random.Range(0.25f, 1f));
				}
			}
		}
	}

	public void kill()
	{
		if (sprite_tween != null)
		{
			sprite_tween.Kill();
		}
		// The pending Invoke of animate sees this flag, clears it and does not reschedule, which
		// ends the loop.
		stopAnimate = true;
		toggleOverload(false);
		if (changeOffSpriteForTransparancy)
		{
			sprite.color = new Color(1f, 1f, 1f, 0f);
		}
		else
		{
			sprite.SetSprite(sprite.GetSpriteIdByName(animation_name + "OFF"));
		}
		for (int i = 0; i < fade_sprites.Count; i++)
		{
			fade_sprites[i].color = new Color(1f, 1f, 1f, 0f);
		}
		isOn = false;
		if (!inApartment)
		{
			LevelManager.instance.stopAllOfSound("light_block_1");
		}
		if (extra_sound != string.Empty)
		{
			LevelManager.instance.stopAllOfSound(extra_sound);
		}
	}

	private void Update()
	{
		// Nothing runs, not even fades, until the "light_block" ability is owned.
		if (!LevelManager.instance.ability_manager.hasAbility("light_block"))
		{
			return;
		}
		if (!canActivate)
		{
			// Disabled lamps dim at 4 per second. In tint mode (color true) the RGB value is
			// floored at 0.2; otherwise alpha is floored at 0.
			float dimmed = ((!color) ? sprite.color.a : sprite.color.r);
			dimmed -= Time.deltaTime * 4f;
			if (dimmed < ((!color) ? 0f : 0.2f))
			{
				dimmed = ((!color) ? 0f : 0.2f);
			}
			if (color)
			{
				sprite.color = new Color(dimmed, dimmed, dimmed, 1f);
			}
			else
			{
				sprite.color = new Color(1f, 1f, 1f, dimmed);
			}
		}
		else
		{
			// Target tiles are resolved on the first enabled frame; if none are found, the lookup
			// repeats every frame.
			if (target_tiles.Count == 0)
			{
				for (int i = 0; i < targets.Count; i++)
				{
					target_tiles.AddRange(LevelManager.instance.getCurrentLevel().tilesFromName(targets[i]));
				}
			}
			if (resetFuseBoxActivation > 0f)
			{
				resetFuseBoxActivation -= Time.deltaTime;
				if (resetFuseBoxActivation < 0f)
				{
					canActivateFuseBox = true;
					resetFuseBoxActivation = -1f;
				}
			}
			else if (!isOn && activatedFuseBoxCount > 0 && fuse_box != null && !fuse_box.isMaxState() && (canActivateFuseBox || canDeactivateFuseBox))
			{
				if (canDeactivateFuseBox)
				{
					canDeactivateFuseBoxTimer += Time.deltaTime;
					if (canDeactivateFuseBoxTimer < 8f)
					{
						return;
					}
				}
				canDeactivateFuseBox = false;
				activatedFuseBoxCount--;
				canActivateFuseBox = false;
				fuse_box.previousState();
				toggleOverload(false);
				stopAnimate = true;
				// With steps left, a 1 s cooldown gates the next step down. For example, two
				// pushed steps drop to one, then to zero a second later, and baseFlicker runs only
				// at zero.
				if (activatedFuseBoxCount > 0)
				{
					resetFuseBoxActivation = 1f;
				}
				else
				{
					fuse_box.baseFlicker();
					canActivateFuseBox = true;
				}
			}
			Vector2 stick = PavilionInput.Stick.Value;
			// Lighting is checked only when stick or gaze input is nonzero, so the lamp does not
			// turn on while the cursor is idle.
			if ((stick.magnitude > 0f || LevelManager.instance.gazePointVec().magnitude > 0f) && !isOn && (fuse_box == null || !fuse_box.isBroke))
			{
				overlapCollider = false;
				if (interact_collider != null)
				{
					overlapCollider = interact_collider.OverlapPoint(new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y));
				}
				if (overlapCollider)
				{
					isOn = true;
					if (!inApartment)
					{
						LevelManager.instance.playSound("light_block_1");
					}
					// Among the target tiles, keeps the first shortest non-empty path with at most
					// maxDistance nodes. With maxDistance 6 and path lengths 4, 7 and 4, the first
					// 4-node path wins.
					if (!disableRepinAffection && (secretSignId == null || !secretSignId.isOn))
					{
						List<SearchNode> shortestPath = null;
						for (int j = 0; j < target_tiles.Count; j++)
						{
							List<SearchNode> path = LevelManager.instance.getCurrentLevel().getPathTo(target_tiles[j]);
							if (path.Count != 0 && path.Count <= maxDistance && (shortestPath == null || path.Count < shortestPath.Count))
							{
								shortestPath = path;
							}
						}
						if (shortestPath != null && canAffectRepin)
						{
							// While Repin runs, it is told to stop and the lamp turns straight
							// back off, so it cannot light mid-run.
							if (Repin.inst.repin_walk.m_repin_animation.currentAnimation().Contains("Run"))
							{
								Repin.inst.shouldStop = true;
								isOn = false;
								if (!inApartment)
								{
									LevelManager.instance.stopAllOfSound("light_block_1");
								}
								if (extra_sound != string.Empty)
								{
									LevelManager.instance.stopAllOfSound(extra_sound);
								}
							}
							else
							{
								Repin.inst.forceScareIdle = false;
								Repin.inst.shouldStop = false;
								Repin.inst.repin_walk.m_repin_path.resetTraverseData();
								LevelManager.instance.getCurrentLevel().m_current_path = shortestPath;
								LevelManager.instance.getCurrentLevel().m_path_index = -1;
								Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
								// Remembered so that darkening this lamp later can stop or idle
								// Repin.
								Repin.inst.to_auto_bell = this;
							}
						}
						else if (hasRepin && !Repin.inst.scared && (Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinScaredIdle" || Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinScaredIdleStart"))
						{
							hasRepin = false;
							Repin.inst.forceScareIdle = false;
							if (Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinScaredIdleStart")
							{
								// The reverse clip starts at the mirrored frame: frame 2 of 10
								// continues from frame 8, so the motion does not jump.
								int currentFrame = Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.CurrentFrame;
								int frameCount = Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.CurrentClip.frames.Length;
								Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinScaredIdleStartReverse", false);
								Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.SetFrame(frameCount - currentFrame);
							}
							else
							{
								Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinScaredIdleEnd", false);
							}
						}
					}
				}
			}
			else if (isOn && (fuse_box == null || !fuse_box.isMaxState()))
			{
				overlapCollider = false;
				if (interact_collider != null)
				{
					overlapCollider = interact_collider.OverlapPoint(new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y));
				}
				if (!overlapCollider || (fuse_box != null && fuse_box.isBroke))
				{
					if (extra_sound != string.Empty)
					{
						LevelManager.instance.stopAllOfSound(extra_sound);
					}
					constOn = false;
					// A broken fuse kills every lamp on the same box, this one included.
					if (fuse_box != null && fuse_box.isBroke)
					{
						for (int k = 0; k < BellAutomatic.allAutoBells.Count; k++)
						{
							if (BellAutomatic.allAutoBells[k].fuse_box != null && BellAutomatic.allAutoBells[k].fuse_box.GetInstanceID() == fuse_box.GetInstanceID())
							{
								BellAutomatic.allAutoBells[k].kill();
							}
						}
					}
					isOn = false;
					if (!inApartment && !overlapOther())
					{
						LevelManager.instance.stopAllOfSound("light_block_1");
					}
					// A single-step lamp waiting to release its fuse step keeps flickering; the
					// step-down branch stops it later.
					if (fuse_box == null || !canDeactivateFuseBox)
					{
						stopAnimate = true;
					}
					// With a fuse box, the overload is cleared by the step-down branch instead.
					if (fuse_box == null)
					{
						toggleOverload(false);
					}
					// If this lamp was leading Repin, Repin is stopped while a path is still
					// active; otherwise it idles at once, and hasRepin lets a later relight
					// release it.
					if (Repin.inst.to_auto_bell == this && canAffectRepin && (fuse_box == null || !fuse_box.isBroke))
					{
						if (!inApartment)
						{
							Repin.inst.forceScareIdle = true;
						}
						if (LevelManager.instance.getCurrentLevel().m_current_path != null)
						{
							Repin.inst.shouldStop = true;
						}
						else
						{
							hasRepin = true;
							Repin.inst.repin_walk.m_repin_path.setIdle(null, null, Repin.inst.forceScareIdle);
						}
					}
				}
			}
			float brightness = (!color) ? sprite.color.a : sprite.color.r;
			// Fades in at 4 per second, so about 0.25 s from 0 to full. Reaching 1 marks the lamp
			// as fully on and starts the flicker loop once.
			if (isOn && !constOn && brightness < 1f)
			{
				float newBrightness = brightness + Time.deltaTime * 4f;
				if (color)
				{
					sprite.color = new Color(newBrightness, newBrightness, newBrightness, 1f);
				}
				else
				{
					sprite.color = new Color(1f, 1f, 1f, newBrightness);
				}
				if (newBrightness >= 1f)
				{
					constOn = true;
					newBrightness = 1f;
					if (animation_name != string.Empty)
					{
						flicker_counter = 0;
						stopAnimate = false;
						CancelInvoke("animate");
						animate();
					}
				}
				if (fade_sprites.Count > 0)
				{
					// Fade sprites peak at 0.8 in tint mode or 1 in alpha mode. They rise at 4
					// times that peak per second, so they finish in the same 0.25 s as the lamp.
					float fadeMax = (float)((!color) ? 1 : 0) * 1f + (float)((!color) ? 0 : 1) * 0.8f;
					float fadeValue = (float)((!color) ? 0 : 1) * fade_sprites[0].color.r + (float)((!color) ? 1 : 0) * fade_sprites[0].color.a;
					fadeValue += Time.deltaTime * (4f * fadeMax);
					if (fadeValue > fadeMax)
					{
						fadeValue = fadeMax;
					}
					for (int l = 0; l < fade_sprites.Count; l++)
					{
						if (color)
						{
							fade_sprites[l].color = new Color(fadeValue, fadeValue, fadeValue, fade_sprites[l].color.a);
						}
						else
						{
							fade_sprites[l].color = new Color(1f, 1f, 1f, fadeValue);
						}
					}
				}
				if (feedback)
				{
					// The feedback light fades at 4.8 per second, slightly faster than the
					// sprites.
					feedback.setAlpha(feedback.alpha + Time.deltaTime * 4.8f);
				}
			}
			else if (!isOn)
			{
				float current = (!color) ? sprite.color.a : sprite.color.r;
				// The 0.21 threshold in tint mode stops the fade once it settles on the 0.2 floor.
				// A broken fuse skips this fade because kill already hid the sprites.
				if ((!color) ? (current > 0f) : (current > 0.21f))
				{
					if (fuse_box == null || !fuse_box.isBroke)
					{
						constOn = false;
						float dimmed = ((!color) ? sprite.color.a : sprite.color.r);
						dimmed -= Time.deltaTime * 4f;
						if (dimmed < ((!color) ? 0f : 0.2f))
						{
							dimmed = ((!color) ? 0f : 0.2f);
						}
						if (color)
						{
							sprite.color = new Color(dimmed, dimmed, dimmed, 1f);
						}
						else
						{
							sprite.color = new Color(1f, 1f, 1f, dimmed);
						}
						if (fade_sprites.Count > 0)
						{
							float fadeMax = (float)((!color) ? 1 : 0) * 1f + (float)((!color) ? 0 : 1) * 0.8f;
							float fadeValue = (float)((!color) ? 0 : 1) * fade_sprites[0].color.r + (float)((!color) ? 1 : 0) * fade_sprites[0].color.a;
							fadeValue -= Time.deltaTime * (4f * fadeMax);
							// The floor is 1 minus the peak: 0.2 in tint mode, 0 in alpha mode.
							if (fadeValue < 1f - fadeMax)
							{
								fadeValue = 1f - fadeMax;
							}
							for (int m = 0; m < fade_sprites.Count; m++)
							{
								if (color)
								{
									fade_sprites[m].color = new Color(fadeValue, fadeValue, fadeValue, fade_sprites[m].color.a);
								}
								else
								{
									fade_sprites[m].color = new Color(1f, 1f, 1f, fadeValue);
								}
							}
						}
						if (feedback)
						{
							feedback.setAlpha(feedback.alpha - Time.deltaTime * 4.8f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a warm-to-pink gradient, overriding both endpoint alphas with lineAlpha; it runs on
	/// every update of the arc fade tween.
	/// </summary>
	public void updateLineAlpha()
	{
		Color b = LevelManager.rgbToColor(229f, 111f, 187f, 0f);
		Color a = LevelManager.rgbToColor(255f, 205f, 129f, 255f);
		foreach (LineRenderer lineRenderer in line_renderes)
		{
			lineRenderer.SetColors(new Color(a.r, a.g, a.b, lineAlpha), new Color(b.r, b.g, b.b, lineAlpha));
		}
	}

	public void animate()
	{
		if (stopAnimate)
		{
			stopAnimate = false;
		}
		else
		{
			// Next interval is random in 0.1..max_flickr_time, scaled by overload_speed while the
			// overload is shown.
			float flickerTime = UnityEngine.Random.Range(0.1f, max_flickr_time);
			if (isOverloadToggled)
			{
				flickerTime *= overload_speed;
			}
			flicker_counter++;
			// From flicker flickerSpeed*2 onward, the lamp pushes one fuse step and blocks further
			// steps. Multi-step lamps get a 1 s cooldown before the next step; single-step lamps
			// arm the 8 s release timer.
			if (isOn && fuse_box != null && !fuse_box.isMaxState() && canActivateFuseBox && flicker_counter >= flickerSpeed * 2)
			{
				activatedFuseBoxCount++;
				fuse_box.nextState();
				canActivateFuseBox = false;
				if (activatedFuseBoxCount < fuseBoxState)
				{
					resetFuseBoxActivation = 1f;
				}
				if (fuseBoxState == 1)
				{
					canDeactivateFuseBoxTimer = 0f;
					canDeactivateFuseBox = true;
				}
			}
			string name = string.Empty;
			if (extra_sound != string.Empty)
			{
				LevelManager.instance.playSound(extra_sound);
			}
			// Integer Random.Range excludes its upper bound. With the default three entries, early
			// flickers pick ON or GLOW, middle ones pick GLOW or SUPERGLOW, and overload always
			// picks SUPERGLOW. With two entries, overload uses the last.
			if (flicker_counter > flickerSpeed * 2)
			{
				toggleOverload(true, true);
				if (animations.Length == 2)
				{
					name = animation_name + animations[animations.Length - 1];
				}
				else
				{
					name = animation_name + animations[UnityEngine.Random.Range(2, animations.Length)];
				}
			}
			else
			{
				LevelManager.instance.playSound("lamp_spark");
				if (flicker_counter > flickerSpeed * 1)
				{
					name = animation_name + animations[UnityEngine.Random.Range(1, animations.Length)];
				}
				else
				{
					name = animation_name + animations[UnityEngine.Random.Range(0, animations.Length - 1)];
				}
			}
			// Arcs are drawn only while the cursor is over the lamp. Each renderer gets 3 segments
			// of 3 points, positions 0–8: a random start inside its BoxCollider2D, a midpoint
			// jittered by ±0.2, and the cursor. The arcs then fade from 0.5 to 0 over the
			// interval.
			if (line_render != null && overlapCollider)
			{
				lineAlpha = 0.5f;
				updateLineAlpha();
				foreach (LineRenderer lineRenderer in line_renderes)
				{
					BoxCollider2D box = lineRenderer.gameObject.GetComponent<BoxCollider2D>();
					int segments = 3;
					for (int i = 0; i < segments; i++)
					{
						Vector3 start = new Vector3(lineRenderer.gameObject.transform.position.x + box.offset.x + UnityEngine.Random.Range(-box.size.x * 0.5f, box.size.x * 0.5f), lineRenderer.gameObject.transform.position.y + box.offset.y + UnityEngine.Random.Range(-box.size.y * 0.5f, box.size.y * 0.5f), lineRenderer.gameObject.transform.position.z);
						lineRenderer.SetPosition(i * segments, start);
						Vector3 middle = (LevelManager.instance.m_cursor.transform.position - start) * 0.5f + start;
						float jitter = 0.2f;
						lineRenderer.SetPosition(i * segments + 1, new Vector3(middle.x + UnityEngine.Random.Range(-jitter, jitter), middle.y + UnityEngine.Random.Range(-jitter, jitter), LevelManager.instance.m_cursor.transform.position.z));
						lineRenderer.SetPosition(i * segments + 2, LevelManager.instance.m_cursor.transform.position);
					}
				}
				DOTween.To(() => lineAlpha, delegate(float x)
				{
					lineAlpha = x;
				}, 0f, flickerTime).SetEase(Ease.Linear).OnUpdate(updateLineAlpha);
			}
			// The new frame is hidden, then faded in over the interval; id 0 is treated as not
			// found and leaves the sprite hidden.
			int spriteIdByName = sprite.GetSpriteIdByName(name);
			sprite.color = new Color(1f, 1f, 1f, 0f);
			if (spriteIdByName != 0)
			{
				sprite.SetSprite(spriteIdByName);
				sprite_tween = DOTween.To(() => sprite.color, delegate(Color x)
				{
					sprite.color = x;
				}, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f), flickerTime).SetEase(Ease.Linear);
			}
			if (fade_sprites.Count > 0)
			{
				// In overload, one random fade sprite is shown alone. Otherwise the first fade
				// sprite toggles between visible and hidden on each flicker.
				if (flicker_counter > flickerSpeed * 2)
				{
					for (int j = 0; j < fade_sprites.Count; j++)
					{
						tk2dSprite fadeSprite = fade_sprites[j];
						fadeSprite.color = new Color(1f, 1f, 1f, 0f);
					}
					int index = UnityEngine.Random.Range(0, fade_sprites.Count);
					tk2dSprite chosenSprite = fade_sprites[index];
					chosenSprite.color = new Color(1f, 1f, 1f, 1f);
				}
				else
				{
					tk2dSprite firstSprite = fade_sprites[0];
					firstSprite.color = new Color(1f, 1f, 1f, (firstSprite.color.a <= 0.5f) ? 1f : 0f);
				}
			}
			// Reschedules itself; only stopAnimate ends the chain.
			Invoke("animate", flickerTime);
		}
	}
}

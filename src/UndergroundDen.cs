/*
 * Stages an underground cutscene with DOTween tweens on tk2d sprites. Calling animate plays the
 * woman's giveFlower clip, and its "gaveFlower" frame event calls showRose, which fades the rose
 * in and arms canActivate. The next activate press or touch in Update sends the petal away and,
 * after a two second wait, calls breakPavilion. That collapses the pavilion and, through callbacks
 * on the first broken piece only, starts the black drop, the petal spawners, the looping fadeRoses
 * glow and the return of Repin to path traversal. showVisions is a separate timed sequence that
 * also hands control back to Repin when it ends.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UndergroundDen : MonoBehaviour
{
	public tk2dSpriteAnimator woman;

	public List<tk2dSprite> broken_pavilion = new List<tk2dSprite>();

	public List<tk2dSprite> broken_pavilion_blur = new List<tk2dSprite>();

	public List<GameObject> broken_pavilion_to = new List<GameObject>();

	public tk2dSprite pavilion;

	public tk2dSprite rose;

	public tk2dSprite rose_pedal;

	public GameObject rose_pedal_to;

	public tk2dSprite rose_highlight;

	public GameObject camera_to;

	public List<tk2dSprite> rose_glows = new List<tk2dSprite>();

	/// <summary>
	/// Spawners fired together once Repin's delayed tween starts, near the end of the collapse
	/// chain.
	/// </summary>
	public List<WaterParticleSpawner> rose_pedals = new List<WaterParticleSpawner>();

	public tk2dSpriteAnimator black_drop;

	public tk2dSprite sun_wheel;

	/// <summary>
	/// Set only after showRose's rose fade completes, and cleared on the first accepted input, so
	/// Update reacts to one press per showRose.
	/// </summary>
	private bool canActivate;

	public List<tk2dSprite> visions = new List<tk2dSprite>();

	public GameObject vision_cam_to;

	public GameObject pavilion_broken_to;

	/// <summary>
	/// Sprites given fixed z values in breakPavilion, one unit apart per index.
	/// </summary>
	public List<tk2dSprite> change_z_to_cover_broken_pavilion = new List<tk2dSprite>();

	public GameObject pavilion_to_pos;

	public tk2dSprite pavilion_to;

	public tk2dSprite hole_darkness;

	public tk2dSprite pavilion_base;

	private void Start()
	{
		// After any clip ends, such as giveFlower, the woman falls back to idleFront.
		woman.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip a_2)
		{
			woman.Play("idleFront");
		};
		woman.AnimationEventTriggered = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip, int a_frame)
		{
			if (a_clip.GetFrame(a_frame).eventInfo == "gaveFlower")
			{
				showRose();
			}
		};
	}

	/// <summary>
	/// Vision i fades to half alpha over 1 s starting at 3*i s. For example, i = 1 fades in at 3 s
	/// and out at (6 - 3) * 3 = 9 s. Only vision 0's fade-out, which starts at 9 s and ends at 10
	/// s, releases the camera and resumes Repin, so with an empty list the camera keeps following
	/// vision_cam_to.
	/// </summary>
	public void showVisions()
	{
		LevelManager.instance.camera().followObject(vision_cam_to);
		for (int i = 0; i < visions.Count; i++)
		{
			// A per-iteration local gives each closure its own sprite, not the last one in the
			// list.
			tk2dSprite sprt = visions[i];
			DOTween.To(() => sprt.color, delegate(Color x)
			{
				sprt.color = x;
			}, new Color(1f, 1f, 1f, 0.5f), 1f).SetDelay((float)i * 3f).SetEase(Ease.Linear);
			if (i > 0)
			{
				DOTween.To(() => sprt.color, delegate(Color x)
				{
					sprt.color = x;
				}, new Color(1f, 1f, 1f, 0f), 1f).SetDelay((float)(6 - (i + 2)) * 3f).SetEase(Ease.Linear);
				continue;
			}
			DOTween.To(() => sprt.color, delegate(Color x)
			{
				sprt.color = x;
			}, new Color(1f, 1f, 1f, 0f), 1f).SetDelay((float)(5 - (i + 2)) * 3f).SetEase(Ease.Linear)
				.OnComplete(delegate
				{
					LevelManager.instance.camera().followObject(null);
					Repin.inst.repin_walk.dontUpdate = false;
					// Repin is switched back to traverse only when handleBasic returns true.
					if (Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
					{
						Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
					}
				});
		}
	}

	private void Update()
	{
		if (!canActivate || (!PavilionInput.Activate.WasPressed && !PavilionInput.wasTouched()))
		{
			return;
		}
		LevelManager.instance.playSound("pavilion_rose_pettal");
		// The OSFHighlight fetched here is the one showRose added. canActivate being true
		// guarantees that component exists.
		rose_pedal.GetComponent<OSFHighlight>().stopLockHighlight();
		canActivate = false;
		// Unparenting the petal and its target keeps the 4 s world-space move from being shifted
		// by parent motion.
		rose_pedal.transform.parent = null;
		rose_pedal_to.transform.parent = null;
		rose_pedal.transform.DOMove(rose_pedal_to.transform.position, 4f).SetEase(Ease.Linear);
		DOTween.To(() => rose_pedal.color, delegate(Color x)
		{
			rose_pedal.color = x;
		}, LevelManager.spriteColor(rose_pedal, true), 3f).SetDelay(1f).SetEase(Ease.Linear)
			.OnStart(delegate
			{
				LevelManager.instance.playSound("pavilion_apart");
			});
		DOTween.To(() => rose.color, delegate(Color x)
		{
			rose.color = x;
		}, LevelManager.spriteColor(rose, true), 2f).SetEase(Ease.Linear);
		DOTween.To(() => rose_highlight.color, delegate(Color x)
		{
			rose_highlight.color = x;
		}, LevelManager.spriteColor(rose_highlight, true), 2f).SetEase(Ease.Linear);
		// A relative move of zero along z changes nothing and serves as a 2 s timer before
		// breakPavilion.
		base.transform.DOLocalMoveZ(0f, 2f).SetRelative().OnComplete(delegate
		{
			breakPavilion();
		});
	}

	public void showRose()
	{
		LevelManager.instance.osfManager().blurIn();
		DOTween.To(() => rose.color, delegate(Color x)
		{
			rose.color = x;
		}, LevelManager.spriteColor(rose, false), 1f).SetEase(Ease.Linear).OnComplete(delegate
		{
			canActivate = true;
			rose_pedal.gameObject.AddComponent<OSFHighlight>();
		});
		DOTween.To(() => rose_pedal.color, delegate(Color x)
		{
			rose_pedal.color = x;
		}, LevelManager.spriteColor(rose_pedal, false), 1f).SetEase(Ease.Linear);
		DOTween.To(() => rose_highlight.color, delegate(Color x)
		{
			rose_highlight.color = x;
		}, LevelManager.spriteColor(rose_highlight, false), 1f).SetEase(Ease.Linear);
		LevelManager.instance.playSound("pavilion_rose");
	}

	public void breakPavilion()
	{
		DOTween.To(() => pavilion_to.color, delegate(Color x)
		{
			pavilion_to.color = x;
		}, LevelManager.spriteColor(pavilion_to, true), 3f).SetDelay(1f).SetEase(Ease.Linear);
		pavilion_to.transform.DOMove(pavilion_to_pos.transform.position, 4f).SetEase(Ease.Linear);
		for (int i = 0; i < change_z_to_cover_broken_pavilion.Count; i++)
		{
			// Index 0 gets z = -510, index 1 gets -511, and so on, while x and y are kept.
			change_z_to_cover_broken_pavilion[i].transform.position = new Vector3(change_z_to_cover_broken_pavilion[i].transform.position.x, change_z_to_cover_broken_pavilion[i].transform.position.y, -(510 + i));
		}
		LevelManager.instance.osfManager().blurOut();
		LevelManager.instance.playSound("elevator_metal_swoop");
		LevelManager.instance.lightningFlash();
		// base_time is the base timing: the collapse starts at 4 s (base_time - 1), the woman fades at 8 s
		// (base_time + 3), and the tilt lasts 5 s.
		float base_time = 5f;
		pavilion_base.transform.DOMove(new Vector3(pavilion_base.transform.position.x, pavilion_broken_to.transform.position.y, pavilion_base.transform.position.z), 5f).SetEase(Ease.InSine).SetDelay(base_time - 1f);
		DOTween.To(() => woman.Sprite.color, delegate(Color x)
		{
			woman.Sprite.color = x;
		}, LevelManager.spriteColor(woman.Sprite, true), 1f).SetEase(Ease.Linear).SetDelay(base_time + 3f);
		DOTween.To(() => sun_wheel.color, delegate(Color x)
		{
			sun_wheel.color = x;
		}, LevelManager.spriteColor(sun_wheel, false), 1f).SetEase(Ease.Linear).SetDelay(base_time - 1f);
		// Each piece fades with spriteColor(false) for 1 s, then with spriteColor(true) for 5 s
		// starting at 4 s, while falling to pavilion_broken_to's height over the same window.
		for (int piece_index = 0; piece_index < broken_pavilion.Count; piece_index++)
		{
			tk2dSprite sprt = broken_pavilion[piece_index];
			DOTween.To(() => sprt.color, delegate(Color x)
			{
				sprt.color = x;
			}, LevelManager.spriteColor(sprt, false), 1f).SetEase(Ease.Linear);
			DOTween.To(() => sprt.color, delegate(Color x)
			{
				sprt.color = x;
			}, LevelManager.spriteColor(sprt, true), 5f).SetEase(Ease.Linear).SetDelay(base_time - 1f);
			// Only piece 0 carries callbacks, so the sounds and the whole ending chain depend on
			// broken_pavilion being non-empty.
			if (piece_index == 0)
			{
				sprt.transform.DOMove(new Vector3(sprt.transform.position.x, pavilion_broken_to.transform.position.y, sprt.transform.position.z), 5f).SetEase(Ease.InSine).SetDelay(base_time - 1f).OnStart(delegate
				{
					LevelManager.instance.stopAllOfSound("pavilion_apart");
					LevelManager.instance.playSound("locket_open");
					LevelManager.instance.playSound("pavilion_down");
				});
			}
			else
			{
				sprt.transform.DOMove(new Vector3(sprt.transform.position.x, pavilion_broken_to.transform.position.y, sprt.transform.position.z), 5f).SetEase(Ease.InSine).SetDelay(base_time - 1f);
			}
			if (piece_index == 0)
			{
				// Random.Range(0, 101) yields 0..100, so values 51..100 (50 of 101) tilt +7
				// degrees and the rest tilt -7. The tilt starts at once and lasts 5 s.
				sprt.transform.DORotate(new Vector3(0f, 0f, (Random.Range(0, 101) > 50) ? 7f : (-7f)), base_time).SetRelative().SetEase(Ease.Linear)
					.OnComplete(delegate
					{
						// A zero relative move again acts as a timer: 4 s after the tilt ends, the
						// black drop is shown at full alpha and played, and the camera is
						// released.
						base.transform.DOMove(new Vector3(0f, 0f, 0f), 4f).SetRelative().OnComplete(delegate
						{
							black_drop.Sprite.color = new Color(1f, 1f, 1f, 1f);
							black_drop.Play();
							LevelManager.instance.playSound("pavilion_black_drop");
							LevelManager.instance.camera().followObject(null);
						});
						// This zero relative move on Repin starts 9 s after the tilt and lasts 6
						// s. Its start fires the petal spawners and its end starts fadeRoses and
						// resumes traversal.
						Repin.inst.repin_walk.transform.DOMove(new Vector3(0f, 0f, 0f), 6f).SetDelay(9f).SetRelative()
							.OnStart(delegate
							{
								LevelManager.instance.playSound("pavilion_after_down");
								foreach (WaterParticleSpawner spawner in rose_pedals)
								{
									spawner.startOnWakeUp = true;
									spawner.fire(spawner.fade_in);
								}
							})
							.OnComplete(delegate
							{
								fadeRoses();
								if (Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
								{
									Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
								}
							});
					});
				continue;
			}
			sprt.transform.DORotate(new Vector3(0f, 0f, (Random.Range(0, 101) > 50) ? 7f : (-7f)), base_time).SetRelative().SetEase(Ease.Linear);
		}
	}

	/// <summary>
	/// Each glow tweens to spriteColor(false) over 2 s, then to white at alpha 0.8 over 2 s
	/// starting at 2 s. Glow 0's second tween calls fadeRoses again, so the cycle repeats every 4 s
	/// with no stop condition. An empty list ends it after one call.
	/// </summary>
	public void fadeRoses()
	{
		for (int i = 0; i < rose_glows.Count; i++)
		{
			tk2dSprite sprt = rose_glows[i];
			DOTween.To(() => sprt.color, delegate(Color x)
			{
				sprt.color = x;
			}, LevelManager.spriteColor(sprt, false), 2f).SetEase(Ease.Linear);
			if (i == 0)
			{
				DOTween.To(() => sprt.color, delegate(Color x)
				{
					sprt.color = x;
				}, new Color(1f, 1f, 1f, 0.8f), 2f).SetEase(Ease.Linear).SetDelay(2f)
					.OnComplete(fadeRoses);
			}
			else
			{
				DOTween.To(() => sprt.color, delegate(Color x)
				{
					sprt.color = x;
				}, new Color(1f, 1f, 1f, 0.8f), 2f).SetEase(Ease.Linear).SetDelay(2f);
			}
		}
	}

	/// <summary>
	/// Entry point for the sequence, because the giveFlower clip's frame event triggers showRose.
	/// </summary>
	public void animate()
	{
		woman.Play("giveFlower");
	}
}

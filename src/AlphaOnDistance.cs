/*
 * desc: Used to fade something's alpha out the closer something is to something else
 */

using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class AlphaOnDistance : MonoBehaviour 
{
	public GameObject to_object;
	public GameObject to_object_alt;
	public float no_alpha_distance_above;
	public float no_alpha_distance_above_alt = -1f;
	public float no_alpha_distance_below;
	public float no_alpha_distance_below_alt = -1f;
	public float full_alpha_distance;

	public bool invert;
	public bool alpha;
	public List<tk2dSprite> fade_sprites = new List<tk2dSprite> ();
	public GameObject center;
	public bool elevator; 
	public bool forceUpdate;
	public GameObject alt_center;

	public string id = string.Empty;

	private float current_distance;
	/// <summary>
	/// Static registry of every live instance; Start adds and OnDestroy removes, so destroyed
	/// objects never stay listed.
	/// </summary>
	public static List<AlphaOnDistance> all_aod = new List<AlphaOnDistance> ();
	public bool shouldUpdate = true;
	/// <summary>
	/// Static switch that pauses Update on every instance at once, unlike shouldUpdate, which acts
	/// on one instance.
	/// </summary>
	public static bool dontUpdate = false;

	private void OnDestroy ()
	{
		all_aod.Remove (this);
	}

	private void Start () 
	{
		// Every instance registers here and is removed when destroyed.
		all_aod.Add (this);

		// For two tales intro, special case
		if(center == null)
		{
			center = gameObject;
		}

		if(to_object_alt != null)
		{
			// The alternate target is used when the main one is unassigned or inactive; this
			// choice is made only once, here.
			if(to_object == null || !to_object.activeSelf)
			{
				to_object = to_object_alt;
			}
		}

		float no_alpha_distance = no_alpha_distance_above;
		// With elevator set, the range used depends on whether the target is below the center
		// (no_alpha_distance_below) or not (no_alpha_distance_above).
		if(elevator)
		{
			if(to_object.transform.position.y < center.transform.position.y)
			{
				no_alpha_distance = no_alpha_distance_below;
			}
		}

		current_distance = Vector2.Distance(new Vector2(center.transform.position.x, center.transform.position.y), new Vector2(to_object.transform.position.x, to_object.transform.position.y));

		// Fraction from 1 at zero distance to 0 at the range limit; e.g. distance 2 in a range of
		// 8 gives 1 - 2/8 = 0.75.
		float perc = (1f - ((1f/no_alpha_distance) * current_distance));


		tk2dSprite sprt = GetComponent<tk2dSprite>();
		if(sprt != null)
		{
			// The object's own sprite joins the inspector list, so it fades too.
			fade_sprites.Add(sprt);
		}

		if(shouldUpdate)
		{
			// only update fade_sprites on start
			for(int i = 0; i < fade_sprites.Count; i++)
			{
				// With alpha set, only the alpha channel takes perc; otherwise R, G and B all take
				// perc (darkening toward black) and alpha is kept.
				fade_sprites[i].color = new Color(!alpha ? perc : fade_sprites[i].color.r,
					                              !alpha ? perc : fade_sprites[i].color.g,
					                              !alpha ? perc : fade_sprites[i].color.b,
					                              !alpha ? fade_sprites[i].color.a : perc);
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (!shouldUpdate || dontUpdate)
				return;
		float no_alpha_distance = no_alpha_distance_above;
		if(elevator)
		{
			if(to_object.transform.position.y < center.transform.position.y)
			{
				no_alpha_distance = no_alpha_distance_below;
			}
		}

		float tmp_distance = Vector2.Distance(new Vector2(center.transform.position.x, center.transform.position.y), new Vector2(to_object.transform.position.x, to_object.transform.position.y));
		// Colours are rewritten only when the distance has changed or forceUpdate was set;
		// forceUpdate acts once and then clears itself.
		if (tmp_distance != current_distance || forceUpdate)
		{
			forceUpdate = false;
			if(tmp_distance <= no_alpha_distance)
			{
				// current_distance is stored only in this branch, so while the target stays out of
				// range every change of distance rewrites zero.
				current_distance = tmp_distance;
				float perc = (1f - ((1f/no_alpha_distance) * current_distance));

				for(int i = 0; i < fade_sprites.Count; i++)
				{
					if (fade_sprites[i] != null)
					{
						fade_sprites[i].color = new Color(!alpha ? perc : fade_sprites[i].color.r,
							!alpha ? perc : fade_sprites[i].color.g,
							!alpha ? perc : fade_sprites[i].color.b,
							!alpha ? fade_sprites[i].color.a : perc);
					}
				}
			}
			else
			{
				for(int i = 0; i < fade_sprites.Count; i++)
				{
					if (fade_sprites[i] != null)
					{
						// Out of range, the sprites are set fully hidden: zero alpha or black RGB,
						// depending on the alpha flag.
						fade_sprites[i].color = new Color(!alpha ? 0f : fade_sprites[i].color.r,
							!alpha ? 0f : fade_sprites[i].color.g,
							!alpha ? 0f : fade_sprites[i].color.b,
							!alpha ? fade_sprites[i].color.a : 0f);
					}
				}
			}
		}
	}

	public void toggle()
	{
		// Switches between holding the sprites fully shown and returning to distance-driven
		// fading.
		if (shouldUpdate) 
		{
			showAndStop ();
		} else 
		{
			hideAndStart();
		}
	}

	public void showAndStop()
	{
		// Stops per-frame updates first, so Update does not overwrite the 1 s fade to full
		// visibility.
		shouldUpdate = false;

		for(int i = 0; i < fade_sprites.Count; i++)
		{
			if(fade_sprites[i] != null)
			{
				// A copy made inside the loop gives each tween closure its own sprite, not the
				// last one in the list.
				tk2dSprite sprt = fade_sprites[i];
				DOTween.To(() => sprt.color, x => sprt.color = x, new Color(!alpha ? 1f : sprt.color.r,
							!alpha ? 1f : sprt.color.g,
							!alpha ? 1f : sprt.color.b,
							alpha ? 1f : sprt.color.a), 1f).SetEase(Ease.Linear);
			}
		}
	}

	public void hideAndStart(bool a_lock_disable_layer = false)
	{
		float no_alpha_distance = no_alpha_distance_above;
		if(elevator)
		{
			if(to_object.transform.position.y < center.transform.position.y)
			{
				no_alpha_distance = no_alpha_distance_below;
			}
		}
		
		float tmp_distance = Vector2.Distance(new Vector2(center.transform.position.x, center.transform.position.y), new Vector2(to_object.transform.position.x, to_object.transform.position.y));		
		current_distance = tmp_distance;
		
		// The current distance fraction becomes the tween target, so when Update resumes it starts
		// from a matching colour with no jump.
		float perc = (1f - ((1f/no_alpha_distance) * current_distance));

		if (a_lock_disable_layer) 
		{
			DisableLayer dl = GetComponent<DisableLayer>();
			if(dl != null)
			{
				// Locks DisableLayer for the duration of the tween; the lock is released in the
				// completion callback below.
				dl.locked = true;
			}
		}

		for(int i = 0; i < fade_sprites.Count; i++)
		{
			if(fade_sprites[i] != null)
			{
				tk2dSprite sprt = fade_sprites[i];
				DOTween.To(() => sprt.color, x => sprt.color = x, new Color(!alpha ? perc : sprt.color.r,
							!alpha ? perc : sprt.color.g,
							!alpha ? perc : sprt.color.b,
							alpha ? perc : sprt.color.a), 1f).SetEase(Ease.Linear).OnComplete(() => 
								{
									// Updates resume only after a tween completes, so Update does
									// not fight the 1 s fade; each sprite's tween sets this again.
									shouldUpdate = true;
									if (a_lock_disable_layer) 
									{
										DisableLayer dl = GetComponent<DisableLayer>();
										if(dl != null)
										{
											dl.locked = false;
										}
									}
								});
			}
		}
	}

}

/*
 * Drives the light attached to a block: either a Unity Light with a spawned child light, or, when
 * isSprite is set, a pair of tk2d sprites whose alpha is faded as its brightness. Start spawns the
 * child light and a pulsing indicator sprite, then registers the component with LevelManager. Each
 * Update does one of three things: it holds the light down while the block cannot be lit, forces
 * it fully on for tiles whose name contains "on", or ramps it toward isOn and switches it on when
 * the block becomes highlighted. LevelManager.active_block_light tracks a single active light, so
 * switching a new one on turns the previous one off. turnOff then uses the block's illumination
 * result either to send Repin walking to another lit spot or to set it idle. The looping DOTween
 * chains (indicator, dark overlay, sprite pulse) keep themselves going through OnComplete
 * callbacks and stop only when their stored handles are killed.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
public class BlockLight : MonoBehaviour {
	public float m_light_distance = 2.0f;
	public float m_min_distance = 2.0f;
	/// <summary>
	/// Upper bound for the light-mode intensity ramp in Update; at 5 units per second a ramp from 0
	/// reaches 8 in about 1.6 seconds.
	/// </summary>
	public float m_max_intensity = 8.0f;
	private GameObject m_cursor;
	private float m_step;
	private int last_illumi_size = 1;
	public Block m_block;
	public tk2dSprite light_center;
	public tk2dSprite glow;
	public bool isSprite;
	/// <summary>
	/// Handle to whichever dark-overlay tween is running (the in/out loop or a fade), kept so
	/// setInactive and the fades can kill it before starting another.
	/// </summary>
	private Tween block_light_tween;
	/// <summary>
	/// Handle to the current range tween from fadeIn or fadeOut.
	/// </summary>
	private Tween light_tween;
	/// <summary>
	/// Range captured by setRange; setInactive restores it and fadeIn tweens toward it, so it stays
	/// 0 until setRange has been called.
	/// </summary>
	private float light_range;
	private Light child_light;
	private bool canFadeOut = true;
    public bool isOn = false;
    private CircleCollider2D interact_collider;
    private LineRenderer line;
	private tk2dSprite sprite;
	public tk2dSprite child_sprite;
	/// <summary>
	/// The sprite and child-sprite tweens of the current pulse step; a non-empty list means a pulse
	/// loop is running, which stops Update's own alpha ramp.
	/// </summary>
	public List<Tweener> fade_tweens = new List<Tweener>();
	public Light block_light;
	private int ill;
	/// <summary>
	/// Shared by every BlockLight; scales the sprite fade-out rate in Update.
	/// </summary>
	public static float lightSpeed = 0.15f;
	/// <summary>
	/// Sprite alpha at the moment the pulse was cancelled; it multiplies the fade-out rate, so the
	/// fade takes about the same time whatever alpha it starts from.
	/// </summary>
	public float alphaAtCancelPulse = 1.0f;

	/// <summary>
	/// Lazily fetches the Light component whenever it is read while the backing field is null.
	/// </summary>
	public Light light
	{
		get
		{
			if(block_light == null)
            {
                block_light = GetComponent<Light>();
            }
            return block_light;   
		}
		set
		{
			block_light = value;
		}
	}



	/// <summary>
	/// Update relies on child_light, light_center and sprite, which are set only here, so Start
	/// must run first.
	/// </summary>
	void Start ()
	{
        interact_collider = GetComponent<CircleCollider2D>();
		light = (Light) GetComponent<Light>();
		line = (LineRenderer) gameObject.AddComponent<LineRenderer>();
		m_step = m_max_intensity / (m_light_distance - m_min_distance);

		if(light)
		{
			// The child light comes from the BlockLightSpotChild resource, placed one unit above
			// the block and parented so it moves with it.
			child_light = ((GameObject.Instantiate(Resources.Load("BlockLightSpotChild")) as GameObject).GetComponent<Light>());
			child_light.transform.position = new Vector3(gameObject.transform.position.x,  gameObject.transform.position.y + 1, gameObject.transform.position.z);
			child_light.transform.parent = gameObject.transform;
		}
		if(isSprite)
		{
			sprite = GetComponent<tk2dSprite>();
		}

		light_center = ((GameObject.Instantiate(Resources.Load("LightCenter")) as GameObject).GetComponent<tk2dSprite>());
		light_center.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 1, gameObject.transform.position.z - 0.2f);
		light_center.transform.parent = gameObject.transform;

		// In light mode reset touches child_light, so it runs after the child light is created.
		reset();
		LevelManager.instance.m_block_lights.Add(this);

		// Indicator loop: a first fade to alpha 0.2 over 3 s with a random 0 to 0.5 s delay, which
		// desynchronises lights started in the same frame. After that, indicatorOn and
		// indicatorOff chain each other between 0.3 (2.5 s) and 0.2 (3 s).
		if(light_center != null)
			DOTween.To(() => light_center.color, x => light_center.color = x,new Color(1,1,1,0.2f),3).SetEase(Ease.Linear).OnComplete(indicatorOn).SetDelay(UnityEngine.Random.Range(0.0f, 0.5f)); 
	}

	public void indicatorOn()
	{
		DOTween.To(() => light_center.color, x => light_center.color = x,new Color(1,1,1,0.3f),2.5f).SetEase(Ease.Linear).OnComplete(indicatorOff); 
	}
	public void indicatorOff()
	{
		DOTween.To(() => light_center.color, x => light_center.color = x,new Color(1,1,1,0.2f),3).SetEase(Ease.Linear).OnComplete(indicatorOn); 
	}

	public void setRange()
	{
		light_range = light.range;
	}
	/// <summary>
	/// blockLightDarkIn and blockLightDarkOut call each other on completion, moving the block's
	/// dark overlay alpha between 0.8 and 0.5 every 2 s until block_light_tween is killed.
	/// </summary>
	public void blockLightDarkIn()
	{
		tk2dSprite sprite = m_block.m_block_light_dark;
		block_light_tween = DOTween.To(() => sprite.color, x => sprite.color = x,new Color(1,1,1,0.8f),2f).SetEase(Ease.Linear).OnComplete(blockLightDarkOut);
	}
	public void blockLightDarkOut()
	{
		tk2dSprite sprite = m_block.m_block_light_dark;
		block_light_tween = DOTween.To(() => sprite.color, x => sprite.color = x,new Color(1,1,1,0.5f),2f).SetEase(Ease.Linear).OnComplete(blockLightDarkIn);

	}
	/// <summary>
	/// Kills both stored tweens first so a running loop or fade cannot overwrite the values set
	/// here. true dims the sprites or zeroes both light ranges and hides the dark overlay; false
	/// restores the sprite colors or light_range and shows the overlay at 0.8.
	/// </summary>
	public void setInactive(bool a_inActive)
	{
		if(block_light_tween != null) block_light_tween.Kill();
		if(light_tween != null) light_tween.Kill();
		if(a_inActive)
        {
        	if(isSprite)
			{
				sprite.color = LevelManager.spriteColor(sprite, true);
				child_sprite.color = LevelManager.spriteColor(child_sprite, true);
			}
			else
			{
				light.range = 0;
				child_light.range = 0;
			}
			m_block.m_block_light_dark.color = new Color(1,1,1,0.0f);

        }
        else
        {
        	if(isSprite)
			{
				sprite.color = LevelManager.spriteColor(sprite, false);
				child_sprite.color = LevelManager.spriteColor(child_sprite, false);
			}
			else
			{
				light.range = child_light.range = light_range;
			}
			if(m_block.m_block_light_dark != null)
			{
				m_block.m_block_light_dark.color = new Color(1,1,1,0.8f);
			}

        }
	}
	/// <summary>
	/// pulseIn and pulseOut alternate the sprite and child sprite between alpha 1.0 and 0.5 over 2
	/// s; only the child tween carries the OnComplete, so it alone triggers the next step.
	/// </summary>
	public void pulseIn()
	{
		fade_tweens.Clear();
        fade_tweens.Add(DOTween.To(() => sprite.color, x => sprite.color = x,new Color(1,1,1,1.0f),2f).SetEase(Ease.Linear));
		fade_tweens.Add(DOTween.To(() => child_sprite.color, x => child_sprite.color = x,new Color(1,1,1,1.0f),2f).SetEase(Ease.Linear).OnComplete(pulseOut));
	}
	public void pulseOut()
	{
		fade_tweens.Clear();
		fade_tweens.Add(DOTween.To(() => sprite.color, x => sprite.color = x,new Color(1,1,1,0.5f),2f).SetEase(Ease.Linear));
		fade_tweens.Add(DOTween.To(() => child_sprite.color, x => child_sprite.color = x,new Color(1,1,1,0.5f),2f).SetEase(Ease.Linear).OnComplete(pulseIn));
	}
	/// <summary>
	/// Returns false when no pulse is running. Otherwise it records the sprite alpha for the
	/// fade-out rate, kills both tweens and empties the list, so Update can drive the alpha itself.
	/// </summary>
	public bool cancelPulse()
	{
		if(fade_tweens.Count == 0)
			return false;
		alphaAtCancelPulse = sprite.color.a;
		for(int i = 0; i < fade_tweens.Count; i++)
		{
			fade_tweens[i].Kill();
		}
		fade_tweens.Clear();
		return true;
	}
	/// <summary>
	/// Light mode zeroes both intensities so Update ramps up from dark; sprite mode leaves the
	/// sprites as they are. Both modes then call illuminate with size 0.
	/// </summary>
	public void reset()
	{
		if(isSprite)
		{

		}
		else
		{
			float temp = light.intensity;
			light.intensity = child_light.intensity = 0.0f;
		}

		
        m_block.illuminate(0, true);
	}
	/// <summary>
	/// Fades the dark overlay to 0.8 and the light range to light_range together over a_time after
	/// a_delay; when the overlay fade ends, the 0.8/0.5 dark loop takes over.
	/// </summary>
	public void fadeIn(float a_time = 0.5f, float a_delay = 0.0f)
	{
        block_light_tween.Kill();
		tk2dSprite sprite = m_block.m_block_light_dark;
		block_light_tween = DOTween.To(() => sprite.color, x => sprite.color = x,new Color(1,1,1,0.8f),a_time).SetEase(Ease.Linear).OnComplete(blockLightDarkIn).SetDelay(a_delay);
		light_tween = DOTween.To(() => light.range, x => light.range = x,light_range,a_time).SetEase(Ease.Linear).SetDelay(a_delay);
	}
	/// <summary>
	/// Same timing as fadeIn, but to overlay alpha 0 and range 0, with no loop afterwards.
	/// </summary>
	public void fadeOut(float a_time = 0.5f, float a_delay = 0.0f)
	{
        block_light_tween.Kill();
        tk2dSprite sprite = m_block.m_block_light_dark;
		block_light_tween = DOTween.To(() => sprite.color, x => sprite.color = x,new Color(1,1,1,0.0f),a_time).SetEase(Ease.Linear).SetDelay(a_delay);
		light_tween = DOTween.To(() => light.range, x => light.range = x,0.0f,a_time).SetEase(Ease.Linear).SetDelay(a_delay);
	}
	void Update ()
	{
		// Rate in units per second for every per-frame alpha and intensity change below.
		float light_change = 5.0f;


		// The light is held down while the block cannot be lit, is inactive, or Repin is holding a
		// different block (compared by instance ID).
		if(!m_block.canLit() || m_block.isInactive || (Repin.inst.hasBlock != null && Repin.inst.hasBlock.GetInstanceID() != m_block.GetInstanceID()))
		{

			m_block.updateLitColor();
			// In light mode, a block that cannot be lit but is active and not standing on darkness
			// keeps its child light at intensity 2.
			if((!m_block.isInactive) && (!m_block.canLit() && !m_block.standingOnDarkness && !isSprite))
			{
				child_light.intensity = 2f;
			}
			// While the osf sequence named undergroundBox plays, sprites fade at the full 5 per
			// second on top of the slower fade below.
			if(isSprite && LevelManager.instance.isOsfPlaying())
			{
				if(LevelManager.instance.osfManager().current().name == "undergroundBox")
				{
					float new_alpha = Mathf.Clamp(sprite.color.a - (Time.deltaTime * light_change), 0, 1);
					sprite.color = new Color(1,1,1,new_alpha);
					child_sprite.color = new Color(1,1,1,new_alpha);
				}
			}
			// The in-shadow overlay fades in at 5 per second while the block is highlighted, and
			// fades out when the block is neither highlighted nor picked.
			if(m_block.highlightInterface.isHighlighted && m_block.in_shadow_overlay != null)
			{
				float new_alpha = Mathf.Clamp(m_block.in_shadow_overlay.color.a + (Time.deltaTime * light_change), 0, 1);
				m_block.in_shadow_overlay.color = new Color(1,1,1,new_alpha);
			}
			else if(!m_block.highlightInterface.isHighlighted && m_block.in_shadow_overlay != null && !m_block.isPicked())
			{
				float new_alpha = Mathf.Clamp(m_block.in_shadow_overlay.color.a - (Time.deltaTime * light_change), 0, 1);
				m_block.in_shadow_overlay.color = new Color(1,1,1,new_alpha);
			}
			if(isSprite && sprite.color.a > 0)
			{
				// Example: with alphaAtCancelPulse 1 the rate is 5 × 0.15 × 1 = 0.75 per second,
				// so alpha 1 reaches 0 in about 1.33 s. Cancelled at 0.5, the rate is 0.375, and
				// 0.5 also takes about 1.33 s.
				float new_alpha = Mathf.Clamp(sprite.color.a - (Time.deltaTime * (light_change * lightSpeed * alphaAtCancelPulse)), 0, 1);
				sprite.color = new Color(1,1,1,new_alpha);
				child_sprite.color = new Color(1,1,1,new_alpha);

			}
			return;
		}
		else if(m_block != null && m_block.m_current_tile.tile_data.name.Contains("on"))
		{
			// Tiles whose data name contains "on" as a substring force the light fully on every
			// frame and illuminate at the level's block light size, skipping the cursor logic
			// below.
			if(isSprite)
			{
				sprite.color = LevelManager.spriteColor(sprite, false);
				child_sprite.color = LevelManager.spriteColor(child_sprite, false);
			}
			else
			{
				GetComponent<Light>().intensity = 8f;
			}
			m_block.illuminate(LevelManager.instance.m_block_light_size, true, null, true);
            return;
        }
		// The cursor is looked up by tag once and then cached.
		if(m_cursor == null)
			m_cursor = GameObject.FindGameObjectWithTag("cursor");

		Vector2 v = PavilionInput.Stick.Value;
		if(LevelManager.instance.hasEyetracker)
		{
			v = LevelManager.instance.gazePointVec();
		}

		float d = Vector2.Distance(new Vector2(m_cursor.transform.position.x, m_cursor.transform.position.y), new Vector2(transform.position.x, transform.position.y) );
		GameObject obj = m_cursor.GetComponent<Cursor>().m_interact.Key;
        if(!isSprite)
        {
			// Light mode ramps both intensities by 5 per second up toward m_max_intensity while
			// on, and down toward 0 while off.
			if(isOn && light.intensity < m_max_intensity )
			{
				light.intensity += (Time.deltaTime * light_change);
				child_light.intensity += (Time.deltaTime * light_change);

			}
			else
            if(!isOn && light.intensity > 0)
			{
				light.intensity -= (Time.deltaTime * light_change);
				child_light.intensity -= (Time.deltaTime * light_change);
			}
        }
        Vector2 cursor_pos = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
		bool highlighted = m_block.highlightInterface.isHighlighted;
        if(isOn)
		{
			if(isSprite)
			{
				// The manual ramp runs only while no pulse is active. When the alpha reaches 1,
				// pulseOut starts the pulse loop; fade_tweens is then non-empty, so this branch
				// stops.
				if(sprite.color.a < 1 && fade_tweens.Count == 0)
				{
					float new_alpha = sprite.color.a + (Time.deltaTime * light_change);
					if(new_alpha >= 1)
						pulseOut();
					new_alpha = Mathf.Clamp(new_alpha, 0, 1);
					Color block_c = m_block.GetComponent<tk2dSprite>().color;
					// The block's own sprite is brightened in r, g and b at the same rate, keeping
					// its alpha.
					m_block.GetComponent<tk2dSprite>().color = new Color(block_c.r + (Time.deltaTime * light_change),block_c.g + (Time.deltaTime * light_change),block_c.b + (Time.deltaTime * light_change),m_block.GetComponent<tk2dSprite>().color.a );
					sprite.color = new Color(1,1,1,new_alpha);
					child_sprite.color = new Color(1,1,1,new_alpha);
				}
			}

		}
		if(isSprite)
		{
			// cancelPulse runs every frame while off; after the first call the list is empty and
			// it just returns false.
			if(!isOn)
			{
				cancelPulse();
				m_block.updateLitColor();
				if(sprite.color.a > 0)
				{
					float new_alpha = Mathf.Clamp(sprite.color.a - (Time.deltaTime * (light_change * lightSpeed * alphaAtCancelPulse)), 0, 1);
					sprite.color = new Color(1,1,1,new_alpha);
					child_sprite.color = new Color(1,1,1,new_alpha);

				}
			}
		}
		// the code below corresponds to obtaining focus on a block
        if(!isOn && highlighted)
		{
			// Switching on happens only when the cursor's interact target is empty or is an object
			// whose name differs from this block's.
			if(m_cursor.GetComponent<Cursor>().m_interact.Key == null ||
			   (m_block != null && m_cursor != null && m_cursor.GetComponent<Cursor>().m_interact.Key.name != m_block.name))
			{
                bool deactivate_block_light = false;
                // The first light to switch on becomes active_block_light; if another light
                // already holds it, that one is turned off after this block illuminates.
                if(LevelManager.instance.active_block_light == null)
                {
                    LevelManager.instance.active_block_light = gameObject;
                }
                else if(LevelManager.instance.active_block_light != gameObject)
                {
                    deactivate_block_light = true;
                }

                // Cancels a delayed turnOff still pending from an earlier unhighlight, so a quick
                // re-highlight keeps the light on.
                CancelInvoke("turnOff");
				canFadeOut = true;
				isOn = true;
				LevelManager.instance.playSound("light_block_1");
				int illumi_size = 1;

				illumi_size = LevelManager.instance.m_block_light_size;

				if(m_block != null)
				{
					Tile current_tile = LevelManager.instance.getCurrentLevel().getRepinTile();
					// The result of illuminate gates the scared-animation handling below.
					bool isAtAnotherLantern = m_block.illuminate(illumi_size, true, null, true);
					// An idling Repin walks to the level's current underground waypoint when a
					// path to it of 1 to 5 nodes exists.
					if(Repin.inst.repin_walk.m_repin_animation.isIdling())
					{
						if(LevelManager.instance.getCurrentLevel().current_underground_wp != null)
						{
							List<SearchNode> path = LevelManager.instance.getCurrentLevel().getPathTo(LevelManager.instance.getCurrentLevel().current_underground_wp, true);
							if(path.Count > 0 && path.Count < 6)
							{
								Repin.inst.repin_walk.m_repin_path.resetTraverseData();
								LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().current_underground_wp, true, null);
								Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
							}
						}
					}
					else
                    {
                        if(!isAtAnotherLantern && !Repin.inst.scared && !current_tile.DISABLED &&
                           (Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinScaredIdle" ||
                            Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinScaredIdleStart"))
                        {
                            // The reverse clip starts at the mirrored frame: a 10-frame clip at
                            // frame 3 continues from frame 7, so Repin unwinds from the same pose.
                            if(Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinScaredIdleStart")
                            {
                                int old_frame = Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.CurrentFrame;
                                int length = Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.CurrentClip.frames.Length;


                                Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinScaredIdleStartReverse", false);
                                Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.SetFrame(length - old_frame);
                            }
                            else
                            {
                                Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinScaredIdleEnd", false);
                            }
                        }
                        else if(Repin.inst.repin_walk.m_repin_animation.isIdling() && Repin.inst.endedBlock)
                        {
                            if(Repin.inst.repin_walk.m_repin_path.handleBasic(false, true))
                            {
                                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                            }
                        }
                    }
                    // Passing this gameObject lets the previous light route Repin toward this one
                    // in its turnOff.
                    if(deactivate_block_light)
                    {
                        if(LevelManager.instance.active_block_light.GetComponent<BlockLight>() != null)
                        {
                            LevelManager.instance.active_block_light.GetComponent<BlockLight>().turnOff(gameObject, true);
                        }
                        else
                        {
                            LevelManager.instance.active_block_light.GetComponent<LightBlockStatic>().turnOff(gameObject, null);
                        }
                        LevelManager.instance.active_block_light = gameObject;
                    }
				}
                last_illumi_size = illumi_size;
			}
		}
		else
        if((!LevelManager.instance.isOsfPlaying()) && (!m_block.isPicked()) && isOn && !highlighted && m_block.hasIlluminatedTile())
		{
            // Leaving the highlight while tiles are still lit schedules turnOff 0.5 s later. isOn
            // is cleared now, so the light starts dimming, and turnOff will proceed unless the
            // block is highlighted again first.
            Debug.Log("SD");
            isOn = false;
			CancelInvoke("turnOff");
			Invoke("turnOff", 0.5f);
			canFadeOut = false;
		}
		else
        if((!LevelManager.instance.isOsfPlaying()) && isOn && !m_block.hasIlluminatedTile() && !highlighted)
		{
            // With no illuminated tile the light just switches off and its sound stops; turnOff is
            // not run.
            LevelManager.instance.stopAllOfSound("light_block_1");
			isOn = false;
		}
	}
	/// <summary>
	/// Target of the delayed Invoke; it does nothing if the light was switched back on meanwhile.
	/// When the block overlaps another block, it proceeds only if its own instance ID is the lower
	/// one, and then passes false so Repin is left alone.
	/// </summary>
	public void turnOff()
	{
		canFadeOut = true;
		if(isOn)
		{
			return;
		}
		Block overlap = LevelManager.instance.overlapOtherBlock(m_block.gameObject);
		if(overlap == null || (overlap != null && m_block.GetInstanceID() < overlap.GetInstanceID()))
		{
			turnOff(null, overlap == null ? true : false);
		}
	}
	/// <summary>
	/// Clears this light as the active one, stops its sound and un-illuminates the block. When
	/// illuminate reports true and Repin is not scared, it tries in order: the tile nearest a
	/// LightBlockStatic target, the middle tile of a BlockLight target, or, with no target, the
	/// nearest lit tiles.
	/// </summary>
	public void turnOff(GameObject a_change_to = null, bool a_affect_repin = true)
	{
        if(LevelManager.instance.active_block_light == gameObject)
        {
            LevelManager.instance.active_block_light = null;
        }
		isOn = false;
		Block illum_block = null;
		bool go_to_other_block = false;

		LevelManager.instance.stopAllOfSound("light_block_1");

        Tile current_tile = LevelManager.instance.getCurrentLevel().getRepinTile();
        List<Tile> prio_tiles = new List<Tile>();
        if(m_block != null)
        {
            // Copy of this block's priority tiles taken before illuminate runs, so later changes
            // to the block's list do not alter the counts below.
            prio_tiles.AddRange(m_block.prio_illumi_tiles);
        }
		if(m_block != null && m_block.illuminate(0, false, a_change_to) && !Repin.inst.scared)
		{
			// if it was possible to find another block to go to

			if(a_change_to != null)
			{
				// if there is a black tile for repin to stand by as walk away from the block
				if(a_change_to.GetComponent<LightBlockStatic>() != null)
				{
					Tile ligh_block_closest_tile = a_change_to.GetComponent<LightBlockStatic>().closestTile();

					if(ligh_block_closest_tile != null)
					{
						Repin.inst.scared = true;
						List<SearchNode> path = LevelManager.instance.getCurrentLevel().getPathTo(ligh_block_closest_tile, true);
						// Paths of 1 to 9 nodes are accepted and installed directly as the level's
						// current path.
						if(path.Count > 0 && path.Count < 10)
						{

							Repin.inst.scared = true;
							LevelManager.instance.getCurrentLevel().m_current_path = path;
							LevelManager.instance.getCurrentLevel().m_path_index = -1;
							Repin.inst.repin_walk.m_repin_path.setState( RepinWalk.RepinState.traverse );
							return;

						}
					}
				}

			else
			{
				// Any a_change_to that is not a LightBlockStatic is expected to carry a
				// BlockLight.
				illum_block = a_change_to.GetComponent<BlockLight>().m_block;
				if(illum_block != null)
				{
					Repin.inst.scared = true;
					

					List<SearchNode> path = LevelManager.instance.getCurrentLevel().getPathTo(illum_block.mid_tile, false, null, m_block);
					Repin.inst.scared = true; 
					int tiles_behind = 0;
					int tiles_not_prio_behind = 0;
					int prio_illumi_ceil_on_path = 0;
					// tiles_behind counts path nodes in the target block's check list, and
					// tiles_not_prio_behind counts those in this block's copied priority tiles.
					// prio_illumi_ceil_on_path holds the nodes left from the first node in the
					// target's priority tiles to the end.
					for(int i = 0; i < path.Count; i++)
					{
						SearchNode sn = path[i];
						if(illum_block.check_list.Exists(p => p.index == sn.owner.index))
						{
							tiles_behind++;
						}
						if(prio_tiles.Exists(p => p.index == sn.owner.index))
						{
							tiles_not_prio_behind++;
						}
						if(prio_illumi_ceil_on_path == 0 && illum_block.prio_illumi_tiles.Exists(p => p.index == sn.owner.index))
						{
							prio_illumi_ceil_on_path = (path.Count - i);
						}
					}
					if(prio_illumi_ceil_on_path > 0)
					{
						prio_illumi_ceil_on_path -= tiles_behind;
					}

					// Example: a path of 8 whose first target priority tile is at index 4 gives 4,
					// minus 2 tiles behind gives 2; with 3 old priority tiles the step size is 8 −
					// (2 + 2 + 3) = 1.
					float step_size = ((float)path.Count - ((float)tiles_behind + (float)prio_illumi_ceil_on_path + (float)tiles_not_prio_behind));
					// Repin walks only when fewer than 3 steps remain outside those tiles, or
					// fewer than 5 in the a1_underground_gate level, so the example above walks.
					if(step_size < (Application.loadedLevelName == "a1_underground_gate" ? 5 : 3) && path.Count > 0)
					{
						if(LevelManager.instance.walkTo(illum_block.mid_tile, false, m_block))
						{
							Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
							return;
						}
					}
				}

			}

			

			}
			else
			{
				// Tiles are tried nearest first, and the first with a path of 1 to 6 nodes wins;
				// scared is set for each try and cleared when a path fails.
				List<KeyValuePair<Tile, float>> sorted_by_dist = LevelManager.instance.getCurrentLevel().closestLightTilesList();
				foreach (KeyValuePair<Tile, float> value in sorted_by_dist)
				{
					int maxPathLengthAllowed = 7;
					Tile t = value.Key;
					Repin.inst.scared = true;

					List<SearchNode> path = LevelManager.instance.getCurrentLevel().getPathTo(t, true);
					if(path.Count > 0 && path.Count < maxPathLengthAllowed)
					{


						Repin.inst.scared = true;
						LevelManager.instance.getCurrentLevel().m_current_path = path;
						LevelManager.instance.getCurrentLevel().m_path_index = -1;
						Repin.inst.repin_walk.m_repin_path.setState( RepinWalk.RepinState.traverse );
						go_to_other_block = true;
						break;
					}
					else
					{
						Repin.inst.scared = false;
					}
				}
			}


			// Reached when no target path qualified; scared may still be set from the attempts
			// above and is cleared here only when a_affect_repin is true.
			if(!go_to_other_block && a_affect_repin)
			{
				Repin.inst.scared = false;
				Repin.inst.repin_walk.m_repin_path.setIdle(null, null, true);
			}
		}
		
	}
}

/*
 * Highlights a game object either through a HighlightableObject shader call or by tweening the
 * colour of listed tk2d sprites, and registers itself with LevelManager while it exists. on()
 * starts a highlight and does nothing while one is already active; off() and cancelTweens() kill
 * the stored fade tweens, reset the auto-activation timer and restore sprite colours from
 * LevelManager.spriteColor. While highlighted with an eye tracker present, Update counts time up
 * to highlight_timer_cap and then sets can_auto_activate. With shouldIdle set, Update starts a
 * loop that pulses the first sprite's alpha.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HighlightInterface : MonoBehaviour
{
	public bool canHighlight = true;

	public bool isHighlighted;

	public HighlightableObject highlightObj;

	public float highlight_alpha = 1f;

	/// <summary>
	/// Each entry pairs a sprite with the duration in seconds of its colour tweens; entry 0 also
	/// drives the idle pulse, so idleIn and idleOut need at least one entry.
	/// </summary>
	public List<KeyValuePair<tk2dSprite, float>> highlight_sprites = new List<KeyValuePair<tk2dSprite, float>>();

	/// <summary>
	/// Seconds of eye-tracked highlight needed before can_auto_activate turns true; also the length
	/// of the eye-tracker fade tweens, so the fade finishes as auto-activation arms.
	/// </summary>
	public float highlight_timer_cap = 1f;

	public Block isBlock;

	public bool shouldIdle;

	private DG.Tweening.Tweener idle_tween;

	private bool should_tween = true;

	private List<DG.Tweening.Tween> fade_tween = new List<DG.Tweening.Tween>();

	/// <summary>
	/// Magenta means no override: on() then uses the colour passed to it.
	/// </summary>
	public Color highlight_color_override = Color.magenta;

	private float highlight_timer;

	public bool can_auto_activate;

	private void Start()
	{
		this.highlightObj = base.gameObject.GetComponent<HighlightableObject>();
		if (LevelManager.instance != null)
		{
			LevelManager.instance.m_highlight_interfaces.Add(this);
		}
	}

	private void Update()
	{
		// The null check on idle_tween stops a second loop from starting while one runs; off()
		// clears it.
		if (this.isHighlighted && this.shouldIdle && !(this.idle_tween != null) && this.highlight_sprites.Count > 0)
		{
			this.idleIn();
		}
		if (LevelManager.instance != null && LevelManager.instance.hasEyetracker && this.isHighlighted && !this.can_auto_activate)
		{
			// Counts only while highlighted and not yet armed; resetAutoHighlight sets it back to
			// zero. With a cap of 1 at 60 frames per second, it arms after about 60 frames.
			this.highlight_timer += Time.deltaTime;
			if (this.highlight_timer >= this.highlight_timer_cap)
			{
				this.can_auto_activate = true;
			}
		}
	}

	public void idleIn()
	{
		var sprt = highlight_sprites[0].Key;
		// idleIn and idleOut start each other from OnComplete, so alpha swings between
		// highlight_alpha and 80 percent of it until off() kills idle_tween.
		this.idle_tween = DOTween.To(() => sprt.color,delegate(Color x) { sprt.color = x; },new Color(sprt.color.r, sprt.color.g, sprt.color.b, highlight_alpha), highlight_sprites[0].Value).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.idleOut));
	}

	public void idleOut()
	{
		var sprt = highlight_sprites[0].Key;
		this.idle_tween = DOTween.To(() => sprt.color, delegate(Color x) { sprt.color = x; }, new Color(sprt.color.r, sprt.color.g, sprt.color.b, highlight_alpha * 0.8f), highlight_sprites[0].Value).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.idleIn));
	}

	public void on(Color a_color, bool a_force_shader_version = false)
	{
		if (isHighlighted)
		{
			return;
		}
		this.isHighlighted = true;
		// The shader path is taken when no sprites are listed or it is forced, and it relies on
		// highlightObj being set.
		if (this.highlight_sprites.Count == 0 || a_force_shader_version)
		{
			this.highlightObj.ConstantOn((this.highlight_color_override == Color.magenta) ? a_color : this.highlight_color_override);
		}
		else
		{
			for (int i = 0; i < this.highlight_sprites.Count; i++)
			{
				if (isBlock == null)
				{
					// Idle sprites get no fade here; Update starts their pulse instead.
					if (this.shouldIdle)
					{
						continue;
					}
					tk2dSprite sprt = this.highlight_sprites[i].Key;
					if (this.should_tween && LevelManager.instance.hasEyetracker)
					{
						// Fades to white at highlight_alpha and is kept in fade_tween so that
						// off() and cancelTweens can kill it.
						this.fade_tween.Add(DOTween.To(() => sprt.color, delegate(Color x) { sprt.color = x; }, new Color(1f, 1f, 1f, highlight_alpha), this.highlight_timer_cap).SetEase(Ease.InSine));
						LevelManager.instance.playSound("forcefield");
					}
					else
					{
						DOTween.To(() => sprt.color, delegate(Color x) { sprt.color = x; }, new Color(sprt.color.r, sprt.color.g, sprt.color.b, highlight_alpha), this.highlight_sprites[i].Value).SetEase(Ease.Linear);
					}
				}
				else
				{
					tk2dSprite sprt = highlight_sprites[i].Key;
					if (LevelManager.instance.hasEyetracker)
					{
						fade_tween.Add(DOTween.To(() => sprt.color, delegate(Color x) { sprt.color = x; }, new Color(1f, 1f, 1f, highlight_alpha), this.highlight_timer_cap).SetEase(Ease.InSine));
						LevelManager.instance.playSound("forcefield");
					}
					else
					{
						if (isBlock.m_transparant)
						{
							// Transparent blocks are raised only to half of highlight_alpha.
							DOTween.To(() => sprt.color, delegate(Color x) { sprt.color = x; }, new Color(sprt.color.r, sprt.color.g, sprt.color.b, highlight_alpha * 0.5f), this.highlight_sprites[i].Value).SetEase(Ease.Linear);
						}
						else
						{
							DOTween.To(() => sprt.color, delegate(Color x) { sprt.color = x; }, new Color(sprt.color.r, sprt.color.g, sprt.color.b, highlight_alpha), this.highlight_sprites[i].Value).SetEase(Ease.Linear);
						}
					}
				}
			}
		}
	}

	public void cancelTweens()
	{
		foreach (var a in fade_tween)
		{
			a.Kill();
		}
		fade_tween.Clear();
		for (int i = 0; i < highlight_sprites.Count; i++)
		{
			tk2dSprite sprt = highlight_sprites[i].Key;
			// Snaps colours back at once, whereas off() tweens them unless told to act
			// immediately.
			sprt.color = LevelManager.spriteColor(sprt);
		}
		resetAutoHighlight();
		this.isHighlighted = false;
	}

	public void resetAutoHighlight()
	{
		this.can_auto_activate = false;
		this.highlight_timer = 0f;
	}

	public void off(bool a_immediately = false)
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.stopAllOfSound("forcefield");
		}
		resetAutoHighlight();
		foreach (var a in this.fade_tween)
		{
			a.Kill();
		}
		this.fade_tween.Clear();
		if (this.idle_tween != null)
		{
			this.idle_tween.Kill();
			this.idle_tween = null;
		}
		this.isHighlighted = false;
		// With no sprites listed the shader highlight is switched off; otherwise each sprite is
		// restored.
		if (this.highlightObj != null && this.highlight_sprites.Count == 0)
		{
			this.highlightObj.ConstantOff();
		}
		else
		{
			for (int i = 0; i < this.highlight_sprites.Count; i++)
			{
				tk2dSprite sprt = highlight_sprites[i].Key;
				if (!a_immediately)
				{
					DOTween.To(() => sprt.color, delegate(Color x) { sprt.color = x; }, LevelManager.spriteColor(sprt), highlight_sprites[i].Value).SetEase(Ease.Linear);
				}
				else
				{
					sprt.color = LevelManager.spriteColor(sprt);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (LevelManager.instance != null)
		{
			LevelManager.instance.m_highlight_interfaces.Remove(this);
		}
	}
}

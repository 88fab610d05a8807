/*
 * Makes one or two tk2d sprites flicker by tweening their alpha toward random values. Update
 * counts down a timer, and each time it runs out it picks a new duration and a new alpha target.
 * It then starts a linear DOTween color tween of that length on the sprite and, if one is set, on
 * the second sprite.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using System;

public class FireFlicker : MonoBehaviour {

	private tk2dSprite m_sprite;
	/// <summary>
	/// Seconds left until the next flicker. Start draws the first value from 0.1 to 0.7, and later
	/// values come from time_bottom to time_top.
	/// </summary>
	private float m_play_random;

    public tk2dSprite m_sprite_2;//optional, in case this script is attached to a parent of two sprites

    //Put these values high up to make it brighter.
    public float alpha_top = 1.0f;
    public float alpha_bottom = 0.5f;

    //These are the timing parameters. Time top is maximum delay time between flickers
    public float time_top = 0.3f;
    public float time_bottom = 0.1f;

	// Use this for initialization
	void Start ()
    {
		m_sprite = GetComponent<tk2dSprite> ();

		m_play_random=UnityEngine.Random.Range(0.1f,0.7f);
	}

	void Update () 
    {
		m_play_random-=Time.deltaTime;
		if (m_play_random<0.0f)
        {
			// The tween length equals the new countdown, so each fade ends about when the next one
			// begins; a 0.2 s countdown gives a 0.2 s fade.
			m_play_random=UnityEngine.Random.Range(time_bottom,time_top);
			float rnd_value=UnityEngine.Random.Range(alpha_bottom,alpha_top);
			DG.Tweening.Core.DOGetter<DG.Tweening.Core.Surrogates.ColorWrapper> tmp31=delegate{ return m_sprite.color;};
			DG.Tweening.Core.DOSetter<DG.Tweening.Core.Surrogates.ColorWrapper> tmp34=delegate(DG.Tweening.Core.Surrogates.ColorWrapper x){ m_sprite.color=x;};
            // Only alpha changes, since red, green and blue are read from the sprite when the
            // tween is created.
            TweenSettingsExtensions.SetEase<TweenerCore<DG.Tweening.Core.Surrogates.ColorWrapper, DG.Tweening.Core.Surrogates.ColorWrapper, DG.Tweening.Plugins.Options.ColorOptions>>(DOTween.To(
                tmp31, 
                tmp34, new Color(m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, rnd_value), m_play_random), 
                Ease.Linear);

            // The second sprite gets the same target alpha and duration, so both sprites fade
            // together.
            if (m_sprite_2 != null)
            {
                DG.Tweening.Core.DOGetter<DG.Tweening.Core.Surrogates.ColorWrapper> tmp31b = delegate { return m_sprite_2.color; };
                DG.Tweening.Core.DOSetter<DG.Tweening.Core.Surrogates.ColorWrapper> tmp34b = delegate (DG.Tweening.Core.Surrogates.ColorWrapper x) { m_sprite_2.color = x; };
                TweenSettingsExtensions.SetEase<TweenerCore<DG.Tweening.Core.Surrogates.ColorWrapper, DG.Tweening.Core.Surrogates.ColorWrapper, DG.Tweening.Plugins.Options.ColorOptions>>(DOTween.To(
                    tmp31b,
                    tmp34b, new Color(m_sprite_2.color.r, m_sprite_2.color.g, m_sprite_2.color.b, rnd_value), m_play_random),
                    Ease.Linear);
            }
        }

	}

	}

/*
 * Drives a fire's tk2d animation. Start adds the component to LevelManager's m_fire list, records
 * its 2D position and the name of the clip it starts with, and hooks the frame-event handler on
 * its own animator and on the optional expand_animation. expand plays an expansion clip, and that
 * clip's "fireExpanded" frame event then hides the overlay or returns the fire to its start clip.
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

public class FireRandom : MonoBehaviour {

    float rnd_start = 0.0f;
    bool has_started = false;
    float current_time = 0.0f;
    public UnityEngine.Vector2 position = new UnityEngine.Vector2();
    public tk2dSpriteAnimator expand_animation;
    string start_animation = string.Empty;

	// Use this for initialization
	void Start () {
        rnd_start = UnityEngine.Random.Range(0.0f, 1.0f);
        // Assigning with = replaces any handler already set on the animator rather than adding
        // another.
        this.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = HandleAnimationEvent;
        if (expand_animation != null)
        {
            expand_animation.AnimationEventTriggered = HandleAnimationEvent;
        }
        LevelManager.instance.m_fire.Add(this);
        position = new UnityEngine.Vector2(this.transform.position.x, this.transform.position.y);
        this.GetComponent<tk2dSpriteAnimator>().Play();
        // Read after Play, so CurrentClip is the clip actually playing at start;
        // HandleAnimationEvent returns to it after an expansion.
        start_animation = this.GetComponent<tk2dSpriteAnimator>().CurrentClip.name;
    }

    public void expand()
    {
        tk2dSpriteAnimationClip clip = this.GetComponent<tk2dSpriteAnimator>().GetClipByName("firePedestalExpand");
        // The separate overlay animator takes priority, and the own pedestal clip plays only when
        // no overlay is set and that clip exists.
        if (expand_animation != null)
        {
            expand_animation.Sprite.color = new Color(1f, 1f, 1f, 1f);
            expand_animation.Play("fireWallExpand");
        }
        else if (clip != null)
        {
            this.GetComponent<tk2dSpriteAnimator>().Play("firePedestalExpand");
        }
    }

    public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
    {
        

        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);

        if (frame.eventInfo == "fireExpanded")
        {
            if (expand_animation != null)
            {
                expand_animation.Sprite.color = new Color(1f, 1f, 1f, 0f);
            }
            else {
                this.GetComponent<tk2dSpriteAnimator>().Play(start_animation);
            }
            
        }
    }
	
	// Update is called once per frame
	void Update () {
       
	}
}

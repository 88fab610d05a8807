/*
 * Keeps a reusable pool of tk2d sprite animators built from one Resources prefab. Each pooled
 * container hides its sprite by zeroing alpha, shows it and marks it active while playing, and
 * hides it again and marks it free when the clip completes. playAt reuses the first free container
 * and creates a new one only when all are busy; Start prewarms the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationFactoryContainer
{
    public tk2dSpriteAnimator animation;
    public bool isActive;

    public AnimationFactoryContainer(tk2dSpriteAnimator a_animator)
    {
       animation = a_animator;
       // Plain assignment, not +=, so this handler replaces any completion handler already set on
       // the animator.
       animation.AnimationCompleted = animComplete;
       animation.Sprite.color = new Color(animation.Sprite.color.r, 
                                          animation.Sprite.color.g,
                                          animation.Sprite.color.b,
                                          0f);
    } 

    public void play(Vector3 a_position, string a_animation = "")
    {
        animation.Sprite.color = new Color(animation.Sprite.color.r,
                                           animation.Sprite.color.g,
                                           animation.Sprite.color.b,
                                           1f);
        animation.transform.position = a_position;
        isActive = true;
        // An empty name plays the animator's default clip; any other name plays that clip.
        if(a_animation == string.Empty)
        {
            animation.Play();
        }
        else
        {
            animation.Play(a_animation);
        }
    }
    
    public void animComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // Frees the container for reuse by animation() and hides the sprite until its next play.
        isActive = false;
        animation.Sprite.color = new Color(animation.Sprite.color.r,
                                           animation.Sprite.color.g,
                                           animation.Sprite.color.b,
                                           0f);
    }
}

public class AnimationFactory : MonoBehaviour 
{   
    public int prewarm;
    public string animation_prefab_name = string.Empty;

    List<AnimationFactoryContainer> animations = new List<AnimationFactoryContainer>();
	void Start () 
    {
        // Builds prewarm instances up front; with zero the pool starts empty and fills on demand.
        for(int i = 0; i < prewarm; i++)
        {
            animations.Add(new AnimationFactoryContainer(((GameObject)Instantiate(Resources.Load(animation_prefab_name))).GetComponent<tk2dSpriteAnimator>()));
        }
	}

    public void playAt(Vector3 a_position, string a_animation = "")
    {
        AnimationFactoryContainer a = animation();
        a.play(a_position, a_animation);
    }
    
    AnimationFactoryContainer animation()
    {
        // Returns the first free container in list order; new containers are only ever appended,
        // so the pool grows and never shrinks.
        foreach(AnimationFactoryContainer container in animations)
        {
            if(!container.isActive)
            {
                return container;
            }
        }
        animations.Add(new AnimationFactoryContainer(((GameObject)Instantiate(Resources.Load(animation_prefab_name))).GetComponent<tk2dSpriteAnimator>()));
        // The container just added is last in the list; it is handed back inactive, and play then
        // marks it active.
        return animations[animations.Count-1];
    }
}

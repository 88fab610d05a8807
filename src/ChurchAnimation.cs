/*
 * Plays a church scene. animate, reached through activate, starts the "womanface" script, the
 * glass clip and both sets of flower clips. When the glass animator hits its "churchGlass" frame
 * event, the walker is sent on to the current level's goal tile. Start must run before any event,
 * since it binds the animator and the handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChurchAnimation : MonoBehaviour {

	public tk2dSpriteAnimator glass;
    public tk2dSprite force_field;

    public List<tk2dSpriteAnimator> flower = new List<tk2dSpriteAnimator>();
    public List<tk2dSpriteAnimator> flower_small = new List<tk2dSpriteAnimator>();

    private DG.Tweening.Tweener m_tweener;

    private void Start () {

        // Replaces any glass set in the inspector with this object's own animator; assigning the
        // callback rather than adding it drops any earlier handler.
        glass = GetComponent<tk2dSpriteAnimator>();
        glass.AnimationEventTriggered = HandleAnimationEvent;


    }

    private void Update () {
	
	}

    public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
    {
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
        if (frame.eventInfo == "churchGlass")
        {
            // Ends the walker's current traversal, asks LevelManager for a walk to the goal tile,
            // then starts traversal again on the same path object.
            LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_path.endTraverse(null);
            LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, false, null);
            LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_path.traverse(false);
        }
    }

    public void activate()
    {
        animate();
    }

    public void fadeFF()
    {
       
    }

    public void animate()
    {
        LevelManager.instance.playScript("womanface", false, 0f);

        glass.Play("Glass");

        foreach(tk2dSpriteAnimator current in flower)
        {
            current.Play("GodFlower");
        }

        foreach (tk2dSpriteAnimator current in flower_small)
        {
            current.Play("GodFlowerSmall");
        }
    }
}

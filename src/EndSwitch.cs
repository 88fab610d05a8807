/*
 * Plays the end portal sequence. end() starts the smudge clip, and frame events carried by the
 * clips drive the rest. The smudge event swaps in the open-space clip and plays Repin being sucked
 * in. The close event loads the "end" level.
 */
using UnityEngine; 
using DG.Tweening;

public class EndSwitch : MonoBehaviour
{
    int endCounter;
    public tk2dSpriteAnimator portal_anim; 

	void Start () 
	{
        // Replaces any inspector-assigned animator with the one on this object.
        portal_anim = GetComponent<tk2dSpriteAnimator>();
        portal_anim.AnimationEventTriggered = HandleAnimationEvent;
    }
	
    void Update()
    {
    }

    public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
    {
        // Get the event from the clip. Here I am making the assumption that the event correct event was added on frameNo
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);

        if (frame.eventInfo == "endportalSmudge")
        {
            portal_anim.Play("EndportalOpenSpace");
            // Resets Repin's scale to 1 on every axis before the sucked-in clip plays.
            LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.transform.localScale = new Vector3(1f,1f,1f);
            LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.Play("RepinSuckedDimension");
        }
        else if (frame.eventInfo == "endportalClose") 
        {
            LevelManager.instance.nextLevel("end", string.Empty); 
        }
    }
    
    public void end()
    {
        portal_anim.Play("EndportalSmudge");
    }
}

/*
 * Steps through a scripted portal scene, using repin_counter to track the stage. Repin's first
 * clip ending starts the smudge. The portal's clip ending at stage 1 moves Repin and plays the
 * sucked-in and open-space clips. Repin's second clip ending closes the portal and hides Repin.
 */
using UnityEngine; 
using DG.Tweening; 

public class FakeEndPortal : MonoBehaviour
{
    public tk2dSpriteAnimator repin; 
    public tk2dSpriteAnimator portal; 
    int repin_counter = 0; 
    int portal_counter = 0; 

	void Start () 
	{
        repin.AnimationCompleted  = animComplete;
        portal.AnimationCompleted = animComplete;
	}

    public void animComplete(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip)
    {
        // Tells the two animators apart by their GameObject instance IDs.
        if(a_animator.gameObject.GetInstanceID() == repin.gameObject.GetInstanceID())
        {
            if(repin_counter == 0)
            {
                portal.Play("EndportalSmudge");
                repin_counter ++;
            }  
            else if(repin_counter == 1)
            {
                portal.Play("EndPortalClose");
                repin.Sprite.color = Color.clear;
                repin_counter++; 
            }
        }
        else if (repin_counter == 1)
        {
            repin.transform.position = new Vector3(repin.transform.position.x - 10f, repin.transform.position.y + 2f, repin.transform.position.z);
            repin.Play("RepinSuckedDimension");
            portal.Play("EndportalOpenSpace");
        }
    }
	
    void Update()
    {

    }
}

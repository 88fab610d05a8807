/*
 * Opens a gate once: the first play() call plays two sounds and the default animation, and later
 * calls do nothing.
 */
using UnityEngine;

public class Fence : MonoBehaviour
{
    bool hasPlayed;

	void Start () 
	{
	
	}
	
	void Update () 
	{

	}

    public void play()
    {
        if(hasPlayed)
        {
            return;
        }

        LevelManager.instance.playSound("gate");
        LevelManager.instance.playSound("fence_unlock");
        GetComponent<tk2dSpriteAnimator>().Play();

        hasPlayed = true;
    }
}

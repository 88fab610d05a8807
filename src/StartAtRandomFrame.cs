/*
 * On its first Update, sets the sprite animator to a random frame of its current clip, then does
 * nothing more.
 */
using UnityEngine;

public class StartAtRandomFrame : MonoBehaviour {

    private bool frameHasBeenSet = false;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

        if (!frameHasBeenSet)
        {
            int numberOfFrames = this.GetComponent<tk2dSpriteAnimator>().CurrentClip.frames.Length;

            // The integer Range excludes its upper bound, so frames 1 to count-1 are picked and
            // frame 0 never is.
            int randomStartFrame = Random.Range(1, numberOfFrames);

            this.GetComponent<tk2dSpriteAnimator>().SetFrame(randomStartFrame);

            frameHasBeenSet = true;
        }
	}
}

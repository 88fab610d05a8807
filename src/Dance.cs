using UnityEngine;

public class Dance : MonoBehaviour
{
    tk2dSpriteAnimator anim;

	// Use this for initialization
	void Start ()
	{
        anim = GetComponent<tk2dSpriteAnimator>();
        // Assigning replaces any existing completion handler rather than adding to it.
        anim.AnimationCompleted = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip)
        {
            // Random.Range with ints excludes the max, so this picks Dance1, Dance2 or Dance3.
            anim.Play("Dance" + Random.Range(1, 4));
        };
        anim.Play("Dance1");
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}

/*
 * Stretches hanging sprites together once a shared parent animation finishes. Each instance
 * registers in allBlackDrops on Start and assigns parent_anim a completion handler that calls
 * startScale on every registered drop, so the last instance to start sets the handler.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class HangingBlackDrop : MonoBehaviour {

    /// <summary>
    /// Static registry; entries are added in Start and removed when destroyed.
    /// </summary>
    public static List<HangingBlackDrop> allBlackDrops = new List<HangingBlackDrop>();

    public tk2dSpriteAnimator parent_anim;
    public float start_delay;
    public bool start_parent;

    void OnDestroy () {
        allBlackDrops.Remove(this);
    }

	// Use this for initialization
	void Start () {
        allBlackDrops.Add(this);
        parent_anim.AnimationCompleted = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip)
        {
            foreach (HangingBlackDrop _blackDrop in allBlackDrops)
            {
                _blackDrop.startScale();
            }
        };

        if (start_parent)
        {
            transform.DOMove(new Vector3(0f,0f,0f), 5f).SetRelative().OnComplete(delegate()
            {
            });
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void startScale()
    {
        // Scales Y to 2 over a random 2 to 3 seconds after start_delay; the sprite turns opaque
        // white only when the tween begins, not during the delay.
        transform.DOScaleY(2f, Random.Range(2f, 3f)).SetEase(Ease.Linear).SetDelay(start_delay).OnStart(delegate()
        {
            GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
        });
    }
}

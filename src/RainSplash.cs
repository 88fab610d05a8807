/*
 * Plays a rain splash animation again and again at short random intervals. Update counts down a
 * timer and replays the ground or air clip at full alpha. After each play, the animation's
 * completion callback or the "rainDone" frame event hides the sprite. It also moves the sprite to
 * a new spot within 0.1 units of where it started.
 */
using UnityEngine;

public class RainSplash : MonoBehaviour {

    tk2dSpriteAnimator m_animation;

    float m_play_random = 0f;

    public bool m_ground = false;

    Vector3 start_position = Vector3.zero;

	// Use this for initialization
	void Start () {
        start_position = transform.position;
        m_animation = GetComponent<tk2dSpriteAnimator>();
        // The first splash waits 0.5–3.5 seconds, so splashes in a group start at different times.
        // Later waits are 1–1.5 seconds.
        m_play_random = Random.Range(0.5f, 3.5f);
        m_animation.AnimationCompleted = animComplete;
        m_animation.Play();
    }

    public void animComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        m_animation.Sprite.color = new Color(m_animation.Sprite.color.r, m_animation.Sprite.color.g, m_animation.Sprite.color.b, 0f);
        // The jitter is always taken from the recorded start position rather than the current one,
        // so splashes stay within ±0.1 of their origin. The z position is kept.
        transform.position = new Vector3(start_position.x + Random.Range(-0.1f, 0.1f), start_position.y + Random.Range(-0.1f, 0.1f), transform.position.z);
    }

    public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
        if (frame.eventInfo == "rainDone") {
            m_animation.Sprite.color = new Color(m_animation.Sprite.color.r, m_animation.Sprite.color.g, m_animation.Sprite.color.b, 0f);
            transform.position = new Vector3(start_position.x + Random.Range(-0.1f, 0.1f), start_position.y + Random.Range(-0.1f, 0.1f), transform.position.z);
        }
    }

	// Update is called once per frame
	void Update () {
        m_play_random -= Time.deltaTime;
        if (m_play_random < 0) {
            if(m_ground) {
                // Play is called again every time the timer expires, whether or not the previous
                // play has finished.
                m_animation.Play("RainSplashGround");
            } else {
                m_animation.Play("RainSplash");
            }
            
            m_animation.Sprite.color = new Color(m_animation.Sprite.color.r, m_animation.Sprite.color.g, m_animation.Sprite.color.b, 1f);
            m_play_random = Random.Range(1f, 1.5f);
        }
	}
}

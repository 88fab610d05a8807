/*
 * Plays a scripted church scene as a nested chain of DOTween callbacks. The knight walks to
 * to_point, idles, fades into an overlay animation, hands control back to Repin, and then starts
 * the left and right mirror animations in turn. The relative moves by a zero vector change no
 * position and only act as timers. startChurch needs Start to have cached the animator and needs
 * at least three entries in each mirror list.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class WhiteKnight : MonoBehaviour {

    tk2dSpriteAnimator anim;
    public GameObject to_point;
    public tk2dSpriteAnimator overlay_anim;
    public List<tk2dSpriteAnimator> mirror_left = new List<tk2dSpriteAnimator>();
    public List<tk2dSpriteAnimator> mirror_right = new List<tk2dSpriteAnimator>();

    void Start () {
        anim = GetComponent<tk2dSpriteAnimator>();
	}

    public void startChurch() {
            // The walk to to_point takes 0.7 s at a constant speed.
            transform.DOMove(to_point.transform.position, 0.7f, false).SetEase(Ease.Linear).OnComplete(() => {
            anim.Play("RepinIdle");
            // A zero relative move gives a 3-second idle pause before the next step.
            transform.DOMove(new Vector3(0.0f,0.0f,0.0f), 3, false).SetRelative().SetEase(Ease.Linear).OnComplete(() => {
                anim.Stop();
                // Freezes on a fixed frame so the crossfade runs over a still image.
                anim.Sprite.SetSprite("repin_idle_1");
                // The body fades out while the overlay fades in over the same second; the overlay
                // animation starts only after its fade ends.
                DOTween.To(() => anim.Sprite.color, x => anim.Sprite.color = x, new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.Linear);
                DOTween.To(() => overlay_anim.Sprite.color, x => overlay_anim.Sprite.color = x, new Color(1f, 1f, 1f, 1f), 1f).SetEase(Ease.Linear).OnComplete(() => {
                    overlay_anim.Play();
                    transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 3, false).SetRelative().SetEase(Ease.Linear).OnComplete(() => {
                        // Waits for Repin's one-handed animation tween to finish before going on.
                        Repin.inst.repin_walk.m_repin_animation.setRepinAnimationWithTween("RepinInvestOneHandDen", false).OnComplete(() => {
                            DOTween.To(() => overlay_anim.Sprite.color, x => overlay_anim.Sprite.color = x, new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.Linear);
                            // Lets Repin's walk update again.
                            Repin.inst.repin_walk.dontUpdate = false;
                            transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 0.5f, false).SetRelative().SetEase(Ease.Linear).OnComplete(() =>
                            {
                                // Left mirrors start at 0 s, then 0.5 s, then 1.0 s. OnStart fires
                                // after the 0.5 s delay, and OnComplete fires after the 0.5 s
                                // move.
                                mirror_left[0].Sprite.color = new Color(1f, 1f, 1f, 1f);
                                mirror_left[0].Play();
                                transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 0.5f, false).SetRelative().SetDelay(0.5f).SetEase(Ease.Linear).OnStart(() => {
                                    mirror_left[1].Sprite.color = new Color(1f, 1f, 1f, 1f);
                                    mirror_left[1].Play();
                                }).OnComplete(() => {
                                    mirror_left[2].Sprite.color = new Color(1f, 1f, 1f, 1f);
                                    mirror_left[2].Play();
                                });

                                // A 1.4 s timer on the same transform holds back the right
                                // mirrors, which then follow the same 0, 0.5 and 1.0 s pattern.
                                anim.transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 1.4f, false).SetRelative().SetEase(Ease.Linear).OnComplete(() =>
                                {
                                    mirror_right[0].Sprite.color = new Color(1f, 1f, 1f, 1f);
                                    mirror_right[0].Play();
                                    transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 0.5f, false).SetRelative().SetDelay(0.5f).SetEase(Ease.Linear).OnStart(() => {
                                        mirror_right[1].Sprite.color = new Color(1f, 1f, 1f, 1f);
                                        mirror_right[1].Play();
                                    }).OnComplete(() => {
                                        mirror_right[2].Sprite.color = new Color(1f, 1f, 1f, 1f);
                                        mirror_right[2].Play();
                                    });
                                });
                            });

                            // This runs as soon as the 0.5 s wait is started, not when it ends.
                            // Repin's path is set to traverse only if handleBasic returns true.
                            if (Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
                                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                        });
                    });
                });
            });
        });
    }

	void Update () {

	}
}

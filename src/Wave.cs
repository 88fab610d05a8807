/*
 * Plays a wave as a group of sprites: it moves out to a target point, shows a half-transparent
 * leftover sprite when it arrives, then slides back while its sprites fade. Start records the rest
 * position and turns the target into a world position. It must run before toPosition is called.
 */
using UnityEngine;
using DG.Tweening;

public class Wave : MonoBehaviour {

    tk2dSprite[] sprites;
    tk2dSprite foam;
    public tk2dSprite leftover;
    public Vector2 to_position;
    Vector3 start_position;

    void Start() {

        start_position = transform.position;
        sprites = GetComponentsInChildren<tk2dSprite>();

        // to_position is set as an offset from the parent and becomes a world position here, once;
        // a parent at (4,1) with offset (2,-3) gives (6,-2).
        to_position = new Vector2(transform.parent.transform.position.x + to_position.x, transform.parent.transform.position.y + to_position.y);

        // The second tk2dSprite found becomes the foam, and sprites[0] is treated as the main
        // body, so the child order decides which sprite plays which role.
        foam = GetComponentsInChildren<tk2dSprite>()[1];

        foam.color = new Color(1f, 1f, 1f, 0f);
    }

    // Update is called once per frame
    void Update() {

    }

    public void showLeftover() {
        leftover.color = new Color(1f,1f,1f,0.5f);
    }

    public void toPosition(float a_delay) {
        
        var renderer = sprites[0];
        // These first two colour tweens start at once and ignore a_delay; only the moves and the
        // later fades wait for it.
        DOTween.To(() => renderer.color, x => renderer.color = x, LevelManager.spriteColor(renderer, false), 0.25f).SetEase(Ease.Linear);
        DOTween.To(() => foam.color, x => foam.color = x, LevelManager.spriteColor(foam, false), 0.5f).SetEase(Ease.Linear);

        // With delay d, the outward move runs from d to d+1 and the return move from d+1 to d+2.
        // The foam's closing fade starts at d+1, and the body and leftover fades start at d+1.9.
        transform.DOMove(new Vector3(to_position.x, to_position.y, transform.position.z), 1, false).SetEase(Ease.OutSine).OnComplete(showLeftover).SetDelay(a_delay);
        transform.DOMove(start_position, 1f, false).SetDelay(1f + a_delay).SetEase(Ease.InSine);

        DOTween.To(() => foam.color, x => foam.color = x, LevelManager.spriteColor(foam, true), 1f).SetEase(Ease.Linear).SetDelay(1f + a_delay);
        DOTween.To(() => renderer.color, x => renderer.color = x, LevelManager.spriteColor(renderer, true), 0.5f).SetEase(Ease.Linear).SetDelay(1.9f + a_delay);
        DOTween.To(() => leftover.color, x => leftover.color = x, LevelManager.spriteColor(leftover, true), 1.5f).SetEase(Ease.Linear).SetDelay(1.9f + a_delay);
    }

    /// <summary>
    /// Restores only the position; colours keep whatever the last tweens left.
    /// </summary>
    public void reset() {
        transform.position = start_position;
    }

}

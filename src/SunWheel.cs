/*
 * Spins the inner and outer ring sprites in opposite directions every frame. fadeIn tweens both
 * rings, and this object's own sprite, towards colors taken from LevelManager.spriteColor.
 */
using UnityEngine;
using DG.Tweening;

public class SunWheel : MonoBehaviour 
{
    public tk2dSprite inner;
    public tk2dSprite outer;

	private void Start() 
	{
	}

    private void Update()
    {
        // Scaling by deltaTime makes each ring turn 100 degrees per second at any frame rate; the
        // negative sign counter-rotates the outer ring.
        inner.transform.Rotate(Vector3.forward, 100 * Time.deltaTime);
        outer.transform.Rotate(Vector3.forward, -100 * Time.deltaTime);
    }

    public void fadeIn()
    {
        tk2dSprite sprt = this.GetComponent<tk2dSprite>();

        // The wheel's own sprite waits two seconds, so it fades after the rings have finished
        // their two-second fade.
        DOTween.To(
            () => { return sprt.color; },
            x => { sprt.color = x; },
            LevelManager.spriteColor(sprt, false), 2f).SetEase(Ease.Linear).SetDelay(2);
        DOTween.To(
            () => { return inner.color; },
            x => { inner.color = x; },
            LevelManager.spriteColor(inner, false), 2f).SetEase(Ease.Linear);
        DOTween.To(
            () => { return outer.color; },
            x => { outer.color = x; },
            LevelManager.spriteColor(outer, false), 2f).SetEase(Ease.Linear);
    }
}

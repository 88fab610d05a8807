/*
 * Runs a portal ball's activation effect. activate() swaps the visible sprites and starts
 * moveBall(), which bobs ball_off up and down and reschedules itself after each bob. Setting
 * stopMove ends the loop at the next cycle boundary with a 0.5 s fade back. doStopMove() instead
 * kills the bob at once, with no fade.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PortalBall : MonoBehaviour {

    public tk2dSprite alt_gfx;

    public tk2dSprite ball_off;
    public tk2dSprite ball_on;
    public tk2dSprite ball_glow;



    public BezierSpline curve;
    public float curve_speed;
    public SplineWalker walker;

    Tweener tween_up;
    Tweener tween_down;

    /// <summary>
    /// Read only when a bob cycle ends, so the current cycle finishes before the fade-out runs.
    /// </summary>
    public bool stopMove = false;

	// Use this for initialization
	void Start () {
        walker = ball_off.gameObject.AddComponent<SplineWalker>();
        // ball_off gets its own SplineWalker, using curve as the path and curve_speed as its
        // duration.
        walker.spline = curve;
        walker.duration = curve_speed;
    }
	
	// Update is called once per frame
	void Update () {

    }

    public void hide() {
        ball_on.color = new Color(1, 1, 1, 0);
        ball_glow.color = new Color(1, 1, 1, 0);     
    }


    public void doStopMove() {

        if (tween_up != null)
        {
            // Kill(false) does not fire OnComplete, so moveBall is not called again and the loop
            // ends without the fade.
            tween_up.Kill(false);
        }

        if (tween_down != null)
        {
            tween_down.Kill(false);
        }
    }

    public void walk() {
        LevelManager.instance.stopAllOfSound("portal_ball");
    }
    public void moveBall() {
        if (stopMove) {

            // ball_off fades to 0.1 alpha rather than 0, and the root sprite returns to full
            // opacity.
            float ternTime = 0.5f;
            var sprt = GetComponent<tk2dSprite>();
            DOTween.To(() => { return alt_gfx.color
                ; }, x => alt_gfx.color = x, new Color(1, 1, 1, 0), ternTime).SetEase(Ease.Linear);
            DOTween.To(() => { return ball_off.color; }, x => ball_off.color = x, new Color(1, 1, 1, 0.1f), ternTime).SetEase(Ease.Linear);
            DOTween.To(() => { return ball_on.color; }, x => ball_on.color = x, new Color(1, 1, 1, 0), ternTime).SetEase(Ease.Linear);
            DOTween.To(() => { return ball_glow.color; }, x => ball_glow.color = x, new Color(1, 1, 1, 0), ternTime).SetEase(Ease.Linear);
            DOTween.To(() => { return sprt.color; }, x => sprt.color = x, new Color(1, 1, 1, 1), ternTime).SetEase(Ease.Linear);
            LevelManager.instance.stopAllOfSound("portal_ball");
            stopMove = false;
            return;
        }

        tween_up = ball_off.transform.DOMove(new Vector3(0, 0.25f, 0), 1).SetRelative(true).SetEase(Ease.InOutSine);
        // Both tweens start together, but the 1 s delay starts the fall as the rise ends. Each
        // cycle lasts 2 s and returns y to its start (0 → 0.25 → 0), then repeats via OnComplete.
        tween_down = ball_off.transform.DOMove(new Vector3(0, -0.25f, 0), 1).SetRelative(true).SetEase(Ease.InOutSine).SetDelay(1).OnComplete(moveBall);
    }

    public void activate()
    {
        LevelManager.instance.playSound("portal_ball", null, 0f);
        GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        alt_gfx.color = new Color(1, 1, 1, 1);
        ball_off.color = new Color(1, 1, 1, 0);
        ball_on.color = new Color(1, 1, 1, 1);
        ball_glow.color = new Color(1, 1, 1, 1);
        moveBall();
    }
}

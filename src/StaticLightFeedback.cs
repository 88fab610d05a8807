/*
 * Drives a glow and three circle sprites whose brightness is set through setAlpha, plus a
 * wandering twinkle and jagged lines drawn to the cursor. While the glow is visible, the circles
 * flicker when on and drift against cursor movement, each further circle moving more. When on,
 * each LineRenderer gets three segments from random points in its box to the cursor, which fade
 * over a random time before a new set can be drawn. The effect is hidden while
 * LevelManager.instance.isOsfPlaying() is true.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;

public class StaticLightFeedback : MonoBehaviour {
    public tk2dSprite glow = null;
    public tk2dSprite circ_1 = null;
    public tk2dSprite circ_2 = null;
    public tk2dSprite circ_3 = null;

    /// <summary>
    /// Filled in Start in the order circ_1, circ_2, circ_3; circles_position holds their starting
    /// world positions at the same indices.
    /// </summary>
    private List<tk2dSprite> circles = new List<tk2dSprite>();
    private List<Vector3> circles_position = new List<Vector3>();

    /// <summary>
    /// Its CircleCollider2D gives the centre for cursor offsets; Update fetches it lazily, and it
    /// must be set before the glow becomes visible.
    /// </summary>
    public GameObject lbs = null;

    private BoxCollider2D twinkle_collider = null;
    private tk2dSpriteAnimator twinkle_animation = null;
    System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> twinkle_callback;

    private float last_alpha = 0.0f;

    private float current_rotation = 0.0f;

    private LineRenderer line_render = null;
    private List<LineRenderer> line_renderes = new List<LineRenderer>();

    private CircleCollider2D collider;

    void Start()
    {
        circles.Add(circ_1);
        circles.Add(circ_2);
        circles.Add(circ_3);

        foreach(tk2dSprite s in circles)
        {
            circles_position.Add(s.transform.position);
        }

        twinkle_collider = GetComponent<BoxCollider2D>();
        if (twinkle_collider != null)
        {

            // Hides the twinkle, moves it to a random point inside this object's box collider, and
            // schedules playTwinkle in 2 to 4 seconds. It is called once directly to seed the
            // first cycle.
            twinkle_callback = (tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip) =>
            {
                twinkle_animation.Sprite.color = new Color(twinkle_animation.Sprite.color.r, twinkle_animation.Sprite.color.g, twinkle_animation.Sprite.color.b, 0.0f);

                twinkle_animation.transform.position = new Vector3(transform.position.x + twinkle_collider.offset.x + UnityEngine.Random.Range(-twinkle_collider.size.x*0.5f, twinkle_collider.size.x * 0.5f), transform.position.y + twinkle_collider.offset.y + UnityEngine.Random.Range(-twinkle_collider.size.y * 0.5f, twinkle_collider.size.y * 0.5f), twinkle_animation.transform.position.z);
                Invoke("playTwinkle", UnityEngine.Random.Range(2.0f, 4.0f));
            };
        

            twinkle_animation = ((GameObject)(GameObject.Instantiate(Resources.Load("StaticLightTwinkle")))).GetComponent<tk2dSpriteAnimator>();
            // Runs the callback after every finished twinkle, so the cycle repeats indefinitely.
            twinkle_animation.AnimationCompleted = twinkle_callback;
            twinkle_callback(twinkle_animation, twinkle_animation.GetClipByName("StaticLightTwinkle"));
        }
        line_render = GetComponent<LineRenderer>();
      
        line_renderes.Add(line_render);
    }

	public void playTwinkle () {

        // The twinkle is brighter when the feedback is dimmer: alpha 0.25 gives it 0.75.
        twinkle_animation.Sprite.color = new Color(twinkle_animation.Sprite.color.r, twinkle_animation.Sprite.color.g, twinkle_animation.Sprite.color.b, 1.0f-alpha);

        twinkle_animation.Play();

    }

    public void rotate()
    {
        // Each 0.1 s step targets an absolute angle 180° further on, chaining itself through
        // OnComplete so circ_3 spins continuously.
        circ_3.transform.DOLocalRotate(new Vector3(0, 0, current_rotation + 180.0f),0.1f).OnComplete(rotate).SetEase(Ease.Linear);
        current_rotation += 180.0f;
    }

    public float alpha = 0.0f;
    public bool isOn = false;

    /// <summary>
    /// True while a set of lines is fading; blocks drawing a new set until the fade completes.
    /// </summary>
    public bool lineRenderPause = false;

    /// <summary>
    /// Zero marks that circles need resetting; the first visible frame snaps them to their start
    /// positions and yields no drift.
    /// </summary>
    Vector2 last_cursor_diff = Vector2.zero;

    void Update()
    {
        if (LevelManager.instance.isOsfPlaying())
        {
            // Hides the effect only when it is exactly fully on.
            if (alpha == 1.0f)
            {
                setAlpha(0.0f);
            }
            return;
        }

        if (collider == null && lbs != null)
        {
            collider = lbs.GetComponent<CircleCollider2D>();
        }

        if(glow.color.a > 0)
        {
            

            if (isOn)
            {
                // Flickers each circle between 0.21 and 0.3 alpha, the same ceiling setAlpha uses
                // at full brightness.
                circ_1.color = new Color(1.0f, 1.0f, 1.0f, UnityEngine.Random.Range(0.7f, 1.0f) * 0.3f);
                circ_2.color = new Color(1.0f, 1.0f, 1.0f, UnityEngine.Random.Range(0.7f, 1.0f)*0.3f);
                circ_3.color = new Color(1.0f, 1.0f, 1.0f, UnityEngine.Random.Range(0.7f, 1.0f)*0.3f);
            }

            Vector2 cursor_diff = new Vector2(LevelManager.instance.m_cursor.transform.position.x - collider.transform.position.x,
                LevelManager.instance.m_cursor.transform.position.y - collider.transform.position.y);

            if (last_cursor_diff == Vector2.zero)
            {
                last_cursor_diff = cursor_diff;

                for(int i = 0; i < circles_position.Count; i++)
                {
                    circles[i].transform.position = circles_position[i];
                }
            }

            float dX = cursor_diff.x - last_cursor_diff.x;
            float dY = cursor_diff.y - last_cursor_diff.y;

            // Circles drift 5% of the cursor change times their index: a 1-unit cursor move right
            // shifts circ_1 by -0.05, circ_2 by -0.1 and circ_3 by -0.15.
            dX *= 0.05f;
            dY *= 0.05f;

            int _i = 1;
            foreach (tk2dSprite c in circles)
            {
                c.transform.position = new Vector3(c.transform.position.x - dX*_i, c.transform.position.y - dY*_i, c.transform.position.z);
                _i ++;
            }

            last_cursor_diff = cursor_diff;

            
        }

        last_alpha = glow.color.a;

        if (line_render != null && isOn && !lineRenderPause)
        {
            lineRenderPause = true;

            lineAlpha = 0.5f;
            updateLineAlpha();

            foreach (LineRenderer _line_render in line_renderes)
            {
                BoxCollider2D line_collider = _line_render.gameObject.GetComponent<BoxCollider2D>();

                // Positions 0 to 8 are written, so each renderer needs at least nine positions set
                // up.
                int numberOfSegments = 3;

                for (int i = 0; i < numberOfSegments; i ++)
                {
                    Vector3 start = new Vector3(_line_render.gameObject.transform.position.x + line_collider.offset.x + UnityEngine.Random.Range(-line_collider.size.x * 0.5f, line_collider.size.x * 0.5f), _line_render.gameObject.transform.position.y + line_collider.offset.y + UnityEngine.Random.Range(-line_collider.size.y * 0.5f, line_collider.size.y * 0.5f), _line_render.gameObject.transform.position.z);
                    _line_render.SetPosition(i*numberOfSegments, start);

                    Vector3 end = LevelManager.instance.m_cursor.transform.position;

                    Vector3 middle = ((end - start) * 0.5f) + start;

                    float randomNumber = 0.2f;

                    // The midpoint is jittered by up to 0.2 on x and y, giving each segment a
                    // bend; depth comes from the cursor.
                    _line_render.SetPosition(i*numberOfSegments+1, new Vector3(middle.x + UnityEngine.Random.Range(-randomNumber, randomNumber), middle.y + UnityEngine.Random.Range(-randomNumber, randomNumber), LevelManager.instance.m_cursor.transform.position.z));
                    _line_render.SetPosition(i*numberOfSegments+2, LevelManager.instance.m_cursor.transform.position);
                }
            }

            // Fades lineAlpha from 0.5 to 0 over 0.1 to 1 second, recolouring every tick, then
            // allows the next set.
            DOTween.To(() => lineAlpha, x => lineAlpha = x, 0.0f, UnityEngine.Random.Range(0.1f, 1.0f)).SetEase(Ease.Linear).OnUpdate(updateLineAlpha).OnComplete(() =>
            {
                lineRenderPause = false;
            });
        }
    }

    public void setAlpha(float a_alpha)
    {
        // isOn compares the unclamped input with the current alpha, so equal or rising values
        // count as on and falling ones as off.
        if (a_alpha >= alpha)
        {
            isOn = true;
        }
        else
        {
            isOn = false;
        }

        alpha = Mathf.Clamp(a_alpha, 0.0f, 1.0f);

        // The glow shows at 20% and the circles at 30% of the clamped alpha.
        glow.color = new Color(1.0f, 1.0f, 1.0f, alpha * 0.2f);
        circ_1.color = new Color(1.0f, 1.0f, 1.0f, alpha * 0.3f);
        circ_2.color = new Color(1.0f, 1.0f, 1.0f, alpha * 0.3f);
        circ_3.color = new Color(1.0f, 1.0f, 1.0f, alpha * 0.3f);
    }

    public float lineAlpha = 0.5f;

    public void updateLineAlpha()
    {
        // Both ends use lineAlpha; the end colour's own zero alpha is discarded and only its RGB
        // is used.
        Color endColor = LevelManager.rgbToColor(229, 111, 187, 0);

        foreach (LineRenderer a_renderer in line_renderes)
        {
            a_renderer.SetColors(new Color(1, 1, 1, lineAlpha), new Color(endColor.r, endColor.g, endColor.b, lineAlpha));
        }
    }
}

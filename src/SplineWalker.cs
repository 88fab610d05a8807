/*
 * Moves the object along a BezierSpline by advancing a normalized progress value each frame, and
 * the end of the spline is handled by mode: stop once, wrap around, or bounce back. Update only
 * moves the object while start_automatic is set and after an optional start delay. A 6-second
 * freeze also holds it, and that freeze starts when the spline reports an invisible control point
 * and the spawner asks for slowdown. The sprite's alpha and the optional trail follow that
 * invisible flag, and callbacks report completion and each ping-pong turn. An owning
 * WaterParticleSpawner, when set, supplies the target alpha, fade-in and loop notifications, and
 * resetPosition restarts a walk from the beginning.
 */
using UnityEngine;
using DG.Tweening;

public class SplineWalker : MonoBehaviour {

    [HideInInspector]
    public WaterParticleSpawner spawner;
	/// <summary>
	/// Movement gate: Update returns early while false, though a running freeze still counts down
	/// first. PingPongOnce clears it after one round trip.
	/// </summary>
	public bool start_automatic = false;

	public BezierSpline spline;
	public float duration;
    /// <summary>
    /// Normalized position on the spline; the end-of-range handling in Update folds it back toward
    /// 0..1 each frame.
    /// </summary>
    private float progress;
    private bool invisible;
    public  bool lookForward;
    public bool scaleDown;
    public  bool hasTraile;
	
	public enum SplineWalkerMode {
		Once,
		Loop,
		PingPong,
        PingPongOnce
	}

    private bool goingForward = true;
    /// <summary>
    /// In Once mode it latches completion so the end block runs a single time; in the ping-pong
    /// modes it keeps on_complete_callback from firing again while waiting at the far end.
    /// </summary>
    private bool on_complete_callback_called = false;
	public SplineWalkerMode mode;
    public System.Action on_complete_callback;
    public System.Action on_ping_pong_pause_callback;
    public System.Action on_ping_pong_complete_callback;
    /// <summary>
    /// Seconds to wait at the far end before turning back; 0 turns on the same frame. The counter
    /// below accumulates the wait.
    /// </summary>
    public float ping_pong_pause = 0.0f;
    public float ping_pong_pause_counter;
    private ParticleSystem trail;

    private Vector3 start_position = Vector3.zero;
    private Vector3 start_scale = Vector3.zero;
    private Tweener scale_tween;
    private tk2dBaseSprite sprite;
    /// <summary>
    /// Ensures the scale-down tween is created only on the first active Update.
    /// </summary>
    private bool first = true;

    /// <summary>
    /// A positive value delays movement by that many seconds of active Updates; it is set to -1
    /// once reached so the check is skipped afterwards.
    /// </summary>
    public float start_delay = -1;
    public float start_delay_counter = 0.0f;
    /// <summary>
    /// Stretches the forward leg only; the backward leg divides by duration alone.
    /// </summary>
    private float spline_speed = 1.0f;
    public float z_mod = 0.0f;
    /// <summary>
    /// -1 means no freeze; 0 or more counts seconds of a 6-second freeze.
    /// </summary>
    private float pause_timer = -1.0f;
    public bool isFadingOut = false;

    /// <summary>
    /// Caches the start position and scale, spawns the trail prefab parented to this object at its
    /// x and y while keeping the prefab's z, and finds the sprite. If there is no tk2dSprite, a
    /// tk2dSpriteAnimator must be present or the fallback throws.
    /// </summary>
    void Start()
    {        
        start_position = transform.position;
        start_scale = transform.localScale;

        if (hasTraile)
        {
            GameObject lg = (GameObject)GameObject.Instantiate(Resources.Load("TwinkleTrail"));
            trail = lg.GetComponent<ParticleSystem>();

            trail.transform.position = new Vector3(transform.position.x, transform.position.y, trail.transform.position.z);
            trail.transform.parent = transform;
        }

        sprite = GetComponent<tk2dSprite>();
        if (sprite == null)
        {
            sprite = GetComponent<tk2dSpriteAnimator>().Sprite;
        }
    }

    /// <summary>
    /// Places the walker at a random point in the first 80% of the spline; Start does not reset
    /// progress, so this may be called before the first Update.
    /// </summary>
    public void preStart()
    {
        progress = UnityEngine.Random.Range(0.0f, 0.8f);
    }

	void Update () {

        // While frozen, Update skips everything, including positioning; on the frame the timer
        // passes 6 seconds it clears and continues normally.
        if (pause_timer > -1.0f)
        {
            pause_timer += Time.deltaTime;
            if (pause_timer > 6.0f)
            {
                pause_timer = -1.0f;
            }
            else
            {
                return;
            }
        }

        if (!start_automatic) return;

        if (start_delay > 0.0f)
        {
            start_delay_counter += Time.deltaTime;
            if (start_delay_counter >= start_delay)
            {
                start_delay = -1.0f;
            }
            else
            { 
                return; 
            }
        }

        // Shrinks to zero linearly over one duration, so in Once mode the object vanishes as it
        // reaches the end.
        if (scaleDown && first)
        {
            first = false;
            scale_tween = transform.DOScale(new Vector3(0, 0, 0), duration).SetEase(Ease.Linear);
        }

        if (goingForward)
        {
            // Example: with duration 2 and spline_speed 1 at 60 fps, each frame adds about 0.0083,
            // reaching the end after roughly 120 frames.
            progress += Time.deltaTime * (1.0f/(duration*spline_speed));

            if (progress > 1.0f)
            {
				if (mode == SplineWalkerMode.Once && on_complete_callback_called)
                {
                    progress = 1.0f;
                }
				else if (mode == SplineWalkerMode.Once)
                {
					// Clamped at 1; on_complete_callback_called keeps this block, with its
					// callback and trail stop, to the first frame past the end.
					progress = 1.0f;
                    on_complete_callback_called = true;

                    // The sprite is hidden by alpha 0 unless the spawner asks to keep finished
                    // walkers, in which case only the animator is paused.
                    Color col = sprite.color;
                    if (spawner == null || spawner.dontRemoveOnComplete == false)
                    {
                        sprite.color = new Color(col.r, col.g, col.b, 0);
                    }
                    else
                    {
                        tk2dSpriteAnimator mytz = GetComponent<tk2dSpriteAnimator>();

                        if (mytz != null)
                        {
                            mytz.Pause();
                        }
                        
                    }

                    if (on_complete_callback != null)
                    {
                        on_complete_callback();
                    }

                    if (hasTraile)
                    {
                        trail.Stop();
                    }
				}
				else if (mode == SplineWalkerMode.Loop)
                {
                    // Each loop restarts the shrink from the cached start scale so every lap
                    // scales down again.
                    if(scaleDown)
                    {
                        scale_tween.Kill();
                        scale_tween = null;
                        transform.localScale = start_scale;
                        scale_tween = transform.DOScale(new Vector3(0, 0, 0), duration).SetEase(Ease.Linear);
                    }

					// Keeps the overshoot: 1.03 becomes 0.03 instead of snapping to 0.
					progress -= 1f;
 
                    if(spawner)
                    { 
                        spawner.updateNewLoop(this);
                    }
                }
				else
                {
                    if (on_complete_callback_called == false)
                    {
                        // On the first frame past the end the pause counter is still 0, so
                        // completion is marked and on_complete_callback fires then, before any
                        // pause begins.
                        if(ping_pong_pause == 0 || ping_pong_pause_counter == 0 || on_complete_callback != null)
                        {
                            on_complete_callback_called = true;
                            if (on_complete_callback != null)
                            {
                                on_complete_callback();
                            }
                        }
                    }

                    if (progress == 0)
                    {
                        return;
                    }

                    // Turning back reflects the overshoot, e.g. 1.04 becomes 0.96, and clears the
                    // completion flag so the next arrival fires the callback again.
                    if (ping_pong_pause == 0 || ping_pong_pause_counter >= ping_pong_pause)
                    {
                        on_complete_callback_called = false;
                        progress = 2f - progress;
                        goingForward = false;
                        ping_pong_pause_counter = 0.0f;

                        if (on_ping_pong_pause_callback != null)
                        {
                            on_ping_pong_pause_callback();
                        }
                    }
                    else
                    {
                        // While waiting, progress is held at 1 and the wait time accumulates.
                        progress = 1.0f;
                        ping_pong_pause_counter += Time.deltaTime;
                    }
                }
            }
		}
		else 
        {
			progress -= Time.deltaTime * (1.0f/duration);

            if (progress < 0f)
            {
                // Reflects the undershoot, e.g. -0.02 becomes 0.02; on_ping_pong_complete_callback
                // fires once per full round trip.
                progress = -progress;
				goingForward = true;

                if (on_ping_pong_complete_callback != null)
                {
                    on_ping_pong_complete_callback();
                }

                if (mode == SplineWalkerMode.PingPongOnce)
                {
                    start_automatic = false;
                }
			}
		}

        Vector3 p = spline.GetPoint(progress);

        // Sprite alpha and trail are changed only when the invisible flag flips, not every frame.
        bool currentControlPointInvisible = spline.GetCurrentControlPointInvisible();
        if (invisible != currentControlPointInvisible)
        {
            invisible = currentControlPointInvisible;
            if (invisible)
            {
                Color col = sprite.color;
                sprite.color = new Color(col.r, col.g, col.b, 0);
                if (hasTraile)
                {
                    trail.Stop();
                }

                if (spawner != null)
                {
                    if (spawner.invisibleIsSlow)
                    {
                        // Starts the 6-second freeze handled at the top of Update.
                        pause_timer = 0.0f;
                    }
                }
            }
            else
            {
                Color col = sprite.color;
                // Restores the spawner's to_alpha, or 1 without a spawner.
                sprite.color = new Color(col.r, col.g, col.b, spawner != null ? spawner.to_alpha : 1.0f);
                if (hasTraile)
                {
                    trail.Play();
                }
            }
        }
        
        // The spline point is applied in local space, and z_mod offsets only the depth.
        if (start_automatic)
        {
		    transform.localPosition = new Vector3(p.x, p.y, p.z + z_mod);
        }

		if (lookForward) {
			// Faces a point one direction-vector ahead of the current spline point.
			transform.LookAt(p + spline.GetDirection(progress));
		}
	}

    /// <summary>
    /// Restarts a walk from progress 0. Visibility comes from the spawner's fade-in or is set
    /// straight to to_alpha, and the completion latch is cleared. Direction, start delay and scale
    /// are left as they are.
    /// </summary>
    public void resetPosition()
    {
        if (hasTraile)
        {
            trail.Play();
        }

        if(spawner && spawner.fade_in)
        {
            spawner.fadeIn(this);
        }
        else
        {
            Color col = sprite.color;
            sprite.color = new Color(col.r, col.g, col.b, spawner != null ? spawner.to_alpha : 1.0f);
        }

        progress = 0; 
        on_complete_callback_called = false;
    }
}

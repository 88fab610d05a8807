/*
 * Keeps a 2D camera inside a level rectangle marked by four tagged boundary sprites and moves it
 * by following an object, edge-scrolling with a cursor or stick, eye-tracker panning, or touch
 * drags. Every read and write of the view goes through the position property and the ScreenExtents
 * rectangle, which use the tk2dCamera found by tag or else a plain fallback Camera. Start must run
 * first, because it finds the boundary sprites, the cursor and the cameras that nearly every other
 * method uses. Each LateUpdate gives priority to rumble, then the level lock, then following, then
 * panning, and finally moves the overlay sprite.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class PavilionCamera : MonoBehaviour {
    public tk2dSprite sprite_overlay;
    /// <summary>
    /// Filled once by createAnchor with the keys upperLeft, upperRight, lowerLeft and lowerRight,
    /// each holding a corner anchor parented to the tk2d camera.
    /// </summary>
    public Dictionary<string, tk2dCameraAnchor> anchors = new Dictionary<string, tk2dCameraAnchor>();
    /// <summary>
    /// Screen position of touch 0 on the previous frame, used by updateHandheld to get a per-frame
    /// drag delta.
    /// </summary>
    private Vector2 m_last_touch_1 = new Vector2();
    /// <summary>
    /// Set while at least one touch is neither ended nor canceled. Its rising edge lets
    /// updateHandheld reset m_last_touch_1 so the first frame of a drag has zero delta.
    /// </summary>
    private bool m_two_touch = false;

    //Screen Bounds exposed
    //Setting screen bounds based on which sprites have been configured
    [HideInInspector]
    public float screen_bound_left = 100.0f;
    /// <summary>
    /// updateDesktop writes these four margins. After a move on either axis, both margins for that
    /// axis become 0.66 × screen_bound (99 for the default 150). When that side's wall stops the
    /// camera, the margin for that side is set to 0.
    /// </summary>
    [HideInInspector]
    public float screen_bound_right = 100.0f;
    [HideInInspector]
    public float screen_bound_top = 100.0f;
    [HideInInspector]
    public float screen_bound_bottom = 100.0f;
    /// <summary>
    /// Width in pixels of the band along each screen edge where the cursor makes the camera pan.
    /// With 150 on a 1920-pixel-wide screen, the right band starts at cursorX &gt; 1770.
    /// </summary>
    public float screen_bound = 150.0f;
    /// <summary>
    /// Parent object of the active boundary sprites. Start sets it and updateScreenBounds swaps it.
    /// </summary>
    [HideInInspector]
    public GameObject current_screen_bounds;
    /// <summary>
    /// The four boundary sprites give the wall coordinates used by every clamp in this class. Only
    /// top_sprite.y, down_sprite.y, left_sprite.x and right_sprite.x are read.
    /// </summary>
    [HideInInspector]
    public GameObject top_sprite;
    [HideInInspector]
    public GameObject down_sprite;
    [HideInInspector]
    public GameObject left_sprite;
    [HideInInspector]
    public GameObject right_sprite;

    /// <summary>
    /// Edge-scroll speed in world units per second. For example, at 60 fps one frame moves about 5
    /// / 60 ≈ 0.083 units.
    /// </summary>
    private float camera_speed = 5.0f;

    /// <summary>
    /// When this is set and shouldFollow is true, LateUpdate tracks it through updateFollow instead
    /// of panning.
    /// </summary>
    public GameObject m_follow_object;
    /// <summary>
    /// Added to the followed object's position. setFollowObject keeps the current gap, and
    /// followObject resets it to zero so the object ends up centred.
    /// </summary>
    private Vector2 m_follow_object_offset = Vector2.zero;

    /// <summary>
    /// Last direction passed to cameraFeedbackHor or cameraFeedbackVert. An empty string means no
    /// direction is stored, so no restore tween is due.
    /// </summary>
    private string past_direction_hor = string.Empty;
    private string past_direction_vert = string.Empty;

    public bool rumble;

    private string auto_scoll_dir = string.Empty;
    /// <summary>
    /// When true, LateUpdate skips every panning path but still follows objects and moves the
    /// overlay.
    /// </summary>
    public bool static_camera;

    private tk2dCamera camera;
    private Camera fallback_camera;

    /// <summary>
    /// LateUpdate kills this tween on any frame when panning moved the camera, and
    /// cameraTweeComplete clears it.
    /// </summary>
    private Tweener cameraTween;
    /// <summary>
    /// Fling state for updateTouch: the clamped final drag delta, the decaying speed multiplier,
    /// whether a fling is running, and the phase the fling start is compared against.
    /// </summary>
    public Vector2 lastDeltaPosition = new Vector2();
    public float endTochSpeed = 0.4f;
    public bool endedToch = false;
    public TouchPhase lastPhase = TouchPhase.Began;
    public string last_out_of_bounds = string.Empty;

    /// <summary>
    /// Shared between methods. It holds the last updateDesktop result from LateUpdate, and
    /// updateTouch returns it unchanged while an object is being followed.
    /// </summary>
    private bool result;

    /// <summary>
    /// The steps must run in this order. Inspector-assigned sprites are kept and missing ones are
    /// found by tag. current_screen_bounds is taken from top_sprite's parent, so top_sprite must
    /// have a parent. correctCameraPosition runs last because it needs both the sprites and a
    /// camera to read position.
    /// </summary>
    void Start() {
        createAnchor();
        if (top_sprite == null) {
            top_sprite = GameObject.FindGameObjectWithTag("cameraBoundsTop");
        }
        if (down_sprite == null) {
            down_sprite = GameObject.FindGameObjectWithTag("cameraBoundsDown");
        }
        if (left_sprite == null) {
            left_sprite = GameObject.FindGameObjectWithTag("cameraBoundsLeft");
        }
        if (right_sprite == null ) {
            right_sprite = GameObject.FindGameObjectWithTag("cameraBoundsRight");
        }

        current_screen_bounds = top_sprite.transform.parent.gameObject;
        cursor = GameObject.FindGameObjectWithTag("cursor");

        GameObject temp = GameObject.FindGameObjectWithTag("MainCamera");

        if (temp != null) {
            camera = temp.GetComponent<tk2dCamera>();
        }

        temp = GameObject.FindGameObjectWithTag("FallbackCamera");
        if (temp != null) {
            fallback_camera = temp.GetComponent<Camera>();
        }

        if (GameObject.FindGameObjectWithTag("MotionBlurCamera") != null) {
            motion_blur_camera = GameObject.FindGameObjectWithTag("MotionBlurCamera").GetComponent<tk2dCamera>();
        }

        correctCameraPosition();
    }

    /// <summary>
    /// Switches the level to another set of boundary sprites. Passing the set that is already
    /// current does nothing.
    /// </summary>
    public void updateScreenBounds(GameObject a_screen_bounds) {
        if (a_screen_bounds.GetInstanceID() == current_screen_bounds.GetInstanceID()) {
            return;
        }
        //Activate the new Screen Bounds gameobject so that all the components are enabled
        Transform[] transforms = a_screen_bounds.GetComponentsInChildren<Transform>(true);
        // The search includes inactive children and the root itself, so the whole new set becomes
        // active. Unity's tag lookup returns only active objects, so deactivating the old set
        // before the four FindGameObjectWithTag calls is what makes them return the new sprites
        // rather than the old ones.
        foreach(Transform tr in transforms) {
            tr.gameObject.SetActive(true);
        }
        //Deactivate the current screen_bounds
        current_screen_bounds.SetActive(false);

        //Update screen bounds reference
        current_screen_bounds = a_screen_bounds;

        //Update sprite references based on new screen bounds
        top_sprite = GameObject.FindGameObjectWithTag("cameraBoundsTop");
        down_sprite = GameObject.FindGameObjectWithTag("cameraBoundsDown");
        left_sprite = GameObject.FindGameObjectWithTag("cameraBoundsLeft");
        right_sprite = GameObject.FindGameObjectWithTag("cameraBoundsRight");
    }

    /// <summary>
    /// Starts a DOTween move of this transform towards a_object, clamped so the view stays inside
    /// the walls, and returns that tween. A null object clears following and returns null.
    /// </summary>
    public Tweener followObject(GameObject a_object, bool a_only_camera = false, float a_speed = 1.0f) {
        m_follow_object = a_object;
        if(a_object != null) {
            Vector2 destination = new Vector2(a_object.transform.position.x, a_object.transform.position.y);

            //-----Check where the camera falls in level bounds-----
            //If the camera falls out of the bounds then clamp
            //Checking each direction individually since the default below
            //is in the case something is wrong with the sprites
            //The positions might not be exact in this case because
            //the sprites contain a collider that adds more width/height
            //subtracting the extens here for better clamping
            string result = string.Empty;
            // With an offset of 0, the view edge is tested exactly against each wall. When both
            // left and right are flagged, which happens when the view is wider than the level,
            // left wins; the same applies to top over down.
            if (isOutOfBounds(a_object.transform.position.x, a_object.transform.position.y, 0, ref result)) {
                if (result.Contains("left")) {
                    destination = new Vector2(left_sprite.transform.position.x + (this.ScreenExtents.width * 0.5f), destination.y);
                } else if (result.Contains("right")) {
                    destination = new Vector2(right_sprite.transform.position.x - (this.ScreenExtents.width * 0.5f), destination.y);
                }

                if(result.Contains("top")) {
                    destination = new Vector2(destination.x, top_sprite.transform.position.y - (this.ScreenExtents.height * 0.5f));
                } else if(result.Contains("down")) {
                    destination = new Vector2(destination.x, down_sprite.transform.position.y + (this.ScreenExtents.height * 0.5f));
                }
            }
            //-----End checking camera position------

            m_follow_object_offset = Vector2.zero;

            // Duration is 0.15 s per world unit of travel, clamped to 0.5–1 s. For example, 2
            // units gives 0.3, raised to 0.5; 5 units gives 0.75; 10 units gives 1.5, lowered to
            // 1.0.
            float duration = Vector2.Distance(destination, new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y));
            duration *= 0.15f;
            duration = Mathf.Clamp(duration, 0.5f, 1.0f);

            if (!a_only_camera) {
                Vector3 cursorPos = LevelManager.instance.m_cursor.transform.position;
                // Checks whether the cursor lies inside a box around the destination whose
                // half-size is the camera's pixel size × 0.01 × 0.5. On a 1920 × 1080 view that is
                // ±9.6 by ±5.4 units.
                if (cursorPos.x < destination.x + (raw_camera().pixelWidth * 0.01f * 0.5f) && cursorPos.x > destination.x - (raw_camera().pixelWidth * 0.01f * 0.5f) && 
                    cursorPos.y < destination.y + (raw_camera().pixelHeight * 0.01f * 0.5f) && cursorPos.y > destination.y - (raw_camera().pixelHeight * 0.01f * 0.5f)) {
                    // Locks the cursor for the length of the camera move, and unparents it so the
                    // moving camera does not carry it along.
                    LevelManager.instance.m_cursor.isLocked = LevelManager.instance.cursor_is_locked = true;

                    LevelManager.instance.m_cursor.transform.parent = null;
                    // A relative move by a zero vector leaves the cursor in place. The tween
                    // serves only as a timer that unlocks the cursor after the same duration as
                    // the camera tween.
                    LevelManager.instance.m_cursor.transform.DOMove(new Vector3(0, 0, 0), duration).SetRelative(true).OnComplete(
                        delegate () {
                            LevelManager.instance.m_cursor.isLocked = LevelManager.instance.cursor_is_locked = false;
                        }
                        );
                }
            }

            // In camera-only mode the caller's a_speed replaces the distance-based duration. Both
            // branches build the same tween and differ only in duration.
            if (a_only_camera) {
                duration = a_speed;
                m_follow_tween = gameObject.transform.DOMove(new Vector3(destination.x, destination.y, gameObject.transform.position.z), duration).SetEase(Ease.OutSine).OnComplete(followTweenComplete);
            } else {
                m_follow_tween = gameObject.transform.DOMove(new Vector3(destination.x, destination.y, gameObject.transform.position.z), duration).SetEase(Ease.OutSine).OnComplete(followTweenComplete);
            }

            // Camera-only mode is a single move. Clearing m_follow_object here means LateUpdate
            // will not keep tracking the object after the tween ends.
            if (a_only_camera) {
                m_follow_object = null;
            }

            return m_follow_tween;
        }
        return null;
    }

    /// <summary>
    /// Follows a_object while keeping the current gap between camera and object, so the view does
    /// not jump. For example, a camera at (5,3) and an object at (2,1) give an offset of (3,2).
    /// Passing null stops following.
    /// </summary>
    public void setFollowObject(GameObject a_object) {
        m_follow_object = a_object;
        m_follow_object_offset = Vector2.zero;
        if (m_follow_object != null) {
            m_follow_object_offset = new Vector2(this.transform.position.x - a_object.transform.position.x, this.transform.position.y - a_object.transform.position.y);
        }
    }

    /// <summary>
    /// Non-null while a followObject tween runs. LateUpdate skips updateFollow during that time so
    /// the tween and the per-frame follow do not fight.
    /// </summary>
    public Tweener m_follow_tween;
    /// <summary>
    /// Runs when a follow tween finishes. If the cursor's insideScreen reports that it lies outside
    /// the view, the cursor is pulled 1 unit inside the named edge. Clearing m_follow_tween at the
    /// end lets LateUpdate resume updateFollow.
    /// </summary>
    public void followTweenComplete() {
        string result = LevelManager.instance.m_cursor.insideScreen();
        if (result != "inside") {
            //if we didnt make it into bounds, we try to make sure we are as close as possible.
            if (result.Contains("left")) {
                LevelManager.instance.m_cursor.transform.position = new Vector3((leftBounds() + 1.0f), LevelManager.instance.m_cursor.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
            } else if (result.Contains("right")) {
                LevelManager.instance.m_cursor.transform.position = new Vector3((rightBounds() - 1.0f), LevelManager.instance.m_cursor.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
            }
            if (result.Contains("up")) {
                LevelManager.instance.m_cursor.transform.position = new Vector3(LevelManager.instance.m_cursor.transform.position.x, (topBounds() - 1.0f), LevelManager.instance.m_cursor.transform.position.z);
            } else if (result.Contains("down")) {
                LevelManager.instance.m_cursor.transform.position = new Vector3(LevelManager.instance.m_cursor.transform.position.x, (bottomBounds() + 1.0f), LevelManager.instance.m_cursor.transform.position.z);
            }
        }
        m_follow_tween = null;
    }

    /// <summary>
    /// Creates an empty object under the tk2d camera and attaches a tk2dCameraAnchor pinned to the
    /// given screen point. UpdateTransform places it immediately instead of waiting for the
    /// anchor's own update.
    /// </summary>
    public tk2dCameraAnchor newAnchor(tk2dBaseSprite.Anchor a_anchor_point) {
        GameObject go = new GameObject();
        go.transform.parent = tk2dCamera.Instance.transform;
        go.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
        tk2dCameraAnchor anchor = go.AddComponent<tk2dCameraAnchor>();
        anchor.AnchorCamera = tk2dCamera.Instance.ScreenCamera;
        anchor.AnchorPoint = a_anchor_point;
        anchor.UpdateTransform();
        return anchor;
    }

    /// <summary>
    /// Returns the camera's x and y as "x,y", for example "12.5,-3". Z is not saved.
    /// </summary>
    public string positionForSaveData() {
        string save_result = string.Empty;

        // The invariant culture always writes '.' as the decimal separator, so a comma-decimal
        // locale cannot clash with the "," delimiter.
        save_result += transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture);
        save_result += ",";
        save_result += transform.position.y.ToString(System.Globalization.CultureInfo.InvariantCulture);

        return save_result;
    }

    public void createAnchor() {
        // Start calls this, and later calls would otherwise hit Dictionary.Add with keys that
        // already exist, which throws. The guard skips the whole setup once any anchor exists.
        if(anchors.Count > 0) {
            return;
        }
        anchors.Add("upperLeft", newAnchor(tk2dBaseSprite.Anchor.UpperLeft));
        anchors.Add("upperRight", newAnchor(tk2dBaseSprite.Anchor.UpperRight));
        anchors.Add("lowerLeft", newAnchor(tk2dBaseSprite.Anchor.LowerLeft));
        anchors.Add("lowerRight", newAnchor(tk2dBaseSprite.Anchor.LowerRight));
    }

    //we have a screen position, but we need to make sure it's within the bounds of the walls
    public void correctCameraPosition() {
        // Pushes the view back inside the walls, first vertically and then horizontally. If the
        // view is taller or wider than the level, it is centred between the two walls instead, for
        // example halfway between a top at 10 and a bottom at 2, which gives y = 6. Otherwise the
        // crossed edge is snapped onto its wall.
        bool topCorrected = false;
        bool bottomCorrected = false;
        bool leftCorrected = false;
        bool rightCorrected = false;

        //top wall
        if (position.y + (ScreenExtents.height * 0.5f) > top_sprite.transform.position.y) {
            topCorrected = true;
        }
        //bottom wall
        if (position.y - (ScreenExtents.height * 0.5f) < down_sprite.transform.position.y) {
            bottomCorrected = true;
        }

        if(topCorrected && bottomCorrected) {
            position = new Vector3(position.x, top_sprite.transform.position.y - ((top_sprite.transform.position.y - down_sprite.transform.position.y) * 0.5f), position.z);
        } else if(topCorrected) {
            position = new Vector3(position.x, top_sprite.transform.position.y - (ScreenExtents.height * 0.5f), position.z);
        } else if(bottomCorrected) {
            position = new Vector3(position.x, down_sprite.transform.position.y + (ScreenExtents.height * 0.5f), position.z);
        }

        //right wall
        if (position.x + (ScreenExtents.width * 0.5f) > right_sprite.transform.position.x) {
            rightCorrected = true;
        }
        //left wall
        if (position.x - (ScreenExtents.width * 0.5f) < left_sprite.transform.position.x) {
            leftCorrected = true;
        }

        if(leftCorrected && rightCorrected) {
            position = new Vector3(right_sprite.transform.position.x - ((right_sprite.transform.position.x - left_sprite.transform.position.x) * 0.5f), position.y, position.z);
        } else if(rightCorrected) {
            position = new Vector3(right_sprite.transform.position.x - (ScreenExtents.width * 0.5f), position.y, position.z);
        } else if(leftCorrected) {
            position = new Vector3(left_sprite.transform.position.x + (ScreenExtents.width * 0.5f), position.y, position.z);
        }

        // Parallax reads the camera's last position from LevelManager, so it is refreshed after
        // the jump to avoid a parallax step on the next frame.
        LevelManager.instance.updateParalaxLastCameraPosition();
    }

    /// <summary>
    /// Screen-space x of the cursor object, projected through the active camera. Without a cursor
    /// object the mouse position is used instead. cursorY does the same for y.
    /// </summary>
    private float cursorX() {
        if (cursor != null) {
            return WorldToScreenPoint(cursor.transform.position).x;
        }

        return Input.mousePosition.x;
    }

    private float cursorY() {
        if (cursor != null) {
            return WorldToScreenPoint(cursor.transform.position).y;
        }

        return Input.mousePosition.y;
    }

    private GameObject cursor;
    private tk2dCamera motion_blur_camera;
    /// <summary>
    /// Drags the camera with touch 0 at twice the finger's pixel movement, in the opposite
    /// direction, so the content follows the finger. It returns true only when the camera moved
    /// this frame.
    /// </summary>
    private bool updateHandheld() {
        int num_touch = 0;
        bool update = false;
        foreach (var touch in Input.touches) {
            if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended) {
                num_touch++;
            }
        }

        if (num_touch > 0) {
            if (!m_two_touch) {
                // The first frame of a touch records its position, so the delta on that frame is
                // zero instead of a jump from a stale position.
                m_last_touch_1 = new Vector2(Input.touches[0].position.x, Input.touches[0].position.y);
            }
            m_two_touch = true;
        } else {
            m_two_touch = false;
        }

        if (m_two_touch) {
            // The delta is last minus current. Dragging right by 10 pixels gives -10, doubled to
            // -20 and added to the camera's x.
            Vector2 touch_delta = new Vector2(m_last_touch_1.x - Input.touches[0].position.x, m_last_touch_1.y - Input.touches[0].position.y);
            if (Mathf.Abs(touch_delta.x) > 0 || Mathf.Abs(touch_delta.y) > 0) {
                touch_delta = new Vector2(touch_delta.x * 2.0f, touch_delta.y * 2.0f);
                Vector2 future_position = new Vector2(position.x + touch_delta.x, position.y + touch_delta.y);
                // The move is applied only if all four wall tests pass. If any test fails, this
                // frame's movement is dropped entirely rather than clamped.
                if (position.x + ScreenExtents.x + touch_delta.x < right_sprite.transform.position.x &&
                    position.x + touch_delta.x > left_sprite.transform.position.x &&
                    position.y + ScreenExtents.y + touch_delta.y < top_sprite.transform.position.y &&
                    position.y + touch_delta.y > down_sprite.transform.position.y) {

                    position = new Vector3(future_position.x, future_position.y, position.z);
                    update = true;
                }
            }

            // Updated whether or not the camera moved, so a blocked frame is not carried over into
            // the next one.
            m_last_touch_1 = new Vector2(Input.touches[0].position.x, Input.touches[0].position.y);
        }

        return update;
    }

    /// <summary>
    /// The four view edges in world units. For example, position.x = 10 and width = 20 give a right
    /// edge of 20 and a left edge of 0.
    /// </summary>
    public float rightBounds() {
        return position.x + (ScreenExtents.width * 0.5f);
    }

    public float leftBounds() {
        return position.x - (ScreenExtents.width * 0.5f);
    }

    public float topBounds() {
        return position.y + (ScreenExtents.height * 0.5f);
    }

    public float bottomBounds() {
        return position.y - (ScreenExtents.height * 0.5f);
    }

    /// <summary>
    /// Pans the camera toward the cursor on each axis at a speed derived from the distance on that
    /// axis. It returns true on every path, so LateUpdate treats eye tracking as moving whenever it
    /// runs.
    /// </summary>
    private bool updateEyetracker() {
        bool result = false;

        float distance_x = Vector2.Distance(new Vector2(position.x, 0), new Vector2(LevelManager.instance.m_cursor.transform.position.x, 0));
        float distance_y = Vector2.Distance(new Vector2(0, position.y), new Vector2(0, LevelManager.instance.m_cursor.transform.position.y));

        // The pan curve is scaled by 0.01 × 0.25 and limited to 0–6. A distance of 1 gives a curve
        // value of 1, so the speed is 0.0025 units per second. Abs makes any negative curve output
        // positive.
        float speed_x = Mathf.Clamp(Mathf.Abs(calculatePanSpeed(distance_x, 3.0f, 0.7f, 0.1f) * 0.01f) * 0.25f, 0, 6.0f);
        float speed_y = Mathf.Clamp(Mathf.Abs(calculatePanSpeed(distance_y, 3.0f, 0.7f, 0.1f) * 0.01f) * 0.25f, 0, 6.0f);

        Debug.Log(speed_y);

        //---Horizontal--------
        if (LevelManager.instance.m_cursor.transform.position.x < position.x) {
            // A step is taken only if the view edge stays on or inside the wall after it.
            // Otherwise an empty direction is passed to the feedback method, which starts a
            // restore tween for whichever arrow was last triggered.
            if ((position.x - (ScreenExtents.width * 0.5f)) - (Time.deltaTime * speed_x) >= left_sprite.transform.position.x) {
                position = new Vector3(position.x - (Time.deltaTime * speed_x), position.y, position.z);
            } else {
                cameraFeedbackHor(string.Empty);
            }
        } else if ((LevelManager.instance.m_cursor.transform.position.x > position.x)) {
            if ((position.x + (ScreenExtents.width * 0.5f)) + (Time.deltaTime * speed_x) <= right_sprite.transform.position.x) {
                position = new Vector3(position.x + (Time.deltaTime * speed_x), position.y, position.z);
            } else {
                cameraFeedbackHor(string.Empty);
            }
        } else {
            cameraFeedbackHor(string.Empty);
        }

        //---Vertical--------
        if (LevelManager.instance.m_cursor.transform.position.y < position.y) {
            if ((position.y - (ScreenExtents.height * 0.5f)) - (Time.deltaTime * speed_y) >= down_sprite.transform.position.y) {
                position = new Vector3(position.x, position.y - (Time.deltaTime * speed_y), position.z);
            } else {
                cameraFeedbackVert(string.Empty);
            }
        } else if (LevelManager.instance.m_cursor.transform.position.y > position.y) {
            if ((position.y + (ScreenExtents.height * 0.5f)) + (Time.deltaTime * speed_y) <= top_sprite.transform.position.y) {
                position = new Vector3(position.x, position.y + (Time.deltaTime * speed_y), position.z);
            } else {
                cameraFeedbackVert(string.Empty);
            }
        } else {
            cameraFeedbackVert(string.Empty);
        }

        // The horizontal and vertical checks are independent, so the camera can move diagonally in
        // one frame.
        return true;
    }

    /// <summary>
    /// Holds only the most recently started feedback colour tween; earlier ones are not tracked.
    /// </summary>
    private Tweener tween;
    /// <summary>
    /// Tweens the colour of an edge-arrow sprite when the vertical pan direction changes: index 1
    /// for "Up" and index 0 for "Down". Calling again with the same direction does nothing, and an
    /// empty string starts only the restore tween for the previous arrow.
    /// </summary>
    public void cameraFeedbackVert(string a_direction) {
        // up
        if (a_direction == "Up" && past_direction_vert != "Up") {
            // A new direction tweens its arrow over 0.1 s toward LevelManager.spriteColor with
            // false. The previous direction's arrow is tweened toward the colour given by true.
            tween = DOTween.To(
                () => LevelManager.instance.camera_move_feedback.sprites[1].color,
                x => LevelManager.instance.camera_move_feedback.sprites[1].color = x,
                LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[1], false), 0.1f
                ).SetEase(Ease.Linear);
        } else if (a_direction == "Down" && past_direction_vert != "Down") {
            tween = DOTween.To(
                () => LevelManager.instance.camera_move_feedback.sprites[0].color,
                x => LevelManager.instance.camera_move_feedback.sprites[0].color = x,
                LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[0], false), 0.1f
                ).SetEase(Ease.Linear);
        }
        // The previous arrow is restored only when the direction actually changes and a previous
        // direction exists, so the first call never touches an arrow it did not set.
        if (a_direction != past_direction_vert && past_direction_vert != string.Empty) {
            if (past_direction_vert == "Up") {
                tween = DOTween.To(
                    () => LevelManager.instance.camera_move_feedback.sprites[1].color,
                    x => LevelManager.instance.camera_move_feedback.sprites[1].color = x,
                    LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[1], true), 0.1f
                    ).SetEase(Ease.Linear);
            } else if (past_direction_vert == "Down") {
                tween = DOTween.To(
                    () => LevelManager.instance.camera_move_feedback.sprites[0].color,
                    x => LevelManager.instance.camera_move_feedback.sprites[0].color = x,
                    LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[0], true), 0.1f
                    ).SetEase(Ease.Linear);
            }
        }
        past_direction_vert = a_direction;
    }

    /// <summary>
    /// Horizontal counterpart of cameraFeedbackVert, using sprite index 2 for "Right" and 3 for
    /// "Left", with the same change-only and restore rules.
    /// </summary>
    public void cameraFeedbackHor(string a_direction) {
        //right
        if (a_direction == "Right" && past_direction_hor != "Right") {
            tween = DOTween.To(
                () => LevelManager.instance.camera_move_feedback.sprites[2].color,
                x => LevelManager.instance.camera_move_feedback.sprites[2].color = x,
                LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[2], false), 0.1f
                ).SetEase(Ease.Linear);
        } else if (a_direction == "Left" && past_direction_hor != "Left") {
            tween = DOTween.To(
                () => LevelManager.instance.camera_move_feedback.sprites[3].color,
                x => LevelManager.instance.camera_move_feedback.sprites[3].color = x,
                LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[3], false), 0.1f
                ).SetEase(Ease.Linear);
        }

        if (a_direction != past_direction_hor && past_direction_hor != string.Empty) {

            if (past_direction_hor == "Right") {
                tween = DOTween.To(
                    () => LevelManager.instance.camera_move_feedback.sprites[2].color,
                    x => LevelManager.instance.camera_move_feedback.sprites[2].color = x,
                    LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[2], true), 0.1f
                    ).SetEase(Ease.Linear);

            } else if (past_direction_hor == "Left") {
                tween = DOTween.To(
                    () => LevelManager.instance.camera_move_feedback.sprites[3].color,
                    x => LevelManager.instance.camera_move_feedback.sprites[3].color = x,
                    LevelManager.spriteColor(LevelManager.instance.camera_move_feedback.sprites[3], true), 0.1f
                    ).SetEase(Ease.Linear);
            }
        }
        past_direction_hor = a_direction;
    }

    /// <summary>
    /// scroll_counter measures how long edge scrolling has run without a break, and auto_scroll is
    /// set once that passes 1.5 s. This happens only when an eye tracker is present.
    /// </summary>
    private float scroll_counter = 0;
    private bool auto_scroll = false;
    private float auto_scroll_distance = 0;
    private float auto_scroll_cancel_counter = 0;
    /// <summary>
    /// Edge scrolling: when the cursor is inside the screen_bound band and the stick points the
    /// same way, or the input mode is TOUCH, the camera moves at camera_speed. It returns true if
    /// either axis moved.
    /// </summary>
    private bool updateDesktop() {
        if (!LevelManager.instance.canMoveCamera) {
            return false;
        }
        // With an eye tracker, eye-tracker panning replaces edge scrolling entirely.
        if (LevelManager.instance.hasEyetracker) {
            return updateEyetracker();
        }
        bool result = false;
        // While an object is followed, this returns false and the follow logic positions the
        // camera.
        if (m_follow_object != null) {
            return result;
        }

        Vector2 direction = PavilionInput.Stick.Value;
        // The stick is scaled by 0.01, so the 0.001 threshold below matches a raw stick magnitude
        // under 0.1.
        direction = new Vector2(direction.x * 0.01f, direction.y * 0.01f);
        // In keyboard mode, with the stick at rest and no interaction key held on the Cursor,
        // nothing pans even if the cursor sits in an edge band.
        if (direction.magnitude < 0.001f && LevelManager.instance.input_mode == LevelManager.EInputModes.KEYBOARD &&
            LevelManager.instance.m_cursor.GetComponent<Cursor>().m_interact.Key == null) {
            return result;
        }


        // smoothDeltaTime is used so that frame-time spikes do not cause sudden jumps in scroll
        // distance.
        float time = Time.smoothDeltaTime;
        // Right is tested before left, and a cursor can be in only one band at a time. In TOUCH
        // mode, being in the band is enough, whatever the stick reads.
        if (cursorX() > Screen.width - screen_bound &&
            (direction.x > 0 || LevelManager.instance.input_mode == LevelManager.EInputModes.TOUCH)) {
            // The step is taken only if the view edge stays strictly inside the wall after it.
            // Otherwise the camera stays put and that side's margin drops to 0.
            if (position.x + (ScreenExtents.width * 0.5f) + (time * camera_speed) < right_sprite.transform.position.x) {
                position = new Vector3(position.x + (time * camera_speed), position.y, position.z);
                result = true;
                screen_bound_left = screen_bound * 0.66f;
                screen_bound_right = screen_bound * 0.66f;

            } else {
                screen_bound_right = 0.0f;
            }
        } else if (cursorX() < screen_bound &&
            (direction.x < 0 || LevelManager.instance.input_mode == LevelManager.EInputModes.TOUCH)) {
            if ((position.x - (ScreenExtents.width * 0.5f)) - (time * camera_speed) > left_sprite.transform.position.x) {
                position = new Vector3(position.x - (time * camera_speed), position.y, position.z);
                result = true;
                screen_bound_left = screen_bound * 0.66f;
                screen_bound_right = screen_bound * 0.66f;

            } else {
                screen_bound_left = 0.0f;
            }
        }

        //y axis
        if (cursorY() > Screen.height - screen_bound &&
            (direction.y > 0 || LevelManager.instance.input_mode == LevelManager.EInputModes.TOUCH)) {
            // The vertical axis is handled separately from the horizontal one and follows the same
            // rules, with top checked before bottom.
            if (position.y + (ScreenExtents.height * 0.5f) + (time * camera_speed) < top_sprite.transform.position.y) {
                position = new Vector3(position.x, position.y + (time * camera_speed), position.z);
                result = true;
                screen_bound_bottom = screen_bound * 0.66f;
                screen_bound_top = screen_bound * 0.66f;

            } else {
                screen_bound_top = 0.0f;
            }
        } else if (cursorY() < screen_bound &&
            (direction.y < 0 || LevelManager.instance.input_mode == LevelManager.EInputModes.TOUCH)) {
            float temp = cursorY();
            if ((position.y - (ScreenExtents.height * 0.5f)) - (time * camera_speed) > down_sprite.transform.position.y) {
                position = new Vector3(position.x, position.y - (time * camera_speed), position.z);
                result = true;
                screen_bound_bottom = screen_bound * 0.66f;
                screen_bound_top = screen_bound * 0.66f;

            } else {
                screen_bound_bottom = 0.0f;
            }
        }
        return result;
    }

    /// <summary>
    /// Nudges the cursor object out of any edge band it sits in, moving it to the inner boundary of
    /// that band. For example, with screen_bound 150, width 1920 and cursorX 1800, the target is
    /// 1770, so the move is -30 pixels.
    /// </summary>
    public void moveCursorFromBorder() {

        int x_move = 0;
        int y_move = 0;
        if (cursorX() > Screen.width - screen_bound) {
            x_move = 1;
        }
        else if(cursorX() < screen_bound) {
            x_move = 2;
        }

        if(cursorY() > Screen.height - screen_bound) {
            y_move = 1;
        } else if(cursorY() < screen_bound) {
            y_move = 2;
        }

        if(x_move == 0 && y_move == 0) {
            return;
        }

        Vector2 final_result;
        final_result = new Vector2();

        float dtime = screen_bound * 0.01f;

        // Codes 1 and 2 mean the far (right or top) band and the near (left or bottom) band. The
        // difference to the band's inner boundary is measured in screen pixels.
        if (x_move == 1) {
            final_result.x = (Screen.width - screen_bound) - cursorX();
        }
        else if(x_move == 2) {
            final_result.x = screen_bound - cursorX();
        }

        if(y_move == 1) {
            final_result.y = (Screen.height - screen_bound) - cursorY();
        } else if(y_move == 2) {
            final_result.y = screen_bound - cursorY();
        }

        // Converts pixels to world units at 100 pixels per unit, so -30 pixels becomes a move of
        // -0.3 units. It acts on the cursor object found in Start.
        final_result = new Vector2(final_result.x * 0.01f, final_result.y * 0.01f);
        cursor.transform.position = new Vector3(cursor.transform.position.x + final_result.x, cursor.transform.position.y + final_result.y, cursor.transform.position.z);
    }

    /// <summary>
    /// Always returns false, so LateUpdate always takes the updateDesktop path.
    /// </summary>
    private bool updateConsole() {
        return false;
    }

    /// <summary>
    /// Clears cameraTween before calling suddenMovement, so LateUpdate does not try to kill a tween
    /// that has already ended.
    /// </summary>
    private void cameraTweeComplete() {
        cameraTween = null;
        suddenMovement();
    }

    /// <summary>
    /// Tests a view centred at (a_x, a_y) against the walls. A positive a_offset pulls each wall
    /// inward by that amount.
    /// </summary>
    public bool isOutOfBounds(float a_x, float a_y, float a_offset, ref string a_result) {
        bool result = false;
        // Tags are appended, not assigned, so several can combine, such as "lefttop", and callers
        // must pass an empty string. For example, with the left wall at 0, a width of 20 and a_x =
        // 8, 8 - 10 = -2 < 0, which adds "left".
        if (a_x - (ScreenExtents.width * 0.5f) < left_sprite.transform.position.x + a_offset) {
            a_result += "left";
            result = true;
        }
        if (a_x + (ScreenExtents.width * 0.5f) > right_sprite.transform.position.x - a_offset) {
            a_result += "right";
            result = true;
        }
        if (a_y - (ScreenExtents.height * 0.5f) < down_sprite.transform.position.y + a_offset) {
            a_result += "down";
            result = true;
        }
        if (a_y + (ScreenExtents.height * 0.5f) > top_sprite.transform.position.y - a_offset) {
            a_result += "top";
            result = true;
        }

        return result;
    }
    private void suddenMovement() {
    }

    /// <summary>
    /// Touch panning with inertia, in three states: dragging, the frame the finger lifts after a
    /// drag, and a decaying fling afterwards. It returns true whenever it moved the camera.
    /// </summary>
    public bool updateTouch() {
        if (!LevelManager.instance.canMoveCamera || LevelManager.instance.m_cursor.isLocked) {
            return false;
        }

        // While following an object, the value returned is whatever updateDesktop last left in the
        // shared result field.
        if(m_follow_object != null) {
            return result;
        }

        if (LevelManager.instance.active_touch != null && LevelManager.instance.active_touch.phase == TouchPhase.Moved) {
            endedToch = false;
            // The drag multiplier is also stored as the fling's starting speed, so the fling
            // begins at the drag's rate. When zoom_update is above 1, both are halved to 0.05.
            float modifier = endTochSpeed = 0.10f;
            if (LevelManager.instance.zoom_update > 1.0f) {
                modifier = endTochSpeed = 0.05f;
            }

            // Pixel delta × multiplier × frame time. It is subtracted from position below, so the
            // view moves against the finger and the content follows it.
            Vector3 delta = new Vector3(
                        LevelManager.instance.active_touch.deltaPosition.x * (modifier * Time.deltaTime),
                        LevelManager.instance.active_touch.deltaPosition.y * (modifier * Time.deltaTime),
                        0
                    );

            //make sure the camera doesnt go further left outside the level bounds
            if (delta.x > 0) {
                // A positive x delta moves the camera left, so this case is checked against the
                // left wall. When the step would cross a wall, that axis is set to zero for the
                // frame rather than clamped to the wall.
                if (position.x - delta.x - (ScreenExtents.width * 0.5f) < left_sprite.transform.position.x) {
                    delta = new Vector3(0, delta.y, delta.z);
                }
            }
            //make sure the camera doesnt go further right outside the level bounds
            else if (delta.x < 0) {
                if (position.x + -delta.x + (ScreenExtents.width * 0.5f) > right_sprite.transform.position.x) {
                    delta = new Vector3(0, delta.y, delta.z);
                }
            }
            //make sure the camera doesnt go further up outside the level bounds
            if (delta.y < 0) {
                if (position.y + -delta.y + (ScreenExtents.height * 0.5f) > top_sprite.transform.position.y) {
                    delta = new Vector3(delta.x, 0, delta.z);
                }
            }
            //make sure the camera doesnt go further down outside the level bounds
            else if (delta.y > 0) {
                if (position.y - delta.y - (ScreenExtents.height * 0.5f) < down_sprite.transform.position.y) {
                    delta = new Vector3(delta.x, 0, delta.z);
                }
            }

            position -= delta;
            return true;
        } else if (LevelManager.instance.active_touch != null && LevelManager.instance.active_touch.phase == TouchPhase.Ended && lastPhase == TouchPhase.Moved) {
            // A fling starts only when the finger lifts straight after a Moved phase, as recorded
            // in lastPhase. Lifting after a stationary touch gives no fling.
            endedToch = true;
            float clampValue = 40;
            // Each axis is limited to ±40 pixels so a fast final swipe cannot throw the camera
            // far.
            lastDeltaPosition = new Vector2(
                Mathf.Clamp(LevelManager.instance.active_touch.deltaPosition.x, -clampValue, clampValue), 
                Mathf.Clamp(LevelManager.instance.active_touch.deltaPosition.y, -clampValue, clampValue));

            Debug.Log(lastDeltaPosition);

            Vector3 delta = new Vector3(
                lastDeltaPosition.x * (endTochSpeed * Time.deltaTime),
                lastDeltaPosition.y * (endTochSpeed * Time.deltaTime),
                0
            );

            //make sure the camera doesnt go further left outside the level bounds
            if (delta.x > 0) {
                if (position.x - delta.x - (ScreenExtents.width * 0.5f) < left_sprite.transform.position.x) {
                    delta = new Vector3(0, delta.y, delta.z);
                }
            } else if (delta.x < 0) {
                if (position.x + -delta.x + (ScreenExtents.width * 0.5f) > right_sprite.transform.position.x) {
                    delta = new Vector3(0, delta.y, delta.z);
                }
            }
            //make sure the camera doesnt go further up outside the level bounds
            if (delta.y < 0) {
                if (position.y + -delta.y + (ScreenExtents.height * 0.5f) > top_sprite.transform.position.y) {
                    delta = new Vector3(delta.x, 0, delta.z);
                }
            }
            //make sure the camera doesnt go further down outside the level bounds
            else if (delta.y > 0) {
                if (position.y - delta.y - (ScreenExtents.height * 0.5f) < down_sprite.transform.position.y) {
                    delta = new Vector3(delta.x, 0, delta.z);
                }
            }

            position -= delta;
            return true;
        } else if(endedToch) {
            // The fling speed falls by 1.5 per second. Starting at 0.10, it reaches 0 after about
            // 0.067 s (about 4 frames at 60 fps); starting at 0.05, after about 0.033 s.
            endTochSpeed -= 1.5f * Time.deltaTime;
            if(endTochSpeed <= 0) {
                endedToch = false;
                return false;
            }

            Vector3 delta = new Vector3(
                lastDeltaPosition.x * (endTochSpeed * Time.deltaTime),
                lastDeltaPosition.y * (endTochSpeed * Time.deltaTime),
                0
            );

            //make sure the camera doesnt go further left outside the level bounds
            if (delta.x > 0) {
                if (position.x - delta.x - (ScreenExtents.width * 0.5f) < left_sprite.transform.position.x) {
                    delta = new Vector3(0, delta.y, delta.z);
                }
            } else if (delta.x < 0) {
                if (position.x + -delta.x + (ScreenExtents.width * 0.5f) > right_sprite.transform.position.x) {
                    delta = new Vector3(0, delta.y, delta.z);
                }
            }
            //make sure the camera doesnt go further up outside the level bounds
            if (delta.y < 0) {
                if (position.y + -delta.y + (ScreenExtents.height * 0.5f) > top_sprite.transform.position.y) {
                    delta = new Vector3(delta.x, 0, delta.z);
                }
            }
            //make sure the camera doesnt go further down outside the level bounds
            else if (delta.y > 0) {
                if (position.y - delta.y - (ScreenExtents.height * 0.5f) < down_sprite.transform.position.y) {
                    delta = new Vector3(delta.x, 0, delta.z);
                }
            }

            position -= delta;
            return true;
        }

        return false;
    }

    //setting up the speed of panning to se how far away it is from a cursor
    public float calculatePanSpeed(float a_distance, float a_a, float a_b, float a_c) {

        // A two-part ease of distance. With t = (d - c) / (1 - c) / b, t < 1 gives b·t^a and t ≥ 1
        // gives a mirrored curve that reaches 1 at d = 1. For a = 3, b = 0.7 and c = 0.1: d = 0.1
        // gives 0, d = 0.55 gives t ≈ 0.714 and ≈ 0.255, and d = 1 gives 1.
        return (1.0f - Mathf.Min(Mathf.Floor(1.0f / a_b * ((a_distance - a_c) / (1.0f - a_c))), 1.0f) *
            (Mathf.Pow(1.0f / a_b * ((a_distance - a_c) / (1.0f - a_c)), a_a) / (1.0f / a_b)) +
            Mathf.Min(Mathf.Floor(1.0f / a_b * ((a_distance - a_c) / (1.0f - a_c))), 1.0f) *
            (1.0f - (Mathf.Pow(1.0f / a_b / (1.0f / a_b - 1.0f) * (1.0f - (a_distance - a_c) / (1.0f - a_c)), a_a) /
            (1.0f / a_b / (1.0f / a_b - 1.0f)))));
    }

    /// <summary>
    /// Places the camera on the followed object plus m_follow_object_offset, pulling the target
    /// back inside the walls with the same left-over-right and top-over-down order as followObject.
    /// </summary>
    public void updateFollow() {
        Vector2 destination = new Vector2(m_follow_object.transform.position.x + m_follow_object_offset.x, m_follow_object.transform.position.y + m_follow_object_offset.y);

        string result = string.Empty;
        if (isOutOfBounds(destination.x, destination.y, 0, ref result)) {
            if (result.Contains("left")) {
                destination = new Vector2(left_sprite.transform.position.x + (this.ScreenExtents.width * 0.5f), destination.y);
            } else if (result.Contains("right")) {
                destination = new Vector2(right_sprite.transform.position.x - (this.ScreenExtents.width * 0.5f), destination.y);
            }

            if (result.Contains("top")) {
                destination = new Vector2(destination.x, top_sprite.transform.position.y - (this.ScreenExtents.height * 0.5f));
            } else if (result.Contains("down")) {
                destination = new Vector2(destination.x, down_sprite.transform.position.y + (this.ScreenExtents.height * 0.5f));
            }
            // Records the tags only when clamping happened. Frames inside the walls leave the
            // previous value untouched.
            last_out_of_bounds = result;
        }

        // This moves this component's own transform, while the panning paths move the camera found
        // by tag through position.
        transform.position = new Vector3(destination.x, destination.y, this.transform.position.z);
    }

    public bool shouldFollow = true;
    /// <summary>
    /// Centre that the rumble jitters around. Vector2.zero means nothing is captured yet.
    /// </summary>
    public Vector2 rumble_start = Vector2.zero;
    public float rumble_mag = 0.05f;
    /// <summary>
    /// The order sets priority: rumble overrides everything, the level's camera lock stops all
    /// movement and the overlay update, and following overrides panning.
    /// </summary>
    public void LateUpdate() {

        if (rumble) {
            // The first rumble frame captures the current spot, and each later frame picks a
            // random offset of up to ±rumble_mag on each axis from it.
            if (rumble_start == Vector2.zero) {
                rumble_start = new Vector2(this.transform.position.x, this.transform.position.y);
            }

            transform.position = new Vector3(rumble_start.x + UnityEngine.Random.Range(-rumble_mag, rumble_mag), rumble_start.y + UnityEngine.Random.Range(-rumble_mag, rumble_mag), transform.position.z);
            // Returning here skips following and panning for as long as rumble is on.
            return;
        }

        // Clearing the centre lets the next rumble capture a fresh one. The camera is left at its
        // last jittered spot rather than moved back to rumble_start.
        if (!rumble && rumble_start != Vector2.zero) {
            rumble_start = Vector2.zero;
        }

        if (LevelManager.instance.cameraLocked) {
            return;
        }

        if (m_follow_object != null && shouldFollow) {
            // Waits for a followObject tween to finish before taking over with the per-frame
            // follow.
            if (m_follow_tween != null) {
                return;
            }

            updateFollow();
        } else if (!static_camera) {
            if (updateConsole()) {
                result = true;
            } else {
                result = updateDesktop();

                if (LevelManager.instance.hasEyetracker) {
                    // Counts how long eye-tracker panning keeps moving without a break. After more
                    // than 1.5 s, auto_scroll is switched on and both of its counters are zeroed.
                    if (result && !auto_scroll) {
                        scroll_counter += Time.deltaTime;
                        if (scroll_counter > 1.5f) {
                            auto_scroll_cancel_counter = 0.0f;
                            auto_scroll_distance = 0.0f;
                            auto_scroll = true;
                        }
                    } else {
                        scroll_counter = 0;
                    }
                }
            }

            Vector2 direction = PavilionInput.Stick.Value;
            // The magnitude tested is that of a zero vector, so only result decides the branch.
            // When the camera did not move, suddenMovement runs; when it moved, any running
            // cameraTween is killed without completing.
            if (new Vector2(0, 0).magnitude < 0.100f && !result) {
                suddenMovement();
            } else if(cameraTween != null) {
                cameraTween.Kill(false);
                cameraTween = null;
            }

            // Copies the main camera's x and y to the motion-blur camera in the same frame,
            // keeping its own z.
            if(motion_blur_camera != null) { //to avoid flickering when blur is moving around
                motion_blur_camera.transform.position = new Vector3(this.position.x, this.position.y, motion_blur_camera.transform.position.z);
            }
        }

        if (sprite_overlay != null) {
            // Moves the overlay by half of ScreenExtents' x and y, which are the rectangle's
            // origin and not its size.
            sprite_overlay.transform.position = new Vector3(this.position.x + ScreenExtents.x * 0.5f, this.position.y + ScreenExtents.y * 0.5f, sprite_overlay.transform.position.z);
        }
    }

    /// <summary>
    /// An axis-aligned box test between this object's BoxCollider2D and a_collider. Edges that only
    /// touch count as overlapping. This object must have a BoxCollider2D.
    /// </summary>
    public bool overlap(BoxCollider2D a_collider) {
        Bounds bounds1 = this.GetComponent<BoxCollider2D>().bounds;
        Bounds bounds2 = a_collider.bounds;

        return (bounds1.min.x <= bounds2.max.x && bounds1.max.x >= bounds2.min.x) &&
   (bounds1.min.y <= bounds2.max.y && bounds1.max.y >= bounds2.min.y);
    }

    /// <summary>
    /// Plays the "RepinPrayStart" clip on the animated sprite held by the level's repin walk
    /// object.
    /// </summary>
    public void cameraDone() {
        LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.Play("RepinPrayStart");
    }

    /// <summary>
    /// The Unity Camera behind the tk2d camera when one was found, otherwise the fallback camera.
    /// The methods below use the same choice.
    /// </summary>
    public Camera raw_camera() {
        if (camera != null) {
            return camera.GetComponent<Camera>();
        }
        return fallback_camera;
    }

    public Rect cursorRect() {
        if (camera != null) {
            return camera.GetComponent<Camera>().pixelRect;
        }
            return fallback_camera.pixelRect;
    }

    public Vector3 WorldToScreenPoint(Vector3 a_vec) {
        if (camera != null) {
            return camera.GetComponent<Camera>().WorldToScreenPoint(a_vec);
        }
        return fallback_camera.WorldToScreenPoint(a_vec);
    }

    public Vector3 ScreenToWorldPoint(Vector3 a_vec) {
        if (camera != null) {
            return camera.GetComponent<Camera>().ScreenToWorldPoint(a_vec);
        }
        return fallback_camera.ScreenToWorldPoint(a_vec);
    }

    /// <summary>
    /// Reads and writes the transform of the active camera, not this component's transform. All
    /// panning and clamping code goes through here.
    /// </summary>
    public Vector3 position {
        set {
            if(camera != null) {
                camera.transform.position = value;
            } else {
                fallback_camera.transform.position = value;
            }
        }
        get { 
            if (camera != null) {
                return camera.transform.position;
            }
            return fallback_camera.transform.position;
        }
    }

    //----Screen Extents Go through the main camera and through the FallbackCamera----
    //----In order to have fallback camera working please disable Main Camera and enable FallbackCamera and configure the fallback
    //----camera in the same fashion as the Main Camera - supporting resolutions (mobile and browser).----
    public Rect ScreenExtents {
        // Uses tk2d's own extents when the main camera exists. Otherwise it returns a fixed 2540 ×
        // 1440 rectangle centred on position, so with position (0,0) its origin is (-1270,-720)
        // whatever the screen size.
        get {
            if (camera != null) {
                return camera.ScreenExtents;
            }

            //Technical Debt, only the MainCamera has the Extent
            //my workaround to have bounds captured
            float ratio = 1536f / Screen.height;   //to find width size 
            float ratio2 = 1080f / Screen.height;

            return new Rect(position.x - 1270f, position.y - 720f, 2540f, 1440f);
        }
    }
}

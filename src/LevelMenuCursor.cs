/*
 * Moves a cursor with the stick, keeps it inside the camera's pixel area, and lets it trigger left
 * and right navigation on sephirot. Each frame, Update turns stick input into a world-space step,
 * applies each axis separately, and then tests the cursor against two circle colliders. Those
 * tests light up or hide the sprites under each collider.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LevelMenuCursor : MonoBehaviour {
    public tk2dSprite white, black;
    public ParticleSystem ps;

    tk2dCamera camera;
    bool changeLevel;
    float screen_bound;
    LevelMenuSelection current_selection;
    [HideInInspector]
    public GameObject top_sprite;
    [HideInInspector]
    public GameObject down_sprite;
    [HideInInspector]
    public GameObject left_sprite;
    [HideInInspector]
    public GameObject right_sprite;
    [HideInInspector]
    public float screen_bound_left;
    [HideInInspector]
    public float screen_bound_right;
    [HideInInspector]
    public float screen_bound_top;
    [HideInInspector]
    public float screen_bound_bottom;

    public CircleCollider2D left_collider;
    public CircleCollider2D right_collder;

    public Sephirot sephirot;

    float camera_speed = 5f;

    public List<tk2dSprite> fade_in = new List<tk2dSprite>();

    // Use this for initialization
    void Start () {
        camera = tk2dCamera.Instance;

        // Each boundary object is looked up by tag only when nothing was assigned before Start
        // runs.
        if (top_sprite == null)
        {
            top_sprite = GameObject.FindGameObjectWithTag("cameraBoundsTop");
        }
        if (down_sprite == null)
        {
            down_sprite = GameObject.FindGameObjectWithTag("cameraBoundsDown");
        }
        if (left_sprite == null)
        {
            left_sprite = GameObject.FindGameObjectWithTag("cameraBoundsLeft");
        }
        if (right_sprite == null)
        {
            right_sprite = GameObject.FindGameObjectWithTag("cameraBoundsRight");
        }
    }

    /// <summary>
    /// Projects the cursor's world position through the tk2d screen camera, which gives pixel
    /// coordinates with the origin at the bottom-left of the view.
    /// </summary>
    public float cursorX()
    {
        return camera.ScreenCamera.WorldToScreenPoint(transform.position).x; 
    }

    public float cursorY()
    {
       return camera.ScreenCamera.WorldToScreenPoint(transform.position).y; 
    }

    // Update is called once per frame
    void Update () {
        Vector2 motion = PavilionInput.Stick.Value;
        Vector2 cursor_position = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);

        // Scales raw stick input down to a small base step; a stick held fully right gives (0.01,
        // 0).
        motion = new Vector2(motion.x * 0.01f, motion.y * 0.01f);
        Vector2 future_position = cursor_position + motion;
        Vector2 direction = (future_position - cursor_position).normalized;
        // Normalizing and then multiplying by a speed proportional to the motion length rebuilds
        // motion scaled by 800 * deltaTime, so the full step is motion * (1 + 800 * deltaTime). At
        // 60 fps with the stick fully right, that is 0.01 + 0.133, or about 0.143 units per frame.
        // Zero input normalizes to a zero vector.
        float speed = 800 * motion.magnitude;

        direction *= Time.deltaTime * speed;

        future_position = future_position + direction;

        Vector3 screen_position = camera.ScreenCamera.WorldToScreenPoint(new Vector3(future_position.x, future_position.y, gameObject.transform.position.z));

        // An axis moves only toward an edge the future point has not passed, so the cursor can
        // slide along one edge while the other axis still moves.
        if (motion.x < 0 && screen_position.x > 0)
        {
            gameObject.transform.position = new Vector3(future_position.x, gameObject.transform.position.y, gameObject.transform.position.z);
        }
        else if (motion.x > 0 && screen_position.x < camera.ScreenCamera.pixelWidth)
        {
            gameObject.transform.position = new Vector3(future_position.x, gameObject.transform.position.y, gameObject.transform.position.z);
        }

        if (motion.y < 0 && screen_position.y > 0)
        {
             // The y update reads transform.position.x, which may already hold the new x set
             // above.
             gameObject.transform.position = new Vector3(gameObject.transform.position.x, future_position.y, gameObject.transform.position.z);
        }
        else if (motion.y > 0 && screen_position.y < camera.ScreenCamera.pixelHeight)
        {
            
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, future_position.y, gameObject.transform.position.z);
        }
               
        // IsPressed is polled on every frame the cursor stays inside, so moveLeft can run on
        // consecutive frames and not only once per press.
        if (left_collider.OverlapPoint((Vector2)transform.position))
        {
            if (PavilionInput.Activate.IsPressed)
            {
                sephirot.moveLeft();
            }
            tk2dSprite[] sprites = left_collider.gameObject.GetComponentsInChildren<tk2dSprite>();

            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(1f, 1f, 1f, 1f);
            }
        }
        else
        {
            // Outside the collider, every sprite after the first one returned is made fully
            // transparent, and the first keeps its colour.
            tk2dSprite[] sprites = left_collider.gameObject.GetComponentsInChildren<tk2dSprite>();
            int i = 0;
            foreach (tk2dSprite sprite in sprites)
            {
                if (i > 0)
                {
                    sprite.color = new Color(1f, 1f, 1f, 0f);
                }
                i++;
            }
        }

        // Mirrors the left collider handling, calling moveRight instead.
        if (right_collder.OverlapPoint((Vector2)transform.position))
        {
            if (PavilionInput.Activate.IsPressed)
            {
                sephirot.moveRight();
            }
            tk2dSprite[] sprites = right_collder.gameObject.GetComponentsInChildren<tk2dSprite>();
            
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.color = new Color(1f, 1f, 1f, 1f);
            }
        }
        else
        {
            tk2dSprite[] sprites = right_collder.gameObject.GetComponentsInChildren<tk2dSprite>();
            int i = 0;
            foreach (tk2dSprite sprite in sprites)
            {
                if (i > 0)
                {
                    sprite.color = new Color(1f, 1f, 1f, 0f);
                }
                i++;
            }

        }
    }
}

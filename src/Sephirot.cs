/*
 * Runs a level-select screen. Start builds an ordered list of level entries, unlocks those up to
 * the last entry matching the saved level name, and fades the screen in. Update counts down an
 * input cooldown and reads the Activate, Option and left/right input. Left/right calls moveLeft or
 * moveRight, which step the selection, rotate the ring of circle sprites and crossfade between two
 * preview sprites. Activate stores the chosen entry's start tile and fades out into that entry's
 * scene; Option fades out to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Sephirot : MonoBehaviour
{
    /// <summary>
    /// True while level_image_first is the visible preview. Each move fades that sprite out, fades
    /// the other one in, then flips this flag.
    /// </summary>
    private bool isLevelImageFirst = true;
    public tk2dSprite level_image_first, level_image_second;
    public List<tk2dSprite> level_circles = new List<tk2dSprite>();
    public int current_level = 0;
    /// <summary>
    /// Starts above interact_cap, so the first move is accepted without waiting.
    /// </summary>
    private float interact_timer = 2.0f;
    private float interact_cap = 1.0f;
    public tk2dSprite fadeout;
    public List<LevelInfo> m_level_info = new List<LevelInfo>();
    public tk2dSpriteAnimator left_en, right_en;
    public tk2dSprite active_circ;
    private bool changeScene;
    /// <summary>
    /// One past the index of the last unlocked entry, and the wrap-around bound for the selection.
    /// It stays -1 when the saved level matches no entry.
    /// </summary>
    int maxLevel;
    bool buttonHeld;
    /// <summary>
    /// Counts consecutive moves while a direction is held. It resets to -1, so the first move of a
    /// hold raises it to 0 and gets the full speed.
    /// </summary>
    int buttonHeldCounter = -1;
    // Use this for initialization
    void Start()
    {
        // The order of these entries is the order of the circles and of the "level_menu_img_N"
        // sprites. Some scenes appear more than once with different start tiles.
        m_level_info.Add(new LevelInfo("a1_ritual", "start", string.Empty, string.Empty, string.Empty));
        m_level_info.Add(new LevelInfo("a1_water_entrance", "start", "a1_ritual", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_infront_church", "start", "a1_water_entrance", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_bell_room_first", "start", "a1_infront_church", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_inside_church", "start", "a1_bell_room_first", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_bell_room_second", "start", "a1_inside_church", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_heal_shrine", "start", "a1_bell_room_second", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_church", "start", "a1_heal_shrine", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_block_church_simple", "start", "a1_church", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_under_church", "start", "a1_block_church_simple", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_under_church_portal", "start", "a1_under_church", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_apartment_first", "start_first", "a1_under_church_portal", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_coast_first", "start", "a1_apartment_first", "start_first", "goal_first"));
        m_level_info.Add(new LevelInfo("a1_coast_second", "start", "a1_coast_first", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_train_station", "start", "a1_coast", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_underground", "start", "a1_train_station", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_underground_cursor_upgrade", "start", "a1_underground", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_underground", "second_start", "a1_underground_cursor_upgrade", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_underground_elevator", "start", "a1_underground", "second_start", "second_goal"));
        m_level_info.Add(new LevelInfo("a1_underground_prison_first", "start", "a1_underground_elevator", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_underground_prison_second", "start", "a1_underground_prison_first", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_underground_gate", "start", "a1_underground_prison_second", "start", "subGoal7"));
        m_level_info.Add(new LevelInfo("a1_underground_den", "start", "a1_underground_gate", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_underground_exit", "start", "a1_underground_den", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_apartment_first", "start_second", "a1_underground_exit", "start", "goal"));
        m_level_info.Add(new LevelInfo("a1_infront_church", "bridge_start", "a1_apartment_first", "start_second", "goal_second"));
        m_level_info.Add(new LevelInfo("a1_mansion_right", "start", "a1_mansion_entrance", "start", string.Empty));
        m_level_info.Add(new LevelInfo("a1_mansion_left", "start", "a1_mansion_entrance", "start", string.Empty));
        m_level_info.Add(new LevelInfo("a1_mansion_entrance", "startLeft", "a1_infront_church", "bridge_start", "mansionGoal"));
        maxLevel = -1;
        // Once a match has been found, every later circle is dimmed. Later matches still move
        // maxLevel forward. For example, a saved "a1_church" (index 7) gives maxLevel 8 and dims
        // circles 8 onward. level_circles must have an entry for each dimmed index.
        for (int i = 0; i < m_level_info.Count; i++)
        {
            if (maxLevel != -1)
            {
                level_circles[i].color = new Color(0.15f, 0.15f, 0.15f, 1f);
            }
            if (m_level_info[i].current_level == Save.level_name)
            {
              maxLevel  = i + 1;
            }
        }

        // This name is not in the list, so it unlocks every entry.
        if(Save.level_name == "a1_end")
        {
            maxLevel = m_level_info.Count;
        }

        tk2dSprite lvl = fadeout;
        DOTween.To(()=> lvl.color, x=> lvl.color = x, new Color(1, 1, 1, 0), 1f).SetEase(Ease.Linear);
    }
    public void moveLeft()
    {
        if (interact_timer < interact_cap)
        {
            return;
        }
        // Wrapping from the first entry back to the last is allowed only when maxLevel equals the
        // circle count. If maxLevel is -1, both directions are blocked at level 0.
        if (current_level - 1 == -1 && maxLevel != level_circles.Count)
        {
            return;
        }
      
        interact_timer = 0.0f;
        buttonHeld = true;
        buttonHeldCounter++;
        // The animation speeds up as a direction is held. For counter values 0, 1, 2 and so on,
        // the duration is 1.0, 0.9, 0.8 and so on, with a floor of 0.5 from counter 5. The
        // cooldown gets the same value, so moves never overlap.
        float duration = 1.0f - Mathf.Clamp(buttonHeldCounter * 0.1f, 0, 0.5f);
        interact_cap = 1.0f - Mathf.Clamp(buttonHeldCounter * 0.1f, 0, 0.5f);
        tk2dSprite sprt1 = isLevelImageFirst ? level_image_first : level_image_second;
        DOTween.To(()=> sprt1.color, x=> sprt1.color = x, new Color(1, 1, 1, 0), duration).SetEase(Ease.Linear);

        current_level--;
        if (current_level == -1)
        {
            // Wraps to the last unlocked entry, not the last entry in the list.
            current_level = maxLevel - 1;
        }
        for (int i = 0; i < level_circles.Count; i++)
        {
            // Each circle tweens to the current position of its successor, with the last circle
            // going to the first circle's position. This rotates the whole ring by one place.
            level_circles[i].gameObject.transform.DOMove(level_circles[i == level_circles.Count - 1 ? 0 : i + 1].transform.position, duration).SetEase(Ease.Linear);
        }
        tk2dSprite sprt2 = isLevelImageFirst ? level_image_second : level_image_first;
        // Sprite names are 1-based, so entry 0 uses "level_menu_img_1". The fade-in always takes 1
        // second, whatever the hold speed.
        sprt2.SetSprite("level_menu_img_" + (current_level + 1));
        DOTween.To(() => sprt2.color, x => sprt2.color = x, new Color(1, 1, 1, 1), 1).SetEase(Ease.Linear);
        isLevelImageFirst = !isLevelImageFirst;
    }

    public void moveRight()
    {
        if (interact_timer < interact_cap)
        {
            return;
        }
        // Blocks stepping past the last unlocked entry unless every circle is unlocked. In that
        // case the selection wraps to 0 below.
        if(current_level+1 >= maxLevel && maxLevel != level_circles.Count)
        {
            return;
        }
        interact_timer = 0.0f;
        buttonHeld = true;
        buttonHeldCounter++;
        float duration = 1.0f - Mathf.Clamp(buttonHeldCounter * 0.1f, 0, 0.5f);
        interact_cap = 1.0f - Mathf.Clamp(buttonHeldCounter * 0.1f, 0, 0.5f);
        tk2dSprite sprt1 = isLevelImageFirst ? level_image_first : level_image_second;
        DOTween.To(() => sprt1.color, x => sprt1.color = x, new Color(1, 1, 1, 0), duration).SetEase(Ease.Linear);

        current_level++;
        if (current_level == maxLevel)
        {
            current_level = 0;
        }
        for (int i = 0; i < level_circles.Count; i++)
        {
            // This is the mirror of moveLeft: each circle moves to its predecessor's position, and
            // circle 0 takes the last circle's position.
            level_circles[i].gameObject.transform.DOMove(level_circles[i == 0 ? level_circles.Count - 1 : i - 1].transform.position, duration).SetEase(Ease.Linear);
        }
        tk2dSprite sprt2 = isLevelImageFirst ? level_image_second : level_image_first;
        sprt2.SetSprite("level_menu_img_" + (current_level + 1));
        DOTween.To(() => sprt2.color, x => sprt2.color = x, new Color(1, 1, 1, 1), 1).SetEase(Ease.Linear);
        isLevelImageFirst = !isLevelImageFirst;
    }

    // Update is called once per frame
    void Update()
    {
        // Once a scene change has started, input is ignored for good. This keeps current_level
        // fixed until the fade's completion callback reads it.
        if (changeScene)
            return;
        Vector2 stick = PavilionInput.Stick.Value;
        if (interact_timer < interact_cap)
        {
            interact_timer += Time.deltaTime;
        }
        if (PavilionInput.Activate.WasPressed)
        {
            // Choosing the mansion entry also stores gateState 1 before the scene loads.
            if (m_level_info[current_level].current_level == "a1_mansion_entrance")
            {
                Save.SetInt("gateState", 1);
            }
            active_circ.color = new Color(1, 1, 1, 0);
            left_en.Sprite.color = new Color(1, 1, 1, 0);
            right_en.Sprite.color = new Color(1, 1, 1, 0);
            menuScript.startedThroughMenu = true;
            changeScene = true;
            // The destination scene reads "door" to pick its start tile, so the same scene can be
            // entered at different points.
            Save.SetString("door", m_level_info[current_level].current_start_tile);
            tk2dSprite sp = fadeout;
            // The scene loads only after the fade to opaque finishes, about 1 second later.
            DOTween.To(()=> sp.color, x=> sp.color = x, new Color(1, 1, 1, 1), 1).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    SceneManager.LoadScene(m_level_info[current_level].current_level);
                });
        }
        else if (PavilionInput.Option.WasPressed)
        {
            tk2dSprite sp = fadeout;
            DOTween.To(() => sp.color, x => sp.color = x, new Color(1, 1, 1, 1), 1).SetEase(Ease.Linear)
               .OnComplete(() =>
               {
                   SceneManager.LoadScene("main_menu");
               });
            changeScene = true;
            active_circ.color = new Color(1, 1, 1, 0);
            left_en.Sprite.color = new Color(1, 1, 1, 0);
            right_en.Sprite.color = new Color(1, 1, 1, 0);


        }
        else
        {
            // Reading input before the cooldown check is needed, but returning here also skips the
            // indicator updates below. The arrows keep their state while a move animates.
            string arrow = PavilionInput.pushedArrowKeys();
            if (interact_timer < interact_cap)
            {
                return;
            }
            // No left or right input from keys or stick means the hold has ended. The speed-up
            // resets, and the selection marker shows instead of the direction arrows.
            if (!arrow.Contains("Right") && !arrow.Contains("Left")
                && !PavilionInput.Stick.Left.WasPressed && !PavilionInput.Stick.Right.WasPressed
                 && !PavilionInput.Stick.Left.IsPressed && !PavilionInput.Stick.Right.IsPressed)
            {
                buttonHeld = false;
                buttonHeldCounter = -1;
                active_circ.color = new Color(1, 1, 1, 1);
                left_en.Sprite.color = new Color(1, 1, 1, 0);
                right_en.Sprite.color = new Color(1, 1, 1, 0);
            }

            else if (arrow.Contains("Right") || PavilionInput.Stick.Right.WasPressed || PavilionInput.Stick.Right.IsPressed)
            {
                left_en.Sprite.color = new Color(1, 1, 1, 0);
                right_en.Sprite.color = new Color(1, 1, 1, 1);
                active_circ.color = new Color(1, 1, 1, 0);
                moveRight();
            }
            else if (arrow.Contains("Left") || PavilionInput.Stick.Left.WasPressed || PavilionInput.Stick.Left.IsPressed)
            {
                left_en.Sprite.color = new Color(1, 1, 1, 1);
                right_en.Sprite.color = new Color(1, 1, 1, 0);
                active_circ.color = new Color(1, 1, 1, 0);
                moveLeft();
            }
            else
            {
                active_circ.color = new Color(1, 1, 1, 1);
                left_en.Sprite.color = new Color(1, 1, 1, 0);
                right_en.Sprite.color = new Color(1, 1, 1, 0);
            }
        }
    }
}

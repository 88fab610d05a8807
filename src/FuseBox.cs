/*
 * Models a fuse box that escalates through damage stages and finally breaks. While current_state
 * is -1, the box sprite flickers on a random timer. Each nextState call below maxState raises the
 * state by one, shows the matching stage sprite, plays a sound and starts a wave of sparkle
 * animations; previousState undoes one step. Reaching maxState starts a repeating timer that steps
 * the state up to 2 and then calls explode. explode shows the broken sprites, fades the
 * amplify_color blend and can send Repin walking to a named tile. Every started box stays in the
 * static allFuseboxes list until it is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using System;

public class FuseBox : MonoBehaviour
{
    [HideInInspector]
    public bool isBroke;

    public string id = string.Empty;
    public List<tk2dSprite> stages = new List<tk2dSprite>();
    public List<tk2dSprite> post_sprites = new List<tk2dSprite>();
    public string to_tile_on_broken = string.Empty;

    public List<tk2dSpriteAnimator> sparkle_anims = new List<tk2dSpriteAnimator>();
    public List<tk2dSpriteAnimator> sparkle_anims_second = new List<tk2dSpriteAnimator>();
    public List<tk2dSpriteAnimator> sparkle_anims_third = new List<tk2dSpriteAnimator>();
    public List<GameObject> sparkle_anims_pos = new List<GameObject>();

    public string extra_sound = string.Empty;

    private tk2dSprite sprite;

    [HideInInspector]
    public int maxState = -1;

    /// <summary>
    /// Static list of the boxes in the scene; a box leaves it when destroyed.
    /// </summary>
    public static List<FuseBox> allFuseboxes = new List<FuseBox>();

    /// <summary>
    /// -1 means undamaged. States 0 to 2 match the three sparkle lists, and explode advances one
    /// step past 2.
    /// </summary>
    private int current_state = -1;

    private void OnDestroy()
    {
        allFuseboxes.Remove(this);
    }

    private void Start()
    {
        allFuseboxes.Add(this);

        sprite = GetComponent<tk2dSprite>();

        baseFlicker();

        foreach (tk2dSpriteAnimator anim in sparkle_anims)
        {
            // Only the first sparkle set hides itself when its clip completes.
            anim.AnimationCompleted = (a_sprite_anim, a_clip) => {
                a_sprite_anim.Sprite.color = new Color(1f, 1f, 1f, 0f);
            };
        }        
    }

    private void Update()
    {
    }

    public void baseFlicker()
    {
        // Once any damage state is set, the flicker chain stops on its next call.
        if (current_state > -1)
        {
            return;
        }

        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a > 0.5f ? 0f : 1f);

        Invoke("baseFlicker", UnityEngine.Random.Range(0.5f, 3f));
    }

    public void explode()
    {
        if (LevelManager.instance.amplify_color != null && LevelManager.instance.amplify_color.LutBlendTexture != null)
        {
            // The blend jumps to 0.5 and fades back to 0 over 1 s.
            LevelManager.instance.amplify_color.BlendAmount = 0.5f;
            DOTween.To(() => LevelManager.instance.amplify_color.BlendAmount, x => LevelManager.instance.amplify_color.BlendAmount = x, 0.0f, 1.0f).SetEase(Ease.Linear);
        }

        LevelManager.instance.playSound("apartment_propp_down");

        if (extra_sound != string.Empty)
        {
            LevelManager.instance.playSound(extra_sound);
        }

        isBroke = true;

        for (int i = 0; i < 3; i++)
        {
            if (i < 4)
            {
                stages[i].color = new Color(1, 1, 1, 0);
            }
        }

        // stages needs at least five sprites. Index 4 is the broken sprite, and when explode runs
        // from state 2, index 3 is shown and then faded out over 1 s.
        stages[4].color = new Color(1, 1, 1, 1);

        current_state++;

        stages[current_state].color = new Color(1, 1, 1, 1);
        tk2dSprite sprt = stages[current_state];
        DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 0), 1).SetEase(Ease.Linear);

        foreach (tk2dSprite sprite in post_sprites)
        {
            tk2dSprite p_sprt = sprite;
            DOTween.To(() => p_sprt.color, x => p_sprt.color = x, new Color(p_sprt.color.r, p_sprt.color.g, p_sprt.color.b, 1), 1).SetEase(Ease.Linear);
        }

        if (to_tile_on_broken != string.Empty)
        {
            // The path is requested to the named tile. Only a non-empty path resets Repin's
            // traversal and starts it walking.
            List<SearchNode> tmp_nodes = LevelManager.instance.getCurrentLevel().getPathTo(LevelManager.instance.getCurrentLevel().tileFromName(to_tile_on_broken, string.Empty));

            if (tmp_nodes != null && tmp_nodes.Count > 0)
            {
                Repin.inst.repin_walk.m_repin_path.resetTraverseData();
                LevelManager.instance.getCurrentLevel().m_current_path = tmp_nodes;
                LevelManager.instance.getCurrentLevel().m_path_index = -1;
                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
            }
        }


        for (int i = 0; i < 3; i++)
        {
			List<tk2dSpriteAnimator> list = i == 0 ? sparkle_anims : (i == 1 ? sparkle_anims_second : sparkle_anims_third);
            foreach (tk2dSpriteAnimator sprite in list)
            {
                sprite.Sprite.color = new Color(1f, 1f, 1f, 0f);
                sprite.Stop();
            }
        }

    }

    public void nextStateInternal()
    {
        if (current_state == 2)
        {
            foreach (tk2dSpriteAnimator sprite in sparkle_anims)
            {
                sprite.Stop();
                sprite.Sprite.color = new Color(1f, 1f, 1f, 0f);
            }

            explode();
            // CancelInvoke also stops the repeating nextStateInternal timer, so explode runs only
            // once.
            CancelInvoke();
            return;
        }

        current_state++;

        stages[current_state].color = new Color(1f, 1f, 1f, 1f);
    }

    public bool isMaxState()
    {
        // True only while the box sits at maxState and has not exploded.
        return ((current_state == maxState) && !isBroke);
    }

    public void nextState()
    {
        if (current_state == maxState)
        {
            return;
        }

        current_state++;

        BoxCollider2D col = GetComponent<BoxCollider2D>();
        Vector2 pos = new Vector2(UnityEngine.Random.Range(-col.size.x * 0.5f, col.size.x * 0.5f), UnityEngine.Random.Range(-col.size.y * 0.5f, col.size.y * 0.5f));
        int anim_index = 0;

        LevelManager.instance.playSound("fuse_explosion");

		List<tk2dSpriteAnimator> list = current_state == 0 ? sparkle_anims : (current_state == 1 ? sparkle_anims_second : sparkle_anims_third);
        for (int i = 0; i < list.Count; i ++)
        {
			tk2dSpriteAnimator anim = list[i];
            anim.Sprite.color = new Color(1f, 1f, 1f, 1f);
            // A zero relative move works as a delay: the animator at index n starts playing after
            // n × 0.25 s, so three sparkles start at 0, 0.25 and 0.5 s.
            ShortcutExtensions.DOMove(anim.transform, new Vector3(0, 0, 0), anim_index * 0.25f).SetRelative().OnComplete(delegate() {anim.Play(); });
            anim_index++;
        }

        stages[current_state].color = new Color(1f, 1f, 1f, 1f);



        if (current_state == maxState)
        {
            // With maxState 1, the state goes to 2 at 0.2 s and explode runs one second later.
            // With maxState 2, the first tick explodes.
            InvokeRepeating("nextStateInternal", 0.2f, 1.0f);
        }

    }

    public void previousState()
    {
        if (current_state == -1)
        {
            return;
        }

        // Undoes the latest nextState by hiding its stage sprite and stopping its sparkle set. At
        // -1, nothing changes.
        stages[current_state].color = new Color(1f, 1f, 1f, 0f);

		List<tk2dSpriteAnimator> list = current_state == 0 ? sparkle_anims : (current_state == 1 ? sparkle_anims_second : sparkle_anims_third);
		foreach (tk2dSpriteAnimator sprite in list)
        {
            sprite.Sprite.color = new Color(1f, 1f, 1f, 0f);
            sprite.Stop();
        }

        current_state--;
    }
}

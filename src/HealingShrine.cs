/*
 * Runs a healing sequence at a shrine tile. Update fires it when the activate input is pressed or
 * auto-activation is set, while the highlight is on, the shrine tile has Repin and Repin is hurt.
 * It then locks the cursor, fades sprites and starts timed tweens. The first heal sprite's
 * fade-out calls playAnimation, which starts an up/down float loop, and its delayed fade-in calls
 * healed. healed sets shouldEndFloating, the loop ends on its next rise, and the end animation
 * completes into postHealed, which returns control.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

public class HealingShrine : MonoBehaviour
{
    public tk2dSprite canActivateSprite;
    public tk2dSprite highlight;
    public tk2dSprite highlight_extra;
    public tk2dSpriteAnimator animation;
    public tk2dSpriteAnimator smoke_animation;
    public tk2dSprite triangle;
    public string tile_name = String.Empty;
    public List<tk2dSprite> heal_sprites = new List<tk2dSprite>();

    /// <summary>
    /// Resolved once in Start from tile_name; Update and playAnimation read hasRepin from it.
    /// </summary>
    Tile shrine_tile;
    /// <summary>
    /// Non-null from activation until healed clears it, so Update cannot restart the sequence while
    /// one is running.
    /// </summary>
    Tweener healTween = null;
    /// <summary>
    /// Set by playAnimation and cleared by postHealed; healed uses it to choose between ending the
    /// float loop and restoring control directly.
    /// </summary>
    bool isHealing = false;
    HighlightInterface highlightinterface;
    /// <summary>
    /// Set by healed and consumed by repinFloatUp, so the loop only stops at the start of a rise.
    /// </summary>
    public bool shouldEndFloating = false;
    /// <summary>
    /// Lets Update call hideCanActivateSprite once when Repin leaves the tile rather than every
    /// frame.
    /// </summary>
    bool isShowingActiveSprite;

    void Start()
    {
        highlight.gameObject.AddComponent<HighlightableObject>();
        highlightinterface = highlight.gameObject.AddComponent<HighlightInterface>();
        shrine_tile = LevelManager.instance.getCurrentLevel().tileFromName(tile_name, String.Empty);

        highlight.GetComponent<HighlightInterface>().highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(highlight, 0.5f));
        highlight.GetComponent<HighlightInterface>().highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(triangle, 0.5f));

        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(highlight.gameObject, 150f), highlight.gameObject);

        // Hides the smoke sprite by zeroing its alpha once its clip finishes.
        smoke_animation.AnimationCompleted = delegate (tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip) {

            smoke_animation.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 0f);
        };
    }

    public void healed()
    {
       
        // Ramps the blend back to 0 over 1 s, undoing the 3 s ramp to 1 that Update starts on
        // activation.
        if (LevelManager.instance.amplify_color != null && LevelManager.instance.amplify_color.LutBlendTexture != null)
        {
            DOTween.To(() => LevelManager.instance.amplify_color.BlendAmount,
                           x => LevelManager.instance.amplify_color.BlendAmount = x,
                           0.0f, 1.0f).SetEase(Ease.Linear);
        }
        // Re-enables the highlighting that Update turned off on activation.
        highlight.GetComponent<HighlightInterface>().canHighlight = true;
        healTween = null;

        // If playAnimation started the float loop, control is returned later by postHealed instead
        // of here.
        if (isHealing)
        {
            shouldEndFloating = true;
        }
        else
        {
            if (LevelManager.instance.hasEyetracker == false)
            {
                LevelManager.instance.m_cursor.PlayActive();
            }
            LevelManager.instance.cursor_is_locked = false;
     
            // Uses spriteColor with true, the counterpart of the false form Update applied on
            // activation.
            if (animation != null)
            {
                tk2dBaseSprite anim_sprt = animation.Sprite;
                DOTween.To(() =>
                   anim_sprt.color,
                   x => anim_sprt.color = x,
                   LevelManager.spriteColor(anim_sprt, true), 1.0f).SetEase(Ease.Linear);
            }
        }
    }

    public void postHealed()
    {
        if (LevelManager.instance.hasEyetracker == false)
        {
            LevelManager.instance.m_cursor.PlayActive();
        }
        LevelManager.instance.cursor_is_locked = false;
        

        if (animation != null)
        {
            tk2dBaseSprite anim_sprt = animation.Sprite;
            DOTween.To(() =>
               anim_sprt.color,
               x => anim_sprt.color = x,
               LevelManager.spriteColor(anim_sprt, true), 1.0f).SetEase(Ease.Linear);
        }


    
        // These resets let Repin move and path again and allow a later activation to start a new
        // float.
        isHealing = false;
        Repin.inst.canStart = true;

        Repin.inst.repin_walk.m_repin_animation.setHurt(false);
        Repin.inst.repin_walk.m_repin_path.handleBasic(true, true);
        Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
       
    }

    /// <summary>
    /// Trace from activation: playAnimation runs at 1 s, the rise ends at 3 s and the fall at 5 s.
    /// healed runs at 4.5 s and sets the flag, so the rise at 5 s plays the end animation instead.
    /// </summary>
    public void repinFloatUp()
    {
        if (shouldEndFloating)
        {
            shouldEndFloating = false;
            LevelManager.instance.fadeInRepinShadow(0.5f);
            Repin.inst.repin_walk.m_repin_animation.setRepinAnimationWithTween("RepinFloatAirEnd", false).OnComplete(postHealed);

        }
        else
        {
            // The move is relative, so each rise and fall cancel out over one 4 s cycle.
            Repin.inst.repin_walk.transform.DOMove(new Vector3(0f, 0.5f, 0f), 2f).SetRelative().SetEase(Ease.InOutSine).OnComplete(repinFloatDown);
        }
    }

    public void repinFloatDown()
    {
        Repin.inst.repin_walk.transform.DOMove(new Vector3(0f, -0.5f, 0f), 2f).SetRelative().SetEase(Ease.InOutSine).OnComplete(repinFloatUp);
    }

    public void playAnimation()
    {
        // Rechecked here because Repin may have left the tile or stopped being hurt during the 1 s
        // fade.
        if (shrine_tile.hasRepin && Repin.inst.isHurt)
        {
            isHealing = true;
            repinFloatUp();
            LevelManager.instance.fadeOutRepinShadow(0.5f, false);
            // The loop clip plays once the start clip's tween completes, while the float movement
            // runs alongside.
            Repin.inst.repin_walk.m_repin_animation.setRepinAnimationWithTween("RepinFloatAirStart", false).OnComplete(delegate
           {
               Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinFloatAirLoop", false);
           });

            if (animation != null)
            {
                animation.Play();
            }
        }
    }

    public void showCanActivateSprite()
    {
        triangle.SetSprite("heal_triangle_3");
        isShowingActiveSprite = true;
        DG.Tweening.DOTween.To(() => canActivateSprite.color,
                        x => canActivateSprite.color = x,
                        new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.Linear);
    }

    public void hideCanActivateSprite()
    {
        triangle.SetSprite("heal_triangle_2");
        isShowingActiveSprite = false;
        DG.Tweening.DOTween.To(() => canActivateSprite.color,
                   x => canActivateSprite.color = x,
                   new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.5f).SetEase(Ease.Linear);
    }

    void Update()
    {
        if (!shrine_tile.hasRepin && isShowingActiveSprite)
        {
            hideCanActivateSprite();
        }
        // Auto-activation takes the same path as a press.
        if (PavilionInput.Activate.WasPressed || highlightinterface.can_auto_activate)
        {
            // A null healTween keeps repeated presses from stacking sequences.
            if ((highlight.GetComponent<HighlightInterface>().isHighlighted) && healTween == null && shrine_tile.hasRepin && Repin.inst.isHurt)
            {
               
                if (LevelManager.instance.amplify_color != null && LevelManager.instance.amplify_color.LutBlendTexture != null)
                {
                    DOTween.To(() => LevelManager.instance.amplify_color.BlendAmount,
                                   x => LevelManager.instance.amplify_color.BlendAmount = x,
                                   1.0f, 3.0f).SetEase(Ease.Linear);
                }

                // The cursor's active effect stops and the cursor is snapped onto the shrine,
                // keeping its own z. It then stays locked until healed or postHealed.
                LevelManager.instance.m_cursor.activePS().Stop();

                LevelManager.instance.m_cursor.transform.position = new Vector3(highlight.transform.position.x, highlight.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
          
                LevelManager.instance.cursor_is_locked = true;
                LevelManager.instance.playSound("healshrine", null);
                highlight.GetComponent<HighlightInterface>().off(false);

                highlight.GetComponent<HighlightInterface>().canHighlight = false;
                // With an eye tracker the auto-highlight state is also reset, so it must build up
                // again before can_auto_activate can fire.
                if (LevelManager.instance.hasEyetracker)
                {
                    highlightinterface.off(true);
                    highlightinterface.resetAutoHighlight();
                }

                if (animation != null)
                {
                    tk2dBaseSprite anim_sprt = animation.Sprite;
                    DOTween.To(() =>
                        anim_sprt.color,
                        x => anim_sprt.color = x,
                        LevelManager.spriteColor(anim_sprt, false), 1.0f).SetEase(Ease.Linear);
                }

                // Each heal sprite fades out over 1 s, then fades back over 1 s after a 3.5 s
                // delay. Only index 0 carries the callbacks, so the sequence is driven by the
                // first sprite alone.
                for(int i = 0; i<heal_sprites.Count; i++){
                    tk2dSprite sprt = heal_sprites[i];
                    if (i == 0)
                    {
                         

                        DOTween.To(() =>
                           sprt.color,
                           x => sprt.color = x,
                           LevelManager.spriteColor(sprt, false), 1.0f).SetEase(Ease.Linear).OnComplete(playAnimation);


                        // Stored as healTween and completes at 3.5 + 1 = 4.5 s after activation,
                        // at which point healed runs.
                        healTween = DOTween.To(() =>
                               sprt.color,
                               x => sprt.color = x,
                               LevelManager.spriteColor(sprt, true), 1.0f).SetEase(Ease.Linear).SetDelay(3.5f).OnComplete(healed);
                            
                    }
                    else
                    {
                        DOTween.To(() =>
                              sprt.color,
                              x => sprt.color = x,
                              LevelManager.spriteColor(sprt, false), 1.0f).SetEase(Ease.Linear); 
                        
                        DOTween.To(() =>
                               sprt.color,
                               x => sprt.color = x,
                               LevelManager.spriteColor(sprt, true), 1.0f).SetEase(Ease.Linear).SetDelay(3.5f);
                    }
                }
            }
        }
    }
}

/*
 * Runs an apartment entrance portal with two sides that light up, stay lit and fade independently.
 * Update switches to the final sequence only once both sides have finished lighting. Each frame
 * before that, it works out which side should be open from where Repin stands and whether an
 * object is stuck to the portal's block tile. On the rising or falling edge of each side it runs a
 * DOTween chain that flickers, glows and steps the furniture level up or down. Once both sides are
 * on, it walks Repin to the portal tile, plays the closing effects and finally calls
 * LevelManager.nextLevel with to_level and to_door.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DG.Tweening;

public class ApartmentEntrancePortal : MonoBehaviour {

    /// <summary>
    /// Tiles are looked up by name in the current level on the first Update and stay null until
    /// then; portal_tile doubles as the "already looked up" flag.
    /// </summary>
    private Tile portal_tile;
    private Tile repin_portal;
    private Tile object_portal;
    private Tile object_portal_repin;

    /// <summary>
    /// Set only when a side's full lighting chain completes; both being true is what triggers the
    /// final opening in Update.
    /// </summary>
    private bool left_portal_on = false;
    private bool right_portal_on = false;

    /// <summary>
    /// Set as soon as a side starts lighting and cleared when it switches off; Update compares them
    /// with the computed open flags to detect edges.
    /// </summary>
    private bool left_state = false;
    private bool right_state = false;

    public tk2dSpriteAnimator portal_left;
    public tk2dSpriteAnimator portal_right;

    public tk2dSprite left_glow;
    public tk2dSprite right_glow;

    public tk2dSprite left_connection;
    public tk2dSprite right_connection;

    public tk2dSprite left_unlit;
    public tk2dSprite right_unlit;

    public tk2dSprite portal_darkness;

    public List<tk2dSprite> left_sprites = new List<tk2dSprite>();
    public List<tk2dSprite> right_sprites = new List<tk2dSprite>();

    public PortalBall portal_ball_left;
    public PortalBall portal_ball_right;

    public string to_level = string.Empty;
    public string to_door = string.Empty;

    /// <summary>
    /// Seconds added before the final lightning flash and again before the level change, since both
    /// use a zero-distance move as a timer.
    /// </summary>
    public float end_delay = 0f; 

    public List<PortalFurniture> portal_furniture = new List<PortalFurniture>();
    public List<tk2dSpriteAnimator> portal_on_anim = new List<tk2dSpriteAnimator>();

    /// <summary>
    /// Needs at least three entries: 0 and 1 fade in when the portal opens, 0 is the cursor's
    /// target, and 2 blinks during the ending.
    /// </summary>
    public List<tk2dSprite> sunwheel = new List<tk2dSprite>();

    public List<GameObject> over_black_sprites = new List<GameObject>();

    public List<tk2dSprite> on_start_portal = new List<tk2dSprite>();

    public List<Static> static_anim = new List<Static>();

    public string end_callback = string.Empty;
    
    private float left_unlit_counter = 0f;
    private float right_unlit_counter = 0f;

    /// <summary>
    /// True from the moment both sides are on until Repin reaches portal_tile and stands still,
    /// when the ending sequence starts.
    /// </summary>
    private bool open = false;

    /// <summary>
    /// Swaps which animation name and which sprite list each physical side uses, so a mirrored
    /// portal can reuse the same clips.
    /// </summary>
    public bool inverted = false;

    private Tweener unlit_tween;
    private Tweener right_unlit_tween;

    /// <summary>
    /// Assigned to every portal_on_anim animator in Start, so each finished clip replays at a new
    /// random frame rate between the two bounds passed to Random.Range.
    /// </summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> anim_complete;

    void Start() {
        anim_complete = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip) {
            a_clip.fps = UnityEngine.Random.Range(18f, 9f);
            a_animator.Play();
        };

        for(int i = 0; i < portal_on_anim.Count; i++) {
            portal_on_anim[i].AnimationCompleted = anim_complete;
        }
    }

    /// <summary>
    /// Returns true only while at least one side is lit and a BoxCollider2D is attached. Because
    /// &amp;&amp; binds tighter than ||, the test reads as (both sides off) or (no collider).
    /// </summary>
    public bool overlapFurnitures(Vector2 a_point) {
        BoxCollider2D box_collider = GetComponent<BoxCollider2D>();
        if(left_state == false && right_state == false || box_collider == null)
            return false;

        return box_collider.OverlapPoint(a_point);
    }

    /// <summary>
    /// Consumed by the next glowInOut call for that side. That call resets the flag and returns
    /// without starting another pulse, which ends the loop.
    /// </summary>
    private bool turnOffGlowRight = false;
    private bool turnOffGlowLeft = false;

    /// <summary>
    /// The zero relative move lasts end_delay seconds and only serves as a timer. After it, both
    /// portal balls walk and the next level is loaded.
    /// </summary>
    public void fadeDone() {
        transform.DOMove(new Vector3(0f, 0f, 0f), end_delay, false).SetRelative().OnComplete(()=>{
            if(portal_ball_right != null)
                portal_ball_right.walk();
            if(portal_ball_left != null)
                portal_ball_left.walk();

            LevelManager.instance.nextLevel(to_level, to_door, false);
        });
    }

    /// <summary>
    /// Pulses the glow: one 2 s tween towards spriteColor(false), and a second tween delayed by 2 s
    /// back towards spriteColor(true). Its completion calls the method again, so a cycle lasts 4 s
    /// until turnOffGlowRight stops it.
    /// </summary>
    public void glowInOutRight() {
        if(right_glow == null || turnOffGlowRight) {
            turnOffGlowRight = false;
            return;
        }

        DOTween.To(()=> right_glow.color, x=> right_glow.color = x, LevelManager.spriteColor( right_glow, false ), 2f).SetEase(Ease.Linear);
        DOTween.To(()=> right_glow.color, x=> right_glow.color = x, LevelManager.spriteColor( right_glow, true ), 2f).SetEase(Ease.Linear).SetDelay(2f).OnComplete(()=>{
            glowInOutRight();
        });         
    }

    /// <summary>
    /// Left-side twin of glowInOutRight, stopped through turnOffGlowLeft.
    /// </summary>
    public void glowInOutLeft() {
        if(left_glow == null || turnOffGlowLeft) {
            turnOffGlowLeft = false;
            return;
        }

        DOTween.To(()=> left_glow.color, x=> left_glow.color = x, LevelManager.spriteColor( left_glow, false ), 2f).SetEase(Ease.Linear);
        DOTween.To(()=> left_glow.color, x=> left_glow.color = x, LevelManager.spriteColor( left_glow, true ), 2f).SetEase(Ease.Linear).SetDelay(2f).OnComplete(()=>{
            glowInOutLeft();
        }); 
    }

    public void hidePortalBalls() {
        if(portal_ball_left != null)
            portal_ball_left.hide();
        if(portal_ball_right != null)
            portal_ball_right.hide();
    }

    /// <summary>
    /// Counts lit sides: each side's lighting chain increments it and each switch-off decrements
    /// it, giving 0, 1 or 2 with normal toggling.
    /// </summary>
    private int current_furniture_level = 0;

    /// <summary>
    /// Maps 0 to hideAll, 1 to half glow plus half pixel, and 2 to full. Any other value leaves the
    /// furniture unchanged.
    /// </summary>
    public void showFurnitureLevel(int a_level) {        
        if(a_level == 0) {    
            for(int i = 0; i < portal_furniture.Count; i++) {
                portal_furniture[i].hideAll();
            }
        } else if(a_level == 1) {
            for(int i = 0; i < portal_furniture.Count; i++) {
                portal_furniture[i].startHalfGlow();
                portal_furniture[i].startHalfPixel();
            }
        } else if(a_level == 2) {
            for(int i = 0; i < portal_furniture.Count; i++) {
                portal_furniture[i].full();
            }
        }
    }

    /// <summary>
    /// Called through Invoke one second after the portal opens, by which time Repin's updates were
    /// paused in Update. It unpauses them and sends Repin along a path to portal_tile.
    /// </summary>
    public void toPortalTile() {
        Repin.inst.repin_walk.dontUpdate = false;
        LevelManager.instance.walkTo(portal_tile);
        Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
    }

    /// <summary>
    /// Two modes. While open, it waits for Repin to stand on portal_tile. Otherwise, it looks up
    /// tiles, computes each side's open state and reacts to edges.
    /// </summary>
    void Update() {
        if(open) {
            // Arrival counts only once the current animation name no longer contains "Run", so the
            // ending starts after Repin has stopped.
            if(Repin.inst.onTile.index == portal_tile.index &&
                !Repin.inst.repin_walk.m_repin_animation.currentAnimation().Contains("Run")) {
                // The cursor-flight part needs portal_ball_left. Without it, only the sunwheel and
                // fade timing below run.
                if(portal_ball_left != null) {
                    LevelManager.instance.cursor_is_locked = true;
                    LevelManager.instance.m_cursor.isLocked = true;
                    LevelManager.instance.m_cursor.gameObject.transform.parent = null; 
                    // The cursor is locked and unparented, then flies to sunwheel[0]. Its callback
                    // fades Repin's sprite, stops the cursor, fires end_callback if set, and after
                    // end_delay triggers the lightning flash.
                    float wait_time = LevelManager.instance.m_cursor.toPosition(sunwheel[0].transform.position, delegate {
                        DOTween.To(()=> Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color, 
                                    x=> Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color = x, 
                            LevelManager.spriteColor( Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite, true ), 2f).SetEase(Ease.Linear);                      
                        portal_ball_left.walker.start_automatic = false;
                        LevelManager.instance.m_cursor.Stop();
                        if(end_callback != string.Empty)
                            Repin.inst.repin_walk.m_repin_path.doCallback("callback:" + end_callback);
                        portal_ball_left.transform.DOMove(new Vector3(0f, 0f, 0f), end_delay, false).SetRelative().OnComplete(()=>{
                            LevelManager.instance.lightningFlash(1f, 1f, true);
                        });
                    });
                }

                {     
                    // Timeline from arrival: sunwheel[2] dims over 0.25 s from 3 s (hiding the
                    // balls as it starts) and returns over 0.25 s from 4.25 s. At 4.5 s the
                    // electricity loop fades. At 6 s fadeDone runs, so with end_delay 2 the level
                    // changes at 8 s.
                    tk2dSprite sprt = sunwheel[2];      
                    DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor( sprt, false ), 0.25f).SetEase(Ease.Linear).SetDelay(3f).OnStart(()=>{
                        hidePortalBalls();
                    });
                    DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor( sprt, true ), 0.25f).SetEase(Ease.Linear).SetDelay(4.25f).OnComplete(()=>{
                        LevelManager.instance.fadeOutAllOfSound("ElectricityLoop", 0.5f);
                    });    
                           
                    // A zero relative Z move used as a 6 second timer.
                    transform.DOLocalMoveZ(0f, 6f, false).SetRelative().OnComplete(()=>{
                        fadeDone();
                    });
                    
                    // Deactivating the object stops Update, so this ending runs once. Repin is
                    // idled and its updates paused so it stays put.
                    open = false;
                    gameObject.SetActive(false);
                    Repin.inst.repin_walk.m_repin_path.setIdle();
                    Repin.inst.repin_walk.dontUpdate = true;
                }
            }
        } else {
            // The first pass after the level is available only fetches the tiles, so the open
            // logic starts on the following frame.
            if(portal_tile == null) {
                portal_tile = LevelManager.instance.getCurrentLevel().tileFromName("portal");
                repin_portal = LevelManager.instance.getCurrentLevel().tileFromName("repinPortal");
                object_portal = LevelManager.instance.getCurrentLevel().tileFromName("block_portal");
                object_portal_repin = LevelManager.instance.getCurrentLevel().tileFromName("repinPortalObject");
            } else {
                bool left_open = false;
                bool right_open = false;

                
                // The right side is open while something is stuck to the block tile, or while
                // Repin stands on the object-portal tile if one exists.
                if(object_portal.stuckTo != null ||
                    (object_portal_repin != null && Repin.inst.onTile.index == object_portal_repin.index)) {
                    right_open = true;
                }           
                

                // Left opens when Repin is on its tile, except while Repin is still running and
                // the right side is open. With the right side closed, it opens even mid-run.
                if(Repin.inst.onTile.index == repin_portal.index) {
                    if(!Repin.inst.repin_walk.m_repin_animation.currentAnimation().Contains("Run") || !right_open) {
                        left_open = true;
                    }
                }
                
                // An idling Repin whose target is a portal tile marked as target loses that
                // target, so it doesn't walk on from the portal.
                if(Repin.inst.repin_walk.m_repin_animation.isIdling() && Repin.inst.target != null) {
                    if(Repin.inst.onTile.tile_data.target) {
                        if(Repin.inst.onTile.index == repin_portal.index ||
                            (object_portal_repin != null && Repin.inst.onTile.index == object_portal_repin.index)) {
                            Repin.inst.target = null;
                        }
                    }
                }

                // Reached on the first frame both lighting chains have finished. The rest of this
                // frame's checks are skipped through the return below.
                if (left_portal_on && right_portal_on) {
                    LevelManager.instance.playSound("ElectricityStart");
                
                    Bell.canCallRepin = false;

                    LevelManager.instance.cancelBlock();
                    Block.canUseBlock = false;

                    open = true;

                    // Repin is idled and paused now, and released one second later by
                    // toPortalTile. Bell calls and block use are disabled for the rest of the
                    // level.
                    Invoke("toPortalTile", 1f);
                    Repin.inst.repin_walk.m_repin_path.setIdle();
                    Repin.inst.repin_walk.dontUpdate = true;
                        
                    // sunwheel[0] starts fading at once and sunwheel[1] after a one second delay.
                    for(int i = 0; i < 2; i++) {
                        tk2dSprite sprt = sunwheel[i];
                        DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor( sprt, false ), 1f).SetEase(Ease.Linear).SetDelay(i*1f);
                    }

                    if(portal_darkness != null) {
                        DOTween.To(()=> portal_darkness.color, x=> portal_darkness.color = x, new Color(1.0f, 1.0f, 1.0f, 0.5f), 1f).SetEase(Ease.Linear);
                    }

                    foreach(PortalFurniture furniture in portal_furniture) {
                        if(furniture.canAnimate) {
                            furniture.startAnimation();
                        }
                    }

                    foreach(Static stat in static_anim) {
                        stat.move();
                    }

                    for(int i = 0; i < on_start_portal.Count; i++) {
                        tk2dSprite sprt = on_start_portal[i];
                        DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor( sprt, false ), 1f).SetEase(Ease.Linear);   
                    }

                    // Layers the sprites in list order, 10 units apart. For 3 sprites, z is -1530,
                    // -1520 and -1510. Blocks follow at -1580 and Repin at -1900.
                    for(int i = 0; i < over_black_sprites.Count; i++) {
                       float z_pos = -1500f - ((10f * over_black_sprites.Count) - (i * 10f));
                       over_black_sprites[i].transform.position = new Vector3(over_black_sprites[i].transform.position.x, 
                                                                              over_black_sprites[i].transform.position.y,
                                                                              z_pos);
                    }

                    for(int i = 0; i < LevelManager.instance.m_blocks.Count; i++) {
                        LevelManager.instance.m_blocks[i].transform.position =  new Vector3(LevelManager.instance.m_blocks[i].transform.position.x, 
                                                                                LevelManager.instance.m_blocks[i].transform.position.y,
                                                                                -1580f);
                    }
                    Repin.inst.repin_walk.gameObject.transform.position = new Vector3(Repin.inst.repin_walk.gameObject.transform.position.x,
                                                                                      Repin.inst.repin_walk.gameObject.transform.position.y,
                                                                                      -1900f);

                    return;
                }

                // With inverted set, the physical left side plays the right clips and vice versa.
                // The "_back" variants used on switch-off follow the same names.
                string portal_left_anim = inverted ? "portal_right" : "portal_left";
                string portal_right_anim = inverted ? "portal_left" : "portal_right";

                // Rising edge of the left side. Repin's walk is paused only when nothing is stuck
                // to the block, so a push in progress isn't interrupted.
                if(left_open && !left_state) {
                    if(Repin.inst.onTile.tile_data.target) {
                        Repin.inst.target = null;
                    }
                    if(object_portal.stuckTo == null) {
                        Repin.inst.repin_walk.dontUpdate = true;
                        Repin.inst.shouldStop = true;
                    }
                    LevelManager.instance.playSound("ElectricityStart");
                    // A zero-distance relative move used as a one second timer. Its OnUpdate sets
                    // the unlit sprite to a random alpha at most about every 0.05 s, which makes
                    // the flicker.
                    unlit_tween = left_unlit.transform.DOLocalMoveY(0f, 1f, false).SetRelative(true).OnUpdate(delegate() {
                                if((left_unlit_counter += Time.deltaTime) > 0.05f) {
                                    left_unlit_counter = 0f;
                                    left_unlit.color = new Color(1.0f, 1.0f, 1.0f, UnityEngine.Random.Range(0f, 1f));
                                }
                            }).OnComplete(delegate() {
                            glowInOutLeft();
                            left_unlit.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                            DOTween.To(()=> left_connection.color, x=> left_connection.color = x, LevelManager.spriteColor( left_connection, false ), 0.5f).SetEase(Ease.Linear)
                            .OnComplete(delegate() {
                                LevelManager.instance.playSound("ElectricityLoop");
                                // Another 0.5 s zero move as a timer. When it ends, Repin's
                                // updates resume and the left on flag takes the current
                                // left_state.
                                left_unlit.transform.DOLocalMoveY(0f, 0.5f, false).SetRelative(true).OnComplete(delegate() {
                                                Repin.inst.repin_walk.dontUpdate = false;
                                                left_portal_on = left_state;
                                                // Repin resumes either towards its target or through
                                                // handleBasic. If either returns true, it goes into
                                                // the traverse state.
                                                if(LevelManager.instance.walkTo(Repin.inst.target, true, null) || 
                                                    Repin.inst.repin_walk.m_repin_path.handleBasic(true, true)) {
                                                    Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                                                } 
                                            });
                                // Lighting the left side activates the right portal ball, and the
                                // right side likewise activates the left ball.
                                if(portal_ball_right != null) {
                                    portal_ball_right.activate();
                                }
                                portal_left.Play(portal_left_anim);
                                // The pre-increment passes the new count, so the first side lit
                                // shows level 1 and the second shows level 2.
                                showFurnitureLevel(++current_furniture_level);
                                
                                foreach(tk2dSprite sprite in (inverted ? right_sprites : left_sprites)) {
                                    sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                                }

                            });
                        })
                    ;
                    left_state = true;
                } else if(!left_open && left_state) {
                    // Falling edge: the glow loop stops at its next call, the flicker is killed,
                    // and the connection and unlit sprites tween back over one second.
                    turnOffGlowLeft = true;

                    // unlit_tween holds only this side's flicker tween.
                    if(unlit_tween != null)
                        unlit_tween.Kill();

                    if(portal_ball_right != null) {
                        portal_ball_right.stopMove = true;
                    }
                    
                    DOTween.To(()=> left_connection.color, x=> left_connection.color = x, LevelManager.spriteColor( left_connection, true ), 1f).SetEase(Ease.Linear);
                    DOTween.To(()=> left_unlit.color, x=> left_unlit.color = x, 
                                new Color(1.0f, 1.0f, 1.0f, 1.0f), 1f).SetEase(Ease.Linear);

                    portal_left.Play(portal_left_anim + "_back");
                    // Mirrors the increment above, so turning one of two lit sides off drops the
                    // furniture to level 1.
                    showFurnitureLevel(--current_furniture_level);
                    foreach(tk2dSprite sprite in (inverted ? right_sprites : left_sprites)) {
                        sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    }
                    // Both flags are cleared together. A pending callback from this side reads
                    // left_state, so it leaves left_portal_on off.
                    left_state = left_portal_on = false;
                    LevelManager.instance.playSound("ElectricityEnd");
                    LevelManager.instance.stopAllOfSound("ElectricityLoop");

                }

                // Same as the left chain, with a faster 0.2 s connection fade, and the unlit
                // sprite is cleared right after that fade starts.
                if(right_open && !right_state) { //start right
                    LevelManager.instance.playSound("ElectricityStart");
                    if(Repin.inst.onTile.tile_data.target) {
                        Repin.inst.target = null;
                    }
                    if(object_portal.stuckTo == null) {
                        Repin.inst.repin_walk.dontUpdate = true;
                        Repin.inst.shouldStop = true;
                    }

                    right_unlit_tween = right_unlit.transform.DOLocalMoveY(0f, 1f, false).SetRelative(true).OnUpdate(delegate() {
                                if((right_unlit_counter += Time.deltaTime) > 0.05f) {
                                    right_unlit_counter = 0f;
                                    right_unlit.color = new Color(1.0f, 1.0f, 1.0f, UnityEngine.Random.Range(0f, 1f));
                                }
                            }).OnComplete(delegate() {
                            glowInOutRight();
                            DOTween.To(()=> right_connection.color, x=> right_connection.color = x, LevelManager.spriteColor( right_connection, false ), 0.2f).SetEase(Ease.Linear)
                            .OnComplete(delegate() {
                                LevelManager.instance.playSound("ElectricityLoop");
                                right_unlit.transform.DOLocalMoveY(0f, 0.5f, false).SetRelative(true).OnComplete(delegate() {
                                            Repin.inst.repin_walk.dontUpdate = false;
                                            right_portal_on = right_state;
                                            // Repin resumes with traverse only if no bell call was
                                            // handled and handleBasic returns true.
                                            if(!Repin.inst.repin_walk.m_repin_path.handleBellCall() && 
                                                Repin.inst.repin_walk.m_repin_path.handleBasic(true, true)) {
                                                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                                            }
                                        });
                                if(portal_ball_left != null) {
                                    portal_ball_left.activate();
                                }
                                portal_right.Play(portal_right_anim);  
                                showFurnitureLevel(++current_furniture_level);
                                foreach(tk2dSprite sprite in (inverted ? left_sprites : right_sprites)) {
                                    sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                                }

                            });
                            right_unlit.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

                        })
                    ;    
                    // right_state becomes true here, at the moment the right side starts
                    // lighting. Each side's on flag is set only at the end of its sequence.
                    right_state = true;
                } else if(!right_open && right_state) {
                    // Switching off either side stops every ElectricityLoop sound, including one
                    // started by the other side.
                    LevelManager.instance.playSound("ElectricityEnd");
                    LevelManager.instance.stopAllOfSound("ElectricityLoop");
                    turnOffGlowRight = true;
                    if(right_unlit_tween != null)
                        right_unlit_tween.Kill();

                    if(portal_ball_left != null) {
                        portal_ball_left.stopMove = true;
                    }                
                    DOTween.To(()=> right_connection.color, x=> right_connection.color = x, LevelManager.spriteColor( right_connection, true ), 1f).SetEase(Ease.Linear);
                    DOTween.To(()=> right_unlit.color, x=> right_unlit.color = x, 
                                new Color(1.0f, 1.0f, 1.0f, 1.0f), 1f).SetEase(Ease.Linear);
                    
                    portal_right.Play(portal_right_anim + "_back");
                    // Decrements like the left switch-off. The sprite list is chosen through
                    // inverted, so the sprites on this side go transparent.
                    showFurnitureLevel(--current_furniture_level);
                    foreach(tk2dSprite sprite in (inverted ? left_sprites : right_sprites)) {
                        sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    }
                    right_state = right_portal_on = false;
                }
            }
        }
    }
}

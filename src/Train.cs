/*
 * Moves a vehicle one grid tile at a time across the level while it carries the RepinWalk walker.
 * Start registers the vehicle with LevelManager, or hides it when repin_start_tile does not match
 * the level's start tile. lockRepin parents the walker and clears locked, after which Update turns
 * input into activate and moveTrain calls. The input form of moveTrain turns stick, arrow keys or
 * gaze into a direction string and calls the stepping form, which checks the target tile, couples
 * or pushes a linked vehicle and tweens the move. endTrainMove then reads input again to chain the
 * next step or, when none follows, enables the tile beneath and routes the walker onward through
 * unlockRepin. The fields selected, isMoving, cooldown, auto_move and canConnect are shared by
 * these calls and decide which step may run each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Extends MoveAble, whose interactive_point is used here both for the interaction registration in
/// Start and for the cursor snap in endTrainMove.
/// </summary>
public class Train : MoveAble
{
    /// <summary>
    /// Names of base_layer tiles that setUppertile and endTrainMove leave disabled when the train
    /// stops on them. The match is on the exact tile name.
    /// </summary>
    public List<string> ignoreUpperTiles = new List<string>();

    /// <summary>
    /// A broken train skips the highlight and interaction setup in Start, is never activated by
    /// Update and never steps from there. It still resolves its start tile and depth.
    /// </summary>
    public bool broken = false;
    public bool inActive = false;
    public bool cancelRepinStartDelay = false;
    /// <summary>
    /// Starts true, so Update ignores activation. lockRepin sets it false once the walker is
    /// aboard, and unlockRepin sets it back, which also makes a second unlockRepin do nothing.
    /// </summary>
    public bool locked = true;
    /// <summary>
    /// Flipped by every activate call. The stepping moveTrain refuses a non-pushed step of an
    /// unbroken train unless this is true.
    /// </summary>
    private bool selected;
    /// <summary>
    /// Once this is false, Update adds frame time to can_update_light_timer and sets it back to
    /// true after more than can_update_light_cap (0.2 s).
    /// </summary>
    private bool can_update_light = true;
    private float can_update_light_cap = 0.2f;
    private float can_update_light_timer;
    /// <summary>
    /// The train most recently selected through activate, shared by all instances and set back to
    /// null when that train is deselected.
    /// </summary>
    public static Train current = null;
    /// <summary>
    /// Tile the train occupies on its own layer. The stepping moveTrain replaces it before the move
    /// tween starts, so during a tween it already names the destination.
    /// </summary>
    public Tile current_tile;
    public HighlightInterface highlightInterface;
    public tk2dSprite highlight_sprite;
    private DG.Tweening.Tweener light_tweener;
    public List<tk2dSprite> foam = new List<tk2dSprite>();
    public List<tk2dSpriteAnimator> move_feedback = new List<tk2dSpriteAnimator>();
    public string camera_bounds = string.Empty;
    public string start_tile_name = "trainStart";
    /// <summary>
    /// The base_layer tile under the stopped train that has been enabled for walking. A step
    /// disables and clears it, and closestTrainTile and endTrainMove read it across all registered
    /// trains.
    /// </summary>
    public Tile m_upper_tile;
    /// <summary>
    /// When set, the train exists only in a level whose start tile has this name, and Start
    /// deactivates the object in any other level.
    /// </summary>
    public string repin_start_tile = string.Empty;
    private bool isMoving;
    public string train_layer = "trainLayer";
    public Light train_light = null;
    public List<tk2dSprite> darkness = new List<tk2dSprite>();
    public bool vertical = false;
    public List<SplineWalker> splines_after_crash = new List<SplineWalker>();
    /// <summary>
    /// Walker handed over in lockRepin. It stays assigned after unlockRepin, so endTrainMove can
    /// still reach its path.
    /// </summary>
    private RepinWalk repin_walk;
    private CircleCollider2D circle_collider;
    public bool onWall = false;
    /// <summary>
    /// Direction that repeats without fresh input. The input form of moveTrain sets it on gamepad,
    /// and the stepping form sets it after an eyetracker step. It is cleared when a step is
    /// blocked, when a coupling changes, when the stick leaves the dead zone or when the train is
    /// deselected.
    /// </summary>
    private string auto_move = string.Empty;
    /// <summary>
    /// Last chosen direction. It sets the vert move speed, the wind-tree bending, the coupling
    /// direction checks and the eyetracker sprite exception.
    /// </summary>
    private string direction = string.Empty;
    public string music_on_start = string.Empty;
    /// <summary>
    /// Train coupled to this one. While it is set, each own step first pushes it the same way, and
    /// the coupling breaks when that push fails.
    /// </summary>
    private Train connected_train;
    /// <summary>
    /// On selection, activate adjusts the centres of the past list by default and restarts both
    /// lists with hideAndStart. On deselection the past list is force-updated with its DisableLayer
    /// unlocked, and the other list is stopped with its DisableLayer locked. The flipTrainDataStart
    /// and flipTrainDataEnd tile messages swap the two roles.
    /// </summary>
    public List<string> activateAlphaOnDistance = new List<string>();
    public List<string> past_activateAlphaOnDistance = new List<string>();
    public string activateLayer = string.Empty;
    public string past_activateLayer = string.Empty;
    /// <summary>
    /// Added to a tile's z_value whenever the train's depth is set, both in Start and on each step.
    /// </summary>
    public float z_mod = 0f;
    public bool override_fg = true;
    /// <summary>
    /// When false, Start keeps the placed z of a working train instead of taking the start tile's
    /// depth. Broken trains get the tile depth regardless.
    /// </summary>
    public bool setZOnStart = true;

    /// <summary>
    /// Set by doCooldown and cleared when its colour tween finishes. Update does not start a step
    /// while it is true.
    /// </summary>
    private bool cooldown = false;

    public tk2dSprite highlight;

    /// <summary>
    /// Camera follow tween started by an activation that has a transition. Update returns at once
    /// while it plays.
    /// </summary>
    private DG.Tweening.Tweener start_tween;
    /// <summary>
    /// Gaze target from the previous eyetracker frame. A dwell only builds up while the current
    /// target matches it.
    /// </summary>
    public string last_dir = string.Empty;

    public tk2dSprite shadow;

    public GameObject darkness_overlay;

    /// <summary>
    /// Once fadeInShadowPerm sets this, the fadeInShadow and fadeOutShadow tile messages no longer
    /// change the shadow.
    /// </summary>
    private bool shadowIsPerm = false;

    public tk2dSprite canBeActivatedSprite;

    public tk2dSprite left_fg;
    public tk2dSprite right_fg;

    /// <summary>
    /// False right after a coupling breaks. Update restores it after 1.5 s. A step restores it
    /// early after 0.5 s when heading a different way from disconnectDirection. Releasing the stick
    /// or using gaze restores it at once.
    /// </summary>
    public bool canConnect = true;
    public float canConnectCounter;
    public bool hasMovedSinceConnect;
    /// <summary>
    /// Direction of the step that coupled a train. Every call of the stepping moveTrain clears it
    /// first.
    /// </summary>
    public string connectDirection = string.Empty;
    /// <summary>
    /// Direction recorded when coupling. An early reconnect is refused while the train still heads
    /// this way.
    /// </summary>
    public string disconnectDirection = string.Empty;
    /// <summary>
    /// Set when a step ends on a goal tile. From then on Update returns immediately.
    /// </summary>
    private bool atGoal = false;

    /// <summary>
    /// Seconds the gaze has stayed on one direction sprite. Reaching 0.75 s triggers a step.
    /// </summary>
    public float eyetracker_counter = 0f;
    
    /// <summary>
    /// Registers the train or hides it, places it at its start tile's depth, and enables the
    /// walkable tile beneath it.
    /// </summary>
    void Start()
    {
        // The train is live only in a level whose start tile name matches repin_start_tile, or in
        // any level when that field is empty.
        if (repin_start_tile == string.Empty || repin_start_tile == LevelManager.instance.getCurrentLevel().getStartTile().tile_data.name)
        {
            LevelManager.instance.m_trains.Add(this);

            if (!broken)
            {
                // Needs Repin.inst and its repin_walk to exist by the time this Start runs.
                if (cancelRepinStartDelay)
                {
                    Repin.inst.repin_walk.startDelay = 0f;
                }

                gameObject.AddComponent<HighlightableObject>();

                highlightInterface = gameObject.AddComponent<HighlightInterface>();
                // The highlight sprite is registered with the value 0.25 on the newly added
                // HighlightInterface, which Update later reads for isHighlighted and
                // auto-activation.
                highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(this.highlight_sprite, 0.25f));

                // Registers interactive_point with the value 220 in the level's interact list.
                LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(interactive_point, 220f), this.gameObject);

                // The start tile must exist on train_layer. Otherwise current_tile stays null and
                // the depth assignment further down fails.
                current_tile = LevelManager.instance.getCurrentLevel().tileFromName(start_tile_name, train_layer);

                // Every tile named trainOn in the level is disabled while a working train is
                // present.
                List<Tile> on_falses = LevelManager.instance.getCurrentLevel().tilesFromName("trainOn");

                foreach (Tile tile in on_falses)
                {
                    tile.DISABLED = true;
                }
            }
            else
            {
                // Broken trains are placed at the start tile's depth unconditionally, so
                // setZOnStart cannot keep their placed z.
                current_tile = LevelManager.instance.getCurrentLevel().tileFromName(start_tile_name, train_layer);
                transform.position = new Vector3(transform.position.x, transform.position.y, current_tile.z_value + z_mod);
            }

            if (foam.Count > 0)
            {
                // A localScale.x of -1 mirrors the train, so the first four foam sprites are
                // renamed to keep showFoam's name checks matching screen directions. This needs at
                // least four foam entries.
                if (transform.localScale.x == -1)
                {
                    foam[0].name = "UpRight";
                    foam[1].name = "UpLeft";
                    foam[2].name = "DownLeft";
                    foam[3].name = "DownRight";
                }
            }

            // Enables the base_layer tile under the start position, records it as m_upper_tile and
            // clears isMoving.
            setUppertile();

            this.circle_collider = this.GetComponent<CircleCollider2D>();

            // With setZOnStart false the current z is kept as it is.
            transform.position = new Vector3(transform.position.x, transform.position.y, setZOnStart == true ? current_tile.z_value + z_mod : this.transform.position.z);

            // Foreground pieces are placed one z unit below the train, and only when override_fg
            // allows it.
            if (left_fg != null && override_fg == true)
            {
                left_fg.transform.position = new Vector3(left_fg.transform.position.x, left_fg.transform.position.y, transform.position.z - 1f);
            }

            if (right_fg != null && override_fg == true)
            {
                right_fg.transform.position = new Vector3(right_fg.transform.position.x, right_fg.transform.position.y, transform.position.z - 1f);
            }
        }   
        else
        {
            // Trains that do not belong to this level's start are switched off entirely and never
            // reach Update.
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the highlight sprite over 0.5 s. spriteColor receives the inverse of a_show, the same
    /// flag the other fades here pass when hiding.
    /// </summary>
    public void showHighlight(bool a_show)
    {
        if (a_show)
        {
            DG.Tweening.DOTween.To(() => this.highlight.color, x => this.highlight.color = x, LevelManager.spriteColor(highlight, false), 0.5f).SetEase(DG.Tweening.Ease.Linear);
        }
        else
        {
            DG.Tweening.DOTween.To(() => this.highlight.color, x => this.highlight.color = x, LevelManager.spriteColor(highlight, true), 0.5f).SetEase(DG.Tweening.Ease.Linear);
        }
    }

    /// <summary>
    /// Returns the upper tile of the registered train with the smallest non-zero lengthToTile, or
    /// null when none has one. Ties keep the earlier train in m_trains. For example, lengths 0, 5
    /// and 3 select the third train.
    /// </summary>
    public static Tile closestTrainTile()
    {
        Tile closest_tile = null;
        int closest_dist = 0;
        for (int i = 0; i < LevelManager.instance.m_trains.Count; i++)
        {
            Tile upper_train_tile = LevelManager.instance.m_trains[i].m_upper_tile;
            if (upper_train_tile != null)
            {
                int dist = LevelManager.instance.getCurrentLevel().lengthToTile(upper_train_tile);

                // A length of 0 is skipped, so that tile never counts as the closest.
                if (dist != 0)
                {
                    if (closest_tile == null || dist < closest_dist)
                    {
                        // Runs once for each new best candidate found, not once per call.
                        Repin.inst.repin_walk.m_repin_path.resetTraverseData();

                        closest_tile = upper_train_tile;
                        closest_dist = dist;
                    }
                }
            }
        }

        return closest_tile;
    }

    /// <summary>
    /// Puts the walker aboard. It stops the walker's own updates, clears locked so Update accepts
    /// activation, draws it one z unit in front and parents it so it rides with the train.
    /// unlockRepin undoes each of these steps.
    /// </summary>
    public void lockRepin(RepinWalk a_repin)
    {
        repin_walk = a_repin;
        a_repin.dontUpdate = true;
        locked = false;
        a_repin.transform.position = new Vector3(a_repin.transform.position.x, a_repin.transform.position.y, transform.position.z - 1f);
        ((Component)a_repin).transform.parent = transform;

        if (canBeActivatedSprite != null)
        {
            // The can-be-activated sprite fades to opaque white over 0.5 s, and unlockRepin fades
            // it back to transparent.
            DG.Tweening.DOTween.To(() => this.canBeActivatedSprite.color, x => this.canBeActivatedSprite.color = x, new Color(1f, 1f, 1f, 1f), 0.5f).SetEase(DG.Tweening.Ease.Linear);
        }
    }

    /// <summary>
    /// Shakes the train, then asks the walker path handleBasic. If that succeeds, the walker starts
    /// traversing and a sound follows 0.3 s later.
    /// </summary>
    public void rumble()
    {
        LevelManager.instance.playSound("elevator_down_start");
        // The -2° tilt begins after 0.25 s and takes 0.2 s.
        this.transform.DOLocalRotate(new Vector3(0f, 0f, -2f), 0.2f).SetEase(DG.Tweening.Ease.Linear).SetDelay(0.25f);
        // A relative move by zero over 1 s works only as a timer before the path check.
        this.transform.DOMove(new Vector3(0f, 0f, 0f), 1f).SetRelative(true).OnComplete(() =>
        {
            if (Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
            {
                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);

                this.transform.DOMove(new Vector3(0f, 0f, 0f), 0.3f).SetRelative(true).OnComplete(() =>
                {
                    LevelManager.instance.playSound("elevator_metal_swoop");
                });
            }
        });
    }

    /// <summary>
    /// Chains tilt, drops and waits, then sets every spline walker in splines_after_crash to start
    /// automatically. The timings add up to 0.2 + (1 + 0.2) + (1 + 1) + 0.4 = 3.8 s before the
    /// splines start.
    /// </summary>
    public void crash()
    {
        this.transform.DOLocalRotate(new Vector3(0f, 0f, -20f), 0.2f).SetEase(DG.Tweening.Ease.Linear).OnComplete(() =>
        {
            LevelManager.instance.playSound("elevator_metal_clunk");
            this.transform.DOLocalMoveY(-1f, 0.2f).SetDelay(1f).SetEase(DG.Tweening.Ease.Linear).SetRelative(true).OnStart(() =>
            {
            }).OnComplete(() =>
            {
                LevelManager.instance.playSound("elevator_metal_clunk_low");
                LevelManager.instance.playSound("elevator_lada_crystal_fill_upp");
                // The zero-distance relative move with a 1 s delay is another pure wait that ends
                // with the swoop sound.
                this.transform.DOMove(new Vector3(0f, 0f, 0f), 1f).SetRelative(true).SetDelay(1f).OnStart(() =>
                {
                    LevelManager.instance.playSound("elevator_metal_swoop");
                }).OnComplete(() =>
                {
                    // The final 4-unit drop uses InSine easing, so it speeds up over its 0.4 s.
                    this.transform.DOLocalMoveY(-4f, 0.4f).SetRelative(true).SetEase(DG.Tweening.Ease.InSine).OnStart(() =>
                    {
                        LevelManager.instance.playSound("elevator_going_down");
                    }).OnComplete(() =>
                    {
                        foreach (SplineWalker sw in splines_after_crash)
                        {
                            sw.start_automatic = true;
                        }
                    });
                });
            });
        });
    }

    /// <summary>
    /// True when a_gameobj is this object or a descendant that carries a tk2dSprite, matched by
    /// instance id. Descendants without that component are never matched.
    /// </summary>
    public bool isFamily(GameObject a_gameobj)
    {
        tk2dSprite[] all_children = this.gameObject.GetComponentsInChildren<tk2dSprite>();

        for (int i = 0; i < all_children.Length; i++)
        {
            if (all_children[i].gameObject.GetInstanceID() == a_gameobj.GetInstanceID())
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Toggles selection. Selecting hands input, camera and darkness to this train, and deselecting
    /// returns them. It is called from Update, unlockRepin and endTrainMove, and each call reverses
    /// the previous one.
    /// </summary>
    public void activate(bool a_cam_transition = true)
    {
        selected = !selected;

        if (selected == true)
        {
            // Child AlphaOnDistance components track distance only while the train is selected.
            // Deselection stops them again with showAndStop.
            AlphaOnDistance[] all_aod = this.GetComponentsInChildren<AlphaOnDistance>();

            foreach (AlphaOnDistance aod in all_aod)
            {
                aod.shouldUpdate = true;
            }

            // The highlight is switched off and blocked, so a driven train cannot be highlighted.
            highlightInterface.off(false);
            highlightInterface.resetAutoHighlight();
            highlightInterface.canHighlight = false;
            
            current = this;
            // The start music plays only on the first selection, because the field is emptied
            // after the track is queued.
            if (music_on_start != string.Empty)
            {
                LevelManager.instance.playSound(music_on_start);
                LevelManager.instance.m_background_music.Add(music_on_start);

                this.music_on_start = string.Empty;
            }

            // Darkness falls only with an overlay and when the current tile's message lacks
            // tmpIsland. flipTrainDataStart swaps which id list gets its centres adjusted.
            if (this.darkness_overlay != null && current_tile.tile_data.message.Contains("tmpIsland") == false)
            {
                bool flipData = false;
                if (current_tile.tile_data.message.Contains("flipTrainDataStart") == true)
                {
                    flipData = true;
                }

                tk2dSprite[] darkness_sprites = darkness_overlay.GetComponentsInChildren<tk2dSprite>();

                for (int i = 0; i < darkness_sprites.Length; i++)
                {
                    tk2dSprite sprt = darkness_sprites[i];
                    // Only the first overlay sprite's tween carries the completion work, so the
                    // layer change and the AlphaOnDistance restarts run once, after 0.5 s.
                    if (i == 0)
                    {
                        // Each overlay sprite keeps its RGB and takes the alpha that rgbToColor
                        // gives for 245.
                        DG.Tweening.DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, LevelManager.rgbToColor(0f, 0f, 0f, 245f).a), 0.5f).SetEase(DG.Tweening.Ease.Linear).OnComplete(() =>
                        {
                            DisableLayer.changeToLayer(this.activateLayer);

                            List<string> list_to_use = flipData == false ? this.past_activateAlphaOnDistance : this.activateAlphaOnDistance;

                            foreach (string aod_id_to_show in list_to_use)
                            {
                                foreach (AlphaOnDistance aod in AlphaOnDistance.all_aod)
                                {
                                    if (aod.id == aod_id_to_show)
                                    {
                                        // An entry centred on another object gets that centre
                                        // moved to to_object. An entry that is its own centre and
                                        // is not part of this train switches to alt_center when
                                        // one exists.
                                        if (aod.center != null && aod.gameObject.GetInstanceID() != aod.center.gameObject.GetInstanceID())
                                        {
                                            aod.center.transform.position = aod.to_object.transform.position;
                                        }
                                        else if (aod.center != null && aod.gameObject.GetInstanceID() == aod.center.gameObject.GetInstanceID() && !this.isFamily(aod.gameObject))
                                        {
                                            aod.center = aod.alt_center != null ? aod.alt_center : aod.center;

                                            // -1 marks no alternative distance, and any larger
                                            // value replaces the current one.
                                            if (aod.no_alpha_distance_above_alt > -1f)
                                            {
                                                aod.no_alpha_distance_above = aod.no_alpha_distance_above_alt;
                                            }

                                            if (aod.no_alpha_distance_below_alt > -1f)
                                            {
                                                aod.no_alpha_distance_below = aod.no_alpha_distance_below_alt;
                                            }
                                        }

                                        aod.hideAndStart(true);
                                    }
                                }
                            }

                            // Ids in activateAlphaOnDistance are always restarted, whichever list
                            // the loop above used.
                            foreach (string aod_id_to_hide in this.activateAlphaOnDistance)
                            {
                                foreach (AlphaOnDistance aod in AlphaOnDistance.all_aod)
                                {
                                    if (aod.id == aod_id_to_hide)
                                    {
                                        aod.hideAndStart(true);
                                    }
                                }
                            }

                            DisableLayer.fadeInLayer(this.activateLayer);
                        });
                    }
                    else
                    {
                        DG.Tweening.DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, LevelManager.rgbToColor(0f, 0f, 0f, 245f).a), 0.5f).SetEase(DG.Tweening.Ease.Linear);
                    }
                }
            }
            else if (current_tile.tile_data.message.Contains("tmpIsland") == true)
            {
                // On tmpIsland tiles no darkness fades in. Instead, the global AlphaOnDistance
                // update flag is switched back on.
                AlphaOnDistance.dontUpdate = false;
            }

            showHighlight(true);

            // The train's own camera_bounds apply only when the tile message is empty or dock. Any
            // other message is split on colons and each part faded in, so a:b activates a and then
            // b.
            if (this.camera_bounds != string.Empty && (current_tile.tile_data.message == string.Empty || current_tile.tile_data.message == "dock"))
            {
                LevelManager.instance.activateFade(this.camera_bounds);
            }
            else if (current_tile.tile_data.message != string.Empty)
            {
                string[] cam_bounds = current_tile.tile_data.message.Split(new[] { ':' });
                for (int i = 0; i < cam_bounds.Length; i++)
                {
                    LevelManager.instance.activateFade(cam_bounds[i]);
                }
            }

            // The cursor's active particle effect stops while the train is driven.
            LevelManager.instance.m_cursor.activePS().Stop();

            // With a transition, start_tween keeps Update idle until the camera reaches the train.
            // Without one, the camera jumps there and is corrected at once.
            if (a_cam_transition == true)
            {
                start_tween = LevelManager.instance.camera().followObject(this.gameObject, false, 1f);
                LevelManager.instance.camera().shouldFollow = false;
            }
            else
            {
                LevelManager.instance.camera().transform.position = new Vector3(this.transform.position.x, this.transform.position.y, LevelManager.instance.camera().transform.position.z);
                LevelManager.instance.camera().correctCameraPosition();
                LevelManager.instance.camera().m_follow_object = this.gameObject;
                LevelManager.instance.camera().shouldFollow = false;
            }

            // Repin.inst.moveAble points at this train until deselection sets it back to null.
            Repin.inst.moveAble = this;

            if (LevelManager.instance.hasEyetracker == true)
            {
                showAllDirectionSprites(true);
            }
        }
        else
        {
            // Deselection mirrors the selection above, in reverse.
            current = null;

            showHighlight(false);

            highlightInterface.canHighlight = true;

            // The cursor effect resumes only without an eyetracker.
            if (LevelManager.instance.hasEyetracker == false)
            {
                LevelManager.instance.m_cursor.PlayActive();
            }

            // Lighting is restored only when activateLayer is set and the tile is not tmpIsland.
            // flipTrainDataEnd swaps the roles of the two lists.
            if (this.activateLayer != string.Empty && current_tile.tile_data.message.Contains("tmpIsland") == false)
            {
                bool flipData = false;
                if (current_tile.tile_data.message.Contains("flipTrainDataEnd") == true)
                {
                    flipData = true;
                }

                AlphaOnDistance[] all_aod = gameObject.GetComponentsInChildren<AlphaOnDistance>();
                foreach (AlphaOnDistance aod in all_aod)
                {
                    aod.showAndStop();
                }

                // Ids in this list are re-enabled: force-updated, with their DisableLayer
                // unlocked.
                List<string> list_to_use = flipData == false ? this.past_activateAlphaOnDistance : this.activateAlphaOnDistance;

                foreach (string aod_id in list_to_use)
                {
                    foreach (AlphaOnDistance aod in AlphaOnDistance.all_aod)
                    {
                        if (aod.id == aod_id)
                        {
                            aod.forceUpdate = true;
                            DisableLayer dl = aod.GetComponent<DisableLayer>();
                            if (dl != null)
                            {
                                dl.locked = false;
                            }
                        }
                    }
                }

                // Ids in the other list are shown and stopped, with their DisableLayer locked.
                list_to_use = flipData == false ? this.activateAlphaOnDistance : this.past_activateAlphaOnDistance;
                foreach (string aod_id in list_to_use)
                {
                    foreach (AlphaOnDistance aod in AlphaOnDistance.all_aod)
                    {
                        if (aod.id == aod_id)
                        {
                            aod.showAndStop();
                            DisableLayer dl = aod.GetComponent<DisableLayer>();
                            if (dl != null)
                            {
                                dl.locked = true;
                            }
                        }
                    }
                }

                // The overlay fades to alpha 0 only after the current layer has finished fading
                // out.
                DisableLayer.fadeOutCurrentLayer().OnComplete(() =>
                {
                    if (this.darkness_overlay != null)
                    {
                        tk2dSprite[] darkness_sprites = darkness_overlay.GetComponentsInChildren<tk2dSprite>();

                        for (int i = 0; i < darkness_sprites.Length; i++)
                        {
                            tk2dSprite sprt = darkness_sprites[i];

                            DG.Tweening.DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 0f), 0.5f).SetEase(DG.Tweening.Ease.Linear);

                        }
                    }
                });
            }

            // On tmpIsland tiles, leaving the train turns the global AlphaOnDistance updates off
            // again.
            if (current_tile.tile_data.message.Contains("tmpIsland") == true)
            {
                AlphaOnDistance.dontUpdate = true;
            }

            // Unlike selection, deselection passes the whole message to activateFade without
            // splitting it.
            if (current_tile.tile_data.message != string.Empty)
            {
                LevelManager.instance.activateFade(current_tile.tile_data.message);
            }

            // The camera drops its follow target and goes back to normal following.
            LevelManager.instance.camera().followObject(null, false, 1f);
            LevelManager.instance.camera().shouldFollow = true;

            Repin.inst.moveAble = null;

            // Hides foam and direction sprites. Clearing auto_move stops any repeating run.
            showFoam(0, 0, true);
            this.auto_move = string.Empty;
        }
    }

    public void endCooldown()
    {
        cooldown = false;
    }

    /// <summary>
    /// Blocks stepping in Update for a_time seconds by tying cooldown to a colour tween on the
    /// train's own sprite, with endCooldown as the completion. Coupling and uncoupling both use 0.5
    /// s.
    /// </summary>
    public void doCooldown(float a_time)
    {
        cooldown = true;

        tk2dSprite sprt = this.GetComponent<tk2dSprite>();
        DG.Tweening.DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, false), a_time).SetEase(DG.Tweening.Ease.Linear).OnComplete(this.endCooldown);
    }

    /// <summary>
    /// Per frame: handles activation and release, starts the next step when idle, runs the light
    /// and connect timers, and bends wind trees during a move.
    /// </summary>
    void Update()
    {
        // After a goal the train ignores every input for good.
        if (atGoal == true)
        {
            return;
        }

        // Nothing happens while the camera is still flying to the train after a transitioned
        // activation.
        if (start_tween != null && start_tween.IsPlaying() == true)
        {
            return;
        }

        bool activated_now = false;

        if (broken == false && locked == false)
        {
            // Activation needs the train to be highlighted and unselected. Either an Activate
            // press or the interface's auto-activate triggers it. Without an eyetracker, this path
            // never deselects.
            if (PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate == true)
            {
                if (highlightInterface.isHighlighted == true && selected == false)
                {
                    if (selected == false)
                    {
                        if (!vertical)
                        {
                            LevelManager.instance.playSound("train start");
                            LevelManager.instance.playSound("train running loop");
                        }
                        else
                        {
                            LevelManager.instance.playSound("elevator start");
                            LevelManager.instance.playSound("elevator running loop");
                        }
                        // The TrainBus is set to 0.1 here. The first step of a run raises it to
                        // 0.7, and endTrainMove lowers it to 0.1 again.
                        LevelManager.instance.fadeBusToVolume("TrainBus", 0.1f, 0.2f);
                    }

                    activate();
                    activated_now = true;
                }
            }
        }

        // On gamepad, releasing Activate deselects. activated_now prevents this in the frame that
        // selected, so holding the button keeps the train driven.
        if (activated_now == false && broken == false && PavilionInput.Activate.WasReleased && selected == true && PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
        {
            activate();
        }

        // A new step starts only when the train is selected, idle and not cooling down, and any
        // camera follow tween has finished.
        if (broken == false && selected == true && isMoving == false && cooldown == false)
        {
            if (LevelManager.instance.camera().m_follow_tween == null || LevelManager.instance.camera().m_follow_tween.IsComplete() == true)
            {
                this.moveTrain();
            }
        }

        if (can_update_light == false)
        {
            can_update_light_timer += Time.deltaTime;
            if (can_update_light_timer > can_update_light_cap)
            {
                can_update_light = true;
            }
        }

        // After an uncoupling, canConnect turns true again 1.5 s later. While it is already true,
        // the counter is held at 0.
        if (canConnect == false)
        {
            float canConnectTime = 1.5f;
            canConnectCounter += Time.deltaTime;
            if (canConnectCounter >= canConnectTime)
            {
                canConnect = true;
                canConnectCounter = 0f;
            }
        }
        else
        {
            canConnectCounter = 0f;
        }

        if (isMoving)
        {
            // The light tween starts on the first moving frame only, because light_tweener stays
            // assigned afterwards.
            if (train_light != null && light_tweener == null)
            {
                doLightTween();
            }

            // Each wind tree inside the train's circle collider is bent in the current direction,
            // and every other tree is released, on each frame of a move.
            for (int i = 0; i < LevelManager.instance.m_wind_physics.Count; i++)
            {
                WindTree wt = LevelManager.instance.m_wind_physics[i];

                if (circle_collider.OverlapPoint(new Vector2(wt.transform.position.x, wt.transform.position.y)))
                {
                    wt.setDown(this.direction);
                }
                else
                {
                    wt.setUp();
                }
            }
        }
        else
        {
            // Stopping pauses the light tween rather than killing it.
            if (light_tweener != null)
            {
                light_tweener.Pause();
            }

        }
    }

    /// <summary>
    /// Steps one tile along the vert_up diagonal (x index -1, y index +1) and raises the train by
    /// 64 × RESOLUTION_FIX × 0.01 units, which is 0.64 for a RESOLUTION_FIX of 1. Like every
    /// non-pushed step, it does nothing unless the train is selected or broken.
    /// </summary>
    public void moveUp()
    {
        float mod_y = (float)64f * TileData.RESOLUTION_FIX * 0.01f;

        moveTrain(-1, 1, 0f, mod_y);
    }

    /// <summary>
    /// Retargets the light's cookie size to a random value in [8, 9] over 0.5 s, then calls itself
    /// again on completion, so it loops until paused.
    /// </summary>
    public void doLightTween()
    {
        float end_val = UnityEngine.Random.Range(8f, 9f);

        light_tweener = DG.Tweening.DOTween.To(() => train_light.cookieSize, x => train_light.cookieSize = x, end_val, 0.5f).SetEase(DG.Tweening.Ease.Linear).OnComplete(() =>
        {
            doLightTween();
        });
    }

    /// <summary>
    /// Takes the direction from the move-feedback sprite whose collider holds the cursor, where the
    /// last such sprite in list order wins, and steps that way. A pending auto_move overrides the
    /// cursor, but only when the cursor is over some sprite. Only the four flat directions are
    /// handled.
    /// </summary>
    public bool moveTrainMouse()
    {
        string direction = string.Empty;
        Vector2 mouse_pos = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
        foreach (tk2dSpriteAnimator sa in move_feedback)
        {
            CircleCollider2D sa_cc = sa.GetComponent<CircleCollider2D>();
            if (sa_cc.OverlapPoint(mouse_pos))
            {
                direction = sa.name;
            }
        }

        // No sprite under the cursor means no step, even with an auto_move pending.
        if (direction == string.Empty)
        {
            return false;
        }

        // Flat steps move 0.64 × RESOLUTION_FIX across and 0.32 × RESOLUTION_FIX vertically, a 2:1
        // diagonal. mod_y is passed as the x offset and mod_x as the y offset, so up with a
        // RESOLUTION_FIX of 1 moves by (+0.64, +0.32).
        float mod_y = (float)64f * TileData.RESOLUTION_FIX * 0.01f;
        float mod_x = (float)32f * TileData.RESOLUTION_FIX * 0.01f;

        if ((direction == "up" && this.auto_move == string.Empty) || this.auto_move == "up")
        {
            return moveTrain(0, 1, mod_y, mod_x);
        }
        else if ((direction == "right" && this.auto_move == string.Empty) || this.auto_move == "right")
        {
            return moveTrain(1, 0, mod_y, -mod_x);
        }
        else if ((direction == "left" && this.auto_move == string.Empty) || this.auto_move == "left")
        {
            return moveTrain(-1, 0, -mod_y, mod_x);
        }
        else if ((direction == "down" && this.auto_move == string.Empty) || this.auto_move == "down")
        {
            return moveTrain(0, -1, -mod_y, -mod_x);
        }

        return false;
    }

    /// <summary>
    /// Steps toward the direction sprite the gaze rests on for 0.75 s, or repeats auto_move without
    /// reading the gaze. Every frame it returns false until the dwell completes and the step is
    /// possible.
    /// </summary>
    public bool moveTrainEyetracker()
    {
        string direction = string.Empty;
        // Gaze is read only while no auto_move is pending. Otherwise the last direction keeps
        // repeating until a step is blocked, which clears auto_move.
        if (this.auto_move == string.Empty)
        {
            Vector3 gazePointInWindowCoordinates = new Vector3(LevelManager.instance.gazePointVec().x, LevelManager.instance.gazePointVec().y, 0f);

            // The gaze point arrives in screen coordinates and is converted through the tk2d
            // screen camera before the collider test.
            Vector3 gazePointInWorldCoordinates = tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(gazePointInWindowCoordinates);

            tk2dSpriteAnimator the_spr_moveVal = null;

            foreach (tk2dSpriteAnimator sa in move_feedback)
            {
                CircleCollider2D sa_cc = sa.GetComponent<CircleCollider2D>();
                
                if (sa_cc.OverlapPoint(gazePointInWorldCoordinates))
                {
                    the_spr_moveVal = sa;
                    direction = sa.name;
                }
            }

            // Gaze input never waits out the uncoupling delay.
            if (canConnect == false)
            {
                canConnect = true;
            }

            // Looking away resets the dwell, allows highlighting again and sets every direction
            // sprite to half alpha.
            if (direction == string.Empty)
            {
                last_dir = direction;
                this.highlightInterface.canHighlight = true;

                this.eyetracker_counter = 0f;
                
                foreach (tk2dSpriteAnimator m in this.move_feedback)
                {
                    m.Sprite.color = new Color(m.Sprite.color.r, m.Sprite.color.g, m.Sprite.color.b, 0.5f);
                }

                return false;
            }
            else if (last_dir == direction)
            {
                last_dir = direction;

                this.eyetracker_counter += Time.deltaTime;

                // Below 0.75 s the watched sprite brightens and the rest dim. After 0.5 s their
                // alphas are 0.5 + 0.35 = 0.85 and 0.5 − 0.35 = 0.15.
                if (eyetracker_counter < 0.75f)
                {
                    foreach (tk2dSpriteAnimator m in this.move_feedback)
                    {
                        if (m == the_spr_moveVal)
                        {
                            the_spr_moveVal.Sprite.color = new Color(the_spr_moveVal.Sprite.color.r, the_spr_moveVal.Sprite.color.g, the_spr_moveVal.Sprite.color.b, 0.5f + (eyetracker_counter * 0.7f));
                        }
                        else
                        {
                            m.Sprite.color = new Color(m.Sprite.color.r, m.Sprite.color.g, m.Sprite.color.b, 0.5f - (eyetracker_counter * 0.7f));
                        }
                    }
                    return false;
                }
                else
                {
                    // Once the dwell is complete, a blocked direction only wobbles. The counter is
                    // not reset, so the check repeats every frame while the gaze stays.
                    if (canMove(direction) == false)
                    {
                        cantMoveBlockFeedback(direction);
                        return false;
                    }
                }
            }
            else
            {
                // Moving the gaze to another sprite restarts the dwell from zero with all sprites
                // at half alpha.
                last_dir = direction;
                foreach (tk2dSpriteAnimator m in this.move_feedback)
                {
                    m.Sprite.color = new Color(m.Sprite.color.r, m.Sprite.color.g, m.Sprite.color.b, 0.5f);
                }
                this.eyetracker_counter = 0f;
                return false;
            }

            // The dwell is complete and the step possible, so the counter resets and highlighting
            // is blocked during the move.
            this.eyetracker_counter = 0f;

            this.highlightInterface.off(true);
            this.highlightInterface.resetAutoHighlight();
            this.highlightInterface.canHighlight = false;
        }
        
        float mod_y = (float)64f * TileData.RESOLUTION_FIX * 0.01f;
        float mod_x = (float)32f * TileData.RESOLUTION_FIX * 0.01f;

        if ((direction == "vert_up" && this.auto_move == string.Empty) || this.auto_move == "vert_up")
        {
            // The direction field is written only with an eyetracker. The stepping moveTrain then
            // copies it into auto_move so the run repeats.
            if (LevelManager.instance.hasEyetracker == true)
            {
                this.direction = "vert_up";
            }
            return moveTrain(-1, 1, 0f, mod_y);
        }
        else if ((direction == "vert_down" && this.auto_move == string.Empty) || this.auto_move == "vert_down")
        {
            if (LevelManager.instance.hasEyetracker == true)
            {
                this.direction = "vert_down";
            }
            return moveTrain(1, -1, 0f, -mod_y);
        }
        else if ((direction == "up" && this.auto_move == string.Empty) || this.auto_move == "up")
        {
            if (LevelManager.instance.hasEyetracker == true)
            {
                this.direction = "up";
            }
            return moveTrain(0, 1, mod_y, mod_x);
        }
        else if ((direction == "right" && this.auto_move == string.Empty) || this.auto_move == "right")
        {
            if (LevelManager.instance.hasEyetracker == true)
            {
                this.direction = "right";
            }
            return moveTrain(1, 0, mod_y, -mod_x);
        }
        else if ((direction == "left" && this.auto_move == string.Empty) || this.auto_move == "left")
        {
            if (LevelManager.instance.hasEyetracker == true)
            {
                this.direction = "left";
            }
            return moveTrain(-1, 0, -mod_y, mod_x);
        }
        else if ((direction == "down" && this.auto_move == string.Empty) || this.auto_move == "down")
        {
            if (LevelManager.instance.hasEyetracker == true)
            {
                this.direction = "down";
            }
            return moveTrain(0, -1, -mod_y, -mod_x);
        }

        return false;
    }

    /// <summary>
    /// Reads the stick or arrow keys, turns them into an angle, then a direction, and calls the
    /// stepping form. endTrainMove calls this again after every own step, so holding input or a
    /// latched auto_move produces a continuous run.
    /// </summary>
    private bool moveTrain()
    {
        if (LevelManager.instance.hasEyetracker == true)
        {
            return this.moveTrainEyetracker();
        }
        
        /* Calculate rotation for going in right direction */
        float angle_rot = 0f;
        // The stick's dead zone is a magnitude of 0.9, or 0.5 on gamepad.
        float deadZone = 0.9f;
        if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
        {
            deadZone = 0.5f;
        }

        Vector2 jus = PavilionInput.Stick.Value;
        string hasArrows = PavilionInput.pushedArrowKeys();
        bool train_can_move = true;

        if (hasArrows != string.Empty)
        {
            Debug.Log(hasArrows);
            // On a wall, Up and Down map to 0° and 140° and allow steps. Left and Right set ±90°
            // but leave train_can_move false, and only the wall branches below, which do not check
            // it, can use them.
            if (this.onWall == true)
            {
                train_can_move = false;

                if (hasArrows.Contains("Up") == true)
                {
                    angle_rot = 0f;
                    train_can_move = true;
                }
                else if (hasArrows.Contains("Down") == true)
                {
                    // 140° is beyond 135°, so it selects vert_down further on.
                    angle_rot = 140;
                    train_can_move = true;
                }
                else if (hasArrows.Contains("Left") == true)
                {
                    angle_rot = -90f;
                }
                else if (hasArrows.Contains("Right") == true)
                {
                    angle_rot = 90f;
                }
                else
                {
                    train_can_move = false;
                }
            }
            else if (this.vertical == false)
            {
                // Diagonal key pairs are tested before single keys. Each pair maps to one of
                // PavilionInput's four direction angles.
                if (hasArrows.Contains("Up") == true && hasArrows.Contains("Right") == true)
                {
                    angle_rot = PavilionInput.UpDegree;
                }
                else if (hasArrows.Contains("Down") == true && hasArrows.Contains("Left") == true)
                {
                    angle_rot = PavilionInput.DownDegree;
                }
                else if (hasArrows.Contains("Left") == true && hasArrows.Contains("Up") == true)
                {
                    angle_rot = PavilionInput.LeftDegree;
                }
                else if (hasArrows.Contains("Right") == true && hasArrows.Contains("Down") == true)
                {
                    angle_rot = PavilionInput.RightDegree;
                }
                else if (hasArrows.Contains("Up") == true)
                {
                    angle_rot = PavilionInput.UpDegree;
                }
                else if (hasArrows.Contains("Down") == true)
                {
                    angle_rot = PavilionInput.DownDegree;
                }
                else if (hasArrows.Contains("Left") == true)
                {
                    angle_rot = PavilionInput.LeftDegree;
                }
                else if (hasArrows.Contains("Right") == true)
                {
                    angle_rot = PavilionInput.RightDegree;
                }
            }
            else
            {
                // A vertical train off the wall accepts only Up and Down from the keys.
                if (hasArrows.Contains("Up") == true)
                {
                    angle_rot = 0f;
                }
                else if (hasArrows.Contains("Down") == true)
                {
                    angle_rot = 140;
                }
                else
                {
                    train_can_move = false;
                }
            }
        }

        // With the stick inside the dead zone and nothing repeating, the train halts. Coupling is
        // allowed again, and the foam on both trains is cleared.
        if (jus.magnitude < deadZone && this.auto_move == string.Empty)
        {
            if (this.canConnect == false)
            {
                this.canConnect = true;
            }
            if (this.isMoving == true)
            {
                Debug.Log("SDSD");
            }

            showFoam(0, 0, true);

            if (connected_train != null)
            {
                connected_train.showFoam(0, 0, true, false);

            }
            return false;
        }
        
        // A push beyond the dead zone cancels any latched direction, so a new direction takes over
        // at once.
        if (jus.magnitude >= deadZone)
        {
            this.auto_move = string.Empty;
        }

        if (hasArrows == string.Empty)
        {
            // Atan2(x, y) gives 0° for straight up, 90° right, -90° left and ±180° down. A stick
            // of (1, 0) gives 90°.
            angle_rot = Mathf.Atan2(jus.x, jus.y) * 180f / Mathf.PI;
        }

        Debug.Log(angle_rot);

        float mod_y = (float)64f * TileData.RESOLUTION_FIX * 0.01f;
        float mod_x = (float)32f * TileData.RESOLUTION_FIX * 0.01f;

        // Vertical trains climb for angles strictly between -45° and 45° and descend beyond ±135°.
        // The diagonal steps are (-1, +1) and (+1, -1) in tile indices, with movement only in
        // world y.
        if ((this.vertical == true && train_can_move == true && (angle_rot > -45f && angle_rot < 45f) && this.auto_move == string.Empty) || this.auto_move == "vert_up")
        {
            direction = "vert_up";
            if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
            {
                this.auto_move = direction;
            }

            return moveTrain(-1, 1, 0f, mod_y);
        }
        else if ((this.vertical == true && train_can_move == true && (angle_rot < -135f || angle_rot > 135f) && this.auto_move == string.Empty) || this.auto_move == "vert_down")
        {
            direction = "vert_down";
            if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
            {
                this.auto_move = direction;
            }
            return moveTrain(1, -1, 0f, -mod_y);
        }
        else if (this.onWall == false && ((angle_rot > -1f && angle_rot < 91f) && this.auto_move == string.Empty || this.auto_move == "up"))
        {
            // A step toward connectDirection while coupling is disabled only clears the foam.
            if (canConnect == false && connectDirection == "up")
            {
                this.showFoam(0, 0, true);
                return false;
            }

            direction = "up";
            // On gamepad the direction is latched, so endTrainMove keeps stepping after the stick
            // is released until something blocks.
            if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
            {
                this.auto_move = direction;
            }
            return moveTrain(0, 1, mod_y, mod_x);
        }
        else if ((this.onWall == false && angle_rot < 181 && angle_rot > 89) || (this.onWall == true && (angle_rot < 135f && angle_rot > 45f) && this.auto_move == string.Empty) || this.auto_move == "right")
        {
            if (canConnect == false && connectDirection == "right")
            {
                this.showFoam(0, 0, true);
                return false;
            }

            direction = "right";
            if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
            {
                this.auto_move = direction;
            }

            return moveTrain(1, 0, mod_y, -mod_x);
        }
        else if ((this.onWall == false && angle_rot > -91 && angle_rot < 1) || (this.onWall == true && (angle_rot > -135f && angle_rot < -45f) && this.auto_move == string.Empty) || this.auto_move == "left")
        {
            if (canConnect == false && connectDirection == "left")
            {
                this.showFoam(0, 0, true);
                return false;
            }

            direction = "left";
            if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
            {
                this.auto_move = direction;
            }
            return moveTrain(-1, 0, -mod_y, mod_x);
        }
        else if (this.onWall == false && ((angle_rot > -181 && angle_rot < -89) && this.auto_move == string.Empty || this.auto_move == "down"))
        {
            if (canConnect == false && connectDirection == "down")
            {
                this.showFoam(0, 0, true);
                return false;
            }

            direction = "down";
            if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad)
            {
                this.auto_move = direction;
            }
            return moveTrain(0, -1, -mod_y, -mod_x);
        }

        return false;
    }

    /// <summary>
    /// Makes one tile step with grid offsets a_index_x and a_index_y and world offsets a_move_x and
    /// a_move_y. It handles blocking, coupling, pushing the coupled train, and the tween with its
    /// feedback. a_pushed marks a step driven by a coupled train. It returns true only when the
    /// tween starts.
    /// </summary>
    private bool moveTrain(int a_index_x, int a_index_y, float a_move_x, float a_move_y, bool a_pushed = false)
    {
        // connectDirection lasts only until the next step attempt.
        this.connectDirection = string.Empty;

        // A non-pushed step needs the train to be selected, or broken.
        if (a_pushed == false && selected == false && broken == false)
        {
            return false;
        }

        /* Find if tile movement is possible*/
        Tile move_tile =
           LevelManager.instance.getCurrentLevel().getTileAt(current_tile.xIndex() + a_index_x, current_tile.yIndex() + a_index_y, current_tile.tile_data.layer);

        /* If there is trouble in the specified directions */
        if (move_tile == null || move_tile.tile_data.message == "block" || (move_tile.tile_data.gate_door == true && move_tile.gate_open == false))
        {
            // Blocked when the next tile is missing, carries the message block, or is a closed
            // gate door. Foam is hidden on both trains and the train wobbles unless pushed.
            showFoam(a_index_x, a_index_y, false, a_pushed);

            if (connected_train != null)
            {
                connected_train.showFoam(a_index_x, a_index_y, false, true);
            }

            if (a_pushed == false)
            {
                cantMoveBlockFeedback(a_index_x, a_index_y);
            }

            // On gamepad or eyetracker, a non-pushed block calls disableMessage on the current
            // tile with -1.
            if (PavilionInput.input_mode == PavilionInput.InputMode.Gamepad || LevelManager.instance.hasEyetracker == true)
            {
                if (a_pushed == false)
                {
                    current_tile.disableMessage(-1f);
                }
            }
            // Clearing auto_move ends a repeating run at the obstacle.
            this.auto_move = string.Empty;

            return false;
        }

        // The tile beneath is disabled once the step is known to be unblocked, even when a
        // coupling below then cancels the step.
        if (m_upper_tile != null)
        {
            m_upper_tile.DISABLED = true;
            m_upper_tile = null;
        }

        if (connected_train == null)
        {
            if (a_pushed == false)
            {
                // Coupling looks three tiles ahead in the step direction. From index (4, 7)
                // stepping right, it checks (7, 7).
                Tile move_kick_tile =
                    LevelManager.instance.getCurrentLevel().getTileAt(current_tile.xIndex() + (a_index_x * 3), current_tile.yIndex() + (a_index_y * 3), current_tile.tile_data.layer);

                if (move_kick_tile != null)
                {
                    if (canConnect == false)
                    {
                        // While coupling is disabled, an early reconnect needs at least 0.5 s and
                        // a direction different from the one used at uncoupling. Otherwise the
                        // step is refused outright.
                        if (canConnectCounter > 0.5f && this.disconnectDirection != this.direction)
                        {
                            canConnect = true;
                            canConnectCounter = 0f;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    for (int i = 0; i < LevelManager.instance.m_trains.Count; i++)
                    {
                        // Trains are matched by tile index. The coupling step itself does not move
                        // the train, and a 0.5 s cooldown follows.
                        if (LevelManager.instance.m_trains[i].current_tile.index == move_kick_tile.index)
                        {
                            Debug.Log("Connect train");

                            this.connected_train = LevelManager.instance.m_trains[i];

                            this.connected_train.showHighlight(true);

                            this.connectDirection = this.direction;

                            this.auto_move = string.Empty;
                            this.doCooldown(0.5f);
                            this.showFoam(0, 0, true);

                            LevelManager.instance.playSound("train_lock");

                            this.disconnectDirection = this.direction;

                            return false;
                        }
                    }
                }
            }
        }
        else
        {
            if (a_pushed == false)
            {
                // The coupled train is pushed first, with a_pushed true. If it cannot move, the
                // coupling breaks, canConnect goes false, and this train stays where it is.
                if (connected_train.moveTrain(a_index_x, a_index_y, a_move_x, a_move_y, true) == false)
                {
                    hasMovedSinceConnect = false;
                    this.connected_train.showHighlight(false);
                    this.connected_train = null;
                    this.auto_move = string.Empty;
                    this.doCooldown(0.5f);
                    this.showFoam(0, 0, true);
                    canConnect = false;
                    LevelManager.instance.playSound("train_unlock");                   

                    return false;
                }
            }
        }

        // current_tile changes before the tween starts, so the next lookup begins at the
        // destination.
        current_tile = move_tile;
        // Arriving resets the destination tile's message unless its safe message is block.
        if (current_tile.getSafeMessage() != "block")
        {
            current_tile.resetMessage();
        }

        // The TrainBus volume rises only when a run begins, not on every chained step.
        if (isMoving == false)
        {
            LevelManager.instance.fadeBusToVolume("TrainBus", 0.7f, 0.2f);
        }
        isMoving = true;

        // Steps take 0.3 s, or 0.4 s for vert directions off a wall. A pushed train uses its own
        // direction field for this.
        float move_speed = 0.3f;

        if (direction.Contains("vert") == true && onWall == false)
        {
            move_speed = 0.4f;
        }

        hasMovedSinceConnect = true;

        if (vertical == true)
        {
            // Roughly one elevator step in five plays the extra sound.
            if (UnityEngine.Random.Range(0f, 100f) > 80f)
            {
                LevelManager.instance.playSound("elevator_extra");
            }
        }

        // Shadow messages on the destination tile fade the shadow in step with the move, unless
        // fadeInShadowPerm has fixed it.
        if (this.shadow != null && shadowIsPerm == false && current_tile.tile_data.message.Contains("fadeInShadow") == true)
        {
            DG.Tweening.DOTween.To(() => shadow.color, x => shadow.color = x, new Color(1f, 1f, 1f, 1f), move_speed).SetEase(DG.Tweening.Ease.Linear);
        }
        else if (this.shadow != null && shadowIsPerm == false && current_tile.tile_data.message.Contains("fadeOutShadow") == true)
        {
            DG.Tweening.DOTween.To(() => shadow.color, x => shadow.color = x, new Color(1f, 1f, 1f, 0f), move_speed).SetEase(DG.Tweening.Ease.Linear);
        }
        
        if (a_pushed == false)
        {
            // Own steps finish in endTrainMove, which may chain the next step. The camera follow
            // is refreshed on every tween update.
            gameObject.transform.DOMove(new Vector3(gameObject.transform.position.x + a_move_x, gameObject.transform.position.y + a_move_y, move_tile.z_value + z_mod), move_speed).SetEase(DG.Tweening.Ease.Linear).OnComplete(endTrainMove).OnUpdate(() =>
            {
                LevelManager.instance.camera().updateFollow();
            });
        }
        else
        {
            // Pushed steps finish in setUppertile, which only clears isMoving and enables the tile
            // beneath.
            gameObject.transform.DOMove(new Vector3(gameObject.transform.position.x + a_move_x, gameObject.transform.position.y + a_move_y, move_tile.z_value + z_mod), move_speed).SetEase(DG.Tweening.Ease.Linear).OnComplete(this.setUppertile).OnUpdate(() =>
            {
                LevelManager.instance.camera().updateFollow();
            });
        }

        // The walker flips against the train's x scale to face the step. x steps choose the
        // animation by their sign, and y steps choose the opposite one. A vert_up step (-1, 1) is
        // handled by the x branch.
        if (repin_walk != null)
        {
            if (Repin.inst.isHurt == false)
            {
                if (a_index_x == 1)
                {
                    repin_walk.transform.localScale = new Vector3(this.transform.localScale.x == 1 ? -1f : 1f, 1f, 1f);
                    repin_walk.m_repin_animation.setRepinAnimation("RepinIdle");
                }
                else if (a_index_x == -1)
                {
                    repin_walk.transform.localScale = new Vector3(this.transform.localScale.x == 1 ? 1f : -1f, 1f, 1f);
                    repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack");
                }
                else if (a_index_y == 1)
                {
                    repin_walk.transform.localScale = new Vector3(this.transform.localScale.x == 1 ? -1f : 1f, 1f, 1f);
                    repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack");
                }
                else if (a_index_y == -1)
                {
                    repin_walk.transform.localScale = new Vector3(this.transform.localScale.x == 1 ? 1f : -1f, 1f, 1f);
                    repin_walk.m_repin_animation.setRepinAnimation("RepinIdle");
                }
            }
        }
        
        showFoam(a_index_x, a_index_y, true, a_pushed);

        // After an eyetracker step, the other direction sprites hide and the direction latches
        // into auto_move for the next chained step.
        if (a_pushed == false && LevelManager.instance.hasEyetracker == true && this.auto_move == string.Empty)
        {
            this.showAllDirectionSprites(false, this.direction);
            this.auto_move = this.direction;
        }
 
        return true;
    }

    /// <summary>
    /// Fades the shadow in over 1 s and stops tile messages from fading it afterwards.
    /// </summary>
    public void fadeInShadowPerm()
    {
        shadowIsPerm = true;
        
        DG.Tweening.DOTween.To(() => shadow.color, x => shadow.color = x, new Color(1f, 1f, 1f, 1f), 1f).SetEase(DG.Tweening.Ease.Linear);
    }

    /// <summary>
    /// Shows the direction sprite and foam for a step (a_index_x, a_index_y) and fades out the
    /// rest. (0, 0) means stopped. a_foam false means blocked. a_connected marks the pushed train.
    /// </summary>
    public void showFoam(int a_index_x, int a_index_y, bool a_foam = true, bool a_connected = false)
    {
        // Without an eyetracker, (0, 0) fades out every foam and direction sprite. With one, it
        // falls to the else branch, where no foam matches, so only the foam is hidden.
        if (a_index_x == 0 && a_index_y == 0 && LevelManager.instance.hasEyetracker == false)
        {
            foreach (tk2dSprite bsprit in this.foam)
            {
                DG.Tweening.DOTween.To(() => bsprit.color, x => bsprit.color = x, LevelManager.spriteColor(bsprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
            }

            foreach (tk2dSpriteAnimator sa in this.move_feedback)
            {
                tk2dBaseSprite sprit = sa.Sprite;
                DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
            }
        }
        else
        {
            // Direction sprites stay untouched for broken trains, for eyetracker play and for the
            // pushed train.
            if (this.broken == false && LevelManager.instance.hasEyetracker == false && a_connected == false)
            {
                // Vertical trains use slot 3 for a wall step right, slot 2 for wall left, slot 1
                // for vert_down and slot 0 for vert_up. Slots 0 and 1 are always read without
                // count checks, and slots 2 and 3 when onWall.
                if (vertical == true)
                {
                    if (this.onWall == true && a_index_x == 1 && a_index_y == 0)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[3].Sprite;

                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (this.onWall == true)
                    {
                        Color c = this.move_feedback[3].Sprite.color;

                        // Only sprites with some alpha are faded out, which avoids starting
                        // redundant tweens.
                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[3].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }
                    if (this.onWall == true && a_index_x == -1 && a_index_y == 0)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[2].Sprite;
                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (this.onWall == true)
                    {
                        Color c = this.move_feedback[2].Sprite.color;

                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[2].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }
                    if (a_index_x == 1 && a_index_y == -1)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[1].Sprite;
                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else
                    {
                        Color c = this.move_feedback[1].Sprite.color;

                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[1].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }
                    if (a_index_x == -1 && a_index_y == 1)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[0].Sprite;
                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else
                    {
                        Color c = this.move_feedback[0].Sprite.color;

                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[0].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }
                }

                // Flat trains use slot 3 for right (1, 0), 2 for down (0, -1), 1 for left (-1, 0)
                // and 0 for up (0, 1). Each slot is guarded by list count and null.
                if (vertical == false)
                {
                    /* Right */
                    if (a_index_x == 1 && a_index_y == 0 && this.move_feedback.Count >= 4 && this.move_feedback[3] != null)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[3].Sprite;

                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (this.move_feedback.Count >= 4 && this.move_feedback[3] != null)
                    {
                        Color c = this.move_feedback[3].Sprite.color;

                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[3].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }

                    /* Down */
                    if (a_index_x == 0 && a_index_y == -1 && this.move_feedback.Count >= 3 && this.move_feedback[2] != null)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[2].Sprite;
                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (this.move_feedback.Count >= 3 && this.move_feedback[2] != null)
                    {
                        Color c = this.move_feedback[2].Sprite.color;

                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[2].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }

                    /* Left */
                    if (a_index_x == -1 && a_index_y == 0 && this.move_feedback.Count >= 2 && this.move_feedback[1] != null)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[1].Sprite;
                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (this.move_feedback.Count >= 2 && this.move_feedback[1] != null)
                    {
                        Color c = this.move_feedback[1].Sprite.color;

                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[1].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }

                    /* Up */
                    if (a_index_x == 0 && a_index_y == 1 && this.move_feedback.Count >= 1 && this.move_feedback[0] != null)
                    {
                        tk2dBaseSprite sprit = this.move_feedback[0].Sprite;
                        DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (this.move_feedback.Count >= 1 && this.move_feedback[0] != null)
                    {
                        Color c = this.move_feedback[0].Sprite.color;

                        if (c.a > 0f)
                        {
                            tk2dBaseSprite sprit = this.move_feedback[0].Sprite;
                            DG.Tweening.DOTween.To(() => sprit.color, x => sprit.color = x, LevelManager.spriteColor(sprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                        }
                    }
                }
            }
            
            // The foam at the corner the step heads toward is shown and the rest fade out. A step
            // right (1, 0) shows the sprite named DownRight. Start renames them on mirrored trains
            // so the names still match.
            if (a_foam == true)
            {
                foreach (tk2dSprite bsprit in this.foam)
                {
                    if (a_index_x == 1 && a_index_y == 0 && bsprit.name.Contains("DownRight") == true)
                    {
                        DG.Tweening.DOTween.To(() => bsprit.color, x => bsprit.color = x, LevelManager.spriteColor(bsprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (a_index_x == 0 && a_index_y == -1 && bsprit.name.Contains("DownLeft") == true)
                    {
                        DG.Tweening.DOTween.To(() => bsprit.color, x => bsprit.color = x, LevelManager.spriteColor(bsprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (a_index_x == -1 && a_index_y == 0 && bsprit.name.Contains("UpLeft") == true)
                    {
                        DG.Tweening.DOTween.To(() => bsprit.color, x => bsprit.color = x, LevelManager.spriteColor(bsprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else if (a_index_x == 0 && a_index_y == 1 && bsprit.name.Contains("UpRight") == true)
                    {
                        DG.Tweening.DOTween.To(() => bsprit.color, x => bsprit.color = x, LevelManager.spriteColor(bsprit, false), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                    else
                    {
                        DG.Tweening.DOTween.To(() => bsprit.color, x => bsprit.color = x, LevelManager.spriteColor(bsprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                    }
                }
            }
            else
            {
                // A blocked step hides every foam sprite.
                foreach (tk2dSprite bsprit in this.foam)
                {
                    DG.Tweening.DOTween.To(() => bsprit.color, x => bsprit.color = x, LevelManager.spriteColor(bsprit, true), 0.2f).SetEase(DG.Tweening.Ease.Linear);
                }
            }
        }
    }

    /// <summary>
    /// Reports whether a step in the named direction would reach a tile that exists and is not a
    /// closed gate door. An unknown name leaves the tile null and gives false. The block message
    /// that the stepping moveTrain tests is not checked here.
    /// </summary>
    public bool canMove(string a_direction)
    {
        Tile move_tile = null;

        if (a_direction == "up")
        {
            move_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x, (int)current_tile.tile_data.tile_index.y + 1, current_tile.tile_data.layer);
        }
        else if (a_direction == "down")
        {
            move_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x, (int)current_tile.tile_data.tile_index.y - 1, current_tile.tile_data.layer);
        }
        else if (a_direction == "right")
        {
            move_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x + 1, (int)current_tile.tile_data.tile_index.y, current_tile.tile_data.layer);
        }
        else if (a_direction == "left")
        {
            move_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x - 1, (int)current_tile.tile_data.tile_index.y, current_tile.tile_data.layer);
        }
        else if (a_direction == "vert_up")
        {
            move_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x - 1, (int)current_tile.tile_data.tile_index.y + 1, current_tile.tile_data.layer);
        }
        else if (a_direction == "vert_down")
        {
            move_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x + 1, (int)current_tile.tile_data.tile_index.y - 1, current_tile.tile_data.layer);
        }

        if (move_tile == null || (move_tile.tile_data.gate_door == true && move_tile.gate_open == false))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same test for an already found tile: null or a closed gate door fails.
    /// </summary>
    public bool canMove(Tile move_tile)
    {
        if (move_tile == null || (move_tile.tile_data.gate_door == true && move_tile.gate_open == false))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sets every direction sprite visible or hidden, giving a_exception the opposite state. When
    /// showing, a second pass overrides all of them: the sprite under the cursor becomes opaque
    /// white and the others half transparent. Returns true only when the cursor is over a sprite
    /// while showing.
    /// </summary>
    public bool showAllDirectionSprites(bool a_show, string a_exception = "")
    {
        bool highlighted = false;

        foreach (tk2dSpriteAnimator m in this.move_feedback)
        {
            if (m.name != a_exception)
            {
                m.Sprite.color = LevelManager.spriteColor(m.Sprite, !a_show);
            }
            else
            {
                m.Sprite.color = LevelManager.spriteColor(m.Sprite, a_show);
            }
        }

        if (a_show == true)
        {
            string direction = string.Empty;
            Vector2 mouse_pos = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
            foreach (tk2dSpriteAnimator sa in move_feedback)
            {
                CircleCollider2D sa_cc = sa.GetComponent<CircleCollider2D>();
                if (sa_cc.OverlapPoint(mouse_pos))
                {
                    direction = sa.name;
                }
            }

            if (direction != string.Empty)
            {
                highlighted = true;
            }

            foreach (tk2dSpriteAnimator m in this.move_feedback)
            {
                if (direction == m.name)
                {
                    m.Sprite.color = new Color(1f, 1f, 1f, 1f);
                }
                else
                {
                    m.Sprite.color = new Color(1f, 1f, 1f, 0.5f);
                }
            }
        }

        return highlighted;
    }

    /// <summary>
    /// Maps a direction name to its grid offset for the wobble. An unknown name does nothing.
    /// </summary>
    public void cantMoveBlockFeedback(string a_dir)
    {
        if (a_dir == "up")
        {
            cantMoveBlockFeedback(0f, 1f);
        }
        else if (a_dir == "down")
        {
            cantMoveBlockFeedback(0f, -1f);
        }
        else if (a_dir == "right")
        {
            cantMoveBlockFeedback(1f, 0f);
        }
        else if (a_dir == "left")
        {
            cantMoveBlockFeedback(-1f, 0f);
        }
        else if (a_dir == "vert_up")
        {
            cantMoveBlockFeedback(-1, 1);
        }
        else if (a_dir == "vert_down")
        {
            cantMoveBlockFeedback(1, -1);
        }

    }
    /// <summary>
    /// Wobbles the train by 0.5° for 0.05 s, then back to 0° over the next 0.05 s, using absolute
    /// angles so repeated calls still end upright.
    /// </summary>
    public void cantMoveBlockFeedback(float a_move_x, float a_move_y)
    {
        // While the rotation quaternion's z component is positive, no wobble starts.
        if (this.gameObject.transform.localRotation.z > 0f)
        {
            return;
        }

        float time = 0.05f;
        float degree = 0.5f;

        // Right, up and vert_up tilt to -0.5°. Left, down and vert_down tilt to +0.5°. A step
        // right (1, 0) matches the first case.
        if (a_move_x > 0f && a_move_y == 0f || (a_move_x == 0f && a_move_y == 1f) || a_move_x == -1 && a_move_y == 1)
        {
            gameObject.transform.DORotate(new Vector3(0f, 0f, -degree), time).SetRelative(false).SetEase(DG.Tweening.Ease.Linear);
            gameObject.transform.DORotate(new Vector3(0f, 0f, 0f), time).SetRelative(false).SetEase(DG.Tweening.Ease.Linear).SetDelay(time);
        }
        else if (a_move_x < 0f && a_move_y == 0f || (a_move_x == 0f && a_move_y == -1f) || a_move_x == 1 && a_move_y == -1)
        {
            gameObject.transform.DORotate(new Vector3(0f, 0f, degree), time).SetRelative(false).SetEase(DG.Tweening.Ease.Linear);
            gameObject.transform.DORotate(new Vector3(0f, 0f, 0f), time).SetRelative(false).SetEase(DG.Tweening.Ease.Linear).SetDelay(time);
        }
       
    }

    /// <summary>
    /// Clears isMoving and enables the base_layer tile at the current index, unless that tile's
    /// name is in ignoreUpperTiles. m_upper_tile is left unchanged when no tile is found.
    /// </summary>
    public void setUppertile()
    {
        isMoving = false;

        Tile upper_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x, (int)current_tile.tile_data.tile_index.y, "base_layer");
        if (upper_tile != null)
        {
            if (ignoreUpperTiles.Exists(item => item == upper_tile.tile_data.name) == false)
            {
                upper_tile.DISABLED = false;
                upper_tile.visited = true;
                m_upper_tile = upper_tile;
            }
        }
    }

    /// <summary>
    /// Hands the walker off at a_tile and records that tile as the level's start and repin tile. It
    /// releases the walker from the train, toggles selection through activate and fades out the
    /// can-be-activated sprite. It does nothing unless the walker is aboard.
    /// </summary>
    public void unlockRepin(Tile a_tile)
    {
        if (locked == false)
        {
            locked = true;
            LevelManager.instance.getCurrentLevel().setHasRepinTile(a_tile);
            LevelManager.instance.getCurrentLevel().setStartTile(a_tile);
            repin_walk.dontUpdate = false;
            repin_walk.transform.parent = null;

            activate();

            if (canBeActivatedSprite != null)
            {
                DG.Tweening.DOTween.To(() => this.canBeActivatedSprite.color, x => this.canBeActivatedSprite.color = x, new Color(1f, 1f, 1f, 0f), 0.5f).SetEase(DG.Tweening.Ease.Linear);
            }
        }
    }

    /// <summary>
    /// Completion of an own step. It either ends the level, chains the next step, or stops the
    /// train and routes the walker from the tile beneath.
    /// </summary>
    private void endTrainMove()
    {
        bool found_callback = false;
        // A goal tile stops the TrainBus, freezes Update through atGoal and advances the level. No
        // further step is tried.
        if (current_tile.tile_data.goal == true)
        {
            LevelManager.instance.stopBus("TrainBus");
            this.atGoal = true;
            LevelManager.instance.nextLevel(current_tile);

            return;
        }

        // A callback message is passed whole to the walker path, which reports whether it handled
        // it.
        if (current_tile.tile_data.message.Contains("callback:") == true)
        {
            found_callback = Repin.inst.repin_walk.m_repin_path.doCallback(current_tile.tile_data.message);
        }

        // moveTrain() is tried only when no callback fired. If it starts a step, this call ends
        // and the next endTrainMove decides again.
        if (found_callback == true || this.moveTrain() == false || this.selected == false)
        {
            isMoving = false;

            LevelManager.instance.fadeBusToVolume("TrainBus", 0.1f, 0.5f);

            if (LevelManager.instance.hasEyetracker == true)
            {
                this.showAllDirectionSprites(true);
                this.highlightInterface.canHighlight = true;
            }

            Tile upper_tile = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x, (int)current_tile.tile_data.tile_index.y, "base_layer");
            if (upper_tile != null)
            {
                // The walker is released only when the stop tile's message is not blockRepin and
                // the tile beneath is not in ignoreUpperTiles.
                if (current_tile.tile_data.message != "blockRepin" && ignoreUpperTiles.Exists(item => item == upper_tile.tile_data.name) == false)
                {
                    upper_tile.DISABLED = false;
                    upper_tile.visited = true;
                    m_upper_tile = upper_tile;

                    // unlockRepin acts only while the walker is aboard, and its activate call
                    // toggles selection.
                    this.unlockRepin(upper_tile);

                    if (vertical == true)
                    {
                        LevelManager.instance.playSound("elevator_going_down_short");
                    }

                    // The cursor snaps to the train's interactive point and stays locked. The 0.5
                    // s zero-distance relative tween works only as a timer to unlock it.
                    LevelManager.instance.m_cursor.transform.position = new Vector3(this.interactive_point.transform.position.x, this.interactive_point.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
                    LevelManager.instance.cursor_is_locked = true;
                    LevelManager.instance.m_cursor.isLocked = true;
                    LevelManager.instance.m_cursor.transform.DOMove(new Vector3(0f, 0f, 0f), 0.5f).SetRelative().OnComplete(() =>
                    {
                        LevelManager.instance.cursor_is_locked = false;
                        LevelManager.instance.m_cursor.isLocked = false;
                    });

                    if (LevelManager.instance.hasEyetracker == true)
                    {
                        this.showAllDirectionSprites(false);
                    }

                    // The walker first tries its own basic route. Failing that, it tries the
                    // closest linked target, then another train's upper tile.
                    if (repin_walk.m_repin_path.handleBasic(false, true) == true)
                    {
                        repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);

                        // With a message containing train, the part after the first colon picks
                        // the camera bounds, so train:A gives A. Messages without train, or
                        // without a colon, are used whole.
                        string[] cams = null;
                        if (upper_tile.tile_data.message.Contains("train"))
                        {
                            cams = upper_tile.tile_data.message.Split(new[] { ':' });
                        }

                        LevelManager.instance.activateFade(cams == null || cams.Length == 1 ? upper_tile.tile_data.message : cams[1]);
                    }
                    else
                    {
                        Tile closest_tile = LevelManager.instance.walkToClosestLinkedTarget();
                        if (closest_tile != null)
                        {
                            LevelManager.instance.walkTo(closest_tile);
                            repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);

                            string[] cams = null;
                            if (upper_tile.tile_data.message.Contains("train"))
                            {
                                cams = upper_tile.tile_data.message.Split(new[] { ':' });
                            }

                            LevelManager.instance.activateFade(cams == null || cams.Length == 1 ? upper_tile.tile_data.message : cams[1]);
                        }
                        else
                        {
                            // The fallback target is the first other train whose upper tile has a
                            // positive length.
                            Tile train_tile_to_walk_to = null;

                            for (int i = 0; i < LevelManager.instance.m_trains.Count; i++)
                            {
                                if (LevelManager.instance.m_trains[i].m_upper_tile != null && LevelManager.instance.m_trains[i].m_upper_tile.isEqual(m_upper_tile) == false)
                                {
                                    if (LevelManager.instance.getCurrentLevel().lengthToTile(LevelManager.instance.m_trains[i].m_upper_tile) > 0)
                                    {
                                        train_tile_to_walk_to = LevelManager.instance.m_trains[i].m_upper_tile;
                                        break;
                                    }
                                }
                            }
                            // With nowhere to go, the walker is put back aboard and activate
                            // toggles selection again.
                            if (train_tile_to_walk_to == null)
                            {
                                this.lockRepin(repin_walk);
                                activate();
                            }
                            else
                            {
                                LevelManager.instance.walkTo(train_tile_to_walk_to);
                                repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);

                                string[] cams = null;
                                if (upper_tile.tile_data.message.Contains("train"))
                                {
                                    cams = upper_tile.tile_data.message.Split(new[] { ':' });
                                }

                                // Here a split into exactly two parts uses the second, and any
                                // other count uses the first, so train:A:B gives train.
                                LevelManager.instance.activateFade(cams == null ? upper_tile.tile_data.message : cams[cams.Length == 2 ? 1 : 0]);
                            }
                        }
                    }
                }
            }

            // On every stop, the switchLayer tile two steps along the vert_up diagonal, at (x − 2,
            // y + 2), is enabled.
            Tile switch_layer_down = LevelManager.instance.getCurrentLevel().tileFromIndex((int)current_tile.tile_data.tile_index.x - 2, (int)current_tile.tile_data.tile_index.y + 2, "switchLayer");
            if (switch_layer_down != null)
            {
                switch_layer_down.DISABLED = false;
            }
        }
    }
}

/*
 * Makes an object a bell or an on/off switch that the player rings when the cursor is near its
 * interaction point. A ring plays the bell animation and sound, restarts spline walkers, wakes
 * idle butterflies, may set itself as Repin's bell, and asks LevelManager to activate the bell
 * point named linked_target. Bells then swing and show an effect, while switches toggle
 * on_off_sprite. closest_target decides which tile named linked_target Repin should head for. Use
 * is gated by setCanUse, a covering Block, a BellDoor and a covering Lamp, and m_spam blocks
 * repeat rings until reactivate runs.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using DG.Tweening;

public class Bell : MonoBehaviour {
    public string linked_target = string.Empty;
    List<Tile> linked_targets;
    public string callback_on_interaction = string.Empty;
    /// <summary>
    /// -1 means no distance limit in closest_target; any other value must exceed a tile's path
    /// length for that tile to count.
    /// </summary>
    public int max_tile_distance = -1;
	/// <summary>
	/// Scaled by 0.01 for the cursor check, so the default 150 means 1.5 world units; the interact
	/// list receives it less 1.
	/// </summary>
	public float interaction_distance = 150f;

    float m_start_rotation = 0f;
    /// <summary>
    /// Swing amplitude in degrees, reset to 10 on each ring and cut by 1.5 per right swing.
    /// </summary>
    float m_rotation_speed = 10f;

    public bool isBell = true;
    public bool m_can_use = true;
    public bool m_can_use_full_alpha = true;
    public string m_layer = string.Empty;
    public string m__second_layer = string.Empty;
    public List<string> layers = new List<string>();
    /// <summary>
    /// Set on a ring and cleared by reactivate; while set, Update ignores input and the highlight
    /// wobble.
    /// </summary>
    bool m_spam = false;
    GameObject m_mid_go;
    BellDoor m_door;
    public bool canBeCoveredByBlock = false;
    public Block coveringBlock;
    public Lamp covering_lamp;
    public bool permanent_layer_change = false;
    public bool has_changed_layer = false;
    public List<tk2dSprite> eyetracker_sprites = new List<tk2dSprite>();

    HighlightInterface highlightInterface;
    DG.Tweening.Tweener highlight_tween;
    public tk2dSprite highlight_Sprite;
    public tk2dSprite on_off_sprite;

    public List<SplineWalker> spline_walker = new List<SplineWalker>();
    public string bell_sound = "bell";
    tk2dSpriteAnimator bell_animation;

    public ApartmentPortal[] apt_portals;

    List<tk2dSprite> m_bell_effect = new List<tk2dSprite>();

    public bool achievement_on_cover_block = false;

    /// <summary>
    /// Shared by all bells; when false, a ring does not set Repin.inst.bell. Each bell's Start sets
    /// it back to true.
    /// </summary>
    public static bool canCallRepin = true;

    public List<Butterfly> butterflies = new List<Butterfly>();

	// Use this for initialization
	void Start () {
        m_door = GetComponent<BellDoor>();
        if(m_door != null) {
            m_door.bell = this;
        }

        // The added collider is flattened to 0.2 in depth; its height also places the interaction
        // point below.
        BoxCollider col = gameObject.AddComponent<BoxCollider>();
        Vector3 size = col.size;
        size.z = 0.2f;
        col.size = size;

        m_start_rotation = transform.rotation.z;

        m_mid_go = new GameObject();
        // The interaction point sits half the collider's height below the pivot, and the cursor
        // distance is measured from it.
        m_mid_go.transform.position = new Vector3(transform.position.x, transform.position.y - (col.size.y * 0.5f), transform.position.z);
        m_mid_go.transform.parent = transform;
        m_mid_go.name = "Bell";
        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(m_mid_go, interaction_distance - 1f), gameObject);

        linked_targets = LevelManager.instance.getCurrentLevel().tilesFromName(linked_target);

        highlightInterface = gameObject.AddComponent<HighlightInterface>();

        // Without an eyetracker the assigned highlight sprite is used; with one, three eyetracker
        // sprites are built from its collection instead.
        if (highlight_Sprite != null && !LevelManager.instance.hasEyetracker) {
            highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(highlight_Sprite, 0.5f));
        } else if (isBell && LevelManager.instance.hasEyetracker) {
            eyetracker_sprites.Add(newSprite("interactive_highlights_0001_small_bell_eyetracker_1", highlight_Sprite.Collection, highlight_Sprite.transform.position, new Vector2(1f, 1f), gameObject));
            eyetracker_sprites.Add(newSprite("interactive_highlights_0001_small_bell_eyetracker_2", highlight_Sprite.Collection, highlight_Sprite.transform.position, new Vector2(1f, 1f), gameObject));
            eyetracker_sprites.Add(newSprite("interactive_highlights_0001_small_bell_eyetracker_3", highlight_Sprite.Collection, highlight_Sprite.transform.position, new Vector2(1f, 1f), gameObject));

            foreach(tk2dSprite sprt in eyetracker_sprites) {
                highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(sprt, 0.5f));
            }
        }

        if (covering_lamp != null) {
            covering_lamp.cover_bells.Add(this);
        }

        // Applies the starting usability with no fade, setting the sprite color directly.
        setCanUse(m_can_use, false, true);

        GameObject bell_animation_prefab = (GameObject)Instantiate(Resources.Load("BellAnimation"));
        bell_animation = bell_animation_prefab.GetComponent<tk2dSpriteAnimator>();

        // The animation is placed at a fixed offset from the bell, with z reduced by 0.1.
        bell_animation.transform.position = new Vector3(transform.position.x + 0.123f, transform.position.y - 0.391f, transform.position.z - 0.1f);
        bell_animation.transform.parent = transform;

        LevelManager.instance.m_bells.Add(this);

        // Portals are gathered only here, so closest_target sees just those present at Start.
        apt_portals = FindObjectsOfType<ApartmentPortal>();
        highlightInterface.highlight_timer_cap = 0.75f;

        canCallRepin = true;
    }

    public tk2dSprite newSprite(string a_name, tk2dSpriteCollectionData a_sprite_data, Vector3 a_position, Vector2 a_scale, GameObject a_parent = null) {
        GameObject tempGO = new GameObject();
        tempGO.name = a_name;
        if (a_parent != null) {
            tempGO.transform.parent = a_parent.transform;
        }
        tempGO.transform.position = a_position;
        tk2dSprite tempSprite = tk2dSprite.AddComponent(tempGO, a_sprite_data, a_sprite_data.GetSpriteIdByName(a_name));
        tempSprite.transform.localScale = new Vector3(a_scale.x, a_scale.y, 1f);
        // New sprites start fully transparent.
        tempSprite.color = new Vector4(1f, 1f, 1f, 0f);
        return tempSprite;
    }

    public bool canLayerChange() {
        // Only a permanent layer change that has already happened blocks another.
        if(permanent_layer_change && has_changed_layer) {
            return false;
        }

        return true;
    }

    public bool hasLayer(string a_layer) {
        // An exact string match against the layers list only.
        foreach(string layer in layers) {
            if(a_layer == layer) {
                return true;
            }
        }

        return false;
    }

    public void updateLinkedTiles() {
        linked_targets = LevelManager.instance.getCurrentLevel().tilesFromName(linked_target);
    }

    /// <summary>
    /// Chooses a tile named linked_target, refreshing the list first. The order is: a started
    /// portal's goal tile within range; with one target, that tile; the first 'prio' tile in list
    /// order; the nearest tile not marked 'second' or 'third'; the nearest 'second', else 'third',
    /// which also resets sub-goals; and finally the nearest tile by the lengthToTile(…, false)
    /// measure. Only positive lengths count, and null is returned when nothing qualifies.
    /// </summary>
    public Tile closest_target() {
        updateLinkedTiles();

        for (int i = 0; i < apt_portals.Length; i++) {
            if (apt_portals[i].isStarting) {
                var dist = LevelManager.instance.getCurrentLevel().lengthToTile(apt_portals[i].goal_tile);

                // With max_tile_distance at -1 no length is below it, so portal goals are skipped
                // unless a limit is set.
                if (dist > 0f && dist < max_tile_distance) {
                    return apt_portals[i].goal_tile;
                }
            }
        }
        // if there is only one option for the linked_target, return that 
        if (linked_targets.Count == 1) {
            // A single target is returned unchecked when there is no limit; otherwise it must be
            // in range by either length measure.
            if (max_tile_distance == -1) {
                return linked_targets[0];
            } else {
                var dist = LevelManager.instance.getCurrentLevel().lengthToTile(linked_targets[0]);

                if (dist > 0 && dist < max_tile_distance) {
                    return linked_targets[0];
                } else {
                    float dist2 = LevelManager.instance.getCurrentLevel().lengthToTile(linked_targets[0], false);
                    if(dist2 > 0 && dist2 < max_tile_distance) {
                        return linked_targets[0];
                    }
                    return null;
                }
            }
        }


        Tile ret = null;
        int shortest = 0;
        for (int i = 0; i < linked_targets.Count; i++) {
            // 'prio' tiles win by list order, not by distance.
            if(linked_targets[i].tile_data.item == "prio") {
                int dist = LevelManager.instance.getCurrentLevel().lengthToTile(linked_targets[i]);
                if (dist > 0) {
                    if (max_tile_distance == -1 || dist < max_tile_distance) {
                        return linked_targets[i];
                    }
                }
            }
        }

        for (int i = 0; i < linked_targets.Count; i++) {
            int dist = LevelManager.instance.getCurrentLevel().lengthToTile(linked_targets[i]);

            if (dist > 0) {
                if (max_tile_distance == -1 || dist < max_tile_distance) {
                    // The strict comparison keeps the earlier tile on ties; the ret == null test
                    // accepts the first candidate, since shortest starts at 0.
                    if (dist < shortest || ret == null) {
                        if (linked_targets[i].tile_data.item != "second" && linked_targets[i].tile_data.item != "third") {
                            ret = linked_targets[i];
                            shortest = dist;
                        }
                    }
                }
            }
        }

        if(ret != null) {
            return ret;
        }
        // Example: with max_tile_distance 4, an ordinary tile at 5 fails, so a 'second' tile at 3
        // beats a nearer 'third' tile at 2, because 'second' is searched first.
        string[] check_targets = { "second", "third" };
        for(int j = 0; j < check_targets.Length; j++) {
            
            for (int i = 0; i < linked_targets.Count; i++) {
                int dist = LevelManager.instance.getCurrentLevel().lengthToTile(linked_targets[i]);

                if (dist > 0) {
                    if (max_tile_distance == -1 || dist < max_tile_distance) {
                        if (dist < shortest || ret == null) {
                            if (linked_targets[i].tile_data.item == check_targets[j]) {
                                ret = linked_targets[i];
                                shortest = dist;
                            }
                        }
                    }
                }
            }

            if(ret != null) {
                LevelManager.instance.getCurrentLevel().resetSubGoals();
                return ret;
            }
        }
        // Reached only when no earlier pass found a tile; this pass ignores item tags.
        for (int i = 0; i < linked_targets.Count; i++) {
            int dist = LevelManager.instance.getCurrentLevel().lengthToTile(linked_targets[i], false);

            if (dist > 0) {
                if (max_tile_distance == -1 || dist < max_tile_distance) {
                    if (dist < shortest || ret == null) {
                        ret = linked_targets[i];
                        shortest = dist;
                    }
                }
            }
        }

        return ret;
    }

    public bool canUse() {
        return m_can_use;
    }

    public void setCanUse(bool a_can_use, bool a_fade = true, bool a_visual = true) {
        // A highlighted bell is un-highlighted before it is disabled.
        if(!a_can_use && highlightInterface.isHighlighted) {
            highlightInterface.off(false);
        }
        m_can_use = a_can_use;
        highlightInterface.canHighlight = a_can_use;

        tk2dSprite sprt = GetComponent<tk2dSprite>();
        // a_visual false changes usability without touching the sprite color, as the block-cover
        // path in Update does. Fades take one second; an instant disable recolors only when
        // m_can_use_full_alpha is set.
        if (a_visual) {
            if (a_can_use) {
                if (a_fade) {
                    DOTween.To(() => { return sprt.color; }, x => sprt.color = x, LevelManager.spriteColor(sprt, false), 1f).SetEase(Ease.Linear);
                } else {
                    sprt.color = LevelManager.spriteColor(sprt, false);
                }
            } else {
                if (a_fade) {
                    DOTween.To(() => { return sprt.color; }, x => sprt.color = x, LevelManager.spriteColor(sprt, true), 1f).SetEase(Ease.Linear);
                } else {
                    if (m_can_use_full_alpha) {
                        sprt.color = LevelManager.spriteColor(sprt, true);
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Block cover is checked every frame before any other gate, and counts only when
        // canBeCoveredByBlock is set. Entering cover disables use without changing the look and
        // remembers the block; leaving it re-enables use and may fire the secret-bell achievement
        // callback.
        var cov = LevelManager.instance.coveredByBlock(new Vector2(transform.position.x, transform.position.y));

        if (cov != null && canBeCoveredByBlock) {
            setCanUse(false, false, false);
            coveringBlock = cov;
        }else if(cov == null && coveringBlock) {
            setCanUse(true, false, false);
            coveringBlock = cov;
            if(achievement_on_cover_block)
                Repin.inst.repin_walk.m_repin_path.doCallback("callback:achievement:secret_bell");
        }

        // Unusable bells, bells waiting for reactivate, and frames where LevelManager.isOsfPlaying
        // is true all skip input and the wobble.
        if (!m_can_use || m_spam || LevelManager.instance.isOsfPlaying()) {
            return;
        }

        // A highlighted bell wobbles by 2 degrees each way; when the highlight ends it rotates
        // back to its base over 0.25 seconds and the wobble tween is killed.
        if (highlightInterface.isHighlighted && highlight_tween == null && isBell) {
            rotateHighlightRight();
        }else if(!highlightInterface.isHighlighted && highlight_tween != null) {
            transform.DOLocalRotate(new Vector3(0f, 0f, m_start_rotation), 0.25f);
            DG.Tweening.TweenExtensions.Kill(highlight_tween);
            highlight_tween = null;
        }

        if (PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate ||PavilionInput.wasTouched()) {
            // Activation needs no covering block, an open BellDoor if there is one, a covering
            // lamp that is on if there is one, and no level fade-in.
            if (coveringBlock == null && (m_door == null || m_door.isOpen)) {
                if (covering_lamp == null || covering_lamp.isOn) {
                    if (!LevelManager.instance.fadingIn) {
                        GameObject cursor = GameObject.FindGameObjectWithTag("cursor");
                        // Despite the names, cursorPos holds the interaction point and objectPos
                        // the cursor; the distance is the same either way.
                        Vector2 cursorPos = new Vector2(m_mid_go.transform.position.x, m_mid_go.transform.position.y);
                        Vector2 objectPos = new Vector2(cursor.transform.position.x, cursor.transform.position.y);
                        float distance = Mathf.Abs(Vector2.Distance(cursorPos, objectPos));

                        if(distance < interaction_distance * 0.01f) {
                            for (int i = 0; i < spline_walker.Count; i++) {
                                spline_walker[i].resetPosition();
                                spline_walker[i].start_automatic = true;
                            }

                            bell_animation.Play();
                            DG.Tweening.TweenExtensions.Kill(highlight_tween);
                            highlight_tween = null;
                            // Resetting the amplitude lets a new ring restart a full swing even if
                            // a previous swing is still running.
                            m_rotation_speed = 10f;

                            foreach(Butterfly butterfly in butterflies) {
                                if (butterfly.idle) {
                                    butterfly.startMove();
                                }
                            }

                            if (canCallRepin) {
                                Repin.inst.bell = this;
                            }

                            var sm = LevelManager.instance.playSound(bell_sound, null);
                            // m_spam blocks further rings; bells clear it through the effect's
                            // tweens, and switches through the immediate reactivate call.
                            m_spam = true;
                            if (isBell) {
                                rotateRight();
                                spawnBellEffect();
                            } else {
                                // A switch toggles on_off_sprite by alpha. Turning it off also
                                // resets Repin's traversal when his target is one of this bell's
                                // linked tiles, and puts him back into traverse state if
                                // handleBasic succeeds.
                                if (on_off_sprite != null && on_off_sprite.color.a == 0f) {
                                    on_off_sprite.color = new Vector4(1f,1f,1f,1f);
                                } else if(on_off_sprite != null) {
                                    on_off_sprite.color = new Vector4(1f, 1f, 1f, 0f);

                                    if (hasTargetTile(Repin.inst.target)) {
                                        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
                                        var result = Repin.inst.repin_walk.m_repin_path.handleBasic(true, true);
                                        if (result) {
                                            Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                                        }
                                    }
                                }
                                reactivate();
                            }
                            LevelManager.instance.activateBellPointFromName(linked_target, spline_walker);

                            // With an eyetracker, highlighting stays off after a ring until
                            // reactivate enables it again.
                            if (LevelManager.instance.hasEyetracker) {
                                highlightInterface.canHighlight = false;
                                highlightInterface.off(false);
                            }

                            if(callback_on_interaction != string.Empty) {
                                Repin.inst.repin_walk.m_repin_path.doCallback(callback_on_interaction);
                            }
                        }
                    }
                }
            }
        }
    }

    public bool hasTargetTile(Tile a_tile) {
        // Tiles are matched by index, not by reference.
        foreach(Tile tile in linked_targets) {
            if(tile.index == a_tile.index) {
                return true;
            }
        }

        return false;
    }

    public bool isOn() {
        if(on_off_sprite != null) {
            // Only an alpha of exactly 1 counts as on.
            if(on_off_sprite.color.a == 1f) {
                return true;
            }
        }

        return false;
    }

    public void turnOffOnOffSprite() {
        if (on_off_sprite != null) {
            if (on_off_sprite.color.a == 1f) {
                on_off_sprite.color = new Vector4(1f, 1f, 1f, 0f);
            }
        }
    }

    public void reactivate() {
        highlightInterface.canHighlight = true;
        m_spam = false;
    }

    public void spawnBellEffect() {
        // The zero relative move is only a 1.2-second timer that calls reactivate.
        transform.DOMove(new Vector3(0f, 0f, 0f), 1.2f).SetRelative().OnComplete(reactivate);
        for (int i = 0; i < m_bell_effect.Count; i++) {
            tk2dSprite spt = m_bell_effect[i];

            // Each effect sprite restarts at half scale and grows to 1.2 over two seconds,
            // starting 0.5 seconds after the one before; the last also calls reactivate when done.
            spt.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            spt.color = LevelManager.spriteColor(spt, true);
            float scale = 1.2f;
            if (i == m_bell_effect.Count - 1) {
                spt.transform.DOScale(new Vector3(scale, scale, spt.scale.z), 2f).SetEase(Ease.Linear).SetDelay(i * 0.5f).OnComplete(reactivate);
            } else {
                spt.transform.DOScale(new Vector3(scale, scale, spt.scale.z), 2f).SetEase(Ease.Linear).SetDelay(i * 0.5f);
            }
        }
    }

    public void rotateHighlightRight() {
        // The two highlight methods chain into each other through OnComplete, swinging 2 degrees
        // each way every half second until Update kills highlight_tween.
        highlight_tween = transform.DOLocalRotate(new Vector3(0f, 0f, m_start_rotation + 2f), 0.5f).OnComplete(rotateHighlightLeft);
    }

    public void rotateHighlightLeft() {
        highlight_tween = transform.DOLocalRotate(new Vector3(0f, 0f, m_start_rotation - 2f), 0.5f).OnComplete(rotateHighlightRight);
    }

    public void rotateRight() {
        // From 10, the amplitude at each right swing is 10, 8.5, 7, 5.5, 4, 2.5 and 1. It then
        // becomes -0.5, so the swing stops after seven right-left pairs, and the last left tween
        // ends at base plus 0.5.
        if (m_rotation_speed < 0.1f) {
            return;
        }
        transform.DOLocalRotate(new Vector3(0f, 0f, m_start_rotation + m_rotation_speed), 0.5f).OnComplete(rotateLeft);
        m_rotation_speed -= 1.5f;
    }

    public void rotateLeft() {
        // Uses the already reduced amplitude, so each left swing is 1.5 degrees smaller than the
        // right swing before it.
        transform.DOLocalRotate(new Vector3(0f, 0f, m_start_rotation - m_rotation_speed), 0.5f).OnComplete(rotateRight);
    }
}

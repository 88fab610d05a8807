/*
 * Drives one interactive lamp whose shadow blocks level tiles while the lamp is off. Start wires
 * up highlighting, registers the lamp with LevelManager, restores its on/off state from the save
 * data and, for an off lamp, disables the tiles under its shadows. Update polls input each frame.
 * When the player activates a nearby lamp, it asks LevelManager to activate or deactivate it,
 * choosing by the shadow's current alpha. turnOn and turnOff apply the change: they store the
 * state, show or hide the shadow, enable or disable tiles and toggle the covering bells. turnOff
 * can also stop Repin if his next path tiles fall into shadow. The shadow sprite's alpha is the
 * state that Update, isShadowActive, changeLayer and disable all read.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Lamp : MonoBehaviour {
    public GameObject lamp_collision;                   // Lamp collider and one of two interactable.
    public tk2dSprite shadow_sprite;                // Sprite representing the shadow.
    public tk2dSprite lower_shadow;                 // Sprite representing the shadow.
    public LightBlockStatic lower_shadow_light_block_Static;
    public Vector2 shadow_center = new Vector2(0, 0);
    public List<GameObject> additional_shadows = new List<GameObject>();
    public List<tk2dSprite> additional_gfx = new List<tk2dSprite>();
    public bool canScare = true;
    public float distance = 100.0f;
    public string layer = string.Empty;             // Layer the lamp belongs to.
    public string second_layer = string.Empty;      // Layer the lamp belongs to.
    private float interaction_distance = 120.0f;    // Interactivity radius for lamp.
    public string id = string.Empty;
    public int saveId = -1;
    public float highlightTime = 1.0f;
    public GameObject highlight_sprite;
    public GameObject nonInteractivShadow;
    public bool nonInteractiveShadowOn = false;
    public tk2dSprite switch_sprite_base;
    public tk2dSprite switch_sprite;
    public bool disableMessage = false;
    public bool isOn;
    public bool nonInteractive = false;
    public bool permanent_layer_change;
    public bool has_changed_layer;
    public bool disabled;
    private List<Tile> m_disabled_tiles = new List<Tile>();
    public string turn_off_callback = string.Empty;
    private bool changedLayer = false;
    public bool forceTurnOn = false;
    public HighlightInterface highlightInterface;       // Interface to handle highlight events.
    public tk2dSprite highlight_gfx_on;                 
    public tk2dSprite highlight_gfx_off;                

    [HideInInspector]
    public List<Bell> cover_bells = new List<Bell>();
    public SplineWalker walker;

    private Cursor m_cursor;                            // Reference to the cursor.


    public bool isSwitched = false;

    void Start()
    {
        // Whatever was assigned in the inspector is replaced by the parent object, so this
        // component must sit on a child of the interactable object.
        lamp_collision = transform.parent.gameObject;
        lamp_collision.name = "Lamp";
        // Both fields start as the sprite on this object, so doSwitch can later swap back to it
        // after switching to switch_sprite.
        shadow_sprite = switch_sprite_base = GetComponent<tk2dSprite>();       // Store the shadow sprite in script.
        // The first child's world position becomes the centre of the shadow's tile check. That
        // means a tk2dSprite child must exist at index 0.
        shadow_center = new Vector2(transform.GetChild(0).GetComponent<tk2dSprite>().transform.position.x, transform.GetChild(0).GetComponent<tk2dSprite>().transform.position.y);
        // Only alpha is zeroed here, so the first child's sprite becomes invisible while keeping
        // its RGB tint.
        transform.GetChild(0).GetComponent<tk2dSprite>().color = new Color(transform.GetChild(0).GetComponent<tk2dSprite>().color.r, transform.GetChild(0).GetComponent<tk2dSprite>().color.g, transform.GetChild(0).GetComponent<tk2dSprite>().color.b, 0.0f);
        lamp_collision.gameObject.tag = "Lamp";                         // Set the tag to interact.

        // Add the interface to highlight the lamps.
        if (highlight_sprite == null)
        {
            // Without a dedicated highlight object, the lamp's interactable parent is highlighted
            // instead.
            highlight_sprite = lamp_collision;
        }
        // A fresh HighlightInterface is added in Start. newHighlightSprite relies on it, so that
        // method can only be called after this line.
        highlightInterface = highlight_sprite.gameObject.AddComponent<HighlightInterface>();
        // A lamp that starts disabled cannot be highlighted until disable(false) sets canHighlight
        // again.
        highlightInterface.canHighlight = !disabled;
        highlightInterface.highlight_alpha = 0.8f;
        highlightInterface.highlight_timer_cap = highlightTime;
        if (!LevelManager.instance.hasEyetracker)
        {
            // Idle highlighting is switched on only when no eyetracker is present.
            highlightInterface.shouldIdle = true;
        }
        // Without an eyetracker, the lamp-on graphic is the highlight sprite. With one, two named
        // eyetracker sprites are built instead, at 1.5 scale, sharing highlight_gfx_on's position,
        // parent and collection.
        if (!LevelManager.instance.hasEyetracker && highlight_gfx_on != null)
            highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(highlight_gfx_on, 0.5f));
        else if(LevelManager.instance.hasEyetracker)
        {
            newHighlightSprite("interactive_highlights_0005_LAMPS_eyetracker_1", highlight_gfx_on.Collection, highlight_gfx_on.transform.position, new Vector2(1.5f, 1.5f), highlight_gfx_on.transform.parent.gameObject);
            newHighlightSprite("interactive_highlights_0005_LAMPS_eyetracker_2", highlight_gfx_on.Collection, highlight_gfx_on.transform.position, new Vector2(1.5f, 1.5f), highlight_gfx_on.transform.parent.gameObject);
        }


        // The lamp-off graphic is registered as a highlight sprite in both modes, with the same
        // 0.5 value as the others.
        if (highlight_gfx_off != null)
            highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(highlight_gfx_off, 0.5f));

        // Add the lamp to the object interaction list for highlights.
        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(lamp_collision.gameObject, interaction_distance), highlight_sprite.gameObject);

        // Add to the tracked lamp list.
        LevelManager.instance.m_lamps.Add(this);

        // Find cursor GameObject.
        if (GameObject.FindGameObjectWithTag("cursor") != null)
            m_cursor = GameObject.FindGameObjectWithTag("cursor").GetComponent<Cursor>();

        // if we don't have a collider set one
        if (lamp_collision.GetComponent<Collider>() == null)
        {
            // A new BoxCollider keeps its default x and y size. Only its depth is set to 0.2; the
            // variable named center actually holds the size.
            BoxCollider bc = lamp_collision.gameObject.AddComponent<BoxCollider>();
            Vector3 center = bc.size;
            center.z = 0.2f;
            bc.size = center;
        }

        // Once save data has loaded, it overrides the inspector's isOn: a stored value of 1 means
        // on, and any other value means off.
        if (SaveManager.INST.loaded) // already loaded the data from the SaveFile
        {
            int value = SaveManager.INST.getLampSaveData(saveId).on;
            if (value == 1)
            {
                isOn = true;
            }
            else
            {
                isOn = false;
            }
        }

        // Check if lamp is on or off.
        if (isOn) // Lamp is ON.
        {

            // Hide the lamp off animation.
            if (highlight_gfx_off != null && highlight_gfx_on != null)
                highlight_gfx_off.gameObject.SetActive(false);

            // Zero alpha hides the shadow at once. Later, Update sees alpha 0 and treats the next
            // activation as turning the lamp off.
            shadow_sprite.color = new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0);       // Immediately hide the shadow.
            foreach (tk2dSprite spt in additional_gfx)
                spt.color = new Color(spt.color.r, spt.color.g, spt.color.b, 0);
            // The switch sprite is hidden as well, so neither candidate shadow shows while the
            // lamp is on.
            if (switch_sprite != null)
                switch_sprite.color = new Color(switch_sprite.color.r, switch_sprite.color.g, switch_sprite.color.b, 0);
            if (lower_shadow != null)
                lower_shadow.color = new Color(lower_shadow.color.r, lower_shadow.color.g, lower_shadow.color.b, 0);

        }
        else      // Lamp is OFF.
        {

            // Hide the lamp on animation.
            if (highlight_gfx_off != null && highlight_gfx_on != null)
                highlight_gfx_on.gameObject.SetActive(false);

            // Covering bells cannot be used while the lamp is off; turnOn makes them usable again.
            foreach(Bell bell in cover_bells)
            {
                bell.setCanUse(false, false, true);
            }
            // Disable tiles that are overlapping the lamp shadow position.
            // Get the Rect of a proximity check of the shadow.
            LevelManager.instance.getCurrentLevel().disableTiles(this, shadow_center.x, shadow_center.y, distance, true, string.Empty, disableMessage, canScare);
            // Each additional shadow disables tiles with the same radius as the main shadow,
            // centred on its own transform position.
            for (int i = 0; i < additional_shadows.Count; ++i)
            {
                LevelManager.instance.getCurrentLevel().disableTiles(this, additional_shadows[i].transform.position.x, additional_shadows[i].transform.position.y, distance, true, string.Empty, disableMessage, canScare);
            }
        }
    }

    /// <summary>
    /// Creates a child sprite whose GameObject name doubles as the sprite name looked up in
    /// a_sprite_data. The sprite starts as fully transparent white and is registered with the
    /// highlight interface using the same 0.5 value as the lamp graphics.
    /// </summary>
    public tk2dSprite newHighlightSprite(string a_name, tk2dSpriteCollectionData a_sprite_data, Vector3 a_position, Vector2 a_scale, GameObject a_parent = null)
    {
        GameObject highlight = new GameObject();
        highlight.name = a_name;
        if (a_parent != null) {
            highlight.transform.parent = a_parent.transform;
        }
        highlight.transform.position = a_position;
        tk2dSprite spt = tk2dSprite.AddComponent(highlight, a_sprite_data, a_sprite_data.GetSpriteIdByName(a_name));
        spt.transform.localScale = new Vector3(a_scale.x, a_scale.y, 1.0f);
        spt.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(spt, 0.5f));
        return spt;
    }

    /// <summary>
    /// Swaps which sprite counts as the shadow and copies the old colour, alpha included, so the
    /// lamp's visible state carries over. For example, with isSwitched false the switch sprite
    /// takes over; with it true, the base sprite returns. The isSwitched flag itself is not changed
    /// here.
    /// </summary>
    public void doSwitch()
    {
        if (switch_sprite == null) return;
        Color tempColor = shadow_sprite.color;
        if (isSwitched)
        {
            shadow_sprite = switch_sprite_base;
        }
        else
        {
            shadow_sprite = switch_sprite;
        }
        shadow_sprite.color = tempColor;
           
    }

    // Check inputted string to see if it is a layer this lamp can effect.
    public bool hasLayer(string a_layer)
    {
        // A lamp answers to two layers; matching either one is enough.
        if (a_layer == layer || a_layer == second_layer)
        {
            // Found the layer;
            return true;
        }
        // Not this layer.
        return false;

    }

    /// <summary>
    /// changedLayer flips on every call. Only on the calls that set it to true, and only while the
    /// shadow is visible (alpha above 0.1), does the disabled flag flip.
    /// </summary>
    public void changeLayer() {
        changedLayer = !changedLayer;
        if (changedLayer) {
            Color col = shadow_sprite.color;
            if (col.a > 0.1f) {
                disabled = !disabled;
            }
        }

        // The non-interactive shadow is only considered while the main shadow is visible.
        if(nonInteractivShadow != null) {
            Color origCol = shadow_sprite.color;
            if (origCol.a > 0.1f) {
                Color col = nonInteractivShadow.GetComponent<tk2dSprite>().color;
                // The tween direction depends on whether the non-interactive shadow is currently
                // faded below 0.1 alpha.
                if (col.a < 0.1f) {
                    DOTween.To(() => (Color)col, x => col = x, LevelManager.spriteColor(nonInteractivShadow.GetComponent<tk2dSprite>(), false), 1.0f).SetEase(Ease.OutSine);
                    col = shadow_sprite.color;
                    DOTween.To(() => (Color)col, x => col = x, LevelManager.spriteColor(shadow_sprite, true), 1.0f).SetEase(Ease.OutSine);
                }
                else {
                    DOTween.To(() => (Color)col, x => col = x, LevelManager.spriteColor(nonInteractivShadow.GetComponent<tk2dSprite>(), true), 1.0f).SetEase(Ease.OutSine);
                    col = shadow_sprite.color;
                    DOTween.To(() => (Color)col, x => col = x, LevelManager.spriteColor(shadow_sprite, false), 1.0f).SetEase(Ease.OutSine);
                }
            }
        }
    }

    // Turn this lamp on and stop interactions.
    public void turnOn()
    {
        // The on state is written to the save data before any visuals change.
        SaveManager.INST.getLampSaveData(saveId).on = 1;
        isOn = true;       // Store on state.

        // Change to the lamp on animation.
        if (highlight_gfx_off != null && highlight_gfx_on != null)
        {
            highlight_gfx_on.gameObject.SetActive(true);
            highlight_gfx_off.gameObject.SetActive(false);
        }
	
        // The shadow is hidden without a tween, unlike disable, which fades over a_time.
        shadow_sprite.color = new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0);       // Immediately hide the shadow.
        foreach (tk2dSprite spt in additional_gfx)
            spt.color = new Color(spt.color.r, spt.color.g, spt.color.b, 0);
	
        // Enable tiles that are overlapping the lamp shadow position.
        // Get the Rect of a proximity check of the shadow.
        m_disabled_tiles.AddRange(LevelManager.instance.getCurrentLevel().disableTiles(null, shadow_center.x, shadow_center.y, distance, false, string.Empty, disableMessage, canScare));

        // Tiles under the main and additional shadows are re-enabled with no owner. Their returned
        // lists accumulate in m_disabled_tiles until turnOff clears it.
        for (int i = 0; i < additional_shadows.Count; ++i)
        {
            m_disabled_tiles.AddRange(LevelManager.instance.getCurrentLevel().disableTiles(null,
        additional_shadows[i].transform.position.x,
        additional_shadows[i].transform.position.y,
        distance,
        false, string.Empty, disableMessage, canScare));
        }

        // The lower shadow is hidden together with the main shadow.
        if (lower_shadow != null)
            lower_shadow.color = new Color(lower_shadow.color.r, lower_shadow.color.g, lower_shadow.color.b, 0);

        foreach (Bell bell in cover_bells)
        {
            // While the lamp is on, the covering bells become usable.
            bell.setCanUse(true, false, true);
        }
    }

    // Turn this lamp off and retain interactions.
    public void turnOff()
    {
        // The off state is saved first, before the optional callback can change disabled.
        SaveManager.INST.getLampSaveData(saveId).on = 0;
        // A named callback is only handled when one is set. If Repin's walking position lies
        // inside this object's circle collider, the shadow sprite is swapped and the canFallTent
        // callback runs. The callback's result then decides whether the lamp becomes disabled.
        if (turn_off_callback != string.Empty) {
            CircleCollider2D col = this.GetComponent<CircleCollider2D>();
            if (col != null) {
                if (col.OverlapPoint(new Vector2(Repin.inst.repin_walk.transform.position.x, Repin.inst.repin_walk.transform.position.y))) {
                    doSwitch();                    
                    Repin.inst.repin_walk.m_repin_path.doCallback("callback:canFallTent");
                }
            }
            disabled = Repin.inst.repin_walk.m_repin_path.doCallback("callback:" + turn_off_callback);
        }
        isOn = false;      // Store off state.

        // Change to the lamp off animation.
        if (highlight_gfx_off != null && highlight_gfx_on != null)
        {
            highlight_gfx_on.gameObject.SetActive(false);
            highlight_gfx_off.gameObject.SetActive(true);
        }


        // Alpha 1 shows the shadow at once, which makes isShadowActive true and turns the next
        // activation into turning the lamp on.
        shadow_sprite.color = new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 1);       // Immediately show the shadow.
        foreach (tk2dSprite spt in additional_gfx)
            spt.color = new Color(spt.color.r, spt.color.g, spt.color.b, 1);


        // The tiles disabled under every shadow are collected so Repin's upcoming path can be
        // checked against them below.
        List<Tile> disabled_tiles = new List<Tile>(LevelManager.instance.getCurrentLevel().disableTiles(this, shadow_center.x, shadow_center.y, distance, true, string.Empty, disableMessage, canScare));   // Disable tiles that are overlapping the lamp shadow position.

        for (int i = 0; i < additional_shadows.Count; ++i)
        {
            disabled_tiles.AddRange(LevelManager.instance.getCurrentLevel().disableTiles(this,
                additional_shadows[i].transform.position.x,
                additional_shadows[i].transform.position.y,
                distance,
                true, string.Empty, disableMessage, canScare));
        }

        Tile repin_tile = LevelManager.instance.getCurrentLevel().getRepinTile();

        // The bridge tile reachable from Repin's tile is marked not DISABLED only for the path
        // query that follows, and is set back to DISABLED afterwards.
        Tile bridge_tile = LevelManager.instance.getCurrentLevel().bridgeTileWithinReach(repin_tile.tile_data.position, true);
        if (bridge_tile != null)
            bridge_tile.DISABLED = false;

        // Repin is only stopped when there is no bridge tile or no path to it.
        if (bridge_tile == null || LevelManager.instance.getCurrentLevel().getPathTo(bridge_tile, true).Count == 0) // If no bridge tile to bridge to
        {
            // Stopping also requires Repin's tile to fail isNotBottomTopLadder, Repin not already
            // scared, and a current path with a non-negative index.
            if (!repin_tile.isNotBottomTopLadder() && !Repin.inst.scared && LevelManager.instance.getCurrentLevel().m_current_path != null && LevelManager.instance.getCurrentLevel().m_path_index > -1)      // And repin is on the bottom of a bottom to top ladder
            {
                // index counts path tiles from Repin's current position, starting at 1.
                int index = 1;
                bool cancelLoop = false;
                // At most four tiles are checked, fewer if the path ends first. Example: if the
                // tile two steps past m_path_index is disabled, index is 3 and Repin slides; a hit
                // on the current or next tile gives index 1 or 2 and a sudden stop.
                for (int i = LevelManager.instance.getCurrentLevel().m_path_index; i < LevelManager.instance.getCurrentLevel().m_current_path.Count; ++i)
                {
                    Tile t = LevelManager.instance.getCurrentLevel().m_current_path[i].owner;
                    foreach (Tile tile in disabled_tiles)   // And the next tile on his path is being disabled by the lamp
                    {
                        if (tile.index == t.index)
                        {
                            if (index > 2)
                            {
                                Repin.inst.slide = true;
                            }
                            else
                            {
                                Repin.inst.suddenStop = true;       // Have repin drop
                            }
                            cancelLoop = true;
                            break;
                        }
                    }
                    // The break happens after the fourth tile, when index is 4, so indexes 1 to 4
                    // are the only ones examined.
                    if (cancelLoop || index > 3)
                       break;


                    index += 1;
                }
            }
        }
        // Restores the bridge tile's DISABLED flag that was cleared for the path query.
        if (bridge_tile != null)
            bridge_tile.DISABLED = true;

        // The list built by turnOn is emptied now that those tiles are disabled again.
        m_disabled_tiles.Clear();

        if (lower_shadow != null)
            lower_shadow.color = new Color(lower_shadow.color.r, lower_shadow.color.g, lower_shadow.color.b, 1);
        foreach (Bell bell in cover_bells)
        {
            // Bells go back to unusable while the lamp is off, matching Start.
            bell.setCanUse(false, false, true);
        }
    }

    // Return wether the lamp is on or off.
    public bool isShadowActive()
    {
        // Alpha above 0.5 means the shadow is showing. turnOff sets alpha 1 and turnOn sets 0, so
        // a visible shadow corresponds to an off lamp.
        if (shadow_sprite.color.a > 0.5f)
            return true;

        return false;
    }

    public bool canLayerChange() {
        // Returns false only when a permanent change is set and a layer change has already
        // happened.
        if (permanent_layer_change && has_changed_layer) {
            return false;
        }
        return true;
    }

    public void disable(bool a_disable, float a_time = 1.0f) {
        // Setting disabled makes Update return at once, so the lamp stops reacting to input.
        disabled = a_disable;

        if (a_disable) {
            // An active highlight is switched off so a disabled lamp is not left highlighted.
            if (highlightInterface.isHighlighted) {
                highlightInterface.off(false);
            }
        }

        if (a_disable) {
            // The shadow and every extra graphic tween over a_time toward the colour
            // LevelManager.spriteColor returns with true.
            DOTween.To(() => (Color)shadow_sprite.color, x => shadow_sprite.color = x, LevelManager.spriteColor(shadow_sprite, true), a_time).SetEase(Ease.OutSine);
            for (int i = 0; i < additional_gfx.Count; ++i) {
                tk2dSprite sprt = additional_gfx[i];
                DOTween.To(() => (Color)sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, true), a_time).SetEase(Ease.OutSine);
            }
        }
        else if (!isShadowActive() && !isOn) {
            DOTween.To(() => (Color)shadow_sprite.color, x => shadow_sprite.color = x, LevelManager.spriteColor(shadow_sprite, false), a_time).SetEase(Ease.OutSine);
            for (int i = 0; i < additional_gfx.Count; ++i) {
                tk2dSprite sprt = additional_gfx[i];
                DOTween.To(() => (Color)sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, false), a_time).SetEase(Ease.OutSine);
            }
        }

        highlightInterface.canHighlight = !a_disable;
        // The non-interactive shadow toggles on every call while the lamp is off, whatever
        // a_disable is, and nonInteractiveShadowOn records which way it went.
        if (nonInteractivShadow != null && !isOn)
        {
            tk2dSprite sprt = nonInteractivShadow.GetComponent<tk2dSprite>();
            if(!nonInteractiveShadowOn)
            {
                nonInteractiveShadowOn = true;
                DOTween.To(() => (Color)sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, false), a_time).SetEase(Ease.OutSine);
            }
            else
            {
                nonInteractiveShadowOn = false;
                DOTween.To(() => (Color)sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, true), a_time).SetEase(Ease.OutSine);
            }

            // When the non-interactive shadow has a child, that child's position is the centre
            // used to disable its tiles, or to re-enable them when the shadow toggles off.
            if(nonInteractivShadow.transform.childCount > 0)
            {
                GameObject child = nonInteractivShadow.transform.GetChild(0).gameObject;
                Vector2 shadowPos = new Vector2(child.transform.position.x, child.transform.position.y);
                if(nonInteractiveShadowOn)
                    LevelManager.instance.getCurrentLevel().disableTiles(null, shadowPos.x, shadowPos.y, distance, true, string.Empty, disableMessage, canScare);
                else
                    LevelManager.instance.getCurrentLevel().disableTiles(null, shadowPos.x, shadowPos.y, distance, false, string.Empty, disableMessage, canScare);
            }
        }
    }
	/// <summary>
	/// Runs every frame, but returns at once while disabled or while no camera exists.
	/// </summary>
	void Update()
    {
        if (disabled) {
            return;
        }

        if (LevelManager.instance.camera() == null) {
            return;
        }

        Ray ray = LevelManager.instance.camera().raw_camera().ScreenPointToRay(Input.mousePosition);
        GameObject cursor = GameObject.FindGameObjectWithTag("cursor");
        if (cursor != null) {
            ray = LevelManager.instance.camera().raw_camera().ScreenPointToRay(LevelManager.instance.camera().WorldToScreenPoint(cursor.transform.position));
        }

        // Unless forceTurnOn is set, an interaction on a BlockInteract object under the cursor
        // blocks the lamp for this frame.
        GameObject curs_inter = LevelManager.instance.m_cursor.GetComponent<Cursor>().m_interact.Key;
        if (!forceTurnOn)
            if (curs_inter != null) {
                if (curs_inter.tag == "BlockInteract") {
                    return;
                }
            }

        // Input is ignored while isOsfPlaying reports true.
        if (!LevelManager.instance.isOsfPlaying()) {
            // Activation can come from the activate button, auto-activation by the highlight, a
            // touch, or a forced turn-on.
            if (PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate || PavilionInput.wasTouched() || forceTurnOn) {
                Vector2 v1 = new Vector2(lamp_collision.transform.position.x, lamp_collision.transform.position.y); 
                Vector2 v2 = new Vector2(cursor.transform.position.x, cursor.transform.position.y);

                float dist = Mathf.Abs(Vector2.Distance(v1, v2));
                // The radius is scaled down: 120 × 0.01 gives 1.2 world units between the lamp
                // object and the cursor. A forced turn-on skips this check.
                if (!forceTurnOn && dist > interaction_distance * 0.01f) {
                    return;
                }

                // auto-activate doesn't re-highlight lamps unless the eyetracker is on
                if (LevelManager.instance.hasEyetracker) {
                    // With an eyetracker, the highlight is turned off and auto-highlighting is
                    // reset after each activation.
                    highlightInterface.off(true);
                    highlightInterface.resetAutoHighlight();
                }

                // Any visible shadow means the lamp is off, so it is activated. If LevelManager
                // accepts it and a walker is attached, the walker restarts from its initial
                // position in automatic mode.
                if (shadow_sprite.color.a > .0f) {
                    LevelManager.instance.playSound("r_light_on");
                    if (LevelManager.instance.setActiveLamp(this) && walker != null) {
                        walker.resetPosition();
                        walker.start_automatic = true;
                    }
                }
                else {
                    LevelManager.instance.playSound("r_light_off");
                    LevelManager.instance.deActivateLamp(this);
                }

                // The distance from Repin's animation to this lamp is compared with 600 to set
                // repinClose.
                float difX = LevelManager.instance.m_repin_animation.transform.position.x - transform.position.x;
                float difY = LevelManager.instance.m_repin_animation.transform.position.y - transform.position.y;
                float squareDis = Mathf.Sqrt(difX * difX + difY * difY);
                if (squareDis < 600)
                {
                    Repin.inst.repinClose = true;
                }
                else
                {
                    Repin.inst.repinClose = false;
                }

                // lampHasChange is set only when neither slide nor suddenStop is set at this
                // point.
                if (!Repin.inst.slide && Repin.inst.suddenStop == false)
                {
                    Repin.inst.lampHasChange = true;
                }


                
                // forceTurnOn is used only once and is cleared after each activation that passes
                // the checks.
                forceTurnOn = false;
            }
        }
    }
}

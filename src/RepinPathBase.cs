/*
 * Base class for the character's path controller. Subclasses implement the abstract state machine
 * for walking, idling, falling, pausing and traversing. The base class holds shared tuning fields
 * and a table of named string callbacks. doCallback takes a string such as "callback:name:arg",
 * looks up the name and runs that callback with the argument. Callbacks act on the current level,
 * its tiles, LevelManager.instance, Repin.inst and scene objects. Many of them set
 * return_after_callback. doCallback hands that flag back to its caller and then clears it, so the
 * caller learns that the callback took over the character's movement or animation.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.Globalization;

/// <summary>
/// Repins basic state handling
/// </summary>
public abstract class RepinPathBase {

    /// <summary>
    /// Only declared here; no method in this class reads or writes it.
    /// </summary>
    public Tile next_target = null;

    /// <summary>
    /// Used by wait to look up animation clips by name. The other callbacks go through
    /// repin_walk.m_repin_animation instead.
    /// </summary>
    public RepinAnimation m_animation = null;

    /// <summary>
    /// Flag for if this is called after or not
    /// </summary>
    public bool m_osf_ended = false;

    public bool m_act_after_osf = true;
    
    /// <summary>
    /// DOTween easing for movement tweens. It starts as linear, and nothing in this class changes
    /// it.
    /// </summary>
    public DG.Tweening.Ease m_tween_ease = DG.Tweening.Ease.Linear; 

    public AnimationFactory step_animator = null;

    /// <summary>
    /// The walker that owns this path. Callbacks use it directly or through Repin.inst.repin_walk
    /// to change scale, position, animation and the dontUpdate flag.
    /// </summary>
    public RepinWalk repin_walk;

    public float m_max_idle_time = 1.0f;
    public bool can_interupt_pause = false;
    public float m_randomIdleAnimationCounter = 0.0f;

    /// <summary>
    /// NaN until setZOverride parses a value from a callback argument. NaN never compares equal to
    /// anything, including itself, so code that reads this needs float.IsNaN to tell whether it was
    /// set.
    /// </summary>
    public float z_override = float.NaN;

    public Vector2 pos_offset = new Vector2(0, 0);

    public float offset = 0.0f;

    /// <summary>
    /// Replaced by setRepinSpeed with the parsed argument, and forced to 0.5 by canFallTent.
    /// </summary>
    public float speed_multiplier = 1.0f;
    /// <summary>
    /// pushBox copies the pushed box's delay into this.
    /// </summary>
    public float delay = 0.0f;


    protected string m_state_type = string.Empty;
    /// <summary>
    /// Both pause values are -1 at rest. resetPause puts them back to -1.
    /// </summary>
    public float m_pause_time = -1.0f;
    public float m_pause_current = -1.0f;
    /// <summary>
    /// Checked by resetPause to decide whether handleAfterPause runs after a pause is cleared.
    /// </summary>
    public bool m_pause_traverse = true;


    /// <summary>
    /// Maps each callback name to its handler. The constructor fills it, and doCallback reads from
    /// it. Dictionary.Add throws on a duplicate key, so each name can be registered only once.
    /// </summary>
    public Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();
    /// <summary>
    /// Set by callbacks that have taken over movement. doCallback returns it and resets it to
    /// false, so it never leaks into the next callback.
    /// </summary>
    protected bool return_after_callback = false;

    /// <summary>
    /// Arms trainStationEnd. canFallTent sets it to true, trainStationTentInside clears it and sets
    /// it again after a one-second tween, and trainStationEnd clears it once it has acted.
    /// </summary>
    private bool canFallInTent = false;
    /// <summary>
    /// Set to 0 by canFallTent and to -1 by trainStationEnd. It is not read anywhere in this class.
    /// </summary>
    public float canFallInTentAuto = -1.0f;
    public bool tentBats = false;


    /// <summary>
    /// Subclass-implemented state machine. The callbacks below drive it with setState,
    /// resetTraverseData, setIdle, pause and handleBasic. A common sequence is to reset traverse
    /// data, idle, then either stop updates or start a new traverse.
    /// </summary>
    public abstract void setState(RepinWalk.RepinState a_state);
    public abstract RepinWalk.RepinState getState();
    public abstract void setIdle(Tile a_current_tile = null, Tile a_last_tile = null, bool a_scared = false);
    public abstract void transportToTile(Tile a_to_tile);
    public abstract void update();
    public abstract void fallToTile(Tile a_tile, Tile a_from_tile, string a_force_direction = "", string a_animation_override = "", bool a_fall_direct = false);
    public abstract bool handleTileMessage(string a_message, Tile a_current_tile, Tile a_last_tile);
    public abstract bool hasTraverseChanged();
    public abstract void resetTraverseData();
    public abstract bool startTraverse();
    public abstract void endTraverse(Tile a_tile);
    public abstract void traverse(bool a_restart);
    /// <summary>
    /// The default of -2 for a_time differs from the -1 that resetPause uses for its unset values.
    /// </summary>
    public abstract void pause(float a_time = -2.0f, bool a_traverse = true);
    public abstract bool handleBasic(bool a_directh_path = true, bool a_linked_target_direct = true);
    public abstract bool handleOnDark();
    public abstract void handleChangeOnTraverse();
    public abstract bool handleOnInvestigate();
    public abstract bool handleBellCall();
    public abstract bool handleAfterFall();
    public abstract bool handleAfterOSF();
    public abstract void handleAfterPause();


    /// <summary>
    /// Registers the named callbacks with doCallback. activateGoal, turnOnLightReal,
    /// apartmentStarted and resetPause are not in the table, so they cannot be reached by name.
    /// Registration runs in the base constructor, before any subclass constructor body.
    /// </summary>
    public RepinPathBase()
    {
        callbacks.Add("achievement", achievement);
        callbacks.Add("goForGoal", goForGoal);
        callbacks.Add("churchWhiteKnight", churchWhiteKnight);
        callbacks.Add("startWhiteKnight", startWhiteKnight);
        callbacks.Add("forceToNextWp", forceToNextWp);
        callbacks.Add("setTrainZ", setTrainZ);
        callbacks.Add("wait", wait);
        callbacks.Add("showVisions", showVisions);
        callbacks.Add("hideGhosts", hideGhosts);
        callbacks.Add("spejjPavilion", spejjPavilion);
        callbacks.Add("toggleRepinGfx", toggleRepinGfx);
        callbacks.Add("longJumpTo", longJumpTo);
        callbacks.Add("toggleAOD", toggleAOD);
        callbacks.Add("undergroundPavilionMirrorStart", undergroundPavilionMirrorStart);
        callbacks.Add("undergroundPavilionMirror", undergroundPavilionMirror);
        callbacks.Add("lookAtUndergroundPavilion", lookAtUndergroundPavilion);
        callbacks.Add("undergroundSecond", undergroundSecond);
        callbacks.Add("toggleTrans", toggleTrans);
        callbacks.Add("secretSign", secretSign);
        callbacks.Add("changeLayer", changeLayer);
        callbacks.Add("coastFirstEnd", coastFirstEnd);
        callbacks.Add("setHurt", setHurt);
        callbacks.Add("butterfly", butterfly);
        callbacks.Add("bgm_stop", bgm_stop);
        callbacks.Add("setZOverride", setZOverride);
        callbacks.Add("setRepinSpeed", setRepinSpeed);
        callbacks.Add("crackGateBigDoor", crackGateBigDoor);
        callbacks.Add("openGateBigDoor", openGateBigDoor);
        callbacks.Add("playAnim", playAnim);
        callbacks.Add("bgm", bgm);
        callbacks.Add("goToCurrentWp", goToCurrentWp);
        callbacks.Add("prevUndergroundWp", prevUndergroundWp);
        callbacks.Add("showWaterHouse", showWaterHouse);
        callbacks.Add("startHoleSmoke", startHoleSmoke);
        callbacks.Add("holeSmoke", holeSmoke);
        callbacks.Add("rumbleTrain", rumbleTrain);
        callbacks.Add("crashTrain", crashTrain);
        callbacks.Add("toggleFirstUnderground", toggleFirstUnderground);
        callbacks.Add("toggleForceScaredIdle", toggleForceScaredIdle);
        callbacks.Add("undergroundDen", undergroundDen);
        callbacks.Add("undergroundBox", undergroundBox);
        callbacks.Add("apartmentFirst", apartmentFirst);
        callbacks.Add("disableGO", disableGO);
        callbacks.Add("pushBox", pushBox);
        callbacks.Add("lastLightLake", lastLightLake);
        callbacks.Add("nextLevel", nextLevel);
        callbacks.Add("goToTile", goToTile);
        callbacks.Add("setAbility", setAbility);
        callbacks.Add("disableTile", disableTile);
        callbacks.Add("disableTileInstant", disableTileInstant);
        callbacks.Add("flipMirror", flipMirror);
        callbacks.Add("coastScene", coastScene);
        callbacks.Add("undergroundEntrance", undergroundEntrance);
        callbacks.Add("turnOnLight", turnOnLight);
        callbacks.Add("trailerStart", trailerStart);
        callbacks.Add("endTrailer", endTrailer);
        callbacks.Add("callBell", callBell);
        callbacks.Add("shrineLight", shrineLight);
        callbacks.Add("mansionGate", mansionGate);
        callbacks.Add("mansionPortal", mansionPortal);
        callbacks.Add("bridgeScene", bridgeScene);
        callbacks.Add("nextLevelShaft", nextLevelShaft);
        callbacks.Add("turnBellOff", turnBellOff);
        callbacks.Add("pavilionDen", pavilionDen);
        callbacks.Add("setPortal", setPortal);
        callbacks.Add("resetSubGoal", resetSubGoal);
        callbacks.Add("startCoastMist", startCoastMist);
        callbacks.Add("startApartment", startApartment);
        callbacks.Add("trainStationEnd", trainStationEnd);
        callbacks.Add("startBeam", startBeam);
        callbacks.Add("trainStationTentInside", trainStationTentInside);
        callbacks.Add("planka", planka);
        callbacks.Add("canFallTent", canFallTent);
        callbacks.Add("repinMirror", repinMirror);
        callbacks.Add("setStuckTo", setStuckTo);
        callbacks.Add("enableTile", enableTile);
        callbacks.Add("setScrollArea", setScrollArea);
    }


    /// <summary>
    /// Example: "callback:goToTile:a1_tile95" splits into {"callback","goToTile","a1_tile95"} with
    /// idx 0. That is three parts, so goToTile receives "a1_tile95". "callback:wait" has two parts,
    /// so wait receives an empty string. A prefix such as "x:callback:bgm:song" moves idx to 1. If
    /// the argument itself holds a colon, there are more than idx+3 parts, and nothing is called.
    /// Unknown names are ignored.
    /// </summary>
    public bool doCallback(string a_callback)
    {
        string[] splits;
        int idx = 0;
        // Text without the marker is treated as a bare callback name with no argument.
        if (a_callback.Contains("callback:"))
        {
            splits = a_callback.Split(':');
            for(int i = 0; i < splits.Length; i++)
            {
                if(splits[i] == "callback"){
                    idx = i;
                    break;
                }
            }
        }
        else
        {
            // With idx still 0, this builds a two-element array whose slot 1 holds the whole
            // string. The length check below then takes the empty-argument branch.
            splits = new string[idx + 2];
            splits[idx + 1] = a_callback;
        }

        // Fewer than idx+3 parts means no argument follows the name, so the handler gets an empty
        // string.
        if(splits.Length < idx + 3 && callbacks.ContainsKey(splits[idx + 1]))
        {
            callbacks[splits[idx + 1]](string.Empty);
        }
        else if(splits.Length == idx + 3 && callbacks.ContainsKey(splits[idx + 1]))
        {
            callbacks[splits[idx + 1]](splits[idx + 2]);
        }

        // Read and reset in one step, so each result reflects only this call.
        bool ret = return_after_callback;
        return_after_callback = false;
        return ret;
    }



    /// <summary>
    /// sets an ability 
    /// </summary>
    /// <param name="a_ability"></param>
    public void setAbility(string a_ability)
    {
        // Expects "name=bool", for example "light_block=true", as setPortal and undergroundSecond
        // pass it. Convert.ToBoolean accepts "true" or "false" in any letter case and throws on
        // other text. A missing '=' makes sec[1] out of range.
        string[] sec = a_ability.Split('=');
        LevelManager.instance.ability_manager.setAbility(sec[0], System.Convert.ToBoolean(sec[1]));
    }

    public void flipMirror(string a_string)
    {
        // Switches the mirror character to the opposite of its current active state.
        if(LevelManager.instance.mirror_manager.isActive)
        {
            LevelManager.instance.mirror_manager.activateMirrorCharacter(false);
        }
        else
        {
            LevelManager.instance.mirror_manager.activateMirrorCharacter(true);
        }
    }

    public void undergroundEntrance(string a_string)
    {
        // Stops the walker from updating. The call below disables the tile named "firstTile",
        // resets the path and sets return_after_callback.
        Repin.inst.repin_walk.dontUpdate = true;
        disableTile("firstTile");
    }

    public void turnOnLight(string a_string)
    {
        // The new empty object is tweened only so that OnComplete fires after three seconds. Its
        // movement has no other use.
        GameObject dummy = new GameObject();
        dummy.transform.DOLocalMoveY(20.0f, 3.0f).OnComplete(turnOnLightReal);
    }

    public void turnOnLightReal()
    {
        // Expects the level to have at least one lamp. It always forces the first one on.
        Lamp lamp = LevelManager.instance.m_lamps[0];
        lamp.forceTurnOn = true;
    }

    public void enableTile(string a_tile_name)
    {
        // An empty or unknown tile name does nothing.
        if(a_tile_name == string.Empty)
        {
            return;
        }

        Tile target = LevelManager.instance.getCurrentLevel().tileFromName(a_tile_name, string.Empty);

        if(target == null)
        {
            return;
        }
        // LOCKED is cleared around the DISABLED write and then restored. The tile ends up enabled
        // with its lock state unchanged.
        bool locked = target.LOCKED;
        target.LOCKED = false;
        target.DISABLED = false;
        target.LOCKED = locked;
    }
    


    /// <summary>
    /// Mirrors enableTile but sets DISABLED to true. Unlike disableTile, it leaves goal data and
    /// the character's path untouched.
    /// </summary>
    public void disableTileInstant(string a_tile_name)
    {
        if(a_tile_name == string.Empty)
        {
            return;
        }

        Tile target = LevelManager.instance.getCurrentLevel().tileFromName(a_tile_name, string.Empty);

        if(target == null)
        {
            return;
        }
        bool locked = target.LOCKED;
        target.LOCKED = false;
        target.DISABLED = true;
        target.LOCKED = locked;
    }

    public void nextLevel(string a_string)
    {
        LevelManager.instance.changeToNextLevel();
    }

    //Can be used with start positions too.
    //Attached to a message with "callback:goToTile:a1_tile95"
    public void goToTile(string a_tile_name)
    {
        // An empty or unknown name leaves return_after_callback false, so the caller keeps its
        // normal handling.
        if(a_tile_name == string.Empty)
        {
            return;
        }

        Tile target = LevelManager.instance.getCurrentLevel().tileFromName(a_tile_name, string.Empty);

        if(target == null)
        {
            return;
        }

        // Clears the old traverse before walkTo plans the new path. Switching to traverse and
        // silencing the current tile's message then stops that message from firing again while the
        // character leaves.
        repin_walk.m_repin_path.resetTraverseData();
        LevelManager.instance.walkTo(target, false);
        setState(RepinWalk.RepinState.traverse);
        Repin.inst.onTile.disableMessage();
        return_after_callback = true;
        
    }

    //goTo currentWp
    public void goToCurrentWp(string a_tile_name)
    {
        repin_walk.m_repin_path.resetTraverseData();
        LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().current_underground_wp, false);
        setState(RepinWalk.RepinState.traverse);
        Repin.inst.onTile.disableMessage();
        return_after_callback = true;
    }

    //Disables the tile repin is on if no string is found
    public void disableTile(string a_tile_name)
    {
        // With no name, only the tile the character stands on is disabled. This early return skips
        // the path reset and leaves return_after_callback unset.
        if(a_tile_name == string.Empty)
        {
            Tile curr = Repin.inst.onTile;
            if(curr != null)
            {
                curr.DISABLED = true;
            }
            return;
        }

        Tile target = LevelManager.instance.getCurrentLevel().tileFromName(a_tile_name, string.Empty);

        if(target == null)
        {
            return;
        }
        
        // Unlocked first so the goal fields and DISABLED can be changed. It is locked again
        // further down.
        target.LOCKED = false;
        // A disabled goal is recorded in the tile's save data. It loses its names, link and door.
        // It is removed from both goal_tiles and m_target_tiles, so it cannot be picked as a
        // target again.
        if(target.tile_data.goal)
        {
            SaveManager.INST.getTileSaveData(target.index).disabledGoal = true;
                                    
            target.m_tile_name = string.Empty;
            target.m_object_name = string.Empty;
            target.m_object_name_safe = string.Empty;
            target.tile_data.name = string.Empty;
            target.tile_data.goal = false;
            target.m_safe_goal = false;
            target.tile_data.link = string.Empty;
            target.tile_data.unlockDoor = string.Empty;
            
            LevelManager.instance.getCurrentLevel().goal_tiles.Remove(target);
            LevelManager.instance.getCurrentLevel().m_target_tiles.Remove(target);

            // The loop does not break, so the last remaining goal with a non-empty unlockDoor
            // becomes m_goal_tile. If none has one, m_goal_tile keeps its previous value.
            foreach(Tile t in LevelManager.instance.getCurrentLevel().goal_tiles)
            {
                if(t.tile_data.unlockDoor.Length > 0)
                {
                    LevelManager.instance.getCurrentLevel().m_goal_tile = t;
                }
            }
        }
        
        target.DISABLED = true;
        target.LOCKED = true;

        // Writes the changed tile back into the level by index.
        LevelManager.instance.getCurrentLevel().setTile(target.index, target);
        target = LevelManager.instance.getCurrentLevel().tileFromIndex(target.index);

        // Replans from the current position with handleBasic(false, true), so a path that ran
        // through the disabled tile is not kept.
        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
        Repin.inst.repin_walk.m_repin_path.handleBasic(false, true);
        return_after_callback = true;
    }

    /// <summary>
    /// Used only by the delayed tweens in trailerStart. An unknown name does nothing.
    /// </summary>
    public void activateGoal(string a_string)
    {
        Tile goal = LevelManager.instance.getCurrentLevel().tileFromName(a_string, string.Empty);

        if(goal != null)
        {
            repin_walk.m_repin_path.resetTraverseData();
            LevelManager.instance.walkTo(goal, false);
            setState(RepinWalk.RepinState.traverse);
        }
    }

    //Resticts the goals to be subgoals
    public void resetSubGoal(string a_string)
    {
        // Every tile whose name matches gets its goal flag set back to true.
        List<Tile> goals = LevelManager.instance.getCurrentLevel().tilesFromName(a_string, false);

        for(int i = 0; i < goals.Count; i++)
        {
            goals[i].tile_data.goal = true;
        }
    }


    public void trailerStart(string a_string)
    {
        // The message is cleared so the tile does not start the trailer again.
        Repin.inst.onTile.tile_data.message = string.Empty;
        GameObject dummy = new GameObject();
        // Argument "g" waits 3.5 seconds and any other argument waits 3 seconds. After the wait,
        // the argument is used as the name of the goal tile to walk to.
        if(a_string == "g")
        {
            dummy.transform.DOLocalMoveY(20.0f, 3.5f).OnComplete(() => {activateGoal(a_string);});
        }
        else
        {
            dummy.transform.DOLocalMoveY(20.0f, 3.0f).OnComplete(() => {activateGoal(a_string);});
        }
        
    }

    /// <summary>
    /// canFallTent also writes speed_multiplier, with a fixed 0.5.
    /// </summary>
    public void setRepinSpeed(string a_string)
    {
        // float.Parse throws on text that is not a number and reads '.' as the decimal separator
        // whatever the current culture.
        speed_multiplier = float.Parse(a_string, CultureInfo.InvariantCulture);
    }

    public void endTrailer(string a_string)
    {
        return_after_callback = true;
        // Negating the x scale mirrors the sprite, so the character faces the other way before the
        // pray loop starts.
        repin_walk.transform.localScale = new Vector3(-repin_walk.transform.localScale.x, repin_walk.transform.localScale.y, repin_walk.transform.localScale.z);
        repin_walk.m_repin_animation.setRepinAnimation("RepinPrayLoop", false);
    }

    public void callBell(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Expects an object tagged "bigBell" that has a BigBell component. FindGameObjectWithTag
        // returns null when none exists, and GetComponent then throws.
        BigBell bell = GameObject.FindGameObjectWithTag("bigBell").GetComponent<BigBell>();
        bell.bellFeedback();
    }

    public void shrineLight(string a_string)
    {
        tk2dSprite sprt = GameObject.FindGameObjectWithTag("Train").GetComponent<tk2dSprite>();
        // Tweens the color of the sprite tagged "Train" over one second toward the value that
        // LevelManager.spriteColor gives for it.
        DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor(sprt, false), 1.0f);
    }

    public void mansionGate(string a_side)
    {
        // Stores 1 under "mansionGate" plus the side, then asks the portal to open that side.
        Repin.inst.canAffect = false;
        Save.SetInt("mansionGate" + a_side, 1);
        bool did_anything = GameObject.FindGameObjectWithTag("MansionPortal").GetComponent<MansionPortal>().openGate(a_side);


        return_after_callback = true;
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinInvestOneHandAlt", false);
        Repin.inst.onTile.tile_data.message = string.Empty;
        // The character is put in an idle state and its updates are stopped after the investigate
        // animation is set. Nothing in this method turns updates back on.
        Repin.inst.repin_walk.dontUpdate = true;
    }

    public void mansionPortal(string a_string)
    {
        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        // Forces a fixed x scale of -1 rather than flipping the current one, so the facing is the
        // same every time.
        Repin.inst.repin_walk.transform.localScale = new Vector3(-1.0f, 1, 1);
        Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinMansionDoorClosedIdle", false);
        return_after_callback = true;
    }

    public void disableGO(string a_name)
    {
        // GameObject.Find returns only active objects, so a name that is missing or already
        // inactive does nothing.
        GameObject go = GameObject.Find(a_name);

        if(go != null)
        {
            go.SetActive(false);
        }
    }

    public void bridgeScene(string a_string)
    {
        // Switches the scene to its bridge look: full color blend, a lightning flash, the blink
        // disabled, ambient particles and weather hidden, dark mist fired, books and sun wheels
        // animated, and bridges moved to z -0.2.
        LevelManager.instance.amplify_color.BlendAmount = 1.0f;
        Repin.inst.onTile.tile_data.message = string.Empty;
        LevelManager.instance.lightningFlash(1, 1);
        LevelManager.instance.m_blink.disable();
        WaterParticleSpawner[] waterParticleSpawners = GameObject.FindObjectsOfType<WaterParticleSpawner>();
        foreach (WaterParticleSpawner wps in waterParticleSpawners) {
            // Water particle spawners whose clip is "DarkMist" stay active. All others are
            // deactivated.
            if(wps.clip_name != "DarkMist")
                wps.gameObject.SetActive(false);
        }
        WeatherConfig m_weather = GameObject.FindObjectOfType<WeatherConfig>();
        if (m_weather != null) {
            m_weather.gameObject.SetActive(false);
        }

        GameObject[] dark_mist = GameObject.FindGameObjectsWithTag("DarkMist");
        for (int i = 0; i < dark_mist.Length; i++) {
            dark_mist[i].GetComponent<WaterParticleSpawner>().fire(true);
        }
        Book[] books = GameObject.FindObjectsOfType<Book>();
        foreach (Book book in books) {
            book.startAnimation();
        }

        GameObject[] sun_wheels = GameObject.FindGameObjectsWithTag("SunWheel");
        for (int i = 0; i < sun_wheels.Length; i++) {
            tk2dSprite sprt = sun_wheels[i].GetComponent<tk2dSprite>();
            DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor(sprt, false), 1.0f);
        }

        GameObject[] bridges = GameObject.FindGameObjectsWithTag("Bridge");
        for (int i = 0; i < bridges.Length; i++)
        {
            bridges[i].transform.position = new Vector3(bridges[i].transform.position.x, bridges[i].transform.position.y, -0.2f);
        }

        // The ambient rain and wind are stopped and taken out of the background music list, and
        // "serpent_voice" is started and added to it. The list is how LevelManager tracks
        // background music.
        LevelManager.instance.m_cursor.instantUpgrade(true);
        LevelManager.instance.stopAllOfSound("rain outside");
        LevelManager.instance.m_background_music.Remove("rain outside");
        LevelManager.instance.stopAllOfSound("wayfaring_wind");
        LevelManager.instance.m_background_music.Remove("wayfaring_wind");
        LevelManager.instance.playSound("serpent_voice", null, 0);
        LevelManager.instance.m_background_music.Add("serpent_voice");
    }

    /// <summary>
    /// Runs the book and sun-wheel part of bridgeScene without the lighting, particle or sound
    /// changes.
    /// </summary>
    public void coastScene(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        Book[] books = GameObject.FindObjectsOfType<Book>();
        foreach (Book book in books) {
            book.startAnimation();
        }

        GameObject[] sun_wheels = GameObject.FindGameObjectsWithTag("SunWheel");
        for (int i = 0; i < sun_wheels.Length; i++)
        {
            tk2dSprite sprt = sun_wheels[i].GetComponent<tk2dSprite>();
            DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor(sprt, false), 1.0f);
        }
    }

    public void startCoastMist(string a_string)
    {
        WaterParticleSpawner[] waterParticleSpawners = GameObject.FindObjectsOfType<WaterParticleSpawner>();
        foreach (WaterParticleSpawner wps in waterParticleSpawners) {
            // Only spawners not yet marked startOnWakeUp are fired, and they are marked as they
            // go. A second call does not fire the same spawners again.
            if(wps.startOnWakeUp == false) {
                wps.startOnWakeUp = true;
                wps.fire(true);
            }
        }
    }

    public void nextLevelShaft(string a_string)
    {
        // Sets the shaft level as the next level. The argument is played as a sound and recorded
        // as background music.
        LevelManager.instance.m_nextLevel = "a1_underground_shaft";
        LevelManager.instance.playSound(a_string, null, 0);
        LevelManager.instance.m_background_music.Add(a_string);
    }

    public void turnBellOff(string a_string)
    {
        foreach(Bell bell in LevelManager.instance.m_bells)
        {
            // Only bells whose linked_target matches the current tile's name have their on/off
            // sprite turned off.
            if(bell.linked_target == Repin.inst.onTile.tile_data.name)
            {
                bell.turnOffOnOffSprite();
            }
        }
    }

    public void pavilionDen(string a_string)
    {
        // Expects an active object named "PavilionHolo". Every tk2dSprite under it tweens over one
        // second toward spriteColor with true, where the other tweens in this class pass false.
        GameObject holo = GameObject.Find("PavilionHolo");
        tk2dSprite[] sprites = holo.GetComponentsInChildren<tk2dSprite>();
        for(int i = 0; i < sprites.Length; i++)
        {
            tk2dSprite sprt = sprites[i];
            DOTween.To(()=> sprt.color, x=> sprt.color = x, LevelManager.spriteColor(sprt, true), 1.0f);
        }
    }

    public void undergroundDen(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        UndergroundDen ug = GameObject.FindObjectOfType<UndergroundDen>();
        // The camera moves to the den's camera target. The character is stopped and faces away
        // before the den animation plays.
        LevelManager.instance.camera().followObject(ug.camera_to.gameObject);
        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack", false);
        ug.animate();
        return_after_callback = true;
    }

    public void setPortal(string a_string)
    {
        // Only "portalBedroom" has an effect. It runs the same ability and cursor upgrade as
        // undergroundSecond.
        if (a_string == "portalBedroom")
        {
            setAbility("light_block=true");
            LevelManager.instance.m_cursor.instantUpgrade(true);
        }
    }

    /// <summary>
    /// Not registered as a callback here. It lets the character walk and unlocks the camera.
    /// </summary>
    public void apartmentStarted()
    {
        LevelManager.instance.isWalking = true;
        LevelManager.instance.cameraLocked = false;
    }

    public void startApartment(string a_string)
    {
        TileData td = LevelManager.instance.getCurrentLevel().getStartTile().tile_data;
        // Chooses the apartment setup from the start tile's name. "start_second" activates the
        // second one, and any other name activates the first.
        if (td.name == "start_second") {
            LevelManager.instance.GetComponent<ApartmentManager>().activateSecond();
        } else {
            LevelManager.instance.GetComponent<ApartmentManager>().activateFirst();
        }
    }

    public void trainStationEnd(string a_string)
    {
        // Acts only after canFallTent has armed it. This early exit leaves the flag set.
        if(!canFallInTent)
        {
            return;
        }
        canFallInTentAuto = -1.0f;
        Tile on_tile = Repin.inst.onTile;
        on_tile.tile_data.message = string.Empty;

        // The level change is scheduled 3.5 seconds ahead on both branches, even when no fall can
        // be started.
        LevelManager.instance.doInvoke("changeToNextLevel", 3.5f);
        // On the "trainStationEnd" tile, the character falls left to "tentFallLeft". The fade
        // plays only when the callback had no argument.
        if(on_tile.tile_data.name == "trainStationEnd")
        {
            Repin.inst.repin_walk.m_repin_path.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName("tentFallLeft", string.Empty), on_tile, "left", "RepinScareToFall");
            if(a_string == string.Empty)
            {
                LevelManager.instance.activateFade("tentFallFade");
                
            }
            return_after_callback = true;
        }
        else 
        {
            // From any other tile, the lit tent fade is hidden and the character is stopped. If a
            // "fallToTileEarly" tile exists, the character is moved there and falls from it.
            foreach (Fade f in LevelManager.instance.m_fade_sprites) 
            {
                if (f.name == "tentLit") {
                    f.gameObject.SetActive(false);
                }
            }
            Repin.inst.repin_walk.m_repin_path.resetTraverseData();
            Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
            Repin.inst.repin_walk.dontUpdate = true;
            Tile t = LevelManager.instance.getCurrentLevel().tileFromName("fallToTileEarly", string.Empty);
            if(t != null)
            {
                for(int i = 0; i < LevelManager.instance.m_lamps.Count; i ++)
                {
                    if(LevelManager.instance.m_lamps[i].switch_sprite != null)
                    {
                        LevelManager.instance.m_lamps[i].doSwitch();
                        LampSprite.disableLampSpriteFromLamp(LevelManager.instance.m_lamps[i]);
                        // Lamps with a switch sprite are switched, their lamp sprites disabled and
                        // their own sprite made fully transparent. The tent then reads as dark
                        // during the fall.
                        LevelManager.instance.m_lamps[i].GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    }
                }
                // The fall tile becomes the start tile and the character's tile. Only x and y are
                // copied into the position, so the character's depth is kept.
                LevelManager.instance.getCurrentLevel().setStartTile(t);
                LevelManager.instance.getCurrentLevel().setHasRepinTile(t);
                Repin.inst.repin_walk.transform.position = new Vector3(t.tile_data.position.x, t.tile_data.position.y, Repin.inst.repin_walk.transform.position.z);
                Repin.inst.repin_walk.m_repin_path.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName("tentFallLeft", string.Empty), t, "left", "RepinScareToFall");
                LevelManager.instance.activateFade("tentFallFade");
            }
            // Set even when "fallToTileEarly" is missing and nothing was moved.
            return_after_callback = true;
        }
        // Disarmed, so a later trigger does nothing until canFallTent arms it again.
        canFallInTent = false;
    }

    public void canFallTent(string a_string)
    {
        // Arms the tent fall. It also stops bells from calling the character and halves the
        // walking speed.
        canFallInTentAuto = 0.0f;
        Bell.canCallRepin = false;
        speed_multiplier = 0.5f;
        canFallInTent = true;
    }

    public void trainStationTentInside(string a_string)
    {
        // Disarmed for the length of the tween below.
        canFallInTent = false;
        // Flips x to turn the character around, and resets y and z scale to 1.
        Repin.inst.repin_walk.transform.localScale = new Vector3(-Repin.inst.repin_walk.transform.localScale.x, 1.0f, 1.0f);
        // A relative move of zero over one second serves as a timer. When it ends, the tent fall
        // is armed again and the lamps switched off below are enabled.
        Repin.inst.repin_walk.transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 1.0f).SetRelative(true).OnComplete(()=>
        {
            Debug.LogError("Lamp Disable");
            canFallInTent = true;
            
            for(int i = 0; i < LevelManager.instance.m_lamps.Count; i ++)
            {
                if(LevelManager.instance.m_lamps[i].switch_sprite != null)
                {
                    LevelManager.instance.m_lamps[i].disabled = false;
                }
            }
        });

        
        LevelManager.instance.activateFade("tentLit");

        
        // Lamps with a switch sprite are switched at once and marked disabled until the timer
        // above runs out.
        for(int i = 0; i < LevelManager.instance.m_lamps.Count; i ++)
        {
            if(LevelManager.instance.m_lamps[i].switch_sprite != null)
            {
                LevelManager.instance.m_lamps[i].doSwitch();
                LampSprite.disableLampSpriteFromLamp(LevelManager.instance.m_lamps[i]);
                LevelManager.instance.m_lamps[i].disabled = true;
            }
        }
    }

    public void startBeam(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinInvestOneHandAlt", false);
        // lockSetAnimation is set here and not cleared in this method.
        Repin.inst.repin_walk.m_repin_animation.lockSetAnimation = true;
        // A two-second relative move of zero is a timer. The telescope beam starts when it
        // completes.
        Repin.inst.repin_walk.transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 2.0f).SetRelative().OnComplete(() =>
        {
            MovingTelescope mt = GameObject.FindObjectOfType<MovingTelescope>();
            mt.startBeam();
        });
        return_after_callback = true;
    }

    /// <summary>
    /// Counts the plank stages from 1 to 3. Each planka call uses the current value and then
    /// increments it.
    /// </summary>
    public int plankor_num = 1;
    public void planka(string a_string)
    {
        // Once three stages have played, the counter is 4 and later calls return at once.
        if(plankor_num > 3)
        {
            return;
        }
        tk2dSpriteAnimator anim = GameObject.Find("Planka").GetComponent<tk2dSpriteAnimator>();
        // The stage number selects the clip, and the sound uses the next number. For example, the
        // first call plays "Plankor1" with "crate_2".
        anim.Play("Plankor"+plankor_num);
        LevelManager.instance.playSound("crate_"+(plankor_num+1), null, 0);
        
        // The third stage also plays the foreground clip, turns off messages on every
        // "plankor_tile" tile and sets return_after_callback.
        if(plankor_num == 3)
        {
            return_after_callback = true;
            Train.current.doCooldown(0.1f);
            tk2dSpriteAnimator anim_fg = GameObject.Find("PlankaFG").GetComponent<tk2dSpriteAnimator>();
            anim_fg.Play("Plankor_fg_"+plankor_num);
            List<Tile> ts = LevelManager.instance.getCurrentLevel().tilesFromName("plankor_tile", false);
            foreach(Tile t in ts)
            {
                t.disableMessage();
            }
            // Assigned with '=', so this replaces any handler already on the foreground animator.
            // When the frame event "start" fires, the hole is moved to z -120, the planks to z -5,
            // two objects are hidden and the train shadow fades in.
            anim_fg.AnimationEventTriggered = delegate(tk2dSpriteAnimator a_animator, tk2dSpriteAnimationClip a_clip, int a_frame)
            {
                if (a_clip.GetFrame(a_frame).eventInfo == "start")
                {
                    GameObject holeB = GameObject.Find("HoleFG");
                    tk2dSprite hole = holeB.GetComponent<tk2dSprite>();
                    hole.transform.position = new Vector3(hole.transform.position.x, hole.transform.position.y, -120.0f);
                    anim.transform.position = new Vector3(anim.transform.position.x, anim.transform.position.y, -5.0f);
                    GameObject.Find("Hole (2)").SetActive(false);
                    GameObject.Find("GameObject (3)").SetActive(false);
                    Train.current.fadeInShadowPerm();
                }
            };
        }
        plankor_num++;
    }

    public void repinMirror(string a_string)
    {
        RepinMirror mirror = GameObject.FindObjectOfType<RepinMirror>();
        if(mirror != null)
        {
            // The same mirror is stepped only once. Later calls return as long as it stays stored
            // on Repin.inst.
            if(Repin.inst.repin_mirror == mirror)
            {
                return;
            }
            mirror.stepWaypoint();
            Repin.inst.repin_mirror = mirror;
        }
    }

    public void setStuckTo(string a_string)
    {
        Tile stick = LevelManager.instance.getCurrentLevel().tileFromName(a_string, string.Empty);
        if(stick != null)
        {
            // The named tile is stuck to the LevelManager's game object. An unknown name does
            // nothing.
            stick.stuckTo = LevelManager.instance.gameObject;
        }
    }



    public void lastLightLake(string a_string)
    {
        // Disables the tile the character stands on, then requests a walk to "preGoal".
        disableTile(string.Empty);
        goToTile("preGoal");
        BellAutomatic.canAffectRepin = false;
        return_after_callback = true;
        // The "goal" tile becomes the level's goal and is walked to after the preGoal request,
        // with the state set to traverse.
        LevelManager.instance.getCurrentLevel().m_goal_tile = LevelManager.instance.getCurrentLevel().tileFromName("goal", string.Empty);
        LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, false);
        setState(RepinWalk.RepinState.traverse);
    }

    //PushBox
    public void pushBox(string a_name)
    {
        // Picks the push direction toward the next node of the current path. A node must exist
        // after m_path_index.
        Repin.inst.repin_walk.m_repin_animation.setDirectionAnimation(LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index + 1].owner, 
            "RepinPushBox", "RepinPushBoxDown", Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.gameObject, false);
        
        // Expects an active object with the given name that carries a Box. Its delay is copied
        // into this path's delay field.
        Repin.inst.box = GameObject.Find(a_name).GetComponent<Box>();
        delay = Repin.inst.box.delay;
        // Only when the chosen direction gave the side animation is it replaced by the start
        // variant and the box sound played. The down variant plays as chosen.
        if(Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinPushBox")
        {
            Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinPushBoxStart", false);
            Repin.inst.box.playSound();
        }
         
    }

    public void apartmentFirst(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Clears BookShelf.runningForSign. Only shelves that cannot move are toggled, so every
        // shelf ends up movable without flipping those that already were.
        BookShelf.runningForSign = false;
        BookShelf[] bookshelfs = GameObject.FindObjectsOfType<BookShelf>();
        for(int i = 0; i < bookshelfs.Length; i++)
        {
            if(!bookshelfs[i].canMove)
            {
                bookshelfs[i].toggleCanMove();
            }
        }
    }

    //UndergroundBox
    public void undergroundBox(string a_name)
    {
        // Cancels any active block and stops blocks from being used.
        LevelManager.instance.cancelBlock();
        Block.canUseBlock = false;
        // When a camera exists for this id, the camera pans to it first and the sequence starts
        // once the pan completes. Otherwise the sequence starts at once.
        OSFCamera osf_camera = OSFCamera.osfCameraFromId(a_name);
        if(osf_camera == null)
        {
            LevelManager.instance.osfManager().playOSF("undergroundBox", a_name);
        }
        else
        {
            LevelManager.instance.camera().followObject(osf_camera.gameObject, true).OnComplete(() =>
            {
                LevelManager.instance.osfManager().playOSF("undergroundBox", a_name);
            });
        }

        return_after_callback = true;
        Repin.inst.onTile.tile_data.message = string.Empty;
        Repin.inst.repin_walk.dontUpdate = true;
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
    }

    public void toggleForceScaredIdle(string a_string)
    {
        // Flips the flag, so a second call restores the previous value.
        Repin.inst.forceScareIdle = !Repin.inst.forceScareIdle;
    }

    public void toggleFirstUnderground(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Toggles whether the character can be affected. Calling it twice restores the original
        // value.
        Repin.inst.canAffect = !Repin.inst.canAffect;
    }

    public void startHoleSmoke(string a_string)
    {
        // Fires the particle spawner on every object tagged "DarkMist", as bridgeScene also does.
        GameObject[] dark_mist = GameObject.FindGameObjectsWithTag("DarkMist");
        for (int i = 0; i < dark_mist.Length; i++) {
            dark_mist[i].GetComponent<WaterParticleSpawner>().fire(true);
        }
    }

    public void holeSmoke(string a_string)
    {
        // Expects a SmokePillar in the scene. It animates the pillar, stops the character and
        // sends the camera to the pillar's target.
        SmokePillar sp = GameObject.FindObjectOfType<SmokePillar>();
        sp.animate();
        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        return_after_callback = true;

        Repin.inst.onTile.tile_data.message = string.Empty;
        LevelManager.instance.camera().followObject(sp.to_position, true);
    }

    public void rumbleTrain(string a_string)
    {
        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        return_after_callback = true;
        Repin.inst.onTile.tile_data.message = string.Empty;
        // A 0.05-second relative z move of zero delays the "Aware" animation by that long. The
        // train rumble starts right away if a train exists.
        Repin.inst.repin_walk.transform.DOLocalMoveZ(0.0f, 0.05f).SetRelative(true).OnComplete(()=> {Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("Aware", false);});
        Train t = GameObject.FindObjectOfType<Train>();
        
        if(t != null)
        {
            t.rumble();
        }
    }

    public void longJumpTo(string a_string)
    {
        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        return_after_callback = true;
        // The named tile becomes the start tile and the character's current tile before
        // disableTile runs. disableTile with no name therefore disables this destination tile, not
        // the tile the character was standing on.
        Tile t = LevelManager.instance.getCurrentLevel().tileFromName(a_string, string.Empty);
        LevelManager.instance.getCurrentLevel().setStartTile(t);
        Repin.inst.onTile = t;
        Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinLongJumpShort", false);
        disableTile(string.Empty);
    }

    public void crashTrain(string a_string)
    {
        Repin.inst.repin_walk.m_repin_path.resetTraverseData();
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        return_after_callback = true;
        // Works like longJumpTo, with the long jump animation. It also clears the destination's
        // message and crashes the train if one exists.
        Tile t = LevelManager.instance.getCurrentLevel().tileFromName(a_string, string.Empty);
        LevelManager.instance.getCurrentLevel().setStartTile(t);
        Repin.inst.onTile = t;
        Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinLongJump", false);
        disableTile(string.Empty);
        Repin.inst.onTile.tile_data.message = string.Empty;
        Train train = GameObject.FindObjectOfType<Train>();
        if (train != null)
        {
            train.crash();
        }
    }

    public void showWaterHouse(string a_string)
    {
        GameObject.FindObjectOfType<HouseWater>().show();
    }

    public void prevUndergroundWp(string a_name)
    {
        // Does not step back when the current waypoint already has this name and is a goal.
        if(LevelManager.instance.getCurrentLevel().current_underground_wp.tile_data.name == a_name && LevelManager.instance.getCurrentLevel().current_underground_wp.tile_data.goal)
        {
            return;
        }
        LevelManager.instance.getCurrentLevel().prevUndergroundWp(a_name);
    }

    public void bgm(string a_name)
    {
        // Starts the named sound and records it as background music. bgm_stop removes it again.
        Repin.inst.onTile.tile_data.message = string.Empty;
        LevelManager.instance.playSound(a_name, null, 0);
        LevelManager.instance.m_background_music.Add(a_name);
    }

    public void bgm_stop(string a_name)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Fades out every instance of the named sound over five seconds, then removes it from the
        // background music list.
        LevelManager.instance.fadeOutAllOfSound(a_name, 5.0f, true);
        LevelManager.instance.m_background_music.Remove(a_name);
    }

    public void playAnim(string a_anim)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // setRepinAnimation returns a float, which is passed to pause as the pause length.
        float pause = Repin.inst.repin_walk.m_repin_animation.setRepinAnimation(a_anim, false);
        Repin.inst.repin_walk.m_repin_path.pause(pause);
        return_after_callback = true;
    }

    public void openGateBigDoor(string a_string)
    {
        // openGateBigDoor runs the door's first stage. crackGateBigDoor runs the second stage and
        // also takes over the character.
        UndergroundGateBigDoor dr = GameObject.FindObjectOfType<UndergroundGateBigDoor>();
        dr.firstStage();
    }

    public void crackGateBigDoor(string a_string)
    {
        UndergroundGateBigDoor dr = GameObject.FindObjectOfType<UndergroundGateBigDoor>();
        dr.secondStage();
        Repin.inst.onTile.tile_data.message = string.Empty;
        return_after_callback = true;
    }

    public void setZOverride(string a_string)
    {
        // Parses with the invariant culture, so '.' is the decimal separator. Text that is not a
        // number throws.
        z_override = float.Parse(a_string, CultureInfo.InvariantCulture);
    }

    public void butterfly(string a_id)
    {
        Butterfly[] bflies = GameObject.FindObjectsOfType<Butterfly>();
        for(int i = 0; i < bflies.Length; i++)
        {
            if(bflies[i].id == a_id)
            {
                // Only idle butterflies with a matching id start moving. Ones already moving are
                // left alone.
                if(bflies[i].idle)
                {
                    bflies[i].startMove();
                }
            }
        }
    }

    public void setHurt(string a_hurt)
    {
        // Only the exact text "false" clears the hurt state. Any other argument, including an
        // empty one, sets it.
        Repin.inst.repin_walk.m_repin_animation.setHurt(a_hurt == "false" ? false : true);
    }

    public void coastFirstEnd(string a_string)
    {
        // Acts only when closestTile finds no bridge tile. In that case it walks to the closest
        // train tile.
        Tile closest = LevelManager.instance.closestTile(LevelManager.instance.getCurrentLevel().m_bridge_tiles);
        if(closest == null)
        {
            Repin.inst.repin_walk.m_repin_path.resetTraverseData();
            Tile t = Train.closestTrainTile();
            // The traverse data was already reset, even if walkTo fails. On success, the current
            // tile's message is disabled for two seconds, the state becomes traverse and the
            // caller is told.
            if(t != null && LevelManager.instance.walkTo(t, false))
            {
                Repin.inst.onTile.disableMessage(2.0f);
                setState(RepinWalk.RepinState.traverse);
                return_after_callback = true;
                return;
            }
        }
    }

    public void changeLayer(string a_layer_name)
    {
        // Switches the layer, then clears the message and disables the tile the character stands
        // on.
        DisableLayer.changeToLayer(a_layer_name);
        Repin.inst.onTile.tile_data.message = string.Empty;
        disableTile(string.Empty);
    }

    public void secretSign(string a_string)
    {
        SecretSign[] signs = GameObject.FindObjectsOfType<SecretSign>();
        foreach(SecretSign sign in signs)
        {
            if(sign.id == a_string)
            {
                // Only a sign that is at least partly visible and has a matching id reacts. The
                // character faces using the sign's scale and pauses for 2.25 seconds. Every
                // matching visible sign runs this.
                if(sign.GetComponent<tk2dSprite>().color.a > 0.0f)
                {
                    sign.isOn = true;
                    Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinDiscoverPath", false);
                    Repin.inst.repin_walk.transform.localScale = new Vector3(sign.scale, 1.0f, 1.0f);
                    
                    Repin.inst.onTile.tile_data.message = string.Empty;
                    return_after_callback = true;
                    pause(2.25f);
                }
            }
        }
    }

    public void toggleTrans(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        float end = 0.0f;
        // Below half alpha counts as hidden. Hidden becomes 1, and visible becomes 0.
        if(Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.a < 0.5f)
        {
            end = 1.0f;
        }

       // The shadow gets half the sprite's alpha, so 0.5 when shown and 0 when hidden. Both colors
       // are reset to white.
       Repin.inst.repin_walk.shadow.color = new Color(1.0f, 1.0f, 1.0f, (end * 0.5f) );
       Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color = new Color(1.0f, 1.0f, 1.0f, end );
    }

    public void undergroundSecond(string a_string)
    {
        // Same ability and cursor upgrade as the "portalBedroom" branch of setPortal.
        setAbility("light_block=true");
        LevelManager.instance.m_cursor.instantUpgrade(true);
    }

    public void lookAtUndergroundPavilion(string a_string)
    {
        return_after_callback = true;
        Repin.inst.onTile.tile_data.message = string.Empty;
        Repin.inst.repin_walk.dontUpdate = true;
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);

        Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack", false);

        // A five-second relative move of zero is the wait. After it, updates resume, and the state
        // switches to traverse only when handleBasic reports a path.
        Repin.inst.repin_walk.transform.DOMove(new Vector3(0, 0, 0.0f), 5.0f).SetRelative().OnComplete(()=>{
            Repin.inst.repin_walk.dontUpdate = false;
            if(Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
            {
                Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
            }
            });
    }


    public void undergroundPavilionMirror(string a_string)
    {
        return_after_callback = true;
        Repin.inst.onTile.tile_data.message = string.Empty;
        // The character is stopped and left idle. This method does not resume updates.
        Repin.inst.repin_walk.dontUpdate = true;
        Repin.inst.repin_walk.m_repin_path.setIdle(null, null);
        UndergroundPavilionMirror uppm = GameObject.FindObjectOfType<UndergroundPavilionMirror>();
        uppm.animate();
    }

    public void undergroundPavilionMirrorStart(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Expects an UndergroundPavilionMirror in the scene and starts its dark character moving.
        UndergroundPavilionMirror uppm = GameObject.FindObjectOfType<UndergroundPavilionMirror>();
        uppm.move_dark_repin();
    }

    public void toggleAOD(string a_id)
    {
        // Every AlphaOnDistance whose id matches is toggled, so several objects can share an id.
        for(int i = 0; i < AlphaOnDistance.all_aod.Count; i++)
        {
            if(AlphaOnDistance.all_aod[i].id == a_id)
            {
                AlphaOnDistance.all_aod[i].toggle();
            }
        }
    }

    public void toggleRepinGfx(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Alpha above 0.1 counts as visible. The toggle keeps the sprite's RGB, changes only alpha
        // between 0 and 1, and switches the shadow object to match.
        if(repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.a > 0.1f)
        {
            repin_walk.m_repin_animation.m_animated_sprite.Sprite.color = new Color(repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.r, repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.g, repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.b, 0.0f);
            repin_walk.shadow.gameObject.SetActive(false);
        }
        else
        {
            repin_walk.m_repin_animation.m_animated_sprite.Sprite.color = new Color(repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.r, repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.g, repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.b, 1.0f);
            repin_walk.shadow.gameObject.SetActive(true);
        }
    }

    public void spejjPavilion(string a_string)
    {
        repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack", false);
        return_after_callback = true;
        Repin.inst.onTile.tile_data.message = string.Empty;
        Repin.inst.repin_walk.dontUpdate = true;
        GameObject pavillion = GameObject.Find(a_string);
        // The camera follows the named object after 0.25 seconds. The woman starts running after
        // 3.5 seconds and runs for one second.
        LevelManager.instance.camera().followObject(pavillion).SetDelay(0.25f);

        GameObject woman = GameObject.Find("Woman");
        GameObject woman_to = GameObject.Find("WomanTo");

        woman.transform.DOMove(woman_to.transform.position, 1.0f).SetEase(Ease.Linear).SetDelay(3.5f).OnStart(()=>{
            woman.GetComponent<tk2dSpriteAnimator>().Play("RunDown");
        }).OnComplete(()=>{
            woman.GetComponent<tk2dSpriteAnimator>().Play("idleFront");
            // When she arrives, the camera is released. A further one-second zero move on
            // "WomanTo" acts as a timer, so updates resume about 5.5 seconds after the call,
            // followed by traverse if handleBasic finds a path.
            LevelManager.instance.camera().followObject(null);
            woman_to.transform.DOMove(new Vector3(0, 0, 0.0f), 1.0f).SetRelative().OnComplete(()=>{
                Repin.inst.repin_walk.dontUpdate = false;
                if(Repin.inst.repin_walk.m_repin_path.handleBasic(true, true))
                {
                    Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                }
                });
        });
    }

    public void hideGhosts(string a_string)
    {
        // Hides the ghosts of every PortalApartment in the scene.
        PortalApartment[] pas = GameObject.FindObjectsOfType<PortalApartment>();
        foreach(PortalApartment pa in pas)
        {
            pa.hideGhosts();
        }
    }

    public void showVisions(string a_string)
    {
        repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack", false);
        return_after_callback = true;
        Repin.inst.onTile.tile_data.message = string.Empty;
        // The character is stopped facing away while the den shows its visions. Updates are not
        // resumed here.
        Repin.inst.repin_walk.dontUpdate = true;

        UndergroundDen uden = GameObject.FindObjectOfType<UndergroundDen>();
        uden.showVisions();
    }
    
    public void wait(string a_string)
    {
        // If the argument is not a clip name, it is taken as a number of seconds. A clip name is
        // handed to playAnim instead.
        if(m_animation.m_animated_sprite.GetClipByName(a_string) == null)
        {
            // Uses the previous path node as the last tile, or none when the path index is 0.
            setIdle(Repin.inst.onTile, LevelManager.instance.getCurrentLevel().m_path_index > 0 ? LevelManager.instance.getCurrentLevel().m_current_path[LevelManager.instance.getCurrentLevel().m_path_index - 1].owner : null, false);
            float wait_seconds = 0.0f;
            // Parses with the invariant culture. If parsing fails, wait_seconds stays 0. For
            // example, "1.5" pauses for 1.5 seconds.
            float.TryParse(a_string, NumberStyles.Float, CultureInfo.InvariantCulture, out wait_seconds);
            Repin.inst.repin_walk.m_repin_path.pause(wait_seconds);
            return_after_callback = true;
            Repin.inst.onTile.tile_data.message = string.Empty;
        }else{
            playAnim(a_string);
        }
    }

    public void setTrainZ(string a_string)
    {
        // The argument names the train object, but the z value is parsed from the current tile's
        // name with the current culture. A name that does not parse gives z 0.
        Train train = GameObject.Find(a_string).GetComponent<Train>();
        float z = 0.0f;
        float.TryParse(Repin.inst.onTile.tile_data.name, out z);
        train.transform.position = new Vector3(train.transform.position.x, train.transform.position.y, z);
        Repin.inst.onTile.tile_data.message = string.Empty;
    }

    public void forceToNextWp(string a_string)
    {
        // When the current waypoint is not the named one, it is disabled and the level advances to
        // the next waypoint. The walk below then goes to the waypoint that is current after this
        // step.
        if(LevelManager.instance.getCurrentLevel().current_underground_wp.tile_data.name != a_string)
        {
            LevelManager.instance.getCurrentLevel().current_underground_wp.DISABLED = true;
            LevelManager.instance.getCurrentLevel().nextUndergroundWp();
        }
        // canAffect is turned off and restCanAffect is set. The character is idled, its traverse
        // is reset and it walks to the current waypoint. This callback does not set
        // return_after_callback.
        Repin.inst.canAffect = false;
        Repin.inst.restCanAffect = true;
        setIdle(null, null);
        resetTraverseData();
        LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().current_underground_wp, false);
        setState(RepinWalk.RepinState.traverse);
        Repin.inst.onTile.tile_data.message = string.Empty;
    }


    public void startWhiteKnight(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Expects a WhiteKnight in the scene and starts its church sequence.
        GameObject.FindObjectOfType<WhiteKnight>().startChurch();
    }

    /// <summary>
    /// Plays the repin animation for looking upwards to the white knight, make sure there is a trigger with the message 'callback:startWhiteKnight'
    /// </summary>
    public void churchWhiteKnight(string a_string)
    {
        // Flips the character to face the other way and stops its updates. Nothing in this method
        // resumes them.
        repin_walk.transform.localScale = new Vector3(-repin_walk.transform.localScale.x, repin_walk.transform.localScale.y, repin_walk.transform.localScale.z);
        repin_walk.m_repin_animation.setRepinAnimation("RepinIdleBack", false);
        return_after_callback = true;
        Repin.inst.onTile.tile_data.message = string.Empty;
        Repin.inst.repin_walk.dontUpdate = true;

    }

    /// <summary>
    /// Go to path to the goal
    /// </summary>
    public void goForGoal(string a_string)
    {
        Repin.inst.onTile.tile_data.message = string.Empty;
        // Only a successful walkTo toward the level goal tells the caller that the callback took
        // over. The walk passes true as the second argument, where the other walks here pass
        // false.
        if(LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().m_goal_tile, true))
        {
            return_after_callback = true;
        }
    }

    //Achievements
    public void achievement(string a_string)
    {
        // Maps a short key to an achievement id.
        string id = string.Empty;
        if(a_string == "scare")
        {
            id = "ACHIEVEMENT_ID_SCARE";
        }
        else if(a_string == "secret_bell")
        {
            id = "ACHIEVEMENT_ID_SECRET_BELL";
        }
        else if(a_string == "orbs")
        {
            id = "ACHIEVEMENT_ID_ORBS";
        }
        else if(a_string == "mural")
        {
            id = "ACHIEVEMENT_ID_MURAL";
        }
        else if(a_string == "faces")
        {
            id = "ACHIEVEMENT_ID_FACES";
        }
        else if(a_string == "vantage_point")
        {
            id = "ACHIEVEMENT_ID_VANTAGE_POINT";
        }
        else if(a_string == "beam")
        {
            id = "ACHIEVEMENT_ID_BEAM"; 
        }
        else if(a_string == "end")
        {
            id = "ACHIEVEMENT_ID_END";
        }
        // Reporting is skipped in the editor and in the demo. Unity's Social.ReportProgress takes
        // percent progress, so 100 marks full completion. The callback only logs and ignores the
        // success value.
        if(!Application.isEditor && !MenuManager.isDemo) {
            Social.ReportProgress(id, 100, (bool success) => {
                Debug.Log("Achievement " + id);
            });
        }
    }

    public void setScrollArea(string a_string)
    {
        // Parses with the invariant culture and stores the result as the camera's screen_bound.
        // Text that is not a number throws.
        LevelManager.instance.camera().screen_bound = float.Parse(a_string, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Not a callback. It clears the pause-interrupt flag, restores both pause values to -1, and
    /// runs handleAfterPause only when m_pause_traverse is true.
    /// </summary>
    public void resetPause()
    {
        can_interupt_pause = false;
        m_pause_time = -1.0f;
        m_pause_current = -1.0f;
        if(m_pause_traverse)
        {
            handleAfterPause();
        }
    }
}

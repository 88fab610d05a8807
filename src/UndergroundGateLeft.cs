/*
 * Runs the one-phase drawer sequence for the left underground gate. init builds a drawer, a key, a
 * connection line and two on/off button pairs, all parented to the camera. play locks the camera
 * and slides them down for one second, and then openDrawer puts an interaction point on the key.
 * closeDrawer is the only phase delegate: it recolours the left buttons and calls endDrawer, which
 * slides everything back up. After two seconds endDrawer reaches end, which destroys those objects
 * and unlocks the camera, and it also plays the "GateLeft" animation.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UndergroundGateLeft : OnScreenFeedback
{
    List<tk2dSpriteCollectionData> m_data_list;
    tk2dSprite drawer_sprite;
    tk2dSprite key_sprite;
    tk2dSprite shadow_sprite;
    public bool initialized = false;
    GameObject drawer_go;
    GameObject key_go;
    /// <summary>
    /// Sprites that follow the drawer. Each init that builds the scene adds five: the connection
    /// line and the on and off sprite of both button pairs. play and endDrawer move every entry by
    /// the same relative offset, and end clears the list.
    /// </summary>
    public List<tk2dSprite> move_sprites = new List<tk2dSprite>();
    GameObject connection_sprite;
    /// <summary>
    /// Animator of the scene object named "GateLeft", found in init and played near the end of
    /// endDrawer.
    /// </summary>
    tk2dSpriteAnimator gate_sprite;

    GameObject left_on;
    GameObject left_off;
    GameObject right_on;
    GameObject right_off;

    /// <summary>
    /// Registers closeDrawer as the single phase delegate. Scene objects are not made here; init
    /// builds them relative to the camera's position at that time.
    /// </summary>
    public UndergroundGateLeft(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        phaseDelegates = new PhaseDelegate[1];
        phaseDelegates[0] = closeDrawer;

        interact_points = new List<KeyValuePair<Vector3, float>>();

        camera = a_camera;
        m_data_list = a_data_list;
        shouldStop = true;
        name = "undergroundGateLeft";
    }

    public override void init()
    {
        base.init();
        // Skipped while a play is running, so the objects being tweened are not replaced.
        // setCanHighlight below still runs on every call.
        if(!isPlaying)
        {
            gate_sprite = GameObject.Find("GateLeft").GetComponent<tk2dSpriteAnimator>();

            drawer_go = newGameObject();
            // The world position is set before parenting, so the drawer keeps an offset of 14
            // units above the camera and then moves with it.
            drawer_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 14, -1797);
            drawer_go.transform.parent = camera.transform;
            drawer_sprite = tk2dSprite.AddComponent(drawer_go, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0006_Layer-0"));


            key_go = newGameObject();
            key_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 15.5f, -1799);
            key_go.transform.parent = camera.transform;
            key_go.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            key_sprite = tk2dSprite.AddComponent(key_go, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0003_OPEN"));
            // The key is the only object given a highlight.
            highlights.Add(key_go.AddComponent<OSFHighlight>());

            connection_sprite = newGameObject();
            connection_sprite.transform.position = new Vector3(camera.transform.position.x - 1.5f, camera.transform.position.y + 13.5f, -1799);
            connection_sprite.transform.parent = camera.transform;
            move_sprites.Add(tk2dSprite.AddComponent(connection_sprite, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0002_DOOR-LINE")));

            // The left pair sits at camera x-3 and the right pair at x+3, both 12 units up.
            createOnOff(ref left_on, ref left_off, true);
            createOnOff(ref right_on, ref right_off, false);
        }

        setCanHighlight();
    }

    /// <summary>
    /// Builds one on and one off sprite at the same spot, stacked, and writes them back through the
    /// ref parameters so the caller's fields hold them. Both sprites join move_sprites, and only
    /// the on sprite gets a colour here.
    /// </summary>
    public void createOnOff(ref GameObject a_on, ref GameObject a_off, bool a_left)
    {
        // Example: with the camera at (5, 0), a_left true puts both sprites at (2, 12), and false
        // puts them at (8, 12).
        Vector2 placement = new Vector2(-3, 12);
        if(!a_left)
        {
            placement = new Vector2(3, 12);
        }
        a_on = newGameObject();
        a_on.transform.position = new Vector3(camera.transform.position.x + placement.x, camera.transform.position.y + placement.y, -1799);
        a_on.transform.parent = camera.transform;
        a_on.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        tk2dSprite on_sprite = tk2dSprite.AddComponent(a_on, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0003_OPEN"));
        on_sprite.color = LevelManager.spriteColor(on_sprite);

        a_off = newGameObject();
        a_off.transform.position = new Vector3(camera.transform.position.x + placement.x, camera.transform.position.y + placement.y, -1799);
        a_off.transform.parent = camera.transform;
        a_off.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        tk2dSprite off_sprite = tk2dSprite.AddComponent(a_off, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0004_CLOSED"));
        
        move_sprites.Add(on_sprite);
        move_sprites.Add(off_sprite);
    }
    /// <summary>
    /// Called by closeDrawer. Only the left pair is recoloured: false is passed for the on sprite
    /// and true for the off sprite.
    /// </summary>
    public void startButtons()
    {
        left_on.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(left_on.GetComponent<tk2dSprite>(),false);
        left_off.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(left_off.GetComponent<tk2dSprite>(),true);
    }

    public override void reset()
    {
        base.reset();
    }
    public override bool update()
    {
        return base.update();
    }

    /// <summary>
    /// Called when the one-second helper tween in play completes, which is when the slide-down has
    /// finished. The point uses radius 350 at the key's position after the slide.
    /// </summary>
    public void openDrawer()
    {
        interact_points.Clear();
        interact_points.Add(new KeyValuePair<Vector3, float>(key_go.transform.position, 350));
        // The list is cleared first, so the first entry is always this play's point.
        setInteractionPoint(interact_points[0]);
        activateClose();
        // In auto-play, nextPhase is called at once instead of waiting for the player.
        if (LevelManager.instance.osfManager().m_auto_play)
        {
            nextPhase();
        }
    }

    /// <summary>
    /// Plays both sounds with no tweens and no camera lock. It then calls base.end directly rather
    /// than this class's end, so isPlaying is back to false when it returns.
    /// </summary>
    public override void playSilent()
    {
        isPlaying = true;
        base.playSilent();
        LevelManager.instance.playSound("drawer_open");
        LevelManager.instance.playSound("take_key");
        isPlaying = false;
        base.end();
    }

    public override void play()
    {
        base.play();
        isPlaying = true;
        // Stays locked until end, so the camera-parented objects hold still while the world-space
        // tween targets below are in use.
        LevelManager.instance.cameraLocked = true;
        LevelManager.instance.playSound("drawer_open");

        // An empty object tweened for one second acts only as a timer. Its completion calls
        // openDrawer in step with the one-second slides.
        GameObject moveHelper = new GameObject();
        moveHelper.transform.DOMove(new Vector3(0, 0, 0), 1).OnComplete(openDrawer);
        // The drawer drops 12 units, from camera y+14 to y+2. The key below drops 11.5, from
        // y+15.5 to y+4.
        drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y - 12, drawer_go.transform.position.z), 1);

        key_go.transform.DOMove(new Vector3(key_go.transform.position.x, key_go.transform.position.y - 11.5f, key_go.transform.position.z), 1);

        for (int i = 0; i < move_sprites.Count; ++i)
        {
            tk2dSprite spr = move_sprites[i];
            // Each follower drops 11 relative to where it is: the line goes from y+13.5 to y+2.5,
            // and the buttons go from y+12 to y+1.
            spr.transform.DOMove(new Vector3(0, -11, 0), 1).SetRelative(true);
        }

    }

    /// <summary>
    /// The single phase delegate. It recolours the buttons, removes the key's interaction point,
    /// then starts the closing tweens.
    /// </summary>
    public void closeDrawer()
    {
        startButtons();
        deactivateInteractionPoint();
        endDrawer();
    }

    public void endDrawer()
    { 
        LevelManager.instance.playSound("drawer_open"); 
        // Each closing tween waits one second and lasts one. At two seconds the drawer's
        // completion calls end.
        drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y + 10, drawer_go.transform.position.z), 1).SetDelay(1).OnComplete(this.end);

        key_sprite.transform.DOMove(new Vector3(key_sprite.transform.position.x, key_sprite.transform.position.y + 10 , key_sprite.transform.position.z), 1).SetDelay(1);

        for (int i = 0; i < move_sprites.Count; ++i)
        {
            tk2dSprite spr = move_sprites[i];
            // Rises 10, against the 11 it fell in play.
            spr.transform.DOMove(new Vector3(0, 10, 0), 1).SetRelative(true).SetDelay(1);
        }
        
        // A zero relative move lasting two seconds changes nothing on screen and works as a delay
        // before the gate animation plays.
        gate_sprite.transform.DOMove(new Vector3(0, 0, 0), 2).SetRelative(true).OnComplete(gate_sprite.Play);
        
    }
     
    /// <summary>
    /// Reached from the drawer tween in endDrawer. isPlaying goes false, so the next init builds
    /// fresh objects.
    /// </summary>
    public void end()
    {
        LevelManager.instance.cameraLocked = false;
        GameObject.DestroyImmediate(drawer_go);
        GameObject.DestroyImmediate(key_go);
        GameObject.DestroyImmediate(left_on);
        GameObject.DestroyImmediate(left_off);
        GameObject.DestroyImmediate(right_on);
        GameObject.DestroyImmediate(right_off);
        move_sprites.Clear();
        isPlaying = false;
        base.end();
    }

    public override void destroy()
    {
        base.destroy();
    }
}

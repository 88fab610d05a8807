/*
 * Runs the drawer sequence that starts the underground gates. init builds a drawer, a START key
 * and two ON/OFF button pairs under the camera. play locks the camera and slides them down for one
 * second, then openDrawer sets the key's interaction point. closeDrawer, the single phase
 * delegate, recolours all four buttons and calls endDrawer. endDrawer starts the timer on each
 * StaticLight tagged "layer0", raises the objects, and calls end after two seconds to destroy them
 * and unlock the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UndergroundStartGate : OnScreenFeedback
{
    List<tk2dSpriteCollectionData> m_data_list;
    tk2dSprite drawer_sprite;
    tk2dSprite key_sprite;
    tk2dSprite shadow_sprite;
    public bool initialized = false;
    GameObject drawer_go;
    GameObject key_go;
    /// <summary>
    /// Holds only the four button sprites here; this controller has no connection line.
    /// </summary>
    public List<tk2dSprite> move_sprites = new List<tk2dSprite>();

    GameObject left_on;
    GameObject left_off;
    GameObject right_on;
    GameObject right_off;

    public UndergroundStartGate(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        // closeDrawer is the one phase handler.
        phaseDelegates = new PhaseDelegate[1];
        phaseDelegates[0] = closeDrawer;

        interact_points = new List<KeyValuePair<Vector3, float>>();

        camera = a_camera;
        m_data_list = a_data_list;
        shouldStop = true;
        name = "undergroundGateStart";
    }

    public override void init()
    {
        base.init();
        // Skipped during a running play so its tweened objects survive. setCanHighlight always
        // runs.
        if(!isPlaying)
        {
            drawer_go = newGameObject();
            // Positioned before parenting, so the drawer sits 14 units above the camera and then
            // follows it.
            drawer_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 14, -1797);
            drawer_go.transform.parent = camera.transform;
            drawer_sprite = tk2dSprite.AddComponent(drawer_go, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0006_Layer-0"));

            key_go = newGameObject();
            key_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 15.5f, -1799);
            key_go.transform.parent = camera.transform;
            // The key uses the START sprite at full scale, while the gate controllers scale theirs
            // to 0.7.
            key_sprite = tk2dSprite.AddComponent(key_go, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0000_START"));
            highlights.Add(key_go.AddComponent<OSFHighlight>());
            
            createOnOff(ref left_on, ref left_off, true);
            createOnOff(ref right_on, ref right_off, false);
        }

        setCanHighlight();
    }

    /// <summary>
    /// Builds an ON and an OFF sprite at the same spot, at camera x-3 when a_left is true or x+3
    /// otherwise, 12 units up. It returns them through the ref parameters and adds both to
    /// move_sprites. Only the ON sprite is coloured here.
    /// </summary>
    public void createOnOff(ref GameObject a_on, ref GameObject a_off, bool a_left)
    {
        Vector2 placement = new Vector2(-3, 12);
        if(!a_left)
        {
            placement = new Vector2(3, 12);
        }
        a_on = newGameObject();
        a_on.transform.position = new Vector3(camera.transform.position.x + placement.x, camera.transform.position.y + placement.y, -1799);
        a_on.transform.parent = camera.transform;
        tk2dSprite on_sprite = tk2dSprite.AddComponent(a_on, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0001_ON"));
        on_sprite.color = LevelManager.spriteColor(on_sprite);

        a_off = newGameObject();
        a_off.transform.position = new Vector3(camera.transform.position.x + placement.x, camera.transform.position.y + placement.y, -1799);
        a_off.transform.parent = camera.transform;
        tk2dSprite off_sprite = tk2dSprite.AddComponent(a_off, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0005_OFF"));
        

        move_sprites.Add(on_sprite);
        move_sprites.Add(off_sprite);
    }
    /// <summary>
    /// Recolours both pairs: each ON sprite gets spriteColor with false and each OFF sprite with
    /// true.
    /// </summary>
    public void startButtons()
    {
        left_on.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(left_on.GetComponent<tk2dSprite>(),false);
        right_on.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(right_on.GetComponent<tk2dSprite>(),false);
        left_off.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(left_off.GetComponent<tk2dSprite>(),true);
        right_off.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(right_off.GetComponent<tk2dSprite>(),true);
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
    /// Called once play's one-second helper tween completes. It sets a radius-350 interaction point
    /// at the lowered key.
    /// </summary>
    public void openDrawer()
    {
        interact_points.Clear();
        interact_points.Add(new KeyValuePair<Vector3, float>(key_go.transform.position, 350));
        setInteractionPoint(interact_points[0]);
        activateClose();
        // In auto-play the phase is advanced at once.
        if (LevelManager.instance.osfManager().m_auto_play)
        {
            nextPhase();
        }
    }

    /// <summary>
    /// Plays both sounds without tweens or camera lock, then calls base.end directly instead of
    /// this class's end.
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
        // Stays locked until end runs after the closing tweens.
        LevelManager.instance.cameraLocked = true;
        LevelManager.instance.playSound("drawer_open");

        // An empty object tweened for one second acts as a timer that calls openDrawer when the
        // slides finish.
        GameObject moveHelper = new GameObject();
        moveHelper.transform.DOMove(new Vector3(0, 0, 0), 1).OnComplete(openDrawer);
        // Here the drawer and followers drop 10, so the closing rise of 10 returns them to their
        // start height. The key drops 11.5 (y+15.5 to y+4).
        drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y - 10, drawer_go.transform.position.z), 1);

        key_go.transform.DOMove(new Vector3(key_go.transform.position.x, key_go.transform.position.y - 11.5f, key_go.transform.position.z), 1);

        for (int i = 0; i < move_sprites.Count; ++i)
        {
            tk2dSprite spr = move_sprites[i];
            spr.transform.DOMove(new Vector3(0, -10, 0), 1).SetRelative(true);
        }

    }

    public void closeDrawer()
    {
        startButtons();
        deactivateInteractionPoint();
        endDrawer();
    }

    public void endDrawer()
    {
        LevelManager.instance.playSound("drawer_open");
        // Every object tagged layer0 must carry a StaticLight, because GetComponent returns null
        // otherwise and the call throws. If no object has the tag, the loop does nothing.
        GameObject[] layers = GameObject.FindGameObjectsWithTag("layer0");
        for (int i = 0; i < layers.Length; ++i)
        {
            layers[i].GetComponent<StaticLight>().startWithTimer();
        }
        // Each closing tween has a one-second delay and lasts one second. The drawer's completion
        // at two seconds calls end.
        drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y + 10, drawer_go.transform.position.z), 1).SetDelay(1).OnComplete(this.end);

        key_sprite.transform.DOMove(new Vector3(key_sprite.transform.position.x, key_sprite.transform.position.y + 10 , key_sprite.transform.position.z), 1).SetDelay(1);

        for (int i = 0; i < move_sprites.Count; ++i)
        {
            tk2dSprite spr = move_sprites[i];
            spr.transform.DOMove(new Vector3(0, 10, 0), 1).SetRelative(true).SetDelay(1);
        }
    }

    /// <summary>
    /// Unlocks the camera and destroys the drawer, key and button objects. Clearing isPlaying lets
    /// the next init rebuild them.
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

/*
 * Runs the one-phase drawer sequence for the right underground gate, in the same shape as the left
 * one. init builds the drawer, key, a mirrored connection line and two button pairs under the
 * camera, and it recolours the right pair. play slides them down for one second before openDrawer
 * sets the key's interaction point. closeDrawer, the single phase delegate, calls endDrawer, which
 * raises everything, calls end at two seconds, and plays the "GateRight" animation at two seconds.
 * endDrawer also fades both gate sprites from four to five seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UndergroundGateRight : OnScreenFeedback
{
    List<tk2dSpriteCollectionData> m_data_list;
    tk2dSprite drawer_sprite;
    tk2dSprite key_sprite;
    tk2dSprite shadow_sprite;
    public bool initialized = false;
    GameObject drawer_go;
    GameObject key_go;
    public List<tk2dSprite> move_sprites = new List<tk2dSprite>();
    GameObject connection_sprite;
    tk2dSpriteAnimator gate_sprite;
    /// <summary>
    /// Animator of "GateLeft". endDrawer fades its sprite colour together with this gate's.
    /// </summary>
    tk2dSpriteAnimator gate_sprite_left;

    GameObject left_on;
    GameObject left_off;
    GameObject right_on;
    GameObject right_off;

    /// <summary>
    /// Registers closeDrawer as the single phase delegate. init builds the scene objects later,
    /// relative to the camera.
    /// </summary>
    public UndergroundGateRight(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        phaseDelegates = new PhaseDelegate[1];
        phaseDelegates[0] = closeDrawer;

        interact_points = new List<KeyValuePair<Vector3, float>>();

        camera = a_camera;
        m_data_list = a_data_list;
        shouldStop = true;
        name = "undergroundGateRight";
    }

    public override void init()
    {
        base.init();
        // Guarded by isPlaying, so a running sequence keeps its tweened objects. setCanHighlight
        // still runs each time.
        if(!isPlaying)
        {
            gate_sprite = GameObject.Find("GateRight").GetComponent<tk2dSpriteAnimator>();
            // Both gate objects must exist in the scene. GameObject.Find returns null otherwise,
            // and the GetComponent call on it throws.
            gate_sprite_left = GameObject.Find("GateLeft").GetComponent<tk2dSpriteAnimator>();

            drawer_go = newGameObject();
            drawer_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 14, -1797);
            drawer_go.transform.parent = camera.transform;
            drawer_sprite = tk2dSprite.AddComponent(drawer_go, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0006_Layer-0"));


            key_go = newGameObject();
            key_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 15.5f, -1799);
            key_go.transform.parent = camera.transform;
            key_go.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            key_sprite = tk2dSprite.AddComponent(key_go, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0003_OPEN"));
            highlights.Add(key_go.AddComponent<OSFHighlight>());

            connection_sprite = newGameObject();
            // Mirrors the left controller: the line sits 1.5 right of centre.
            connection_sprite.transform.position = new Vector3(camera.transform.position.x + 1.5f, camera.transform.position.y + 13.5f, -1799);
            connection_sprite.transform.parent = camera.transform;
            // A -1 x scale flips the line horizontally.
            connection_sprite.transform.localScale = new Vector3(-1, 1, 1);
            move_sprites.Add(tk2dSprite.AddComponent(connection_sprite, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0002_DOOR-LINE")));

            createOnOff(ref left_on, ref left_off, true);
            createOnOff(ref right_on, ref right_off, false);

            // The right pair is recoloured here, with true for on and false for off. This replaces
            // the colour createOnOff gave the off sprite.
            right_on.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(right_on.GetComponent<tk2dSprite>(), true);
            right_off.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(right_off.GetComponent<tk2dSprite>(), false);
        }

        setCanHighlight();
    }

    /// <summary>
    /// Builds a stacked on/off sprite pair at x-3 or x+3 and 12 units above the camera, and returns
    /// the pair through the ref parameters. Both sprites join move_sprites, and here only the off
    /// sprite is coloured.
    /// </summary>
    public void createOnOff(ref GameObject a_on, ref GameObject a_off, bool a_left)
    {
        Vector2 placement = new Vector2(-3, 12);
        if (!a_left)
        {
            placement = new Vector2(3, 12);
        }
        a_on = newGameObject();
        a_on.transform.position = new Vector3(camera.transform.position.x + placement.x, camera.transform.position.y + placement.y, -1799);
        a_on.transform.parent = camera.transform;
        a_on.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        tk2dSprite on_sprite = tk2dSprite.AddComponent(a_on, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0003_OPEN"));

        a_off = newGameObject();
        a_off.transform.position = new Vector3(camera.transform.position.x + placement.x, camera.transform.position.y + placement.y, -1799);
        a_off.transform.parent = camera.transform;
        a_off.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        tk2dSprite off_sprite = tk2dSprite.AddComponent(a_off, m_data_list[0], m_data_list[0].GetSpriteIdByName("underground_gate_controller_0004_CLOSED"));
        off_sprite.color = LevelManager.spriteColor(off_sprite);

        move_sprites.Add(on_sprite);
        move_sprites.Add(off_sprite);
    }
    /// <summary>
    /// Called by closeDrawer. Only the right pair's colours are assigned.
    /// </summary>
    public void startButtons()
    {
        right_on.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(left_on.GetComponent<tk2dSprite>(), false);
        right_off.GetComponent<tk2dSprite>().color = LevelManager.spriteColor(left_off.GetComponent<tk2dSprite>(), true);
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
    /// Called when play's one-second helper tween ends. It places a radius-350 interaction point on
    /// the key's lowered position.
    /// </summary>
    public void openDrawer()
    {
        interact_points.Clear();
        interact_points.Add(new KeyValuePair<Vector3, float>(key_go.transform.position, 350));
        setInteractionPoint(interact_points[0]);
        activateClose();
        // Auto-play moves to the next phase without player input.
        if (LevelManager.instance.osfManager().m_auto_play)
        {
            nextPhase();
        }
    }

    /// <summary>
    /// Sounds only, with no tweens or camera lock. It calls base.end directly, not this class's
    /// end, and leaves isPlaying false.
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
        // Stays locked until end, while the camera-parented objects follow world-space tween
        // targets.
        LevelManager.instance.cameraLocked = true;
        LevelManager.instance.playSound("drawer_open");

        // An empty object tweened for one second is used only as a timer that calls openDrawer
        // when the slides finish.
        GameObject moveHelper = new GameObject();
        moveHelper.transform.DOMove(new Vector3(0, 0, 0), 1).OnComplete(openDrawer);
        // The drawer drops 12 units (y+14 to y+2). The key drops 11.5 (y+15.5 to y+4).
        drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y - 12, drawer_go.transform.position.z), 1);

        key_go.transform.DOMove(new Vector3(key_go.transform.position.x, key_go.transform.position.y - 11.5f, key_go.transform.position.z), 1);

        for (int i = 0; i < move_sprites.Count; ++i)
        {
            tk2dSprite spr = move_sprites[i];
            // Each follower drops 11 relative to where it is, so the line reaches y+2.5 and the
            // buttons reach y+1.
            spr.transform.DOMove(new Vector3(0, -11, 0), 1).SetRelative(true);
        }

    }

    /// <summary>
    /// The only phase delegate. It sets the button colours, drops the interaction point, then
    /// starts the closing tweens.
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
        // Each closing tween has a one-second delay and lasts one second. The drawer's completion
        // at two seconds calls end.
        drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y + 10, drawer_go.transform.position.z), 1).SetDelay(1).OnComplete(this.end);

        key_sprite.transform.DOMove(new Vector3(key_sprite.transform.position.x, key_sprite.transform.position.y + 10 , key_sprite.transform.position.z), 1).SetDelay(1);

        for (int i = 0; i < move_sprites.Count; ++i)
        {
            tk2dSprite spr = move_sprites[i];
            // Rises 10, after the 11 it fell in play.
            spr.transform.DOMove(new Vector3(0, 10, 0), 1).SetRelative(true).SetDelay(1);
        }
        
        // A zero relative move over two seconds leaves the gate in place and only delays
        // gate_sprite.Play.
        gate_sprite.transform.DOMove(new Vector3(0, 0, 0), 2).SetRelative(true).OnComplete(gate_sprite.Play);
        // Both gates fade linearly from their current colour to LevelManager.spriteColor(sprite,
        // true), starting at four seconds and lasting one. The target colour is computed once,
        // when endDrawer runs, and the getter reads the colour only when the tween starts.
        DOTween.To(() => (Color)gate_sprite.Sprite.color,x => gate_sprite.Sprite.color = x,LevelManager.spriteColor(gate_sprite.Sprite,true), 1).SetDelay(4).SetEase(Ease.Linear);
        DOTween.To(() => (Color)gate_sprite_left.Sprite.color, x => gate_sprite_left.Sprite.color = x, LevelManager.spriteColor(gate_sprite_left.Sprite, true), 1).SetDelay(4).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Called by the drawer tween's completion. It unlocks the camera and destroys the created
    /// objects, and clearing isPlaying lets the next init rebuild them.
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

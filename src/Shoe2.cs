/*
 * Displays a second shoe sprite, fading it in over 2 seconds with the camera locked. When the fade
 * completes, activateClose attaches a highlight, lets the base class enable closing and switches
 * on the first interaction point. fadeOut is the only phase delegate: it plays the shoe sound,
 * switches the point off and fades the sprite over 2 seconds. end then releases the camera and
 * clears isPlaying. destroy deletes the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Shoe2 : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    private tk2dSprite window_sprite;

    public bool initialized;

    private UnityEngine.GameObject gameObject;

    public Shoe2(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {

        phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
        phaseDelegates[0] = fadeOut;

        interact_points = new List<KeyValuePair<Vector3, float>>();
        camera = a_camera;

        m_data_list = a_data_list;

        shouldStop = true;
        name = "Shoe2";
    }

    public override void init()
    {
        base.init();

        if (!isPlaying)
        {
            gameObject = newGameObject();
            gameObject.transform.position = new UnityEngine.Vector3(camera.transform.position.x, camera.transform.position.y, -1798);

            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("osf_shoe_0009_Layer-3"));
            window_sprite.scale = new Vector3(1f, 1f, 1f);
            window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0f);

            // Offset right by 15% of the screen width and paired with 450. A width of 800 gives x
            // + 120. The list survives across inits, so repeated inits append more points, yet
            // index 0 is the one used.
            interact_points.Add(new KeyValuePair<Vector3, float>(new Vector3(gameObject.transform.position.x + camera.ScreenExtents.width * 0.15f, gameObject.transform.position.y, gameObject.transform.position.z), 450));


        }
    }

    public override void reset()
    {
        base.reset();
    }

    public override bool update()
    {
        return base.update();
    }
    public override void activateClose()
    {
        // A new OSFHighlight component is added each time this is called, on the same GameObject.
        highlights.Add(gameObject.AddComponent<OSFHighlight>());

        base.activateClose();

        setInteractionPoint(interact_points[0]);
    }

    public override void play()
    {
        base.play();

        isPlaying = true;
        LevelManager.instance.cameraLocked = true;
        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, false), 2f).OnComplete(activateClose);
    }

    public void fadeOut()
    {
        LevelManager.instance.playSound("shoe", null, 0f);
        deactivateInteractionPoint();

        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, true), 2f).OnComplete(end);
    }

    public void end()
    {
        LevelManager.instance.cameraLocked = false;
        isPlaying = false;

        base.end();
    }

    public override void destroy()
    {
        base.destroy();
        destroyGameObject(ref gameObject);
        isPlaying = false;
    }
}

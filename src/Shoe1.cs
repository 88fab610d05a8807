/*
 * Shows a shoe sprite that fades in over 2 seconds while the camera is locked, then becomes
 * dismissable. activateClose adds a highlight to the sprite object, enables closing through the
 * base class and activates the first interaction point. fadeOut, the only phase delegate, plays
 * the shoe sound, deactivates the point and fades the sprite over 1 second. end then unlocks the
 * camera and clears isPlaying. destroy removes the GameObject.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Shoe1 : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    private tk2dSprite window_sprite;

    public bool initialized;

    private UnityEngine.GameObject gameObject;

    public Shoe1(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {

        phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
        phaseDelegates[0] = fadeOut;

        interact_points = new List<KeyValuePair<Vector3, float>>();
        camera = a_camera;

        m_data_list = a_data_list;

        shouldStop = true;
        name = "Shoe1";
    }

    public override void init()
    {
        base.init();

        if (!isPlaying)
        {
            gameObject = newGameObject();
            gameObject.transform.position = new UnityEngine.Vector3(camera.transform.position.x, camera.transform.position.y, -1798);

            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("osf_shoe_0008_Layer-4"));
            window_sprite.scale = new Vector3(1f, 1f, 1f);
            window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0f);

            // The point sits to the right of the sprite by 15% of the screen width and is paired
            // with 450. A width of 1000 gives an x offset of 150. Each init appends a point, while
            // activateClose always reads index 0.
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
        // This runs on every activateClose call, so each call adds another OSFHighlight component
        // to the same object.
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

        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, true), 1f).OnComplete(end);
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

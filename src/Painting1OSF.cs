/*
 * Shows one painting sprite as on-screen feedback. init creates a GameObject at the camera's x and
 * y with the sprite fully transparent. play marks it playing and locks the camera, and end unlocks
 * the camera and hands back to the base class. close is the only phase delegate and only asks the
 * feedback manager to blur out. destroy removes the GameObject made by init.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Painting1OSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    private tk2dSprite window_sprite;

    public bool initialized;

    private UnityEngine.GameObject gameObject;

    public Painting1OSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {

        phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
        phaseDelegates[0] = close;

        camera = a_camera;

        m_data_list = a_data_list;

        shouldStop = true;
        name = "painting_1";
    }

    public override void init()
    {
        base.init();

        // Skipped while playing, so a second init cannot overwrite gameObject and lose the
        // reference to the object already on screen.
        if (!isPlaying)
        {
            gameObject = new UnityEngine.GameObject();
            gameObject.layer = 9;
            gameObject.transform.position = new UnityEngine.Vector3(camera.transform.position.x, camera.transform.position.y, -999);

            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("osf_0006_PAINTING_OSF"));
            window_sprite.scale = new Vector3(1f, 1f, 1f);
            // Keeps the sprite's RGB and sets alpha to 0, so it starts invisible.
            window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0f);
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

    public override void play()
    {
        base.play();

        isPlaying = true;
        LevelManager.instance.cameraLocked = true;
    }

    public override void close()
    {
        LevelManager.instance.osfManager().blurOut();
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

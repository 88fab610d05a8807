/*
 * Builds a transparent lamp sprite at a camera-relative point and marks itself initialized. play
 * and end only toggle isPlaying, and destroy removes the GameObject. The constructor leaves
 * shouldStop and phaseDelegates unset.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TestOSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    private tk2dSprite face_sprite;

    public bool initialized;

    private UnityEngine.GameObject gameObject;

    public TestOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {

        camera = a_camera;
        m_data_list = a_data_list;
        name = "level2_frame";
    }

    public override void init()
    {
        base.init();

        // While playing, init creates nothing, so the existing GameObject reference is kept.
        if (!isPlaying)
        {
            gameObject = new UnityEngine.GameObject();
            gameObject.transform.position = new UnityEngine.Vector3(camera.transform.position.x + camera.ScreenExtents.x * 0.25f, camera.transform.position.y + camera.ScreenExtents.y * 0.5f, -99f);

            face_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("level2_lamp"));

            face_sprite.color = new Color(face_sprite.color.r, face_sprite.color.g, face_sprite.color.b, 0f);
            // initialized is set only here, after the sprite exists. Nothing in this class clears
            // it, so it stays true after destroy.
            initialized = true;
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
    }

    public void end()
    {
        isPlaying = false;
    }

    public override void destroy()
    {
        base.destroy();
        destroyGameObject(ref gameObject);
        isPlaying = false;
    }
}

/*
 * Creates a transparent shrine sprite at a camera-relative point. play and end only set and clear
 * isPlaying, and destroy deletes the GameObject. No phase delegates are registered, and the camera
 * is left unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ShrineOSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    private tk2dSprite window_sprite;

    public bool initialized;

    private UnityEngine.GameObject gameObject;

    public ShrineOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        camera = a_camera;

        m_data_list = a_data_list;

        shouldStop = true;
        name = "shrine";
    }

    public override void init()
    {
        base.init();

        // Guarded so that init while playing does not replace the GameObject already shown.
        if (!isPlaying)
        {
            gameObject = new UnityEngine.GameObject();
            // x adds a quarter of the extents' x origin and y adds half of its y origin. A camera
            // at (10, 20) with x = -8 and y = -6 gives (8, 17), at z -99.
            gameObject.transform.position = new UnityEngine.Vector3(camera.transform.position.x + camera.ScreenExtents.x * 0.25f, camera.transform.position.y + camera.ScreenExtents.y * 0.5f, -99f);

            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("level3_shrine_osf"));
            window_sprite.scale = new Vector3(1f, 1f, 1f);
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

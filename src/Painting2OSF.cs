/*
 * Places a transparent painting sprite from the third sprite collection at a point derived from
 * the camera position and its screen extents. play and end only set and clear isPlaying, and
 * destroy removes the GameObject made by init. No phase delegates are registered, and the camera
 * is never locked.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Painting2OSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    private tk2dSprite window_sprite;

    public bool initialized;

    private UnityEngine.GameObject gameObject;

    public Painting2OSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {

        camera = a_camera;

        m_data_list = a_data_list;

        shouldStop = true;
        name = "painting_2";
    }

    public override void init()
    {
        base.init();

        if (!isPlaying)
        {
            gameObject = new UnityEngine.GameObject();
            // Adds half of the extents' x and y origin to the camera position. A camera at (10,
            // 20) with extents x = -8 and y = -6 gives (6, 17), at z -90.
            gameObject.transform.position = new UnityEngine.Vector3(camera.transform.position.x + camera.ScreenExtents.x * 0.5f, camera.transform.position.y + camera.ScreenExtents.y * 0.5f, -90f);

            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[2], m_data_list[2].GetSpriteIdByName("painting_2_osf"));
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

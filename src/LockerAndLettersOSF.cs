/*
 * Three on-screen feedback pieces each put one sprite on their own game object near the camera and
 * fade it with DOTween color tweens. init builds the object and sprite at zero alpha, play starts
 * the tweens, end clears isPlaying before calling the base, and destroy removes the object. The
 * locker runs unattended: it tweens toward LevelManager.spriteColor(window_sprite, false), then
 * toward spriteColor(window_sprite, true), and ends after four seconds. The two letters stop
 * halfway. After the first tween they highlight the sprite and set an interaction point, and only
 * their fadeOut phase runs the second tween and end, so the camera stays locked in between.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LockerOSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;
    private tk2dSprite window_sprite;
    public bool initialized = false;
    GameObject gameObject;
    public LockerOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        camera = a_camera;
        m_data_list = a_data_list;

        shouldStop = true;
        name = "locket";
    }

    public override void init()
    {
        base.init();

        // Creation is skipped while a play is running, so an init during playback keeps the
        // existing object and sprite.
        if (!isPlaying)
        {
            gameObject = newGameObject();
            // The sprite sits right of the camera centre by 0.6 of the screen extents and above it
            // by 0.5, at z -999.
            gameObject.transform.position = new Vector3(camera.transform.position.x + (camera.ScreenExtents.x * 0.6f), camera.transform.position.y + camera.ScreenExtents.y * 0.5f, -999);

            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[2], m_data_list[2].GetSpriteIdByName("locket_osf"));
            window_sprite.scale = new Vector3(1.0f, 1.0f, 1.0f);
            // Alpha starts at zero, so the sprite stays hidden until a tween in play changes its
            // color.
            window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0);

            highlights.Add(gameObject.AddComponent<OSFHighlight>());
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

    public override void play() {
        base.play();
        isPlaying = true;

        // Both target colors are computed from the sprite when play is called, not when each tween
        // starts.
        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, false), 2.0f);

        // The 2-second delay equals the first tween's length, so this tween starts as the first
        // one finishes and end runs at 4 seconds.
        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, true), 2.0f).SetDelay(2.0f).OnComplete(end);
    }

    /// <summary>
    /// isPlaying is cleared before the base call, so a later init is no longer skipped.
    /// </summary>
    public void end()
    {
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

public class LetterLeftOSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;
    private tk2dSprite window_sprite;
    public bool initialized = false;
    GameObject gameObject;
    public LetterLeftOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        // fadeOut is the only phase delegate and holds the second half of the fade, which play
        // does not start itself.
        phaseDelegates = new PhaseDelegate[1];
        phaseDelegates[0] = fadeOut;
        interact_points = new List<KeyValuePair<Vector3, float>>();

        camera = a_camera;
        m_data_list = a_data_list;

        shouldStop = true;
        name = "letter_left";
    }

    public override void init()
    {
        base.init();

        if (!isPlaying)
        {
            gameObject = newGameObject();
            gameObject.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 2.0f, -1798f);

            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("letter_left"));
            window_sprite.scale = new Vector3(1.0f, 1.0f, 1.0f);
            window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0);

            // Each init that is not skipped appends a point 0.15 of the screen width left of the
            // sprite, paired with 450. activateClose only uses the first entry.
            interact_points.Add(new KeyValuePair<Vector3, float>(new Vector3((gameObject.transform.position.x - camera.ScreenExtents.width * 0.15f), gameObject.transform.position.y, gameObject.transform.position.z), 450f));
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

    /// <summary>
    /// This runs when play's first tween completes, so the highlight and interaction point appear
    /// only once that fade has finished.
    /// </summary>
    public override void activateClose()
    {
        highlights.Add(gameObject.AddComponent<OSFHighlight>());

        base.activateClose();

        setInteractionPoint(interact_points[0]);
    }

    /// <summary>
    /// The camera stays locked from here until end, through the wait for fadeOut.
    /// </summary>
    public override void play() {
        LevelManager.instance.cameraLocked = true;
        base.play();

        isPlaying = true;

        // The letter is marked in Save before any tween runs, so the flag is set as soon as play
        // starts.
        Save.setItem("letter_left", 1);

        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, false), 2.0f).OnComplete(activateClose);
    }

    public void fadeOut()
    {
        LevelManager.instance.playSound("letter", null, 0);
        // The interaction point is switched off before the two-second fade begins, not after it.
        deactivateInteractionPoint();

        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, true), 2.0f).OnComplete(end);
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

public class LetterRightOSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;
    private tk2dSprite window_sprite;
    public bool initialized = false;
    GameObject gameObject;
    public LetterRightOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        phaseDelegates = new PhaseDelegate[1];
        phaseDelegates[0] = fadeOut;
        interact_points = new List<KeyValuePair<Vector3, float>>();

        camera = a_camera;
        m_data_list = a_data_list;

        shouldStop = true;
        name = "letter_right";
    }

    public override void init()
    {
        base.init();

        if (!isPlaying)
        {
            gameObject = newGameObject();
            gameObject.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + 2.0f, -1798f);
            // The layout matches the left letter, but this sprite has its own name in the first
            // collection.
            window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("osf_0010_LETTER_OSF_rightpiece"));
            window_sprite.scale = new Vector3(1.0f, 1.0f, 1.0f);
            window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0);

            // This mirrors the left letter: the point sits 0.15 of the screen width right of the
            // sprite.
            interact_points.Add(new KeyValuePair<Vector3, float>(new Vector3((gameObject.transform.position.x + camera.ScreenExtents.width * 0.15f), gameObject.transform.position.y, gameObject.transform.position.z), 450f));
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
        highlights.Add(gameObject.AddComponent<OSFHighlight>());

        base.activateClose();

        setInteractionPoint(interact_points[0]);
    }

    public override void play() {
        base.play();

        isPlaying = true;
        // Here the camera lock is set after base.play, while the left letter sets it before.
        LevelManager.instance.cameraLocked = true;
        Save.setItem("letter_right", 1);

        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, false), 2.0f).OnComplete(activateClose);
    }

    public void fadeOut()
    {
        LevelManager.instance.playSound("letter", null, 0);
        deactivateInteractionPoint();

        DOTween.To(() => window_sprite.color, x => window_sprite.color = x, LevelManager.spriteColor(window_sprite, true), 2.0f).OnComplete(end);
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

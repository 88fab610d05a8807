/*
 * Fades a QR frame sprite in over the camera, lets the player dismiss it through an interaction
 * point, then fades it out and deletes it. play locks the camera and starts a 1-second linear
 * fade. When that fade completes it calls openDrawer, which enables closing and activates the
 * stored point. closeDrawer, the only phase delegate, turns the point off and fades back. Its
 * completion runs end, which unlocks the camera and destroys the frame.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class QRFrameOSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    private tk2dSprite qr_frame;

    public bool initialized;

    private UnityEngine.GameObject qr_frame_go;

    public QRFrameOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {

        phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
        phaseDelegates[0] = closeDrawer;

        interact_points = new List<KeyValuePair<Vector3, float>>();
        camera = a_camera;

        m_data_list = a_data_list;

        shouldStop = true;
        name = "qr_frame";
    }

    public override void init()
    {
        base.init();
        
        if (!isPlaying)
        {
            qr_frame_go = new UnityEngine.GameObject();
            qr_frame_go.transform.position = new UnityEngine.Vector3(camera.transform.position.x, camera.transform.position.y, -1896);

            // Parented after its world position is set, so it keeps that position and then moves
            // with the camera.
            qr_frame_go.transform.parent = camera.transform;

            qr_frame = tk2dSprite.AddComponent(qr_frame_go, m_data_list[0], m_data_list[0].GetSpriteIdByName("qr_frame"));
            qr_frame.color = new Color(1f, 1f, 1f, 0);

            // interact_points is created only in the constructor, so each init appends a point,
            // and openDrawer always uses index 0, the first one added. The point is paired with
            // 250.
            interact_points.Add(new KeyValuePair<Vector3, float>(new Vector3(qr_frame_go.transform.position.x, qr_frame_go.transform.position.y, qr_frame_go.transform.position.z), 250));

            highlights.Add(qr_frame_go.AddComponent<OSFHighlight>());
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

    public void openDrawer()
    {
        activateClose();
        setInteractionPoint(interact_points[0]);
    }

    public override void play()
    {
        base.play();

        isPlaying = true;
        LevelManager.instance.cameraLocked = true;
        DOTween.To(() => qr_frame.color, x => qr_frame.color = x, LevelManager.spriteColor(qr_frame, false), 1f).SetEase(Ease.Linear).OnComplete(openDrawer);
    }

    public void closeDrawer()
    {
        deactivateInteractionPoint();

        DOTween.To(() => qr_frame.color, x => qr_frame.color = x, LevelManager.spriteColor(qr_frame, true), 1f).SetEase(Ease.Linear).OnComplete(end);
    }

    public void end()
    {
        LevelManager.instance.cameraLocked = false;
        UnityEngine.GameObject.DestroyImmediate(qr_frame_go);

        isPlaying = false;

        base.end();
    }

    public override void destroy()
    {
        base.destroy();
    }
}

/*
 * Runs a drawer sequence with an energy ball. init instantiates a box prefab above the camera, and
 * play slides it down 11 units with a sound. update watches the ball until it reports completion,
 * then endDrawer slides the box up 12 units and calls end. end restores block use and Repin
 * walking, may start lamps and fire a path callback, and destroys the box. It clears isPlaying
 * only after a wait that grows with the lamp count.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UndergroundBoxOSF : OnScreenFeedback
{
    private List<tk2dSpriteCollectionData> m_data_list;

    public bool initialized;

    private UnityEngine.GameObject underground_box;

    public OSFEnergyBall ball;

    bool closed = false;


    public UndergroundBoxOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
    {
        camera = a_camera;

        m_data_list = a_data_list;

        shouldStop = true;
        name = "undergroundBox";
    }

    public override void init()
    {
        base.init();

        if (!isPlaying)
        {
            underground_box = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load(misc));
            underground_box.layer = 9;
            underground_box.transform.position = new UnityEngine.Vector3(camera.transform.position.x, camera.transform.position.y + 14, -1710);


            closed = false;
        }
    }

    public override void reset()
    {
        base.reset();
    }

    public override bool update()
    {
        if (underground_box == null)
            return base.update();

        // closed makes completion run once per init, and resetting isComplete keeps the ball from
        // triggering it again.
        if (ball != null && ball.isComplete && !closed)
        {
            closed = true;
            endDrawer();
            ball.isComplete = false;
        }
        return base.update();
    }

    public void openDrawer()
    {
        activateClose();
    }

    public override void play()
    {
        base.play();

        isPlaying = true;
        LevelManager.instance.cameraLocked = true;
        LevelManager.instance.playSound("drawer open", null, 0f);
        // The target is computed from the position at call time. A camera at y = 5 spawns the box
        // at 19, and this moves it to 8.
        underground_box.transform.DOMove(new Vector3(underground_box.transform.position.x, underground_box.transform.position.y - 11, underground_box.transform.position.z), 1f);
    }

    public void closeDrawer()
    {

    }

    public void endDrawer()
    {
        LevelManager.instance.playSound("drawer close", null, 0f);
        underground_box.transform.DOMove(new Vector3(underground_box.transform.position.x, underground_box.transform.position.y + 12, underground_box.transform.position.z), 1f).OnComplete(end);
    }

    public void end()
    {
		Block.canUseBlock = true;
		Repin.inst.repin_walk.dontUpdate = false;

        Repin.inst.handleAfterOSF = !ball.doNothingAfterOSF;
        int value = 0;
        if(false == ball.closedByPlayer){
            value = ball.startLamps();
			if (ball.on_complete_callback != string.Empty) {
				Repin.inst.repin_walk.m_repin_path.doCallback("callback:" + ball.on_complete_callback);
			}

        }
        LevelManager.instance.cameraLocked = false;

        // A relative move of 0 leaves the position unchanged and acts only as a delay. A value of
        // 2 gives 3 seconds before isPlaying clears, and init stays blocked until then.
        Repin.inst.repin_walk.transform.DOLocalMoveY(0, 1 + (1 * value), false).SetRelative(true).OnComplete(()=> isPlaying = false);
        ball = null;

        UnityEngine.GameObject.DestroyImmediate(underground_box);
        underground_box = null;
        base.end();
    }

    public override void destroy()
    {
        base.destroy();
    }
}

/*
 * Ties a flood gate's hatch and lights to a level tile found by gate_name. Start marks the tile's
 * door switch as a flood gate and, if isOpen is set, activates it and opens the gate instantly.
 * After that, Update watches the tile's gate_open flag and calls openGate whenever it differs from
 * isOpen. openGate animates the lights, the hatch and its sounds.
 */
using UnityEngine;
using DG.Tweening;

public class FloodGate : MonoBehaviour {

    public string gate_name = string.Empty;
    public GameObject hatch;
    public float hatch_open_height = 0.0f;

    public bool isOpen = false;
    public tk2dSprite lights;

    private Tile gate_door;

	void Start () {
        //get gate door
        gate_door = LevelManager.instance.getCurrentLevel().tileFromName(gate_name, string.Empty);

        gate_door.m_door_switch_interface.floodGate = true;

        if (isOpen)
        {
            gate_door.m_door_switch_interface.activate();
            openGate(true, true);
        }
	}

    private void Update()
    {
        // openGate sets isOpen first, so each change of gate_open triggers only one call.
        if (!isOpen && gate_door.gate_open)
        {
            openGate(true);
        }
        else if (isOpen && !gate_door.gate_open)
        {
            openGate(false);
        }
    }


    //public interface
    public void openGate(bool a_open, bool a_instant = false)
    {
        isOpen = a_open;
        if (!a_instant && lights != null)
        {
            // The lights fade to one color over 0.5 s, then a second tween starting at 2.2 s
            // returns them over 0.5 s, finishing at 2.7 s.
            DOTween.To(() => lights.color, x => lights.color = x, LevelManager.spriteColor(lights, false), 0.5f)
            .SetEase(Ease.Linear);

            DOTween.To(() => lights.color, x => lights.color = x, LevelManager.spriteColor(lights, true), 0.5f).SetEase(Ease.Linear).SetDelay(2.20f);
        }

        if (a_open && !a_instant)
        {
            // The hatch starts rising 1.25 s after the call and moves hatch_open_height upward
            // over 2 s, ending at 3.25 s; the loop sound starts with it and stops when the end
            // sound plays.
            hatch.transform.DOLocalMoveY(hatch_open_height, 2.0f).SetRelative().SetEase(Ease.InOutSine).SetDelay(1.25f).OnStart(delegate () {
                LevelManager.instance.playSound("watergate");
            }).OnComplete(delegate ()
            {
                LevelManager.instance.playSound("watergate_end");
                LevelManager.instance.stopAllOfSound("watergate");
            });
        }
        else if(a_open)
        {
            // Instant changes shift the world position at once, with no delay, sound or animation.
            hatch.transform.position = new Vector3(hatch.transform.position.x, hatch.transform.position.y + hatch_open_height, hatch.transform.position.z);
        }
        else if (!a_open && !a_instant)
        {
            hatch.transform.DOLocalMoveY(-hatch_open_height, 2.0f).SetRelative().SetEase(Ease.Linear).SetDelay(1.25f).OnStart(delegate ()
            {
                LevelManager.instance.playSound("watergate");
            }).OnComplete(delegate ()
            {
                LevelManager.instance.playSound("watergate_end");
                LevelManager.instance.stopAllOfSound("watergate");
            });
        }
        else if(!a_open)
        {
            hatch.transform.position = new Vector3(hatch.transform.position.x, hatch.transform.position.y - hatch_open_height, hatch.transform.position.z);
        }

        Tile tile_from_train = Train.closestTrainTile();


        if (!a_instant)
        {
            Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinInvestOneHandAlt");
        }
    }
}

/*
 * A door switch that gets its door link from LevelManager in Start and pulses its second sprite
 * with a self-restarting pair of tweens while active. toggleActive, unlock and highlight answer
 * outside events with color tweens on fixed indexes of the sprites list. The idle1 and idle2
 * tweens are shared state: idle creates them, and toggleActive and updateSwitch kill them to stop
 * the pulse. unlock runs once per switch: it marks the trigger tile visited, plays the
 * sound-and-color sequence in updateSwitch, and makes the named tiles goals.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Switch : MonoBehaviour 
{
	public string door_id = string.Empty;
	public string side_id = string.Empty;
    public bool isActive = true;

	public List<string> layers = new List<string>();
	public List<tk2dSprite> sprites = new List<tk2dSprite>();

    int m_current_switch = 0;
    public bool unlocked = false;
    public bool useCallback = false;

    /// <summary>
    /// Handles to the running idle pulse, kept so other methods can stop it.
    /// </summary>
    Tweener idle1 = null;
    Tweener idle2 = null;

    public List<string> onActivateSetSubGoal = new List<string>();

    public DoorSwitchInterface door_switch_interface = null;
    /// <summary>
    /// Last highlight request, so a fade runs only when the state changes.
    /// </summary>
    bool isHighlighting = false;

	private void Start() 
	{
        door_switch_interface = LevelManager.instance.connectSwitchToDoorSwitch(this);

        if (isActive)
        {
            idle();
        }

		foreach( string layer in layers )
		{
			// One Fade component per layer name, named after the layer and given a time of 1; with
			// useCallback set, each Fade calls toggleActive as its callback.
			Fade comp = this.gameObject.AddComponent<Fade>();
			comp.name = layer;
			comp.time = 1;
            if (useCallback)
            {
                comp.callback = toggleActive;
            }
        }
	}

    public void toggleActive()
    {
        isActive = !isActive; 

        if(isActive)
        {
            idle();
            var sprt = sprites[0];
            DOTween.To(
                () => { return sprt.color; },
                x => { sprt.color = x; },
                LevelManager.spriteColor(sprt, false),
                1f).SetEase(Ease.Linear);
        }
        else 
        {
            // Kill without completion does not fire idle2's OnComplete, so idle is not re-entered
            // and the pulse stops.
            idle1.Kill();
            idle2.Kill();
            // Touches sprites 0 to 2, so the list needs at least three entries.
            for (int i = 0; i < 3; i++)
            {
                var sprt = sprites[i];
                DOTween.To(
                    () => { return sprt.color; },
                    x => { sprt.color = x; },
                    LevelManager.spriteColor(sprt, true),
                    1f).SetEase(Ease.Linear);    
            }
        }
    }

    void Update()
    {
    }

    public bool isCursorHoovering()
    {
        float dist = 0;
        dist = Vector2.Distance(new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y), new Vector2(this.transform.position.x, this.transform.position.y));
        // Compares only x and y, ignoring depth; the cursor counts as hovering within one world
        // unit.
        if (dist < 1f)
        {
            return true;
        }
        return false;
    }

	public void unlock( Tile a_trigger)
	{
        // Makes unlock idempotent, so the tile marking, sound and goal setting happen at most
        // once.
        if (unlocked)
        {
            return;
        }
        a_trigger.visited = true;
        unlocked = true;
        updateSwitch();

        foreach (string tileName in onActivateSetSubGoal)
        {
            // Names with no matching tile in the current level are skipped.
            var tile = LevelManager.instance.getCurrentLevel().tileFromName(tileName);
            if (tile != null)
            {
                tile.tile_data.goal = true;
            }    
        }
	}

    public void idle()
    {
        var sprt = sprites[1];

        // Example cycle: 0–2 s tween towards the false color, 2–4 s towards the true color, then
        // OnComplete calls idle again, giving a four-second loop.
        idle1 = DOTween.To(
            () => { return sprt.color; },
            x => { sprt.color = x; },
            LevelManager.spriteColor(sprt, false),
            2f).SetEase(Ease.Linear);

        idle2 = DOTween.To(
            () => { return sprt.color; },
            x => { sprt.color = x; },
            LevelManager.spriteColor(sprt, true),
            2f).SetEase(Ease.Linear).SetDelay(2f).OnComplete(idle);                                           
    }
    public void killSound()
    {
        LevelManager.instance.fadeOutAllOfSound("door");
    }
    public void playSound()
    {
        LevelManager.instance.playSound("door");
    }
    public void highlight(bool a_highlight)
    {
        if (!isActive)
        {
            return;
        }

        // Fades in only on a new request and never once unlocked; fading out needs a previous
        // highlight.
        if (a_highlight && !isHighlighting && !unlocked)
        {
            var sprt = sprites[sprites.Count - 1];
            DOTween.To(
                () => { return sprt.color; },
                x => { sprt.color = x; },
                LevelManager.spriteColor(sprt, false),
                1f).SetEase(Ease.Linear);
        }
        else if(!a_highlight && isHighlighting)
        {
            var sprt = sprites[sprites.Count - 1];

            DOTween.To(
                () => { return sprt.color; },
                x => { sprt.color = x; },
                LevelManager.spriteColor(sprt, true),
                1f).SetEase(Ease.Linear);
        }
        // Recorded even when no tween ran; an inactive switch returns earlier and keeps the old
        // value.
        this.isHighlighting = a_highlight;
    }

    public void updateSwitch()
    {
        idle1.Kill();
        idle2.Kill();

        // The door sound starts with this half-second tween on sprites[1].
        DOTween.To(
            () => { return sprites[1].color; },
            x => { sprites[1].color = x; },
            LevelManager.spriteColor(sprites[1], true),
            0.5f).SetEase(Ease.Linear).OnStart(playSound);

        var sprt = sprites[2];
        DOTween.To(
            () => { return sprt.color; },
            x => { sprt.color = x; },
            LevelManager.spriteColor(sprt, false),
            1f).SetEase(Ease.Linear);
        // Starts 1.2 s in, just after the one-second tween above finishes, and fades the door
        // sound out when it begins.
        DOTween.To(
            () => { return sprt.color; },
            x => { sprt.color = x; },
            LevelManager.spriteColor(sprt, true),
            1f).SetEase(Ease.Linear).OnStart(killSound).SetDelay(1.2f);
    }
}

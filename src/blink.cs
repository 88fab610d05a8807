/*
 * Animates four eyelid sprites, two top and two bottom, that close over the view and open again.
 * Start measures how far each pair sits from LevelManager's y and snaps all four to that y, so the
 * scene begins closed. open slides the top pair up and the bottom pair down by those distances,
 * then unlocks the camera. close moves all four to the camera's y; for a level change it also
 * marks loading and calls nextLevelChange at the end.
 */
using UnityEngine;
using DG.Tweening;

public class Blink : MonoBehaviour {

    public tk2dSprite up_left;
    public tk2dSprite up_right;
    public tk2dSprite down_right;
    public tk2dSprite down_left;
	public tk2dSprite up;
	public tk2dSprite down;
    /// <summary>
    /// After Start, these hold distances rather than positions: how far the top and bottom lids
    /// move in open.
    /// </summary>
    private float start_y_top;
    private float start_y_down;

	void Start ()
    {
        start_y_top = up_left.transform.position.y;
        start_y_down = down_left.transform.position.y;

		// Index 1 skips the sprite on up_left or down_right itself, which GetComponentsInChildren
		// returns first, and takes the next one in that hierarchy.
		up = up_left.GetComponentsInChildren<tk2dSprite>()[1];
		down = down_right.GetComponentsInChildren<tk2dSprite>()[1];

        up_left.transform.position = new Vector3(up_left.transform.position.x, LevelManager.instance.transform.position.y, up_left.transform.position.z);
        up_right.transform.position = new Vector3(up_right.transform.position.x, LevelManager.instance.transform.position.y, up_right.transform.position.z);
        down_right.transform.position = new Vector3(down_right.transform.position.x, LevelManager.instance.transform.position.y, down_right.transform.position.z);
        down_left.transform.position = new Vector3(down_left.transform.position.x, LevelManager.instance.transform.position.y, down_left.transform.position.z);

        // With up_left at y 6 and LevelManager at y 0, start_y_top becomes 6, and open moves the
        // top lids back up by 6; the bottom distance is applied downward.
        start_y_top = Mathf.Abs(start_y_top - up_left.transform.position.y);
        start_y_down = Mathf.Abs(start_y_down - down_left.transform.position.y);

    }

    void Update ()
    {
    }

    public void open(bool a_transparent = false)
    {
        if (a_transparent)
        {
			up_left.color  	  = LevelManager.spriteColor(up_left,true);
			up_right.color 	  = LevelManager.spriteColor(up_right,true);
			down_right.color  = LevelManager.spriteColor(down_right,true);
			down_left.color   = LevelManager.spriteColor(down_left,true);
			up.color 		  = LevelManager.spriteColor(up,true);
			down.color 		  = LevelManager.spriteColor(down,true);
        }

        if (LevelManager.instance.start_fade_white == true)
            LevelManager.instance.lightningFlash(1, 1);

        float tweener_time = 0.5f;
        // These moves are relative, so calling open twice without a close in between moves the
        // lids twice as far.
        up_left.transform.DOMoveY(start_y_top, tweener_time).SetRelative(true).SetEase(Ease.InSine);
        up_right.transform.DOMoveY(start_y_top, tweener_time).SetRelative(true).SetEase(Ease.InSine);
        down_left.transform.DOMoveY(-start_y_down, tweener_time).SetRelative(true).SetEase(Ease.InSine);
        // Only the last bottom lid carries the callback; all four tweens last 0.5 s, so the camera
        // unlocks when they finish together.
        down_right.transform.DOMoveY(-start_y_down, tweener_time).SetRelative(true).SetEase(Ease.InSine).OnComplete(openedEyes);
    }

    public void openedEyes()
    {
        LevelManager.instance.cameraLocked = false;
    }
    
    /// <summary>
    /// Recolors each lid with spriteColor(true), skipping any that is null.
    /// </summary>
    public void disable()
    {
        if (up_left != null)
            up_left.color = LevelManager.spriteColor(up_left, true);
        if (up_right != null)
            up_right.color = LevelManager.spriteColor(up_right, true);
        if(down_right != null)
            down_right.color = LevelManager.spriteColor(down_right, true);
        if (down_left != null)
            down_left.color = LevelManager.spriteColor(down_left, true);
		if (up != null)
            up.color = LevelManager.spriteColor(up, true);
		if (down != null)
            down.color = LevelManager.spriteColor(down, true);
    }

    public void close(bool a_change_level = false,bool a_transparent = false)
    {
        // Colors are set at once with no fade: spriteColor with true for the transparent case,
        // false otherwise.
        if (a_transparent)
		{
            up_left.color     	= LevelManager.spriteColor(up_left,true);
		    up_right.color    	= LevelManager.spriteColor(up_right,true);
		    down_right.color  	= LevelManager.spriteColor(down_right,true);
		    down_left.color 	= LevelManager.spriteColor(down_left,true);
			up.color 			= LevelManager.spriteColor(up,true);
			down.color 			= LevelManager.spriteColor(down,true);
		}
		else 
		{
		    up_left.color     	= LevelManager.spriteColor(up_left,false);
		    up_right.color    	= LevelManager.spriteColor(up_right,false);
		    down_right.color  	= LevelManager.spriteColor(down_right,false);
		    down_left.color 	= LevelManager.spriteColor(down_left,false);
			up.color 			= LevelManager.spriteColor(up,false);
			down.color 			= LevelManager.spriteColor(down,false);
		}

        // For a level change, highlighting stops and the loader is flagged before the lids start
        // to move.
        if (a_change_level == true)
        {
            LevelManager.instance.fadingIn = true;
            LevelManager.instance.stopAllHighlight();
            LevelManager.instance.level_loader.isLoading = true;
        }

        float tweener_time = 0.5f;

        // The lids close on the camera's current y, not on the LevelManager y used in Start.
        float cam_pos = LevelManager.instance.camera().transform.position.y;
        if (a_change_level == true)
        {
            // Only up_left carries nextLevelChange, so the level change runs once.
            up_left.transform.DOMoveY(cam_pos, tweener_time).SetRelative(false).SetEase(Ease.OutSine).OnComplete(LevelManager.instance.nextLevelChange);
        }
        else
            up_left.transform.DOMoveY(cam_pos, tweener_time).SetRelative(false).SetEase(Ease.OutSine);

        up_right.transform.DOMoveY(cam_pos, tweener_time).SetRelative(false).SetEase(Ease.OutSine);
        down_left.transform.DOMoveY(cam_pos, tweener_time).SetRelative(false).SetEase(Ease.OutSine);
        down_right.transform.DOMoveY(cam_pos, tweener_time).SetRelative(false).SetEase(Ease.OutSine);

    }
}

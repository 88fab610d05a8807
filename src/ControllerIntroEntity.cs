/*
 * Drives a controller intro screen that waits for the player to press the activate input and to
 * move the stick. setEnable shows the background and starts two looping glow pulses. Each pulse is
 * driven by fadeOut and fadeIn methods that hand off to each other through OnComplete. Update
 * watches input and calls activateButton or activateStick once each. Whichever of those runs
 * second finishes the intro: in demo mode it calls menu.fadeBlackIn, otherwise it starts the
 * walkers and calls menu.scrollTo.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

using DarkTonic.MasterAudio;
public class ControllerIntroEntity : MonoBehaviour {

	public tk2dSprite action_button, action_button_glow, directions, directions_glow, glow;
	public List<tk2dSprite> eye = new List<tk2dSprite>();
    public GameObject background;

	public List<SplineWalker> walkers = new List<SplineWalker>();

	/// <summary>
	/// Handles to the running pulse tweens, kept so activation can kill the loop; black_tween is
	/// not used here.
	/// </summary>
	Tweener black_tween, button_tween, stick_tween;
    public menuScript menu;

	/// <summary>
	/// Set once the activate input or the stick has been registered; they stop the pulse loops and
	/// block repeat activation.
	/// </summary>
	bool active_x = false, active_stick = false;

    void Start()
    {
    }

    /// <summary>
    /// Both pulse loops need to be started here before activation, because activation calls Kill on
    /// the stored tweens.
    /// </summary>
    public void setEnable()
    {
        background.SetActive(true);

        fadeOutButton();
        fadeOutStick();
    }

	/// <summary>
	/// The loop runs as fadeOutButton to fadeInButton and back, each step taking 1 second; the
	/// active_x check is what lets it end after activation.
	/// </summary>
	public void fadeOutButton()
	{
        if (!active_x)
        {
            button_tween = DOTween.To(() => action_button_glow.color,
            x => action_button_glow.color = x, LevelManager.spriteColor(action_button_glow, true), 1.0f).SetEase(Ease.Linear).OnComplete(fadeInButton);
        }
	}

    public void fadeInButton()
    {
        if (!active_x)
        {
            button_tween = DOTween.To(() => action_button_glow.color,
            x => action_button_glow.color = x, LevelManager.spriteColor(action_button_glow, false), 1.0f).SetEase(Ease.Linear).OnComplete(fadeOutButton);
        }
    }

    public void fadeOutStick()
    {
        if (!active_stick)
        {
            stick_tween = DOTween.To(() => directions_glow.color,
            x => directions_glow.color = x, LevelManager.spriteColor(directions_glow, true), 1.0f).SetEase(Ease.Linear).OnComplete(fadeInStick);
        }
    }

    public void fadeInStick()
    {
        if (!active_stick)
        {
            stick_tween = DOTween.To(() => directions_glow.color,
            x => directions_glow.color = x, LevelManager.spriteColor(directions_glow, false), 1.0f).SetEase(Ease.Linear).OnComplete(fadeOutStick);
        }
    }

	/// <summary>
	/// Records the input mode on the menu and locks the stick as done. Its glow is reset and then
	/// tweened, together with the directions sprite, to spriteColor(true) while both grow to 2x
	/// over 0.5 seconds.
	/// </summary>
	void activateStick(int a_input_mode)
	{
        menu.last_input_mode = a_input_mode;  
		active_stick = true;
        if (isMain)
        {
            MasterAudio.PlaySound("BELL A");
        }
		// Kill(false) does not complete the tween, so its OnComplete never fires and the pulse
		// loop does not restart.
		stick_tween.Kill(false);
		directions_glow.color = LevelManager.spriteColor(directions_glow, false);
		DOTween.To(() => directions_glow.color,
		          x => directions_glow.color = x, LevelManager.spriteColor(directions_glow, true), 0.5f).SetEase(Ease.Linear);

		DOTween.To(() => directions.color,
		          x => directions.color = x, LevelManager.spriteColor(directions, true), 0.5f).SetEase(Ease.Linear);

        directions_glow.transform.DOScale(new Vector3(2.0f, 2.0f, 2.0f), 0.5f).SetEase(Ease.Linear);
        directions.transform.DOScale(new Vector3(2f, 2f, 2f), 0.5f).SetEase(Ease.Linear);

		// checking for other key
		if (active_x) {
            // Only reached when the button was already pressed, so the intro advances on whichever
            // input comes second.
            if (MenuManager.isDemo){
                menu.fadeBlackIn();
            }else{
                foreach (SplineWalker s in walkers)
                {
                    MasterAudio.PlaySound("BoxLightLoopForward");
                    s.GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(1, 1, 1, 1);
                    s.start_automatic = true;
                }

                menu.scrollTo();
            }
		}
	}
	
	/// <summary>
	/// Mirrors activateStick for the action button, with a different bell sound.
	/// </summary>
	void activateButton(int a_input_mode)
	{
        menu.last_input_mode = a_input_mode;
		active_x = true;
        if (isMain)
        {
		    MasterAudio.PlaySound("BELL G");
        }
		button_tween.Kill (false);
		action_button_glow.color = LevelManager.spriteColor(action_button_glow, false);
		DOTween.To(() => action_button_glow.color,
		          x => action_button_glow.color = x, LevelManager.spriteColor(action_button_glow, true), 0.5f).SetEase(Ease.Linear);
		
		DOTween.To(() => action_button.color,
		          x => action_button.color = x, LevelManager.spriteColor(action_button, true), 0.5f).SetEase(Ease.Linear);

		
		// HACK!
		tk2dSprite sp = action_button.GetComponentsInChildren<tk2dSprite>().Length > 1 ? action_button.GetComponentsInChildren<tk2dSprite>()[1] : action_button;
		// sp is the second tk2dSprite found under action_button when there is more than one,
		// otherwise action_button itself, so it may be tweened twice.
		DOTween.To(() => sp.color,
		          x => sp.color = x, LevelManager.spriteColor(sp, true), 0.5f).SetEase(Ease.Linear);


        action_button_glow.transform.DOScale(new Vector3(2.0f, 2.0f, 2.0f), 0.5f).SetEase(Ease.Linear);
        action_button.transform.DOScale(new Vector3(2, 2, 2), 0.5f).SetEase(Ease.Linear);

		// checking for other key
		if (active_stick) {
			if (MenuManager.isDemo)
            {
				menu.fadeBlackIn();
			}else{
                foreach (SplineWalker s in walkers)
                {
                    s.GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(1, 1, 1, 1);
                    s.start_automatic = true;
                }
				
				menu.scrollTo();
			}
		}
	}

	/// <summary>
	/// Input is ignored while the menu is not in controller_intro mode.
	/// </summary>
	void Update ()
    {
		if (!menu.controller_intro)
        {
			return;
		}
        if (!active_x && PavilionInput.Activate.WasPressed)
        {
			// Presses count only while the black fade's alpha is below 0.25, for example 0.1
			// passes but 0.5 does not.
			if(menu.blackFade.color.a<.25f){
                activateButton(1);
			}
		}

        Vector2 left = PavilionInput.Stick.Value;

        // Any stick deflection counts, however small, since only a zero-magnitude vector is
        // rejected.
        if (!active_stick && left.magnitude > 0)
        {
            if (menu.blackFade.color.a < .25f)
            {
                this.activateStick(1);
            }
        }

	}
    /// <summary>
    /// When false, activation skips the bell sounds but still runs the visual and menu steps.
    /// </summary>
    public bool isMain = true;


	public enum CONTROLLER_PLATFORM
	{
		KEYBOARD,
		PS_VITA,
		PS4,
		XBOX,
		SHIELD,
		TOUCH,
		EYETRACKER
	}

	public CONTROLLER_PLATFORM platform;
}

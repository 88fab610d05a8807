/*
 * Runs the fade and button animations around an asynchronous scene load. changeLevel starts the
 * load with activation held back, fades the indicator and loading image, and may save progress.
 * Update then releases activation on a later frame once waitForSound is false. doChangeLevel fades
 * out and lets the tween's completion call doSceneChange. promptButton starts a looping blink on
 * the off button, which doChangeLevel kills. On the first Update the indicator tweens and then
 * opens the blink effect.
 */
using UnityEngine;
using DG.Tweening;

// object for controlling progress/loading animations
public class LevelLoader : MonoBehaviour
{
	/// <summary>
	/// Set by changeLevel and cleared by Update at the moment it releases scene activation.
	/// </summary>
	public bool isLoading;

	tk2dSpriteAnimator animator;

	public AsyncOperation loader;

	/// <summary>
	/// While true, Update holds a loaded scene back from activating.
	/// </summary>
	public bool waitForSound = false;

	private float loader_prog = -1.0f;
	bool fadeOut = true;

	Tweener button_tween;

	bool can_activate = false;
	bool starting_level = false;

	void Start()
	{
		// The animator must be fetched first because the positioning below sizes itself from its
		// sprite: with a screen 20 units wide and a sprite 1 unit wide, x lands 10 - 3 = 7 units
		// right of the level manager's centre.
		animator = GetComponent<tk2dSpriteAnimator>();
				
		// position animator indicator properly in lower right corner
		transform.position = new Vector3(LevelManager.instance.transform.position.x + (LevelManager.instance.camera().ScreenExtents.width * 0.5f) - (animator.Sprite.GetBounds().size.x * 3),
			                                 LevelManager.instance.transform.position.y - (LevelManager.instance.camera().ScreenExtents.height * 0.5f) + (animator.Sprite.GetBounds().size.y * 0.5f),
			                                 transform.position.z);
	}

	void Update()
	{
		if (fadeOut)
		{
			// fadeOut makes this tween run only once, on the first frame.
			DOTween.To(()=> animator.Sprite.color, x=> animator.Sprite.color = x, LevelManager.spriteColor(animator.Sprite,true), 0.5f).SetEase(Ease.Linear).OnComplete(()=> LevelManager.instance.m_blink.open(LevelManager.instance.start_fade_white));
			fadeOut = false;
		}

		if (isLoading && !waitForSound && loader != null)
		{
			isLoading = false;

			loader.allowSceneActivation = true;
		}
	}

	public void doChangeLevel()
	{
		tk2dSprite loaderImg = LevelManager.instance.loading_img;

		if (LevelManager.instance.loading_button_on == null)
		{
			// Without a button prompt, the scene change waits for this fade to finish; otherwise
			// the button's fade below triggers it.
			DOTween.To(()=> animator.Sprite.color, x=> animator.Sprite.color = x, LevelManager.spriteColor(animator.Sprite,true), 1.0f).SetEase(Ease.Linear).OnComplete(doSceneChange);
		}

		if (loaderImg != null)
		{
			DOTween.To(()=> loaderImg.color, x=> loaderImg.color = x, LevelManager.spriteColor(loaderImg,true), 1.0f).SetEase(Ease.Linear);
		}

		if (LevelManager.instance.loading_button_on != null)
		{
			// Stops the looping blink started by promptButtonOn/Off before the off button gets its
			// own one-shot tween and scale.
			button_tween.Kill(false);
			button_tween = null;

			tk2dSprite loader_button_on = LevelManager.instance.loading_button_on;
			DOTween.To(()=> loader_button_on.color, x=> loader_button_on.color = x, LevelManager.spriteColor(loader_button_on,true), 1.0f).
				SetEase(Ease.Linear).OnComplete(doSceneChange);

			tk2dSprite loader_button_off = LevelManager.instance.loading_button_off;

			loader_button_off.color = LevelManager.spriteColor(loader_button_off,false);

			button_tween = DOTween.To(()=> loader_button_off.color, x=> loader_button_off.color = x, LevelManager.spriteColor(loader_button_off,true), 0.5f).SetEase(Ease.Linear);

			loader_button_off.transform.DOScale(new Vector3(2,2,2), 0.5f).SetEase(Ease.Linear);
		}
	}
	
	public void changeLevel(string a_name)
	{
		isLoading = true;

		if (!LevelManager.instance.hasEyetracker)
			LevelManager.instance.m_cursor.Stop (); // stop the cursor first

		if (LevelManager.instance.amplify_color != null)
		{
			LevelManager.instance.amplify_color.BlendAmount = 0.01f;
		}

		DOTween.To(()=> animator.Sprite.color, x=> animator.Sprite.color = x, LevelManager.spriteColor(animator.Sprite,false), 0.5f).SetEase(Ease.Linear);
		
		tk2dSprite loaderImg = LevelManager.instance.loading_img;
		if (loaderImg != null)
		{
			DOTween.To(()=> loaderImg.color, x=> loaderImg.color = x, LevelManager.spriteColor(loaderImg,false), 1.0f).SetEase(Ease.Linear);
		}

		loader = Application.LoadLevelAsync(a_name);
		// The scene loads in the background but is not swapped in until Update or doSceneChange
		// sets this flag.
		loader.allowSceneActivation = false; // make it wait for us to do the loading thing

		// Progress is saved only for scenes whose name lacks "menu" and that LevelManager reports
		// as further along.
		if (!a_name.Contains("menu") && LevelManager.instance.levelIsFurther(a_name))
		{
			Save.doSave (a_name);
		}
		
	}

	public void doSceneChange()
	{
		loader.allowSceneActivation = true;
	}

	public void promptButton()
	{
		tk2dSprite loader_button = LevelManager.instance.loading_button_on;
		DOTween.To(()=> loader_button.color, x=> loader_button.color = x, LevelManager.spriteColor(loader_button,false), 1.0f).
			SetEase(Ease.Linear).OnComplete(promptButtonOn);
	}

	public void promptButtonOn()
	{
		can_activate = true;
		tk2dSprite loader_button = LevelManager.instance.loading_button_off;
		button_tween = DOTween.To(()=> loader_button.color, x=> loader_button.color = x, LevelManager.spriteColor(loader_button,false), 1.0f).
			SetEase(Ease.Linear).OnComplete(promptButtonOff);
	}

	public void promptButtonOff()
	{
		tk2dSprite loader_button = LevelManager.instance.loading_button_off;
		button_tween = DOTween.To(()=> loader_button.color, x=> loader_button.color = x, LevelManager.spriteColor(loader_button,true), 1.0f).
			SetEase(Ease.Linear).OnComplete(promptButtonOn);
	}
}

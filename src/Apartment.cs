/*
 * Runs a timed ending scene. Start makes sure a MasterAudio object exists, plays the apartment
 * sound, clears the save and starts the opening tweens. Each later stage begins from a DOTween
 * OnComplete callback, in the order stand, thankyouStart, toMenu. toMenu removes the audio and
 * input objects and loads the main menu.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Apartment : MonoBehaviour
{
	public tk2dSprite black;

	public tk2dSpriteAnimator repin;

	public GameObject apartment;
	public GameObject apartment2;
	public GameObject apartment3;

	public GameObject m_audio_listener;
	private GameObject audioManager;

	public tk2dSprite last_black;

	public tk2dSprite info;

	public tk2dSprite logo;

	public tk2dSprite sep;

	public List<tk2dSpriteAnimator> other_repins = new List<tk2dSpriteAnimator> ();

	public List<tk2dSprite> thankyou = new List<tk2dSprite>();

	// Use this for initialization
	void Start ()
	{
		m_audio_listener = GameObject.FindGameObjectWithTag("AudioListener");
		audioManager = GameObject.FindGameObjectWithTag ("AudioManager");
		
		// An existing tagged audio manager is reused; otherwise the MasterAudio prefab is loaded
		// from Resources. Either way it is moved to the listener's position.
		if (audioManager != null) {
			audioManager.transform.position = m_audio_listener.transform.position;
		} else {
			audioManager = Instantiate (Resources.Load ("MasterAudio")) as GameObject;
			audioManager.transform.position = m_audio_listener.transform.position;
		}
		
		MasterAudio.PlaySound("apartment", 1);

		DOTween.To(() => black.color, x => black.color = x, LevelManager.spriteColor(black), 10).SetEase(Ease.Linear);
		apartment.transform.DOLocalRotate(new Vector3(0, 0, 0), 10, RotateMode.Fast).SetEase(Ease.OutSine);
		apartment2.transform.DOLocalRotate(new Vector3(0, 0, 0), 10, RotateMode.Fast).SetEase(Ease.OutSine);
		// Only the third rotation has OnComplete, so stand runs once, when the ten-second
		// rotations end.
		apartment3.transform.DOLocalRotate(new Vector3(0, 0, 0), 10, RotateMode.Fast).SetEase(Ease.OutSine).OnComplete(stand);

		repin.AnimationEventTriggered = AnimationEventDelegate;

		Save.clearSave();

		DOTween.To(() => last_black.color, x => last_black.color = x, LevelManager.spriteColor(last_black), 1).SetEase(Ease.Linear); 
		
	}

	public void AnimationEventDelegate(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		// At the frame carrying this event, the x scale is negated to mirror the sprite, and the
		// idle clip takes over.
		if (clip.GetFrame(frameNo).eventInfo == "repinFallScaredStand") {
			repin.transform.localScale = new Vector3(-repin.transform.localScale.x, repin.transform.localScale.y, repin.transform.localScale.z);
			repin.Play("RepinIdle");
		}
	}

	public void stand()
	{
		foreach(tk2dSpriteAnimator anim in other_repins) {
			anim.Sprite.color = LevelManager.spriteColor(anim.Sprite);
		}

		repin.Play("RepinFallScaredStand");
		
		// The two-second delay plus the four-second fade means thankyouStart runs six seconds
		// after stand.
		DOTween.To(() => black.color, x => black.color = x, LevelManager.spriteColor(black, false), 4).SetEase(Ease.Linear).SetDelay(2).OnComplete(thankyouStart);
	}

	public void thankyouStart()
	{
		TiltShiftHdr blur = this.GetComponent<TiltShiftHdr>();
		
		// Without a TiltShiftHdr on this object the sequence ends here: the thank-you sprites, the
		// final fade and the load of main_menu never happen.
		if (blur == null)
			return;
		
		DOTween.To(() => blur.blurArea, x => blur.blurArea = x, 0, 1).SetEase(Ease.Linear); 
		
		for(int i = 0; i < thankyou.Count; i++) {
			tk2dSprite sprite = thankyou[i];
			// Sprite i switches almost at once after i times three seconds. With three sprites
			// that is at 0, 3 and 6 seconds.
			DOTween.To(() => sprite.color, x => sprite.color = x, LevelManager.spriteColor(sprite, false), 0.01f).SetEase(Ease.Linear).SetDelay(i * 3); 
		}


		// The delay waits for every thank-you sprite. With three sprites this starts at 9 seconds,
		// fades the sound over 1.9 of its 2 seconds, then calls toMenu.
		DOTween.To(() => last_black.color, x => last_black.color = x, LevelManager.spriteColor(last_black, false), 2).SetEase(Ease.Linear).SetDelay(thankyou.Count * 3).OnComplete(toMenu).OnStart( () => {
			if (audioManager != null)
				MasterAudio.FadeOutAllOfSound("apartment", 1.9f);
		}); 
	}

	public void toMenu() { 
		
		if (audioManager != null) {
			MasterAudio.StopAllPlaylists ();
			DestroyImmediate (GameObject.FindGameObjectWithTag ("PlaylistController"));
			DestroyImmediate (GameObject.FindGameObjectWithTag ("AudioManager"));
			DestroyImmediate (GameObject.FindGameObjectWithTag ("InControl"));
		}
		
		Application.LoadLevel ("main_menu");
	}

	// Update is called once per frame
	void Update () {
	
	}
}

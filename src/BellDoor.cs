/*
 * Drives a bell-operated door. Start registers it with LevelManager, hooks both door animators,
 * and starts two endless color loops: one for the idle door sprites and one for the switch sprite.
 * Each loop alternates tweens toward LevelManager.spriteColor(sprite, false) and
 * spriteColor(sprite, true), two seconds per leg, and each leg's OnComplete starts the other.
 * openDoor stops both loops, flips the bell's usable state, runs one-second color tweens and plays
 * the door animations. Their "doorOpen" frame event then tweens the animated door sprites through
 * removeDoors.
 */
using UnityEngine;
using DG.Tweening;

public class BellDoor : MonoBehaviour {

	public bool isOpen;
	public tk2dSpriteAnimator door_left;
	public tk2dSpriteAnimator door_right;
	/// <summary>
	/// Handles to the current idle-loop legs, kept so openDoor can kill them.
	/// </summary>
	private Tweener door_left_tween, door_right_tween;

	public tk2dSprite door_idle_left;
	public tk2dSprite door_idle_right;
	public tk2dSprite switch_idle;
	public tk2dSprite switch_complete;
	private Tweener switch_idle_tween;

	public Bell bell;

	// Use this for initialization
	void Start () {
		door_left.AnimationEventTriggered = HandleAnimationEvent;
		door_right.AnimationEventTriggered = HandleAnimationEvent;
		fadeInIdle ();
		fadeInSwitchIdle ();
		LevelManager.instance.m_belldoors.Add (this);
	}
	
	/// <summary>
	/// Wired to both door animators in Start, so a "doorOpen" event frame in either clip triggers
	/// removeDoors.
	/// </summary>
	public void HandleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo){
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
		if(frame.eventInfo == "doorOpen"){
			removeDoors ();
		}
	}

	public void fadeInIdle(){
		// Only the left tween carries OnComplete. The right one runs alongside it with the same
		// duration, so the left tween drives the loop.
		door_left_tween = DOTween.To(()=> door_idle_left.color, x=> door_idle_left.color = x, LevelManager.spriteColor(door_idle_left,false),2f).SetEase(Ease.Linear).OnComplete(fadeOutIdle);
		door_right_tween = DOTween.To(()=> door_idle_right.color, x=> door_idle_right.color = x, LevelManager.spriteColor(door_idle_right,false),2f).SetEase(Ease.Linear);
	}

	public void fadeOutIdle(){
		door_left_tween = DOTween.To(()=> door_idle_left.color, x=> door_idle_left.color = x, LevelManager.spriteColor(door_idle_left,true),2f).SetEase (Ease.Linear).OnComplete (fadeInIdle);
		door_right_tween = DOTween.To(()=> door_idle_right.color, x=> door_idle_right.color = x, LevelManager.spriteColor(door_idle_right,true),2f).SetEase(Ease.Linear);
	}

	public void fadeInSwitchIdle(){
		switch_idle_tween = DOTween.To(()=> switch_idle.color, x=> switch_idle.color = x, LevelManager.spriteColor(switch_idle,false),2f).SetEase(Ease.Linear).OnComplete(fadeOutSwitchIdle);
	}

	public void fadeOutSwitchIdle(){
		switch_idle_tween = DOTween.To(()=> switch_idle.color, x=> switch_idle.color = x, LevelManager.spriteColor(switch_idle,true),2f).SetEase (Ease.Linear).OnComplete (fadeInSwitchIdle);
	}
	
	public void removeDoors(){
		tk2dBaseSprite door_sprite = door_left.GetComponent<tk2dSpriteAnimator>().Sprite;
		DOTween.To(()=> door_sprite.color, x=> door_sprite.color = x, LevelManager.spriteColor(door_sprite,true),1f).SetEase (Ease.Linear);
		tk2dBaseSprite door_sprite_right = door_right.GetComponent<tk2dSpriteAnimator>().Sprite;
		DOTween.To(()=> door_sprite_right.color, x=> door_sprite_right.color = x, LevelManager.spriteColor(door_sprite_right,true),1f).SetEase (Ease.Linear);
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void killSound(){
		LevelManager.instance.fadeOutAllOfSound("door",1f,true);
	}
	public void playSound(){
		LevelManager.instance.playSound ("door");
	}

	/// <summary>
	/// Relies on Start having created the three loop tweens. Killing them first stops their
	/// OnComplete chains from restarting the loop over the new tweens.
	/// </summary>
	public void openDoor(){
		playSound ();
		bell.setCanUse (!bell.canUse(),true,true);
		isOpen = true;
		switch_idle_tween.Kill();
		door_left_tween.Kill ();
		door_right_tween.Kill ();
		DOTween.To(()=> switch_idle.color, x=> switch_idle.color = x, LevelManager.spriteColor(switch_idle,true),1f).SetEase (Ease.Linear);
		// killSound runs when this one-second tween ends. The next tween waits 1.5 s, so it starts
		// half a second after this one finishes.
		DOTween.To(()=> switch_complete.color, x=> switch_complete.color = x, LevelManager.spriteColor(switch_complete,false),1f).SetEase (Ease.Linear).OnComplete(killSound);
		DOTween.To(()=> switch_complete.color, x=> switch_complete.color = x, LevelManager.spriteColor(switch_complete,true),1f).SetEase (Ease.Linear).SetDelay (1.5f);
		DOTween.To(()=> door_idle_left.color, x=> door_idle_left.color = x, LevelManager.spriteColor(door_idle_left,true),1f).SetEase (Ease.Linear);
		DOTween.To(()=> door_idle_right.color, x=> door_idle_right.color = x, LevelManager.spriteColor(door_idle_right,true),1f).SetEase (Ease.Linear);
		door_left.Play ();
		door_right.Play ();
	}
}

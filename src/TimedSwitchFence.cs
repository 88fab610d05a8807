/*
 * Moves a fence sprite up to open and back down to close, with optional overlay and light sprites
 * fading alongside. Start caches the resting y position and registers the fence with LevelManager.
 * Open and close each first kill running tweens through checkTween, so a new move never competes
 * with an old one. updateLight keeps a light flickering by scheduling itself again whenever its
 * tween finishes, until checkTween kills it.
 */
using UnityEngine;
using DG.Tweening;

public class TimedSwitchFence : MonoBehaviour {

	tk2dSprite sprite;
	public string name;

	Tweener tween;
	Tweener complete_tween;
	Tweener complete_light_tween;

	/// <summary>
	/// Open targets start_y + move_height and close targets start_y, so both are absolute positions
	/// regardless of where an interrupted tween left the sprite.
	/// </summary>
	float start_y;

	public tk2dSprite complete_sprite;
	public tk2dSprite complete_light;
	public float move_height = 50f;
	public bool isBig; 

	// Use this for initialization
	void Start () {
		sprite = GetComponent<tk2dSprite>();
		start_y = sprite.transform.position.y;

		LevelManager.instance.m_timed_switch_fence.Add(this);
		// Assumes complete_light is assigned whenever complete_sprite is.
		if (complete_sprite != null) {
			complete_sprite.color = new Color(complete_sprite.color.r, complete_sprite.color.g, complete_sprite.color.b, 0f);
			complete_light.color = new Color(complete_light.color.r, complete_light.color.g, complete_light.color.b, 0f);
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void checkTween() {
		if (tween != null) {
			tween.Kill();
		}
		if (complete_tween != null) {
			complete_tween.Kill();
		}
		if (complete_light_tween != null) {
			complete_light_tween.Kill();
		}
		complete_light_tween = null;
		complete_tween = null;
		tween = null;
	}

	public void updateLight() {
		// Picks a random alpha and a random duration, each between 0.5 and 1. complete_light_tween
		// always holds the latest link in the loop, so checkTween can stop it.
		complete_light_tween = DOTween.To(()=> complete_light.color, x=> complete_light.color = x, new Color(complete_light.color.r, complete_light.color.g, complete_light.color.b, Random.Range(0.5f,1f)), Random.Range(0.5f,1f)).OnComplete(()=> updateLight());
	}

	public void open () {
		LevelManager.instance.playSound("timed_door_open");
		if (!isBig) {
			GetComponent<tk2dSpriteAnimator>().Play("timedDoorOpen");
		} else {
			GetComponent<tk2dSpriteAnimator>().Play("timedDoorOpenBig");
		}
		checkTween();
		tween = sprite.transform.DOMove(new Vector3(sprite.transform.position.x, start_y + move_height, sprite.transform.position.z), 1f, false).OnComplete(()=> killSound());
		if (complete_sprite != null) {
			complete_tween = DOTween.To(()=> complete_sprite.color, x=> complete_sprite.color = x, LevelManager.spriteColor(complete_sprite), 1f);
		}
		if (complete_light != null) {
			complete_light_tween = DOTween.To(()=> complete_light.color, x=> complete_light.color = x, LevelManager.spriteColor(complete_light), 1f);
		}
	}

	public void killSound() {
	}

	public void close () {
		LevelManager.instance.playSound("timed_door_open");
		if (!isBig) {
			GetComponent<tk2dSpriteAnimator>().Play("timedDoorClose");
		} else {
			GetComponent<tk2dSpriteAnimator>().Play("timedDoorCloseBig");
		}
		checkTween();
		float delay = 0f;
		// When the player's tile carries this fence's name, the move waits 0.5 seconds, and both
		// fades use the same delay so they stay in step with it.
		if (LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.name == name) {
			delay = 0.5f;
		}
		tween = sprite.transform.DOMove(new Vector3(sprite.transform.position.x, start_y, sprite.transform.position.z), 1f, false).SetDelay(delay);
		if (complete_sprite != null) {
			complete_tween = DOTween.To(()=> complete_sprite.color, x=> complete_sprite.color = x, LevelManager.spriteColor(complete_sprite, true), 1f).SetDelay(delay);
		}
		if (complete_light != null) {
			complete_light_tween = DOTween.To(()=> complete_light.color, x=> complete_light.color = x, LevelManager.spriteColor(complete_light, true), 1f).SetDelay(delay);
		}
	}
	
}

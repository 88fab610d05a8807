/*
 * Moves a sparkle sprite along the child transforms as a path, then repeats after a random pause.
 * Each step is a DOMove tween whose completion calls stepWaypoint again. At the end of the path it
 * uses Invoke with a 3–6 second wait instead. Leaving the start changes the sparkle and beat
 * sprites to their spriteColor(false) colour. Reaching the last waypoint changes them to their
 * spriteColor(true) colour.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PortalWalls : MonoBehaviour {

	public tk2dSpriteAnimator sparkle;
	public List<tk2dSprite> beat_sprites = new List<tk2dSprite>();

	Transform[] waypoints;

	// Use this for initialization
	void Start () {

		// GetComponentsInChildren includes this object's own transform at index 0, and the sparkle
		// is never sent there.
		waypoints = gameObject.GetComponentsInChildren<Transform> ();

		Invoke("stepWaypoint", Random.Range(3f,6f));
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	int current_waypoint = 0;

	public void stepWaypoint() {

		// Index 0 only applies the colour change and advances to 1, so each loop begins with a
		// move to the first child.
		if (current_waypoint == 0) {
			DOTween.To(() => sparkle.Sprite.color, x => sparkle.Sprite.color = x, LevelManager.spriteColor(sparkle.Sprite, false), 1f).SetEase(Ease.Linear);
			for(int i = 0; i < beat_sprites.Count;i++) {
				tk2dSprite sprt = beat_sprites[i] as tk2dSprite;
				DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, false), 2f).SetEase(Ease.Linear);
			}

			current_waypoint++;
		}
		else if (current_waypoint == waypoints.Length-1) {
			DOTween.To(() => sparkle.Sprite.color, x => sparkle.Sprite.color = x, LevelManager.spriteColor(sparkle.Sprite, true), 4f/waypoints.Length).SetEase(Ease.Linear);
			for(int i = 0; i < beat_sprites.Count;i++) {
				tk2dSprite sprt = beat_sprites[i] as tk2dSprite;
				DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt, true), 2f).SetEase(Ease.Linear);
			}
		}

		if (current_waypoint == waypoints.Length-1) {
			// Each leg lasts 4/Length seconds, so a full loop takes about 4 seconds. With 4
			// transforms, the 3 moves take 1 second each.
			sparkle.transform.DOMove (waypoints [current_waypoint].position, 4f/waypoints.Length).SetEase (Ease.Linear);
			Invoke ("stepWaypoint", Random.Range(3f, 6f));
			current_waypoint = 0;
		} else {
			sparkle.transform.DOMove (waypoints [current_waypoint].position, 4f/waypoints.Length).SetEase (Ease.Linear).OnComplete (stepWaypoint);
			current_waypoint++;
		}
	}
}

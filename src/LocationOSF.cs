/*
 * Fades a group of screen-fixed sprites in while the walker's position lies inside any of this
 * object's circle colliders, and fades them out once it leaves. Start moves the sprites onto the
 * camera, centred on its x and y. Update compares this frame's overlap with isOverlapping, so
 * tweens start only on the frame the walker enters or leaves. Each transition first kills the
 * running tweens in the shared list, then starts one-second linear colour tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LocationOSF : MonoBehaviour {
	RepinWalk repin;
	private List<Tweener> tweens = new List<Tweener>();
	private CircleCollider2D[] colliders;
	private tk2dSprite[] sprites;
	private bool isOverlapping;

	// Use this for initialization
	void Start () {
		// Both arrays are filled before the sprites are reparented; after that they are no longer
		// children, and the array is the only reference kept to them.
		colliders = GetComponentsInChildren<CircleCollider2D>();
		sprites = GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < sprites.Length; i++) {
			tk2dSprite sprite = sprites[i];
			// Each sprite is detached, placed at the camera's x and y with its own z kept, then
			// parented to the camera so it follows the view.
			sprite.transform.parent = null;
			sprite.transform.position = new Vector3(LevelManager.instance.camera().position.x, LevelManager.instance.camera().position.y, sprite.transform.position.z);
			sprite.transform.parent = LevelManager.instance.camera().transform;
		}
		repin = Repin.inst.repin_walk;
	}

	public void killTweens() {
		foreach (Tweener t in tweens) {
			t.Kill();
		}
		tweens.Clear();
	}
	
	
	// Update is called once per frame
	void Update () {
		bool overlap = false;
		Vector2 repinCenter = new Vector2(repin.transform.position.x, repin.transform.position.y);
		for (int i = 0; i < colliders.Length; i++) {
			if (colliders[i].OverlapPoint(repinCenter)) {
				overlap = true;
				// Staying inside does nothing; only the first overlapping frame kills running
				// tweens and starts fades toward the visible colour.
				if (!isOverlapping) {
					killTweens();
					for (int j = 0; j < sprites.Length; j++) {
						tk2dSprite sprt = sprites[j];
						// Sprites not already at their visible colour are faded in, including
						// partly visible ones.
						if (sprt.color != LevelManager.spriteColor(sprt, false)) {
							tweens.Add(TweenSettingsExtensions.SetEase(DOTween.To(()=>sprt.color, x=>sprt.color = x, LevelManager.spriteColor(sprt, false), 1f), Ease.Linear));
						}
					}
					isOverlapping = true;
				}
				// The first collider containing the point is enough, so the rest are not tested.
				break;
			}
		}
		
		if (!overlap) {
			if (isOverlapping) {
				killTweens();
				isOverlapping = false;
				for (int i = 0; i < sprites.Length; i++) {
					tk2dSprite sprt = sprites[i];
					// Fully transparent sprites are skipped; every other sprite fades toward the
					// hidden colour.
					if (sprt.color.a > 0f) {
						// Fade-out tweens are added to the list, so a later killTweens on
						// re-entry stops them.
						tweens.Add(TweenSettingsExtensions.SetEase(DOTween.To(()=>sprt.color, x=>sprt.color = x, LevelManager.spriteColor(sprt, true), 1f), Ease.Linear));
					}
				}
			}
		}
	}
}

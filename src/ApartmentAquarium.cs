/*
 * Watches the level tiles that share this object's id and, every frame, fades its sprites by how
 * many of those tiles are DISABLED. setStage separately steps the light's intensity up or down.
 * The first time every tile is DISABLED, it also greys and force-disables the first selected
 * BookShelf.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ApartmentAquarium : MonoBehaviour {
	public Light light;

	bool covered = false;

	public string id = string.Empty;

	public int stage = -1;
	public int current_stage = -1;

	List<Tile> tiles = new List<Tile> ();

	public List<tk2dSprite> sprites = new List<tk2dSprite> ();

	void Start () {
		tiles = LevelManager.instance.getCurrentLevel ().tilesFromName (id);

		stage = tiles.Count;
		current_stage = stage;
	}

	public void setStage (int a_new_stage) {
		// The step starts from the intensity at call time, so a call during a running tween builds
		// on the partly changed value.
		float intensity = light.intensity;
		float change = 0.17f;
		
		// A lower stage dims the light by 0.17 over half a second; an equal or higher stage
		// brightens it by 0.17.
		if (a_new_stage < current_stage) {
			DOTween.To(() => light.intensity, x => light.intensity = x, intensity - change, 0.5f).SetEase(Ease.Linear);
		}
		else {
			DOTween.To(() => light.intensity, x => light.intensity = x, intensity + change, 0.5f).SetEase(Ease.Linear);
		}
		
		current_stage = a_new_stage;
	}
	
	// Update is called once per frame
	void Update () {

		int disabled = 0;
		// all_enabled ends true only when every tile is DISABLED, which includes an empty tile
		// list.
		bool all_enabled = true;
		for(int i = 0; i < tiles.Count; i++) {
			if (!tiles[i].DISABLED)
				all_enabled = false;
			else
				disabled++;
		}

		// When no tile is disabled, each visible sprite is tweened: the last one to alpha 0 and
		// the rest to 1. This repeats every frame while the condition holds.
		if (!all_enabled && disabled == 0) {
			for(int i = 0; i < sprites.Count; i++) {
				tk2dSprite sprt = sprites[i];
				if (sprt.color.a > 0) {
					if (i == sprites.Count - 1) {
						DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 0), 0.5f).SetEase(Ease.Linear);
					}
					else {
						DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 1f), 0.5f).SetEase(Ease.Linear);
					}
				}
			}

		}
		else if (!all_enabled && disabled > 0) {
			for (int i = 0; i < sprites.Count; i++) {
				tk2dSprite sprt = sprites[i];
				
				DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 0.5f), 0.5f).SetEase(Ease.Linear);
			}

		}
		else if (all_enabled && !covered) {
			// covered lets this branch run only once. Each sprite flips to hidden or shown
			// depending on whether its alpha is above 0.5.
			covered = !covered;
			for(int i = 0; i < sprites.Count; i++) { 
				tk2dSprite sprt = sprites[i];
				
				if (sprt.color.a > 0.5f) {
					DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 0), 0.5f).SetEase(Ease.Linear);
				}
				else {
					DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 1f), 0.5f).SetEase(Ease.Linear);
				}
			}

			BookShelf[] bookshelfs = FindObjectsOfType<BookShelf>();
			for(int i = 0; i < bookshelfs.Length; i++) {
				// The loop stops at the first selected shelf, so only that one is greyed and
				// force-disabled.
				if (bookshelfs[i].selected) {
					bookshelfs[i].forceDisable = true;
					
					tk2dSprite sprt = bookshelfs[i].GetComponent<tk2dSprite>();
					DOTween.To(() => sprt.color, x => sprt.color = x, new Color(0.5f,0.5f,0.5f,1f), 0.5f).SetEase(Ease.Linear);
					
					break;
				}
			}
		}
	}
}

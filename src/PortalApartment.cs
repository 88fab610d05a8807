/*
 * Waits until every sprite in portals is fully opaque, then starts the portal effects, floats the
 * character and later loads another level. Meanwhile setNewGhost cross-fades random ghosts and
 * reschedules itself until hideGhosts stops it. Update resolves the portal and waypoint tiles by
 * name, moves the character from the waypoint to the portal once started, and calls checkResult
 * last each frame; done and changeLevel finish the sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class PortalApartment : MonoBehaviour {

	public List<tk2dSprite> portals = new List<tk2dSprite>();
	public tk2dSprite full_portal;
	public List<tk2dSprite> fade_in = new List<tk2dSprite>();

	public List<GameObject> ghosts = new List<GameObject>();
	private int current_ghost = -1;

	public string to_scene = string.Empty;
	public string to_scene_start = string.Empty;

	public string portal_tile_name = string.Empty;
	private Tile portal_tile;

	public string waypoint_tile_name = string.Empty;
	private Tile waypoint_tile;

	public string bookshelf_id = string.Empty;

	public bool started = false;

	public float offset_on_activation;
	public tk2dSprite offset_black;
	public List<tk2dSprite> offset_sprites = new List<tk2dSprite>();

	/// <summary>
	/// Holds the tweens from the latest setNewGhost call so hideGhosts can kill them.
	/// </summary>
	private List<Tweener> tweens = new List<Tweener>();

	public List<Book> books = new List<Book>();

	// Use this for initialization
	void Start () {
		// The object's own sprite joins the list, so it too must reach full opacity before
		// checkResult starts the portal.
		portals.Add(GetComponent<tk2dSprite>());

		for(int i=0; i<ghosts.Count; i++) {
			tk2dSpriteAnimator[] sprts = ghosts[i].GetComponentsInChildren<tk2dSpriteAnimator>();
			foreach(tk2dSpriteAnimator sprt in sprts) {
				// Ghosts start fully transparent and are only revealed by the fades in
				// setNewGhost.
				sprt.Sprite.color = new Color(1,1,1,0);
			}
		}

		if(ghosts.Count > 0)
			setNewGhost();
	}

	public void hideGhosts() {
		CancelInvoke("setNewGhost");
		foreach(Tweener t in tweens) {
			// Kill(false) stops the running fades where they are instead of jumping them to their
			// end colours, so the fade-outs below start from the current alpha.
			t.Kill(false);
		}
		for(int i=0; i<ghosts.Count; i++) {
			tk2dSpriteAnimator[] sprts = ghosts[i].GetComponentsInChildren<tk2dSpriteAnimator>();
			foreach(tk2dSpriteAnimator sprt in sprts) {
				tk2dBaseSprite old_sprt = sprt.Sprite;
				DOTween.To(() => old_sprt.color, x => old_sprt.color = x, new Color(1,1,1,0), 2).SetEase(Ease.Linear);
			}
		}
	}

	public void repinFloatUp() {
		// Moves 0.5 units up over 2 seconds, then hands over to repinFloatDown, which moves back
		// down; the pair call each other on completion and so keep bobbing indefinitely.
		Repin.inst.repin_walk.transform.DOMove(new Vector3(0, 0.5f, 0), 2).SetRelative().SetEase(Ease.InOutSine).OnComplete(repinFloatDown);
	}

	public void repinFloatDown() {
		Repin.inst.repin_walk.transform.DOMove(new Vector3(0, -0.5f, 0), 2).SetRelative().SetEase(Ease.InOutSine).OnComplete(repinFloatUp);
	}

	public void setNewGhost() {
		// A single ghost stays once shown, as there is no other to change to.
		if(ghosts.Count < 2 && current_ghost != -1)
			return;
		tweens.Clear();
		tk2dSpriteAnimator[] old_sprts = null;
		if(current_ghost != -1) {
			old_sprts = ghosts[current_ghost].GetComponentsInChildren<tk2dSpriteAnimator>();
		}
		int new_ghost = Random.Range(0, ghosts.Count);
		// Guarantees a different ghost each time.
		while(current_ghost == new_ghost) {
			new_ghost = Random.Range(0, ghosts.Count);
		}
		current_ghost = new_ghost;
		tk2dSpriteAnimator[] sprts = ghosts[current_ghost].GetComponentsInChildren<tk2dSpriteAnimator>();
		if(old_sprts == null) {
			for(int i=0; i<sprts.Length; i++) {
				tk2dBaseSprite sprt = sprts[i].Sprite;
				tweens.Add(DOTween.To(() => sprt.color, x => sprt.color = x, new Color(1,1,1,1), 2).SetEase(Ease.Linear));
			}
		} else {
			for(int i=0; i<sprts.Length; i++) {
				tk2dBaseSprite sprt = sprts[i].Sprite;
				tweens.Add(DOTween.To(() => sprt.color, x => sprt.color = x, new Color(1,1,1,1), 2).SetEase(Ease.Linear));
				for(int j=0; j<old_sprts.Length; j++) {
					tk2dBaseSprite old_sprt = old_sprts[j].Sprite;
					// Sprites sharing a GameObject with a sprite being faded in are left alone, so
					// the two fades never act on one colour.
					if(old_sprt.gameObject.GetInstanceID() != sprt.gameObject.GetInstanceID()) {
						tweens.Add(DOTween.To(() => old_sprt.color, x => old_sprt.color = x, new Color(1,1,1,0), 2).SetEase(Ease.Linear));
					}
				}
			}
		}
		// Reschedules itself after a random 5 to 10 seconds, averaging 7.5, which keeps the cycle
		// going until hideGhosts cancels it.
		Invoke("setNewGhost", Random.Range(5.0f, 10.0f));
	}

	public void changeLevel() {
		// Stops the camera rumble and its sound, both started in checkResult, before the scene
		// changes.
		LevelManager.instance.camera().rumble = false;
		LevelManager.instance.stopAllOfSound("waterhouse_rumble");
		LevelManager.instance.nextLevel(to_scene, to_scene_start);

	}

	public void done() {
		LevelManager.instance.lightningFlash(1.0f, 1.0f, true, 0);
		// A relative move by zero acts only as a timer: after the 1 second delay and the 2 second
		// tween, changeLevel runs, about 3 seconds after done is called.
		transform.DOMove(new Vector3(0,0,0), 2).SetRelative().OnComplete(changeLevel).SetDelay(1.0f);
	}
	
	// Update is called once per frame
	void Update () {

		// The lookups repeat each frame until they return a tile; the waypoint is only looked up
		// when a name is set.
		if(portal_tile == null) {
			portal_tile = LevelManager.instance.getCurrentLevel().tileFromName(portal_tile_name);
		}
		if(waypoint_tile == null && waypoint_tile_name != string.Empty) {
			waypoint_tile = LevelManager.instance.getCurrentLevel().tileFromName(waypoint_tile_name);
		}
		if(started) {
			// Clearing portal_tile_name inside this branch makes it fire at most once; it also
			// waits until the character has stopped running on the portal tile.
			if(portal_tile_name != string.Empty && Repin.inst.onTile.index == portal_tile.index && !Repin.inst.repin_walk.m_repin_animation.currentAnimation().Contains("Run")) {
				Invoke("done", 7.0f);
				// The character fades to transparent over 1 second after a 6 second delay, ending
				// as done runs at 7 seconds.
				DOTween.To(() => Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color, x => Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color = x, new Color(Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.r, Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.g, Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Sprite.color.b, 0), 1).SetEase(Ease.Linear).SetDelay(6.0f);
				portal_tile_name = string.Empty;
			} else if(waypoint_tile != null && waypoint_tile.tile_data.tile_index == Repin.inst.onTile.tile_data.tile_index) {
				if(offset_black != null) {
					Repin.inst.repin_walk.transform.position = new Vector3(Repin.inst.repin_walk.transform.position.x, Repin.inst.repin_walk.transform.position.y, Repin.inst.repin_walk.transform.position.z - offset_on_activation);
					Repin.inst.repin_walk.m_repin_path.offset = offset_on_activation;
					DOTween.To(() => offset_black.color, x => offset_black.color = x, new Color(offset_black.color.r, offset_black.color.g, offset_black.color.b, 0.33f), 1).SetEase(Ease.Linear);
					transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - offset_on_activation);
					foreach(tk2dSprite sprt in offset_sprites) {
						sprt.transform.position = new Vector3(sprt.transform.position.x, sprt.transform.position.y, sprt.transform.position.z - offset_on_activation);
					}
				}
				LevelManager.instance.walkTo(portal_tile);
				waypoint_tile_name = string.Empty;
				waypoint_tile = null;
				Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
			}
		}
		checkResult();
	}

	public void checkResult() {
		bool done = true;
		for(int i=0; i<portals.Count; i++) {
			Color c = portals[i].color;

			if(c.a < 1) {
				done = false;
				break;
			}
		}
		// started makes this block run once; it also freezes the character's own updates while the
		// scripted sequence plays.
		if(done && !started) {
			Repin.inst.repin_walk.dontUpdate = true;
			started = true;
			DOTween.To(() => full_portal.color, x => full_portal.color = x, LevelManager.spriteColor(full_portal), 1).SetEase(Ease.Linear);
			for(int i=0; i<fade_in.Count; i++) {
				tk2dSprite sprt = fade_in[i];
				DOTween.To(() => sprt.color, x => sprt.color = x, LevelManager.spriteColor(sprt), 1).SetEase(Ease.Linear);
			}
			LevelManager.instance.playSound("apartment_portal_start");
			DOTween.To(() => LevelManager.instance.amplify_color.BlendAmount, x => LevelManager.instance.amplify_color.BlendAmount = x, 1, 5).SetEase(Ease.Linear).SetDelay(2.0f);
			LevelManager.instance.playSound("waterhouse_rumble");
			LevelManager.instance.camera().rumble = true;
			repinFloatUp();
			LevelManager.instance.fadeOutRepinShadow(0.5f, false);
			Repin.inst.repin_walk.m_repin_animation.setRepinAnimationWithTween("RepinFloatAirStart", false).OnComplete(() => {
				Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinFloatAirLoop", false);
			});
			// With done taking about 3 seconds more, the level change comes roughly 13 seconds
			// after the portal starts.
			Invoke("done", 10.0f);
			portal_tile_name = string.Empty;
			foreach(Book bk in books) {
				bk.startAnimation();
			}
		}
	}
}

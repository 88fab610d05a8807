/*
 * Shows the locket key over the camera view, waits for the player, then lifts and fades it and
 * saves that it was taken. play locks the camera and fades the key in. After a 1.75 second timer
 * tween, play enables the interaction point. The single phase, closeDrawer, lifts the key, and
 * tween callbacks chain endDrawer and then end.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DrawerLocketKeyOSF : OnScreenFeedback {
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite drawer_sprite, key_sprite, shadow_sprite;
	public bool initialized = false;
	private GameObject key_go, shadow_go;
	// Use this for initialization
	public DrawerLocketKeyOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera) {
		phaseDelegates = new PhaseDelegate[1];
		phaseDelegates [0] = closeDrawer;

		interact_points = new List<KeyValuePair<Vector3, float>> ();
		camera = a_camera;

		m_data_list = a_data_list;

		shouldStop = true;
		name = "drawerLocketKey";
		// Writes back the stored flag, or 0 when none exists, so the save holds this key before
		// the scene plays.
		Save.setItem ("drawerLocketKey", Save.GetInt("drawerLocketKey", 0));
	}

	public override void init () {
		base.init ();
		if (!isPlaying) {
			shadow_go = newGameObject ();
			shadow_go.transform.position = new Vector3 (camera.transform.position.x, camera.transform.position.y - 20, -1898);
			shadow_go.transform.parent = camera.transform;
			shadow_sprite = tk2dSprite.AddComponent (shadow_go, m_data_list[0], m_data_list[0].GetSpriteIdByName ("LOCKET_KEY_OSF_shadow"));
			shadow_sprite.transform.localScale = new Vector3 (0.72f, 0.72f, 0.72f);
			shadow_sprite.color = new Color (shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0);

			key_go = newGameObject ();
			key_go.transform.position = new Vector3 (camera.transform.position.x, camera.transform.position.y, -1899);
			key_go.transform.parent = camera.transform;
			key_sprite = tk2dSprite.AddComponent (key_go, m_data_list[0], m_data_list[0].GetSpriteIdByName ("osf_0003_LOCKET_KEY_OSF"));
			// The key starts at the spriteColor(..., true) color that endDrawer later fades it
			// back to.
			key_sprite.color = LevelManager.spriteColor (key_sprite, true);
			// The point is offset 75 left and 1150 down from the key, with 250 as its float value.
			// openDrawer reads it as interact_points[0], so init must run before play.
			interact_points.Add (new KeyValuePair<Vector3, float>(new Vector3 (key_go.transform.position.x - 75f, key_go.transform.position.y-1150f, key_go.transform.position.z), 250f));
			highlights.Add (key_go.AddComponent<OSFHighlight> ());

		}
	}
	public override void reset()
	{
		base.reset ();
	}
	public override bool update ()
	{
		return base.update ();
	}
	public void openDrawer()
	{
		activateClose ();
		setInteractionPoint (interact_points [0]);
	}

	public override void play()
	{
		base.play ();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;
		GameObject temp = new GameObject();
		// This tween moves an empty object and shows nothing; it only serves as a 1.75 second
		// timer before openDrawer.
		temp.transform.DOMove (new Vector3 (0, 0, 0), 1.75f).OnComplete (openDrawer);
		DOTween.To (() => {
			return key_sprite.color;}, x => key_sprite.color = x, LevelManager.spriteColor(key_sprite, false), 1).SetEase (Ease.Linear);
	}

	public void closeDrawer()
	{
		deactivateInteractionPoint ();
		LevelManager.instance.playSound ("take_key");
		key_go.transform.DOMove (new Vector3 (key_go.transform.position.x, key_go.transform.position.y+1.5f, key_go.transform.position.z), 1).OnComplete (endDrawer);
	}

	public void endDrawer()
	{
		DOTween.To (() => {
			return key_sprite.color;}, x => key_sprite.color = x, LevelManager.spriteColor(key_sprite, true), 1).OnComplete (this.end);
	}

	public void end()
	{
		// The flag becomes 1 only once the whole sequence finishes, and
		// DrawerLocketKeyCombinedOSF.updateCombi checks exactly this value.
		Save.setItem ("drawerLocketKey", 1);
		LevelManager.instance.cameraLocked = false;
		Object.DestroyImmediate (key_go);
		Object.DestroyImmediate (shadow_go);
		isPlaying = false;
		base.end ();
	}
	public override void destroy()
	{
		base.destroy ();
	}

}

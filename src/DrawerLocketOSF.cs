/*
 * Slides a drawer holding the closed locket and its shadow into view. It then waits for the player
 * or the manager's auto play, lifts the locket, closes the drawer and saves that the locket was
 * taken. init places the three objects above the camera, and play slides them down. A 1.75 second
 * timer tween then calls openDrawer, and the single phase, closeDrawer, chains endDrawer and end
 * through tween callbacks.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DrawerLocketOSF : OnScreenFeedback {
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite drawer_sprite, key_sprite, shadow_sprite;
	public bool initialized = false;
	private GameObject drawer_go, key_go, shadow_go;
	// Use this for initialization
	public DrawerLocketOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera) {
		phaseDelegates = new PhaseDelegate[1];
		phaseDelegates [0] = closeDrawer;

		interact_points = new List<KeyValuePair<Vector3, float>> ();
		camera = a_camera;

		m_data_list = a_data_list;

		shouldStop = true;
		name = "drawerLocket";
		// Rewrites the stored flag, defaulting to 0, so the key exists before the scene has
		// played.
		Save.setItem ("drawerLocket", Save.GetInt("drawerLocket", 0));
	}

	public override void init () {
		base.init ();
		if (!isPlaying) {
			drawer_go = newGameObject ();
			// The drawer, shadow and locket start 14, 14.85 and 15 units above the camera, at z
			// -1896, -1897 and -1898, which fixes their depth order.
			drawer_go.transform.position = new Vector3 (camera.transform.position.x, camera.transform.position.y+14, -1896);
			drawer_go.transform.parent = camera.transform;
			drawer_sprite = tk2dSprite.AddComponent (drawer_go, m_data_list[0], m_data_list[0].GetSpriteIdByName ("drawer_0004_DRAWER_"));

			shadow_go = newGameObject ();
			shadow_go.transform.position = new Vector3 (camera.transform.position.x, camera.transform.position.y + 14.85f, -1897);
			shadow_go.transform.parent = camera.transform;
			shadow_sprite = tk2dSprite.AddComponent (shadow_go, m_data_list[0], m_data_list[0].GetSpriteIdByName ("LOCKET_closed_SHADOW_OSF"));
			shadow_sprite.transform.localScale = new Vector3 (0.52f, 0.52f, 0.52f);
			shadow_sprite.color = new Color (shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0.4f);

			key_go = newGameObject ();
			key_go.transform.position = new Vector3 (camera.transform.position.x, camera.transform.position.y + 15, -1898);
			key_go.transform.parent = camera.transform;
			key_sprite = tk2dSprite.AddComponent (key_go, m_data_list[0], m_data_list[0].GetSpriteIdByName ("osf_0001_LOCKET_closed_OSF"));
			key_sprite.scale = new Vector3 (0.5f, 0.5f, 0.5f);
			// The point marks where the locket ends after play's slide: camera y+15 minus 11.5
			// gives y+3.5, and it sits 0.75 to the left.
			interact_points.Add (new KeyValuePair<Vector3, float>(new Vector3 (key_go.transform.position.x-0.75f, key_go.transform.position.y-11.5f, key_go.transform.position.z), 250f));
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
		// With auto play on, the phase advances at once instead of waiting for the player.
		if (LevelManager.instance.osfManager ().m_auto_play) {
			nextPhase();
		}
	}

	public override void play()
	{
		base.play ();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;
		GameObject temp = new GameObject();
		temp.transform.DOMove (new Vector3 (0, 0, 0), 1.75f).OnComplete (openDrawer);
		LevelManager.instance.playSound ("drawer open");
		drawer_go.transform.DOMove (new Vector3 (drawer_go.transform.position.x, drawer_go.transform.position.y-10, drawer_go.transform.position.z), 1);
		// The locket and shadow drop 11.5 while the drawer drops 10. The locket starts 1 above the
		// drawer (15 against 14) and ends 0.5 below it (3.5 against 4).
		key_go.transform.DOMove (new Vector3 (key_go.transform.position.x, key_go.transform.position.y-11.5f, key_go.transform.position.z), 1);
		shadow_go.transform.DOMove (new Vector3 (shadow_go.transform.position.x, shadow_go.transform.position.y-11.5f, shadow_go.transform.position.z), 1);
	}

	public void closeDrawer()
	{
		deactivateInteractionPoint ();
		LevelManager.instance.playSound ("take_key");
		// A zero relative move over 0.5 seconds leaves the drawer where it is and only delays the
		// ambient sound.
		drawer_go.transform.DOMove (new Vector3 (0, 0, 0), 0.5f).SetRelative().OnComplete(()=>{LevelManager.instance.playSound ("locket grab ambient");});
		key_go.transform.DOMove (new Vector3 (key_go.transform.position.x, key_go.transform.position.y+1.5f, key_go.transform.position.z), 1).OnComplete (endDrawer);
		// The shadow grows from 0.52 to 0.58 while the locket rises 1.5 units.
		shadow_sprite.transform.DOScale (new Vector3 (0.58f, 0.58f, 0.58f), 1);
	}

	public void endDrawer()
	{
		LevelManager.instance.playSound ("drawer close");
		// The flag is saved here, when the closing fades begin, rather than in end.
		Save.setItem ("drawerLocket", 1);
		DOTween.To (() => {
			return key_sprite.color;}, x => key_sprite.color = x, LevelManager.spriteColor(key_sprite, true), 1);
		DOTween.To (() => {
			return shadow_sprite.color;}, x => shadow_sprite.color = x, LevelManager.spriteColor (shadow_sprite, true), 1);
		// The drawer rises 10 units back to its starting height over one second, and its
		// completion runs end.
		drawer_go.transform.DOMove (new Vector3 (drawer_go.transform.position.x, drawer_go.transform.position.y + 10, drawer_go.transform.position.z), 1).OnComplete (this.end);
	}

	public void end()
	{
		LevelManager.instance.cameraLocked = false;
		Object.DestroyImmediate (drawer_go);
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

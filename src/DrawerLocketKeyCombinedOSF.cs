/*
 * Plays a short scene in which a key slides onto a closed locket, turns, and the locket
 * cross-fades to its open sprite before both fade out. init builds the objects once, and play
 * fades them in. Phase 0 starts the TurnKey clip, whose completion reaches endAnimation and then
 * openLocket. Tween callbacks chain openLocket to done and done to end. updateCombi fills
 * combinations from the two saved flags that DrawerLocketKeyOSF and DrawerLocketOSF set.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DrawerLocketKeyCombinedOSF : OnScreenFeedback {
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite key_sprite, key_sprite2;
	private tk2dSpriteAnimator key_anim;
	public bool initialized = false;
	private GameObject key_go, key_go2, key_go3, keyObj;
	// Use this for initialization
	public DrawerLocketKeyCombinedOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera) {
		// Phase 1 is done, which openLocket's second tween also calls when it finishes.
		phaseDelegates = new PhaseDelegate[3];
		phaseDelegates [0] = openDrawer;
		phaseDelegates [1] = done;

		interact_points = new List<KeyValuePair<Vector3, float>> ();
		camera = a_camera;

		m_data_list = a_data_list;

		shouldStop = true;
		name = "drawerLocketKeyCombined";
		combinations = new List<KeyValuePair<string, bool>>();
		this.updateCombi();
	}

	public override void updateCombi()
	{
		base.updateCombi ();
		combinations.Clear ();
		// A flag counts only when its saved value is exactly 1, and a missing key reads as 0;
		// entries are always added key first, then locket.
		bool locket_key = false, locket=false;
		if (Save.GetInt ("drawerLocketKey", 0) == 1) {
			locket_key = true;
		}
		if (Save.GetInt ("drawerLocket", 0) == 1) {
			locket = true;
		}
		combinations.Add (new KeyValuePair<string, bool> ("drawerLocketKey", locket_key));
		combinations.Add (new KeyValuePair<string, bool> ("drawerLocket", locket));
	}

	public override void init () {
		base.init ();
		// Objects are built only while not playing, so a call to init during playback leaves the
		// live objects alone.
		if (!isPlaying) {
			key_go2 = newGameObject ();
			key_go2.transform.position = new Vector3 (camera.transform.position.x + 1.8f, camera.transform.position.y + 2.3f, -1897);
			key_go2.transform.parent = camera.transform;

			// The animated key is an existing scene object found by tag rather than created here.
			// It is reparented under key_go2 so it moves with the camera.
			keyObj = GameObject.FindGameObjectWithTag ("KeyAnim");
			keyObj.transform.position = new Vector3 (camera.transform.position.x + 1.8f, camera.transform.position.y + 2.3f, -1897);
			keyObj.transform.parent = key_go2.transform;
			key_anim = keyObj.GetComponent<tk2dSpriteAnimator> ();
			// Every clip that completes on this animator reaches endAnimation.
			key_anim.AnimationCompleted = endAnimation;

			key_go = newGameObject ();
			key_go.transform.position = new Vector3 (camera.transform.position.x + 3f, camera.transform.position.y - 3, -1898);
			key_go.transform.parent = camera.transform;
			key_sprite = tk2dSprite.AddComponent (key_go, m_data_list [0], m_data_list[0].GetSpriteIdByName ("osf_0001_LOCKET_closed_OSF"));
			// Both locket sprites start at alpha 0; play fades in the closed one and openLocket
			// fades in the open one.
			key_sprite.color = new Color (key_sprite.color.r, key_sprite.color.g, key_sprite.color.b, 0);

			key_go3 = newGameObject ();
			key_go3.transform.position = new Vector3 (camera.transform.position.x + 1.62f, camera.transform.position.y - 3.29f, -1899);
			key_go3.transform.parent = camera.transform;
			key_sprite2 = tk2dSprite.AddComponent (key_go3, m_data_list [0], m_data_list[0].GetSpriteIdByName ("osf_0000_LOCKET_open_OSF"));
			key_sprite2.color = new Color (key_sprite2.color.r, key_sprite2.color.g, key_sprite2.color.b, 0);
			// The interaction point sits 2.5 units above key_go2, with 250 as its float value.
			interact_points.Add (new KeyValuePair<Vector3, float>(new Vector3 (key_go2.transform.position.x, key_go2.transform.position.y+2.5f, key_go2.transform.position.z), 250f));
			setInteractionPoint (interact_points [0]);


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
		deactivateInteractionPoint ();
		LevelManager.instance.playSound ("locket - key turn ambience");
		key_anim.Play("TurnKey");
	}

	public void endAnimation(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
	{
		// Returns while the key sprite is below full alpha, so a clip that completes during a fade
		// does not open the locket.
		if(key_anim.Sprite.color.a < 1)
		{
			return;
		}
		openLocket ();
	}

	public void openLocket()
	{
		setInteractionPoint (new KeyValuePair<Vector3, float> (key_go3.transform.position, 400f));
		// Both sprites fade over one second each. The closed sprite's completion re-enables
		// closing, and the open sprite's completion runs done.
		DOTween.To (() => {
			return key_sprite.color;}, x => key_sprite.color = x, LevelManager.spriteColor(key_sprite, true), 1).SetEase (Ease.Linear).OnComplete(activateClose);
		DOTween.To (() => {
			return key_sprite2.color;}, x => key_sprite2.color = x, LevelManager.spriteColor(key_sprite2, false), 1).SetEase (Ease.Linear).OnComplete(done);
	}



	public void done()
	{
		deactivateInteractionPoint ();
		// The key fades after 2 seconds and the open locket after 3, each over one second, so end
		// runs about 4 seconds after done starts.
		DOTween.To (() => {
			return key_anim.Sprite.color;}, x => key_anim.Sprite.color = x, LevelManager.spriteColor(key_anim.Sprite, true), 1).SetEase (Ease.Linear).SetDelay(2);
		DOTween.To (() => {
			return key_sprite2.color;}, x => key_sprite2.color = x, LevelManager.spriteColor(key_sprite2, true), 1).SetEase (Ease.Linear).OnComplete(end).SetDelay(3);
	}

	public override void play()
	{
		base.play ();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;
		DOTween.To (() => {
			return key_sprite.color;}, x => key_sprite.color = x, LevelManager.spriteColor (key_sprite, false), 0.5f).SetEase (Ease.Linear);
		// After a 0.5 second delay, which lets the locket fade first, the key fades and drops 1.3
		// units over one second. The fade's completion runs canHighlight.
		DOTween.To (() => {
			return key_anim.Sprite.color;}, x => key_anim.Sprite.color = x, LevelManager.spriteColor(key_anim.Sprite, false), 1).SetEase (Ease.Linear).OnComplete(canHighlight).SetDelay(0.5f);
		key_anim.Sprite.transform.DOMove (new Vector3 (key_anim.Sprite.transform.position.x, key_anim.Sprite.transform.position.y - 1.3f, key_anim.Sprite.transform.position.z), 1f).SetEase (Ease.Linear).SetDelay (0.5f);

	}

	public void canHighlight()
	{
		LevelManager.instance.playSound ("locket - key in");
		highlights.Add(keyObj.AddComponent<OSFHighlight>());
		highlights.Add(key_go.AddComponent<OSFHighlight>());
		// Each highlight lists the other object as its companion, which pairs the key and the
		// locket.
		key_go.GetComponent <OSFHighlight>().highlightCompanion.Add(keyObj);
		keyObj.GetComponent <OSFHighlight>().highlightCompanion.Add(key_go);

		activateClose ();
	}

	public override void end()
	{
		LevelManager.instance.cameraLocked = false;
		Object.DestroyImmediate (key_go);
		isPlaying = false;
		base.end ();
	}
	public override void destroy()
	{
		base.destroy ();
	}

}

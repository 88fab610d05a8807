/*
 * Animates a drawer sliding down with a key and its shadow, waits at an interaction point on the
 * key, then lifts the key, tweens the key and shadow colors and slides the drawer back. init
 * builds the three camera-parented objects and registers the key for highlighting. play's
 * one-second slide leads to openDrawer. The only phase, closeDrawer, chains to endDrawer, and
 * endDrawer's drawer tween chains to end, which unlocks the camera and destroys the objects.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;


public class Key1OSF : OnScreenFeedback
{
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite drawer_sprite;
	private tk2dSprite key_sprite;
	private tk2dSprite shadow_sprite;
	public bool initialized = false;
	private GameObject drawer_go = null;
	private GameObject key_go = null;
	private GameObject shadow_go = null;
	
	public Key1OSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
	{
		phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
		phaseDelegates[0] = new OnScreenFeedback.PhaseDelegate(closeDrawer);

		interact_points = new List<KeyValuePair<Vector3, float> >();

		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "key1";
	}
	
	public override void init()
	{
		base.init();
		
		if(!isPlaying){
			drawer_go = newGameObject();
			// Start positions relative to the camera are drawer y+14, shadow y+15.4 and key
			// y+15.5, with z falling by one per layer so each sits at its own depth.
			drawer_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+14 , -1797);
			drawer_go.transform.parent = camera.transform;
			this.drawer_sprite = tk2dSprite.AddComponent(drawer_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_0004_DRAWER_"));

			shadow_go = newGameObject();
			shadow_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+15.4f , -1798);
			shadow_go.transform.Rotate(new Vector3(0,0,65));
			shadow_go.transform.parent = camera.transform;
			this.shadow_sprite = tk2dSprite.AddComponent(shadow_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_key_1_shadow"));
			shadow_sprite.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
			shadow_sprite.color = new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0.4f);

			key_go = newGameObject();
			key_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+15.5f , -1799);
			key_go.transform.Rotate(new Vector3(0,0,65));
			key_go.transform.parent = camera.transform;
			this.key_sprite = tk2dSprite.AddComponent(key_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_key_1"));
			key_sprite.scale = new Vector3(0.9f, 0.9f, 0.9f);
			highlights.Add( key_go.AddComponent<OSFHighlight>() );
		}
		// Called on every init, even when init skipped building the objects because a play was
		// running.
		setCanHighlight();
	}
	
	public override void reset()
	{
		base.reset();
	}
	
	public override bool update()
	{
		return base.update();
	}

	public void openDrawer() {
		interact_points.Clear();
		// Uses the key's world position after play's slide, paired with the value 350.
		interact_points.Add( new KeyValuePair<Vector3, float>(key_go.transform.position, 350) );
		setInteractionPoint(interact_points[0]);
		activateClose ();

		if (LevelManager.instance.osfManager().m_auto_play) {
			nextPhase();	
		}
	}

	/// <summary>
	/// Runs the sequence as sounds only: both sounds play at once and base.end is called in the
	/// same call, with no tweens.
	/// </summary>
	public override void playSilent(){
		isPlaying = true;
		base.playSilent();

		LevelManager.instance.playSound("drawer open");
		LevelManager.instance.playSound("take_key");

		isPlaying = false;
		base.end();
	}
	
	public override void play()
	{
		base.play();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;
		
		LevelManager.instance.playSound("drawer open");
		
		// An empty object is tweened for one second only so its OnComplete calls openDrawer as the
		// slides below finish.
		DG.Tweening.Tweener rotate = new GameObject().transform.DOMove(new Vector3(0f, 0f, 0f ), 1).OnComplete(openDrawer);
		// Targets are world positions fixed at this call: the drawer goes from y+14 to y+4 and the
		// key from y+15.5 to y+4. This assumes the camera, their parent, stays still for that
		// second.
		drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y-10, drawer_go.transform.position.z), 1);
		key_go.transform.DOMove(new Vector3(key_go.transform.position.x, key_go.transform.position.y-11.5f, key_go.transform.position.z), 1);
		shadow_go.transform.DOMove(new Vector3(shadow_go.transform.position.x, shadow_go.transform.position.y-11.5f, shadow_go.transform.position.z), 1);
	}
	
	public void closeDrawer(){
		deactivateInteractionPoint();
		LevelManager.instance.playSound("take_key");
		
		// Lifts the key 1.5 from where it is, for example from y+4 to y+5.5 relative to the
		// camera, and calls endDrawer when done.
		key_go.transform.DOMove(new Vector3(key_go.transform.position.x, key_go.transform.position.y+1.5f, key_go.transform.position.z), 1).OnComplete(endDrawer);
		
		shadow_sprite.transform.DOScale(new Vector3(0.98f, 0.98f, 0.98f), 1);
	}
	
	
	public void endDrawer(){
		LevelManager.instance.playSound("drawer close");

		DOTween.To(() => key_sprite.color, x => key_sprite.color = x, LevelManager.spriteColor(key_sprite, true), 1.0f);
		DOTween.To(() => shadow_sprite.color, x => shadow_sprite.color = x, LevelManager.spriteColor(shadow_sprite, true), 1.0f);
		// The drawer rises 10 over one second, and its completion, not the color tweens of the
		// same length, is what calls end.
		drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y+10, drawer_go.transform.position.z), 1).OnComplete(end);
	}
	
	public override void end(){
		LevelManager.instance.cameraLocked = false;
		GameObject.DestroyImmediate(drawer_go);
		GameObject.DestroyImmediate(key_go);
		GameObject.DestroyImmediate(shadow_go);
		isPlaying = false;
		base.end();
	}
	
	public override void destroy()
	{
		base.destroy();
	}
}

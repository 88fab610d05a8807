/*
 * Runs the same drawer-and-key sequence as Key1OSF with the second key's sprites. play slides the
 * drawer, shadow and key down for one second, and openDrawer then sets an interaction point on the
 * key. The phase closeDrawer lifts the key and chains to endDrawer, and endDrawer's drawer tween
 * chains to end. Unlike Key1OSF, it has no playSilent override and leaves the key sprite at its
 * default scale.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;


public class Key2OSF : OnScreenFeedback
{
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite drawer_sprite;
	private tk2dSprite key_sprite;
	private tk2dSprite shadow_sprite;
	public bool initialized = false;
	private GameObject drawer_go = null;
	private GameObject key_go = null;
	private GameObject shadow_go = null;
	
	public Key2OSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
	{
		phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
		phaseDelegates[0] = new OnScreenFeedback.PhaseDelegate(closeDrawer);

		interact_points = new List<KeyValuePair<Vector3, float> >();

		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "key2";
	}
	
	public override void init()
	{
		base.init();
		
		if(!isPlaying){
			drawer_go = newGameObject();
			// Camera-relative start positions are drawer y+14, shadow y+14.9 and key y+15 at z
			// -1897, -1898 and -1899; the shadow and key are turned 60 degrees about z.
			drawer_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+14 , -1897);
			drawer_go.transform.parent = camera.transform;
			this.drawer_sprite = tk2dSprite.AddComponent(drawer_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_0004_DRAWER_"));
			
			shadow_go = newGameObject();
			shadow_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+14.9f , -1898);
			shadow_go.transform.parent = camera.transform;
			shadow_go.transform.Rotate(new Vector3(0,0,60));
			this.shadow_sprite = tk2dSprite.AddComponent(shadow_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_key_2_shadow"));
			shadow_sprite.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
			shadow_sprite.color = new Color(shadow_sprite.color.r, shadow_sprite.color.g, shadow_sprite.color.b, 0.4f);
			
			key_go = newGameObject();
			key_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+15 , -1899);
			key_go.transform.parent = camera.transform;
			key_go.transform.Rotate(new Vector3(0,0,60));
			this.key_sprite = tk2dSprite.AddComponent(key_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_key_2"));
			// Only the key is highlightable, and setCanHighlight below runs on every init, even
			// when building was skipped.
			highlights.Add( key_go.AddComponent<OSFHighlight>() );
		}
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
		interact_points.Add( new KeyValuePair<Vector3, float>(key_go.transform.position, 350) );
		setInteractionPoint(interact_points[0]);
		activateClose ();
		
		// When the manager's auto-play flag is set, nextPhase follows at once after the
		// interaction point is placed.
		if (LevelManager.instance.osfManager().m_auto_play) {
			nextPhase();	
		}
	}
	
	public override void play()
	{
		base.play();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;
		
		LevelManager.instance.playSound("drawer open");
		
		// An empty object is tweened only for its one-second OnComplete, which calls openDrawer as
		// the three slides end.
		DG.Tweening.Tweener rotate = new GameObject().transform.DOMove(new Vector3(0f, 0f, 0f ), 1).OnComplete(openDrawer);
		drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y-10, drawer_go.transform.position.z), 1);
		// World targets are fixed now: the key goes from y+15 to y+3.5 and the drawer from y+14 to
		// y+4. This holds only while the camera, their parent, does not move.
		key_go.transform.DOMove(new Vector3(key_go.transform.position.x, key_go.transform.position.y-11.5f, key_go.transform.position.z), 1);
		shadow_go.transform.DOMove(new Vector3(shadow_go.transform.position.x, shadow_go.transform.position.y-11.5f, shadow_go.transform.position.z), 1);
	}
	
	public void closeDrawer(){
		deactivateInteractionPoint();
		LevelManager.instance.playSound("take_key");
		
		// Raises the key 1.5, for example from y+3.5 to y+5, then calls endDrawer; meanwhile the
		// shadow grows from 0.92 to 0.98.
		key_go.transform.DOMove(new Vector3(key_go.transform.position.x, key_go.transform.position.y+1.5f, key_go.transform.position.z), 1).OnComplete(endDrawer);
		
		shadow_sprite.transform.DOScale(new Vector3(0.98f, 0.98f, 0.98f), 1);
	}
	
	
	public void endDrawer(){
		LevelManager.instance.playSound("drawer close");

		DOTween.To(() => key_sprite.color, x => key_sprite.color = x, LevelManager.spriteColor(key_sprite, true), 1.0f);
		DOTween.To(() => shadow_sprite.color, x => shadow_sprite.color = x, LevelManager.spriteColor(shadow_sprite, true), 1.0f);
		// end is chained to the drawer's return slide, while the two color tweens run for the same
		// second.
		drawer_go.transform.DOMove(new Vector3(drawer_go.transform.position.x, drawer_go.transform.position.y+10, drawer_go.transform.position.z), 1).OnComplete(end);
	}
	
	public override void end(){
		LevelManager.instance.cameraLocked = false;
		// The objects are destroyed immediately here rather than in destroy, so a new play needs
		// init to build them again.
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

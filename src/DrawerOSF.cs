/*
 * Builds a drawer sprite and a key sprite on camera-parented objects and runs a short sound-only
 * sequence around them. The constructor registers closeDrawer as the only phase callback. init
 * creates both objects, but only while not playing. play locks the camera and plays the opening
 * sound. end unlocks the camera and destroys both objects, so drawer_go and key_go only hold live
 * objects between init and end.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;


public class DrawerOSF : OnScreenFeedback
{
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite drawer_sprite;
	private tk2dSprite key_sprite;
	public bool initialized = false;
	private GameObject drawer_go = null;
	private GameObject key_go = null;
	
	public DrawerOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
	{
		// A one-entry phase table, and closeDrawer is the only callback handed to the base class.
		phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
		phaseDelegates[0] = new OnScreenFeedback.PhaseDelegate(closeDrawer);

		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "drawer";
	}
	
	public override void init()
	{
		base.init();
		
		if(!isPlaying){
			drawer_go = new GameObject();
			// Placed 1400 units above the camera at its own z, then parented so it moves with the
			// camera. The key below sits 100 units higher, one z step further.
			drawer_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+1400 , -998);
			drawer_go.transform.parent = camera.transform;
			this.drawer_sprite = tk2dSprite.AddComponent(drawer_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_0004_DRAWER_"));

			key_go = new GameObject();
			key_go.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y+1500 , -999);
			key_go.transform.parent = camera.transform;
			this.key_sprite = tk2dSprite.AddComponent(key_go, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("drawer_0000_KEY_2_layered"));
		}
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
		activateClose ();
	}
	
	public override void play()
	{
		base.play();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;

		LevelManager.instance.playSound("drawer_open");
		
		new GameObject();
	}
	
	public void closeDrawer(){

		LevelManager.instance.playSound("take_key");
	}


	public void endDrawer(){
		LevelManager.instance.playSound("drawer_open");
	}
	
	public void end(){
		LevelManager.instance.cameraLocked = false;
		GameObject.DestroyImmediate(drawer_go);
		GameObject.DestroyImmediate(key_go);
		isPlaying = false;
		base.end();
	}
	
	public override void destroy()
	{
		base.destroy();
	}
}

/*
 * Shows a fence sprite centered on the camera, stretched and fully transparent, while the camera
 * is locked. init builds the object once when not playing, play locks the camera, end unlocks it
 * and calls the base end, and destroy removes the object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;


public class FenceOSF : OnScreenFeedback
{
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite window_sprite;
	public bool initialized = false;
	private GameObject gameObject = null;
	
	public FenceOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
	{
		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "fence";
	}
	
	public override void init()
	{
		base.init();
		
		if(!isPlaying){
			gameObject = new GameObject();
			gameObject.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y, -999);
			
			this.window_sprite = tk2dSprite.AddComponent(gameObject, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("fence"));
			// Stretched to 20 by 10 and given alpha 0 while keeping the sprite's own rgb; no code
			// in this class changes the alpha afterwards.
			window_sprite.scale = new Vector3(20, 10, 1);
			window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0);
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

	public override void play(){
		base.play ();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;
	}
	
	public void end(){
		LevelManager.instance.cameraLocked = false;
		isPlaying = false;
		base.end();
	}
	
	public override void destroy()
	{
		base.destroy();
		destroyGameObject(ref gameObject);
		isPlaying = false;
	}
}

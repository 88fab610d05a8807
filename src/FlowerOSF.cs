/*
 * Shows a rose sprite centered on the camera while the camera is locked, with one phase that asks
 * the feedback manager to blur out. The constructor registers close as that phase, init builds the
 * transparent sprite object when not playing, play locks the camera, end unlocks it, and destroy
 * removes the object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;


public class FlowerOSF : OnScreenFeedback
{
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite window_sprite;
	public bool initialized = false;
	private GameObject gameObject = null;
	
	public FlowerOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
	{
		phaseDelegates = new OnScreenFeedback.PhaseDelegate[1];
		// close is the only phase, and it only starts the manager's blur; unlocking the camera and
		// clearing isPlaying wait for end.
		phaseDelegates[0] = new OnScreenFeedback.PhaseDelegate(close);

		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "rose";
	}
	
	public override void init()
	{
		base.init();
		
		if(!isPlaying){
			gameObject = new GameObject();
			gameObject.layer = 9;
			gameObject.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y, -999);
			
			this.window_sprite = tk2dSprite.AddComponent(gameObject, this.m_data_list[0], this.m_data_list[0].GetSpriteIdByName("osf_0005_ROSE_OSF"));
			window_sprite.scale = new Vector3(1,1, 1);
			// Scale stays 1 and alpha is set to 0 while the sprite's rgb is kept, so the rose
			// starts invisible.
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
		base.play();
		isPlaying = true;

		LevelManager.instance.cameraLocked = true;
	}

	public override void close(){
		LevelManager.instance.osfManager().blurOut();
	}

	public override void end(){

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

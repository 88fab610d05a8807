/*
 * Shows a feather sprite from the second sprite collection on one object that starts fully
 * transparent. init builds the object only while not playing, play and end just toggle isPlaying,
 * and destroy removes the object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;


public class FeatherOSF : OnScreenFeedback
{
	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite window_sprite;
	public bool initialized = false;
	private GameObject gameObject = null;
	
	public FeatherOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera)
	{
		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "feather";
	}
	
	public override void init()
	{
		base.init();
		
		if(!isPlaying){
			gameObject = new GameObject();
			// Offset from the camera position by half of the screen extents' x and y, and left
			// unparented, so it does not follow later camera moves.
			gameObject.transform.position = new Vector3(camera.position.x + camera.ScreenExtents.x*.5f, camera.position.y + camera.ScreenExtents.y*.5f, -90);
			
			// Reads index 1, so the list passed in needs at least two collections.
			this.window_sprite = tk2dSprite.AddComponent(gameObject, this.m_data_list[1], this.m_data_list[1].GetSpriteIdByName("feather_osf"));
			window_sprite.scale = new Vector3(1,1, 1);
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
	
	public override void play()
	{
		base.play();
		isPlaying = true;

	}
	
	public void end(){
		isPlaying = false;
	}
	
	public override void destroy()
	{
		base.destroy();
		destroyGameObject(ref gameObject);
		isPlaying = false;
	}
}

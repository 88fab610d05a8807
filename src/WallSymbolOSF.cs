/*
 * Builds an on-screen feedback cue from one sprite in the third sprite collection. The sprite sits
 * half a screen extent up and right of the camera at depth -90 and starts fully transparent. The
 * constructor stores the collections and camera, init creates the sprite object, play and end set
 * and clear the playing flag, and destroy removes the object.
 */
using UnityEngine;
using System.Collections.Generic;
public class WallSymbolOSF : OnScreenFeedback {

	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite window_sprite;
	public bool initialized = false;
	private GameObject gameObject;

	public WallSymbolOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera){
		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "wall_symbol";
	}

	public override void init(){
		base.init ();
		// While the cue is playing, init keeps the existing object and does not create a second
		// one.
		if (!isPlaying) {
			gameObject = new GameObject();
			gameObject.transform.position =  new Vector3 (camera.transform.position.x + camera.ScreenExtents.x * 0.5f, camera.transform.position.y + camera.ScreenExtents.y * 0.5f, -90);
			window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[2], m_data_list[2].GetSpriteIdByName("wall_symbol_osf"));
			window_sprite.scale = new Vector3(1, 1, 1);
			window_sprite.color = new Color(window_sprite.color.r, window_sprite.color.g, window_sprite.color.b, 0);
		}
	}

	public override void reset(){
		base.reset ();
	}

	public override bool update(){
		return base.update ();
	}

	public override void play(){
		base.play ();
		isPlaying = true;
	}

	public void end(){
		isPlaying = false;
	}

	public override void destroy(){
		base.destroy ();
		destroyGameObject(ref gameObject);
		isPlaying = false;
	}
}

/*
 * Shows a wolf sprite from the first sprite collection as an on-screen feedback cue. The sprite is
 * centred on the camera at depth -999, scaled tenfold and created fully transparent. play marks
 * the cue as playing and locks the camera through the level manager. end unlocks the camera and
 * clears the flag before passing on to the base end, and destroy removes the sprite object.
 */
using UnityEngine;
using System.Collections.Generic;
public class WolfOSF : OnScreenFeedback {


	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSprite window_sprite;
	public bool initialized = false;
	private GameObject gameObject;

	public WolfOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera){
		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "wolf";
	}

	public override void init(){
		base.init ();
		if (!isPlaying) {
			gameObject = new GameObject();
			// The camera's position is read once, when init runs, so the sprite does not follow
			// later camera moves.
			gameObject.transform.position =  new Vector3 (camera.transform.position.x, camera.transform.position.y, -999);
			window_sprite = tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("wolf"));
			window_sprite.scale = new Vector3(10, 10, 1);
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
		LevelManager.instance.cameraLocked = true;
	}

	public void end(){
		LevelManager.instance.cameraLocked = false;
		isPlaying = false;
		base.end ();
	}

	public override void destroy(){
		base.destroy ();
		destroyGameObject(ref gameObject);
		isPlaying = false;
	}
}

/*
 * Plays an animated woman-face cue on two objects that share one position but sit one unit apart
 * in depth. The position is offset left by 0.3 of the screen width and up by 0.15 of its height.
 * The first object holds a static face sprite, and the second holds an animated overlay; both
 * start transparent. play locks the camera and starts the "WomanFace" clip, and update raises the
 * overlay's alpha while the clip runs. When the clip finishes, its completion callback calls end,
 * which unlocks the camera.
 */
using UnityEngine;
using System.Collections.Generic;
public class WomanFaceOSF : OnScreenFeedback {

	private List<tk2dSpriteCollectionData> m_data_list;
	private tk2dSpriteAnimator face;
	private tk2dSprite face_sprite;
	public bool initialized = false;
	private GameObject gameObject;
	private GameObject woman_gameObject;
	/// <summary>
	/// Opacity given to the animated overlay on each update while its clip is playing.
	/// </summary>
	private float alpha = 0.7f;
	/// <summary>
	/// Uniform x and y scale shared by the face sprite and the animated overlay.
	/// </summary>
	private float scale = 3;

	public WomanFaceOSF(List<tk2dSpriteCollectionData> a_data_list, PavilionCamera a_camera){
		camera = a_camera;
		m_data_list = a_data_list;
		shouldStop = true;
		name = "womanface";
	}

	public override void init(){
		base.init ();
		if (!isPlaying) {
			woman_gameObject = new GameObject();
			woman_gameObject.transform.position =  new Vector3 (camera.transform.position.x - camera.ScreenExtents.width * 0.3f, camera.transform.position.y + camera.ScreenExtents.height * 0.15f, -998);

			// Only the overlay object gets layer 9; the face object keeps its default layer.
			gameObject = new GameObject(); gameObject.layer = 9;
			gameObject.name = "OSF";
			gameObject.transform.position =  new Vector3 (woman_gameObject.transform.position.x, woman_gameObject.transform.position.y, -999);

			face_sprite = tk2dSprite.AddComponent(woman_gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("woman_face"));
			face_sprite.scale = new Vector3(scale, scale, 1);
			face_sprite.color = new Color(face_sprite.color.r, face_sprite.color.g, face_sprite.color.b, 0);

			// Adds the sprite that the animator drives and exposes as face.Sprite.
			tk2dSprite.AddComponent(gameObject, m_data_list[0], m_data_list[0].GetSpriteIdByName("osf_woman_face_1"));
			face = tk2dSpriteAnimator.AddComponent(gameObject, LevelManager.instance.m_osf_animation, LevelManager.instance.m_osf_animation.GetClipIdByName("WomanFace"));
			face.Sprite.scale = new Vector3(scale, scale, 1);
			face.Sprite.color = new Color(face.Sprite.color.r, face.Sprite.color.g, face.Sprite.color.b, 0);
			// When the clip finishes, the cue ends.
			face.AnimationCompleted = endAnimation;
		}
	}

	public override void reset(){
		base.reset ();
	}

	public override bool update(){
		// The alpha is applied again on every update while the clip runs. The overlay therefore
		// stays invisible until play starts the clip.
		if(face.IsPlaying("WomanFace")){
			face.Sprite.color = new Color(face.Sprite.color.r, face.Sprite.color.g, face.Sprite.color.b, alpha);
		}
		return base.update ();
	}

	public void animate(){
		face.Play ("WomanFace");
	}

	public override void play(){
		base.play ();
		isPlaying = true;
		LevelManager.instance.cameraLocked = true;
		animate ();
	}

	/// <summary>
	/// Matches the animator's completion callback signature; the sprite and clip arguments are not
	/// used.
	/// </summary>
	public void endAnimation(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){
		end ();
	}

	public void end(){
		LevelManager.instance.cameraLocked = false;
		isPlaying = false;
		base.end ();
	}

	/// <summary>
	/// Removes both objects created in init.
	/// </summary>
	public override void destroy(){
		base.destroy ();
		destroyGameObject(ref gameObject);
		destroyGameObject(ref woman_gameObject);
		isPlaying = false;
	}
}

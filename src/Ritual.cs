/*
 * Plays a scripted prayer scene. Start locks the camera and cursor, pushes the cursor to z -1500,
 * fades Repin's shadow and zooms out. After the zoom, Repin plays a prayer loop, and the cursor
 * and the LevelManager transform glide to their marker objects over 2 s after a 1 s delay.
 * startPraying then plays the prayer start clip.
 */
using UnityEngine;
using DG.Tweening;

public class Ritual : MonoBehaviour
{
	public ParticleSystem cursor_born;
	public GameObject camera_to;
	public GameObject cursor_to;
	// Use this for initialization
	void Start ()
	{
		LevelManager.instance.cameraLocked = true;
		LevelManager.instance.lockCameraLock = true;
		
		LevelManager.instance.fadeOutRepinShadow (0.5f);
		LevelManager.instance.m_cursor.transform.position = new Vector3 (LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y,-1500);
		LevelManager.instance.m_cursor.isLocked = true;
		LevelManager.instance.zoomOut (2).OnComplete(()=>{
			LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.Play ("RepinPrayStartLoop");
			LevelManager.instance.m_cursor.transform.DOMove(new Vector3(cursor_to.transform.position.x,cursor_to.transform.position.y,LevelManager.instance.m_cursor.transform.position.z),2).SetEase (Ease.InOutSine).SetDelay(1);
			LevelManager.instance.transform.DOMove(camera_to.transform.position, 2).SetEase (Ease.InOutSine).SetDelay(1).OnComplete (startPraying);
		});
		
	}
	
	public void panDown ()
	{
	}

	public void startParticles(){
		LevelManager.instance.cursor_is_locked = true;
		cursor_born.Play();
		// An empty GameObject is tweened for 7 s only to time fireParticles, which unlocks the
		// cursor; the object is left in the scene.
		GameObject dummy = new GameObject();
		dummy.transform.DOMove(cursor_born.transform.position,7).OnComplete(fireParticles);
	}

	public void fireParticles(){
		LevelManager.instance.cursor_is_locked = false;
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	void startPraying ()
	{
		LevelManager.instance.m_repin_animation.GetComponent<RepinWalk>().m_repin_animation.m_animated_sprite.Play ("RepinPrayStart");
	}
}

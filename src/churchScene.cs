/*
 * Keeps the face sprite at 70 percent opacity on each frame while the woman_face_whole clip plays,
 * and leaves its red, green and blue values unchanged.
 */
using UnityEngine;
using DG.Tweening;

public class churchScene : MonoBehaviour
{
	public tk2dSpriteAnimator woman_face;
	public tk2dSprite lightning;
	public tk2dSprite white;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void fadeWoman ()
	{
	}


	public void blink ()
	{
		woman_face.Play ();

	}
	// Update is called once per frame
	void Update ()
	{
		if (woman_face.IsPlaying("woman_face_whole")) {
			woman_face.Sprite.color = new Color(woman_face.Sprite.color.r,woman_face.Sprite.color.g,woman_face.Sprite.color.b,0.7f);


		}
	}
}

/*
 * Runs the ending scene: it hides the cursor and moves the audio manager to the listener. It quits
 * on Escape and fades out the end music when Activate is pressed.
 */
using UnityEngine;
using DG.Tweening;

public class end : MonoBehaviour
{
public tk2dSprite black;
	private Tweener black_tween;
	// Use this for initialization
	void Start ()
	{
		UnityEngine.Cursor.visible = false;


	// Both tagged objects must exist, or the position copy below fails with a null reference.
	GameObject listener = GameObject.FindGameObjectWithTag ("AudioListener");

	GameObject audioManager = GameObject.FindGameObjectWithTag ("AudioManager");

	audioManager.transform.position =listener.transform.position;

	}

	void endIntro ()
	{
		black_tween = null;
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit();
		}


		if (PavilionInput.Activate.WasPressed && black_tween==null) {
		
		
			LevelManager.instance.fadeOutAllOfSound ("end_music",1f, true);
		
		}

		

	}

	public void restart() {
		DestroyImmediate( GameObject.FindGameObjectWithTag("AudioManager") );
		Application.LoadLevel("intro");
	}


}

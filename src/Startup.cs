/*
 * Plays the full-screen movie named by video_name on the first Update, then on the following
 * Update starts loading main_menu asynchronously. In the a1_apartment scene it also clears the
 * save at start. Before loading, it stops all playlists and destroys the objects tagged
 * PlaylistController, AudioManager and InControl.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour {

	public string video_name = string.Empty;
	
    private bool startedVideo;
    private AsyncOperation loader;

	public tk2dSpriteAnimator loader_anim;
	
	void Start () {
		if (Application.loadedLevelName == "a1_apartment") {
			//Delete Save
			Save.clearSave ();
		} 
	}
	
	void Update () {
        
		if (!startedVideo) {
			// Set before playing so the movie is started only once.
			startedVideo = true;
   
			bool b = Handheld.PlayFullScreenMovie(video_name, Color.black,FullScreenMovieControlMode.Hidden);
		} else if (startedVideo && loader == null) {
			

			if (Application.loadedLevelName == "a1_apartment") {
				GameObject audioManager = GameObject.FindGameObjectWithTag ("AudioManager");
				if (audioManager != null) {
					// The teardown only runs if an AudioManager-tagged object exists.
					MasterAudio.StopAllPlaylists();
					//We want to reset the playlist controller
					DestroyImmediate(GameObject.FindGameObjectWithTag ("PlaylistController"));
					DestroyImmediate(GameObject.FindGameObjectWithTag ("AudioManager"));
					DestroyImmediate(GameObject.FindGameObjectWithTag ("InControl"));
				}
			} 

			// Once loader is assigned, this branch is never entered again, so the scene load
			// starts only once.
			loader = SceneManager.LoadSceneAsync ("main_menu");
			loader.allowSceneActivation = true;
		}
	}
}

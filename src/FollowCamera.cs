using UnityEngine;

/// <summary>
/// Copies the camera position each frame, when the level manager has one.
/// </summary>
public class FollowCamera : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
    }

	// Update is called once per frame
	void Update () {

        if (LevelManager.instance.camera() != null)
        {
            this.transform.position = LevelManager.instance.camera().position;
        }


    }
}

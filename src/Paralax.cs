/*
 * Shifts this object each frame by the camera's movement since the previous frame, scaled per axis
 * by paralax_rate, and optionally registers itself in LevelManager's m_paralax list.
 */
using UnityEngine;

public class Paralax : MonoBehaviour {

	public Vector2 paralax_rate = new Vector2(1f,1f);
	private Vector2 last_camera_position = new Vector2(0f,0f);
	public bool useLevelManager = true;
	public bool hoover = false;
	bool goingUp = true;
	float maxDistance = 1f;
	float current_distance = 0f;
	// Use this for initialization
	void Start () {
		// Baseline taken at Start, so camera motion before this point never shifts the object.
		last_camera_position = new Vector2(tk2dCamera.Instance.transform.position.x,tk2dCamera.Instance.transform.position.y);
		if(useLevelManager){
			LevelManager.instance.m_paralax.Add(this);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(last_camera_position.x != tk2dCamera.Instance.transform.position.x){
			// E.g. camera x moves 10 to 12 with rate 0.5: distance -2, object shifts -1, against
			// the camera.
			float c_distance = last_camera_position.x - tk2dCamera.Instance.transform.position.x;
			float c_plus = c_distance*paralax_rate.x;
			transform.position = new Vector3(transform.position.x+c_plus,transform.position.y,transform.position.z);
		}
		if(last_camera_position.y != tk2dCamera.Instance.transform.position.y){
			float c_distance = last_camera_position.y - tk2dCamera.Instance.transform.position.y;
			float c_plus = c_distance*paralax_rate.y;
			transform.position = new Vector3(transform.position.x,transform.position.y+c_plus,transform.position.z);
		}
		updateLastCameraPosition();
	}
	/// <summary>
	/// Public so callers can reset the baseline, cancelling any shift for prior camera movement.
	/// </summary>
	public void updateLastCameraPosition(){
		last_camera_position = new Vector2(tk2dCamera.Instance.transform.position.x,tk2dCamera.Instance.transform.position.y);
	}
}

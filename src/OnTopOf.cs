/*
 * Each frame after all updates, sets this object's z relative to another object's z.
 */
using UnityEngine;

public class OnTopOf : MonoBehaviour {

	public float on_top_value;
	public GameObject on_top_object;
	private float start_z;

	void Start () {
		start_z = transform.position.z;
	}
	
	void LateUpdate () {
		if(on_top_object != null){
			// Only applies once the other object is below our starting z; otherwise z keeps its
			// last value rather than returning to start_z.
			if(on_top_object.transform.position.z < start_z){
				transform.position = new Vector3(transform.position.x, transform.position.y, on_top_object.transform.position.z+on_top_value);
			
			}
		}
	}
}

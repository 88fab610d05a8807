/*
 * Keeps a shared static list of live cameras that have a non-empty id, so other code can look one
 * up by id; cameras join it in Start and leave it in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
public class OSFCamera : MonoBehaviour {

	public string id = string.Empty;

	public static List<OSFCamera> all_osf_camera = new List<OSFCamera>();

	/// <summary>
	/// Searches the list in order and returns the first camera whose id matches, or null if none
	/// does.
	/// </summary>
	public static OSFCamera osfCameraFromId(string a_id){
		foreach (OSFCamera a in all_osf_camera) {
			if(a.id == a_id){
				return a;
			}
		}
		return null;
	}

	// Use this for initialization
	void Start () {
		if(id != string.Empty)
			all_osf_camera.Add(this);
	}
	
	void OnDestroy () {
		all_osf_camera.Remove(this);
	}

	// Update is called once per frame
	void Update () {
	
	}
}

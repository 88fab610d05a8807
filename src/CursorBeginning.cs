using UnityEngine;

public class CursorBeginning : MonoBehaviour {

	private float timePassed;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		timePassed += Time.deltaTime;
		// Traces a unit circle around the world origin, one radian per second, so a full turn
		// takes about 6.28 seconds; the current z is kept so draw order does not change.
		transform.position = new Vector3( Mathf.Cos(timePassed) , Mathf.Sin(timePassed) , transform.position.z);
	}
}

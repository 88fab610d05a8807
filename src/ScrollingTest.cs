using UnityEngine;

public class ScrollingTest : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Moves down 5 units per second, e.g. 0.02s smoothed delta gives -0.1.
		float next_y = transform.position.y - Time.smoothDeltaTime * 5f;
		// Rounds to two decimals so the position stays on a 0.01 grid; 1.23456 becomes 1.23.
		next_y = Mathf.Round (next_y * 100) / 100;
		
		transform.position = new Vector3( transform.position.x, next_y, transform.position.z);
	}
}

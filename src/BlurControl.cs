/*
 * Drives a blur amount on this object's material from the arrow keys, keeps it between 0 and 20,
 * and shows it on screen.
 */
using UnityEngine;

public class BlurControl : MonoBehaviour {
	
	private float value;
	
	void Start() {
		value = 0;
		transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
	}
	
	void Update () {
		if(Input.GetKey(KeyCode.UpArrow)) {
			// The value grows one unit per second while the key is held, so going from 0 to the
			// cap of 20 takes twenty seconds.
			value += Time.deltaTime;
			if(value > 20) {
				value = 20;
			}
			transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
		}
		else if(Input.GetKey(KeyCode.DownArrow)) {
			value = (value - Time.deltaTime) % 20;
			if(value < 0) {
				value = 0;
			}
			transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
		}
	}
	
	void OnGUI() {
		GUI.TextArea(new Rect(10,10,200,50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + value);
	}
}

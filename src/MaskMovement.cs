/*
 * Moves this object to the mouse's world position each frame, keeping its own depth.
 */
using UnityEngine;

public class MaskMovement : MonoBehaviour
{
	tk2dSprite sprite;
	
	void Start ()
	{

	}

	void Update ()
	{
		Vector3 v3 = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
		
		transform.position = new Vector3(v3.x, v3.y, transform.position.z);
	}
}

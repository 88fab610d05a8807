using UnityEngine;

/// <summary>
/// Orbits the target around the z axis at 200 degrees per second; does nothing while no target is
/// set.
/// </summary>
public class RotateAround : MonoBehaviour
{
	public GameObject rotate_around;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (rotate_around != null) {
			transform.RotateAround(rotate_around.transform.position,new Vector3(0,0,1), 200 * Time.deltaTime);
		}
	}
}

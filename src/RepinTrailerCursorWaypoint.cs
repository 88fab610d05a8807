using UnityEngine;

/// <summary>
/// Data-only waypoint settings; this component has no behaviour of its own and only holds values
/// for other code to read.
/// </summary>
public class RepinTrailerCursorWaypoint : MonoBehaviour
{
	public Vector2 attachPoint = new Vector2(-100,0);
	public float speed;
	public float distance;
	public float toSpeed;
	public float toDelay;
	public bool hoover;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{	
		
	}
}

/*
 * Stores two end points, p0 and p1, on a GameObject.
 */
using UnityEngine;

public class Line : MonoBehaviour
{
	public Vector3 p0;
	public Vector3 p1;
}

/*
 * Component that only stores a reference to one other GameObject.
 */
using UnityEngine;

public class MoveAble : MonoBehaviour 
{
	public GameObject interactive_point;
}

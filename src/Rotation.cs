/*
 * Swings the object back and forth about its local z axis in half-second tweens around
 * m_start_rotation. The swing angle runs 5, 4.5, 4.5, 4 and so on down to 0; below 0.1 it restarts
 * at 5, or stops if rotate_once is set.
 */
using UnityEngine;
using DG.Tweening;

public class Rotation : MonoBehaviour
{
	float m_start_rotation;
	public bool start_on_awake = true;
	float m_rotation_speed = 5;
	public bool rotate_once = false;
	public bool test;
	
	// Use this for initialization
	void Start ()
	{
		if (test) {
			doTest ();
		} else if (start_on_awake) {
			rotateRight ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void doTest ()
	{
	}

	public void rotateRight ()
	{
		if (m_rotation_speed < 0.1f) {
			if (!rotate_once) {
				m_rotation_speed = 5;
			} else {
				return;
			}
		}
		transform.DOLocalRotate (new Vector3 (0, 0, m_start_rotation + m_rotation_speed), 0.5f).OnComplete (rotateLeft);
		m_rotation_speed -= 0.5f;
	}

	public void rotateLeft ()
	{
		transform.DOLocalRotate (new Vector3 (0, 0, m_start_rotation - m_rotation_speed), 0.5f).OnComplete (rotateRight);
	}
}

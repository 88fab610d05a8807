using System;
using UnityEngine;
using DG.Tweening;

public class CursorChild : MonoBehaviour {

	private GameObject m_cursor;
	public Vector2 offset = new Vector2(0,0);
	public Vector2 center = new Vector2(0,0);
	float speed = 8f;

	private Tweener m_end_tween;

	// Use this for initialization
	void Start () {
		// Only the first object tagged "cursor" is used; Update reads its position every frame, so
		// that object must exist before this Start runs.
		m_cursor = GameObject.FindGameObjectWithTag("cursor");
		LevelManager.instance.m_cursor.registreChild(this);
		// Records the spawn position in world space once; it is not updated later.
		center = new Vector2( gameObject.transform.position.x , gameObject.transform.position.y );		
	}

	public void endTween () {
		
		m_end_tween = null;

	}


	float count = 0;
	float randomCounter;

	/// <summary>
	/// The rounded random values and duration are only local to this method and m_end_tween stays
	/// null, so Update calls this again every frame while idle.
	/// </summary>
	public void startEndTween () {

		float start_v = 10f;

		float rx = UnityEngine.Random.Range(-start_v,start_v);
		float ry = UnityEngine.Random.Range(-start_v,start_v);
		float duration = UnityEngine.Random.Range(0.1f,0.9f);

		// Snaps each axis to plus or minus 10, so only the four diagonal directions can result; a
		// value of exactly zero goes negative.
		if ( rx > 0 ) {
			rx = start_v;
		} else {
			rx = -start_v;
		}

		if ( ry > 0 ) {
			ry = start_v;
		} else {
			ry = -start_v;
		}

	}

	GameObject m_hoover;

	float hooverSpeed = -1f;
	Vector2 randomOffset;

	public void hooverObject( GameObject a_go ) {
		m_hoover = a_go;
	}

	public void unHoover() {
		m_hoover = null;	
	}

	/// <summary>
	/// Vector3 is a struct passed by value, so these rotations change only the local copy and the
	/// caller's vector is left as it was.
	/// </summary>
	public static void RotateX(Vector3 v, float angle)
	{
		float sin = Mathf.Sin(angle);
		float cos = Mathf.Cos(angle);
		
		float y = v.y;
		float z = v.z;
		
		v.y = cos * y - sin * z;
		v.z = cos * z + sin * y;
	}

	public void RotateY(Vector3 v, float angle)
	{
		float sin = Mathf.Sin(angle);
		float cos = Mathf.Cos(angle);
		
		float x = v.x;
		float z = v.z;
		
		v.x = cos * x + sin * z;
		v.z = cos * z - sin * x;
	}
	
	public void RotateZ(Vector3 v, float angle)
	{
		float sin = Mathf.Sin(angle);
		float cos = Mathf.Cos(angle);
		
		float x = v.x;
		float y = v.y;
		
		v.x = cos * x - sin * y;
		v.y = cos * y + sin * x;
	}

	public void moveLeft() {
		float rx = UnityEngine.Random.Range(20f,40f);
	}

	public void moveRight() {
		float rx =  UnityEngine.Random.Range(-20f,-40f);
	}

	// Update is called once per frame
	void Update () {

		if ( m_hoover != null ) {

			// A negative speed means no orbit speed has been chosen yet, so one is picked at
			// random between 50 and 400 degrees per second for each new hover and kept until the
			// hover ends.
			if ( hooverSpeed < 0f ) {
				hooverSpeed = UnityEngine.Random.Range(50f,400f);
			}

			transform.RotateAround ( m_hoover.transform.position, new Vector3(0,0,1) , hooverSpeed * Time.deltaTime);

			// While hovering, the child only orbits and skips following the cursor.
			return;
		}

		// Resets the orbit speed so the next hover rolls a new one.
		hooverSpeed = -1f;

		Vector2 stickValue = PavilionInput.Stick.Value;
		Vector2 keyboardValue = new Vector2(0,0);

		Vector2 sv = new Vector2( gameObject.transform.position.x , gameObject.transform.position.y );
		Vector2 cv = new Vector2( m_cursor.transform.position.x + offset.x , m_cursor.transform.position.y + offset.y );


		Vector2 dv = cv - sv;
		// Normalizing first keeps the step at 8 units per second whatever the distance; at 60
		// fps that is about 0.13 units per frame.
		Vector2 movement_v = (cv - sv ).normalized;


		movement_v = movement_v * Time.deltaTime * speed;

		// Jitter of up to 3 units per second on each axis, about 0.05 units per frame at 60 fps.
		float rx =  UnityEngine.Random.Range(-3f,3f) * Time.deltaTime;
		float ry =  UnityEngine.Random.Range(-3f,3f) * Time.deltaTime;

		// Moves only when more than 0.2 units away and there is stick input; keyboardValue is
		// always zero here, so the stick alone decides.
		if ( dv.magnitude  > 0.2f && ( (stickValue.magnitude  > 0f) || (keyboardValue.magnitude > 0f ) ) ) {
				
			if ( m_end_tween != null ) {
				m_end_tween.Kill(false);
			}
			
			m_end_tween = null;
			
			Debug.Log( ( cv - sv).normalized );

			gameObject.transform.position = new Vector3 ( gameObject.transform.position.x + movement_v.x + (rx) , gameObject.transform.position.y + movement_v.y  + (ry) , gameObject.transform.position.z);
		
		} else {
			
			if ( m_end_tween == null ) {

				startEndTween();

			}
			
		}
		
	}

}

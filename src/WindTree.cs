/*
 * Sways an object back and forth around its starting z rotation with DOTween, swings it on a hit,
 * and lays it flat or raises it on command. The sway is a loop in which the OnComplete callbacks
 * of windLeft and windRight call each other. The running tween is kept in wind_tween so that hit,
 * setDown and setUp can stop it. A hit plays its own rotations and then restarts the loop through
 * hitEnd, while isHit and isDown keep hits and knock-downs from overlapping.
 */
using UnityEngine;
using DG.Tweening;

public class WindTree : MonoBehaviour
{
	private float m_start_rotation;
	
	public bool hasPhysics = false;
	public bool constant_down=false;

	private bool isDown=false;
	private bool isHit=false;

	private Tweener wind_tween;
	public float mouse_force = 35;
	public float time_top =1.2f;
	public float time_low =0.8f;
	public float rot_top=1.2f;
	public float rot_low=0.8f;
	// Use this for initialization
	void Start ()
	{
		m_start_rotation = transform.localEulerAngles.z;
		updateWindSpeed ();

		// Integer Random.Range excludes its upper bound, so this gives 1 or 2, a fifty-fifty
		// choice.
		int whichDirection = Random.Range (1, 3);
		if (whichDirection == 2) {
			transform.localEulerAngles =  new Vector3 (0,0,m_start_rotation + Random.Range(-rot_low,-rot_top));
			windRightFirst (0);
		} else {
			this.transform.localEulerAngles =  new Vector3 (0,0,m_start_rotation + Random.Range(rot_low,rot_top));
			windLeftFirst (0);
		}
		if (hasPhysics) {
			// LevelManager.instance must already exist when Start runs.
			LevelManager.instance.m_wind_physics.Add (this);
		}

		if(constant_down)
		{
			setDown("up");
		}
	

	}

	public void updateWindSpeed ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void setDown (string a_direction)
	{
		if (isDown) {
			return;
		}
		isDown = true;
		// Kills every tween on the transform, including queued hit tweens, so they cannot pull a
		// falling tree back upright.
		transform.DOKill ();
		isHit = false;
		wind_tween.Kill ();
		wind_tween = null;
		if (a_direction == "up") {
			transform.DORotate (new Vector3 (0, 0, -90), 0.2f).SetEase (Ease.Linear);
		} else {
			transform.DORotate (new Vector3 (0, 0, 90), 0.2f).SetEase (Ease.Linear);
		}
	
	}


	public void hitEnd ()
	{
		isHit = false;
		int whichDirection = Random.Range (1, 3);
		if (whichDirection == 2) {
			windLeft ();
		} else {
			windRight ();
		}
	}

	public void hit (string a_type="default")
	{
		// Trees that are down never react to hits.
		if (isHit || constant_down || isDown) {
			return;
		}
		isHit = true;
	
		// Example: a mouse hit with mouse_force 35 swings to 35 or -35 over 0.4 s. From 0.4 to 0.8
		// s it swings to the opposite half angle of 17.5, reaches 0 by 1.2 s, then calls hitEnd.
		float angle = 45;
	
		if (a_type == "mouse") {
			angle = mouse_force;
		}

		wind_tween.Kill ();
		wind_tween = null;

		float duration = 0.4f;
	
		int whichDirection = Random.Range (1, 3);
		if (whichDirection == 2) {
			transform.DORotate (new Vector3 (0, 0, -angle), duration).SetEase (Ease.Linear);
			transform.DORotate (new Vector3 (0, 0, angle * 0.5f), duration).SetDelay (duration).SetEase (Ease.Linear);
		
		} else {
			transform.DORotate (new Vector3 (0, 0, angle), duration).SetEase (Ease.Linear);
			transform.DORotate (new Vector3 (0, 0, -angle * 0.5f), duration).SetDelay (duration).SetEase (Ease.Linear);
		
		}
		// All three steps are queued at once and staggered by delays, and this last one restarts
		// the sway through hitEnd.
		transform.DORotate (new Vector3 (0, 0, 0), duration).SetEase (Ease.Linear).SetDelay (duration * 2).OnComplete (hitEnd);
	
	}

	public void setUp ()
	{
		if (!isDown||constant_down) {
			return;
		}
		isDown = false;
		wind_tween.Kill ();
		wind_tween = null;
		transform.DORotate (new Vector3 (0, 0, 0), 0.5f).SetEase (Ease.Linear);

	
	
	}
	
	public void windRightFirst (float a_delat=0)
	{
		float angle = Random.Range (rot_low, rot_top);
		float t = Random.Range (time_low, time_top);
		// The delay applies only to this first swing, and later swings start as soon as the
		// previous one ends.
		wind_tween = this.transform.DOLocalRotate (new Vector3 (0, 0, m_start_rotation + angle), t).OnComplete (windLeft).SetDelay (a_delat);	
	}	
	public void windLeftFirst (float a_delat=0)
	{
		float angle = Random.Range (rot_low, rot_top);
		float t = Random.Range (time_low, time_top);
		wind_tween = this.transform.DOLocalRotate (new Vector3 (0, 0, m_start_rotation - angle), t).OnComplete (windRight).SetDelay (a_delat);	
	}

	public void windRight ()
	{
		updateWindSpeed ();

		float angle = Random.Range (rot_low, rot_top);
		float t = Random.Range (time_low, time_top);
		wind_tween = this.transform.DOLocalRotate (new Vector3 (0, 0, m_start_rotation + angle), t).OnComplete (windLeft);
	}
	
	public void windLeft ()
	{
		updateWindSpeed ();

		float angle = Random.Range (rot_low, rot_top);
		float t = Random.Range (time_low, time_top);
		wind_tween = this.transform.DOLocalRotate (new Vector3 (0,0,m_start_rotation -angle), t).OnComplete (windRight);
	}

}

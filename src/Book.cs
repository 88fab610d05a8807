/*
 * Makes an object bob up and down with random timing, using a detached shadow whose alpha drops as
 * the object rises. startAnimation starts the first rise and tilt, then moveUp and moveDown call
 * each other on tween completion. Once turnOffNow sets the flag, the next moveUp returns the
 * object to its start and ends the loop.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Book : MonoBehaviour
{
	public tk2dSprite shadow;

	[HideInInspector]
	public bool first = true;

	private Vector3 start_pos = new Vector3();

	public bool startDirect = false;
	private float move = 0.5f;
	private bool turnOff = false;

	public float turnOffTimer = -1;
	public tk2dSprite turnOffSprite;

	public float startTimeOverride = -1;

	public List<tk2dSprite> fade_out_on_complete = new List<tk2dSprite>();
	public List<GameObject> add_pulse = new List<GameObject>();
	public List<tk2dSprite> set_full_alpha = new List<tk2dSprite>();

	void Start () 
	{
		// GetComponentsInChildren includes this object's own sprite, so index 1 is the first child
		// sprite. It replaces any assigned shadow and is unparented so that it stays where it is.
		if(this.gameObject.GetComponentsInChildren<tk2dSprite>().Length > 1) 
		{
			shadow = this.gameObject.GetComponentsInChildren<tk2dSprite>()[1];
			shadow.gameObject.transform.parent = null;
		}
		start_pos = transform.position;
		if (startDirect)
		{
			startAnimation();
		}
		if (turnOffTimer > 0)
		{
			// Sets the turn-off flag after the delay; the flag only takes effect at the next
			// moveUp.
			Invoke("turnOffNow",turnOffTimer);
		}
	}

	public void turnOffNow()
	{
		turnOff = true;
	}

	public void startAnimation()
	{
		foreach(GameObject g in add_pulse)
		{
			Pulse p = g.AddComponent<Pulse>();
			p.speed = 3.0f;
		}
		foreach(tk2dSprite sprt in set_full_alpha)
		{
			sprt.color = new Color(sprt.color.r, sprt.color.g, sprt.color.b, 1.0f);
		}
		float rnd = Random.Range(0.2f,0.7f);
		// Rises 0.5 over startTimeOverride seconds if that is positive, otherwise over 2.2 to 2.7
		// seconds. The random tilt is 10 to 15 degrees either way.
		transform.DOMoveY(transform.position.y + 0.5f,startTimeOverride > 0 ? startTimeOverride : 2.0f + rnd).OnComplete(moveUp).SetEase(Ease.InOutBack);
		transform.DOLocalRotate(new Vector3(0.0f,0.0f, Random.Range(0,2) == 0 ? Random.Range(-15.0f, -10.0f) : Random.Range(10.0f, 15.0f)),startTimeOverride > 0 ? startTimeOverride : 2.0f + rnd).SetEase(Ease.InOutBack);
	}

	public void moveUp()
	{
		if(turnOff)
		{
			Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;
			for(int i = 0; i < fade_out_on_complete.Count; i++)
			{
				tk2dSprite sprt1 = fade_out_on_complete[i].GetComponent<tk2dSprite>();
				DOTween.To(()=> sprt1.color, x=> sprt1.color = x, LevelManager.spriteColor(sprt1), 2.0f);
			}
			transform.DOMoveY(start_pos.y,2).SetEase(Ease.InOutBack);
			transform.DOLocalRotate(new Vector3(0.0f,0.0f,0.0f),2.0f).SetEase(Ease.InOutBack);
			if(turnOffSprite != null){
				DOTween.To(()=> turnOffSprite.color, x=> turnOffSprite.color = x, new Color(0.0f, 0.0f, 0.0f, 1.0f), 2.0f).SetEase(Ease.Linear);
				tk2dSpriteAnimator[] anims = turnOffSprite.GetComponentsInChildren<tk2dSpriteAnimator>();
				foreach(tk2dSpriteAnimator anim in anims)
				{
					anim.Play ();
				}
			}

			return;
		}

		float rnd = Random.Range(0.2f,0.7f);
		// Moves are relative, so from a start y of 0 the object goes to 0.5, then 1.0, then bobs
		// between 0.5 and 1.0. At the top the shadow fades to alpha 0.5.
		transform.DOMoveY(transform.position.y + move,startTimeOverride > 0 ? startTimeOverride : 2.0f + rnd).OnComplete(moveDown).SetEase(Ease.InOutBack);
		if(shadow != null)
		{
			DOTween.To(()=> shadow.color, x=> shadow.color = x, new Color(shadow.color.r, shadow.color.g, shadow.color.b, 1.0f-move),startTimeOverride > 0 ? startTimeOverride : 2.0f + rnd).SetEase(Ease.Linear);
		}
		// Clearing the override means only the opening rise and the first moveUp use it.
		startTimeOverride = -1.0f;
	}

	public void moveDown()
	{
		float rnd = Random.Range(0.2f,0.7f);
		transform.DOMoveY(transform.position.y - move,2.0f + rnd).OnComplete(moveUp).SetEase(Ease.InOutBack);
		if(shadow != null) {
			DOTween.To(()=> shadow.color, x=> shadow.color = x, new Color(shadow.color.r, shadow.color.g, shadow.color.b, 1.0f),2.0f + rnd).SetEase(Ease.Linear);
		}
		first = false;
	}

	void Update () 
	{
		
	}
}

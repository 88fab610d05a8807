/*
 * Repeats a falling water drip: a drip sprite fades in above this object, falls onto it, and this
 * object's splash animation then plays and restarts the cycle. Start must run first, because it
 * creates the drip and records the heights that dripStart and animComplete reuse.
 */
using UnityEngine;
using DG.Tweening;

public class WaterDrip : MonoBehaviour {
	
	public float drip_height;
	public float drip_depth;
	private Vector3 drip_position = Vector3.zero;
	private Vector3 start_pos = Vector3.zero;
	private tk2dSprite drip;
	private tk2dSpriteAnimator splash_animation;
	private float drip_alpha;

	// Use this for initialization
	void Start () {
		
		start_pos = transform.position;
		
		splash_animation = GetComponent<tk2dSpriteAnimator>();
		splash_animation.AnimationCompleted = animComplete;
		splash_animation.Sprite.color = new Color(1f,1f,1f,0f);
		
		// The drip is a separate prefab instance under the same parent; its prefab alpha is
		// remembered so that each cycle can fade back to it from 0.
		drip = ((GameObject)Instantiate(Resources.Load("WaterDrip"))).GetComponent<tk2dSprite>();
		drip.transform.position = new Vector3(transform.position.x,transform.position.y,drip_depth);
		drip.transform.parent = transform.parent;
		drip_alpha = drip.color.a;
		drip.color = new Color(drip.color.r,drip.color.g,drip.color.b,0f);
		// The fall starts drip_height above this object; for example, with drip_height 1 at y 0,
		// the drip drops from y 1 to y 0.
		drip_position = new Vector3(transform.position.x,transform.position.y+drip_height,drip.transform.position.z);

		dripStart();
		
	}
	
	public void dripStart(){
		
		// One random delay from 2 s to 10 s is shared by the fade-in and the fall, so both start
		// together.
		float random = Random.Range(2f,10f);
		
		drip.transform.position = drip_position;
		
		DOTween.To(()=> drip.color ,x=> drip.color = x , new Color(drip.color.r,drip.color.g,drip.color.b,drip_alpha) ,0.2f).SetDelay(random).SetEase(Ease.Linear);
		
		drip.transform.DOMoveY(-drip_height,Random.Range(0.5f,1f)).SetRelative(true).SetEase(Ease.Linear).SetDelay(random).OnComplete(dripComplete);
		
		
	}
	
	public void dripComplete() {
		
		splash_animation.Sprite.color = new Color(1f,1f,1f,1f);
		
		drip.color = new Color(drip.color.r,drip.color.g,drip.color.b,0f);
		
		splash_animation.Play();
		
	}
	
	public void animComplete(tk2dSpriteAnimator a_animator,tk2dSpriteAnimationClip a_clip) {
		
		splash_animation.Sprite.color = new Color(1f,1f,1f,0f);
		
		// Only the splash is jittered, by up to 0.2 on x and y around start_pos; drip_position
		// stays fixed from Start.
		transform.position = new Vector3(start_pos.x + Random.Range(-0.2f,0.2f),start_pos.y + Random.Range(-0.2f,0.2f),transform.position.z);
		
		dripStart();
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

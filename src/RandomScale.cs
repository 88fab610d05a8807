/*
 * Makes a sprite pulse forever. It tweens the sprite's scale to a random size near its starting x
 * scale, and each finished tween starts the next.
 */
using UnityEngine;
using DG.Tweening;

public class RandomScale : MonoBehaviour {
	tk2dSprite sprite;
	float scale_start;
	public float scale_flux;

	void Start () {
		sprite = gameObject.GetComponent<tk2dSprite>();
		scale_start = sprite.transform.localScale.x;
		// Replaces any inspector value with 3.5% of the start scale. For example, a start of 2.0
		// gives a flux of 0.07.
		scale_flux = scale_start*0.035f;
		scale_callback();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void scale_callback() {
		float scale_end = Random.Range(scale_start-scale_flux, scale_start+scale_flux);
		sprite.transform.DOScale(new Vector3(scale_end, scale_end, scale_end), Random.Range(0.1f, 0.2f)).SetEase(Ease.InOutSine).OnComplete(new TweenCallback(scale_callback));
	}
}

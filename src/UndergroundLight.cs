using UnityEngine;

public class UndergroundLight : MonoBehaviour {
	
	private Light light;
	private float can_update_light_cap = 0.2f;
	private float can_update_light_timer;
	private float cookie_size;
	// Use this for initialization
	void Start () {
		gameObject.AddComponent<LitObject>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Caches the light and its cookie size, then starts the sprite animation, so the animation
	/// begins only once this is called.
	/// </summary>
	public void activate(Light a_light){
		
		light = a_light;
		cookie_size = light.cookieSize;
		GetComponent<tk2dSpriteAnimator>().Play();
	}
}

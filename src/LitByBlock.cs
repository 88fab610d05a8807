/*
 * Fades a sprite by its distance to the nearest block whose light is on, or to any block when
 * alwaysOn. Each frame Update measures every center against those blocks, subtracting
 * min_distance. Inside block_distance it sets alpha, or grey RGB when color is set, from that
 * distance; otherwise it steps back toward its resting value. reverse makes closeness dim the
 * sprite instead.
 */
using UnityEngine;

public class LitByBlock : MonoBehaviour {
	
	public float block_distance;
	public float min_distance;
	public bool reverse = false;
	
	tk2dSprite sprite;
	
	public GameObject center;
	public GameObject center_alt;
	
	public System.Collections.Generic.List<Vector2> centers = new System.Collections.Generic.List<Vector2>();
	
	public float minimum;
	float alpha_multi;
	float fade_speed = 5f;
	public bool color;
	
	public bool alwaysOn;
	
	public bool fromCenterTile = false;
	
	// Use this for initialization
	void Start () {
		if(center == null){
			// Without a center the sprite's own position is used. With one, center and an optional
			// center_alt are both measured.
			centers.Add(new Vector2(transform.position.x, transform.position.y));
		}else{
			centers.Add(new Vector2(center.transform.position.x, center.transform.position.y));
		
			if(center_alt != null){
				centers.Add(new Vector2(center_alt.transform.position.x, center_alt.transform.position.y));
			}
		}
		sprite = GetComponent<tk2dSprite>();
		alpha_multi = sprite.color.a;
		if(!reverse){
			// The scale of the distance effect. Without reverse, a minimum of 0.2 gives val 1 at
			// distance 0 and 0.2 at block_distance. With reverse, the sprite's starting alpha is
			// used, so closer means lower.
			alpha_multi = 1f - minimum;
		}
	}
	
	public bool turning_off;
	
	// Update is called once per frame
	void Update () {
		Block block = null;
		float dist = 0;
		foreach(Vector2 p in centers){
			for(int i = 0; i < LevelManager.instance.m_blocks.Count; i++){
				if(LevelManager.instance.m_blocks[i].m_block_light.isOn || alwaysOn){
					Vector2 pos = new Vector2(LevelManager.instance.m_blocks[i].m_mid_go.transform.position.x, LevelManager.instance.m_blocks[i].m_mid_go.transform.position.y);
					
					if(fromCenterTile){
						pos = new Vector2(LevelManager.instance.m_blocks[i].m_mid_tile.transform.position.x, LevelManager.instance.m_blocks[i].m_mid_tile.transform.position.y);
					}
					
					float new_dist = Vector2.Distance(p, pos)- min_distance;
					
					// The first lit block is always taken, and after that only strictly closer
					// ones.
					if(new_dist < dist || block == null){
						block = LevelManager.instance.m_blocks[i];
						
						dist = new_dist;
					}
				}
			}
		}
		float off_fading = 0;
		float on_fading = 0;
			if(!reverse){
				// These are the next frame's values one step toward 1 or minimum, clamped to
				// [minimum, 1], applied to r when color is set and to alpha otherwise. Non-reverse
				// dimming is scaled by lightSpeed and (1 - minimum).
				off_fading = Mathf.Clamp(color ? (sprite.color.r+(Time.deltaTime*fade_speed)) : (sprite.color.a+(Time.deltaTime*fade_speed)), minimum, 1);
				on_fading = Mathf.Clamp(color ? (sprite.color.r-(Time.deltaTime*fade_speed*BlockLight.lightSpeed)) : (sprite.color.a-(Time.deltaTime*(fade_speed*BlockLight.lightSpeed)*(1f - minimum))), minimum, 1);
			}else{
				on_fading = Mathf.Clamp(color ? (sprite.color.r-(Time.deltaTime*fade_speed)) : (sprite.color.a-(Time.deltaTime*fade_speed)), minimum, 1);
				off_fading = Mathf.Clamp(color ? (sprite.color.r+(Time.deltaTime*fade_speed*BlockLight.lightSpeed)) : (sprite.color.a+(Time.deltaTime*(fade_speed*BlockLight.lightSpeed)*(1f - minimum))), minimum, 1);
			}
		
		// These pick the stepped value for whichever channel color selects and keep the other
		// channel as it is.
		float fading = color ? sprite.color.a : off_fading;
		float on_fading_2 = color ? sprite.color.a : on_fading;
		
		float col_fac = color ? off_fading : sprite.color.r;
		float col_fac_2 = color ? on_fading : sprite.color.r;
		
		if(dist < block_distance && block != null){
			if(block.m_block_light.isOn || alwaysOn){
				float val = dist*(alpha_multi/block_distance);
				if(!reverse){
					val = 1f-val;
				}
				
				// Once the sprite reaches the target val, stepping stops and the value is set
				// directly.
				if(!reverse && fading >= val){
					turning_off = false;
				}else if(reverse && on_fading_2 <= val){
					turning_off = false;
				}
				// After coming back into range, the sprite eases stepwise toward val instead of
				// snapping to it.
				if(turning_off == true){
					if(!reverse){
						sprite.color = new Color(col_fac, col_fac, col_fac, fading);
						if(sprite.color.a >= val){
							turning_off = false;
							
						}
					}else{
						sprite.color = new Color(col_fac_2, col_fac_2, col_fac_2, on_fading_2);
						if(sprite.color.a <= val){
							turning_off = false;
							
						}
					}
					
				}else{
					if(color){
						sprite.color = new Color(val, val, val, 1);
					}else{
						
						sprite.color = new Color(1f, 1f, 1f, val);
					}
				}
				return;
			}
		}
		// Out of range, without reverse the sprite steps down to minimum. With reverse it steps up
		// to alpha_multi.
		turning_off = true;
		
		if(!reverse){
			if(sprite.color.a > minimum){
				sprite.color = new Color(col_fac_2, col_fac_2, col_fac_2, on_fading_2);
			}
		}else{
			if(sprite.color.a < alpha_multi){
				sprite.color = new Color(col_fac, col_fac, col_fac, fading);
			}
		}
	}
}

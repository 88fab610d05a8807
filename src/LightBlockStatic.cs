/*
 * Runs a fixed light that the player lights by highlighting it with stick or gaze input. Start
 * registers it with LevelManager's interact list, caches the light collider's radius and sets it
 * to zero, and looks up named tiles. Each frame Update either fades the Light's intensity or fades
 * the sprites toward on or off. When this light is switched on, it takes
 * LevelManager.active_block_light and turns off the previous holder. turnOff shrinks the collider,
 * recalculates lit tiles and may send Repin walking toward the light being switched to. Losing the
 * highlight only runs turnOff after a 0.5 second delay.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LightBlockStatic : MonoBehaviour {

	GameObject m_cursor;
	float m_step;
	
	public float m_light_distance = 3;
	public float m_max_intensity = 16;
	
	public tk2dSprite indicator;
	
	public float m_min_distance;
	
	public System.Collections.Generic.List<tk2dSprite> fade_sprites = new System.Collections.Generic.List<tk2dSprite>();
	public StaticLightFeedback feedback;
	public CircleCollider2D interact_collider;
	
	/// <summary>
	/// Start sets this whenever fade_sprites has entries. In darkness the sprite's RGB is dimmed
	/// instead of its alpha.
	/// </summary>
	public bool inDarkness;
	/// <summary>
	/// This field is not read in the code shown; minColorInDarkness is the floor used while
	/// dimming.
	/// </summary>
	public float maxColorInDarkness = 0.3f;
	/// <summary>
	/// The floor for sprite RGB and fade-sprite alpha while this light is off in darkness.
	/// </summary>
	public float minColorInDarkness = 0.2f;
	/// <summary>
	/// When this is non-empty, Start fills my_tiles and myClosestTile from the current level by
	/// this name.
	/// </summary>
	public string my_tile_name = "";
	public System.Collections.Generic.List<Tile> my_tiles;
	/// <summary>
	/// The my_tiles walk only runs when Repin's current tile position lies inside this collider.
	/// </summary>
	public CircleCollider2D my_tile_collider;
	
	
	DG.Tweening.Tween block_light_tween;
	DG.Tweening.Tween light_tween;
	
	float light_range;
	Light light;
	/// <summary>
	/// The authored radius of the light collider. It is kept so the collider can sit at zero while
	/// off and be restored when lit.
	/// </summary>
	float collider_radius;
	float collider_step;
	/// <summary>
	/// The last tile_list size seen. Update compares against it to notice that the lit tile set
	/// changed.
	/// </summary>
	int tile_list_count;
	
	CircleCollider2D light_collider;
	
	public bool isOn;

	LineRenderer line;
	
	tk2dSprite sprite;
	
	StaticLight static_light;
	public float highlight_distance = 220f;
	public string achievement = "";
	
	HighlightInterface highlightinterface;
	/// <summary>
	/// When this is false, closestTile returns null, so switching from another static light sends
	/// Repin nowhere, and the my_tiles walk is skipped.
	/// </summary>
	public bool canGiveClosestTile = true;
	
	public GameObject highlight_override;
	public bool canChangeTo = true;
	
	/// <summary>
	/// When this is set, closestTile returns it directly instead of searching.
	/// </summary>
	public Tile myClosestTile;
	
	// Use this for initialization
	void Start () {
		line = GetComponent<LineRenderer>();
		
		if(line != null){
			// The line starts at this block with z -1000. Update moves its other end to the cursor
			// each frame, and the line is shown only while lit.
			line.SetPosition(0, new Vector3(transform.position.x, transform.position.y, -1000));
			line.enabled = false;
		}
		
		highlightinterface = gameObject.AddComponent<HighlightInterface>();
		// A clear override color is set on the highlight.
		highlightinterface.highlight_color_override = Color.clear;
		gameObject.AddComponent<HighlightableObject>();
		GetComponent<HighlightInterface>().highlightObj = GetComponent<HighlightableObject>();

		// The interact entry uses highlight_override when it is set and this object otherwise,
		// paired with highlight_distance.
		KeyValuePair<GameObject, float> highlightemy = new KeyValuePair<GameObject, float>(highlight_override != null ? highlight_override : gameObject, highlight_distance);
		
		LevelManager.instance.addInteractList(highlightemy, gameObject);
		
		interact_collider = GetComponent<CircleCollider2D>();
		m_min_distance = m_light_distance;
		m_step = m_max_intensity/(m_light_distance-m_min_distance);
		
		
		light = GetComponentInChildren<Light>();
		
		if(light != null){
			static_light = light.GetComponent<StaticLight>();
			light_collider = static_light.GetComponent<CircleCollider2D>();
			collider_radius = light_collider.radius;
			// With a zero radius the light covers no tiles until it is switched on.
			light_collider.radius = 0;
		}else{
			sprite = GetComponent<tk2dSprite>();
			static_light = GetComponentInChildren<StaticLight>();
			if(static_light != null){
				static_light.addLightTiles = false;
			}
			light_collider = static_light.GetComponent<CircleCollider2D>();
			collider_radius = light_collider.radius;
			light_collider.radius = 0;
		}
		collider_step = collider_radius/m_light_distance;
		if(indicator != null){
			// This starts the indicator pulse after a random 0 to 0.5 second delay, fading to
			// alpha 0.1 over 2.5 seconds. indicatorOn and indicatorOff then alternate between 0.3
			// and 0.1 with no end.
			DOTween.To(()=> indicator.color, x => indicator.color = x, new Color(1,1,1,0.1f), 2.5f).SetEase(Ease.Linear).OnComplete(indicatorOn).SetDelay(Random.Range(0f,0.5f));
		}
		if(feedback != null){feedback.lbs = gameObject;}
		
		if(fade_sprites.Count > 0){
			inDarkness = true;
		}
		
		if(my_tile_name != ""){
			my_tiles = LevelManager.instance.getCurrentLevel().tilesFromName(my_tile_name);
		}
		if(my_tile_name != ""){
			myClosestTile = LevelManager.instance.getCurrentLevel().tileFromName(my_tile_name);
		}
	}
	
	public void indicatorOn(){
		
		DOTween.To(()=> indicator.color, x => indicator.color = x, new Color(1,1,1,0.3f), 2.5f).SetEase(Ease.Linear).OnComplete(indicatorOff);
	}
	
	public void indicatorOff(){
		DOTween.To(()=> indicator.color, x => indicator.color = x, new Color(1,1,1,0.1f), 2.5f).SetEase(Ease.Linear).OnComplete(indicatorOn);
	}
	
	/// <summary>
	/// Returns null when disabled, then the myClosestTile override if there is one. Otherwise it
	/// scans static_light.tile_list for the tile nearest the light's xy position. Ties keep the
	/// earlier tile, and an empty list gives null.
	/// </summary>
	public Tile closestTile(){
		if(!canGiveClosestTile){
			return null;
		}
		if(myClosestTile != null){return myClosestTile;}
		Tile closest_tile = null;
		float distance = -1;
		Vector2 p = new Vector2(static_light.transform.position.x, static_light.transform.position.y);
		foreach(Tile tile in static_light.tile_list){
			float new_distance = Vector2.Distance(p, tile.tile_data.position);
			
			if(closest_tile == null || new_distance < distance){
				closest_tile = tile;
				distance = new_distance;
			}
		}
		return closest_tile;
	}
	
	/// <summary>
	/// a_change_to is the light being switched to, and a_skip_list is passed on to calculateLight.
	/// The active slot is cleared only if this object holds it.
	/// </summary>
	public void turnOff(GameObject a_change_to = null, System.Collections.Generic.List<Tile> a_skip_list = null){
		if(LevelManager.instance.active_block_light == gameObject){
			LevelManager.instance.active_block_light = null;
		}
		LevelManager.instance.stopAllOfSound("light_block_1");
		isOn = false;
		if(line){
			line.enabled = false;
		}
		// The lit tiles are recalculated only when the collider was actually open.
		if(light_collider.radius > 0){
			light_collider.radius = 0;
			static_light.calculateLight(a_skip_list);
		}
		// This suppresses the waypoint walk that Update would start when this recalculation
		// changes the tile count; Update sets the flag back to true after that check.
		shoudRunForWp = false;
		if(canChangeTo){
			
			if(a_change_to != null){
				// For a static target, this paths to its closest tile. Only a path of 1 to 13
				// nodes is used: it becomes the level's current path from index -1, Repin
				// traverses it, and the method returns.
				if(a_change_to.GetComponent<LightBlockStatic>() != null){
					Tile tileee = a_change_to.GetComponent<LightBlockStatic>().closestTile();
					if(tileee != null){
						Repin.inst.scared = true;
						List<SearchNode> pathe = LevelManager.instance.getCurrentLevel().getPathTo(tileee, true);
						if(pathe.Count < 14 && pathe.Count > 0){
							Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;
							Repin.inst.scared = true;
							LevelManager.instance.getCurrentLevel().m_current_path = pathe;
							LevelManager.instance.getCurrentLevel().m_path_index = -1;
							Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
							return;
						}	
					}
					
				}else{
					
					// A target without a LightBlockStatic is read as a BlockLight. Repin walks to
					// the block's mid tile only when his tile isn't among its priority lit tiles,
					// the path has 1 to 13 nodes and walkTo succeeds.
					Block block = a_change_to.GetComponent<BlockLight>().m_block;
					if(block != null){
						if(!block.prio_illumi_tiles.Exists(item=>item.index == Repin.inst.onTile.index)){
							Repin.inst.scared = true;
							List<SearchNode> path = LevelManager.instance.getCurrentLevel().getPathTo(block.mid_tile);
							Repin.inst.scared = true;
							if(path.Count < 14 && path.Count > 0 && LevelManager.instance.walkTo(block.mid_tile)){
								Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;
								Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
								return;
							}
						}
					}
				}
			}
		}
	}

	bool shoudRunForWp = true;
	// Update is called once per frame
	void Update () {
		// Normal control is skipped while the ability is missing, Repin holds a block or the osf
		// check is true. When Repin holds a block, an unlit light in darkness still dims here.
		if(!LevelManager.instance.ability_manager.hasAbility("light_block") || Repin.inst.hasBlock != null || LevelManager.instance.isOsfPlaying()){
			if(Repin.inst.hasBlock != null){
				if(inDarkness){
					if(!isOn){
						if(sprite.color.r > minColorInDarkness){
							float dark_speed = 5f;
							// With minColorInDarkness 0.2 each frame subtracts deltaTime × 5 ×
							// lightSpeed × 0.8, clamped so r never falls below 0.2.
							float val = sprite.color.r-Time.deltaTime*(dark_speed*BlockLight.lightSpeed*(1-minColorInDarkness));
							if(val < minColorInDarkness){
								val = minColorInDarkness;
							}
							sprite.color = new Color(val, val, val, 1f);
							
							
							
							if(fade_sprites.Count > 0){
								// All fade sprites take one alpha, stepped from the first sprite's
								// alpha.
								float val2 = fade_sprites[0].color.a-Time.deltaTime*(dark_speed*BlockLight.lightSpeed*(1-minColorInDarkness));
							
								if(val2 < minColorInDarkness){
									val2 = minColorInDarkness;
								}
								
								for(int i = 0; i < fade_sprites.Count; i++){
									fade_sprites[i].color = new Color(1f, 1f, 1f, val2);
								}
							}
							
							if(feedback){
								feedback.setAlpha(feedback.alpha-Time.deltaTime*(dark_speed*1.2f));
							}
						}
					}
				}
			}
			return;
		}
		
		if(line != null){
			line.SetPosition(1, new Vector3(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y, -1000));
		}
		
		
		if(m_cursor == null){
			m_cursor = GameObject.FindGameObjectWithTag("cursor");
		}
		Vector3 point = PavilionInput.Stick.Value;
		GameObject interactable = m_cursor.GetComponent<Cursor>().m_interact.Key;
		
		// When the lit tile count changes and the flag allows it, an idle Repin is sent to the
		// level's current underground waypoint.
		if(static_light.tile_list.Count != tile_list_count){
			tile_list_count = static_light.tile_list.Count;
			if(shoudRunForWp){
				if(Repin.inst.repin_walk.m_repin_animation.isIdling()){
					if(LevelManager.instance.walkTo(LevelManager.instance.getCurrentLevel().current_underground_wp)){
						Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
					}
				}
			}
			shoudRunForWp = true;
		}
		
		float speed = 5f;
		if(light != null){
			if(isOn){
				// Intensity moves 5 units per second toward m_max_intensity when on and toward 0
				// when off.
				if(light.intensity < m_max_intensity){
					light.intensity += Time.deltaTime*speed;
				}
			}else{
				if(light.intensity > 0){
					light.intensity -= Time.deltaTime*speed;
				}
			}
		}else{
			// Sprite variant, which has four cases. Outside darkness the alpha fades in or out. In
			// darkness the RGB brightens toward 1, with fade sprites rising to at most 0.3, or
			// dims to minColorInDarkness.
			if(!inDarkness && isOn){
				if(sprite.color.a < 1){
					sprite.color = new Color(1f, 1f, 1f, sprite.color.a+Time.deltaTime*speed);
					if(feedback){
						feedback.setAlpha(sprite.color.a);
					}
				}
			}else if(!inDarkness && !isOn){
				if(sprite.color.a > 0){
					sprite.color = new Color(1f, 1f, 1f, sprite.color.a-Time.deltaTime*(speed*BlockLight.lightSpeed*(1-minColorInDarkness)));
					if(feedback){
						feedback.setAlpha(sprite.color.a);
					}
				}
			}else if(inDarkness && isOn){
				if(sprite.color.r < 1){
					float val = sprite.color.r+Time.deltaTime*speed;
					sprite.color = new Color(val, val, val, 1f);
					if(val > 1){val = 1;}
					if(fade_sprites.Count > 0){
						float val2 = fade_sprites[0].color.a+Time.deltaTime*(speed*0.3f);
						if(val2 > 0.3f){
							val2 = 0.3f;
						}
						for(int i = 0; i < fade_sprites.Count; i++){
							fade_sprites[i].color = new Color(1f, 1f, 1f, val2);
						}
					}
					if(feedback){
						feedback.setAlpha(feedback.alpha+Time.deltaTime*(speed*1.2f));
					}
				}
			}else if(inDarkness && !isOn){
				if(sprite.color.r > minColorInDarkness){
					float val = sprite.color.r-Time.deltaTime*(speed*BlockLight.lightSpeed*(1-minColorInDarkness));
					if(val < minColorInDarkness){
						val = minColorInDarkness;
					}
					sprite.color = new Color(val, val, val, 1f);
					
					if(fade_sprites.Count > 0){
						float val2 = fade_sprites[0].color.a-Time.deltaTime*(speed*BlockLight.lightSpeed*(1-minColorInDarkness));
						if(val2 < minColorInDarkness){
							val2 = minColorInDarkness;
						}
						
						for(int i = 0; i < fade_sprites.Count; i++){
							fade_sprites[i].color = new Color(1f, 1f, 1f, val2);
						}
					}
					if(feedback){
						feedback.setAlpha(feedback.alpha-Time.deltaTime*(speed*1.2f));
					}
				}
			}
		}
		
		bool high = highlightinterface.isHighlighted;
		// These switch changes only happen while the stick or gaze input is nonzero.
		if(point.magnitude > 0 || LevelManager.instance.gazePointVec().magnitude > 0){
			if(!isOn && high){
				Vector2 p = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
					// With no active light, this light claims the slot, fires any achievement
					// callback and reopens its collider.
					if(LevelManager.instance.active_block_light == null){
						if(achievement != ""){
							Repin.inst.repin_walk.m_repin_path.doCallback("callback:achievement:" + achievement);
						}
						LevelManager.instance.active_block_light = gameObject;
						bool refresh_active_tiles = false;
							if(light_collider.radius != collider_radius){
								light_collider.radius = collider_radius;
								refresh_active_tiles = static_light.calculateLight();
							}
					}else{
						// Otherwise it reopens its collider, turns off the previous holder and
						// passes itself as the target. A static holder also gets this light's tile
						// list as its skip list.
						if(light_collider.radius != collider_radius){
								light_collider.radius = collider_radius;
								static_light.calculateLight();
							}
						if(LevelManager.instance.active_block_light.GetComponent<BlockLight>() != null){
							LevelManager.instance.active_block_light.GetComponent<BlockLight>().turnOff(gameObject, true);
						}else if(LevelManager.instance.active_block_light != gameObject){
							LevelManager.instance.active_block_light.GetComponent<LightBlockStatic>().turnOff(gameObject, static_light.tile_list);
						}
						LevelManager.instance.active_block_light = gameObject;
					}
					bool in_tile = false;
					if(my_tile_collider != null){
						if(my_tile_collider.OverlapPoint(Repin.inst.onTile.tile_data.position)){
							in_tile = true;
						}
					}
					// When Repin stands inside my_tile_collider, this picks the shortest 1 to 13
					// node path to any of my_tiles, keeping the earlier tile on ties. With no such
					// path it falls back to handleBasic.
					if(my_tiles != null && my_tile_collider != null && in_tile && canGiveClosestTile){
						int size = -1;
						List<SearchNode> pathee = null;
						for(int i = 0; i < my_tiles.Count; i++){
							List<SearchNode> nextpathee = LevelManager.instance.getCurrentLevel().getPathTo(my_tiles[i], true);
							if(nextpathee.Count < 14 && nextpathee.Count > 0){
								if(pathee == null || nextpathee.Count < size){
									pathee = nextpathee;
									size = nextpathee.Count;
								}	
							}
						}
						
						if(pathee != null){
							LevelManager.instance.getCurrentLevel().m_current_path = pathee;
							LevelManager.instance.getCurrentLevel().m_path_index = -1;
							Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
						}else{
							if(Repin.inst.repin_walk.m_repin_path.handleBasic(true, true)){
								Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
							}
						}
					}
					isOn = true;
					// This cancels a pending delayed turn-off, so highlighting again within 0.5
					// seconds keeps the light's state.
					CancelInvoke("turnOffInvoke");
					LevelManager.instance.playSound("light_block_1");
					// The sound is added to the background music list only once.
					if(!LevelManager.instance.m_background_music.Contains("light_block_1")){
						LevelManager.instance.m_background_music.Add("light_block_1");
					}
					if(line){
						line.enabled = true;
					}
			}else if(isOn && !high){
				// isOn drops at once, so the fade starts, but turnOff waits 0.5 seconds and the
				// timer restarts on each loss.
				isOn = false;
				CancelInvoke("turnOffInvoke");
				Invoke("turnOffInvoke", 0.5f);
			}
		}
	}
	
	/// <summary>
	/// Does nothing if the light was lit again. When it overlaps another block, it turns off only
	/// if its instance ID is lower than that block's.
	/// </summary>
	public void turnOffInvoke(){
		if(isOn){return;}
		Block block = LevelManager.instance.overlapOtherBlock(gameObject);
		if(block == null){
			turnOff();
		}else{
			
			if(gameObject.GetInstanceID() < block.GetInstanceID()){
				turnOff();
			}
		}
	}
	
	public void unlockCursor(){
		LevelManager.instance.m_cursor.unlockCursor();
	}
}

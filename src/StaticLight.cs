/*
 * Claims a set of level tiles as lit around this object and keeps that set current. Start
 * registers the light with LevelManager. Update culls the Light component when its box is off
 * camera, cycles cookie textures, and recalculates whenever hasChanged is set. calculateLight
 * releases the previous tiles, gathers new ones from the circle collider or a 3x3 neighbourhood,
 * then enables them and ties them to this object. If Repin stood on a claimed tile before but not
 * after, it makes Repin scared and sends it along a short path toward a nearby light tile.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class StaticLight : MonoBehaviour {
    /// <summary>
    /// Matched by exact string in hasLayer.
    /// </summary>
    public List<string> layers = new List<string>();
    public bool startAsActive = true; 

    public List<Texture> cookie_animations = new List<Texture>();

    /// <summary>
    /// Tiles currently claimed by this light; entries are null-checked before use.
    /// </summary>
    public List<Tile> tile_list = new List<Tile>();

    private CircleCollider2D tile_collider;
    public bool isSprite = false;
    public bool addLightTiles = true;

    /// <summary>
    /// Seconds each cookie texture stays on; 0 switches every frame.
    /// </summary>
    public float animation_time = 0.0f;
    private float current_animation_time = 0.0f;

    [HideInInspector]
    public bool hasChanged = true;

    private int animation_index = 0;

    private Light myLight;
    private BoxCollider2D cullBox;

    public float startTimer = 0.0f;

    private tk2dSprite sprite;

    /// <summary>
    /// With a circle collider, also adds the tiles to LevelManager's lit list and refreshes every
    /// block's lit colour.
    /// </summary>
    public bool isLight = false;

    /// <summary>
    /// Marks blocks on claimed tiles as unable to illuminate.
    /// </summary>
    public bool disableBlock = false;

    void Start()
    {
        tile_collider = GetComponent<CircleCollider2D>();
        LevelManager.instance.m_static_lights.Add(this);
        myLight = GetComponent<Light>();
        cullBox = GetComponent<BoxCollider2D>();
        if(isSprite)
        {
            sprite = GetComponentInParent<tk2dSprite>();
        }

        if (!startAsActive)
        {
            // The light is registered before deactivation; an inactive object gets no Update, so
            // no tiles are calculated until it is re-enabled.
            gameObject.SetActive(false);
        }

		if(cookie_animations.Count > 0)
        	GetComponent<Light>().cookie = cookie_animations[0];

    }

    /// <summary>
    /// Releases claimed tiles by disabling them, detaching them and removing them from the level's
    /// light tiles. Tiles in the skip list keep their state, but the list is cleared either way, so
    /// they are dropped from this light too.
    /// </summary>
    public void deactivate(List<Tile> a_skip_list = null)
    {
        for (int a = 0; a < tile_list.Count; a ++)
        {
            if (tile_list[a] != null)
            {
                if (a_skip_list == null || a_skip_list.Contains(tile_list[a]) == false)
                {
                    tile_list[a].DISABLED = true;
                    tile_list[a].stuckTo = null;

                    LevelManager.instance.getCurrentLevel().m_light_tiles.Remove(tile_list[a]);
                }
            }
        }

        tile_list.Clear();        
    }

    public void startLight()
    {
        if (isSprite)
        {
            sprite.color = LevelManager.spriteColor(sprite);
        }
        else
        {
            GetComponent<Light>().intensity = 2.0f;
        }
    }

    /// <summary>
    /// Uses a scale tween on a new empty GameObject as a timer, calling startLight after startTimer
    /// seconds; that object is left in the scene.
    /// </summary>
    public void startWithTimer()
    {
        GameObject lbs = new GameObject();

        lbs.transform.DOScaleZ(1.0f, startTimer).OnComplete(() =>
        {
            startLight();
        }); ;
    }

    /// <summary>
    /// Tiles are matched by index rather than by reference; null entries in tile_list are skipped.
    /// </summary>
    public bool hasTile(Tile a_tile)
    {
        foreach(Tile t in tile_list)
        {
            if (t != null && t.index == a_tile.index)
                return true;
        }
        return false;
    }

    public bool hasLayer(string a_layer)
    {
        foreach (string s in layers)
        {
            if (a_layer == s) return true;
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the claimed tiles and returns whether any of them has Repin on it.
    /// </summary>
    public bool calculateLight(List<Tile> a_skip_list = null)
    {
        bool has_repin = false;

        bool had_repins = false;

        // Whether Repin was on a claimed tile is read before deactivate clears the list.
        foreach (Tile t in tile_list)
        {
            if (t != null && t.hasRepin)
            {
                had_repins = true;
            }
        }

        deactivate(a_skip_list);

        // Without a collider, the light claims its own tile and its eight neighbours; a tile at
        // (5,5) yields x and y from 4 to 6.
        if (tile_collider == null)
        {
            Tile my_tile = LevelManager.instance.getCurrentLevel().tileFromPosition(new Vector2(transform.position.x, transform.position.y));
            tile_list.Add(my_tile);

            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex() + 1, my_tile.yIndex()));
            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex() + 1, my_tile.yIndex() + 1));
            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex() + 1, my_tile.yIndex() - 1));

            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex(), my_tile.yIndex() + 1));
            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex(), my_tile.yIndex() - 1));

            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex() - 1, my_tile.yIndex()));
            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex() - 1, my_tile.yIndex() + 1));
            tile_list.Add(LevelManager.instance.getCurrentLevel().tileFromIndex(my_tile.xIndex() - 1, my_tile.yIndex() - 1));
        }
        else
        {
            tile_list = LevelManager.instance.getCurrentLevel().tileWithinCollider(tile_collider);
            if (isLight)
            {
                LevelManager.instance.m_lit_tiles.AddRange(tile_list);
                for (int i = 0; i < LevelManager.instance.m_blocks.Count; i ++)
                {
                    LevelManager.instance.m_blocks[i].updateLitColor();
                }
            }
        }

        for (int a = 0; a < tile_list.Count; a++)
        {
            if (tile_list[a] != null)
            {
                if (disableBlock)
                {
                    Block b = LevelManager.instance.blockFromTile(tile_list[a]);
                    if(b != null)
                    {
                        b.canIlluminate = false;
                    }
                }

                if (tile_list[a].hasRepin)
                {
                    has_repin = true;
                }
                // Claiming re-enables the tile and records this light as its owner.
                tile_list[a].DISABLED = false;
                tile_list[a].stuckTo = this.gameObject;

                if (addLightTiles)
                {
                    LevelManager.instance.getCurrentLevel().m_light_tiles.Add(tile_list[a]);
                }
            }
        }

        // Repin has left the light's tiles. In a dark level, an underground waypoint Repin stands
        // on is tried first, then the level's closest light tiles in order.
        if (Repin.inst.scared == false && had_repins == true && has_repin == false)
        {
            Repin.inst.scared = true;

            List<System.Collections.Generic.KeyValuePair<Tile, float>> lt_list = new List<System.Collections.Generic.KeyValuePair<Tile, float>>();

            if (LevelManager.instance.m_dark_level == true)
            {
                if (LevelManager.instance.getCurrentLevel().isUndegroundWP(Repin.inst.onTile))
                {
                    lt_list.Add(new System.Collections.Generic.KeyValuePair<Tile, float>(LevelManager.instance.getCurrentLevel().current_underground_wp, 0.0f));
                }
            }
            
            lt_list.AddRange(LevelManager.instance.getCurrentLevel().closestLightTilesList());

            bool found_walk = false;

            foreach (System.Collections.Generic.KeyValuePair<Tile, float> i in lt_list)
            {
                Tile t = i.Key;

                Repin.inst.scared = true;

                List<SearchNode> sl = LevelManager.instance.getCurrentLevel().getPathTo(t, true);

                // Only a path of 1 to 7 nodes is taken; the first such candidate wins and Repin
                // ends scared and walking, otherwise it ends not scared and idle.
                if (sl.Count > 0 && sl.Count <= 7)
                {
                    found_walk = true;

                    Repin.inst.scared = true;

                    Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.Paused = false;

                    LevelManager.instance.getCurrentLevel().m_current_path = sl;
                    LevelManager.instance.getCurrentLevel().m_path_index = -1;
                    Repin.inst.repin_walk.m_repin_path.setState(RepinWalk.RepinState.traverse);
                    break;
                }
                else
                {
                    Repin.inst.scared = false;
                }
            }

            if (found_walk == false)
            {
                Repin.inst.scared = false;
                Repin.inst.repin_walk.m_repin_path.setIdle();
            }
        }
        else if (has_repin == true && Repin.inst.scared == false && Repin.inst.onTile.DISABLED == false)
        {
            if (Repin.inst.repin_walk.m_repin_animation.currentAnimation() == "RepinScaredIdle")
            {
                Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinScaredIdleEnd", false);
            }
        }

        return has_repin;
    }
	
	void Update () {
        // Culling applies only to non-sprite lights with a BoxCollider2D, toggling the Light only
        // when the camera overlap changes.
        if (isSprite == false && cullBox != null)
        {
            bool overlapOfLight = LevelManager.instance.camera().overlap(cullBox);

            if (overlapOfLight && myLight.enabled == false)
            {
                myLight.enabled = true;
            }
            else if (overlapOfLight == false && myLight.enabled == true)
            {
                Debug.Log("Disable light");
                myLight.enabled = false;
            }
        }

		
		current_animation_time += Time.deltaTime;

		// Cycles through the cookies and wraps: with three textures the index goes 0, 1, 2, 0.
		if(cookie_animations.Count > 0 && current_animation_time >= animation_time)
		{
			animation_index ++;
			if(animation_index == cookie_animations.Count)
			{
				animation_index = 0;
			}

			GetComponent<Light>().cookie = cookie_animations[animation_index];

			current_animation_time = 0.0f;
		}

        // Recalculates once per change and then clears the flag.
        if (hasChanged)
        {
            calculateLight();
            hasChanged = false;
        }
	}
}

/*
 * Builds and queries one playable tile map. Create reads every layer's TileData from
 * tile_data_container, builds a Tile and a SearchNode for each, sorts the tiles into role lists
 * (targets, switches, bridges, ladders, goals), places Repin on a start tile and then wires up
 * grid neighbours, named links and door switches. Later queries search m_tiles by name, position
 * or index, and pathfinding runs a breadth-first distance pass over the SearchNode graph and then
 * backtracks from the target. Much of the state is shared with the Repin.inst and
 * LevelManager.instance singletons: the current layer, Repin's tile, the current path and the door
 * switch interfaces.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Create and most queries read Repin.inst and LevelManager.instance directly, so both singletons
/// must exist before Create runs.
/// </summary>
public class Level {

	public string m_name;
	public string m_current_layer = string.Empty;
	public TileDataContainer tile_data_container;

	/// <summary>
	/// Tiles grouped by the layer name stored in their own TileData, kept in creation order. During
	/// Create, the entry at Count-1 of a layer's list is always the tile just built.
	/// </summary>
	private Dictionary <string, List <Tile>> m_tiles = new Dictionary<string, List<Tile>>();
	private Dictionary <string, List <List<Tile>>> m_tile_lookup = new Dictionary<string, List<List<Tile>>>();
	public tk2dSpriteCollectionData m_sprite_data;

	/// <summary>
	/// Position of the current step inside m_current_path. nextPathTile reads the element after it,
	/// so the starting value -1 makes element 0 the first step.
	/// </summary>
	public int m_path_index = -1;
	/// <summary>
	/// One node per tile, in the same order the tiles were created. This list is the graph that
	/// every path search resets and walks.
	/// </summary>
	public List<SearchNode> m_search_nodes = new List<SearchNode>();
	/// <summary>
	/// Path ordered from the start tile to the target. runInDirection and walkPath set it, and
	/// walkPath(false) sets it to null.
	/// </summary>
	public List<SearchNode> m_current_path;
	/// <summary>
	/// Maps a number to a layer name. tileFromPosition uses key 0 as its default layer, and
	/// closestTileInOtherLayer chooses among these keys.
	/// </summary>
	public Dictionary<int, string> m_layer_index = new Dictionary<int, string>();
	/// <summary>
	/// One grid per layer key, each sized from level_size. getNewTile fills it, and the grid
	/// lookups (getTileAt, tileFromLevelLayer) read from it.
	/// </summary>
	public Dictionary<string, LevelLayer> m_level_layers = new Dictionary<string, LevelLayer>();
	/// <summary>
	/// Largest x and largest y tile index seen in any layer, not a count: tiles indexed 0..9 give x
	/// = 9.
	/// </summary>
	public Vector2 level_size = new Vector2();

	/// <summary>
	/// Tiles joined by addLink with a_block_ladder set. removeLink takes them out again.
	/// </summary>
	public List<Tile> m_block_ladder = new List<Tile>();
	public List<TileLink> m_tile_links = new List<TileLink>();
	/// <summary>
	/// hasPath clears this on both of its outcomes.
	/// </summary>
	public List<Tile> m_skip_tiles = new List<Tile>();
	public List<Tile> goal_tiles = new List<Tile>();
	/// <summary>
	/// Tiles flagged as target, plus goal tiles that unlock a door, gathered by Create.
	/// </summary>
	public List<Tile> m_target_tiles = new List<Tile>();
	/// <summary>
	/// Filled by floodFillLevel during hasPath and consumed by walkPath, which clears it when it
	/// commits a path.
	/// </summary>
	private List<Tile> m_available_targets = new List<Tile>();
	public List<Tile> m_exploration_tiles = new List<Tile>();
	public List<Tile> m_switch_tiles = new List<Tile>();
	public List<Tile> m_light_tiles = new List<Tile>();
	public List<Tile> m_bridge_tiles = new List<Tile>();
	public List<Tile> m_ladder_tiles = new List<Tile>();

	public Tile current_underground_wp;
	/// <summary>
	/// Eleven slots. The goal tile whose name is the seven-character prefix followed by n goes in
	/// slot n-1; slots with no matching tile stay null.
	/// </summary>
	public Tile[] m_underground_waypoint_goals = new Tile[11];
	/// <summary>
	/// -1 before the first waypoint. nextUndergroundWp increments before it reads, so Create's
	/// first call selects slot 0.
	/// </summary>
	public int current_underground_wp_index = -1;

	public List <List<Tile>> m_ladder_chains = new List<List<Tile>>();

	public List<Tile> m_block_tiles = new List<Tile>();
	/// <summary>
	/// getNextBlockTile pre-increments, so -1 makes the first call return m_block_tiles[0].
	/// </summary>
	public int current_block_tile = -1;

	public Tile m_goal_tile;
	public Tile m_start_tile;
	/// <summary>
	/// Copy of the start tile chosen in Create. restartLevel restores m_start_tile from it.
	/// </summary>
	public Tile m_start_tile_safe;
	private tk2dSpriteAnimator m_repin_animation;
	private List<Tile> m_secondary_targets = new List<Tile>();

	/// <summary>
	/// Breadth-first frontier shared by getPathTo and calculateDistance. calculateDistance appends
	/// to it, and getPathTo drains it wave by wave until it is empty.
	/// </summary>
	public List<SearchNode> next_list = new List<SearchNode>();

	/// <summary>
	/// Only stores its arguments; no layers or tiles exist until tile_data_container is assigned
	/// and Create is called.
	/// </summary>
	public Level(string a_name, tk2dSpriteCollectionData a_sprite_data, tk2dSpriteAnimator a_repin_anim)
	{
		m_repin_animation = a_repin_anim;
		m_name = a_name;
		m_sprite_data = a_sprite_data;
	}

	public void addTileToLevelLayer(string a_layer_name, int a_x, int a_y, Tile a_tile)
	{
		// Tiles whose layer has no LevelLayer entry are skipped silently, so they are missing from
		// the grid lookups but still present in m_tiles.
		if(!m_level_layers.ContainsKey(a_layer_name))
			return;

		m_level_layers[a_layer_name].addTile(a_x, a_y, a_tile);
	}

	/// <summary>
	/// Each call advances the shared cursor before indexing. Calling it more times than
	/// m_block_tiles has entries runs past the end of the list.
	/// </summary>
	public Tile getNextBlockTile()
	{
		current_block_tile++;
		return m_block_tiles[current_block_tile];
	}

	/// <summary>
	/// Returns false only when no tile data is assigned; otherwise it always returns true. Later
	/// steps depend on earlier ones: the sizes come before the layers, the tiles before the start
	/// tile, and the start tile before links, because linkTiles resolves repeated names by distance
	/// from Repin's tile.
	/// </summary>
	public bool Create() {


		if(tile_data_container == null)
			return false;

		int l_index = 0;

		// The first pass only measures the grid, because every LevelLayer is built with level_size
		// and must exist before getNewTile inserts tiles into it.
		foreach(List <TileData> l_list in tile_data_container.tile_data_layer_value)
		{
			for(int i = 0; i < l_list.Count; i++)
			{
				if(l_list[i].tile_index.x > level_size.x)
					level_size.x = l_list[i].tile_index.x;

				if(l_list[i].tile_index.y > level_size.y)
					level_size.y = l_list[i].tile_index.y;
			}
		}

		foreach(string l_key in tile_data_container.tile_data_layer_keys)
		{
			// Dictionary.Add throws if tile_data_layer_keys holds the same key twice.
			m_level_layers.Add(l_key, new LevelLayer(l_key, level_size));
		}

		foreach(List <TileData> l_list in tile_data_container.tile_data_layer_value)
		{
			for(int i = 0; i < l_list.Count; i++)
			{
				// The m_tiles key comes from each tile's own layer field, so a layer gets created
				// here even if it was not listed in tile_data_layer_keys.
				if(!m_tiles.ContainsKey(l_list[i].layer))
				{
					Debug.Log("Creating layer " + l_list[i].layer);
					m_tiles[l_list[i].layer] = new List<Tile>();
				}

				// l_index counts across all layers, which gives every Tile a level-wide unique
				// index. tileFromIndex(int), isTarget and the role lists all compare tiles by this
				// index.
				m_tiles[l_list[i].layer].Add(getNewTile(l_list[i], l_index, m_sprite_data));

				if(l_list[i].hasObject())
				{
					// Plain targets and door-unlocking goals both become targets, but only plain
					// targets have their object hidden at load.
					if(l_list[i].target || (l_list[i].goal && l_list[i].unlockDoor.Length > 0))
					{
						Debug.Log("Adding target " + l_list[i].tile_index);
						m_target_tiles.Add(m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1]);

						if(l_list[i].target)
							m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1].showObject(false);
					}
				}	

				if(l_list[i].item.Length > 0)
				{
					m_secondary_targets.Add(m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1]);
				}

				if(l_list[i].unlockDoor.Length > 0)
				{
					m_switch_tiles.Add(m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1]);
				}

				if(l_list[i].explorable())
				{
					m_exploration_tiles.Add(m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1]);
				}

				if(l_list[i].bridge)
				{
					m_bridge_tiles.Add(m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1]);
				}

				if(l_list[i].ladder)
				{
					m_ladder_tiles.Add(m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1]);
				}

				// All goals go into goal_tiles. A goal that also unlocks a door becomes
				// m_goal_tile, and when several do, the last one read wins.
				if(l_list[i].goal)
				{
					Debug.Log("Adding goal tile");
					if(l_list[i].unlockDoor.Length > 0)
						m_goal_tile = m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1];

					goal_tiles.Add(m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count-1]);
				}

				// The saved door name chooses which start tile is used. When nothing is saved,
				// "start" is written back and used, so the next load finds a value.
				string l_door_name = Save.GetString("door", string.Empty);
				if(l_door_name == string.Empty)
				{
					Save.SetString("door", "start");
					l_door_name = "start";
				}

				// The null check means only the first start tile whose name matches the door is
				// taken; later matches are ignored.
				if(m_start_tile == null && l_list[i].start && l_list[i].name == l_door_name)
				{
					m_start_tile = m_tiles[l_list[i].layer][m_tiles[l_list[i].layer].Count - 1];
					m_start_tile_safe = m_start_tile;
					// Repin's tile, target and last target all point at the start tile, and the
					// current layer switches to the start tile's layer.
					Repin.inst.onTile = m_start_tile;
					LevelManager.instance.getCurrentLevel().setHasRepinTile(m_start_tile);
					if(m_repin_animation != null)
						m_repin_animation.transform.position = new Vector3(m_start_tile.tile_data.position.x, m_start_tile.tile_data.position.y, m_start_tile.z_value - 0.0002f);
					Repin.inst.last_target = m_start_tile;
					Repin.inst.target = m_start_tile;
					m_current_layer = m_start_tile.tile_data.layer;
					LevelManager.instance.setFlippedLevel(m_start_tile);
				}

				l_index++;

			}
		}

		// A loaded save always overrides the door-based start: the saved Repin tile index is
		// looked up through the current level. With no save and no door match, the first start
		// tile found in any layer is used.
		if(m_start_tile == null || SaveManager.INST.loaded)
		{

			if(SaveManager.INST.loaded)
			{
				m_start_tile = LevelManager.instance.getCurrentLevel().tileFromIndex(SaveManager.INST.repinTileIndex);
			}
			else
			{
				m_start_tile = getFirstStartTile();
			}
			Repin.inst.last_target = m_start_tile;
			Repin.inst.onTile = m_start_tile;
			m_current_layer = m_start_tile.tile_data.layer;
			Repin.inst.target = m_start_tile;
			// The safe copy is updated here too, so restartLevel returns to this fallback or saved
			// tile.
			m_start_tile_safe = m_start_tile;

			if(m_repin_animation == null)
				Debug.Log("no repin");
			else
				m_repin_animation.transform.position = new Vector3(m_start_tile.tile_data.position.x, m_start_tile.tile_data.position.y + 32f, m_start_tile.z_value - 0.0002f);
		}

		// Dark levels collect goal tiles whose name contains the sub-goal prefix into the waypoint
		// slots.
		if(LevelManager.instance.m_dark_level)
		{
			//Find the underground waypoints
			foreach(Tile l_tile in goal_tiles)
			{
				if(l_tile.tile_data.name.Contains("subGoal"))
				{
					int l_wp_index;
					string l_index_string = l_tile.tile_data.name;
					// Drops the first seven characters and parses the rest. For example,
					// "subGoal3" leaves "3", which goes into slot 2.
					int.TryParse(l_index_string.Remove(0, 7), out l_wp_index);
					m_underground_waypoint_goals[l_wp_index-1] = l_tile;
				}
			}
			// Selects slot 0. current_underground_wp is still null at this point, so no goal tiles
			// are disabled.
			nextUndergroundWp();
		}

		// The grid neighbours have to exist before linkTiles adds cross-links and before any path
		// search runs.
		setSearchTimesNeighbour();

		linkTiles();
		foreach(SearchNode l_node in m_search_nodes)
		{
			if(l_node.x == 26 && l_node.y == 12)
			{

				Debug.Log("dsdsd");
			}
		}

		linkGates();

		// With several goals, each one's path length from the start is measured with disabled
		// tiles ignored. The shortest non-empty path wins, and on a tie the earlier goal in
		// goal_tiles is kept.
		if(goal_tiles.Count > 1)
		{
			Debug.Log("More then 1 goal");

			Tile l_closest_tile = null;
			int l_length = -1;
			for(int l_goal_indx = 0; l_goal_indx < goal_tiles.Count; l_goal_indx++)
			{
				List<SearchNode> l_path = getPathTo(goal_tiles[l_goal_indx], false);
				if((l_closest_tile == null && l_path.Count > 0) || (l_path.Count > 0 && l_path.Count < l_length))
				{
					l_closest_tile = goal_tiles[l_goal_indx];
					l_length = l_path.Count;
				}
			}

		}

		return true;
	}

	/// <summary>
	/// Creates the tile and its paired SearchNode, links them in both directions, appends the node
	/// to m_search_nodes and places the tile in its layer grid.
	/// </summary>
	public Tile getNewTile(TileData a_data, int a_index, tk2dSpriteCollectionData a_sprite_data)
	{
		Tile l_tile = new Tile(a_index, a_data, a_sprite_data);
		SearchNode l_new_node = new SearchNode();
		l_new_node.x = (int)a_data.tile_index.x;
		l_new_node.y = (int)a_data.tile_index.y;
		l_new_node.visited = false;
		l_new_node.owner = l_tile;
		l_tile.search_node = l_new_node;
		// The id is 1-based and equals the node's position in m_search_nodes plus one.
		l_new_node.id = m_search_nodes.Count + 1;
		m_search_nodes.Add(l_new_node);

		addTileToLevelLayer(l_tile.tile_data.layer, (int)l_tile.tile_data.tile_index.x, (int)l_tile.tile_data.tile_index.y, l_tile);

		return l_tile;
	}

	/// <summary>
	/// Steps back from the current waypoint until it reaches a slot whose tile name equals
	/// a_new_wp, then re-enables the goal flag on every tile with that name. It returns null as
	/// soon as the index reaches 0, so slot 0 is never returned from here.
	/// </summary>
	public Tile prevUndergroundWp(string a_new_wp)
	{
		current_underground_wp_index--;

		if(current_underground_wp_index == 0)
			return null;

		current_underground_wp = m_underground_waypoint_goals[current_underground_wp_index];

		while(current_underground_wp.tile_data.name != a_new_wp)
		{
			current_underground_wp_index--;
			current_underground_wp = m_underground_waypoint_goals[current_underground_wp_index];
		}

		if(current_underground_wp != null)
		{
			enableGoalTiles(current_underground_wp.tile_data.name);
		}

		return current_underground_wp;
	}

	/// <summary>
	/// Clears the goal flag on tiles named like the current waypoint, then advances. Past slot 10
	/// it returns null, and current_underground_wp keeps its old value even though its goal tiles
	/// were already cleared.
	/// </summary>
	public Tile nextUndergroundWp()
	{
		current_underground_wp_index++;
		if(current_underground_wp != null)
			disableGoalTiles(current_underground_wp.tile_data.name);

		if(current_underground_wp_index == m_underground_waypoint_goals.Length)
			return null;

		current_underground_wp = m_underground_waypoint_goals[current_underground_wp_index];

		return current_underground_wp;
	}

	/// <summary>
	/// Matches by Tile.index against every non-null waypoint slot.
	/// </summary>
	public bool isUndegroundWP(Tile a_tile)
	{
		foreach(Tile l_tile in m_underground_waypoint_goals)
		{
			if(l_tile != null)
			{
				if(l_tile.index == a_tile.index)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Builds the neighbour graph by comparing every node with every other node, which is O(n²) in
	/// the tile count. Each neighbour must be on the same layer and one step away in one of the
	/// four directions.
	/// </summary>
	public void setSearchTimesNeighbour()
	{
		for(int l_node_index = 0; l_node_index < m_search_nodes.Count; l_node_index++)
		{
			SearchNode l_node = m_search_nodes[l_node_index];
			

			// Paired by position with the y array: index 0 is up (y+1), 1 is down (y-1), 2 is
			// right (x+1) and 3 is left (x-1). The up/down/right/left fields below depend on this
			// order.
			int[] l_x_indexes = new int[] {l_node.x, l_node.x, l_node.x + 1, l_node.x -1};
			int[] l_y_indexes = new int[] {l_node.y + 1, l_node.y - 1, l_node.y, l_node.y};


			if(l_node.owner.tile_data.name == "r4l2c")
			{
				Debug.Log("SD");
			}

			// A plain block (one with no graphics override and not upper) gets no neighbours at
			// all, so the search never leaves it.
			if(l_node.owner.tile_data.block && l_node.owner.tile_data.objectGraphicsOverride.Length == 0 && !l_node.owner.tile_data.upper)
				continue;

			for(int l_result_index = 0; l_result_index < m_search_nodes.Count; l_result_index++)
			{
				SearchNode l_result_node = m_search_nodes[l_result_index];
				for(int l_index_check = 0; l_index_check < l_x_indexes.Length; l_index_check++)
				{
					//Is node with indexes we check for and same layer
					if(l_x_indexes[l_index_check] == l_result_node.x && l_y_indexes[l_index_check] == l_result_node.y && l_result_node.owner.tile_data.layer == l_node.owner.tile_data.layer)
					{
						//Is not a ladder or is the top or bottom of a ladder
						if(!l_result_node.owner.tile_data.ladder || (l_result_node.owner.tile_data.ladder && (l_result_node.owner.tile_data.message.Contains("bottomLadder") || l_result_node.owner.tile_data.message.Contains("topLadder"))))
						{
							// Block tiles are accepted only when they have a graphics override or
							// are upper. This is the same test used in cleanLinkedOnlyTiles.
							if(!l_result_node.owner.tile_data.block || (l_result_node.owner.tile_data.block && (l_result_node.owner.tile_data.objectGraphicsOverride.Length > 0 || l_result_node.owner.tile_data.upper)))
							{

								l_node.addToNeighbours(l_result_node);

								// Stores the neighbour's position in m_neighbours for each
								// direction, taken as the list's last index right after the add.
								if(l_index_check == 0)
									l_node.up = l_node.m_neighbours.Count - 1;
								else if(l_index_check == 1)
									l_node.down = l_node.m_neighbours.Count - 1;
								else if(l_index_check == 2)
									l_node.right = l_node.m_neighbours.Count - 1;
								else if(l_index_check == 3)
									l_node.left = l_node.m_neighbours.Count - 1;

							}
						}
					}

				}
			}
		}
	}

	/// <summary>
	/// A bridge tile's name holds its reach as a number. With name "96" and a_position 50 units
	/// away, the tile is within reach and gets flagged. Returns null rather than an empty list when
	/// no tile matches.
	/// </summary>
	public List<Tile> setBridgeTilesDisabled(bool a_value, Vector2 a_position)
	{
		List<Tile> l_ret = null;
		
		for(int l_tile_index = 0; l_tile_index < m_bridge_tiles.Count; l_tile_index++)
		{
			float l_distance= Vector2.Distance(a_position, m_bridge_tiles[l_tile_index].tile_data.position);

			float l_reach;
			// Names that are empty or not numeric are skipped.
			if(m_bridge_tiles[l_tile_index].tile_data.name.Length > 0 && float.TryParse(m_bridge_tiles[l_tile_index].tile_data.name, out l_reach) && l_distance <= l_reach)
			{
				m_bridge_tiles[l_tile_index].DISABLED = a_value;
				if(l_ret == null)
					l_ret = new List<Tile>();

				l_ret.Add(m_bridge_tiles[l_tile_index]);
			}

		}

		return l_ret;
	}

	/// <summary>
	/// Matches by Tile.index only.
	/// </summary>
	public bool isLightTile(Tile a_tile)
	{
		for(int l_tile_index = 0; l_tile_index < m_light_tiles.Count; l_tile_index++)
		{
			if(m_light_tiles[l_tile_index].index == a_tile.index)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Searches every layer using world positions. On equal distance the first tile found is kept;
	/// returns null when no tile has the name.
	/// </summary>
	public Tile closestTileWithName(Vector2 a_position, string a_name)
	{
		Tile l_closest_tile = null;
		float l_closest_distance = -1;

		foreach(string l_layer in m_tiles.Keys)
		{
			for(int l_index = 0; l_index < m_tiles[l_layer].Count; l_index++)
			{
				Tile l_tile = m_tiles[l_layer][l_index];
				float l_distance = Vector2.Distance((a_position), l_tile.tile_data.position);

				if(l_tile.tile_data.name == a_name)
				{
					if(l_closest_tile == null || l_distance < l_closest_distance)
					{
						l_closest_tile = l_tile;
						l_closest_distance = l_distance;
					}
				}
			}
		}

		return l_closest_tile;
	}

	/// <summary>
	/// Considers only tiles in a_layer that are not DISABLED. a_layer must be a key of m_tiles, or
	/// the indexer throws.
	/// </summary>
	public Tile closestAvailableTile(Vector2 a_position, string a_layer)
	{
		Tile l_closest_tile = null;
		float l_closest_distance = -1;
		for(int l_tile_index = 0; l_tile_index < m_tiles[a_layer].Count; l_tile_index++)
		{
			Tile l_tile = m_tiles[a_layer][l_tile_index];
			float l_distance = Vector2.Distance((a_position), l_tile.tile_data.position);

			if(!l_tile.DISABLED)
			{
				if(l_closest_tile == null || l_distance < l_closest_distance)
				{
					l_closest_tile = l_tile;
					l_closest_distance = l_distance;
				}
			}
		}


		return l_closest_tile;
	}

	/// <summary>
	/// Returns the first bridge tile in list order whose parsed reach covers a_position and that
	/// still has its bridge flag, not the nearest one.
	/// </summary>
	public Tile bridgeTileWithinReach(Vector2 a_position, bool a_include_train_tiles = true)
	{
		for(int l_tile_index = 0; l_tile_index < m_bridge_tiles.Count; l_tile_index++)
		{
			float l_distance_from_repin = 0;

			if(!float.TryParse(m_bridge_tiles[l_tile_index].tile_data.name, out l_distance_from_repin))
				continue;

			float l_distance = Vector2.Distance((a_position), m_bridge_tiles[l_tile_index].tile_data.position);

			if(l_distance <= l_distance_from_repin && m_bridge_tiles[l_tile_index].tile_data.bridge)
			{
				return m_bridge_tiles[l_tile_index];
			}

		}


		return null;
	}

	/// <summary>
	/// Nearest tile in one layer by world distance. An empty a_layer falls back to the layer mapped
	/// from index 0.
	/// </summary>
	public Tile tileFromPosition(Vector2 a_position, string a_layer = "")
	{
		Tile ret = null;
		float ret_distance = -1;

		string l_layer = a_layer == string.Empty ? m_layer_index[0] : a_layer;

		for(int i = 0; i < m_tiles[l_layer].Count; i++)
		{
			float dist_x = m_tiles[l_layer][i].tile_data.position.x - a_position.x;
			float dist_y = m_tiles[l_layer][i].tile_data.position.y - a_position.y;

			float unity_distance = Mathf.Sqrt(dist_x * dist_x + dist_y * dist_y);

			if(ret == null || unity_distance < ret_distance)
			{
				ret = m_tiles[l_layer][i];
				ret_distance = unity_distance;
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns false for non-goals and for goals that have both a link and an unlockDoor; every
	/// other goal counts as a sub-goal.
	/// </summary>
	public bool isSubGoal(Tile a_tile)
	{
		if(!a_tile.tile_data.goal || ((a_tile.tile_data.goal && a_tile.tile_data.link.Length > 0) && a_tile.tile_data.unlockDoor.Length > 0))
			return false;

		return true;
	}

	/// <summary>
	/// Restores the goal flag on goal_tiles entries that do not unlock a door. goal_tiles was built
	/// once in Create, so it still holds tiles whose flag was cleared since then.
	/// </summary>
	public void resetSubGoals()
	{
		foreach(Tile l_tile in goal_tiles)
		{
			if(l_tile.tile_data.unlockDoor.Length == 0)
			{
				l_tile.tile_data.goal = true;
			}
		}
	}

	/// <summary>
	/// Exact name match across all layers; it clears the flag on every tile with that name.
	/// </summary>
	public void disableGoalTiles(string a_name)
	{
		List<Tile> l_tiles = tilesFromName(a_name, false);

		for(int l_tile_index = 0; l_tile_index < l_tiles.Count; l_tile_index++)
			l_tiles[l_tile_index].tile_data.goal = false;
	}

	public void enableGoalTiles(string a_name)
	{
		List<Tile> l_tiles = tilesFromName(a_name, false);

		for(int l_tile_index = 0; l_tile_index < l_tiles.Count; l_tile_index++)
			l_tiles[l_tile_index].tile_data.goal = true;
	}

	/// <summary>
	/// First collects the affected tiles, then applies a change to each. The returned list holds
	/// every tile that was affected.
	/// </summary>
	public List<Tile> disableTiles(Lamp a_lamp, float a_x, float a_y, float a_distance, bool a_disable, string a_type, bool a_disable_message, bool a_can_scare)
	{
		List<Tile> l_tiles = new List<Tile>();

		foreach(string l_layer in m_tiles.Keys)
		{
			foreach(Tile l_tile in m_tiles[l_layer])
			{
				float dist_x = l_tile.tile_data.position.x - a_x;
				float dist_y = l_tile.tile_data.position.y - a_y;
				float unity_distance = Mathf.Sqrt(dist_x * dist_x + dist_y * dist_y);
				
				// The distance test is strict, and ladder tiles are never affected. A non-empty
				// a_type further restricts the tiles to those with exactly that name.
				if(unity_distance < a_distance)
				{
					if(!l_tile.tile_data.ladder)
					{
						if(a_type == string.Empty)
						{
							l_tiles.Add(l_tile);
						}
						else
						{
							if(l_tile.tile_data.name == a_type)
							{
								l_tiles.Add(l_tile);
							}
						}
					}
				}
			}
		}

		for(int l_tile_index = 0; l_tile_index < l_tiles.Count; l_tile_index++)
		{
			// With a lamp, any affected tile holding Repin scares him. With no lamp, such a tile
			// calms him again; both cases apply only when a_can_scare is set.
			if(a_lamp != null && l_tiles[l_tile_index].hasRepin && a_can_scare)
			{

				Repin.inst.scared = true;
			}

			if(a_lamp == null && l_tiles[l_tile_index].hasRepin && a_can_scare)
			{
				if(Repin.inst.scared)
				{
					Repin.inst.scared = false;
				}

			}

			// Either toggles the tile's disabled state (together with its lamp reference and
			// marker) or only hides and resets the tile's message, depending on a_disable_message.
			if(!a_disable_message)
			{
				l_tiles[l_tile_index].disabledByLamp = a_lamp;
				l_tiles[l_tile_index].DISABLED = a_disable;
				l_tiles[l_tile_index].setMarked(a_disable);
			}
			else
			{
				if(a_disable)
					l_tiles[l_tile_index].disableMessage(-1);
				else
					l_tiles[l_tile_index].resetMessage();
			}
		}

		return l_tiles;
	}

	public string currentLayer()
	{
		return m_current_layer;
	}

	/// <summary>
	/// Finds the tile whose object sprite is the given GameObject; returns null when none matches.
	/// </summary>
	public Tile getOwnerTile(GameObject a_game_object)
	{
		// For every layer in game
		foreach(string l_key in m_tiles.Keys)
		{
			// For every tile in the given layer
			foreach(Tile l_tile in m_tiles[l_key])
			{
				// This only checks against tiles that have a pickup
				if(l_tile.objectSprite() != null && l_tile.objectSprite().gameObject == a_game_object)
				{
					return l_tile;
				}
			}
		}

		return null;
	}



	/// <summary>
	/// Builds m_current_path by stepping from a_start_tile in one direction, following named links
	/// where a tile has one. It stops early when no tile is found at the next step.
	/// </summary>
	public bool runInDirection(string a_direction, int a_length, Tile a_start_tile)
	{
		Debug.Log("Run in direction " + a_direction + " from tile " + a_start_tile.tile_data.tile_index);

		// Any direction other than right, down or left means up, which is (0, 1).
		Vector2 l_indexes = new Vector2(0, 1);

		if(a_direction == "right")
			l_indexes.Set(1, 0);
		else if(a_direction == "down")
			l_indexes.Set(0, -1);
		else if(a_direction == "left")
			l_indexes.Set(-1, 0);

		List<SearchNode> l_list = new List<SearchNode>();
		SearchNode l_node = a_start_tile.search_node;
			l_list.Add(l_node);

		int l_index = 0;
		while(l_index < a_length)
		{
			Tile l_tiles;
			Tile l_run_tile = l_list[l_list.Count-1].owner;

			//Should move towards tile
			if(l_run_tile.tile_data.link.Length == 0 || (l_list.Count > 1 && l_run_tile.tile_data.link == l_list[l_list.Count-2].owner.tile_data.name))
			{
				l_tiles = getTileAt((int)l_run_tile.tile_data.tile_index.x + (int)l_indexes.x, (int)l_run_tile.tile_data.tile_index.y + (int)l_indexes.y);
			}
			else
			{
				l_tiles = tileFromName(l_run_tile.tile_data.link, string.Empty);
			}

			if(l_tiles != null)
			{
				SearchNode l_search_node = l_tiles.search_node;

				// Lamp-disabled tiles are added to the path but do not count toward a_length, so
				// the path can hold more than a_length + 1 nodes.
				if(l_tiles.disabledByLamp == null)
					l_index++;

				l_list.Add(l_search_node);
			}
			else
			{
				break;
			}
		}

		if(l_list.Count < 1)
		{
			Debug.Log("Cant run");
	
			return false;
		}
		
		Debug.Log("Found " + l_list.Count + " tiles to run");

		// Replaces the current path but leaves m_path_index as it was.
		m_current_path = l_list;

		return true;
	}

	public void addTileLink(int a_tile, int b_tile)
	{
		TileLink l_link = new TileLink(a_tile, b_tile);
		m_tile_links.Add(l_link);
	}

	/// <summary>
	/// Optionally moves the current layer to the new tile's layer; m_start_tile_safe is not
	/// changed.
	/// </summary>
	public void setStartTile(Tile a_tile, bool a_change_layer = true)
	{
		if(a_change_layer)
			m_current_layer = a_tile.tile_data.layer;
		m_start_tile = a_tile;
	}

	/// <summary>
	/// Expects m_current_path to be set; returns null once the index passes the path's end.
	/// </summary>
	public Tile nextPathTile()
	{
		int l_next_index = m_path_index+1;
		if(l_next_index < m_current_path.Count)
		{
			return m_current_path[l_next_index].owner;
		}

		return null;
	}

	/// <summary>
	/// Returns 100000000 when no tile has the given name.
	/// </summary>
	public float distanceToClosestType(Transform a_my_transform, string a_type)
	{
		float ret_distance = 100000000;

		foreach(string l_layer in m_tiles.Keys)
		{
			foreach(Tile l_tile in m_tiles[l_layer])
			{
				float dist_x = l_tile.tile_data.position.x - a_my_transform.position.x;
				float dist_y = l_tile.tile_data.position.y - a_my_transform.position.y;
				
				float unity_distance = Mathf.Sqrt(dist_x * dist_x + dist_y * dist_y);
				
				if(unity_distance < ret_distance && l_tile.tile_data.name == a_type)
				{
					ret_distance = unity_distance;
				}
			}
		}

		return ret_distance;
	}

	/// <summary>
	/// Gives Repin the tile itself plus its eight surrounding grid cells, looked up across all
	/// layers. An entry is null where no layer has a tile at that cell.
	/// </summary>
	public void activateTarget(Tile a_tile)
	{
		List<Tile> l_tiles = new List<Tile>();
		l_tiles.Add(a_tile);
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x + 1, (int)a_tile.tile_data.tile_index.y - 1));
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x + 1, (int)a_tile.tile_data.tile_index.y));
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x + 1, (int)a_tile.tile_data.tile_index.y + 1));
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x, (int)a_tile.tile_data.tile_index.y - 1));
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x, (int)a_tile.tile_data.tile_index.y + 1));
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x - 1, (int)a_tile.tile_data.tile_index.y - 1));
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x - 1, (int)a_tile.tile_data.tile_index.y));
		l_tiles.Add(tileFromIndex((int)a_tile.tile_data.tile_index.x - 1, (int)a_tile.tile_data.tile_index.y + 1));
		Repin.inst.target_tiles = l_tiles;
	}

	/// <summary>
	/// Debug output for the tiles in one layer that have links; a_layer must be a key of m_tiles.
	/// </summary>
	public void printLinkedTilesInLayer(string a_layer)
	{
		Debug.Log("PRINT LINKED TILES IN LAYER " + a_layer);
		for(int l_tile_index = 0; l_tile_index < m_tiles[a_layer].Count; l_tile_index++)
		{
			if(m_tiles[a_layer][l_tile_index].hasLinkedtiles())
			{
				m_tiles[a_layer][l_tile_index].printLinkedTiles();
			}
		}
	}

	/// <summary>
	/// Logs every tile name in any layer that contains a_string.
	/// </summary>
	public void printLinkedTilesContainng(string a_string)
	{
		Debug.Log("PRINT LINKED TILES CONTAINING " + a_string);

		foreach(string l_layer in m_tiles.Keys)
		{
			foreach(Tile l_tile in m_tiles[l_layer])
			{
				if(l_tile.tile_data.name.Contains(a_string))
				{
					Debug.Log(l_tile.tile_data.name);
				}
			}
		}

		Debug.Log("END PRINT LINKED TILES CONTAINING " + a_string);
	}

	/// <summary>
	/// With "switch", adds unvisited single-linked door switches, except the door Repin knocked.
	/// With "target", adds targets that Repin is not standing on.
	/// </summary>
	public void explorableTiles(List<Tile> a_list, string a_type)
	{
		foreach(Tile l_tile in m_exploration_tiles)
		{

			if(a_type == "switch" && l_tile.tile_data.unlockDoor.Length > 0 && l_tile.tile_data.single_linked && !l_tile.visited)
			{
				if(Repin.inst.knockedDoor == null || (Repin.inst.knockedDoor.index != l_tile.index))
					a_list.Add(l_tile);
			}
			else if(a_type == "target" && l_tile.tile_data.target && !l_tile.hasRepin)
			{
				a_list.Add(l_tile);
			}
		}
	}

	/// <summary>
	/// Filters m_target_tiles by type: closed gate doors, unoccupied targets, or tiles still
	/// flagged as goals.
	/// </summary>
	public void targetTiles(List<Tile> a_list, string a_type)
	{
		foreach(Tile l_tile in m_target_tiles)
		{
			if(a_type == "door" && l_tile.tile_data.gate_door && !l_tile.gate_open)
			{
				a_list.Add(l_tile);
			}
			else if(a_type == "target" && l_tile.tile_data.target && !l_tile.hasRepin)
			{
				a_list.Add(l_tile);
			}
			else if(a_type == "goal" && l_tile.tile_data.goal)
			{
				a_list.Add(l_tile);
			}
		}
	}

	/// <summary>
	/// Every tile marked as a ladder top starts a chain. The chain follows each tile's link name
	/// until it reaches a tile marked as a ladder bottom or a name that resolves to nothing.
	/// </summary>
	public void linkLadderChains()
	{
		for(int l_ladder_tile_index = 0; l_ladder_tile_index < m_ladder_tiles.Count; l_ladder_tile_index++)
		{
			if(m_ladder_tiles[l_ladder_tile_index].tile_data.message.Contains("topLadder"))
			{
				Debug.Log("Adding new chain beginning with " + m_ladder_tiles[l_ladder_tile_index].tile_data.name);
				bool l_finished = false;

				List<Tile> l_ladder_chain = new List<Tile>();
				l_ladder_chain.Add(m_ladder_tiles[l_ladder_tile_index]);

				while(!l_finished)
				{
					Tile l_link_tile = tileFromName(l_ladder_chain[l_ladder_chain.Count-1].tile_data.link, string.Empty);

					if(l_link_tile != null)
					{
						Debug.Log("Adding chain " + l_link_tile.tile_data.name);
						l_ladder_chain.Add(l_link_tile);
						if(l_link_tile.tile_data.message.Contains("bottomLadder"))
						{
							Debug.Log("Finished chain");
								Debug.Log("");
							l_finished = true;
						}
					}
					else
					{
						Debug.Log("Finished chain");
							Debug.Log("");
						l_finished = true;
					}
				}

				m_ladder_chains.Add(l_ladder_chain);
			}
		}
	}

	/// <summary>
	/// Takes the first start tile in dictionary enumeration order over the layers.
	/// </summary>
	public Tile getFirstStartTile()
	{
		foreach(string l_layer in m_tiles.Keys)
		{
			foreach(Tile l_tile in m_tiles[l_layer])
			{
				if(l_tile.tile_data.start)
				{
					return l_tile;
				}
			}
		}

		return null;
	}

	public Tile getStartTile()
	{
		return m_start_tile;
	}

	/// <summary>
	/// The count includes both ends, so a neighbour one step away gives 2 and an unreachable tile
	/// gives 0.
	/// </summary>
	public int lengthToTile(Tile a_tile, bool a_direct_path = true, Tile a_start_tile = null)
	{
		List <SearchNode> l_list = getPathTo(a_tile, a_direct_path, a_start_tile);
		return l_list.Count;
	}

	public Tile getTileAt(float a_x, float a_y)
	{
		return getTileAt((int)a_x, (int)a_y);
	}

	/// <summary>
	/// Looks up the grid of the current layer only; returns null when that layer has no LevelLayer.
	/// </summary>
	public Tile getTileAt(int a_x, int a_y)
	{
		if(!m_level_layers.ContainsKey(m_current_layer))
			return null;

		return m_level_layers[m_current_layer].tileAt(a_x, a_y);
	}

	/// <summary>
	/// Sorts ascending by the stored distance.
	/// </summary>
	static int compareTileDistance(KeyValuePair<Tile, float> a, KeyValuePair<Tile, float> b)
	{
		return a.Value.CompareTo(b.Value);
	}

	/// <summary>
	/// All enabled tiles in every layer, paired with their grid-index distance to Repin's tile and
	/// sorted nearest first. List.Sort is unstable, so tiles at equal distance can come out in any
	/// order.
	/// </summary>
	public List<KeyValuePair<Tile, float>> closestLightTilesList()
	{
		List<KeyValuePair<Tile, float>> l_ret_list = new List<KeyValuePair<Tile, float>>();

		foreach(string l_key in m_tiles.Keys)
		{
			for(int l_tile_index = 0; l_tile_index < m_tiles[l_key].Count; l_tile_index++)
			{
				Tile l_tile =  m_tiles[l_key][l_tile_index];
				if(!l_tile.DISABLED)
				{

					float dist_distance = Vector2.Distance(l_tile.tile_data.tile_index, getRepinTile().tile_data.tile_index);
					
					l_ret_list.Add(new KeyValuePair<Tile, float>(l_tile, dist_distance));
				}
			}
		}

		l_ret_list.Sort(compareTileDistance);

		return l_ret_list;
	}


	/// <summary>
	/// Same distance measure as closestLightTilesList, but keeps only the first tile found at the
	/// minimum distance.
	/// </summary>
	public Tile closestLightTile()
	{
		Tile closest_tile = null;
		float closest_distance = -1;

		// For every layer in game
		foreach(string l_key in m_tiles.Keys)
		{
			// For every tile in the current layer
			for(int l_tile_index = 0; l_tile_index < m_tiles[l_key].Count; l_tile_index++)
			{
				Tile l_tile =  m_tiles[l_key][l_tile_index];
				if(!l_tile.DISABLED)
				{
					float dist_distance = Vector2.Distance(l_tile.tile_data.tile_index, getRepinTile().tile_data.tile_index);


					if(dist_distance < closest_distance || closest_distance == -1)
					{

						
						closest_distance = dist_distance;
						closest_tile = l_tile;
					}
				}
			}
		}

		return closest_tile;
	}

	/// <summary>
	/// Among the layers ranked below a_layer by LevelManager that have a tile at (a_x, a_y), picks
	/// the highest key of m_layer_index and fetches the tile there. Returns null when no lower
	/// layer has a tile at that cell.
	/// </summary>
	public Tile closestTileInOtherLayer(int a_x, int a_y, string a_layer)
	{
		int l_start_layer = LevelManager.instance.layerIndexFromString(a_layer);

		List<int> l_layer_indexes = new List<int>();
		foreach(int l_layer in m_layer_index.Keys)
		{
			//Find layers lower than the start layer that have a tile at the position
			if(LevelManager.instance.layerIndexFromString(m_layer_index[l_layer]) < l_start_layer)
			{
				if(getTileAt(a_x, a_y, m_layer_index[l_layer]) != null)
				{
					l_layer_indexes.Add(l_layer);
				}
			}

		}

		int l_closest = -1;
		foreach(int l_value in l_layer_indexes)
		{
			if(l_value > l_closest)
				l_closest = l_value;
		}

		if(l_closest == -1)
			return null;

		return getTileAt(a_x, a_y, LevelManager.instance.layerStringFromIndex(l_closest));
	}

	/// <summary>
	/// Linear scan of m_tiles rather than the LevelLayer grid; an empty or unknown layer gives
	/// null.
	/// </summary>
	public Tile getTileAt(int a_x, int a_y, string a_layer)
	{
		if(a_layer.Length == 0 || !m_tiles.ContainsKey(a_layer))
		{
			return null;
		}

		for(int i = 0; i < m_tiles[a_layer].Count; i++)
		{
			if(m_tiles[a_layer][i].tile_data.tile_index.x == a_x && m_tiles[a_layer][i].tile_data.tile_index.y == a_y)
				return m_tiles[a_layer][i];
		}

		return  null;
	}

	/// <summary>
	/// Flood-fills from m_start_tile. With a_target it answers whether that tile is reachable;
	/// without one it gathers every reachable target into m_available_targets for walkPath.
	/// </summary>
	public bool hasPath(Tile a_target = null)
	{
		List<Tile> l_stepped_tiles = new List<Tile>();
		
		m_available_targets.Clear();
		floodFillLevel(m_start_tile, l_stepped_tiles, a_target);

		if(m_available_targets.Count > 0)
		{
			foreach(Tile l_tile in m_available_targets)
				Debug.Log("Found target at " + l_tile.tile_data.tile_index);

			m_skip_tiles.Clear();
			return true;
		}

		m_skip_tiles.Clear();

		return false;


	}

	/// <summary>
	/// Returns the tile's position in the current path, or -1 when there is no path or the tile is
	/// not on it.
	/// </summary>
	public int hasPathTile(Tile a_tile)
	{
		if(m_current_path == null)
			return -1;

		for(int i = 0; i < m_current_path.Count; i++)
		{
			if(m_current_path[i].owner.index == a_tile.index)
				return i;
		}
		
		return -1;
	}

	/// <summary>
	/// Every tile that unlocks doors but has no link registers one door-switch interface per
	/// ':'-separated switch name. A second pass then points each trigger back at its own interface.
	/// </summary>
	public void linkGates()
	{
		foreach(string l_key in m_tiles.Keys)
		{
			for(int l_tial_index = 0; l_tial_index < m_tiles[l_key].Count; l_tial_index++)
			{
				if(m_tiles[l_key][l_tial_index].tile_data.unlockDoor.Length > 0 && m_tiles[l_key][l_tial_index].tile_data.link.Length == 0)
				{
					string[] l_switch_names = m_tiles[l_key][l_tial_index].tile_data.unlockDoor.Split(':');
					for(int l_switch_name_index = 0; l_switch_name_index < l_switch_names.Length; l_switch_name_index++)
					{
						LevelManager.instance.addDoorSwitchInterface(m_tiles[l_key][l_tial_index], l_switch_names[l_switch_name_index]);
					}
				}
			}
		}

		for(int l_interface_index = 0; l_interface_index < LevelManager.instance.m_door_switch_interface.Count; l_interface_index++)
		{
			for(int l_trigger_index = 0; l_trigger_index < LevelManager.instance.m_door_switch_interface[l_interface_index].triggers.Count; l_trigger_index++)
			{
				LevelManager.instance.m_door_switch_interface[l_interface_index].triggers[l_trigger_index].m_door_switch_interface = LevelManager.instance.m_door_switch_interface[l_interface_index];
			}
		}

	}

	/// <summary>
	/// Matches on the same grid index regardless of layer, or, when a_check_name is set, on an
	/// equal non-empty name. Null entries in the list are skipped.
	/// </summary>
	private bool hasTile(Tile a_tile, List<Tile> a_list, bool a_check_name = true)
	{
		for(int i = 0; i < a_list.Count; i++)
		{
			if(a_list[i] == null)
				continue;

			if(a_list[i].tile_data.tile_index.x == a_tile.tile_data.tile_index.x && a_list[i].tile_data.tile_index.y == a_tile.tile_data.tile_index.y)
				return true;

			if(a_check_name)
			{
				if(a_tile.tile_data.name.Equals(a_list[i].tile_data.name))
				{
					// Since the names are already equal, this only rules out the case where both
					// are empty, so unnamed tiles never match by name.
					if(a_tile.tile_data.name.Length != 0 || a_list[i].tile_data.name.Length != 0)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Undoes addLink: removes both tiles from m_block_ladder, unlinks them in both directions and
	/// clears their object_misc.
	/// </summary>
	public void removeLink(TileLink a_link)
	{
		m_block_ladder.Remove(tileFromIndex(a_link.tile_a));
		m_block_ladder.Remove(tileFromIndex(a_link.tile_b));

		foreach(TileLink l_tile_link in m_tile_links)
		{
			if(a_link.tile_a == l_tile_link.tile_a && a_link.tile_b == l_tile_link.tile_b)
			{
				Tile l_tile_a = tileFromIndex(l_tile_link.tile_a);
				Tile l_tile_b = tileFromIndex(l_tile_link.tile_b);

				l_tile_a.removeLinkedTile(l_tile_b);
				l_tile_b.removeLinkedTile(l_tile_a);

				l_tile_a.object_misc = string.Empty;
				l_tile_b.object_misc = string.Empty;

				// Returning right after the Remove keeps the foreach from continuing over a list
				// it has just changed, which would throw.
				m_tile_links.Remove(a_link);
				return;
			}
		}
	}

	/// <summary>
	/// Grid lookup in one named layer; logs and returns null when the layer does not exist.
	/// </summary>
	public Tile tileFromLevelLayer(int a_x, int a_y, string a_layer)
	{

		if(!m_level_layers.ContainsKey(a_layer))
		{
			Debug.Log("No layer with the name " + a_layer);
			return null;
		}
		
		Tile l_tile = m_level_layers[a_layer].tileAt(a_x, a_y);
		
		return l_tile;
	}

	/// <summary>
	/// With no layer given, tries every layer in dictionary order except a_skip_layer, and returns
	/// the first tile found.
	/// </summary>
	public Tile tileFromIndex(int a_x, int a_y, string a_layer = "", string a_skip_layer = "")
	{
		if(a_layer != string.Empty)
			return tileFromLevelLayer(a_x, a_y, a_layer);

		foreach(string l_key in m_level_layers.Keys)
		{
			if(a_skip_layer == string.Empty || a_skip_layer != l_key)
			{
				Tile l_tile = tileFromLevelLayer(a_x, a_y, l_key);
				if(l_tile != null)
					return l_tile;
			}
		}

		return null;
	}

	/// <summary>
	/// Linear search by the level-wide index that Create assigned.
	/// </summary>
	public Tile tileFromIndex(int a_index)
	{
		foreach(string l_layer in m_tiles.Keys)
		{
			foreach(Tile l_tile in m_tiles[l_layer])
			{
				if(l_tile.index == a_index)
					return l_tile;
			}
		}

		return null;
	}

	/// <summary>
	/// Matches by Tile.index.
	/// </summary>
	public bool isBlockLadder(Tile a_tile)
	{
		foreach(Tile l_tile in m_block_ladder)
		{
			if(l_tile.index == a_tile.index)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Every link made here renames its two tiles to the same pair of names. When several such
	/// links exist, tileFromName picks between the duplicates by distance from Repin's tile.
	/// </summary>
	public void addLink(TileLink a_link, bool a_block_ladder = false)
	{
		m_tile_links.Add(a_link);
		
		Tile l_tile_a = tileFromIndex(a_link.tile_a);
		Tile l_tile_b = tileFromIndex(a_link.tile_b);

		l_tile_a.tile_data.name = "l1a";
		l_tile_b.tile_data.name = "l1b";
		
		l_tile_a.tile_data.link = "l1b";
		l_tile_b.tile_data.link = "l1a";
		
		l_tile_a.addLinkedTile(l_tile_b);
		l_tile_b.addLinkedTile(l_tile_a);

		l_tile_a.object_misc = "ladder";
		l_tile_b.object_misc = "ladder";

		l_tile_a.addBackLinkedTile(l_tile_b);
		l_tile_b.addBackLinkedTile(l_tile_a);

		// Block ladders also become ladder tiles, which removes their middle from grid neighbour
		// and backtracking rules that check the ladder flag.
		if(a_block_ladder)
		{
			l_tile_a.tile_data.ladder = true;
			l_tile_b.tile_data.ladder = true;
			m_block_ladder.Add(l_tile_a);
			m_block_ladder.Add(l_tile_b);
		}
	}
	
	/// <summary>
	/// Uses world positions; a tile counts when the collider contains its centre point.
	/// </summary>
	public List<Tile> tileWithinCollider(CircleCollider2D a_colllider)
	{
		List<Tile> l_tiles = new List<Tile>();

		foreach(List<Tile> l_list in m_tiles.Values)
		{
			foreach(Tile l_tile in l_list)
			{
				if(a_colllider.OverlapPoint(l_tile.tile_data.position))
				{
					l_tiles.Add(l_tile);
				}
			}
		}	

		return l_tiles;
	}

	/// <summary>
	/// Exact name match by default; with a_contains, a substring match.
	/// </summary>
	public List<Tile> tilesFromName(string a_name, bool a_contains = false)
	{
		List<Tile> l_tiles = new List<Tile>();

		foreach(List<Tile> l_list in m_tiles.Values)
		{
			foreach(Tile l_tile in l_list)
			{
				if((!a_contains && l_tile.tile_data.name == a_name) || (a_contains && l_tile.tile_data.name.Contains(a_name)))
				{
					l_tiles.Add(l_tile);
				}
			}
		}

		return l_tiles;
	}

	/// <summary>
	/// Returns a single match directly. With several matches it returns the one nearest Repin's
	/// current tile, and with none it returns null.
	/// </summary>
	public Tile tileFromName(string a_name, string a_layer = "")
	{
		List<Tile> l_tiles = new List<Tile>();
		
		// For every layer in game
		foreach(List<Tile> l_list in m_tiles.Values)
		{
			// For every tile in the given layer
			foreach(Tile l_tile in l_list)
			{
				if(l_tile.tile_data.name == a_name)
				{
					// An empty a_layer accepts tiles from every layer.
					if(a_layer.Length == 0 || a_layer == l_tile.tile_data.layer)
					{
						l_tiles.Add(l_tile);
					}
				}
			}
		}

		if(l_tiles.Count == 1)
		{
			return l_tiles[0];
		}

		Tile l_closest_tile = null;
		float l_closest_distance = 0;

		foreach(Tile l_tile in l_tiles)
		{
			float dist_x = l_tile.tile_data.position.x - getRepinTile().tile_data.position.x;
			float dist_y = l_tile.tile_data.position.y - getRepinTile().tile_data.position.y;
			float l_unity_distance = Mathf.Sqrt(dist_x * dist_x + dist_y * dist_y);

			if(l_closest_tile == null || l_unity_distance < l_closest_distance)
			{
				l_closest_tile = l_tile;
				l_closest_distance = l_unity_distance;
			}
		}

		return l_closest_tile;
	}

	/// <summary>
	/// Checks only a_tile's own links, so a one-way link from b to a returns false.
	/// </summary>
	public bool linkedToEachother(Tile tile_a, Tile tile_b)
	{
		if(tile_a.hasLink(tile_b))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Finds the goal or target with the shortest non-empty path, searching from m_start_tile with
	/// disabled tiles respected; returns null when none is reachable.
	/// </summary>
	public Tile getClosestTarget(Tile a_from_tile = null)
	{
		if(a_from_tile == null)
		{
			a_from_tile = m_start_tile;
		}

		Tile target_tile = null;

		int path_distance = -1;

		foreach(string l_key in m_tiles.Keys)
		{
			// For every tile in the current layer
			for(int l_tile_index = 0; l_tile_index < m_tiles[l_key].Count; l_tile_index++)
			{
				if(m_tiles[l_key][l_tile_index].tile_data.goal || m_tiles[l_key][l_tile_index].tile_data.target)
				{
					List <SearchNode> l_list = getPathTo(m_tiles[l_key][l_tile_index], true);
					if(l_list.Count > 0)
					{
						if(target_tile == null || l_list.Count < path_distance)
						{
							Debug.Log("Setting closest target " + m_tiles[l_key][l_tile_index].tile_data.tile_index + " " + l_list.Count);
							target_tile = m_tiles[l_key][l_tile_index];
							path_distance = l_list.Count;
						}
					}
				}
			}
		}

		return target_tile;
	}

	/// <summary>
	/// Replaces every entry with a matching index in the m_tiles lists only.
	/// </summary>
	public void setTile(int a_index, Tile a_to_tile)
	{
		foreach(string l_key in m_tiles.Keys)
		{
			for(int l_tile_index = 0; l_tile_index < m_tiles[l_key].Count; l_tile_index++)
			{
				if(m_tiles[l_key][l_tile_index].index == a_index)
				{
					m_tiles[l_key][l_tile_index] = a_to_tile;
				}
			}
		}
	}

	/// <summary>
	/// a_skip_tiles excludes tiles by grid index or shared name (see hasTile). a_exit_goal limits
	/// the search to goals that unlock a door. The shortest non-empty path wins, and the earlier
	/// tile wins a tie.
	/// </summary>
	public Tile getClosestGoal(Tile a_from_tile = null, bool a_exit_goal = false, List<Tile> a_skip_tiles= null, bool a_direct_path = true)
	{

		if(a_from_tile == null)
		{
			a_from_tile = m_start_tile;
		}

		Tile goal_tile = null;

		int path_distance = -1;

		foreach(string l_key in m_tiles.Keys)
		{
			// For every tile in the current layer
			for(int l_tile_index = 0; l_tile_index < m_tiles[l_key].Count; l_tile_index++)
			{
				if(a_skip_tiles != null && hasTile(m_tiles[l_key][l_tile_index], a_skip_tiles))
				{
					continue;
				}

				if(m_tiles[l_key][l_tile_index].tile_data.goal)
				{
					if(!a_exit_goal || (a_exit_goal && m_tiles[l_key][l_tile_index].tile_data.unlockDoor.Length > 0))
					{
						Tile l_tile = m_tiles[l_key][l_tile_index];
						List <SearchNode> l_list = getPathTo(l_tile, a_direct_path);
						if(l_list.Count > 0)
						{
							if(goal_tile == null || l_list.Count < path_distance)
							{
								goal_tile = l_tile;
								path_distance = l_list.Count;
							}
						}
					}
				}
			}
		}

		return goal_tile;
	}

	/// <summary>
	/// Searches the current layer for the nearest tile with the scare message, by squared grid
	/// distance. For example, from (2,3) to (5,7) the offsets 3 and 4 give 25.
	/// </summary>
	public Tile closestScareTile(Tile a_from_tile)
	{
		Tile l_closest_tile = null;
		int l_step_length= -1;

		for(int l_tile_index = 0; l_tile_index < m_tiles[m_current_layer].Count; l_tile_index++)
		{
			if(m_tiles[m_current_layer][l_tile_index].tile_data.message == "scare")
			{
				Tile l_test_tile = m_tiles[m_current_layer][l_tile_index];

				Vector2 l_position = new Vector2(Mathf.Abs(l_test_tile.tile_data.tile_index.x - a_from_tile.tile_data.tile_index.x), Mathf.Abs(l_test_tile.tile_data.tile_index.y - a_from_tile.tile_data.tile_index.y));
				int l_test_step_length = (int)l_position.SqrMagnitude();

				if(l_closest_tile == null || l_test_step_length < l_step_length)
				{
					l_closest_tile = l_test_tile;
					l_step_length = l_test_step_length;
				}
			}
		}

		return l_closest_tile;
	}

	/// <summary>
	/// Resolves each tile's ':'-separated link names into linked tiles. Duplicate names resolve to
	/// the copy nearest Repin's tile, so Repin's tile must be set first.
	/// </summary>
	public void linkTiles()
	{
		foreach(string l_key in m_tiles.Keys)
		{
			foreach(Tile l_tile in m_tiles[l_key])
			{
				// Goals that unlock a door are left unlinked; linkGates handles unlockDoor tiles
				// that have no link.
				if(!l_tile.tile_data.goal || (l_tile.tile_data.goal && l_tile.tile_data.unlockDoor.Length == 0))
				{
					if(l_tile.tile_data.link.Length > 0)
					{
						string[] l_names = l_tile.tile_data.link.Split(':');
						for(int i = 0; i < l_names.Length; i++)
						{
							Debug.Log(l_tile.tile_data.link);
							//Do link for both tile
							Tile l_link_tile_a = l_tile;
							Tile l_link_tile_b = tileFromName(l_names[i]);

				
							Debug.Log(l_link_tile_a.tile_data.tile_index + " " + l_tile.tile_data.link);
							l_link_tile_a.addLinkedTile(l_link_tile_b);

							// layer_change marks a link that crosses layers.
							if(l_link_tile_a.tile_data.layer != l_link_tile_b.tile_data.layer)
							{
								l_link_tile_a.layer_change = true;
							}

							//Make sure there that not a single linked tile
							if(!l_link_tile_a.tile_data.single_linked)
							{
								l_link_tile_b.addLinkedTile(l_link_tile_a);

								if(l_link_tile_b.tile_data.layer != l_link_tile_a.tile_data.layer)
								{
									l_link_tile_b.layer_change = true;
								}
							}

							// Back links are always added both ways, even for single-linked tiles;
							// the backtracking in getPathTo uses them.
							l_link_tile_a.addBackLinkedTile(l_link_tile_b);
							l_link_tile_b.addBackLinkedTile(l_link_tile_a);

						}
					}
				}
			}
		}
	}

	private bool isTarget(Tile a_test_tile)
	{
		foreach(Tile l_tile in m_target_tiles)
		{
			// Tile equality goes through isEqual; a target that is also the start tile is not
			// counted.
			if(a_test_tile.isEqual(l_tile) && !m_start_tile.isEqual(l_tile))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true when a tile is blocked. A lamp-disabled tile is blocked unless Repin is scared.
	/// Another DISABLED tile in a dark level, or one lit by a lamp, is blocked unless Repin is
	/// scared and the tile is not stuck. Any other DISABLED tile is always blocked, and so is a
	/// closed gate.
	/// </summary>
	public bool checkDisable(Tile a_tile)
	{
		if(a_tile.disabledByLamp != null && !Repin.inst.scared)
		{
			return true;
		}

		if(a_tile.DISABLED)
		{
			if(a_tile.disabledByLamp != null || LevelManager.instance.m_dark_level)
			{
				if(!Repin.inst.scared || a_tile.stuckTo != null)
					return true;
			}
			else
				return true;
		}
		else if(a_tile.tile_data.gate_door && !a_tile.gate_open)
		{
			return true;
		}

		return false;
	}

	private bool checkAssociation(Tile a_tile)
	{
		return true;
	}

	/// <summary>
	/// Filters the list in place, dropping middle ladder tiles and plain blocks. This uses the same
	/// rules as setSearchTimesNeighbour.
	/// </summary>
	private void cleanLinkedOnlyTiles(List<Tile> a_list)
	{
		List <Tile> l_list = new List<Tile>();

		for(int i = 0; i < a_list.Count; i++)
		{
			if(a_list[i].tile_data.ladder && !a_list[i].tile_data.message.Contains("bottomLadder") && !a_list[i].tile_data.message.Contains("topLadder"))
				continue;

			if(a_list[i].tile_data.block && a_list[i].tile_data.objectGraphicsOverride.Length == 0 && !a_list[i].tile_data.upper)
				continue;

			l_list.Add(a_list[i]);
		}

		a_list.Clear();
		a_list.AddRange(l_list);
	}

	/// <summary>
	/// SearchNode version of the same in-place filter, used during backtracking in getPathTo.
	/// </summary>
	private void cleanLinkedOnlyTiles(List<SearchNode> a_list)
	{
		List <SearchNode> l_list = new List<SearchNode>();
		
		for(int i = 0; i < a_list.Count; i++)
		{
			if(a_list[i].owner.tile_data.ladder && !a_list[i].owner.tile_data.message.Contains("bottomLadder") && !a_list[i].owner.tile_data.message.Contains("topLadder"))
				continue;

			if(a_list[i].owner.tile_data.block && a_list[i].owner.tile_data.objectGraphicsOverride.Length == 0 && !a_list[i].owner.tile_data.upper)
				continue;

			l_list.Add(a_list[i]);
		}
		
		a_list.Clear();
		a_list.AddRange(l_list);
	}

	// Recusive
	private bool floodFillLevel(Tile a_from_tile, List<Tile> a_stepped_tiles, Tile a_target = null)
	{
		// Recursive depth-first fill over the neighbour graph, with a_stepped_tiles as the visited
		// set shared across calls.
		List <Tile> l_neighbours = new List<Tile>();
		a_from_tile.search_node.neighBoursToNodes(ref l_neighbours);

		foreach(Tile l_tile in l_neighbours)
		{
			// Once a_target is found, the true result propagates straight up through every caller
			// and stops the whole fill.
			if(a_target != null && l_tile.index == a_target.index)
			{
				m_available_targets.Add(l_tile);

				return true;
			}

			// Targets are recorded but never stepped through, so the fill does not continue past
			// them.
			if(a_target == null && isTarget(l_tile))
			{
				m_available_targets.Add(l_tile);
			}
			else if(!hasTile(l_tile, a_stepped_tiles) && !checkDisable(l_tile))
			{
				a_stepped_tiles.Add(l_tile);
				
				if(floodFillLevel(l_tile, a_stepped_tiles, a_target))
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only a closed gate makes a tile unwalkable here; DISABLED is not checked.
	/// </summary>
	public bool isWalkable(Tile a_tile)
	{

		if(a_tile.tile_data.gate_door && !a_tile.gate_open)
			return false;

		return true;
	}

	/// <summary>
	/// a_indexes holds x,y pairs. Matching nodes on a_layer are appended, and the method stops
	/// after four matches.
	/// </summary>
	public void getSearchNodes(ref List <SearchNode> a_add_list, ref List<SearchNode> a_list, string a_layer, params int[] a_indexes)
	{
		int l_add_count = 0;

		foreach(SearchNode l_node in a_list)
		{
			for(int l_index = 0; l_index < a_indexes.Length; l_index += 2)
			{
				if(l_node.x == a_indexes[l_index] && l_node.y == a_indexes[l_index + 1] && l_node.owner.tile_data.layer == a_layer)
				{
						l_add_count++;

							a_add_list.Add(l_node);

					if(l_add_count == 4)
						return; 
				}
			}
		}
	}

	/// <summary>
	/// Returns the first node in a_list with those coordinates on that layer, or null.
	/// </summary>
	public SearchNode getSearchNode(int a_x, int a_y, List<SearchNode> a_list, string a_layer)
	{
		foreach(SearchNode l_node in a_list)
		{
			if(l_node.x == a_x && l_node.y == a_y &&l_node.owner.tile_data.layer == a_layer)
				return l_node;
		}

		return null;
	}

	/// <summary>
	/// A tile is added for at most one type; "item" also requires the tile to be unvisited.
	/// </summary>
	public void targetsOfType(List<Tile> a_add_list, List<Tile> a_target_list, string a_type)
	{
		foreach(Tile l_tile in a_target_list)
		{
			if(a_type == "target" && l_tile.tile_data.target)
				a_add_list.Add(l_tile);
			else if(a_type == "goal" && l_tile.tile_data.goal)
				a_add_list.Add(l_tile);
			else if(a_type == "item" && l_tile.tile_data.item.Length > 0 && !l_tile.visited)
				a_add_list.Add(l_tile);
		}
	}

	/// <summary>
	/// Picks candidates from m_available_targets in priority order: goals first, then targets, then
	/// items. It builds a path to each candidate and returns the one with the fewest nodes.
	/// </summary>
	public List<SearchNode> walkPath(bool a_start_walk = true)
	{
		List<Tile> l_list = new List<Tile>();

		if(l_list.Count < 1)
			targetsOfType(l_list, m_available_targets, "goal");	

		if(l_list.Count < 1)
			targetsOfType(l_list, m_available_targets, "target");	

		if(l_list.Count < 1)
			targetsOfType(l_list, m_available_targets, "sprint");	

		if(l_list.Count < 1)
			targetsOfType(l_list, m_available_targets, "item");

		List<List<SearchNode>> l_search_list = new List<List<SearchNode>>();

		foreach(Tile l_tile in l_list)
		{
			l_search_list.Add(getPathTo(l_tile));
		}

		// Ties go to the earlier candidate because the comparison is strict.
		int l_shortest = 1000000;
		int l_shortest_index = 0;
		int l_loop_count = 0;
		
		foreach(List<SearchNode> l_list_to_check in l_search_list)
		{
			if(l_list_to_check.Count < l_shortest)
			{
				l_shortest = l_list_to_check.Count;
				l_shortest_index = l_loop_count;
			}
			l_loop_count++;
		}

		// Guarantees index 0 exists, so the method returns an empty path rather than throwing when
		// there are no candidates.
		if(l_search_list.Count == 0)
			l_search_list.Add(new List<SearchNode>());

		// Only a committing call stores the path and consumes the available targets; a preview
		// call clears m_current_path.
		if(a_start_walk)
		{
			if(l_search_list[l_shortest_index].Count > 0)
				Debug.Log("Shortest path index " + l_shortest_index + " " + l_search_list[l_shortest_index].Count + " target it " + l_search_list[l_shortest_index][l_search_list[l_shortest_index].Count-1].owner.m_object_name);
			m_current_path = l_search_list[l_shortest_index];
			m_available_targets.Clear();
		}
		else
		{
			m_current_path = null;
		}

		return l_search_list[l_shortest_index];
	}

	/// <summary>
	/// Matches by Tile.index against the bridge list.
	/// </summary>
	public bool wasBridge(Tile a_tile)
	{
		foreach(Tile l_tile in m_bridge_tiles)
		{
			if(l_tile.index == a_tile.index)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Breadth-first search. It resets every node, spreads hop distances outward from the start
	/// node, then walks back from the target to ever-smaller distances. Returns the path from start
	/// to target, or an empty list when the target is missing or unreachable.
	/// </summary>
	public List<SearchNode> getPathTo(Tile a_target, bool a_check_disabled = true, Tile a_start_tile = null, Block a_running_from_block = null)
	{
		if(a_start_tile == null)
			a_start_tile = m_start_tile;

		SearchNode l_target = null;
		List <SearchNode> l_list = new List<SearchNode>();
		List <SearchNode> l_node_list = new List<SearchNode>();
		List <SearchNode> l_search_nodes = new List<SearchNode>();
		SearchNode l_base_node = null;

		// The start defaults to m_start_tile and falls back to Repin's current tile when that is
		// null.
		if(a_start_tile != null)
		{
			l_base_node = a_start_tile.search_node;
		}
		else
		{
			l_base_node = getRepinTile().search_node;
		}

		List<Tile> l_block_list = null;
		if(a_running_from_block != null)
			l_block_list = a_running_from_block.check_list;


		//Reset search times && find start and end node
		for(int l_node_index = 0; l_node_index < m_search_nodes.Count; l_node_index++)
		{
			//Dont reset search time of tiles in the block's check list
			if(l_block_list != null && l_block_list.Contains(m_search_nodes[l_node_index].owner))
				continue;

			// Blocked nodes start out visited, so the distance pass never expands them or assigns
			// them a distance.
			if(!a_check_disabled || (a_check_disabled && !checkDisable(m_search_nodes[l_node_index].owner)))
			{
				m_search_nodes[l_node_index].visited = false;
			}
			else
			{
				m_search_nodes[l_node_index].visited = true;
			}

			m_search_nodes[l_node_index].distance = -1;

			// The target is matched first, so when the start tile is the target, the base node
			// keeps its old distance value, which is -1 after the reset above.
			if(a_target.isEqual(m_search_nodes[l_node_index].owner))
			{
				l_target = m_search_nodes[l_node_index];
			}
			else if(l_base_node.owner.isEqual(m_search_nodes[l_node_index].owner))
			{
				l_base_node = m_search_nodes[l_node_index];
				l_base_node.distance = 0;
			}

			l_search_nodes.Add(m_search_nodes[l_node_index]);
		}

		if(l_target == null)
		{
			Debug.Log("No goal");
			return l_list;
		}

		//Calculate closest tiles
		calculateDistance(l_base_node, l_node_list, l_search_nodes);

		// calculateDistance has just expanded the start node and seeded next_list with its open
		// neighbours; an empty list means nothing around the start is reachable.
		if(next_list.Count == 0)
		{
			Debug.Log("No nodes in next list");
		}
		
		// Processes one wave per iteration. Copying and clearing next_list first lets
		// calculateDistance fill it with the next wave, so distances come out as hop counts.
		while(next_list.Count > 0)
		{
			List<SearchNode> l_tmp_list = new List<SearchNode>();
			l_tmp_list.AddRange(next_list);
			next_list.Clear();
			
			foreach(SearchNode node in l_tmp_list)
			{
				if(!node.visited)
				{
					calculateDistance(node, l_node_list, l_search_nodes);
				}
			}
		}

		// A target whose distance is still -1 was never reached.
		if(l_target.distance == -1)
		{
			return l_list;
		}

		//Start at target node and back track towards repin pos
		bool is_done = false;
		SearchNode l_walk_node = l_target;
		l_list.Add(l_target);

		// Stops after 10000 steps and returns an empty path, so a broken graph cannot hang the
		// backtracking.
		int l_safe_check = 0;
		while(!is_done)
		{
			l_safe_check++;
			if(l_safe_check > 10000)
			{
				Debug.LogError("Iinfinite loop in pathfinding");
				return new List<SearchNode>();
			}

			if(l_walk_node.x == 2 && l_walk_node.y == 56)
			{
				Debug.Log("DSDS");
			}
			
			List<SearchNode> l_neighbour_nodes = new List<SearchNode>();

			

			// Middle ladder tiles look for no grid neighbours here; they can only continue through
			// their back links below.
			if(!l_walk_node.owner.tile_data.ladder || (l_walk_node.owner.tile_data.ladder && (l_walk_node.owner.tile_data.message.Contains("bottomLadder") || l_walk_node.owner.tile_data.message.Contains("topLadder"))))
			{
				// Looks only in l_node_list, which holds the nodes the distance pass actually
				// expanded.
				l_neighbour_nodes.Add(getSearchNode(l_walk_node.x, l_walk_node.y +1, l_node_list, l_walk_node.owner.tile_data.layer));
				l_neighbour_nodes.Add(getSearchNode(l_walk_node.x, l_walk_node.y -1, l_node_list, l_walk_node.owner.tile_data.layer));
				l_neighbour_nodes.Add(getSearchNode(l_walk_node.x + 1, l_walk_node.y, l_node_list, l_walk_node.owner.tile_data.layer));
				l_neighbour_nodes.Add(getSearchNode(l_walk_node.x - 1, l_walk_node.y, l_node_list, l_walk_node.owner.tile_data.layer));
			}

			l_neighbour_nodes.RemoveAll(delegate(SearchNode item) { return item == null; });

			if(l_walk_node.owner == null)
			{
				return new List<SearchNode>();
			}

			cleanLinkedOnlyTiles(l_neighbour_nodes);

			// Back links let the walk cross named links that are not grid neighbours.
			if(l_walk_node.owner.hasBackLinkedtiles())
			{
				foreach(Tile l_tile in l_walk_node.owner.m_back_linked_tiles)
				{
					l_neighbour_nodes.Add(getSearchNode(l_tile.xIndex(), l_tile.yIndex(), l_node_list, l_tile.tile_data.layer));
				}
			}

			l_neighbour_nodes.RemoveAll(delegate(SearchNode item) { return item == null; });

			//Get closest tile from neighbours
			SearchNode l_closest_tile = null;

			// Takes the candidate with the smallest distance and stops at distance 0, the start.
			// Every candidate it looks at is marked visited along the way.
			foreach(SearchNode l_node in l_neighbour_nodes)
			{
				l_node.visited = true;
				
				if(l_node.x > -1)
				{
					if(l_closest_tile == null || l_node.distance < l_closest_tile.distance)
					{
						l_closest_tile = l_node;
						
						if(l_node.distance == 0)
						{
							is_done = true;
							break;
						}
					}
				}
			}//foreach
			
			if(!is_done)
			{
				if(l_closest_tile.x == 5 && l_closest_tile.y == 54)
				{
					Debug.Log("SDS");
				}

				l_list.Add(l_closest_tile);
				l_walk_node = l_closest_tile;
			}
		}

		// The start node is not added inside the loop, so it is appended here and the list is
		// reversed. For example, target(2) ← A(1) ← start(0) gives [target, A], then [target, A,
		// start], then [start, A, target].
		SearchNode l_start_node = l_base_node;
		l_list.Add(l_start_node);
		
		l_list.Reverse();
		return l_list;
	}

	/// <summary>
	/// True when any target tile is single-linked.
	/// </summary>
	public bool hasPrioTarget()
	{
		foreach(Tile l_tile in m_target_tiles)
		{
			if(l_tile.tile_data.single_linked)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the first single-linked target tile in list order, or null.
	/// </summary>
	public Tile prioTarget()
	{
		foreach(Tile l_tile in m_target_tiles)
		{
			if(l_tile.tile_data.single_linked)
				return l_tile;
		}

		return null;
	}

	/// <summary>
	/// Returns the start to the tile saved in Create, places the animation 32 units above it,
	/// resets every tile's object and takes away Repin's key. The animator must be set.
	/// </summary>
	public void restartLevel()
	{
		m_start_tile = m_start_tile_safe;
		m_repin_animation.transform.position = new Vector3(m_start_tile.tile_data.position.x, m_start_tile.tile_data.position.y + 32f, m_start_tile.z_value - 0.0002f);

		foreach(string l_key in m_tiles.Keys)
		{
			foreach(Tile l_tile in m_tiles[l_key])
			{
				l_tile.disableObject(false, true);
			}
		}
		Repin.inst.hasKey = false;
	}

	/// <summary>
	/// Matches on x and y only, so nodes at the same cell on every layer get the flag.
	/// </summary>
	public void setVisited(SearchNode a_node, List<SearchNode> a_list, bool a_visited)
	{
		for(int i = 0; i < a_list.Count; i++)
		{
			if(a_list[i].x == a_node.x && a_list[i].y == a_node.y)
			{
				SearchNode l_tmp = a_list[i];
				l_tmp.visited = a_visited;
				a_list[i] = l_tmp;
			}
		}
	}

	/// <summary>
	/// Gives each unvisited neighbour a distance of this node's distance plus one, keeping any
	/// smaller value already set. It queues those neighbours on next_list and moves this node onto
	/// the expanded list used for backtracking.
	/// </summary>
	public void calculateDistance(SearchNode a_node, List<SearchNode> a_node_list, List<SearchNode> a_unvisited_list)
	{
		List<SearchNode> l_neigbours = a_node.m_neighbours;

		if(a_node.owner.tile_data.name == "r4l2c")
		{
			Debug.Log("SDS");
		}

		for(int l_neig_index = 0; l_neig_index < l_neigbours.Count; l_neig_index++)
		{
			if(!l_neigbours[l_neig_index].visited)
			{
				// A node can be queued more than once within a wave; getPathTo skips any copy that
				// is already visited.
				next_list.Add (l_neigbours[l_neig_index]);

				int l_distance = a_node.distance + 1;
				if(l_distance < l_neigbours[l_neig_index].distance || l_neigbours[l_neig_index].distance == -1)
				{
					l_neigbours[l_neig_index].distance = l_distance;
				}
			}
		}

		a_node.visited = true;
		a_node_list.Add(a_node);
	}

	/// <summary>
	/// Forwards the per-frame update to every tile in every layer.
	/// </summary>
	public void update()
	{
		foreach(List<Tile> l_tiles in m_tiles.Values)
		{
			foreach(Tile l_tile in l_tiles)
			{
				l_tile.update();
			}
		}
	}

	/// <summary>
	/// Logs the grid index of each tile flagged as holding Repin.
	/// </summary>
	public void printRepinTile()
	{
		foreach(List<Tile> l_tiles in m_tiles.Values)
		{
			for(int i = 0; i < l_tiles.Count; i++)
			{
				if(l_tiles[i].hasRepin)
					Debug.Log(l_tiles[i].tile_data.tile_index);
			}
		}
	}

	/// <summary>
	/// Logs and returns null when Repin is on no tile.
	/// </summary>
	public Tile getRepinTile()
	{
		if(Repin.inst.onTile == null)
		{
			Debug.Log("No repin tile");
		}

		return Repin.inst.onTile;
	}

	/// <summary>
	/// Moves the hasRepin flag from Repin's old tile to a_tile, so only one tile holds it at a
	/// time.
	/// </summary>
	public void setHasRepinTile(Tile a_tile)
	{
		if(Repin.inst.onTile != null)
			Repin.inst.onTile.hasRepin = false;

		Repin.inst.onTile = a_tile;
		Repin.inst.onTile.hasRepin = true;

		// Standing on the block ladder layer or on a block's top tile links Repin to the nearest
		// block; otherwise any such link is cleared.
		if(a_tile.tile_data.layer == "blockLadder" || LevelManager.instance.hasBlockTopTile(a_tile) != null)
		{
			Repin.inst.setLadderBlock = LevelManager.instance.closestBlock(new Vector3(a_tile.tile_data.position.x, a_tile.tile_data.position.y, 0));
			Repin.inst.onBlockLadder = true;
		}
		else
		{
			Repin.inst.onBlockLadder = false;
			Repin.inst.setLadderBlock = null;
		}
	}
}

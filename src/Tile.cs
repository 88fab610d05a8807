/*
 * Represents one grid cell of a level. The constructor works out a depth from the grid position,
 * the layer depth and an optional z_boost in the message, creates the floor sprite, merges any
 * saved block state from SaveManager, and builds an object sprite for a block or item on the cell.
 * It copies the message, goal, ladder, link, z and object name into safe fields so the reset and
 * disable methods can restore them later. Linked tiles form a directed graph that is mirrored into
 * search_node neighbours, and back links are kept separately. update must run every frame to drive
 * the message timer and the timed-switch countdown started through visited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tile
{
	public int index;

	public TileData tile_data;

	public SearchNode search_node;

	/// <summary>
	/// Seconds left before a visited timed switch resets. It is loaded from the item string,
	/// counted down in update and set to -1 when it expires.
	/// </summary>
	public float m_reset_visited;

	public bool isNull;

	/// <summary>
	/// Written only through DISABLED, which ignores every write while LOCKED is true.
	/// </summary>
	private bool isDisabled;

	private bool isGateOpen;

	private bool item_visited;

	public bool layer_change;

	public Lamp disabledByLamp;

	public bool hasRepin;

	private tk2dSprite tile_sprite;

	private tk2dSprite object_sprite;

	public string target_type = string.Empty;

	/// <summary>
	/// Starts at 1, so the constructor's offsets are added to 1 before the sign is flipped.
	/// </summary>
	private float m_z_depth = 1f;

	public List<Tile> m_linked_tiles = new List<Tile>();

	public List<Tile> m_back_linked_tiles = new List<Tile>();

	public tk2dSpriteCollectionData m_sprite_data;

	private GameObject m_tile_object;

	private GameObject m_prefab_object;

	public bool start_directly = true;

	/// <summary>
	/// -1 means no timer. A positive value counts down in update and restores safeMessage once it
	/// drops below zero.
	/// </summary>
	public float disable_timer = -1f;

	public string m_tile_name = string.Empty;

	public string m_object_name = string.Empty;

	/// <summary>
	/// Copy that disableObject uses to restore m_object_name. When it is empty the tile has no
	/// object and disableObject returns at once.
	/// </summary>
	public string m_object_name_safe = string.Empty;

	/// <summary>
	/// Depth as the constructor computed it. resetZ restores it.
	/// </summary>
	public float z_safe;

	public float z_boost;

	public string m_safe_link = string.Empty;

	public string object_misc;

	public bool fade_in;

	public bool fade_out;

	public bool m_occupied;

	private bool m_locked;

	public bool m_safe_goal;

	public bool m_safe_ladder;

	public List<GameObject> lock_list = new List<GameObject>();

	public GameObject stuckTo;

	private string safeMessage = string.Empty;

	public bool m_reset_timer_on;

	public DoorSwitchInterface m_door_switch_interface;

	public bool gate_open
	{
		get
		{
			return isGateOpen;
		}
		set
		{
			isGateOpen = value;
		}
	}

	public float z_value
	{
		get
		{
			return m_z_depth;
		}
		set
		{
			m_z_depth = value;
		}
	}

	public tk2dSprite objectSprite()
	{
		return object_sprite;
	}

	/// <summary>
	/// Returns the prefab only when the item string names an item LevelManager knows. A block tile
	/// gets null here even though it has a prefab object.
	/// </summary>
	public GameObject item()
	{
		if (LevelManager.instance.isItem(tile_data.item))
		{
			return m_prefab_object;
		}
		return null;
	}

	/// <summary>
	/// Clears the goal on both the live data and m_safe_goal, so resetGoal cannot bring it back. It
	/// then disables the tile, which has no effect while LOCKED.
	/// </summary>
	public void removeAsGoal()
	{
		m_tile_name = string.Empty;
		m_object_name = string.Empty;
		m_object_name_safe = string.Empty;
		tile_data.name = string.Empty;
		tile_data.goal = false;
		m_safe_goal = false;
		tile_data.link = string.Empty;
		tile_data.unlockDoor = string.Empty;
		DISABLED = true;
	}

	/// <summary>
	/// Strips the block, ladder, graphic and item data. A message containing blockPoint collapses
	/// to that token alone, so 'blockPoint:upper' becomes 'blockPoint'.
	/// </summary>
	public void removeBlockData()
	{
		tile_data.block = false;
		tile_data.ladder = false;
		tile_data.objectGraphicsOverride = string.Empty;
		tile_data.item = string.Empty;
		if (tile_data.message.Contains("blockPoint"))
		{
			tile_data.message = "blockPoint";
		}
		else
		{
			tile_data.message = string.Empty;
		}
	}

	/// <summary>
	/// ('a', 'b') gives 'a:b', and ('', 'b') gives 'b' with no leading colon.
	/// </summary>
	public string addToString(string a_original, string a_add)
	{
		if (a_original == string.Empty)
		{
			return a_add;
		}
		return a_original + ":" + a_add;
	}

	/// <summary>
	/// Tweens the object sprite's colour over 2 seconds, after the delay, toward
	/// LevelManager.spriteColor(sprite, true). The highlight is switched off at once, not when the
	/// fade ends. object_sprite must be set.
	/// </summary>
	public void fadeOutObject(float a_delay = 0f)
	{
		DG.Tweening.TweenSettingsExtensions.SetDelay(DG.Tweening.TweenSettingsExtensions.SetEase(DG.Tweening.DOTween.To(() => object_sprite.color, delegate(Color x)
		{
			object_sprite.color = x;
		}, LevelManager.spriteColor(object_sprite, true), 2f), DG.Tweening.Ease.Linear), a_delay);
		if (object_sprite.GetComponent<HighlightableObject>() != null)
		{
			object_sprite.GetComponent<HighlightableObject>().Off();
		}
	}

	public int xIndex()
	{
		return (int)tile_data.tile_index.x;
	}

	public int yIndex()
	{
		return (int)tile_data.tile_index.y;
	}

	public Tile(int a_index, TileData a_tile_data, tk2dSpriteCollectionData a_sprite_data)
	{
		index = a_index;
		tile_data = a_tile_data;
		m_sprite_data = a_sprite_data;
		if (tile_data.name == "testTile")
		{
			Debug.Log("SDSD");
		}
		// Depth rises with x and falls with y. For example, index (3,10) adds 3 + (100 - 10) = 93
		// to the starting 1, giving 94.
		z_value += tile_data.tile_index.x + (100f - tile_data.tile_index.y);
		if (tile_data.message.Contains("z_boost"))
		{
			// Starting at -2 means boostIndex + 1 is -1, so no part is skipped before z_boost is
			// found.
			int boostIndex = -2;
			string remainingMessage = string.Empty;
			string[] messageParts = tile_data.message.Split(':');
			// The token after 'z_boost' is parsed as its value and left out of the rest.
			// 'z_boost:5:notSolid' gives z_boost 5 and the message 'notSolid'.
			for (int i = 0; i < messageParts.Length; i++)
			{
				if (messageParts[i] == "z_boost")
				{
					boostIndex = i;
					z_boost = float.Parse(messageParts[i + 1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if (i != boostIndex + 1)
				{
					if (remainingMessage == string.Empty)
					{
						remainingMessage = messageParts[i];
					}
					else
					{
						remainingMessage = remainingMessage + ":" + messageParts[i];
					}
				}
			}
			// The message is replaced when anything remained, or when it was exactly
			// 'z_boost:<value>', which leaves it empty.
			if (remainingMessage != string.Empty || messageParts.Length == 2)
			{
				tile_data.message = remainingMessage;
			}
		}
		z_value += z_boost;
		z_value += (float)tile_data.depth * 10f;
		// Continuing the example with boost 0 and depth 2: 94 + 0 + 20 = 114, stored as -114.
		z_value = 0f - z_value;
		// These snapshots are taken after the z_boost token is removed but before saved block data
		// is merged in. resetMessage therefore restores the level's own message without the saved
		// parts.
		z_safe = z_value;
		safeMessage = tile_data.message;
		m_safe_goal = tile_data.goal;
		m_safe_ladder = tile_data.ladder;
		m_safe_link = LINK;
		// Sprite objects exist only when debug tiles are off. With debug tiles on, m_tile_object
		// stays null and each sprite step guarded by it is skipped.
		if (!LevelManager.instance.m_show_debug_tiles)
		{
			m_tile_object = new GameObject();
		}
		if (m_tile_object != null)
		{
			m_tile_object.transform.position = new Vector3(tile_data.position.x, tile_data.position.y, z_value);
		}
		if (!LevelManager.instance.m_tile_index.ContainsKey(tile_data.tileType()))
		{
			Debug.Log(tile_data.tileType());
			Debug.Log(tile_data.tile_index);
		}
		m_tile_name = LevelManager.instance.m_tile_index[tile_data.tileType()].name;
		if (m_tile_object != null && tile_data.tileGraphicsOverride.Length == 0)
		{
			tile_sprite = tk2dSprite.AddComponent(m_tile_object, a_sprite_data, a_sprite_data.GetSpriteIdByName(m_tile_name));
		}
		else if (m_tile_object != null)
		{
			tile_sprite = tk2dSprite.AddComponent(m_tile_object, a_sprite_data, a_sprite_data.GetSpriteIdByName(tile_data.tileGraphicsOverride));
		}
		// hasBlockTileChanged returns a save slot or -1. With a slot, any original
		// graphic-overridden block data is cleared first, and the saved ladder, graphic, item and
		// message are then merged in.
		int saveIndex = SaveManager.INST.hasBlockTileChanged(index);
		if (saveIndex != -1)
		{
			if (tile_data.objectType() == "block" && tile_data.objectGraphicsOverride != string.Empty)
			{
				removeBlockData();
			}
			tile_data.block = true;
			tile_data.ladder = Convert.ToBoolean(SaveManager.INST.getBlockSaveData(saveIndex).ladder);
			tile_data.objectGraphicsOverride = addToString(tile_data.objectGraphicsOverride, SaveManager.INST.getBlockSaveData(saveIndex).gfx_override);
			tile_data.item = addToString(tile_data.item, SaveManager.INST.getBlockSaveData(saveIndex).item);
			tile_data.message = addToString(tile_data.message, SaveManager.INST.getBlockSaveData(saveIndex).message);
		}
		if (tile_data.hasObject())
		{
			// Builds the scripted object in two cases: when there is no item and the object is not
			// a block, or when it is a graphic-overridden block whose start tile has no saved
			// change or still has a saved block state. The third branch below clears the block
			// when the start tile changed and no saved state remains.
			if ((tile_data.item.Length == 0 && tile_data.objectType() != "block") || (tile_data.objectType() == "block" && tile_data.objectGraphicsOverride != string.Empty && (!SaveManager.INST.hasBlockStartTileChanged(index) || (SaveManager.INST.hasBlockStartTileChanged(index) && SaveManager.INST.hasBlockTileChanged(index) != -1))))
			{
				m_object_name = LevelManager.instance.m_tile_index[tile_data.objectType()].id;
				m_object_name_safe = m_object_name;
				// Only object types with a script get a prefab object with a Block component and
				// join the level's m_block_tiles. Without a script, m_prefab_object stays null and
				// no object sprite is made.
				if (LevelManager.instance.m_tile_index[tile_data.objectType()].script.Length > 0)
				{
					LevelManager.instance.getCurrentLevel().m_block_tiles.Add(this);
					Debug.Log("Adding script for " + LevelManager.instance.m_tile_index[tile_data.objectType()].script);
					m_prefab_object = new GameObject();
					m_prefab_object.transform.position = new Vector3(tile_data.position.x, tile_data.position.y, z_value);
					m_prefab_object.AddComponent<Block>();
				}
				if (m_prefab_object != null && tile_data.objectGraphicsOverride.Length == 0)
				{
					object_sprite = tk2dSprite.AddComponent(m_prefab_object, a_sprite_data, a_sprite_data.GetSpriteIdByName(LevelManager.instance.m_tile_index[tile_data.tileType()].name));
					object_sprite.gameObject.SetActive(false);
				}
				else if (m_prefab_object != null)
				{
					object_sprite = tk2dSprite.AddComponent(m_prefab_object, a_sprite_data, a_sprite_data.GetSpriteIdByName(tile_data.objectGraphicsOverride));
				}
				if (object_sprite != null)
				{
					// Lifts the sprite by a quarter of its height, so a sprite 0.64 tall moves up
					// 0.16. Blocks are repositioned again below.
					float heightOffset = object_sprite.GetBounds().size.y;
					heightOffset *= 0.25f;
					object_sprite.transform.position = new Vector3(object_sprite.transform.position.x, object_sprite.transform.position.y + heightOffset, z_value);
				}
				if (tile_data.block && tile_data.objectGraphicsOverride.Length > 0)
				{
					// A 'blockPoint' token is kept as the message, and every other token becomes
					// the Block's upper_layer, so the last such token wins.
					string[] messageParts = tile_data.message.Split(':');
					foreach (string part in messageParts)
					{
						if (part == "blockPoint")
						{
							tile_data.message = part;
						}
						else
						{
							object_sprite.GetComponent<Block>().upper_layer = part;
						}
					}
					// This runs before the message is cleared below, so a 'disable' token still
					// counts. A block is also set inactive when the block ability is missing.
					if (tile_data.message.Contains("disable") || !LevelManager.instance.ability_manager.hasAbility("block"))
					{
						object_sprite.GetComponent<Block>().shouldSetInactive = true;
					}
					if (tile_data.message != "blockPoint")
					{
						tile_data.message = string.Empty;
					}
					if (tile_data.objectGraphicsOverride == "block_light")
					{
						object_sprite.GetComponent<Block>().lightBlock = true;
					}
					if (object_sprite != null)
					{
						// Replaces the quarter-height lift and places the block 0.32 below the
						// tile position.
						object_sprite.transform.position = new Vector3(tile_data.position.x, tile_data.position.y - 0.32f, z_value);
					}
				}
			}
			else if (LevelManager.instance.isItem(tile_data.item))
			{
				// Items get their own object, named after the item and highlighted yellow. A named
				// tile that LevelManager has a fade for starts with the faded colour and no
				// highlight, and is queued in m_fade_items.
				m_prefab_object = new GameObject();
				m_prefab_object.transform.position = new Vector3(tile_data.position.x, tile_data.position.y, z_value);
				m_object_name = tile_data.item;
				m_object_name_safe = m_object_name;
				m_prefab_object.name = tile_data.item;
				object_sprite = tk2dSprite.AddComponent(m_prefab_object, a_sprite_data, a_sprite_data.GetSpriteIdByName(tile_data.item));
				m_prefab_object.AddComponent<HighlightableObject>();
				m_prefab_object.GetComponent<HighlightableObject>().ConstantOn(Color.yellow);
				if (tile_data.name.Length > 0 && LevelManager.instance.hasFade(tile_data.name))
				{
					object_sprite.color = LevelManager.spriteColor(object_sprite, true);
					m_prefab_object.GetComponent<HighlightableObject>().Off();
					LevelManager.instance.m_fade_items.Add(this);
				}
				// A sprite id of 0 hides the item's sprite.
				if (a_sprite_data.GetSpriteIdByName(tile_data.item) == 0)
				{
					object_sprite.gameObject.SetActive(false);
				}
			}
			else if (tile_data.objectType() == "block" && tile_data.objectGraphicsOverride != string.Empty && SaveManager.INST.hasBlockStartTileChanged(index) && SaveManager.INST.hasBlockTileChanged(index) == -1)
			{
				removeBlockData();
			}
			// When the tile has any object, the floor sprite is hidden unless the tile is a
			// ladder.
			if (tile_sprite != null && !tile_data.ladder)
			{
				tile_sprite.gameObject.SetActive(false);
			}
		}
		// Spawns a DarkRepin from Resources and binds it to this tile.
		if (tile_data.objectType() == "darkRepin")
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("darkRepin"));
			gameObject.GetComponent<DarkRepin>().m_current_tile = this;
		}
		// Upper and bridge tiles start disabled with their sprite hidden. The sprite z is
		// reapplied from z_value.
		if (tile_data.upper)
		{
			DISABLED = true;
			if (tile_sprite != null)
			{
				tile_sprite.gameObject.SetActive(false);
				tile_sprite.transform.position = new Vector3(tile_sprite.transform.position.x, tile_sprite.transform.position.y, z_value);
			}
		}
		if (tile_data.bridge)
		{
			DISABLED = true;
			if (tile_sprite != null)
			{
				tile_sprite.gameObject.SetActive(false);
				tile_sprite.transform.position = new Vector3(tile_sprite.transform.position.x, tile_sprite.transform.position.y, z_value);
			}
		}
		// A 'notSolid' token clears solidity. Otherwise, with debug tiles on, plain floor sprites
		// and goal or repin objects are hidden.
		if (tile_data.message.Contains("notSolid"))
		{
			tile_data.solid = false;
		}
		else if (LevelManager.instance.m_show_debug_tiles)
		{
			if (m_tile_name == "basic_tile" || m_tile_name == "bridge_tile" || m_tile_name == "block_tile")
			{
				if (tile_sprite != null)
				{
					tile_sprite.gameObject.SetActive(false);
				}
				if (m_object_name == "goal" || m_object_name == "repin")
				{
					if (object_sprite != null)
					{
						object_sprite.gameObject.SetActive(false);
					}
				}
			}
		}
		// Hides the floor sprite when the debug layer filter is 'blockLadder', or when it is set
		// and names another layer.
		if ("blockLadder" == LevelManager.instance.m_show_debug_tiles_layer || (LevelManager.instance.m_show_debug_tiles_layer != a_tile_data.layer && LevelManager.instance.m_show_debug_tiles_layer != string.Empty))
		{
			if (tile_sprite != null)
			{
				tile_sprite.gameObject.SetActive(false);
			}
		}
		// In a dark level only start tiles, ladders and illumiLayer tiles begin enabled.
		if (LevelManager.instance.m_dark_level && !tile_data.start && !tile_data.ladder && tile_data.layer != "illumiLayer")
		{
			DISABLED = true;
		}
		if (a_tile_data.layer == "blockLadder")
		{
			a_tile_data.ladder = true;
		}
		// A goal whose name is saved as 1 loses its goal, link and door unlock. m_safe_goal keeps
		// the original value, so resetGoal would restore the goal flag.
		if (tile_data.goal && Save.GetInt(tile_data.name, 0) == 1)
		{
			tile_data.goal = false;
			tile_data.link = string.Empty;
			tile_data.unlockDoor = string.Empty;
		}
		// Maps this tile's depth to its layer name. A later tile at the same depth overwrites the
		// entry.
		LevelManager.instance.getCurrentLevel().m_layer_index[tile_data.depth] = tile_data.layer;
		if (SaveManager.INST.loaded)
		{
			TileSaveData tileSaveData = SaveManager.INST.getTileSaveData(a_index);
			if (tileSaveData != null && tileSaveData.disabledGoal)
			{
				removeAsGoal();
			}
		}
	}

	/// <summary>
	/// Changes only the alpha, so the object keeps its tint.
	/// </summary>
	public void showObject(bool a_show)
	{
		if (!a_show)
		{
			if (object_sprite != null)
			{
				object_sprite.color = new Color(object_sprite.color.r, object_sprite.color.g, object_sprite.color.b, 0f);
			}
		}
		else if (object_sprite != null)
		{
			object_sprite.color = new Color(object_sprite.color.r, object_sprite.color.g, object_sprite.color.b, 1f);
		}
	}

	/// <summary>
	/// True only for ladder tiles whose original message names neither ladder end. It reads
	/// safeMessage, so clearing or disabling the message does not change the answer.
	/// </summary>
	public bool isNotBottomTopLadder()
	{
		if (!tile_data.ladder || safeMessage.Contains("topLadder") || safeMessage.Contains("bottomLadder"))
		{
			return false;
		}
		return true;
	}

	public void resetGoal()
	{
		tile_data.goal = m_safe_goal;
	}

	/// <summary>
	/// Only sets flags for other code to act on. Hiding sets fade_in, and showing sets fade_out.
	/// </summary>
	public void fadeObject(bool a_show)
	{
		if (!a_show)
		{
			fade_in = true;
			fade_out = false;
		}
		else
		{
			fade_out = true;
			fade_in = false;
		}
	}

	public void resetLink()
	{
		LINK = m_safe_link;
	}

	public void resetZ()
	{
		setZ(z_safe);
	}

	/// <summary>
	/// Moves only the floor sprite. The object sprite keeps its own z.
	/// </summary>
	public void setZ(float a_z)
	{
		z_value = a_z;
		if (tile_sprite != null)
		{
			tile_sprite.transform.position = new Vector3(tile_sprite.transform.position.x, tile_sprite.transform.position.y, z_value);
		}
	}

	public bool hasLinkedtiles()
	{
		if (m_linked_tiles.Count > 0)
		{
			return true;
		}
		return false;
	}

	public bool hasBackLinkedtiles()
	{
		if (m_back_linked_tiles.Count > 0)
		{
			return true;
		}
		return false;
	}

	public void removeLinkedTiles()
	{
		// Iterates a copy because removeLinkedTile removes entries from m_linked_tiles during the
		// loop.
		List<Tile> list = new List<Tile>(m_linked_tiles);
		for (int i = 0; i < list.Count; i++)
		{
			removeLinkedTile(list[i]);
		}
		list.Clear();
	}

	/// <summary>
	/// Removes the forward link, one matching back link and the search-graph neighbour.
	/// </summary>
	public void removeLinkedTile(Tile a_tile)
	{
		m_linked_tiles.Remove(a_tile);
		for (int i = 0; i < m_back_linked_tiles.Count; i++)
		{
			if (a_tile.index == m_back_linked_tiles[i].index)
			{
				m_back_linked_tiles.Remove(a_tile);
				break;
			}
		}
		search_node.m_neighbours.Remove(a_tile.search_node);
	}

	/// <summary>
	/// A null tile is rejected with a warning. A self-link is logged but still added. A tile with
	/// the same index as an existing link is ignored, and the search neighbour is added only once.
	/// </summary>
	public void addLinkedTile(Tile a_tile)
	{
		if (a_tile == null)
		{
			Debug.LogWarning("Trying to add null tile link");
			return;
		}
		if (a_tile.index == index)
		{
			Debug.LogError("LINKING TILE TO TILE " + tile_data.tile_index);
		}
		if (a_tile != null && a_tile.tile_data.tile_index.x == 10f && a_tile.tile_data.tile_index.y == 50f && a_tile.tile_data.layer == "room4between")
		{
			Debug.Log("SDSD");
		}
		if (hasLink(a_tile))
		{
			return;
		}
		m_linked_tiles.Add(a_tile);
		if (!search_node.hasNeighbour(a_tile.search_node))
		{
			search_node.addToNeighbours(a_tile.search_node);
		}
	}

	/// <summary>
	/// Back links are recorded only here and are not added to search_node.
	/// </summary>
	public void addBackLinkedTile(Tile a_tile)
	{
		if (a_tile.index == index)
		{
			Debug.LogError("LINKING TILE TO TILE");
		}
		if (hasBackLink(a_tile))
		{
			return;
		}
		m_back_linked_tiles.Add(a_tile);
	}

	public bool hasBackLinedTileOf(string a_name)
	{
		for (int i = 0; i < m_back_linked_tiles.Count; i++)
		{
			if (m_back_linked_tiles[i].tile_data.name == a_name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Requires at least one back link. An empty list throws ArgumentOutOfRangeException.
	/// </summary>
	public Tile getBackLinkedTile()
	{
		return m_back_linked_tiles[0];
	}

	/// <summary>
	/// Requires at least one link. Check hasLinkedtiles first.
	/// </summary>
	public Tile getLinkedTile()
	{
		return m_linked_tiles[0];
	}

	/// <summary>
	/// Appends to the caller's list rather than replacing it. Tiles that unlock doors are included
	/// only while Repin.inst.scared is true.
	/// </summary>
	public void getLinkedTiles(List<Tile> add_list)
	{
		for (int i = 0; i < m_linked_tiles.Count; i++)
		{
			if (m_linked_tiles[i].tile_data.unlockDoor.Length == 0 || (m_linked_tiles[i].tile_data.unlockDoor.Length > 0 && Repin.inst.scared))
			{
				add_list.Add(m_linked_tiles[i]);
			}
		}
	}

	/// <summary>
	/// Matches by index, not by reference. hasLink does the same and treats null as absent.
	/// </summary>
	public bool hasBackLink(Tile a_tile)
	{
		for (int i = 0; i < m_back_linked_tiles.Count; i++)
		{
			if (m_back_linked_tiles[i].index == a_tile.index)
			{
				return true;
			}
		}
		return false;
	}

	public bool hasLink(Tile a_tile)
	{
		if (a_tile == null)
		{
			return false;
		}
		for (int i = 0; i < m_linked_tiles.Count; i++)
		{
			if (m_linked_tiles[i].index == a_tile.index)
			{
				return true;
			}
		}
		return false;
	}

	public bool isEqual(Tile a_tile)
	{
		if (a_tile.index == index)
		{
			return true;
		}
		return false;
	}

	public bool LOCKED
	{
		get
		{
			return m_locked;
		}
		set
		{
			m_locked = value;
		}
	}

	public bool OCCUPIED
	{
		get
		{
			return m_occupied;
		}
		set
		{
			m_occupied = value;
		}
	}

	/// <summary>
	/// Reloads the countdown from the item string, which stays 0 if it is not a number. It then
	/// starts every switch named in unlockDoor, so 'a:b' starts two.
	/// </summary>
	public void resetVisitedTimer()
	{
		float.TryParse(tile_data.item, out m_reset_visited);
		m_reset_timer_on = false;
		string[] switchNames = tile_data.unlockDoor.Split(':');
		for (int i = 0; i < switchNames.Length; i++)
		{
			LevelManager.instance.startTimedSwitch(this, true, LevelManager.instance.closestTimedSwitchFloor(tile_data.position, switchNames[i]).isInner());
		}
	}

	/// <summary>
	/// True while the countdown is strictly between 0 and its full value. With item '5', 3.2
	/// seconds left gives true, but a freshly loaded 5 gives false.
	/// </summary>
	public bool isResetRunning()
	{
		float result = 0f;
		float.TryParse(tile_data.item, out result);
		if (m_reset_visited < result && m_reset_visited > 0f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A timed switch unlocks doors, carries its duration in the item string and is not
	/// single_linked.
	/// </summary>
	public bool isTimedSwitch()
	{
		if (tile_data.unlockDoor.Length > 0 && tile_data.item.Length > 0 && !tile_data.single_linked)
		{
			return true;
		}
		return false;
	}

	public bool visited
	{
		get
		{
			return item_visited;
		}
		// Every write is stored in the tile's save data. Setting true on a timed switch loads the
		// duration and starts the nearest switch. Setting false on a door switch refreshes
		// m_door_switch_interface, which must then be assigned.
		set
		{
			item_visited = value;
			SaveManager.INST.getTileSaveData(index).visited = value;
			if (!value && tile_data.unlockDoor.Length > 0 && tile_data.message.Length == 0)
			{
				Debug.Log("Warning, setting switch to unvisited without timer");
			}
			if (value && isTimedSwitch())
			{
				Debug.Log("Start reset timer for visited");
				float.TryParse(tile_data.item, out m_reset_visited);
				m_reset_timer_on = false;
				TimedSwitch a_switch = LevelManager.instance.closestTimedSwitchFloor(tile_data.position, tile_data.unlockDoor);
				LevelManager.instance.startTimedSwitch(this, start_directly, a_switch.isInner());
			}
			else if (!value && tile_data.unlockDoor.Length > 0)
			{
				Debug.Log("Update gate");
				m_door_switch_interface.updateStatus();
			}
		}
	}

	public string LINK
	{
		get
		{
			return tile_data.link;
		}
		set
		{
			tile_data.link = value;
		}
	}

	public bool SOLID
	{
		get
		{
			return false;
		}
		set
		{
			tile_data.solid = value;
		}
	}

	public bool DISABLED
	{
		get
		{
			return isDisabled;
		}
		// Ignored entirely while LOCKED. With debug tiles off, it shows or hides the floor sprite
		// to match.
		set
		{
			if (!m_locked)
			{
				isDisabled = value;
				if (!LevelManager.instance.m_show_debug_tiles && value)
				{
					tile_sprite.gameObject.SetActive(false);
				}
				else if (!LevelManager.instance.m_show_debug_tiles)
				{
					tile_sprite.gameObject.SetActive(true);
				}
			}
		}
	}

	public void showDebug(bool a_value)
	{
		tile_sprite.gameObject.SetActive(a_value);
	}

	public bool BRIDGE
	{
		get
		{
			return tile_data.bridge;
		}
		set
		{
			tile_data.bridge = value;
		}
	}

	/// <summary>
	/// Marking makes the floor sprite fully transparent, and unmarking restores it.
	/// </summary>
	public void setMarked(bool a_marked)
	{
		if (a_marked)
		{
			if (tile_sprite != null)
			{
				tile_sprite.color = new Color(tile_sprite.color.r, tile_sprite.color.g, tile_sprite.color.b, 0f);
			}
		}
		else if (tile_sprite != null)
		{
			tile_sprite.color = new Color(tile_sprite.color.r, tile_sprite.color.g, tile_sprite.color.b, 1f);
		}
	}

	/// <summary>
	/// Disabling empties m_object_name so the tile reads as having no object, and enabling restores
	/// the name from the safe copy. The sprite is toggled only when a_deactivate is true.
	/// </summary>
	public void disableObject(bool a_disable, bool a_deactivate = true)
	{
		if (m_object_name_safe == string.Empty)
		{
			return;
		}
		if (a_disable)
		{
			m_object_name = string.Empty;
		}
		else
		{
			m_object_name = m_object_name_safe;
		}
		if (a_deactivate)
		{
			object_sprite.gameObject.SetActive(!a_disable);
		}
	}

	/// <summary>
	/// A positive time makes update restore the message when it runs out. Otherwise the message
	/// stays empty until resetMessage is called.
	/// </summary>
	public void disableMessage(float a_time = -1f)
	{
		tile_data.message = string.Empty;
		if (a_time > 0f)
		{
			disable_timer = a_time;
		}
	}

	public void resetLadder()
	{
		tile_data.ladder = m_safe_ladder;
	}

	public void resetMessage()
	{
		tile_data.message = safeMessage;
	}

	public string getSafeMessage()
	{
		return safeMessage;
	}

	public void printLinkedTiles()
	{
		Debug.Log("Print linked tiles " + tile_data.tile_index);
		foreach (Tile item in m_linked_tiles)
		{
			Debug.Log(item.tile_data.name);
		}
	}

	/// <summary>
	/// Uses Time.deltaTime, so it must run once per frame.
	/// </summary>
	public void update()
	{
		if (disable_timer > 0f)
		{
			disable_timer -= Time.deltaTime;
			if (disable_timer < 0f)
			{
				resetMessage();
				disable_timer = -1f;
			}
		}
		// m_reset_timer_on is set false by the methods above, so this countdown runs only after
		// something sets it true.
		if (m_reset_timer_on && start_directly)
		{
			m_reset_visited -= Time.deltaTime;
			if (m_reset_visited < 0f)
			{
				Debug.Log("Reset visited");
				// Writes the field directly instead of using visited, so the save data and
				// m_door_switch_interface are not touched here. LevelManager updates the door
				// switch instead.
				item_visited = false;
				LevelManager.instance.updateDoorSwitch(this);
				m_reset_visited = -1f;
				m_reset_timer_on = false;
				Repin.inst.door_closed = LevelManager.instance.getGateTile(this);
			}
		}
	}
}

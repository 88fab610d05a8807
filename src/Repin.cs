/*
 * Stores the shared state of one character, reachable through the static inst. That state covers
 * its current and target tiles, blocks, bells, ladders, darkness and movement flags. Other scripts
 * read and write these fields directly. The class itself only adds lookups that match tiles by
 * their index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Repin : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awoken Repin and is unset before any
	/// Awake runs.
	/// </summary>
	public static Repin inst;
	//--Geting standing on tile in darkness
	[HideInInspector]
	public bool inDarkness = false;
	//--Waiting of camera movement
	[HideInInspector]
	public bool waitForCamera = false;
	//--Setting if rest will affect (Start)
	[HideInInspector]
	public bool canAffect = true;
	[HideInInspector]
	public bool canStart = true;
	//--Setting if rest will affect (After onStopMove)
	[HideInInspector]
	public bool restCanAffect = false;
	//--Direction of repin
	[HideInInspector]
	public string repin_direction = string.Empty;
	//--Patrol Point association
	[HideInInspector]
	public string association = string.Empty;
	[HideInInspector]
	public string push = string.Empty;
	//--Fence stuff
	[HideInInspector]
	public bool stuckOnFence = false;
	//--Water stuff
	[HideInInspector]
	public bool water = false;
	//--Traveling Upper tile
	[HideInInspector]
	public string upper_tile = string.Empty;

	[HideInInspector]
	public string tempUpgrade = string.Empty;

	[HideInInspector]
	public bool lampHasChange = false;

	[HideInInspector]
	public bool repinClose = false;

	[HideInInspector]
	public bool isWalking = false;

	[HideInInspector]
	public bool isStuck = false;

	[HideInInspector]
	public bool hasKey = false;

	[HideInInspector]
	public RepinMirror repin_mirror = null;

	[HideInInspector]
	public bool in_stair = false;

	[HideInInspector]
	public bool at_gate = false;

	[HideInInspector]
	public GameObject blockGameObject;

	[HideInInspector]
	public GameObject lockedObject;

	[HideInInspector]
	public Box box;

	[HideInInspector]
	public Block hasBlock;

	[HideInInspector]
	public RepinLight darknessLight;

	[HideInInspector]
	public Block setLadderBlock;

	[HideInInspector]
	public Block withinIllumination;

	[HideInInspector]
	public Tile door_closed = null;

	[HideInInspector]
	public Vector3 offset;

	[HideInInspector]
	public RepinWalk repin_walk;

	[HideInInspector]
	public bool block_is_moving = false;

	[HideInInspector]
	public bool start_walking = false;

	[HideInInspector]
	public bool in_intro = false;

	[HideInInspector]
	private bool isScared = false;

	[HideInInspector]
	public bool endedBlock = false;

	[HideInInspector]
	public bool isWaiting = false;

    [HideInInspector]
    public MoveAble moveAble;

	[HideInInspector]
	public Bell bell;

	[HideInInspector]
	public Bell lastBell;

	[HideInInspector]
	public BellAutomatic to_auto_bell;

	[HideInInspector]
	public bool onBlockLadder = false;

	[HideInInspector]
	private Tile current_target = null;

	[HideInInspector]
	public Tile last_target;

	[HideInInspector]
	public Tile ladder_tile;

	[HideInInspector]
	public tk2dSpriteAnimator m_wolf;

	[HideInInspector]
	public bool isHurt = false;

	[HideInInspector]
	public bool slide = false;

	[HideInInspector]
	public bool suddenStop = false;

	[HideInInspector]
	public bool shouldStop = false;

	[HideInInspector]
	public Tile knockedDoor;

	[HideInInspector]
	public bool forceScareIdle = false;

	[HideInInspector]
	public Tile fallToTile;

	[HideInInspector]
	public Tile onTile;

	/// <summary>
	/// Filled and read elsewhere. This class only creates the empty dictionary.
	/// </summary>
	[HideInInspector]
	public Dictionary<string,Color> lightning_colors = new Dictionary<string, Color>();

	/// <summary>
	/// Maps a string key to a tile. upperFromTile searches it in reverse, from tile to key.
	/// </summary>
	[HideInInspector]
	public Dictionary<string,Tile> upper_tiles = new Dictionary<string,Tile>();

	/// <summary>
	/// Never created here, so isBridteTile needs it assigned before use.
	/// </summary>
	[HideInInspector]
	public List<Tile> bridge_tiles;

	[HideInInspector]
	public List<Tile> target_tiles;

	[HideInInspector]
	public bool canGoToWaypoint = true;

	[HideInInspector]
	public bool handleAfterOSF = true;

	public void Awake()
	{
		Debug.Log("Create Repin");
		inst = this;
	}

	public void Start()
	{
		Debug.Log("Start Repin");
	}

	/// <summary>
	/// Matches by tile index rather than by reference, so any Tile with the same index counts. It
	/// returns false on an empty list.
	/// </summary>
	public bool isBridteTile(Tile a_tile)
	{
		for (int i = 0; i < bridge_tiles.Count; i++)
		{
			if (bridge_tiles[i].index == a_tile.index)
				return true;
		}

		return false;
	}

	/// <summary>
	/// A plain wrapper over the private current_target, with no side effects on get or set.
	/// </summary>
	public Tile target
	{
		get
		{ 
			return current_target;
		}
		set
		{ 
			current_target = value;
		}
	}

	/// <summary>
	/// Exposes the private isScared with no extra logic.
	/// </summary>
	public bool scared
	{
		get { return isScared; }
		set { isScared = value; }
	}

	/// <summary>
	/// Returns the key of the first entry whose tile index matches, or an empty string if none
	/// does. If several keys share an index, the dictionary's enumeration order decides which key
	/// is returned.
	/// </summary>
	public string upperFromTile(Tile a_tile)
	{
		foreach (KeyValuePair<string,Tile> _pair in upper_tiles)
		{
			if (_pair.Value.index == a_tile.index)
				return _pair.Key;
		}

		return string.Empty;
	}

	/// <summary>
	/// Unlike isBridteTile, this returns false for a null list and skips null entries. For example,
	/// a list of [null, tile 5] with a_tile at index 5 returns true.
	/// </summary>
	public bool isTargetTile(Tile a_tile)
	{
		if (target_tiles == null)
			return false;

		for (int i = 0; i < target_tiles.Count; i++)
		{
			if (target_tiles[i]!=null && target_tiles[i].index == a_tile.index)
				return true;
		}

		return false;
	}
}

using UnityEngine;

// Data structure for containing the name of the level as well as the starting spot on a Tile to get to this level
// as well as where you wind up, the level filename, and the tile that will take you there
public class LevelInfo
{
	public string current_level;
	public string current_start_tile;
	public string past_level;
	public string past_start_tile;
	public string past_goal_tile;

	public LevelInfo()
	{

	}

	public LevelInfo(string a_current_level, string a_current_start_tile,
	                 string a_past_level, string a_past_start_tile,
	                 string a_past_goal_tile)
	{
		current_level = a_current_level;
		current_start_tile = a_current_start_tile;
		past_level = a_past_level;
		past_start_tile = a_past_start_tile;
		past_goal_tile = a_past_goal_tile;
	}

	/// <summary>
	/// Matches only when both the level and the start tile are equal, using ordinal string
	/// equality.
	/// </summary>
	public bool leadsTo(string a_current_level, string a_current_start_tile)
	{
		if (a_current_level == current_level &&
		    a_current_start_tile == current_start_tile)
			return true;
		return false;
	}

	/// <summary>
	/// Checks only past_level and past_start_tile, and ignores past_goal_tile.
	/// </summary>
	public bool comesFrom(string a_current_level, string a_current_start_tile)
	{
		if (a_current_level == past_level &&
		    a_current_start_tile == past_start_tile)
			return true;
		return false;
	}
}

using UnityEngine;

public class TileLink 
{
	/// <summary>
	/// Both ids stay -1 only if never set; the constructor always overwrites them.
	/// </summary>
	public int tile_a = -1;
	public int tile_b = -1;

	/// <summary>
	/// Tile link - stores a pair of linked tile id's.
	/// </summary>
	/// <param name="a_link">A_link.</param>
	/// <param name="b_link">B_link.</param>
	public TileLink(int a_link, int b_link) {
		tile_a = a_link;
		tile_b = b_link;
	}


}

using UnityEngine;

public class LevelLayer
{
	public Tile[,] m_tile_lookup;
	public string m_name = string.Empty;
	public Vector2 m_size = Vector2.zero;

	/// <summary>
	/// Makes a level layer. Use this for generating a level artist.
	/// </summary>
	/// <param name="a_name">A_name.</param>
	/// <param name="a_size">A_size.</param>
	public LevelLayer(string a_name, Vector2 a_size) {
		m_name = a_name;
		m_size = a_size;

		// One extra slot per axis, so positions 0 through size inclusive are valid; a size of (10,
		// 5) gives an 11 by 6 array.
		m_tile_lookup = new Tile[(int)a_size.x + 1, (int)a_size.y + 1];
	}

	/// <summary>
	/// Adds the tile to the layer. Don't add tiles to the same position.
	/// </summary>
	/// <returns><c>true</c>, if tile was added, <c>false</c> otherwise.</returns>
	/// <param name="a_x">The x coordinate.</param>
	/// <param name="a_y">The y coordinate.</param>
	/// <param name="a_tile">The tile to store by reference.</param>
	public bool addTile(int a_x, int a_y, Tile a_tile) {

		// Bounds are inclusive of m_size to match the extra array slot; out-of-range positions are
		// rejected instead of throwing.
		if (a_x > m_size.x || a_y > m_size.y || a_x < 0 || a_y < 0) {
			return false;
		}

		// An existing tile at this position is overwritten without warning.
		m_tile_lookup [a_x, a_y] = a_tile;

		return true;
	}

	/// <summary>
	/// Gets the tile at the specified x coordinate and y coordinate.
	/// </summary>
	/// <param name="a_x">The x coordinate.</param>
	/// <param name="a_y">The y coordinate.</param>
	public Tile tileAt(int a_x, int a_y) {
		// Out-of-range positions give null, the same as an empty slot.
		if (a_x > m_size.x || a_y > m_size.y || a_x < 0 || a_y < 0) {
			return null;
		}

		return m_tile_lookup [a_x, a_y];
	}


}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid node for the shortest-path search, linking the tile that made it to its neighbouring nodes.
/// </summary>
public class SearchNode
{
	public int x;
	public int y;
	public int distance;
	public bool visited;
	public Tile owner; // The tile that created the search node. 
	public int id = -1;
	public List<SearchNode> m_neighbours = new List<SearchNode>();

	/// <summary>
	/// Direction fields hold indexes into m_neighbours; -1 means no neighbour that way, so they
	/// must be set after the matching node is added.
	/// </summary>
	public int up = -1;
	public int down = -1;
	public int left = -1;
	public int right = -1;

	/// <summary>
	/// Search Node - Allows for constructing Djikstra Search Nodes to use in search algorithm.
	/// </summary>
	public SearchNode() {
		// Coordinates and distance start at -1 to mark a node not yet placed or reached.
		x = -1;
		y = -1;
		distance = -1;
		visited = false;
	}

	public void neighBoursToNodes(ref List<Tile> a_add_list) {
		for (int l_i = 0; l_i < m_neighbours.Count; l_i++) {
			a_add_list.Add(m_neighbours [l_i].owner);
		}
	}

	/// <summary>
	/// Evaluates if there is a tile in a specific direction and returns it if so.
	/// </summary>
	/// <param name="a_direction">A_direction.</param>
	public Tile tileFromDirection(Vector2 a_direction) {
		// Only exact unit vectors match; a diagonal, a scaled vector or a missing neighbour
		// returns null.
		if (a_direction.x == 0 && a_direction.y == 1 && up != -1) {
			return m_neighbours[up].owner;
		} else if (a_direction.x == 0 && a_direction.y == -1 && down != -1) {
			return m_neighbours[down].owner;
		} else if (a_direction.x == 1 && a_direction.y == 0 && right != -1) {
			return m_neighbours[right].owner;
		} else if (a_direction.x == -1 && a_direction.y == 0 && left != -1) {
			return m_neighbours[left].owner;
		} else {
			return null;
		}
	}

	public bool hasNeighbour(SearchNode a_search_node) {
		return m_neighbours.Contains (a_search_node);
	}


	public void addToNeighbours(SearchNode a_node) {
		if (x == 9 && y == 51) {
			Debug.Log ("VSADS");
		}
		m_neighbours.Add (a_node);
	}
}

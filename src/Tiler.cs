/*
 * Fills a rectangle with copies of a Resources prefab as children of this object: size.x columns
 * by size.y rows, spaced by the first copy's renderer bounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tiler : MonoBehaviour
{
	public string tile_type = string.Empty;

	public Vector2 size;

	private List<GameObject> tiles = new List<GameObject>();

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void clear()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			Object.DestroyImmediate(tiles[i]);
		}
		tiles.Clear();
	}

	/// <summary>
	/// Clears earlier copies first. Size (3,2) with a 0.64-wide prefab places six copies at x
	/// offsets 0, 0.64 and 1.28.
	/// </summary>
	public void populate()
	{
		clear();
		Vector2 zero = Vector2.zero;
		for (int i = 0; (float)i < size.x; i++)
		{
			for (int j = 0; (float)j < size.y; j++)
			{
				GameObject gameObject = (GameObject)Object.Instantiate(Resources.Load(tile_type));
				if (zero == Vector2.zero)
				{
					zero = new Vector2(gameObject.GetComponent<Renderer>().bounds.size.x, gameObject.GetComponent<Renderer>().bounds.size.y);
				}
				gameObject.transform.position = new Vector3(base.transform.position.x + (float)i * zero.x, base.transform.position.y + (float)j * zero.y, base.transform.position.z);
				gameObject.transform.parent = base.transform;
				tiles.Add(gameObject);
			}
		}
	}
}

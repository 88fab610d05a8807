// Stand-in for tk2dSpriteCollectionData and tk2dSpriteDefinition (2D Toolkit plug-in): a sprite
// collection is a list of sprite names, each a blank placeholder quad of a given size (the art is
// not here). The host makes collections in code with Create/AddSprite; ids are list indices.
using System;
using System.Collections.Generic;
using UnityEngine;

// One sprite of a collection: its name, the 4 corners of its quad (lower-left, lower-right,
// upper-left, upper-right) and boundsData = { center, size } in the sprite's local space.
[Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	public Vector3[] positions;
	public Vector3[] boundsData;

	public tk2dSpriteDefinition(string name, Vector2 size)
	{
		this.name = name ?? "";
		float w = size.x * 0.5f, h = size.y * 0.5f;
		positions = new Vector3[] { new Vector3(-w, -h, 0f), new Vector3(w, -h, 0f), new Vector3(-w, h, 0f), new Vector3(w, h, 0f) };
		boundsData = new Vector3[] { Vector3.zero, new Vector3(size.x, size.y, 0f) };
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	// Size of a sprite added without its own size.
	public Vector2 unitSize = Vector2.one;
	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

	private tk2dSpriteDefinition blank;
	private HashSet<string> reported;

	// Host helper: a new GameObject named `name` holding a collection of the given sprites, all of
	// size unitSize. Ids follow the order of the names, starting at 0.
	public static tk2dSpriteCollectionData Create(string name, Vector2 unitSize, params string[] spriteNames)
	{
		GameObject go = new GameObject(name);
		tk2dSpriteCollectionData c = go.AddComponent<tk2dSpriteCollectionData>();
		c.unitSize = unitSize;
		if (spriteNames != null)
		{
			foreach (string s in spriteNames) c.AddSprite(s);
		}
		return c;
	}

	// Host helper: appends a sprite of size unitSize and gives its id.
	public int AddSprite(string name)
	{
		spriteDefinitions.Add(new tk2dSpriteDefinition(name, unitSize));
		return spriteDefinitions.Count - 1;
	}

	// An unknown name gives 0.
	public int GetSpriteIdByName(string name) { return GetSpriteIdByName(name, 0); }

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Count; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		}
		return defaultValue;
	}

	public bool IsValidSpriteId(int id) { return id >= 0 && id < spriteDefinitions.Count && spriteDefinitions[id] != null; }

	// The definition of an id; an invalid id gives a blank one of unit size.
	public tk2dSpriteDefinition GetDefinition(int id)
	{
		if (IsValidSpriteId(id)) return spriteDefinitions[id];
		if (blank == null) blank = new tk2dSpriteDefinition("", unitSize);
		return blank;
	}

	// Logs a missing sprite name once per collection.
	internal void ReportMissing(string spriteName)
	{
		if (reported == null) reported = new HashSet<string>();
		if (reported.Add(spriteName ?? "")) Debug.Log("tk2d: sprite '" + spriteName + "' is not in collection '" + name + "'");
	}
}

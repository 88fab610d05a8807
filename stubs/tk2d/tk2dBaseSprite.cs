// Stand-in for tk2dBaseSprite and tk2dSprite (2D Toolkit plug-in): a sprite shows one definition of
// a sprite collection. Nothing is drawn; it keeps its collection, sprite id, color, scale and
// sorting order, and gives bounds from the definition's size times scale. It makes sure its object
// has a MeshFilter (with a mesh) and a MeshRenderer, whose localBounds it keeps up to date.
using System;
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		UpperLeft, UpperRight, LowerLeft, LowerRight
	}

	private static tk2dSpriteDefinition noCollectionDefinition;

	private tk2dSpriteCollectionData collection;
	private int _spriteId;
	private Color _color = Color.white;
	private Vector3 _scale = Vector3.one;
	private int _sortingOrder;

	protected virtual void Awake()
	{
		EnsureRenderer();
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; UpdateRendererBounds(); }
	}

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; UpdateRendererBounds(); }
	}

	public int SortingOrder
	{
		get { return _sortingOrder; }
		set { _sortingOrder = value; }
	}

	// The definition shown; a blank one when there is no collection or the id is not in it.
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection != null) return collection.GetDefinition(_spriteId);
			if (noCollectionDefinition == null) noCollectionDefinition = new tk2dSpriteDefinition("", Vector2.one);
			return noCollectionDefinition;
		}
	}

	public void SetSprite(int newSpriteId)
	{
		_spriteId = newSpriteId;
		UpdateRendererBounds();
	}

	// False (and the sprite unchanged) when the name is not in the collection.
	public bool SetSprite(string spriteName)
	{
		int id = collection != null ? collection.GetSpriteIdByName(spriteName, -1) : -1;
		if (id < 0)
		{
			if (collection != null) collection.ReportMissing(spriteName);
			else Debug.Log("tk2d: SetSprite('" + spriteName + "') on '" + name + "' which has no collection");
			return false;
		}
		SetSprite(id);
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		SetSprite(newSpriteId);
	}

	public int GetSpriteIdByName(string name)
	{
		return collection != null ? collection.GetSpriteIdByName(name) : 0;
	}

	// Local-space bounds: the definition's bounds scaled by `scale`.
	public Bounds GetBounds()
	{
		Vector3[] b = CurrentSprite.boundsData;
		Vector3 c = b[0], s = b[1];
		return new Bounds(new Vector3(c.x * _scale.x, c.y * _scale.y, c.z * _scale.z),
			new Vector3(Math.Abs(s.x * _scale.x), Math.Abs(s.y * _scale.y), Math.Abs(s.z * _scale.z)));
	}

	// Adds the MeshFilter (with a mesh of the quad) and MeshRenderer a sprite object has in Unity.
	internal void EnsureRenderer()
	{
		if ((object)gameObject == null) return;
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null) mf = gameObject.AddComponent<MeshFilter>();
		if (mf.sharedMesh == null)
		{
			Mesh m = new Mesh();
			m.vertices = (Vector3[])CurrentSprite.positions.Clone();
			mf.sharedMesh = m;
		}
		if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
		UpdateRendererBounds();
	}

	private void UpdateRendererBounds()
	{
		if ((object)gameObject == null) return;
		Renderer r = GetComponent<Renderer>();
		if (r != null) r.localBounds = GetBounds();
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	// Adds a sprite showing `spriteId` of `spriteCollection` to `go`.
	public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId)
	{
		tk2dSprite s = go.AddComponent<tk2dSprite>();
		s.SetSprite(spriteCollection, spriteId);
		s.EnsureRenderer();
		return s;
	}
}

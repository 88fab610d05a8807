/*
 * Builds a strip of quad sprites that share edge vertices, and bobs the strip's first four shared
 * vertices. addPart adds two indices and two world positions per quad, so each new quad reuses the
 * previous quad's last two vertices. updateVertexPositions hands every shared position, made
 * relative to this object, to every part. move tweens positions 0 to 3 and restarts itself, so
 * addPart must run at least once before Start. clear destroys the part sprites and empties all
 * three lists.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class WaterFoam : MonoBehaviour 
{
	public List<int> global_vertex_index = new List<int>();
	public List<Vector3> vertext_positions = new List<Vector3>();
	public List<WaterFoamPart> foam_parts = new List<WaterFoamPart>();
    private void Start()
	{
		move();
	}

	public void move()
	{
		int index = 0;
		bool toLeft = true;
		float time = 0.5f;
		
		Vector3 og_pos = vertext_positions[0];
		// Vertices 0 and 1 rise 0.05 over 0.5 s and come back over the next 0.5 s. Vertices 2 and
		// 3 dip by the same amount. Each return tween is delayed by the length of the first tween.
		DOTween.To(()=> vertext_positions[0], x=>vertext_positions[0] = x, new Vector3(og_pos.x, og_pos.y+0.05f, og_pos.z), time).SetEase(Ease.Linear);
		DOTween.To(()=> vertext_positions[0], x=>vertext_positions[0] = x, og_pos, time).SetEase(Ease.Linear).SetDelay(time);

		og_pos = vertext_positions[1];
		DOTween.To(()=> vertext_positions[1], x=>vertext_positions[1] = x, new Vector3(og_pos.x, og_pos.y+0.05f, og_pos.z), time).SetEase(Ease.Linear);
		DOTween.To(()=> vertext_positions[1], x=>vertext_positions[1] = x, og_pos, time).SetEase(Ease.Linear).SetDelay(time);

		og_pos = vertext_positions[2];
		DOTween.To(()=> vertext_positions[2], x=>vertext_positions[2] = x, new Vector3(og_pos.x, og_pos.y-0.05f, og_pos.z), time).SetEase(Ease.Linear);
		DOTween.To(()=> vertext_positions[2], x=>vertext_positions[2] = x, og_pos, time).SetEase(Ease.Linear).SetDelay(time);

		og_pos = vertext_positions[3];
		DOTween.To(()=> vertext_positions[3], x=>vertext_positions[3] = x, new Vector3(og_pos.x, og_pos.y-0.05f, og_pos.z), time).SetEase(Ease.Linear).OnUpdate(updateVertexPositions);
		// Only vertex 3's tweens push positions into the parts on each update. Its return tween
		// calls move again when it finishes, so the cycle repeats every second.
		DOTween.To(()=> vertext_positions[3], x=>vertext_positions[3] = x, og_pos, time).SetEase(Ease.Linear).SetDelay(time).OnComplete(move).OnUpdate(updateVertexPositions);

	}

	void Update()
	{
	}

	private void OnDrawGizmos()
	{
	}


	public void clear()
	{
		global_vertex_index.Clear();
		vertext_positions.Clear();
		for (int i = 0; i < foam_parts.Count; i++) 
		{
			// update position of every vert
			foam_parts[i].sprite.CurrentSprite.positions[0] = new Vector3(-0.2f, -0.2f, 0f);
			foam_parts[i].sprite.CurrentSprite.positions[1] = new Vector3(-0.2f, 0.2f, 0f);
			foam_parts[i].sprite.CurrentSprite.positions[3] = new Vector3(0.2f, 0.2f, 0f);
			foam_parts[i].sprite.CurrentSprite.positions[2] = new Vector3(0.2f, -0.2f, 0f);
			// Changes to sharedMesh vertices outlast this object, so the corners are reset to a
			// 0.4-unit square before the sprite is destroyed.
			foam_parts[i].sprite.GetComponent<MeshFilter>().sharedMesh.vertices = foam_parts[i].sprite.CurrentSprite.positions;
			DestroyImmediate(foam_parts[i].sprite.gameObject);
		}
		foam_parts.Clear();
	}

	public void updateVertexPositions()
	{
		for (int j = 0; j < vertext_positions.Count; j++) 
		{
			for (int i = 0; i < foam_parts.Count; i++)
			{
				// update position of every vert
				foam_parts[i].updateVertex(j, vertext_positions[j]-transform.position);
			}
		}
	}

	public void addPart()
	{
		if(global_vertex_index.Count==0)
		{
			global_vertex_index.Add(global_vertex_index.Count);
			global_vertex_index.Add(global_vertex_index.Count);
		}

		global_vertex_index.Add(global_vertex_index.Count);
		global_vertex_index.Add(global_vertex_index.Count);

		int added = global_vertex_index.Count;
		// Example: the first call leaves four indices, so the part gets {0,1,2,3}. The second call
		// leaves six, so the part gets {2,3,4,5} and shares indices 2 and 3.
		foam_parts.Add(new WaterFoamPart(new int[]{added-4, added-3, added-2, added-1}));
		foam_parts[foam_parts.Count-1].sprite.transform.position = transform.position;
		Vector3[] new_verts = foam_parts[foam_parts.Count-1].sprite.CurrentSprite.positions;
		if(vertext_positions.Count==0)
		{
			vertext_positions.Add(transform.position+new_verts[added-4]);
			vertext_positions.Add(transform.position+new_verts[added-3]);
		}
		// The part's first two corners are moved onto the last two stored world positions,
		// converted back to local, which joins the quads. new_verts is this same positions array.
		foam_parts[foam_parts.Count-1].sprite.CurrentSprite.positions[0] = vertext_positions[added-4]-transform.position;
		foam_parts[foam_parts.Count-1].sprite.CurrentSprite.positions[1] = vertext_positions[added-3]-transform.position;

		vertext_positions.Add(transform.position+new_verts[2]);
		vertext_positions.Add(transform.position+new_verts[3]);
	}
}

/*
 * Holds one instance of the foam prefab whose four mesh vertices follow external vertex indices,
 * using a private copy of the sprite's positions.
 */
using UnityEngine;

[System.Serializable()]
public class WaterFoamPart {
	
	public tk2dSprite sprite;
	public int[] vertex_index = new int[4];
	private Vector3[] positions;
	public WaterFoamPart(params int[] a_index){
	
		vertex_index[0] = a_index[0];
		vertex_index[1] = a_index[1];
		vertex_index[2] = a_index[2];
		vertex_index[3] = a_index[3];
	
		sprite = ((GameObject)Object.Instantiate(Resources.Load("WaterFoam"))).GetComponent<tk2dSprite>();
		positions = (Vector3[])sprite.CurrentSprite.positions.Clone();
		
	}
	
	public void updateVertex(int a_index,Vector3 a_position){
		
		bool update = false;
		
		// Every slot matching a_index is updated, so duplicates move several corners; the mesh is
		// rewritten only on a match.
		for(int i = 0 ; i < vertex_index.Length ; ++i){
			
			if(vertex_index[i] == a_index){
				update = true;
				positions[i] = a_position;
			}
			
		}
		
		if(update){
			
			sprite.gameObject.GetComponent<MeshFilter>().mesh.vertices = positions;
			
		}
		
	}

}

using UnityEngine;

public class LevelMenuCircle : MonoBehaviour {

	public tk2dSpriteCollectionData sprite_data;
	private GameObject circle;
	
	// Use this for initialization
	void Start () {
	
		circle = new GameObject();
		circle.transform.position = transform.position;
		circle.transform.parent = transform;
		circle.transform.localScale = new Vector3(1, 1, 1);
		// Adds a tk2d sprite showing the "level_menu_circ" entry of sprite_data; the name must
		// exist in that collection.
		tk2dSprite.AddComponent(circle, sprite_data, sprite_data.GetSpriteIdByName("level_menu_circ"));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

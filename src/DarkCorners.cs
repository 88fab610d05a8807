/*
 * Collects the tk2d sprites under this object at start and, when setAnchors is called, moves four
 * of them onto the level camera's corner anchors, keeping each sprite's own depth.
 */
using System.Collections.Generic;
using UnityEngine;

public class DarkCorners : MonoBehaviour {

	public tk2dSprite[] sprts;
	public List<tk2dSprite> sprites = new List<tk2dSprite>();

	// Use this for initialization
	void Start () {
		sprts = GetComponentsInChildren<tk2dSprite>();
		foreach( tk2dSprite s in sprts ) {
			sprites.Add(s);
		}

	}

	/// <summary>
	/// Needs Start to have run and at least four child sprites; index 0 goes to lower left, 1 to
	/// lower right, 2 to upper right and 3 to upper left.
	/// </summary>
	public void setAnchors() {

		Vector3 pos = LevelManager.instance.camera().anchors["lowerLeft"].transform.position;
		sprts[0].transform.position = new Vector3( pos.x , pos.y , sprts[0].transform.position.z );

		pos = LevelManager.instance.camera().anchors["upperLeft"].transform.position;
		sprts[3].transform.position = new Vector3( pos.x , pos.y , sprts[3].transform.position.z );

		pos = LevelManager.instance.camera().anchors["upperRight"].transform.position;
		sprts[2].transform.position = new Vector3( pos.x , pos.y , sprts[2].transform.position.z );

		pos = LevelManager.instance.camera().anchors["lowerRight"].transform.position;
		sprts[1].transform.position = new Vector3( pos.x , pos.y , sprts[1].transform.position.z );
	}

	// Update is called once per frame
	void Update () {
	
	}
}

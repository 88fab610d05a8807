/*
 * Makes a level-menu node drift around its starting point and, while a next level is linked, keeps
 * a two-point LineRenderer joining the two nodes. Start adds the node to the shared list, stores
 * its home position and adds highlight components before the first drift.
 */
using UnityEngine;
using DG.Tweening;

public class LevelMenuSelection : MonoBehaviour {

	public string level = "";
	public GameObject next_level;
	private LineRenderer line_render;
	private Vector3 start_pos;
	public HighlightInterface hi;

	
	/// <summary>
	/// Shared across all instances; an entry leaves the list when it is destroyed.
	/// </summary>
	public static System.Collections.Generic.List<LevelMenuSelection>level_menu_selections = new System.Collections.Generic.List<LevelMenuSelection>();
	
	void OnDestroy () {
		level_menu_selections.Remove(this);
	}

	// Use this for initialization
	void Start () {
		level_menu_selections.Add(this);
		start_pos = transform.position;
		line_render = GetComponent<LineRenderer>();
		
		gameObject.AddComponent<HighlightableObject>();
		hi = gameObject.AddComponent<HighlightInterface>();
		
		drift();
	}
	
	public void drift(){
		// Each leg heads for a random point within 0.5 units of home on x and y and takes 4 to 8
		// seconds. OnComplete calls drift again, so every finished leg starts the next one.
		transform.DOMove(new Vector3(Random.Range(start_pos.x - 0.5f, start_pos.x + 0.5f), Random.Range(start_pos.y - 0.5f, start_pos.y + 0.5f), transform.position.z), Random.Range(4f, 8f)).SetEase(Ease.InOutSine).OnComplete(drift);
	}
	
	// Update is called once per frame
	void Update () {
		if(next_level != null){
			// Both ends of the line sit 0.1 further along z than the nodes they join.
			line_render.SetPosition(0, new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.1f));
			line_render.SetPosition(1, new Vector3(next_level.transform.position.x, next_level.transform.position.y, next_level.transform.position.z + 0.1f));
		}
	}
}

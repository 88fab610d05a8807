using UnityEngine;


/// <summary>
/// Adds highlighting to this prop when it starts.
/// </summary>
public class ApartmentElectronic : MonoBehaviour {
	HighlightableObject ho;

	public string tile_name = string.Empty;
	
	// Use this for initialization
	void Start () {
		ho = gameObject.AddComponent<HighlightableObject>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a list of track names only; no behaviour of its own.
/// </summary>
public class BGMManager : MonoBehaviour {
    public List<string> old_bgm = new List<string>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

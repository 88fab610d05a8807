/*
 * Keeps every gate in the static allGates list that LodObject searches by id. Update re-adds a
 * gate missing from the list, and OnDestroy removes it.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class LodGate : MonoBehaviour {
	public static List<LodGate> allGates = new List<LodGate>();
	public bool isActive;
	public string id = string.Empty;

	// Use this for initialization
	void Start () {
		allGates.Add (this);
	}
	
	void Update() {
		bool add = false;
		for (int i = 0; i < allGates.Count; i++) {
			if (allGates[i].GetInstanceID() == this.GetInstanceID()) {
				add=true;
			}
		}
		if (!add) {
			allGates.Add(this);
		}
	}

	void OnDestroy() {
		allGates.Remove (this);
	}
}

/*
 * Activates or deactivates every descendant of this object, depending on whether any LodGate whose
 * id is listed in connected_gates is active. Each Update rebuilds my_gates from LodGate.allGates
 * and retries init until it succeeds. It then calls show with the combined gate state. While the
 * static isLodOnCallback exists and returns false, everything is shown instead.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LodObject : MonoBehaviour {
	public bool editorLod = true;
	public List<string> connected_gates = new List<string>();
	private List<LodGate> my_gates = new List<LodGate>();
	private string initId = string.Empty;
	public static System.Func<bool> isLodOnCallback = null;

	// Use this for initialization
	void Start () {
		init();
	}
	
	public void updateGates() {
		my_gates.Clear();
		// A gate is added once for each listed id it matches, so duplicates are possible; they
		// only feed the any-active test.
		foreach (string s_id in connected_gates) {
			foreach (LodGate gate in LodGate.allGates) {
				if (gate.id == s_id) {
					my_gates.Add(gate);
				}
			}
		}
	}

	bool initialized;
	public bool init() {
		// This fails while no listed gate has registered yet, so Update keeps retrying every
		// frame.
		if (connected_gates.Count == 0 || my_gates.Count == 0) {
			return false;
		}
		foreach (string s in connected_gates) {
			if (s == null || s == string.Empty) {
				return false;
			}
		}
		initialized = true;
		children = gameObject.GetComponentsInChildren<Transform>();
		int this_id = gameObject.GetInstanceID();
		for (int i = 0; i < children.Length; i++) {
			// GetComponentsInChildren includes this object's own transform, so the first transform
			// belonging to another object becomes test_object.
			if (this_id != children[i].gameObject.GetInstanceID()) {
				test_object = children[i].gameObject;
				return true;
			}
		}
		return true;
	}
	
	Transform[] children;
	GameObject test_object;
	public void show(bool a_should_show) {
		// The first descendant stands in for all of them: if its activeSelf already matches the
		// request, the walk over the children is skipped.
		if (test_object != null && a_should_show == test_object.activeSelf) {
			return;
		}
		children = gameObject.GetComponentsInChildren<Transform>();
		int this_id = gameObject.GetInstanceID();
		for (int i = 0; i < children.Length; i++) {
			if (this_id != children[i].gameObject.GetInstanceID()) {
				test_object = children[i].gameObject;
				break;
			}
		}
		for (int i = 0; i < children.Length; i++) {
			int id = children[i].gameObject.GetInstanceID();
			// This object itself stays active so its Update keeps running and can show the
			// children again.
			if (this_id != id) {
				children[i].gameObject.SetActive(a_should_show);
			}
		}
	}
	
	void Update() {
		if (isLodOnCallback != null && !isLodOnCallback()) {
			show (true);
			return;
		}
		updateGates ();
		if (!initialized) {
			if (!init()) {
				return;
			}
		}
		bool should_show = false;
		foreach (LodGate gate in my_gates) {
			if (gate.isActive) {
				should_show=true;
			}
		}
		show(should_show);
	}
}

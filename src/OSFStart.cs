/*
 * On the first frame that osf is unset, finds the object tagged OSFPrefab and plays it; once the
 * field is set, later frames don't repeat this.
 */
using UnityEngine;

public class OSFStart : MonoBehaviour {

    public OSFPrefabBase osf;

    void Start () 
    {
	
	}

    void Update() {
        if (osf == null) {
            Debug.Log("Start playing");
            osf = GameObject.FindGameObjectWithTag("OSFPrefab").GetComponent<OSFPrefabBase>();
            osf.play();
        }
    }
}

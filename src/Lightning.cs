using UnityEngine;

public class Lightning : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Registers this object's tk2dSprite with the level manager; a missing sprite adds null.
		LevelManager.instance.m_lightning.Add(GetComponent<tk2dSprite>());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

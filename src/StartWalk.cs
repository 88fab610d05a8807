/*
 * Reads LevelManager.instance.isWalking in Start with an empty branch; Update is empty.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class StartWalk : MonoBehaviour {

	void Start () {
        if(LevelManager.instance.isWalking)
        {
        }
	}
	
	void Update () {
	
	}
}

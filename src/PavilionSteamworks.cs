using UnityEngine;

public class PavilionSteamworks : MonoBehaviour {

	private static PavilionSteamworks activeInstance;

	public void Awake() {
		// Kept across scene loads so the persona name is logged once per run, not per level.
		DontDestroyOnLoad(this);
		activeInstance = this;
	}

	// Use this for initialization
	void Start () {
		if(SteamManager.Initialized) {
			Debug.Log("Steam user: " + Steamworks.SteamFriends.GetPersonaName());
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

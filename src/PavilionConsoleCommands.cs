/*
 * Registers a startLevel console command at startup, routed to the startLevel method of the first
 * menuScript found in the scene.
 */
using UnityEngine;

public class PavilionConsoleCommands : MonoBehaviour {

	private ConsoleCommandsRepository console;

	// Use this for initialization
	void Start () {
		console = ConsoleCommandsRepository.Instance;
		console.RegisterCommand("startLevel", FindObjectOfType<menuScript>().startLevel);
	}

	public string startLevel(params string[] args) {
		return "Started level " + args[0];
	}

}

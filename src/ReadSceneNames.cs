/*
 * Holds an inspector-set array of scene names.
 */
using UnityEngine;

public class ReadSceneNames : MonoBehaviour 
{
	public string[] scenes;
}

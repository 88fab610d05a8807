using UnityEngine;

/// <summary>
/// Holds scene references only. Start and Update do nothing.
/// </summary>
public class darkTower : MonoBehaviour
{
	
	public tk2dSpriteAnimator repin;
	public tk2dSpriteAnimator dark_repin;
	public GameObject mid;
	// Use this for initialization
	void Start ()
{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

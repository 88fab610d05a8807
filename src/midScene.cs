using UnityEngine;

public class midScene : MonoBehaviour
{

	/// <summary>
	/// Holds sprite references only. Start and Update do nothing.
	/// </summary>
	public tk2dSprite logo;
	public tk2dSprite text1;
	public tk2dSprite text2;
	public tk2dSprite background;
	// Use this for initialization
	void Start ()
{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

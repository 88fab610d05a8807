/*
 * Registers with LevelManager's realtime sprite list on start. It adds a tk2dSprite from the
 * chosen collection once LevelManager reports its key as loadable.
 */
using UnityEngine;

public class RealtimeSprite : MonoBehaviour 
{
	public string sprite_name = string.Empty;

	public tk2dSpriteCollectionData from_data;
	public string on_key = string.Empty;
	bool spriteLoaded;
	// Use this for initialization
	void Start () 
	{
		LevelManager.instance.m_realtime_sprite.Add(this);
		checkLoadSprite();
	}
	
	/// <summary>
	/// Public so that LevelManager can call it again later through m_realtime_sprite.
	/// </summary>
	public void checkLoadSprite()
	{
		if (LevelManager.instance.loadRealtimeSprite(on_key))
		{
			loadSprite();
		}
	}

	public void loadSprite() 
	{
		spriteLoaded = true;
		// Without both a name and a collection, no sprite is added, but spriteLoaded is still set.
		if (sprite_name != string.Empty && from_data != null)
			tk2dSprite.AddComponent(gameObject, from_data, from_data.GetSpriteIdByName(sprite_name));
	}
}

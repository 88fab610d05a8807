/*
 * Each frame, update narrows a tagged light's spot angle once the walker has idled over one
 * second, and resets it otherwise. After any cooldown, it asks for a walk to the tile closest to
 * the cursor. A successful walk sets the path to traverse, stores the cursor position and starts a
 * one-second cooldown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChaseCursor 
{	
	private Vector2 last_cursor_pos = Vector2.zero;
	/// <summary>
	/// Starts true so the first update after the cooldown chases at once; it stays true after a
	/// failed walk, so the chase is retried every frame.
	/// </summary>
	public bool hasMoved = true;

	public bool hasTarget = false;
	public RepinPathAct4 path;
	float idle_counter = 0f;

	private Light level_ligth;

	/// <summary>
	/// Set to -1 when no cooldown is running; a chase sets it to 0, and update then returns early
	/// each frame until it passes 1.
	/// </summary>
	float cool_down_counter = -1f;

	public bool shouldChase()
	{
		if(hasMoved == true)
		{
			return true;
		}
		return false;
	}


	public void update(RepinWalk.RepinState a_state)
	{
		if(level_ligth == null)
		{
			level_ligth = GameObject.FindWithTag("blockShrine").GetComponent<Light>();
		}

		if(a_state == RepinWalk.RepinState.idle)
		{
			idle_counter += Time.deltaTime;	
			if(idle_counter > 1.0f)
			{
				level_ligth.spotAngle -= Time.deltaTime*100;
			}
		}else
		{
			level_ligth.spotAngle = 2000f;
			idle_counter = 0;
		}

		if(cool_down_counter >-0.5f)
		{
			cool_down_counter += Time.deltaTime;
			if(cool_down_counter > 1f)
			{
				cool_down_counter = -1f;
			}
			
			return;
		}

		Vector2 cur_pos = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
		float dist = Vector2.Distance(cur_pos, last_cursor_pos);

		// The cursor must have moved more than 2 units (200 pixels) since the last successful chase
		// to trigger a new one.
		if(dist> 2f)
		{
			hasMoved = true;
		}

		if(shouldChase() == true)
		{
			chase();
		}

	}
	   public void chase()
    {


    	Tile dest_tile = LevelManager.instance.getCurrentLevel().closestAvailableTile(
					new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y), 
					"base_layer");

		 // Clears traverse data before the walk is attempted, even when no tile is found or the
		 // walk fails.
		 path.resetTraverseData();

		    if (dest_tile != null && LevelManager.instance.walkTo( dest_tile, false, null))
		    {
			    path.setState(RepinWalk.RepinState.traverse);
			    hasTarget = true;

			    hasMoved = false;

			    cool_down_counter =0f;

			    if(last_cursor_pos == Vector2.zero)
			    {
			    	last_cursor_pos = new Vector2(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
			    }else
			    {
			    	last_cursor_pos.Set(LevelManager.instance.m_cursor.transform.position.x, LevelManager.instance.m_cursor.transform.position.y);
			    }
		    }

    }
}

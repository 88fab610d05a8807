/*
 * Ties together the doors, switches and trigger tiles that share one door name, and drives the
 * gate tiles of that name in the current level. activate matches a trigger tile to a switch by
 * name, then unlocks that switch and every door. After that it either toggles all gates (flood
 * gate) or opens everything once every trigger is visited. updateStatus closes a non-flood gate
 * again when a trigger is no longer visited.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoorSwitchInterface
{
	public bool active = false;
	public bool floodGate = false;
	public string door_name = string.Empty;
	public List<DoorSwitch> doors = new List<DoorSwitch>();
	public List<Switch> switches = new List<Switch>();
	public List<Tile> triggers = new List<Tile>();

	public DoorSwitchInterface(string a_door_name, bool a_active = false)
	{
		door_name = a_door_name;
		active = a_active;
	}

	public Switch switchFromTrigger(Tile a_trigger)
	{
		for (int ix = 0; ix < switches.Count; ix++)
		{
			// A switch matches when its side_id equals the trigger tile's name; the first match
			// wins, and null means no match.
			if (switches[ix].side_id == a_trigger.tile_data.name)
				return switches[ix];
		}
		return null;
	}

	public void activate(Tile a_trigger = null, string a_exclusive_name = "")
	{
		Switch s = switchFromTrigger(a_trigger);
		if (s != null)
		{
			s.unlock(a_trigger);
			
			for (int ix = 0; ix < doors.Count; ix++)
			{
				doors[ix].unlock(a_trigger.tile_data.name);
			}
		}
		
		if (floodGate)
		{
			active = !active;

			List<Tile> a_list = LevelManager.instance.getCurrentLevel().tilesFromName(door_name, false);
			for (int ix = 0; ix < a_list.Count; ix++)
			{
				// Flipping each tile rather than setting it means two activations restore the
				// original gate states.
				a_list[ix].gate_open = !a_list[ix].gate_open;
			}
		}
		else if (isOpen())
		{
			active = true;

			LevelManager.instance.openTimedSwitchFence(door_name, true);
			List<Tile> a_list = LevelManager.instance.getCurrentLevel().tilesFromName(door_name, false);
			for (int ix = 0; ix < a_list.Count; ix++)
			{
				a_list[ix].gate_open = true;
			}

			for (int ix = 0; ix < doors.Count; ix++)
			{
				doors[ix].open();
			}
		}
	}

	public bool isOpen()
	{
		// An empty triggers list counts as open, so with no triggers the first activate opens the
		// gate.
		for (int ix = 0; ix < triggers.Count; ix++)
		{
			if (triggers[ix].visited == false)
				return false;
		}

		return true;
	}

	public bool removeDoors()
	{
		if (!isOpen())
			return false;

		for (int ix = 0; ix < doors.Count; ix++)
		{
			doors[ix].removeDoors();
		}

		return true;
	}
	
	public bool hasTrigger(Tile a_trigger)
	{
		Switch s = switchFromTrigger(a_trigger);
		if (s != null)
			return true;
		return false;
	}

	public void updateStatus()
	{
		if (!isOpen() && active && !floodGate)
		{
			active = false;

			LevelManager.instance.openTimedSwitchFence(door_name,false);
			List<Tile> a_list = LevelManager.instance.getCurrentLevel().tilesFromName(door_name, false);
			for (int ix = 0; ix < a_list.Count; ix++)
			{
				a_list[ix].gate_open = false;
			}
		}
	}
}

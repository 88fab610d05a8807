using UnityEngine;
using System.Collections.Generic;

// class that contains the cursor's ability state and which tiles it has equipped or not
public class AbilityManager
{
	// key is ability, value is if repin has it or not
	public Dictionary<string,bool> abilities = new Dictionary<string,bool>();

	public AbilityManager()
	{

	}

	public bool hasAbility(string a_ability)
	{
		// test for temporary upgrades that should be full disabled on restart
		if (Repin.inst.tempUpgrade == a_ability)
			return true;

		// Unknown abilities read as not held, never throwing.
		if (!abilities.ContainsKey(a_ability))
			return false;
			
		return abilities[a_ability];
	}

	public void setAbility(string a_ability, bool a_value = true)
	{
		if (!abilities.ContainsKey(a_ability))
		{
			abilities.Add (a_ability,a_value);
		}
		abilities[a_ability] = a_value;

		// update saving for abilities
		SaveManager.INST.setCursorAbility(a_ability,a_value);

		// Gaining "block" calls disableAllBlocks(false,false), and losing it calls
		// disableAllBlocks(true,false).
		if (a_ability == "block")
		{
			if (a_value) // we need to disable all block type tiles
				LevelManager.instance.disableAllBlocks(false, false);
			else
				LevelManager.instance.disableAllBlocks(true, false);
		}
	}
}

// Part of the InControl stand-in (no counterpart in the plug-in's API): hooks the per-frame update of
// actions and touches onto the engine stand-in's Engine.PreUpdate, the first time anything needs it.
using UnityEngine.Hosting;

namespace InControl
{
	static class InputUpdater
	{
		static bool hooked;

		public static void Hook()
		{
			if (hooked)
				return;
			hooked = true;
			Engine.PreUpdate += Update;
		}

		static void Update()
		{
			PlayerActionSet.UpdateAll();
			TouchManager.UpdateTouches();
		}
	}
}

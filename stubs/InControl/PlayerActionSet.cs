// Stand-in for InControl.PlayerActionSet (InControl plug-in): a group of actions that a game class
// derives from. Every live set (made and not destroyed) is updated once a frame from the engine
// stand-in's Engine.PreUpdate, before any script's Update.
using System.Collections.Generic;

namespace InControl
{
	public abstract class PlayerActionSet
	{
		static readonly List<PlayerActionSet> liveSets = new List<PlayerActionSet>();

		readonly List<PlayerAction> actions = new List<PlayerAction>();
		readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();

		// While false, every action reads as released.
		public bool Enabled { get; set; } = true;

		protected PlayerActionSet()
		{
			InputUpdater.Hook();
			liveSets.Add(this);
		}

		public PlayerAction CreatePlayerAction(string name)
		{
			PlayerAction action = new PlayerAction(this);
			actions.Add(action);
			return action;
		}

		public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction,
			PlayerAction negativeYAction, PlayerAction positiveYAction)
		{
			PlayerTwoAxisAction action = new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
			twoAxisActions.Add(action);
			return action;
		}

		// Forgets the current and last states: nothing is pressed now, and a control still held
		// shows as a new press on the next frame.
		public void ClearInputState()
		{
			foreach (PlayerAction action in actions)
				action.ClearInputState();
			foreach (PlayerTwoAxisAction action in twoAxisActions)
				action.ClearInputState();
		}

		// The set stops being updated and reads as released from now on.
		public void Destroy()
		{
			liveSets.Remove(this);
			ClearInputState();
		}

		void Update()
		{
			foreach (PlayerAction action in actions)
				action.UpdateWithValue(action.ReadBindings());
			foreach (PlayerTwoAxisAction action in twoAxisActions)
				action.Update();
		}

		internal static void UpdateAll()
		{
			foreach (PlayerActionSet set in liveSets.ToArray())
				set.Update();
		}
	}
}

// Stand-in for InControl.PlayerTwoAxisAction (InControl plug-in): a stick made of four actions of a
// PlayerActionSet (X = positive X action minus negative X action, Y likewise).
namespace InControl
{
	public class PlayerTwoAxisAction : TwoAxisInputControl
	{
		readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

		internal PlayerTwoAxisAction(PlayerAction negativeXAction, PlayerAction positiveXAction,
			PlayerAction negativeYAction, PlayerAction positiveYAction)
		{
			negativeX = negativeXAction;
			positiveX = positiveXAction;
			negativeY = negativeYAction;
			positiveY = positiveYAction;
		}

		// Called after the four actions took this frame's values.
		internal void Update()
		{
			UpdateWithAxes(positiveX.Value - negativeX.Value, positiveY.Value - negativeY.Value);
		}
	}
}

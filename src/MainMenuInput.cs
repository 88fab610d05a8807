/*
 * Keeps one lazily built set of menu controls shared by every caller. Each property getter calls
 * Create when the set is missing. Create fills the set with default stick, d-pad and keyboard
 * bindings. Destroy releases the set so that the next getter access builds a fresh one.
 */
using UnityEngine;
using InControl;


public static class MainMenuInput
{
	/// <summary>
	/// Null until Create runs and again after Destroy; the getters rely on that to decide whether
	/// to build.
	/// </summary>
	public static MainMenuInputBinding input_binding = null;

	public static PlayerAction Activate
	{
		get {
			if (input_binding == null) Create();
			return input_binding.Activate;
		}
	}

	public static PlayerAction Option
	{
		get {
			if (input_binding == null) Create();
			return input_binding.Option;
		}
	}

	public static PlayerAction Up
	{
		get {
			if (input_binding == null) Create();
			return input_binding.Up;
		}
	}

	public static PlayerAction Down
	{
		get {
			if (input_binding == null) Create();
			return input_binding.Down;
		}
	}


    /// <summary>
    /// The stick takes Left/Right as its horizontal axis and Down/Up as its vertical axis, so any
    /// binding added to those four actions also moves it.
    /// </summary>
    public static PlayerTwoAxisAction Stick
	{
		get {
			if (input_binding == null) Create();
			return input_binding.Stick;
		}
	}

	public static void Create()
	{
		// Returning early keeps repeated calls from adding the same default bindings to an
		// existing set again.
		if (input_binding != null) return;
		input_binding = new MainMenuInputBinding();

		input_binding.Up     .AddDefaultBinding( InputControlType.LeftStickUp );
		input_binding.Down  .AddDefaultBinding( InputControlType.LeftStickDown );
		input_binding.Right .AddDefaultBinding( InputControlType.LeftStickRight );
		input_binding.Left 	.AddDefaultBinding( InputControlType.LeftStickLeft );

		// DPad Inputs.
		input_binding.Up     .AddDefaultBinding( InputControlType.DPadUp );
		input_binding.Down  .AddDefaultBinding( InputControlType.DPadDown );
		input_binding.Right .AddDefaultBinding( InputControlType.DPadRight );
		input_binding.Left 	.AddDefaultBinding( InputControlType.DPadLeft );

		// Key Inputs.
		input_binding.Up     .AddDefaultBinding( Key.UpArrow );
		input_binding.Down  .AddDefaultBinding( Key.DownArrow );
		input_binding.Right .AddDefaultBinding( Key.RightArrow );
		input_binding.Left 	.AddDefaultBinding( Key.LeftArrow );

		// Option gets two bindings: the controller Options button here and Escape further down.
		input_binding.Option 	.AddDefaultBinding( InputControlType.Options );

		input_binding.Activate.AddDefaultBinding( Key.Return );
		input_binding.Activate.AddDefaultBinding( InputControlType.Action1 );
		
		input_binding.Option.AddDefaultBinding( Key.Escape );
	}

	public static void Destroy()
	{
		if (input_binding == null) return;
		// Clearing the field after Destroy lets a later getter or Create call build a new set
		// instead of using the released one.
		input_binding.Destroy();
		input_binding = null;
	}
}




public class MainMenuInputBinding : PlayerActionSet
{
	public PlayerAction Activate;
	public PlayerAction Option;
	public PlayerAction Up;
	public PlayerAction Down;
	public PlayerAction Left;
	public PlayerAction Right;
    public PlayerTwoAxisAction Stick;


	/// <summary>
	/// Left and Right have no static getters; they are created here so the stick axis can be built
	/// from them.
	/// </summary>
	public MainMenuInputBinding()
	{
		Activate = CreatePlayerAction( "Activate" );
		Option = CreatePlayerAction( "Option" );
		Up 		= CreatePlayerAction( "Up" );
		Down 	= CreatePlayerAction( "Down" );
		Left 	= CreatePlayerAction( "Left" );
		Right 	= CreatePlayerAction( "Right" );

		Stick 	= CreateTwoAxisPlayerAction( Left, Right, Down, Up );
	}
}

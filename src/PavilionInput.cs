/*
 * Exposes the game's input actions through one lazily built InControl action set, plus helpers
 * over InControl's touch list. Every accessor first builds the bindings if none exist, using the
 * saved "input_mode" value (0 when unsaved), so whichever accessor is read first decides the mode.
 * Reading Activate or Stick latches has_input when there is input, and callers clear it with
 * resetHasInput. Create does nothing while bindings exist, so switching mode needs Destroy
 * followed by Create.
 */
using UnityEngine;
using InControl;

// Static class that handles input for overall game including
// joystick, keyboard, and touch input
public static class PavilionInput
{
		
		/// <summary>
		/// Shared by all accessors; null before the first Create and after Destroy.
		/// </summary>
		public static PavilionInputBinding input_binding;

		// input mode used to pick the default bindings
		public static int input_mode = 1;

		// values of input_mode (Save key "input_mode"): 0 keyboard, 1 keyboard and gamepad (what the menus
		// write), 2 touch, 3 eye tracker; a gamepad-only mode (its carts step on their own) no menu writes
		public static class InputMode { public const int Gamepad = 4, touch_mode = 2, eyetracker_mode = 3; }
		/// <summary>
		/// Create compares the requested mode against this value, 1, to decide whether to add
		/// gamepad bindings.
		/// </summary>
		public static class INPUT_MODE { public const int GAMEPAD = 1; }
		// the main menu creates the bindings in gamepad mode so both gamepad and keyboard work there
		public static class CONTROL_LOC { public const int MENU = INPUT_MODE.GAMEPAD; }

		/// <summary>
		/// Only the Activate and Stick getters set this latch, and only resetHasInput clears it;
		/// hasInput just reads it.
		/// </summary>
		public static bool has_input = false;

		public static InControl.TouchManager touch_manager;

		// amount of degree space per direction on circle for touch input
		public static float UpDegree = 90f;
		public static float DownDegree = -140f;
		public static float LeftDegree = -90f;
		public static float RightDegree = 140f;

		public static void setCamera(tk2dCamera a_camera)
		{

				// Requires a scene object tagged "InControl" carrying a TouchManager; touch
				// positions are then read through the tk2d camera's screen camera.
				GameObject touch_manager_object = GameObject.FindWithTag("InControl");
				touch_manager = touch_manager_object.GetComponent<InControl.TouchManager>();
				touch_manager.touchCamera = a_camera.ScreenCamera;
		}

		public static InControl.Touch hasTouch()
		{
				// Only the first touch is returned, or null when nothing is touching.
				if (TouchManager.Touches.Count > 0)
						return TouchManager.Touches[0];

				return null;
		}

		// Not possible to distinguish if the touch input was a "movement" so we have to pass "false"
		public static bool wasTouched()
		{
				return false;
		}

		public static bool multiTouch()
		{
				// True only for two or more simultaneous touches.
				if (TouchManager.Touches.Count > 1)
						return true;
				return false;
		}

		public static PlayerAction Activate
		{
				get
				{
						// With no saved mode this builds bindings for mode 0, which gets only the
						// keyboard bindings in Create.
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));

						// Reading this property has a side effect: a held or just-pressed Activate
						// marks that input happened.
						if (input_binding.Activate.IsPressed || input_binding.Activate.WasPressed)
								has_input = true;

						return input_binding.Activate;
				}
		}

		// shoulder button for power abilities mode
		public static PlayerAction BumperLeft
		{
			get
			{
				if (input_binding == null)
					Create(Save.GetInt("input_mode",0));
				return input_binding.ShoulderLeft;
			}
		}

	public static PlayerAction BumperRight
	{
		get
		{
			if (input_binding == null)
				Create(Save.GetInt("input_mode",0));
			return input_binding.ShoulderRight;
		}
	}

		public static PlayerAction Option
		{
				get
				{
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));

						return input_binding.Option;
				}
		}

		public static PlayerTwoAxisAction Stick
		{
				get
				{
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));

						// Any non-zero stick value counts as input, including values from the
						// arrow keys bound to Up..Right.
						if (input_binding.Stick.Value != Vector2.zero)
								has_input = true;

						return input_binding.Stick;
				}
		}

		public static bool isJapan
		{
				get
				{
						
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));
						
						// The result comes from menuScript, not from the bindings; the Create call
						// only makes sure bindings exist.
						return menuScript.isJapan;
				}
		}

		public static PlayerAction KeyUp
		{
				get
				{
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));
						
						return input_binding.KeyUp;
				}
		}
		public static PlayerAction KeyDown
		{
				get
				{
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));

						return input_binding.KeyDown;
				}
		}
		public static PlayerAction KeyLeft
		{
				get
				{
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));

						return input_binding.KeyLeft;
				}
		}
		public static PlayerAction KeyRight
		{
				get
				{
						if (input_binding == null)
								Create(Save.GetInt("input_mode",0));

						return input_binding.KeyRight;
				}
		}

		public static string pushedArrowKeys()
		{
				if (input_binding == null)
						Create(Save.GetInt("input_mode",0));

				// Names are appended in the fixed order Up, Down, Left, Right: holding up and left
				// yields "UpLeft", and nothing held yields an empty string.
				string pushed = string.Empty;

				if (input_binding.KeyUp.WasPressed || input_binding.KeyUp.IsPressed)
						pushed += "Up";

				if (input_binding.KeyDown.WasPressed || input_binding.KeyDown.IsPressed)
						pushed += "Down";

				if (input_binding.KeyLeft.WasPressed || input_binding.KeyLeft.IsPressed)
						pushed += "Left";

				if (input_binding.KeyRight.WasPressed || input_binding.KeyRight.IsPressed)
						pushed += "Right";

				return pushed;
		}

		public static void resetHasInput()
		{
				has_input = false;
		}

		public static bool hasInput()
		{
				return has_input;
		}
		
		/* key bindings */
		public static void Create(int a_input_mode)
		{
				// The requested mode is ignored when bindings already exist, and input_mode keeps
				// its old value.
				if (input_binding != null)
						return;

				input_mode = a_input_mode;
				
				input_binding = new PavilionInputBinding();

				// gamepad bindings are only added in gamepad mode
				if (a_input_mode == (int)INPUT_MODE.GAMEPAD)
				{
				
						input_binding.Up.AddDefaultBinding( InputControlType.LeftStickUp );
						input_binding.Down.AddDefaultBinding( InputControlType.LeftStickDown );
						input_binding.Right.AddDefaultBinding( InputControlType.LeftStickRight );
						input_binding.Left.AddDefaultBinding( InputControlType.LeftStickLeft  );
						input_binding.KeyUp.AddDefaultBinding( InputControlType.DPadUp );
						input_binding.KeyDown.AddDefaultBinding( InputControlType.DPadDown );
						input_binding.KeyRight.AddDefaultBinding( InputControlType.DPadRight );
						input_binding.KeyLeft.AddDefaultBinding( InputControlType.DPadLeft );

						input_binding.ShoulderLeft.AddDefaultBinding( InputControlType.LeftBumper );
						input_binding.ShoulderRight.AddDefaultBinding( InputControlType.RightBumper );
						// All four face buttons count as Activate.
						input_binding.Activate.AddDefaultBinding( InputControlType.Action1 );
						input_binding.Activate.AddDefaultBinding( InputControlType.Action2 );
						input_binding.Activate.AddDefaultBinding( InputControlType.Action3 );
						input_binding.Activate.AddDefaultBinding( InputControlType.Action4 );
						input_binding.Option.AddDefaultBinding( InputControlType.Options );
				}

				// Keyboard keys are bound in every mode, and each arrow feeds both a stick
				// direction and a KeyUp..KeyRight action, so one press shows up in Stick and in
				// pushedArrowKeys.
				input_binding.Up.AddDefaultBinding( Key.UpArrow );
				input_binding.Down.AddDefaultBinding( Key.DownArrow );
				input_binding.Right.AddDefaultBinding( Key.RightArrow );
				input_binding.Left.AddDefaultBinding( Key.LeftArrow  );
				input_binding.KeyUp.AddDefaultBinding( Key.UpArrow );
				input_binding.KeyDown.AddDefaultBinding( Key.DownArrow );
				input_binding.KeyRight.AddDefaultBinding( Key.RightArrow );
				input_binding.KeyLeft.AddDefaultBinding( Key.LeftArrow );
				input_binding.Activate.AddDefaultBinding( Key.Space );
				input_binding.Activate.AddDefaultBinding( Key.Return );
				input_binding.Option.AddDefaultBinding( Key.Escape );
		}	

		public static void Destroy()
		{
				if (input_binding == null)
						return;

				// After Destroy the next accessor rebuilds the bindings from the saved mode.
				input_binding.Destroy();
				input_binding = null;
		}
}

/// <summary>
/// Named InControl actions that the static class reads; the strings passed to CreatePlayerAction
/// name each action within the set.
/// </summary>
public class PavilionInputBinding : PlayerActionSet
{
		public PlayerAction Activate;
		public PlayerAction Option;
	
		public PlayerAction Up;
		public PlayerAction Down;
		public PlayerAction Left;
		public PlayerAction Right;
	
		public PlayerAction KeyUp;
		public PlayerAction KeyDown;
		public PlayerAction KeyLeft;
		public PlayerAction KeyRight;

	public PlayerAction ShoulderLeft;
	public PlayerAction ShoulderRight;

		public PlayerTwoAxisAction Stick;
	
		public PavilionInputBinding()
		{
				Activate = CreatePlayerAction( "Activate" );
				Option = CreatePlayerAction( "Option" );	
		
				Up = CreatePlayerAction( "Up" );
				Down = CreatePlayerAction( "Down" );
				Left = CreatePlayerAction( "Left" );
				Right = CreatePlayerAction( "Right" );
		
				KeyUp = CreatePlayerAction( "KeyUp" );
				KeyDown = CreatePlayerAction( "KeyDown" );
				KeyLeft = CreatePlayerAction( "KeyLeft" );
				KeyRight = CreatePlayerAction( "KeyRight" );

		ShoulderLeft = CreatePlayerAction ("ShoulderLeft");
		ShoulderRight = CreatePlayerAction ("ShoulderRight");
		
				// Left and Right give the negative and positive X axis, and Down and Up the
				// negative and positive Y axis, so Stick needs no bindings of its own.
				Stick = CreateTwoAxisPlayerAction( Left, Right, Down, Up );
		}   
}

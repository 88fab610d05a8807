/*
 * Moves a menu highlight while the level is paused. Stick or arrow input steps a wrapping index
 * through the registered options. Each step fades the old option's child sprites out and the new
 * one's in, with a short real-time delay between steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour {
	
	private List<string> menu_options = new List<string>();
	public Dictionary< string, tk2dSprite > options = new Dictionary<string, tk2dSprite>();

	float menu_timer = -1f;
	public int current_menu_id = 0;
	
	void Start () {
	
	}

	/// <summary>
	/// Names must be unique, since Dictionary.Add throws on a duplicate key; the list keeps
	/// insertion order for lookup by index.
	/// </summary>
	public void addToOptions(string a_name, tk2dSprite a_sprite)  {
		menu_options.Add(a_name);
		options.Add(a_name, a_sprite);
	}

	void OnGUI () {
	
	}

	public void setOptionAlpha(int a_index, float a_alpha) {
		
		// Starts at 1 to skip the first sprite returned, which is the option's own sprite when it
		// has one, so only its children fade.
		tk2dSprite[] sprites = options[menu_options[a_index]].GetComponentsInChildren<tk2dSprite>();
		for (int i = 1; i < sprites.Length; i++ )
			sprites[i].color = new Color(1.0f, 1.0f, 1.0f, a_alpha);
	}
	
	void Update () {
		
		if(!LevelManager.instance.m_paused)
			return;

		Vector2 direction = PavilionInput.Stick.Value;
		
		// A negative timer means a step is allowed. After a step it holds the real time, 0.2
		// seconds later, when the next step is allowed; realtimeSinceStartup keeps advancing while
		// the game is paused.
		if (menu_timer < 0.0f)
		{
			if (direction.y < -0.2f || Input.GetKeyDown(KeyCode.DownArrow))
			{
				setOptionAlpha(current_menu_id, 0.0f);
				PavilionInput.input_binding.ClearInputState();
				current_menu_id++;
				
				// Wraps past the end: with 3 options, index 2 becomes 3 and resets to 0.
				if (current_menu_id == menu_options.Count)
					current_menu_id = 0;
				
				setOptionAlpha(current_menu_id, 1.0f);
				
				menu_timer = Time.realtimeSinceStartup + 0.2f;
			}
			else if (direction.y > 0.2f || Input.GetKeyDown(KeyCode.UpArrow))
			{
				setOptionAlpha(current_menu_id, 0.0f);
				PavilionInput.input_binding.ClearInputState();
				
				current_menu_id--;
				
				if (current_menu_id < 0)
					current_menu_id = menu_options.Count -1;
				
				setOptionAlpha(current_menu_id, 1.0f);
				
				menu_timer = Time.realtimeSinceStartup + 0.2f;
			}
			
		}
		else if ( Time.realtimeSinceStartup > menu_timer || Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow))
			menu_timer = -1.0f;
		

	}
}

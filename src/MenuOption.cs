/*
 * Runs one entry of a main menu. Start sets up the entry's text according to its mode flags:
 * counter, cycling values, resolution, save loading or scene link. The owning menu calls show and
 * hide. While the entry is showing, Update handles mouse hover on counter buttons. Otherwise it
 * grows the entry and lights its indicators when the entry is selected, either by the mouse or by
 * the menu's current index.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuOption : MonoBehaviour {

	/// <summary>
	/// isSelected compares this against the owning menu's current_option to select the entry by
	/// keyboard or pad.
	/// </summary>
	[HideInInspector]
	public int index = -1;
	[HideInInspector]
	public string id = string.Empty;
	/// <summary>
	/// Tracks whether the +0.2 selection scale is applied, so the scale is added once on selection
	/// and removed once on deselection.
	/// </summary>
	public bool is_selected = false;
	public bool available = true;
	public bool loadSave = false;
	public bool loadSaveResult = false;
	public string toMenu = string.Empty;
	public string toScene = string.Empty;
	public string loadedLevel = string.Empty;
	public bool isShowing = false;
	public MenuManager menu_manager;
	public Color current_color = Color.white;
	public tk2dSprite sprite;
	public bool counter = false;

	public List<string> cycle_values = new List<string>();
	public List<tk2dSprite> indicators = new List<tk2dSprite>();

	public List<tk2dSprite> delete_save = new List<tk2dSprite>();
	public List<tk2dSprite> show_sprites = new List<tk2dSprite>();

	public bool iStatic = false;

	public bool isResolution = false;

	tk2dSprite left_button;
	tk2dSprite right_button;
	BoxCollider2D collider;
	/// <summary>
	/// Shared by two modes. In counter mode it is a value kept between 0 and 100; in cycle mode it
	/// indexes cycle_values. It starts at 50 until a saved value replaces it.
	/// </summary>
	int current_counter = 50;

	// Use this for initialization
	void Start () {

		collider = GetComponent<BoxCollider2D>();
		
		foreach (tk2dSprite indicator in indicators) {
			indicator.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}

		if (counter) {
			// The first two tk2dSprites found on this object and its children, in that order, act
			// as the decrement and increment buttons.
			left_button = GetComponentsInChildren<tk2dSprite>()[0];
			right_button = GetComponentsInChildren<tk2dSprite>()[1];
			
			// Saved values are keyed by this object's name.
			if (Save.HasKey(name)) {
				current_counter = Save.GetInt(name, 0);

				GetComponent<tk2dTextMesh>().text = current_counter.ToString();
			}
		}



		// Save-related entries ask the scene's MenuManager to refresh its demo state before trying
		// to load the save.
		if (loadSave || delete_save.Count > 0) {
			FindObjectOfType<MenuManager>().updateIsDemo();
			loadSaveResult = Save.loadSave();

			// When no save loads, the delete-save sprites are deactivated.
			if (delete_save.Count > 0 && loadSaveResult == false) {
				foreach (tk2dSprite delete in delete_save) {
					delete.gameObject.SetActive(false);
				}
			}
		}

		// Scene links show their object name, with the text alpha set to zero.
		if (toScene != string.Empty) {
			GetComponent<tk2dTextMesh>().text = name;
			GetComponent<tk2dTextMesh>().color = new Color(current_color.r, current_color.g, current_color.b, 0.0f);
		}

		if (cycle_values.Count > 0) {

			// With no saved index, the first value in cycle_values is shown.
			if (Save.HasKey(name))
				current_counter = Save.GetInt(name, 0);
			else
				current_counter = 0;
			
			GetComponent<tk2dTextMesh>().text = name + ": " + cycle_values[current_counter];
		}
		
		if (isResolution) {
			Resolution[] resolutions = Screen.resolutions;
			GetComponent<tk2dTextMesh>().text = name + ": " + Screen.currentResolution.width + "x" + Screen.currentResolution.height;
		}
		
		// Unavailable entries are drawn gray.
		if (available == false) {
			current_color = Color.gray;
			GetComponent<tk2dTextMesh>().color = new Color(current_color.r, current_color.g, current_color.b, 0.0f);
			sprite.color = Color.gray;
		}
		
		if (loadSave) {
			// The entry is hidden when its target is LevelMenu and the build settings include the
			// DEMO flag.
			bool hide = toMenu == "LevelMenu" && (menu_manager.build_settings & MenuManager.MISC_BUILD_SETTINGS.DEMO) != 0;

			// A failed load or the demo case turns the entry grey; Update also ignores input for
			// entries whose save failed to load.
			if (loadSaveResult == false || hide) {
				current_color = Color.grey;
				if (isShowing) {
					GetComponent<tk2dTextMesh>().color = new Color(current_color.r, current_color.g, current_color.b, 0.0f);
					sprite.color = Color.gray;
					if (counter) {
						left_button.color = new Color(current_color.r, current_color.g, current_color.b, 1.0f);
						right_button.color = new Color(current_color.r, current_color.g, current_color.b, 1.0f);
					}					
				}
			}
		}
	}

	/// <summary>
	/// Advances to the next value and wraps: with 3 values, index 2 becomes 3 and resets to 0. It
	/// then notifies the camera's MenuManager by name and saves the new index.
	/// </summary>
	public void cycle() {
		current_counter++;

		if (current_counter == cycle_values.Count)
			current_counter = 0;

		GetComponent<tk2dTextMesh>().text = name  + ": " + cycle_values[current_counter];
		tk2dCamera.Instance.GetComponent<MenuManager>().doCallback(name);

		Save.SetInt(name, current_counter);
	}

	/// <summary>
	/// Marks the entry as showing so Update processes it, and makes the counter buttons fully
	/// opaque in the entry's current color.
	/// </summary>
	public void show() {
		isShowing = true;
		GetComponent<tk2dTextMesh>().color = new Color(current_color.r, current_color.g, current_color.b, 0.0f);

		if (counter) {
			left_button.color = new Color(current_color.r, current_color.g, current_color.b, 1.0f);
			right_button.color = new Color(current_color.r, current_color.g, current_color.b, 1.0f);
		}
	}

	/// <summary>
	/// Also undoes any selection growth and hides the indicators, so an entry hidden while selected
	/// returns to its base scale.
	/// </summary>
	public void hide() {
		isShowing = false;
		GetComponent<tk2dTextMesh>().color = new Color(current_color.r, current_color.g, current_color.b, 0.0f);

		if (counter) {
			left_button.color = new Color(current_color.r, current_color.g, current_color.b, 0.0f);
			right_button.color = new Color(current_color.r, current_color.g, current_color.b, 0.0f);
		}

		if (is_selected)
		{
			is_selected = false;
			transform.localScale = new Vector3(transform.localScale.x - 0.2f, transform.localScale.y - 0.2f, transform.localScale.z);

			foreach (tk2dSprite indicator in indicators) {
				indicator.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			}
		}

	}

	/// <summary>
	/// Applies the change only when the result stays within 0..100. At 100, adding 1 gives 101, so
	/// the change is ignored and the text and saved value stay as they are.
	/// </summary>
	public void addToCounter(int a_add) {

		if (!(current_counter + a_add < 0 || current_counter + a_add > 100)) {
			current_counter += a_add;
			GetComponent<tk2dTextMesh>().text = current_counter.ToString();

			Save.SetInt(name, current_counter);
		}
	}

	// Update is called once per frame
	void Update () {

		// Hidden entries, static entries, resolution entries and save entries whose load failed
		// take no input.
		if (!isShowing)
			return;
		
		if (iStatic || isResolution)
			return;

		if (loadSave && loadSaveResult == false)
			return;

		if (counter) {

			// A hovered button grows to 1.3, and that scale then decides which button Activate
			// applies to.
			if (left_button.GetComponent<BoxCollider2D>().OverlapPoint(tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(Input.mousePosition))) {
				left_button.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			}
			else {
				left_button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}

			if (right_button.GetComponent<BoxCollider2D>().OverlapPoint(tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(Input.mousePosition))) {
				right_button.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			}
			else {
				right_button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}

			// Only one button changes per press; the left button takes priority if both read as
			// hovered.
			if (MainMenuInput.Activate.WasPressed && left_button.transform.localScale.x > 1.0f) {
				addToCounter(-1);
			}
			else if (MainMenuInput.Activate.WasPressed && right_button.transform.localScale.x > 1.0f) {
				addToCounter(1);
			}

		}
		else {

			// Selection state changes only on transitions, so the scale does not grow again each
			// frame while the entry stays selected.
			if (isSelected() && is_selected == false) {
				is_selected = true;
				transform.localScale = new Vector3(transform.localScale.x + 0.2f, transform.localScale.y + 0.2f, transform.localScale.z);
				
				foreach (tk2dSprite indicator in indicators) {
					indicator.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				}
			}
			else if (isSelected() == false && is_selected == true) {
				is_selected = false;
				transform.localScale = new Vector3(transform.localScale.x - 0.2f, transform.localScale.y - 0.2f, transform.localScale.z);
				
				foreach (tk2dSprite indicator in indicators) {
					indicator.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				}
			}
		}

	}

	public bool isSelected() {

		// In mouse mode the pointer must be inside the entry's collider. Otherwise the entry is
		// selected when its index equals the current menu's current option.
		if (menu_manager.isMouse == true && collider.OverlapPoint(tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(Input.mousePosition))) {
			return true;
		}

		if (menu_manager.isMouse == false && index == menu_manager.current_menu.current_option)
			return true;

		return false;
	}

}

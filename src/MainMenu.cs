/*
 * Runs one menu's list of options, driven either by mouse selection or by keys and stick. Start
 * registers the menu with the camera's MenuManager and numbers its MenuOption children. Update has
 * two modes. In the overlay mode, an option's show_sprites fade in one after another and fade out
 * in reverse on a button press. Otherwise it applies a repeat delay, moves the selection while
 * skipping grey options, and on Activate shows sprites, goes to a scene, changes menu or cycles
 * values.
 */
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core.Surrogates;

public class MainMenu : MonoBehaviour {
	public MenuOption[] options;
	/// <summary>
	/// -1 means nothing is selected; mouse mode resets to it each frame and after activation.
	/// </summary>
	public int current_option = -1;
	private MenuManager menu_manager;
	private bool isShowing;
	private bool showingSprites;
	public bool justChanged;

	void Start () {
		menu_manager = tk2dCamera.Instance.GetComponent<MenuManager>();
		menu_manager.menues.Add(this);

		// Only the menu whose name matches the manager's current menu starts visible.
		if (menu_manager.current_menu.name == name) {
			isShowing = true;
		}

		options = transform.GetComponentsInChildren<MenuOption>();
		for (int i = 0 ; i < options.Length; i++) {
			options[i].index = i;
			options[i].isShowing = isShowing;
			options[i].menu_manager = menu_manager;
		}

		if (!menu_manager.isMouse) {
			FindObjectOfType<MenuManager>().updateIsDemo();
			current_option = 0;
			// If the first option loads a save and Save.loadFromDisk returns no data, the second
			// option starts selected.
			if (options[current_option].loadSave && Save.loadFromDisk().Length == 0) {
				current_option = 1;
			}

			if (options[current_option].toScene != string.Empty) {
				updateCameraPos();
			}
		}
	}

	public void show() {
		isShowing = true;
		for (int i = 0; i < options.Length; i++) {
			options[i].show();
		}
	}

	public void hide() {
		isShowing = false;
		for (int i = 0; i < options.Length; i++) {
			options[i].hide();
		}
	}

	/// <summary>
	/// Negative means idle; zero or more counts seconds since the last move.
	/// </summary>
	float keyPressCooldown = -1f;
	public void updateCameraPos() {
	}
	
	void Update () {
		if (showingSprites) {
			if (PavilionInput.Option.WasPressed || PavilionInput.Activate.WasPressed) {
				if (keyPressCooldown < 0f) {
					keyPressCooldown = 0f;
					// Fade-out delays run in reverse. With 3 sprites, the fade-in delays 0, 1 and
					// 2 become 2, 1 and 0. The last sprite finishes first, after one second, and
					// its OnComplete already clears showingSprites.
					for (int a = 0; a < options[current_option].show_sprites.Count; a++ ) {
						tk2dSprite sprt = options[current_option].show_sprites[a];
						TweenSettingsExtensions.OnComplete<TweenerCore<ColorWrapper, ColorWrapper, ColorOptions>>(TweenSettingsExtensions.SetDelay(DOTween.To((() => 
						{
							return sprt.color;
						}), delegate (ColorWrapper x)
						{
							sprt.color = x;
						}, new Color(1f, 1f, 1f, 0f), 1f), options[current_option].show_sprites.Count-1-a), delegate()
						{
							showingSprites = false;
						});
					}
				}
			}
			return;
		}

		if (menu_manager.eyetracker_text != null) {
			gameObject.SetActive(false);
		}

		// Releasing up or down resets the delay, so a fresh press moves at once.
		if (PavilionInput.KeyUp.WasReleased || PavilionInput.KeyDown.WasReleased) {
			keyPressCooldown = -1f;
		}
		if (keyPressCooldown >= 0f) {
			keyPressCooldown += Time.deltaTime;
			// Because IsPressed also counts, holding a direction moves the selection again every
			// 0.25 seconds.
			if (keyPressCooldown >= 0.25f) {
				keyPressCooldown = -1f;
			} else {
				return;
			}
		}

		if (!isShowing) {
			return;
		}

		// Skips input for exactly one frame after justChanged is set.
		if (justChanged) {
			justChanged = false;
			return;
		}

		if (menu_manager.isMouse) {
			current_option = -1;
			for (int i = 0; i < options.Length; i++) {
				// If several options report selected, the last one wins.
				if (options[i].is_selected) {
					current_option = i;
				}
			}
		} else {
			if (PavilionInput.KeyUp.IsPressed || 
			    PavilionInput.KeyUp.WasPressed ||
			    PavilionInput.Stick.Up.IsPressed ||
			    PavilionInput.Stick.Up.WasPressed) {
				keyPressCooldown = 0f;
				current_option--;
				if (current_option < 0) {
					current_option = options.Length-1;
				}

				// Grey marks an option to skip. Wrapping means that, with 4 options, moving up
				// from index 0 lands on 3.
				while (options[current_option].current_color == Color.grey) {
					current_option--;
					if (current_option < 0) {
						current_option = options.Length-1;
					}
				}

				if (options[current_option].toScene != string.Empty) {
					updateCameraPos();
				}
			}

			else if (PavilionInput.KeyDown.IsPressed || 
			    PavilionInput.KeyDown.WasPressed ||
			    PavilionInput.Stick.Down.IsPressed ||
			    PavilionInput.Stick.Down.WasPressed) {
				keyPressCooldown = 0f;
				current_option++;
				if (current_option == options.Length) {
					current_option = 0;
				}

				while (options[current_option].current_color == Color.grey) {
					current_option++;
					if (current_option == options.Length) {
						current_option = 0;
					}
				}

				if (options[current_option].toScene != string.Empty) {
					updateCameraPos();
				}
			}
		}

		if (current_option != -1 && PavilionInput.Activate.WasPressed) {
			if (options[current_option].show_sprites.Count > 0) {
				showingSprites = true;
				for (int a = 0; a < options[current_option].show_sprites.Count; a++) {
					tk2dSprite sprt = options[current_option].show_sprites[a];
					// Sprite a starts after a seconds, so the sprites appear one per second in
					// order.
					TweenSettingsExtensions.SetDelay(DOTween.To((() => {
						return sprt.color;
					}), delegate(ColorWrapper x) {
						sprt.color = x;
					}, new Color(1f,1f,1f,1f), 1f), a);
				}
			}
			else if (options[current_option].toScene != string.Empty) {
				menu_manager.toScene();
			} else if (options[current_option].cycle_values.Count == 0) {
				menu_manager.changeMenu(options[current_option].toMenu);
			} else {
				options[current_option].cycle();
			}

			// In mouse mode the selection is cleared after each activation.
			if (menu_manager.isMouse) {
				current_option = -1;
			}
		}
	}
}

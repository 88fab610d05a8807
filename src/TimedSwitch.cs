/*
 * Runs a timed switch whose sprites light up and then go dark one at a time as a countdown.
 * TimedSwitch registers itself with LevelManager as either a floor or non-floor switch and builds
 * a TimeSet for each non-empty inner or outer sprite list. When a non-floor switch starts, it
 * links each of its TimeSets to the matching TimeSet of the floor switch with the same name. From
 * then on the non-floor set's clock drives both: each step hides a sprite in its own list and then
 * tells the floor set to do the same. Only non-floor switches tick in Update, so floor switches
 * advance solely through that link.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// A countdown over one list of sprites, where current_count holds how many sprites are still lit.
/// </summary>
public class TimeSet {
	public float current_time;
	public float time_step;
	public int current_count;
	public bool isOn;

	public TimeSet floor_switch;

	public Tile trigger;

	TimedSwitch time_switch;

	List<tk2dSprite> sprites;

	public TimeSet(TimedSwitch a_time_switch, List<tk2dSprite> a_list) {
		time_switch = a_time_switch;

		sprites = a_list;
		current_count = sprites.Count;

		// Every sprite starts fully transparent, so nothing shows until startSwitch fades them in.
		for (int i = 0; i < sprites.Count; ++i) {
			sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 0f);
		}
	}

	public bool hasBoth() {
		if (time_switch.inner_sprites.Count > 0 && time_switch.outer_sprites.Count > 0) {
			return true;
		} else {
			return false;
		}
	}

	public void update(float a_delta) {
		if (isOn) {
			Tile repin_pos = Repin.inst.onTile;

			// wait here if repin is on same floor_switch and it's moving already AND current switch_timer
			//  is NOT a floor

			if (!time_switch.isFloor && Repin.inst.block_is_moving && repin_pos.index == floor_switch.trigger.index) {
				return;
			}

			current_time += a_delta;

			if (current_time >= time_step) {
				updateTimeStep();
				// The counter resets to zero instead of subtracting time_step, so any time past
				// the step is dropped.
				current_time = 0;
			}
		}

	}

	public void updateTimeStep() {
		if (!time_switch.isDisabled) {
			// With 4 sprites, current_count goes 4, 3, 2, 1, so the index Count - current_count
			// hides sprites 0, 1, 2, 3 in order. While the switch is disabled, the sprite is left
			// alone but the count still advances.
			sprites[sprites.Count - current_count].color = new Color(sprites[sprites.Count - current_count].color.r, sprites[sprites.Count - current_count].color.g, sprites[sprites.Count - current_count].color.b, 0);
		}

		current_count--;

		if (current_count == 0){
			current_count = sprites.Count - 1;
			isOn = false;
		}

		// Keeps the linked floor set stepping in lockstep with this one, because floor sets never
		// run their own clock.
		if (!time_switch.isFloor) {
			floor_switch.updateTimeStep();
		}
	}

	public void startSwitchTimer() {
		// Floor sets are never switched on here; their steps come only from their non-floor
		// partner.
		if (!time_switch.isFloor) {
			isOn = true;
			current_time = 0f;
		}
	}

	public void fadeOut() {
		for (int i = 0; i < sprites.Count; ++i) {
			tk2dSprite sprt = sprites[i];
			DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 0f), 1f).SetEase(Ease.Linear);
		}
	}

	public void startSwitch(bool a_start_directly = true) {

		// Spreads the level's total time for this switch evenly over the sprites, so 6 seconds
		// over 3 sprites gives a 2-second step.
		time_step =LevelManager.instance.timeFromTimedSwitch(time_switch.name) / sprites.Count;

		isOn = false;
		
		for (int i = 0; i < sprites.Count; ++i) {
			
			tk2dSprite sprt = sprites[i];
			
			if (i < sprites.Count-1){
				DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 1f), 1f).SetEase(Ease.Linear);
			} else {
				// Only the last sprite's fade-in carries the callback, so the timer starts once,
				// about one second after the fades begin.
				if (a_start_directly) {
					DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 1f), 1f).SetEase(Ease.Linear).OnComplete(()=> startSwitchTimer());
				} else {
					DOTween.To(()=> sprt.color, x=> sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 1f), 1f).SetEase(Ease.Linear);
				}
			}
		}

		current_count = sprites.Count;

		if (!time_switch.isFloor) {
			floor_switch.startSwitch(true);
		}

	}
}

public class TimedSwitch : MonoBehaviour {

	public List<tk2dSprite> inner_sprites = new List<tk2dSprite>();
	public List<tk2dSprite> outer_sprites = new List<tk2dSprite>();

	public List<string> layers = new List<string>();
	public List<tk2dSprite> layer_sprites = new List<tk2dSprite>();

	public string name = "";

	TimeSet innerTimeSet;
	TimeSet outerTimeSet;

	/// <summary>
	/// Set by fadeOut once the first layer sprite is visible; after that, steps stop hiding
	/// sprites.
	/// </summary>
	public bool isDisabled;
	public bool isFloor;

	void Start () {
		if (!isFloor) {
			LevelManager.instance.m_timed_switch.Add(this);
		} else {
			LevelManager.instance.m_timed_switch_floor.Add(this);
		}

		if (inner_sprites.Count > 0) {
			innerTimeSet = new TimeSet(this, inner_sprites);
		}

		if (outer_sprites.Count > 0) {
			outerTimeSet = new TimeSet(this, outer_sprites);
		}

		// Every layer sprite gets one Fade per layer name, so 2 names and 3 sprites add six
		// components.
		foreach(string str in layers) {
			foreach(tk2dSprite sprt in layer_sprites) {
				Fade fade = sprt.gameObject.AddComponent<Fade>();
				fade.name = str;
				fade.time = 1f;
			}
		}

		if (layers.Count > 0) {
			// Only the first layer sprite's Fades call fadeOut, so a non-empty layers list needs
			// at least one layer sprite.
			for (int i = 0; i < layer_sprites[0].GetComponents<Fade>().Length; i++) {
				layer_sprites[0].GetComponents<Fade>()[i].callback = fadeOut;
				layer_sprites[0].GetComponents<Fade>()[i].shouldReturnOnCallback = false;
			}
		}

	}

	public void fadeOut() {
		if (layer_sprites[0].color.a > 0f) {
			isDisabled = true;
			if (innerTimeSet != null) {
				innerTimeSet.fadeOut();
			}
			
			if (outerTimeSet != null) {
				outerTimeSet.fadeOut();
			}
		}
	}

	public Vector2 position() {
		// Uses the first inner sprite when there is one, otherwise the first outer sprite.
		if (inner_sprites.Count > 0) {
			return new Vector2(inner_sprites[0].transform.position.x, inner_sprites[0].transform.position.y);
		} else {
			return new Vector2(outer_sprites[0].transform.position.x, outer_sprites[0].transform.position.y);
		}
	}

	public bool isInner() {
		if (inner_sprites.Count > 0) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Floor switches skip this, so their sets move only when a non-floor partner steps them.
	/// </summary>
	void Update () {
		if (!isFloor) {
			if (innerTimeSet != null) {
				innerTimeSet.update(Time.deltaTime);
			}
			
			if (outerTimeSet != null) {
				outerTimeSet.update(Time.deltaTime);
			}
		}
	}

	public void startSwitchTimer(bool a_inner) {
		if (a_inner) {
			innerTimeSet.startSwitchTimer();
			// If the floor switch carries both inner and outer sprites, the other set is started
			// too, so both run together.
			if (innerTimeSet.floor_switch.hasBoth()) {
				outerTimeSet.startSwitchTimer();
			}
		} else {
			outerTimeSet.startSwitchTimer();
			if (outerTimeSet.floor_switch.hasBoth()) {
				innerTimeSet.startSwitchTimer();
			}
		}
	}

	public void killSound() {
		LevelManager.instance.fadeOutAllOfSound("light1", 1f, true);
	}

	public void playSound() {
		LevelManager.instance.playSound("light1");
	}

	public void startSwitch(bool a_start_directly, bool a_inner, Tile a_trigger) {
		playSound();
		if (!isFloor) {
			// Links to the floor switch registered under the same name; the selected set's
			// floor_switch is used right below, so that switch must exist.
			for(int i = 0; i < LevelManager.instance.m_timed_switch_floor.Count; i++) {
				if (LevelManager.instance.m_timed_switch_floor[i].name == name && LevelManager.instance.m_timed_switch_floor[i].inner_sprites.Count > 0) {
					innerTimeSet.floor_switch = LevelManager.instance.m_timed_switch_floor[i].innerTimeSet;
				}

				if (LevelManager.instance.m_timed_switch_floor[i].name == name && LevelManager.instance.m_timed_switch_floor[i].outer_sprites.Count > 0) {
					outerTimeSet.floor_switch = LevelManager.instance.m_timed_switch_floor[i].outerTimeSet;
				}
			}
		}

		if (a_inner) {
			innerTimeSet.startSwitch(a_start_directly);
			innerTimeSet.floor_switch.trigger = a_trigger;
			if (innerTimeSet.floor_switch.hasBoth()) {
				outerTimeSet.startSwitch(a_start_directly);
			}

		} else {
			outerTimeSet.startSwitch(a_start_directly);
			outerTimeSet.floor_switch.trigger = a_trigger;
			if (outerTimeSet.floor_switch.hasBoth()) {
				innerTimeSet.startSwitch(a_start_directly);
			}
		}
	}
	
	public void cancel() {

	}
}

/*
 * Opens an exit once the room's main light is dimmed, then moves to the next level when Repin
 * stands on the goal tile. Update calls startPortal when main_light drops to 0.1 or below.
 * startPortal tweens the portal sprite's color and light, optionally calls moveUp on every
 * Furniture, and resolves goal_tile from goal_name. Arrival on that tile runs a timed exit that
 * ends in fadeDone and LevelManager.nextLevel. portalStarted separately marks the named tile as a
 * goal, sets its link for the two apartment scenes and starts Repin's traversal toward it.
 */
using UnityEngine;
using DG.Tweening;

public class ApartmentPortal : MonoBehaviour {

    public tk2dSprite sprt;
    public tk2dSprite exit_fade;
    public Light light;
    public Light main_light;
    public bool isStarting = false;
    public Tile goal_tile;
    public bool furnitureOnActivation = false;
    public string goal_name = string.Empty;
    public string to_level = string.Empty;
    public float repin_z = -1f;
    public string to_level_door = string.Empty;
    public GameObject center_on = null;

	// Use this for initialization
	void Start () {
        sprt = GetComponent<tk2dSprite>();
	}
	
	// Update is called once per frame
	void Update () {
        // isStarting makes this fire once; Bell.closest_target also reads it to prefer this
        // portal's goal_tile.
        if(!isStarting && main_light.intensity <= 0.1f) {
            startPortal();
        }

        if (goal_tile != null && Repin.inst.onTile.index == goal_tile.index) {

            if(exit_fade == null) {
                // Clearing goal_tile makes the arrival branch run once; the zero-distance relative
                // move only times a one-second delay before fadeDone.
                goal_tile = null;
                sprt.transform.DOLocalMoveZ(0f, 1f).SetRelative().OnComplete(fadeDone);
            } else {
                if(repin_z > 0f) {
                    // A positive repin_z stops Repin's walk updates and pins his animated sprite
                    // at that depth during the exit.
                    Repin.inst.repin_walk.dontUpdate = true;
                    var post = Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.transform.position;
                    Repin.inst.repin_walk.m_repin_animation.m_animated_sprite.transform.position = new Vector3(post.x, post.y, repin_z);
                }

                goal_tile = null;
                if (center_on == null) {
                    LevelManager.instance.camera().followObject(Repin.inst.repin_walk.gameObject);
                } else {
                    LevelManager.instance.camera().followObject(center_on);
                }
                var result = DOTween.To(() => { return exit_fade.color; }, x => exit_fade.color = x, LevelManager.spriteColor(exit_fade, false), 5f).SetEase(Ease.Linear);

                // The six-second zero move outlasts the five-second exit_fade tween, so the level
                // changes after the fade has finished.
                sprt.transform.DOLocalMoveZ(0f, 6f).SetRelative().OnComplete(fadeDone);
            }
        }
	}

    public void fadeDone() {
        LevelManager.instance.nextLevel(to_level, to_level_door);
    }

    public void portalStarted() {
        var result = LevelManager.instance.getCurrentLevel().tileFromName(goal_name, string.Empty);
        if (result != null) {
            result.tile_data.goal = true;

            if (Application.loadedLevelName == "a1_apartment_first") {
                result.tile_data.link = "a1_coast";
                result.tile_data.unlockDoor = "start";
            } else if (Application.loadedLevelName == "a1_apartment_second") {
                result.tile_data.link = "a1_infront_church";
                result.tile_data.unlockDoor = "bridge_start";
            }

            Repin.inst.repin_walk.m_repin_path.resetTraverseData();
            LevelManager.instance.walkTo(result, false);
            Repin.inst.repin_walk.setState(RepinWalk.RepinState.traverse);
        }
    }

    public void startPortal() {

        DOTween.To(() => { return sprt.color; }, x => sprt.color = x, LevelManager.spriteColor(sprt, false), 0.5f).SetEase(Ease.Linear);
        DOTween.To(() => { return light.intensity; }, x => light.intensity = x, 3f, 0.5f).SetEase(Ease.Linear);
        if (furnitureOnActivation) {
            var furnitures = FindObjectsOfType<Furniture>();
            for (int i = 0; i < furnitures.Length; i++) {
                furnitures[i].moveUp();
            }
        }

        isStarting = true;
        goal_tile = LevelManager.instance.getCurrentLevel().tileFromName(goal_name, string.Empty);
    }
}

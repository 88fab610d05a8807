/*
 * Places a lamp beside a portal and lets the player toggle it with the Activate input when the
 * cursor is within 2.2 units. Start registers the interaction, adds a thin box collider if none
 * exists, and disables the "portalStopper" tile. Each press flips isOn. What the press does
 * depends on whether Repin's current tile is marked as a target. On a target tile, turning the
 * lamp on opens second_background. Because Update only reacts while second_background is inactive,
 * that press ends all further input. On other tiles, turning the lamp on hides the glow and
 * re-enables the stopper tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class PortalLamp : MonoBehaviour {

    public GameObject second_background;
    public GameObject portal_black;

    public GameObject portal_lamp;
    public GameObject portal_highlight;
    public GameObject portal_collision;

    private bool isOn = false;

	// Use this for initialization
	void Start () {
        // The 220 radius (2.2 world units once scaled by 0.01) matches the distance check in Update.
        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(portal_collision, 220f), portal_highlight);

        if (GetComponent<Collider>() == null) {
            // Only the depth of the added box is changed, to 0.2; the other sizes keep whatever
            // BoxCollider starts with.
            BoxCollider collider = gameObject.AddComponent<BoxCollider>();
            Vector3 local_scale = collider.size;
            local_scale.z = 0.2f;
            collider.size = local_scale;
        }
        
        Tile tl = LevelManager.instance.getCurrentLevel().tileFromName("portalStopper", string.Empty);
        tl.DISABLED = true;
    }
	
	// Update is called once per frame
	void Update () {
        if (PavilionInput.Activate.WasPressed && !second_background.activeSelf) {

            GameObject cursor = GameObject.FindGameObjectWithTag("cursor");

            Vector2 position1 = new Vector2(portal_collision.transform.position.x, portal_collision.transform.position.y);
            Vector2 position2 = new Vector2(cursor.transform.position.x, cursor.transform.position.y);
            float distance = Mathf.Abs(Vector2.Distance(position1, position2));

            if (distance > 220f * 0.01f) {
                return;
            }

            // The branch is chosen before isOn flips below, so it reads the state as it was before
            // this press.
            if (LevelManager.instance.getCurrentLevel().getRepinTile().tile_data.target) {
                if (isOn) {
                    tk2dSprite portal_glow = GetComponent<tk2dSprite>();
                    portal_glow.color = new Color(portal_glow.color.r, portal_glow.color.g, portal_glow.color.b, 1f);
                    portal_black.SetActive(true);

                } else {
                    // Once this object is active, the guard in the first condition stops all later
                    // presses from being handled.
                    second_background.SetActive(true);
                    portal_highlight.GetComponent<HighlightableObject>().Die();
                    portal_black.SetActive(false);
                    tk2dSprite portal_glow = GetComponent<tk2dSprite>();
                    portal_glow.color = new Color(portal_glow.color.r, portal_glow.color.g, portal_glow.color.b, 0f);
                }
            }
            else {
                tk2dSprite portal_glow = GetComponent<tk2dSprite>();
                float alpha_amount = 1f;
                // When isOn is false, this press turns the lamp on: the glow goes transparent and
                // the stopper tile is enabled again. When isOn is true, this press turns the lamp
                // off and only the glow returns to full alpha.
                if (!isOn) {
                    alpha_amount = 0f;
                    Tile tl = LevelManager.instance.getCurrentLevel().tileFromName("portalStopper", string.Empty);
                    tl.DISABLED = false;
                    Repin.inst.lampHasChange = true;
                }
                portal_glow.color = new Color(portal_glow.color.r, portal_glow.color.g, portal_glow.color.b, alpha_amount);
            }

            isOn = !isOn;

        }
	}
}

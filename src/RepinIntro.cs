/*
 * Plays an intro in which the character lies in the RepinLying clip until the player clicks the
 * forcefield sprite, then shifts it and plays RepinStand. Start adds a collider if needed, sets
 * the shadow and face alpha to zero, and sets intro flags on LevelManager and Repin. Update acts
 * only while LevelManager's intro flag is true.
 */
using UnityEngine;

public class RepinIntro : MonoBehaviour {
    public Camera viewCamera;
    tk2dAnimatedSprite animSprite;

    public tk2dSprite forcefield, face;

    void Start() {
        // Update raycasts against this collider, so a box is added only if none exists; z becomes
        // 0.2 and x and y double, so a 1 by 1 box becomes 2 by 2 by 0.2.
        if(forcefield.GetComponent<Collider>() == null) {
            BoxCollider c = forcefield.gameObject.AddComponent<BoxCollider>();
            Vector3 s = c.size;
            s.z = 0.2f;
            s.Scale(new Vector3(2f, 2f, 1f));
            c.size = s;
        }

        Debug.Log("Play intro");
        // Update later shifts the object back by -14 and -80 when the stand clip starts.
        gameObject.transform.position = new Vector3(
            gameObject.transform.position.x+40,
            gameObject.transform.position.y+50,
            gameObject.transform.position.z);

        animSprite = GetComponent<tk2dAnimatedSprite>();
        animSprite.Play("RepinLying");

        tk2dSprite shadow = GameObject.FindGameObjectWithTag("shadow").GetComponent<tk2dSprite>();
        shadow.color = new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0f);

        face.color = new Color(face.color.r, face.color.g, face.color.b, 0f);

        LevelManager.instance.m_intro = true;
        Repin.inst.in_intro = true;
    }

    void flicker_forcefield() {

    }

    void flicker_on() {
        float f = Random.Range(0.2f, 0.3f);
    }

    void flicker_off() {
        float f = Random.Range(0.2f, 0.3f);
    }

    void Update() {
        if(!LevelManager.instance.m_intro) return;

        if(Input.GetMouseButtonDown(0)) {
            Ray r = viewCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit c;

            // The clip-name check limits the click to one use: once RepinStand is playing, further
            // clicks on the forcefield do nothing.
            if(animSprite.CurrentClip.name != "RepinStand" && forcefield.GetComponent<Collider>().Raycast(r, out c, 1e+8f)) {
                if(face != null) {
                }

                gameObject.transform.position = new Vector3(
                    gameObject.transform.position.x-14,
                    gameObject.transform.position.y-80,
                    gameObject.transform.position.z);

                animSprite.Play("RepinStand");
            }
        }
    }
}

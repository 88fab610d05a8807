using UnityEngine;

// This script exists to enable and disable lamp sprites based on a lamps state (on/off).
public class LampSprite : MonoBehaviour {

    public Lamp lamp;           // Associated lamp.
    private tk2dSprite sprt;    // Sprite to fade.
    public bool onOn = true;

    // Use this for initialization
    void Start () {
        sprt = GetComponent<tk2dSprite>();
    }
	
	// Update is called once per frame
	void Update () {
        // Lamp state matches onOn
        if (lamp.isOn && onOn || lamp.isOn == false && onOn == false)
        {
            // Sprite is on
            if (sprt.color.a < 1.0f)
            {
                // The sprite is set at once, not faded, each frame while its alpha is below 1.
                sprt.color = LevelManager.spriteColor(sprt, false);
            }
        }
        else if (lamp.isOn == false && onOn || lamp.isOn && onOn == false)
        {
            // Sprite is off
            if (sprt.color.a > 0.0f)
            {
                sprt.color = LevelManager.spriteColor(sprt, true);
            }
        }
    }

    // Disable the sprite.
    public void disable(){
        gameObject.SetActive(false);
    }

    // Disables any LampSprite whose lamp matches a_lamp.
    public static void disableLampSpriteFromLamp(Lamp a_lamp)
    {
        // Searches every active LampSprite in the scene, so the cost grows with the scene size.
        LampSprite[] sprites = GameObject.FindObjectsOfType<LampSprite>();
        for (int i = 0; i < sprites.Length; ++i)
        {
            if (sprites[i].lamp == a_lamp) {
                sprites[i].disable();
            }
        }
    }
}

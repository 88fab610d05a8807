/*
 * Lights an object when a trigger collider enters it and turns the light off when it leaves,
 * timing how long it stays lit so eye-tracked play can advance without a button press. With an eye
 * tracker it also plays the forcefield sound and tweens the blur spread of the OSF camera's
 * HighlightingEffect. Companion highlights are switched on and off together by calling their
 * handlers with a null collider.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class OSFHighlight : MonoBehaviour {

    public HighlightableObject m_ho;
    public bool isActive = false;
    public bool isWithin = false;

    private float highlight_timer = 0f;
    /// <summary>
    /// Seconds the glow must stay on before can_auto_activate is set; it is also the length of the
    /// spread tween.
    /// </summary>
    private float highlight_timer_cap = 1f;
    public bool can_auto_activate = false;

    public float spread;
    
    public float intensity;

    public bool canHighlight = true;
    public List<GameObject> highlightCompanion = new List<GameObject>();

    void Start() {
        name = "OSFHighlight";

        m_ho = gameObject.AddComponent<HighlightableObject>();

        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        collider.isTrigger = true;
        Vector3 size = collider.size;
        size.z = 2000;
        collider.size = size;
    }

    public void stopLockHighlight() {
        if (m_ho != null && isActive) {
            if (LevelManager.instance.hasEyetracker)
            {
                LevelManager.instance.stopAllOfSound("forcefield");
                resetHighlightningEffect();
            }

            m_ho.ConstantOff();
            // Clearing m_ho here means neither trigger handler can light this object again, since
            // both require a HighlightableObject.
            m_ho = null;
            isActive = false;

            // Companions are stopped too; the recursion ends at a companion that is already
            // inactive, because the guard above requires isActive, so companions that list each
            // other don't loop.
            foreach (GameObject gameobject in highlightCompanion)
            {
                OSFHighlight highlight = gameobject.GetComponent<OSFHighlight>();
                highlight.stopLockHighlight();
            }
        }   
    }

    void resetHighlightningEffect() {
        LevelManager.instance.osf_camera.GetComponent<HighlightingEffect>()._downsampleFactor = 1;
        LevelManager.instance.osf_camera.GetComponent<HighlightingEffect>().iterations = 4;
        LevelManager.instance.osf_camera.GetComponent<HighlightingEffect>().blurMinSpread = 0.0f;
        LevelManager.instance.osf_camera.GetComponent<HighlightingEffect>().blurSpread = 0.0f;
        LevelManager.instance.osf_camera.GetComponent<HighlightingEffect>()._blurIntensity = 0.3f;
    }

    void Update() {
        // At 60 frames per second with the 1 second cap, can_auto_activate turns true about 60
        // frames after the glow starts and stays true until resetAutoHighlight.
        if (isActive && !can_auto_activate) {
            highlight_timer += Time.deltaTime;
            if (highlight_timer >= highlight_timer_cap)
            {
                can_auto_activate = true;
            }
        }
    }

    public void updateSpread() {
        LevelManager.instance.osf_camera.GetComponent<HighlightingEffect>().blurSpread = spread;
    }

        void OnTriggerEnter(Collider other)
    {
        // Companions are called with null, so only a real collider marks this object as within; a
        // companion lit that way keeps its isWithin as it was.
        if (other != null) {
            isWithin = true;
        }

        if (m_ho != null && !isActive && canHighlight) {
            m_ho.ConstantOn(new Color(0.77f, 0.68f, 0.20f));
            isActive = true;
            
            if (LevelManager.instance.hasEyetracker) {
                LevelManager.instance.playSound("forcefield");

                spread = 0f;
                resetHighlightningEffect();
            
                // spread runs from 0 to 3 over highlight_timer_cap seconds, and updateSpread
                // copies each step to the camera, e.g. 1.5 after half a second.
                DOTween.To(() => spread, x => spread = x, 3.0f, highlight_timer_cap).SetEase(Ease.Linear).OnUpdate(() =>
                {
                    updateSpread();
                });
            }

            foreach (GameObject gameobject in highlightCompanion)
            {
                OSFHighlight highlight = gameobject.GetComponent<OSFHighlight>();
                // The recursion ends because each companion is already active on the second pass,
                // which the isActive guard above turns away.
                highlight.OnTriggerEnter(null);
            }
        }
    }

	public void resetAutoHighlight(){
		can_auto_activate = false;
		highlight_timer = 0;
	}
	
    public bool companionIsWithin() {
        foreach (GameObject gameobject in highlightCompanion)
        {
            OSFHighlight highlight = gameobject.GetComponent<OSFHighlight>();
            if (highlight.isWithin) {
                return true;
            }
        }

        return false;
    }

    void OnTriggerExit(Collider other)
    {
        if (other != null) {
            isWithin = false;
        }

        // turn Off highlight
        if (m_ho != null && isActive) {
            // The glow stays while any companion still has something within it, so a group of
            // companions goes dark only when the last one is left.
            if (!companionIsWithin()) {
                m_ho.ConstantOff();
                isActive = false;

                if (LevelManager.instance.hasEyetracker) {
                    LevelManager.instance.stopAllOfSound("forcefield");
                    resetAutoHighlight();
                        
                    resetHighlightningEffect();
                }

                foreach (GameObject gameobject in highlightCompanion)
                {
                    OSFHighlight highlight = gameobject.GetComponent<OSFHighlight>();
                    highlight.OnTriggerExit(null);
                }
            }
        }

    }
}

/*
 * Brightens a light while stick input moves the cursor within 3 units of it, as long as the
 * light_block ability is held. Once the brightness passes 2.5, it flags the light as overloaded
 * and runs its particles for three seconds. ApartmentPropp reads the public overloaded flag and
 * zeroes every light once all of them are overloaded, after which the cursor no longer changes
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using ParticlePlayground;
using DG.Tweening;

public class ApartmentLight : MonoBehaviour {

    public Light light;
    GameObject m_cursor = null;
    public List<PlaygroundParticlesC> particles = new List<PlaygroundParticlesC>();
    public bool overloaded;
    float overloadCounter;

    // Use this for initialization
    void Start() {
        light = GetComponentInChildren<Light>();

        foreach(PlaygroundParticlesC particle in particles) {
            particle.emit = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
        // if the player doesn't have the ability - let the player go on, it's not a big deal
        if (!LevelManager.instance.ability_manager.hasAbility("light_block")) {
            return;
        }

        if (overloaded) {
            overloadCounter += Time.deltaTime;
            // The timer runs before the zero-intensity check, so an overload still expires and
            // stops its particles after the light has been switched off.
            if (overloadCounter >= 3f) {
                overloaded = false;
                overloadCounter = 0f;
                foreach (PlaygroundParticlesC particle in particles) {
                    particle.emit = false;
                }
            }
        }

        if (light.intensity == 0f) {
            return;
        }

        if (m_cursor == null) {
            m_cursor = GameObject.FindGameObjectWithTag("cursor");
        }

        float dist = Vector2.Distance(new Vector2(m_cursor.transform.position.x, m_cursor.transform.position.y), new Vector2(transform.position.x, transform.position.y));

        var stickValue = PavilionInput.Stick.Value;

        if(stickValue.magnitude > 0f && dist < 3f) {
            // At a distance of 0.5 this gives 3, which overloads; at 1 it gives exactly 2.5, which
            // does not, so overloading needs the cursor closer than 1.
            light.intensity = 0.5f + (3f - dist);

            if(!overloaded && light.intensity > 2.5f) {
                overloaded = true;
                foreach(PlaygroundParticlesC particle in particles) {
                    particle.emit = true;
                }
            }
        }
	}
}

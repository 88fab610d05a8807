/*
 * Stands for one weather state. On Start it registers with the level's weather manager, if one
 * exists, and collects the particle systems in its children so they can be played or stopped
 * together.
 */
using UnityEngine;
using DG.Tweening;

public class WeatherConfig : MonoBehaviour {

    public ParticleSystem[] particles;
    public float wind_speed_top;
    public float wind_speed_low;
    public float lightning_frequency;
    public float time_max;
    public float time_min;
    public float frequency;



    public void Start () {

        if(LevelManager.instance.m_weather_manager != null) {
            LevelManager.instance.m_weather_manager.configs.Add(this);
        }

        // Replaces any array set in the inspector, so hasParticle, activate and deactivate only
        // see child systems after Start has run.
        particles = gameObject.GetComponentsInChildren<ParticleSystem>();
    }
    
    public bool hasParticle(string a_name) {
        for (int i = 0; i < particles.Length; i++) {
            // Matches the game object's name exactly.
            if (particles[i].gameObject.name == a_name) {
                return true;
            }
        }
        return false;
    }

    public void activate() {
        
        for(int i = 0; i < particles.Length; i++) {
            particles[i].Play();
        }
    }

    public void deactivate() {
        for (int i = 0; i < particles.Length; i++) {
            particles[i].Stop();
        }
    }

}

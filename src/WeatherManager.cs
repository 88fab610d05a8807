/*
 * Keeps track of the current WeatherConfig and fires lightning strikes. Update adopts the first
 * registered config when none is set. While the level has lightning sprites, simulateLightning
 * fires a strike about every three seconds. changeConfig picks configs at random and switches only
 * when the chosen one has a different name.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class WeatherManager : MonoBehaviour {

    public List<WeatherConfig> configs = new List<WeatherConfig>();
    private float current_config_time = 0f;
    public WeatherConfig current_config;

    private float m_lightning_timer = 0f;

    void Start() {

    }

    void Update() {
        // Configs add themselves in their own Start, so the list can still be empty on early
        // frames; Update returns until one is there. The config adopted here is assigned but not
        // activated.
        if (current_config == null) {
            if (configs.Count > 0) {
                current_config = configs[0];
            }
            else {
                return;
            }
        }
        
        if (LevelManager.instance.m_lightning.Count > 0) {
            simulateLightning();
        }
    }

    private void simulateLightning() {
        m_lightning_timer += Time.deltaTime;
        // Frame times add up, so a strike fires on the first frame after the total passes 3
        // seconds, then the timer restarts from zero.
        if (m_lightning_timer > 3f) {

            // The integer Random.Range excludes its upper bound, so every index from 0 to Count-1
            // can be picked.
            int lightning_nr = UnityEngine.Random.Range(0, LevelManager.instance.m_lightning.Count);
            var lightning = LevelManager.instance.m_lightning[lightning_nr];

            lightning.color = new Color(lightning.color.r, lightning.color.g, lightning.color.b, 1f);
            // The strike sprite jumps to full opacity, then fades to alpha 0 over 0.8 s after a
            // random delay of 0.1 to 0.2 s.
            DOTween.To(() => lightning.color, x => lightning.color = x, new Color(lightning.color.r, lightning.color.g, lightning.color.b, 0f), 0.8f).SetEase(Ease.Linear).SetDelay(UnityEngine.Random.Range(0.1f, 0.2f));

            m_lightning_timer = 0f;
            LevelManager.instance.playSound("thunder");
            LevelManager.instance.lightningFlash(0.5f, 0.5f);
            for (int i = 0; i < LevelManager.instance.m_furniture.Count; i++) {
                LevelManager.instance.m_furniture[i].lightning();
            }
        }
    }

    private void activateNewConfig(WeatherConfig a_config) {
        if(current_config != null)
            current_config.deactivate();

        Debug.Log("Shifting to weather config " + a_config.name);
        current_config = a_config;
        current_config.activate();

        current_config_time = 0f;
    }

    private void changeConfig() {
        //chance to change with config

        WeatherConfig next_config = null;

        while(next_config == null) {
            int config = UnityEngine.Random.Range(0, configs.Count);
            WeatherConfig tmp = configs[config];

            // A randomly picked config is kept only with a probability equal to its frequency; a
            // config with frequency 0.25 is accepted about one time in four, and the loop keeps
            // drawing until one is accepted.
            if(UnityEngine.Random.Range(0f,1f) < tmp.frequency) {
                next_config = tmp;
            }
        }

        // Compares by name, so two configs that share a name count as the same.
        if (next_config.name != current_config.name) {
            activateNewConfig(next_config);
        }

    }
    
}

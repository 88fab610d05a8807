/*
 * Keeps a light dark until restart sets it back to the intensity it had at Start; stop darkens it
 * again and clears Repin's scared flag.
 */
using UnityEngine;

public class RepinLight : MonoBehaviour {
    Light light;
    float on_intensity;

    public int max_tile_count;
    public float run_time;

    void Start() {
        light = GetComponent<Light>();
        on_intensity = light.intensity;
        light.intensity = 0f;

        max_tile_count = 6;
        // Six tiles at 0.35 × RESOLUTION_FIX each, plus one.
        run_time = (max_tile_count * (0.35f*TileData.RESOLUTION_FIX)) + 1f;
    }

    public void restart() {
        light.intensity = on_intensity;
    }

    public void stop() {
        light.intensity = 0f;
        Repin.inst.scared = false;
    }

    void Update() {

    }
}

/*
 * Watches every ApartmentLight found at Start. The first frame all are overloaded at once, it
 * zeroes their intensities and the room light, starts its particle emitter and stops checking.
 */
using UnityEngine;
using ParticlePlayground;

public class ApartmentPropp : MonoBehaviour {

    public PlaygroundParticlesC particle;
    bool overloaded;
    public ApartmentLight[] lights;
    public Light room_light;

	// Use this for initialization
	void Start () {
        lights = FindObjectsOfType<ApartmentLight>();
	}
	
	// Update is called once per frame
	void Update () {
        if (overloaded) {
            return;
        }

        int counter = 0;
        for (int i = 0; i < lights.Length; i++) {
            if (lights[i].overloaded) {
                counter += 1;
            }
            // Checked inside the loop, this passes only on the last light once every one has been
            // counted.
            if (counter == lights.Length) {
                for (int j = 0; j < lights.Length; j++) {
                    lights[j].light.intensity = 0f;
                }
                overloaded = true;
                particle.emit = true;
                room_light.intensity = 0f;
                return;
            }
        }
    }
}

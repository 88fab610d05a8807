/*
 * At Start, spawns num_sparks PowerParticle prefabs from Resources. Each one is launched from this
 * object with a (0, 1.5) vector and kept in a list.
 */
using UnityEngine; 
using System.Collections.Generic; 

public class Fire : MonoBehaviour
{

	public int num_sparks = 10; 

	List <PowerParticle> power_particles = new List < PowerParticle >(); 

	void Start () 
	{
		for (int i = 0; i < num_sparks; i++)
		{
			PowerParticle _particle = ((GameObject)Instantiate(Resources.Load("PowerParticle"))).GetComponent<PowerParticle>();
			_particle.launch(gameObject, new Vector2(0, 1.5f), true, 1.0f,PowerParticle.SPAWN_OFFSET.MIDDLE);
			power_particles.Add(_particle); 
		}
	}

	void Update () 
	{
	}
}

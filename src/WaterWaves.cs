/*
 * Every few seconds, calls toPosition on each child Wave with 0, 0.5, 1 and so on, in child order.
 */
using UnityEngine;
using DG.Tweening;

public class WaterWaves : MonoBehaviour 
{
	private Wave[] waves;
	private float current_timer = 0f;
	private float current_counter = 0f;
	public float wave_time_in = 1f;
	public float wave_time_out = 1f;
	private float total_wave_time = 0f;

	// Use this for initialization
	void Start () 
	{
		waves = GetComponentsInChildren<Wave>();
		current_timer = Random.Range(4f, 6f);
		// With defaults of 1 and 1 the total is 3.5, so later rounds come 4.5 to 5.5 s apart. The
		// first round waits 4 to 6 s.
		total_wave_time = wave_time_in*2.5f+wave_time_out;
	}
	
	// Update is called once per frame
	void Update () 
	{
		current_counter+=Time.deltaTime;
		if(current_counter>=current_timer)
		{
			for(int i=0;i<waves.Length;i++)
			{
				waves[i].toPosition(i*0.5f);
			}
			current_timer = Random.Range(total_wave_time+1f, total_wave_time+2f);
			current_counter = 0f;
		}
	}

	public void doWave()
	{
		
	}
}

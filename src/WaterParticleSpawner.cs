/*
 * Spawns walkers from a prefab loaded by name and sends them along the BezierSpline components on
 * this object. fire picks a starting spline and spawns until the walkers list holds max_patricles.
 * spawnParticle randomizes each walker's duration, delay, scale and frame, and queues its fades.
 * updateNewLoop re-randomizes a walker and moves the shared spline_index on, so all walkers share
 * one spline cursor.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class WaterParticleSpawner : MonoBehaviour {
	
	public int max_patricles = 1;
	private float spawn_counter = 0f;
	private float spawn_time = 1f;
	public float min_time = 6f;
	public float max_time = 10f;
	public string type = "WaterParticle";
	public bool random_frame = false;
	public bool change_duration = false;
	public float fade_in_time = -1f;
	private BezierSpline owner;
	private BezierSpline[] splines;
	public bool prewarm = true;
	public float fixed_scale = -1f;
	public bool random_scale = false;
	public bool random_spline = false;
	public bool fade_in = false;
	public bool fade_out = false;
	public bool startOnWakeUp = true;
	private int spline_index;
	private List<SplineWalker> walkers = new List<SplineWalker>();
	public float to_alpha = 0.5f;
	private float start_delay = 0f;
	public float fire_delay = -1f;
	public Color rgb_color = new Color(1f, 1f, 1f);

	public string clip_name = "Leaf";

	public bool dontRemoveOnComplete = false;
	public bool invisibleIsSlow = false;
	
	// Use this for initialization
	void Start () 
	{
		if(startOnWakeUp)
		{
			fire(fade_in);
		}
	}

	public void fire(bool a_fade_in=false)
	{
		splines = GetComponents<BezierSpline>();

		if(random_spline)
		{
			spline_index = Random.Range(0, splines.Length);
		}
		// Without random_spline this uses spline_index as earlier calls left it, 0 at first. It
		// needs at least one BezierSpline on the object.
		owner = splines[spline_index];

		start_delay = Random.Range(0f, max_time);

		int counter = 0;
		// The loop ends only because spawnParticle adds each walker to walkers. If the list is
		// already full, nothing spawns.
		while(walkers.Count<max_patricles)
		{
			SplineWalker new_walker = spawnParticle(a_fade_in);
			// Each walker gets a slightly different z offset: 0, -0.0001, -0.0002 and so on.
			new_walker.z_mod = -(counter*0.0001f);
			counter++;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(!startOnWakeUp)
			return;

		if(start_delay>0f)
		{
			start_delay -= Time.deltaTime;
			return;
		}
	}


	public void updateNewLoop(SplineWalker a_walker)
	{
		if(random_frame)
		{
			tk2dSpriteAnimator animator = a_walker.GetComponent<tk2dSpriteAnimator>();
			animator.SetFrame(Random.Range(0, animator.GetClipByName(clip_name).frames.Length-1));
		}

		if(change_duration)
		{
			a_walker.duration = Random.Range(min_time, max_time);
		}

		if(random_scale)
		{
			float valor_random = Random.Range(0.6f, 1f);
			a_walker.transform.localScale = new Vector3(valor_random, valor_random, 1f);
		}

		a_walker.isFadingOut = false;
		if(fade_in)
		{
			fadeIn(a_walker);
		}

		if(fade_out)
		{
			fadeOut(a_walker);
		}

		// With a single spline there is nothing to switch to, and the random branch below would
		// never find a different index.
		if(splines.Length>1)
		{
			if(random_spline)
			{
				int next = Random.Range(0, splines.Length);
				while(next==spline_index)
				{
					next = Random.Range(0, splines.Length);
				}
				spline_index = next;
			}
			else
			{
				// Sequential mode cycles through the splines. With three splines, index 2 becomes
				// 3 and wraps to 0.
				spline_index++;
				if(spline_index==splines.Length)
				{
					spline_index = 0;
				}
			}
			owner = splines[spline_index];
			a_walker.spline = owner;
		}
	}

	public void updateMaxParticles()
	{
		int counter = walkers.Count-1;
		// Spawns only the shortfall. If walkers already holds max_patricles or more, nothing
		// happens.
		for (int i = walkers.Count; i < max_patricles; i++) 
		{
			SplineWalker new_walker = spawnParticle(fade_in);
			new_walker.z_mod = -(counter*0.0001f);
			counter++;
		}
	}

	public void fadeIn(SplineWalker a_walker)
	{
		tk2dSprite sprt = a_walker.GetComponent<tk2dSprite>();
		sprt.color = new Color(rgb_color.r,rgb_color.g,rgb_color.b, 0f);

		// Starts from rgb_color at zero alpha, and the fade begins after the walker's start_delay.
		// Without a positive fade_in_time, the fade lasts a random 1 to 3 s.
		DOTween.To(()=> sprt.color, x=>sprt.color = x, new Color(sprt.color.r,sprt.color.g,sprt.color.b,to_alpha), fade_in_time>0f?fade_in_time:Random.Range(1f,3f)).SetDelay(a_walker.start_delay);
	}

	public void fadeOut(SplineWalker a_walker)
	{
		tk2dSprite sprt = a_walker.GetComponent<tk2dSprite>();

		float fadeTime = fade_in_time>0f?fade_in_time:Random.Range(1f,3f);
		// Delay plus fade time equals the start delay (-1 once started) plus the duration, so alpha reaches 0 exactly as the walk ends.
		DOTween.To(()=> sprt.color, x=>sprt.color = x, new Color(sprt.color.r,sprt.color.g,sprt.color.b,0), fadeTime).SetDelay(Mathf.Max(a_walker.start_delay, 0f)+a_walker.duration-fadeTime);
	}

	public void setRGBColor(Color a_new_color, bool a_direct=false)
	{
		rgb_color = a_new_color;
		foreach(SplineWalker w in walkers)
		{
			tk2dBaseSprite sprt = w.GetComponent<tk2dSpriteAnimator>().Sprite;
			// The tween keeps each sprite's current alpha, while the direct path also takes
			// rgb_color's alpha.
			if(!a_direct)
				DOTween.To(()=> sprt.color, x=>sprt.color = x, new Color(rgb_color.r, rgb_color.g, rgb_color.b, sprt.color.a),4f).SetEase(Ease.Linear);
			else
				sprt.color = rgb_color;
		}
	}

	private SplineWalker spawnParticle(bool a_fade_in=false)
	{
		SplineWalker new_walker = ((GameObject)Instantiate(Resources.Load(type))).GetComponent<SplineWalker>();

		if(prewarm)
			new_walker.preStart();

		new_walker.duration = Random.Range(min_time, max_time);
		if(!prewarm)
			new_walker.start_delay = Random.Range(0f, fire_delay>-1f?fire_delay:min_time);
		new_walker.start_automatic = true;
		new_walker.spline = owner;
		new_walker.spawner = this;

		if(random_frame)
		{
			tk2dSpriteAnimator animator = new_walker.GetComponent<tk2dSpriteAnimator>();
			animator.SetFrame(Random.Range(0, animator.GetClipByName(clip_name).frames.Length-1));
		}

		// random_scale wins over fixed_scale, which applies only when it is positive.
		if(random_scale)
		{
			float valor_random = Random.Range(0.6f, 1f);
			new_walker.transform.localScale = new Vector3(valor_random, valor_random, 1f);
		}
		else if(fixed_scale>0f)
		{
			new_walker.transform.localScale = new Vector3(fixed_scale, fixed_scale, 1f);
		}

		if(a_fade_in)
		{
			fadeIn(new_walker);
		}

		if(fade_out)
		{
			fadeOut(new_walker);
		}

		walkers.Add(new_walker);

		return new_walker;
	}
		
}

// Stand-in for tk2dSpriteAnimator (2D Toolkit plug-in): plays the clips of a clip library for the
// sprite of its object (frames name no art, so the sprite is left as it is). Each Update advances the
// clip by Time.deltaTime * fps frames; entering a frame makes it the current frame and, when the
// frame carries an event, raises AnimationEventTriggered.
// A Once clip completes (AnimationCompleted) when its time reaches frames.Length / fps.
// The event of the frame a clip starts on (Play, PlayFromFrame, SetFrame) is raised on the next
// Update, so Play never calls back into the caller. A callback that plays, stops or sets a frame
// ends the processing of the old clip for that Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	// The clip library, the clip Play() uses first, and whether Start plays it.
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public bool playAutomatically;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	private static readonly HashSet<string> logged = new HashSet<string>();

	private tk2dSpriteAnimationClip currentClip;
	private float clipFps = -1f;   // < 0 until a clip is played
	private double position;       // clip time in frames since the clip's start
	private int step;              // frames entered since the clip's start (before wrapping)
	private int currentFrame;
	private bool playing;
	private bool paused;
	private int pendingEvent = -1; // frame whose event is raised on the next Update
	private int generation;        // changes on every Play/Stop/SetFrame
	private tk2dBaseSprite sprite;

	// Adds an animator of `anim` (default clip `clipId`) to `go`, and a sprite if it has none.
	public static tk2dSpriteAnimator AddComponent(GameObject go, tk2dSpriteAnimation anim, int clipId)
	{
		if (go.GetComponent<tk2dBaseSprite>() == null) go.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator a = go.AddComponent<tk2dSpriteAnimator>();
		a.Library = anim;
		a.DefaultClipId = clipId;
		return a;
	}

	void Start()
	{
		if (playAutomatically && currentClip == null) Begin(DefaultClip, 0);
	}

	public tk2dBaseSprite Sprite
	{
		get
		{
			if (sprite == null) sprite = GetComponent<tk2dBaseSprite>();
			return sprite;
		}
	}

	public tk2dSpriteAnimationClip DefaultClip { get { return Library != null ? Library.GetClipById(DefaultClipId) : null; } }

	// The clip played last (the default clip before any).
	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip ?? DefaultClip; } }

	public int CurrentFrame { get { return currentFrame; } }

	public bool Playing { get { return playing; } }

	public bool Paused
	{
		get { return paused; }
		set { paused = value; }
	}

	// The fps of the clip being played (set on Play from clip.fps; may be changed while playing).
	public float ClipFps
	{
		get
		{
			if (clipFps >= 0f) return clipFps;
			tk2dSpriteAnimationClip c = CurrentClip;
			return c != null ? c.fps : 0f;
		}
		set { clipFps = value; }
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return Library != null ? Library.GetClipByName(name) : null;
	}

	public bool IsPlaying(string name) { return playing && currentClip != null && currentClip.name == name; }

	// Restarts the current clip (the default clip if none was played).
	public void Play() { Begin(CurrentClip, 0); }

	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null) { LogOnce("tk2d: no clip '" + name + "' in the library of '" + this.name + "'"); return; }
		Begin(clip, 0);
	}

	// The current clip from a frame (clamped to the clip).
	public void PlayFromFrame(int frame) { Begin(CurrentClip, frame); }

	public void Stop()
	{
		playing = false;
		pendingEvent = -1;
		generation++;
	}

	public void Pause() { paused = true; }

	// Jumps to a frame (clamped) of the current clip; playing goes on from there.
	public void SetFrame(int currFrame)
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (clip == null || clip.frames == null || clip.frames.Length == 0) return;
		currentClip = clip;
		int f = Math.Max(0, Math.Min(currFrame, clip.frames.Length - 1));
		generation++;
		step = f;
		position = f;
		currentFrame = f;
		pendingEvent = HasEvent(clip, f) ? f : -1;
	}

	private void Begin(tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip == null) return;
		generation++;
		currentClip = clip;
		clipFps = clip.fps;
		paused = false;
		pendingEvent = -1;
		int n = clip.frames == null ? 0 : clip.frames.Length;
		if (n == 0)
		{
			playing = false;
			step = 0;
			position = 0;
			currentFrame = 0;
			LogOnce("tk2d: clip '" + clip.name + "' has no frames");
			return;
		}
		int f = Math.Max(0, Math.Min(frame, n - 1));
		playing = true;
		step = f;
		position = f;
		currentFrame = f;
		if (HasEvent(clip, f)) pendingEvent = f;
	}

	void Update()
	{
		if (!playing || paused || currentClip == null) return;
		tk2dSpriteAnimationClip clip = currentClip;
		int gen = generation;

		if (pendingEvent >= 0)
		{
			int f = pendingEvent;
			pendingEvent = -1;
			Raise(clip, f);
			if (gen != generation || !playing || paused) return;
		}

		int n = clip.frames == null ? 0 : clip.frames.Length;
		if (n == 0) { playing = false; return; }

		position += Time.deltaTime * clipFps;
		int target = (int)Math.Floor(position);
		while (step < target)
		{
			step++;
			int f = FrameOfStep(clip, step, n);
			if (f < 0)
			{
				// A Once clip has run its length.
				playing = false;
				generation++;
				if (AnimationCompleted != null) AnimationCompleted(this, clip);
				return;
			}
			currentFrame = f;
			if (HasEvent(clip, f))
			{
				Raise(clip, f);
				if (gen != generation || !playing || paused) return;
			}
		}
	}

	// The frame shown at a step, by wrap mode; -1 when a Once clip is over.
	private static int FrameOfStep(tk2dSpriteAnimationClip clip, int s, int n)
	{
		if (s < n) return s;
		return clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once ? -1 : s % n;
	}

	private static bool HasEvent(tk2dSpriteAnimationClip clip, int f)
	{
		tk2dSpriteAnimationFrame frame = clip.frames[f];
		return frame != null && frame.triggerEvent;
	}

	private void Raise(tk2dSpriteAnimationClip clip, int f)
	{
		if (AnimationEventTriggered != null) AnimationEventTriggered(this, clip, f);
	}

	private static void LogOnce(string text)
	{
		if (logged.Add(text)) Debug.Log(text);
	}
}

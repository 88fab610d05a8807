// Stand-in for tk2dSpriteAnimation, tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame (2D Toolkit
// plug-in): a clip library is a list of clips; a clip is a named list of frames with an fps and a
// wrap mode; a frame names no sprite (the art is not here) and may carry an event. The host builds
// libraries in code (Create, the clip constructor, SetEvent).
using System;
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	// Host helper: a new GameObject named `name` holding a library of the given clips.
	public static tk2dSpriteAnimation Create(string name, params tk2dSpriteAnimationClip[] clips)
	{
		GameObject go = new GameObject(name);
		tk2dSpriteAnimation a = go.AddComponent<tk2dSpriteAnimation>();
		a.clips = clips ?? new tk2dSpriteAnimationClip[0];
		return a;
	}

	// Null when no clip has the name.
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		int id = GetClipIdByName(name);
		return id < 0 ? null : clips[id];
	}

	// -1 when no clip has the name.
	public int GetClipIdByName(string name)
	{
		if (clips == null) return -1;
		for (int i = 0; i < clips.Length; i++)
		{
			if (clips[i] != null && clips[i].name == name) return i;
		}
		return -1;
	}

	// Null for an id out of range.
	public tk2dSpriteAnimationClip GetClipById(int id)
	{
		return clips != null && id >= 0 && id < clips.Length ? clips[id] : null;
	}
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	// Loop: 0..n-1 again and again. Once: 0..n-1, then the clip completes.
	public enum WrapMode { Loop, Once }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;

	// Host helper: a clip of `frameCount` frames.
	public tk2dSpriteAnimationClip(string name, float fps, WrapMode wrapMode, int frameCount)
	{
		this.name = name;
		this.fps = fps;
		this.wrapMode = wrapMode;
		frames = new tk2dSpriteAnimationFrame[Math.Max(0, frameCount)];
		for (int i = 0; i < frames.Length; i++) frames[i] = new tk2dSpriteAnimationFrame();
	}

	// Host helper: puts an event on a frame (negative index counts from the end: -1 = last frame).
	public tk2dSpriteAnimationClip SetEvent(int frame, string eventInfo)
	{
		tk2dSpriteAnimationFrame f = frames[frame < 0 ? frames.Length + frame : frame];
		f.triggerEvent = true;
		f.eventInfo = eventInfo ?? "";
		return this;
	}

	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	// Only frames with triggerEvent raise AnimationEventTriggered.
	public bool triggerEvent;
	public string eventInfo = "";
	public int eventInt;
}

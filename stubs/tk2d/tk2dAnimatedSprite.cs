// Stand-in for tk2dAnimatedSprite (2D Toolkit plug-in, the older sprite that animates itself): a
// sprite that plays clips of `anim` through a tk2dSpriteAnimator it adds to its own object.
using System;
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	public tk2dSpriteAnimation anim;

	private tk2dSpriteAnimator animator;

	protected override void Awake()
	{
		base.Awake();
		Animator();
	}

	// The animator doing the work (made on first use), kept on this sprite's library.
	private tk2dSpriteAnimator Animator()
	{
		if (animator == null) animator = GetComponent<tk2dSpriteAnimator>();
		if (animator == null) animator = gameObject.AddComponent<tk2dSpriteAnimator>();
		animator.Library = anim;
		return animator;
	}

	public void Play(string name) { Animator().Play(name); }

	public tk2dSpriteAnimationClip CurrentClip { get { return Animator().CurrentClip; } }
}

/*
 * Plays the closing sequence of the first act as a fixed timeline of DOTween tweens started
 * together in Start. The black overlay fades out from 1 s to 3 s and then fires an achievement
 * callback, the Repin animator switches clip at 5.5 s, and the overlay fades back in from 7 s to 9
 * s. After that, end chains the two end texts and then fades the "apartment" sound group before
 * loading the main menu. The master audio object is found or created first so that it sits at the
 * listener's position.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine.UI;

public class Act1End : MonoBehaviour
{
	public tk2dSprite black;

	private GameObject audioManager;
	public GameObject m_audio_listener;
	public tk2dSpriteAnimator repin;
	public tk2dSprite end_text_1;
	public tk2dSprite end_text_2;

	// Use this for initialization
	void Start ()
	{
		// The tagged lookup replaces any inspector value, so an object tagged "AudioListener" must
		// exist or the position copies below fail.
		m_audio_listener = GameObject.FindGameObjectWithTag("AudioListener");
		audioManager = GameObject.FindGameObjectWithTag("AudioManager");
		if (audioManager != null)
		{
			audioManager.transform.position = m_audio_listener.transform.position;
		}
		else
		{
			// With no tagged manager in the scene, a new one is built from the "MasterAudio"
			// prefab in Resources.
			audioManager = Instantiate(Resources.Load("MasterAudio")) as GameObject;
			audioManager.transform.position = m_audio_listener.transform.position;
		}

		// The getter reads the live colour, but the target RGB is taken once, here in Start, and
		// only alpha changes: from 1 s to 3 s the overlay goes transparent.
		DOTween.To(() => black.color, x => black.color = x, new Color(black.color.r, black.color.g, black.color.b, 0f), 2f)
				.SetEase(Ease.Linear)
				.SetDelay(1f)
				.OnComplete(() =>
					{
						Repin.inst.repin_walk.m_repin_path.doCallback("callback:achievement:end");
					});
		
		// Starts at the same moment as the fade above, but its 7 s delay lets it begin only after
		// that fade has ended; it runs from 7 s to 9 s, back to opaque.
		DOTween.To(() => black.color, x => black.color = x, new Color(black.color.r, black.color.g, black.color.b, 1f), 2f)
				.SetEase(Ease.Linear)
				.OnComplete(end)
				.SetDelay(7f);

		// A relative move by a zero vector leaves the object in place, so this tween serves only
		// as a 5.5 s timer for the clip change below.
		Vector3 target_position = new Vector3 (0f, 0f, 0f);
		transform
				.DOMove(target_position, 5.5f, false)
				.SetRelative()
				.OnComplete(() =>
					{
						repin.Play("RepinFallScaredStand");
					});

		// this is just here so people can't skip
		Save.SetInt("gateState", 3);
	}

	public void end()
	{
		// Each step starts in the previous step's OnComplete, giving, from the moment end runs:
		// text 1 fades in (0–1 s), stays 3 s, fades out (4–5 s), then text 2 does the same (5–10
		// s).
		DOTween.To(() => end_text_1.color, x => end_text_1.color = x, new Color(end_text_1.color.r, end_text_1.color.g, end_text_1.color.b, 1f), 1f)
				.SetEase(Ease.Linear)
				.OnComplete(() =>
					{
						DOTween.To(() => end_text_1.color, x => end_text_1.color = x, new Color(end_text_1.color.r, end_text_1.color.g, end_text_1.color.b, 0f), 1f)
								.SetEase(Ease.Linear)
								.SetDelay(3f)
								.OnComplete(() =>
									{
										DOTween.To(() => end_text_2.color, x => end_text_2.color = x, new Color(end_text_2.color.r, end_text_2.color.g, end_text_2.color.b, 1f), 1f)
												.SetEase(Ease.Linear)
												.OnComplete(() =>
													{
														DOTween.To(() => end_text_2.color, x => end_text_2.color = x, new Color(end_text_2.color.r, end_text_2.color.g, end_text_2.color.b, 0f), 1f)
																.SetEase(Ease.Linear)
																.SetDelay(3f)
																.OnComplete(() =>
																	{
																		// The level loads only once the 2 s volume fade has
																		// finished, so the music does not cut off abruptly.
																		MasterAudio.FadeSoundGroupToVolume("apartment", 0f, 2f, () =>
																			{
																				Application.LoadLevel("main_menu");
																			});
																	});
													});
											});
									});
	}

	// Update is called once per frame
	void Update ()
	{
	}
}

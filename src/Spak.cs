/*
 * A lever the player pulls. Interacting toggles a focused mode that locks the cursor and moves the
 * camera. Holding right or down rocks the lever with random jitter while the doors slide. Once net
 * rotation passes 80 degrees, the doors open, roses fire and Repin falls into darkness. myRotation
 * decays when input stops, so the lever springs back. isDone starts true, so Update does nothing
 * until it is cleared elsewhere, and the finale sets it again. kullerbytta plays a roll, moves
 * Repin to RepinFallToPos in 1 s, then falls to the tile named fall_to_tile.
 */
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;

public class Spak : MonoBehaviour
{
    public tk2dSprite highlight_Sprite;
	public string fall_to_tile = string.Empty;
    public GameObject camera_to;
    public GameObject camera_to_after_done;
    public float interaction_distance = 150f;
    /// <summary>
    /// Net degrees pulled, compared against 80 to trigger the finale.
    /// </summary>
    private float myRotation = 0f;
    public bool isDone = true;
    private bool isOn;
    HighlightInterface highlightInterface;

    public List<tk2dSprite> on_complete = new List<tk2dSprite>();
    public tk2dSprite rose;
    public tk2dSprite left_door;
    public tk2dSprite right_door;
	public List<WaterParticleSpawner> roses = new List<WaterParticleSpawner>();

	public GameObject RepinFallToPos;
	public tk2dSpriteAnimator spak_direction;
	public GameObject spak_head;

	void Start()
    {
        // Registers the highlight sprite with a distance one less than interaction_distance.
        LevelManager.instance.addInteractList(new KeyValuePair<GameObject, float>(highlight_Sprite.gameObject, interaction_distance - 1f), gameObject);
        highlightInterface = gameObject.AddComponent<HighlightInterface>();
        highlightInterface.highlight_sprites.Add(new KeyValuePair<tk2dSprite, float>(highlight_Sprite, 0.5f));
    }

	public void kullerbytta()
	{
		Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinMansionDoorOpeningKullerbytta", false);
		Repin.inst.repin_walk.transform.DOMove(RepinFallToPos.transform.position, 1f).SetEase(Ease.Linear).OnComplete(
			() =>
			{
				Repin.inst.repin_walk.m_repin_path.fallToTile(LevelManager.instance.getCurrentLevel().tileFromName(fall_to_tile), Repin.inst.onTile, "left");
			}
			);
	}

    // Update is called once per frame
    void Update()
    {
		if (isDone)
        {
            return;
        }

        // Toggling needs the lever to be highlighted and isPlayingOsf to be false, either from an
        // Activate press or from auto-activation.
        if (PavilionInput.Activate.WasPressed || highlightInterface.can_auto_activate)
        {
            if (highlightInterface.isHighlighted && !LevelManager.instance.osfManager().isPlayingOsf())
            {
                // Entering focus points the camera at camera_to and locks the cursor, and leaving
                // restores both. The cursor effect replays only when no eye tracker is present.
                if (!isOn)
                {
					LevelManager.instance.camera().followObject(camera_to, false, 1f);
					LevelManager.instance.m_cursor.activePS().Stop();
					LevelManager.instance.cursor_is_locked = true;
					highlightInterface.canHighlight = false;
                }
                else
                {
					LevelManager.instance.camera().followObject(null, false, 1f);
					if (!LevelManager.instance.hasEyetracker)
					{
						LevelManager.instance.m_cursor.PlayActive();
					}
					highlightInterface.canHighlight = true;
					LevelManager.instance.cursor_is_locked = false;
                }
                isOn = !isOn;
            }
        }

        // Arrow keys are read every frame, but only used while focused.
        string t = PavilionInput.pushedArrowKeys();

        if (isOn)
        {
            // The right arrow key and stick right or down all pull the lever.
            if ((t.Contains("Right") || PavilionInput.Stick.Right.IsPressed || PavilionInput.Stick.Down.IsPressed) )
            {
                LevelManager.instance.camera().rumble = true;

				if (Repin.inst.repin_walk.m_repin_path.getState() == RepinWalk.RepinState.idle)
				{
					Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinMansionDoorOpeningBalance", false);
				}

                // Finale: fires once, because isDone is set below and Update then returns at the
                // top.
                if (myRotation > 80f)
                {
                    LevelManager.instance.playSound("pavilion_after_down_extra");
                    LevelManager.instance.playSound("pavilion_black_drop");
                    LevelManager.instance.playSound("RumbleEnd");
					spak_direction.Sprite.color = new Color(1f, 1f, 1f, 0f);
                    LevelManager.instance.camera().rumble_mag = 0.08f;
                    DOTween.To(() => rose.color, x => rose.color = x, LevelManager.spriteColor(rose), 1f).SetEase(Ease.Linear);
                    LevelManager.instance.stopAllOfSound("waterhouse_rumble");
                    LevelManager.instance.playSound("spotlight");
                    // The lever is snapped to -112 degrees whatever angle the jitter left it at.
                    transform.eulerAngles = new Vector3(0, 0, -112f);
                    LevelManager.instance.camera().followObject(null, false, 1f);

                    // The doors tween to fixed world x positions over 1 s, replacing the small
                    // per-frame drift.
                    left_door.transform.DOMove(new Vector3(36.15f, left_door.transform.position.y, left_door.transform.position.z), 1f).SetEase(Ease.Linear);
                    right_door.transform.DOMove(new Vector3(41.51f, right_door.transform.position.y, right_door.transform.position.z), 1f).SetEase(Ease.Linear);

					// Zero relative move used as a 1 s delay before the roses fire and Repin's
					// fall animation starts.
					transform.DOMove(new Vector3(0, 0, 0), 1f).SetRelative().OnComplete(() =>
					{
						foreach (WaterParticleSpawner s in roses)
						{
							s.startOnWakeUp = true;
							s.fire(s.fade_in);
						}

						LevelManager.instance.playSound("waterhouse_rumble");

						Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinMansionDoorOpeningFall", false);

						Repin.inst.inDarkness = true;
					});

                    for (int i = 0; i < on_complete.Count; i++)
                    {
                        tk2dSprite s = on_complete[i];
                        DOTween.To(() => s.color, x => s.color = x, LevelManager.spriteColor(s), 1f).SetEase(Ease.Linear);
                    }

					// After 3 s the cursor is unlocked and placed on spak_head, and rumble and
					// sound wind down.
					transform.DOMove(new Vector3(0, 0, 0), 3f).SetRelative().OnComplete(() =>
                        {
							if (!LevelManager.instance.hasEyetracker)
							{
								LevelManager.instance.m_cursor.PlayActive();
							}
							highlightInterface.canHighlight = true;
							LevelManager.instance.cursor_is_locked = false;

							LevelManager.instance.m_cursor.transform.position = new Vector3(spak_head.transform.position.x, spak_head.transform.position.y, LevelManager.instance.m_cursor.transform.position.z);
							LevelManager.instance.camera().followObject(null, false, 1f);
							LevelManager.instance.camera().rumble = false;
							LevelManager.instance.fadeOutAllOfSound("waterhouse_rumble");
                        }
                    );

                    isDone = true;
                    isOn = false;

                    // Moves the first Block FindObjectOfType returns to the tile named
                    // "blockInDarkness".
                    Tile t2 = LevelManager.instance.getCurrentLevel().tileFromName("blockInDarkness");
                    Block b = FindObjectOfType(typeof(Block)) as Block;
                    b.setToTile(t2);
                }
                else
                {
					spak_direction.Sprite.color = new Color(1f, 1f, 1f, 1f);

                    float g = Random.Range(5f, 15f);
                    
                    // The integer range is 0..10, so p < 8 pulls forward in 8 of 11 frames. With g
                    // averaging 10, net gain is about 10 × 5/11 ≈ 4.5 degrees/s, so roughly 18 s
                    // of holding passes 80.
                    int p = Random.Range(0, 11);

                    if (p < 8)
                    {
                        myRotation += g * Time.deltaTime;
						transform.Rotate(Vector3.forward, -g * Time.deltaTime);
                        LevelManager.instance.playSound("waterhouse_rumble");
						// The doors part by 0.05 units per second, the 0.005 × 10 scaled by
						// deltaTime.
						left_door.transform.position = new Vector3(left_door.transform.position.x - 0.005f * (10f * Time.deltaTime), left_door.transform.position.y, left_door.transform.position.z);
						right_door.transform.position = new Vector3(right_door.transform.position.x + 0.005f * (10f * Time.deltaTime), right_door.transform.position.y, right_door.transform.position.z);
                    }
                    else
                    {
                        myRotation -= g * Time.deltaTime;
						transform.Rotate(Vector3.forward, g * Time.deltaTime);
                        LevelManager.instance.playSound("waterhouse_rumble");
						left_door.transform.position = new Vector3(left_door.transform.position.x + 0.005f * (10f * Time.deltaTime), left_door.transform.position.y, left_door.transform.position.z);
						right_door.transform.position = new Vector3(right_door.transform.position.x - 0.005f * (10f * Time.deltaTime), right_door.transform.position.y, right_door.transform.position.z);
                    }

                    LevelManager.instance.camera().rumble_mag = 0.02f;
                }

                // Returning here skips the spring-back below while the player is pulling.
                return;
            }
        }

        // Springs back at 10 degrees/s with the doors closing at the same rate. For example, 40
        // degrees takes 4 s, and the last step may leave myRotation slightly below zero.
        if (myRotation > 0f)
        {
            spak_direction.Sprite.color = new Color(1f, 1f, 1f, 0f);
			if (Repin.inst.repin_walk.m_repin_path.getState() == RepinWalk.RepinState.idle)
			{
				Repin.inst.repin_walk.m_repin_animation.setRepinAnimation("RepinMansionDoorClosedIdle", false);
			}
			LevelManager.instance.camera().rumble = false;

			myRotation -= 10f * Time.deltaTime;
			transform.Rotate(Vector3.forward, 10f * Time.deltaTime);
            LevelManager.instance.playSound("waterhouse_rumble");
			left_door.transform.position = new Vector3(left_door.transform.position.x + 0.005f * (10f * Time.deltaTime), left_door.transform.position.y, left_door.transform.position.z);
			right_door.transform.position = new Vector3(right_door.transform.position.x - 0.005f * (10f * Time.deltaTime), right_door.transform.position.y, right_door.transform.position.z);
        }
        else
        {
            // At rest, rumble and the rumble sound are stopped every frame.
            LevelManager.instance.camera().rumble = false;
            LevelManager.instance.stopAllOfSound("waterhouse_rumble");
        }
    }
}

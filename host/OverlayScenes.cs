using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The close-up overlay (OSF) levels: a1_inside_church (letters, shoes) and a1_church
	/// (drawer locket and its key, the key drawers, the locket, the underground gate panels, the QR
	/// frame). Each is one row of tiles that Repin walks along; the tiles' messages and trigger items
	/// open the overlays on the way. Both carry the OSF sprite collections and the objects the
	/// overlays look up (KeyAnim, GateLeft, GateRight, the WomanFace clip).
	/// </summary>
	public static partial class Scenes
	{
		static partial void RegisterOverlays()
		{
			Engine.AddScene("a1_inside_church", () => BuildOverlayLevel("a1_inside_church"));
			Engine.AddScene("a1_church", () => BuildOverlayLevel("a1_church"));
		}

		static LevelRig BuildOverlayLevel(string level)
		{
			var rig = BuildLevelRig(level, new[] { "act1_theme" }, new Rect(-10f, -16f, 34f, 24f));
			rig.Manager.m_osf_data = OverlayData();

			var clips = tk2dSpriteAnimation.Create("OSFClips",
				new tk2dSpriteAnimationClip("WomanFace", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 12),
				new tk2dSpriteAnimationClip("TurnKey", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 12),
				new tk2dSpriteAnimationClip("GateOpen", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6));
			rig.Manager.m_osf_animation = clips;
			// The key of the combined locket (drawerLocketKeyCombined): starts transparent, turns in the lock.
			var key = new GameObject("KeyAnim") { tag = "KeyAnim" };
			tk2dSprite.AddComponent(key, rig.Manager.m_osf_data[0], 0).color = new Color(1f, 1f, 1f, 0f);
			key.AddComponent<tk2dSpriteAnimator>().Library = clips;
			// The two gates the underground gate panels open.
			foreach (var name in new[] { "GateLeft", "GateRight" })
			{
				var gate = new GameObject(name);
				gate.transform.position = new Vector3(name == "GateLeft" ? 4f : 8f, -2f, -100f);
				tk2dSprite.AddComponent(gate, rig.Data, 0);
				tk2dSpriteAnimator.AddComponent(gate, clips, clips.GetClipIdByName("GateOpen"));
			}
			return rig;
		}

		/// <summary>LevelManager.m_osf_data: index 0 for most overlays, 1 the feather, 2 the locket, paintings 2-3, wall symbol.</summary>
		static List<tk2dSpriteCollectionData> OverlayData()
		{
			return new List<tk2dSpriteCollectionData>
			{
				tk2dSpriteCollectionData.Create("OSFData0", new Vector2(1.5f, 1.5f), "placeholder",
					"letter_left", "osf_0010_LETTER_OSF_rightpiece", "osf_shoe_0008_Layer-4", "osf_shoe_0009_Layer-3",
					"drawer_0004_DRAWER_", "drawer_0000_KEY_2_layered", "drawer_key_1", "drawer_key_1_shadow", "drawer_key_2", "drawer_key_2_shadow",
					"osf_0001_LOCKET_closed_OSF", "LOCKET_closed_SHADOW_OSF", "osf_0003_LOCKET_KEY_OSF", "LOCKET_KEY_OSF_shadow", "osf_0000_LOCKET_open_OSF",
					"qr_frame", "underground_gate_controller_0000_START", "underground_gate_controller_0001_ON", "underground_gate_controller_0002_DOOR-LINE",
					"underground_gate_controller_0003_OPEN", "underground_gate_controller_0004_CLOSED", "underground_gate_controller_0005_OFF",
					"underground_gate_controller_0006_Layer-0", "fence", "osf_0005_ROSE_OSF", "osf_0006_PAINTING_OSF", "level3_shrine_osf",
					"level2_lamp", "wolf", "woman_face", "osf_woman_face_1"),
				tk2dSpriteCollectionData.Create("OSFData1", new Vector2(1.5f, 1.5f), "placeholder", "feather_osf"),
				tk2dSpriteCollectionData.Create("OSFData2", new Vector2(1.5f, 1.5f), "placeholder", "locket_osf", "painting_2_osf", "painting_3_osf", "wall_symbol_osf"),
			};
		}
	}
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// Secrets (secret_bush), the later acts (a3_/a4_ levels) and the ritual and church set pieces.
	/// Each scene is the level rig with its file plus the objects its code reads.
	/// </summary>
	public static partial class Scenes
	{
		static partial void RegisterSetPieces()
		{
			// The secret bush level is entered through a menu router (menuScript), as the game starts its
			// levels: only then does LevelManager keep the Save between visits.
			Engine.AddScene("secret_bush_menu", () =>
			{
				var coll = tk2dSpriteCollectionData.Create("secret_menu_sprites", Vector2.one, "blank");
				var menu = new GameObject("MenuScript").AddComponent<menuScript>();
				menu.start_level = "secret_bush";
				menu.blackFade = tk2dSprite.AddComponent(new GameObject("BlackFade"), coll, 0);
				var loader = new GameObject("RepinLoader");
				tk2dSprite.AddComponent(loader, coll, 0);
				menu.repin_loader = loader.AddComponent<tk2dSpriteAnimator>();
			});
			Engine.AddScene("secret_bush", BuildSecretBush);
			Engine.AddScene("a1_ritual", BuildRitual);
			Engine.AddScene("a1_church_pieces", BuildChurchPieces);
			Engine.AddScene("a3_tower", BuildAct3);
			Engine.AddScene("a4_garden", BuildAct4);
			// The rings BigBell sends out when it is rung.
			Engine.Prefabs["BigBellAlt"] = () =>
			{
				var go = new GameObject("BigBellAlt");
				var coll = tk2dSpriteCollectionData.Create("BigBellAltData", new Vector2(2f, 2f), "bell_ring");
				coll.transform.parent = go.transform;
				tk2dSprite.AddComponent(go, coll, 0);
				return go;
			};
		}

		// ---- the secret bush, its signs, flipped entry, a secret goal ----

		static void BuildSecretBush()
		{
			var rig = BuildLevelRig("secret_bush", new[] { "secret_ambience" });
			rig.Manager.secret_bush_name = "sign1";
			rig.Data.AddSprite("sign");
			// The prayer at the secret thing (a 4 s pause): its "RepinPrayLoop" event upgrades the cursor and
			// starts the clip over, so at 1.5 fps it comes once in the pause.
			rig.RepinClips.GetClipByName("RepinPrayLoop").fps = 1.5f;

			// The bush: three sign sprites (hidden until found) and the bobbing thing.
			var bushGo = new GameObject("SecretBush");
			bushGo.transform.position = new Vector3(2f, 1f, 0f);
			var bush = bushGo.AddComponent<SecretBush>();
			for (int i = 1; i < 4; i++) Sprite(bushGo, "sign" + i, rig.Data, "sign");
			bush.thing = Sprite(bushGo, "thing", rig.Data, "sign");
			bush.thing_move_y = 0.2f;

			// The flipped halves, switched on by the side the level was entered from.
			var init = new GameObject("SecretBushInit").AddComponent<SecretBushInit>();
			init.m_left_flipped = Child(init.gameObject, "LeftFlipped");
			init.m_right_flipped = Child(init.gameObject, "RightFlipped");
			init.m_left_flipped.SetActive(false);
			init.m_right_flipped.SetActive(false);

			// A visible sign on the path (callback:secretSign:sign_a).
			var sign = Sprite(null, "SecretSign", rig.Data, "sign");
			sign.color = Color.white;
			sign.gameObject.AddComponent<SecretSign>().id = "sign_a";
		}

		// ---- the ritual (a1_ritual): locked camera and cursor, prayer, the big bell ----

		static void BuildRitual()
		{
			var rig = BuildLevelRig("a1_ritual", new[] { "ritual_ambience" });
			rig.Data.AddSprite("bell");
			// The prayer: RepinPrayStart ends in the praying loop, whose "RepinPrayLoop" event (every 4 s)
			// gives the cursor its power and unlocks the bell.
			rig.RepinClips.GetClipByName("RepinPrayStart").SetEvent(-1, "RepinPrayLoop");
			rig.RepinClips.GetClipByName("RepinPrayLoop").fps = 1.5f;
			// The camera starts zoomed in; the ritual zooms out and pans it to camera_to.
			rig.Camera.GetComponent<tk2dCamera>().ZoomFactor = 1.5f;
			var ritual = rig.Camera.AddComponent<Ritual>();
			var born = new GameObject("CursorBorn");
			born.transform.position = new Vector3(3.6f, 0.5f, 0f);
			ritual.cursor_born = born.AddComponent<ParticleSystem>();
			ritual.camera_to = new GameObject("CameraTo");
			ritual.camera_to.transform.position = new Vector3(2f, -0.5f, -10f);
			ritual.cursor_to = new GameObject("CursorTo");
			ritual.cursor_to.transform.position = new Vector3(3.6f, 0.2f, 0f);

			// The big bell above the tile "BigBell" (its centre is the interact point).
			var bellGo = new GameObject("Bell") { tag = "bigBell" };
			bellGo.transform.position = new Vector3(3.6f, 0.9f, 0f);
			var bell = bellGo.AddComponent<BigBell>();
			bell.m_center = Child(bellGo, "Center");
			bell.highlight_sprite = Sprite(bellGo, "Highlight", rig.Data, "bell");
			bell.unbroken_bell = Sprite(bellGo, "Unbroken", rig.Data, "bell");
			bell.unbroken_bell.color = Color.white;
			bell.broken_bell = Sprite(bellGo, "Broken", rig.Data, "bell");
			bell.broken_bell_handle = Sprite(bellGo, "BrokenHandle", rig.Data, "bell");
		}

		// ---- the church set pieces (a1_church_pieces) ----

		/// <summary>The clips of the set pieces' own animators (events as their code waits on them).</summary>
		static tk2dSpriteAnimation SetPieceClips()
		{
			const tk2dSpriteAnimationClip.WrapMode Loop = tk2dSpriteAnimationClip.WrapMode.Loop, Once = tk2dSpriteAnimationClip.WrapMode.Once;
			return tk2dSpriteAnimation.Create("SetPieceClips",
				new tk2dSpriteAnimationClip("Glass", 12f, Once, 36).SetEvent(-1, "churchGlass"),
				new tk2dSpriteAnimationClip("GodFlower", 12f, Once, 6),
				new tk2dSpriteAnimationClip("GodFlowerSmall", 12f, Once, 6),
				new tk2dSpriteAnimationClip("RepinIdle", 12f, Loop, 6),
				new tk2dSpriteAnimationClip("Overlay", 12f, Once, 6),
				new tk2dSpriteAnimationClip("Mirror", 12f, Once, 6),
				new tk2dSpriteAnimationClip("RunUp", 12f, Loop, 8),
				new tk2dSpriteAnimationClip("dropKey", 12f, Once, 12).SetEvent(5, "throwKey").SetEvent(-1, "throwDone"),
				new tk2dSpriteAnimationClip("Dance1", 12f, Once, 6),
				new tk2dSpriteAnimationClip("Dance2", 12f, Once, 6),
				new tk2dSpriteAnimationClip("Dance3", 12f, Once, 6),
				new tk2dSpriteAnimationClip("woman_face_whole", 12f, Once, 12),
				new tk2dSpriteAnimationClip("RepinLying", 12f, Loop, 6),
				new tk2dSpriteAnimationClip("RepinStand", 12f, Once, 6),
				new tk2dSpriteAnimationClip("WomanFace", 12f, Once, 24));
		}

		static void BuildChurchPieces()
		{
			var rig = BuildLevelRig("a1_church_pieces", new[] { "church_ambience" });
			rig.Data.AddSprite("repin_idle_1");
			var clips = SetPieceClips();
			// The window's "womanface" close-up animates from LevelManager.m_osf_animation.
			rig.Manager.m_osf_animation = clips;

			// The church window (tag = the tile message "churchAnimation"): its Glass clip sends Repin to the goal.
			var church = Animator(Sprite(null, "ChurchWindow", rig.Data, null, 0f, new Vector3(1.2f, 1.5f, 0f)).gameObject, clips);
			church.gameObject.tag = "churchAnimation";
			var window = church.gameObject.AddComponent<ChurchAnimation>();
			window.flower.Add(Animator(Sprite(church.gameObject, "Flower", rig.Data, null, 0f, new Vector3(0.6f, 1.5f, 0f)).gameObject, clips));
			window.flower_small.Add(Animator(Sprite(church.gameObject, "FlowerSmall", rig.Data, null, 0f, new Vector3(1.8f, 1.5f, 0f)).gameObject, clips));

			// The wife: runs along her waypoints from the trigger tile, holds the key on the fourth.
			var wifeTrigger = new GameObject("WifeTrigger");
			wifeTrigger.transform.position = new Vector3(3f, -1f, 0f);
			tk2dSprite.AddComponent(wifeTrigger, rig.Data, 0);
			var wife = wifeTrigger.AddComponent<WifeTrigger>();
			wife.wife = Animator(Sprite(null, "Wife", rig.Data, null, 0f, new Vector3(3f, 0f, 0f)).gameObject, clips);
			for (int i = 0; i < 5; i++)
			{
				wife.waypoints.Add(Marker(wifeTrigger, "WifeWaypoint" + i, new Vector3(3f + 0.6f * i, 0.3f * i, 0f)));
				wife.waypoint_time.Add(0.5f);
			}

			// The white knight: walks to its point, fades into its overlay, lights the mirrors.
			var knight = Animator(Sprite(null, "WhiteKnight", rig.Data, null, 0f, new Vector3(6f, -1f, 0f)).gameObject, clips);
			var wk = knight.gameObject.AddComponent<WhiteKnight>();
			wk.to_point = Marker(null, "KnightPoint", new Vector3(5f, -1.5f, 0f));
			wk.overlay_anim = Animator(Sprite(knight.gameObject, "KnightOverlay", rig.Data, null, 0f, new Vector3(5f, -1f, 0f)).gameObject, clips, null, "Overlay");
			for (int i = 0; i < 3; i++)
			{
				wk.mirror_left.Add(Animator(Sprite(null, "MirrorLeft" + i, rig.Data, null, 0f, new Vector3(3.5f + i * 0.3f, 0.5f, 0f)).gameObject, clips, null, "Mirror"));
				wk.mirror_right.Add(Animator(Sprite(null, "MirrorRight" + i, rig.Data, null, 0f, new Vector3(6.5f + i * 0.3f, 0.5f, 0f)).gameObject, clips, null, "Mirror"));
			}

			// Decor of the church: a drifting wisp in its area, a dancer, the cutscene holders and trailer data.
			var wisp = new GameObject("Nackros");
			wisp.transform.position = new Vector3(0f, 2f, 0f);
			tk2dSprite.AddComponent(wisp, rig.Data, 0);
			var nackros = wisp.AddComponent<Nackros>();
			nackros.range = 1f;
			var area = new GameObject("NackrosArea");
			area.transform.position = wisp.transform.position;
			nackros.area = area.AddComponent<CircleCollider2D>();
			nackros.area.radius = 2f;
			Animator(Sprite(null, "Dancer", rig.Data, null, 0f, new Vector3(-1f, 1f, 0f)).gameObject, clips).gameObject.AddComponent<Dance>();
			var scene = new GameObject("ChurchScene").AddComponent<churchScene>();
			scene.woman_face = Animator(Sprite(scene.gameObject, "WomanFace", rig.Data, null, 0f, Vector3.zero).gameObject, clips, null, "woman_face_whole");
			scene.lightning = Sprite(scene.gameObject, "SceneLightning", rig.Data, "placeholder");
			scene.white = Sprite(scene.gameObject, "SceneWhite", rig.Data, "placeholder");
			var mid = new GameObject("MidScene").AddComponent<midScene>();
			mid.logo = Sprite(mid.gameObject, "Logo", rig.Data, "placeholder");
			var tower = new GameObject("DarkTower").AddComponent<darkTower>();
			tower.mid = tower.gameObject;
			tower.repin = Animator(Sprite(tower.gameObject, "TowerRepin", rig.Data, null, 0f, Vector3.zero).gameObject, clips);
			tower.dark_repin = Animator(Sprite(tower.gameObject, "TowerDarkRepin", rig.Data, null, 0f, Vector3.zero).gameObject, clips);
			new GameObject("TrailerWaypoint").AddComponent<RepinTrailerWaypoint>().animation = "RepinIdle";
			new GameObject("TrailerCursorWaypoint").AddComponent<RepinTrailerCursorWaypoint>().speed = 1f;

			// The intro Repin lying in a force field at the view's centre: a click on the field stands him up.
			var intro = new GameObject("RepinIntro");
			intro.transform.position = new Vector3(-3f, 1f, 0f);
			var introSprite = intro.AddComponent<tk2dAnimatedSprite>();
			introSprite.SetSprite(rig.Data, 0);
			introSprite.anim = clips;
			var repinIntro = intro.AddComponent<RepinIntro>();
			repinIntro.viewCamera = rig.Camera.GetComponent<Camera>();
			repinIntro.forcefield = Sprite(null, "ForceField", rig.Data, "placeholder");
			repinIntro.forcefield.transform.position = new Vector3(1.5f, -0.5f, 0f);
			repinIntro.face = Sprite(intro, "Face", rig.Data, "placeholder");
		}

		// ---- The later acts: a3_ (RepinPathAct3) and a4_ (RepinPathAct4 with ChaseCursor) ----

		static void BuildAct3()
		{
			BuildLevelRig("a3_tower", new[] { "act3_theme" });
			new GameObject("StartWalk").AddComponent<StartWalk>();
		}

		static void BuildAct4()
		{
			// The cursor starts 2 units left of the camera: above tile 7, where Repin goes.
			var rig = BuildLevelRig("a4_garden", new[] { "act4_theme" }, null, new Vector2(6.2f, -2.1f));
			rig.Data.AddSprite("location");
			// The level light ChaseCursor narrows while Repin idles (tag blockShrine).
			var light = new GameObject("LevelLight") { tag = "blockShrine" };
			light.AddComponent<Light>();
			// A place on the way (tile 5) whose sprites show while Repin is inside its circle.
			var place = new GameObject("LocationOSF");
			var location = place.AddComponent<LocationOSF>();
			var circle = Child(place, "Circle");
			circle.transform.position = new Vector3(3f, -1.5f, 0f);
			circle.AddComponent<CircleCollider2D>().radius = 0.4f;
			Sprite(place, "LocationSprite", rig.Data, "location").transform.position = new Vector3(0f, 0f, -500f);
		}
	}
}

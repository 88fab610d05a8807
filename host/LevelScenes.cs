using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The objects one level scene is made of (what BuildLevelRig made), so that a scene builder can
	/// add its own objects and set more inspector values before the builder returns.
	/// </summary>
	public sealed class LevelRig
	{
		/// <summary>"LevelCamera": tag MainCamera; Camera, tk2dCamera, PavilionCamera, LevelManager, TiltShiftHdr, Vignetting.</summary>
		public GameObject Camera;
		public LevelManager Manager;
		public PavilionCamera PavCamera;
		/// <summary>"Bounds" (the active bounds group) and its four walls.</summary>
		public GameObject Bounds, BoundsTop, BoundsDown, BoundsLeft, BoundsRight;
		/// <summary>"Repin": tag Repin; tk2dSprite, tk2dSpriteAnimator (RepinClips), Repin, RepinWalk, HighlightableObject.</summary>
		public GameObject Repin;
		public tk2dSpriteAnimator RepinAnimator;
		public RepinWalk Walk;
		/// <summary>"Shadow", child of Repin: tag shadow; tk2dSprite, CircleCollider2D.</summary>
		public tk2dSprite Shadow;
		/// <summary>"Cursor": tag cursor; Cursor with its particle children and animators.</summary>
		public GameObject Cursor;
		public Cursor CursorScript;
		public InGameMenu PauseMenu;
		public tk2dSprite LightningFlash, OSFOverlay;
		/// <summary>LevelManager.data (tile sprites, "black"); add sprite names a scene needs with Data.AddSprite.</summary>
		public tk2dSpriteCollectionData Data;
		public tk2dSpriteAnimation RepinClips;
	}

	/// <summary>
	/// The level scenes: every one is the shared rig (BuildLevelRig) with its level file
	/// (Assets/Pavilion/Levels/NAME.xml) and music; LevelManager builds the tiles from the file. Also the
	/// prefabs the level code loads (LevelLoader, Blink, OSFCamera).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>Half the view in world units (1920x1080 at 100 pixels a unit).</summary>
		public const float ViewHalfHeight = 5.4f, ViewHalfWidth = 9.6f;

		static partial void RegisterLevels()
		{
			Engine.AddScene("a1_water_entrance", () =>
			{
				// Its music goes on into the next level (old_bgm) instead of fading.
				var rig = BuildLevelRig("a1_water_entrance", new[] { "water_ambience", "act1_theme" });
				rig.Manager.m_fade_out_bgm = false;
			});
			Engine.AddScene("a1_infront_church", () =>
			{
				var rig = BuildLevelRig("a1_infront_church", new[] { "act1_theme", "church_bells_bgm" });
				rig.Manager.m_abilities.Add("block");
				BuildMovingTelescope();
			});
			RegisterLevelPrefabs();
		}

		/// <summary>
		/// Builds the objects every level scene needs and returns them. Call it inside a scene builder, then
		/// add the scene's own objects and change rig.Manager fields (m_abilities, m_fade_out_bgm,
		/// m_dark_level, ...) before the builder returns.
		/// levelName: the level file Assets/Pavilion/Levels/LEVELNAME.xml (read through Application.dataPath;
		/// the tile index is Assets/Pavilion/tile_index.xml). music: LevelManager.m_background_music (default
		/// LEVELNAME_bgm; a level change waits on the fade of the last one). bounds: where the camera bounds
		/// walls stand (default: the view at cameraStart and 2 units around it). cameraStart: where the
		/// camera, with LevelManager, starts (default (1.5, -0.5)).
		/// </summary>
		public static LevelRig BuildLevelRig(string levelName, string[] music = null, Rect? bounds = null, Vector2? cameraStart = null)
		{
			var rig = new LevelRig();
			Vector2 cam = cameraStart ?? new Vector2(1.5f, -0.5f);
			Rect b = bounds ?? new Rect(cam.x - ViewHalfWidth - 2f, cam.y - ViewHalfHeight - 2f, 2f * ViewHalfWidth + 4f, 2f * ViewHalfHeight + 4f);

			// Sprite collections: tile sprites (a placeholder first: unknown names map to id 0), Repin's, OSF's.
			rig.Data = tk2dSpriteCollectionData.Create("LevelData", new Vector2(1.2f, 0.6f),
				"placeholder", "black", "empty_tile", "basic_tile", "bridge_tile", "upper_tile", "key_tile", "block_tile",
				"repin", "goal", "target", "stair", "gate_switch", "gate_door", "block");
			var repinSprites = tk2dSpriteCollectionData.Create("RepinData", new Vector2(0.6f, 1.2f), "repin");
			var osf = new List<tk2dSpriteCollectionData>
			{
				tk2dSpriteCollectionData.Create("OSFData0", Vector2.one, "placeholder"),
				tk2dSpriteCollectionData.Create("OSFData1", Vector2.one, "placeholder"),
				tk2dSpriteCollectionData.Create("OSFData2", Vector2.one, "placeholder"),
			};
			rig.RepinClips = RepinClipLibrary();

			// Camera bounds: one parent, four tagged walls.
			rig.Bounds = new GameObject("Bounds");
			rig.BoundsTop = Wall(rig.Bounds, "cameraBoundsTop", new Vector3(b.center.x, b.yMax, 0f));
			rig.BoundsDown = Wall(rig.Bounds, "cameraBoundsDown", new Vector3(b.center.x, b.yMin, 0f));
			rig.BoundsLeft = Wall(rig.Bounds, "cameraBoundsLeft", new Vector3(b.xMin, b.center.y, 0f));
			rig.BoundsRight = Wall(rig.Bounds, "cameraBoundsRight", new Vector3(b.xMax, b.center.y, 0f));

			// Repin and his shadow.
			rig.Repin = new GameObject("Repin") { tag = "Repin" };
			tk2dSprite.AddComponent(rig.Repin, repinSprites, 0);
			rig.RepinAnimator = rig.Repin.AddComponent<tk2dSpriteAnimator>();
			rig.RepinAnimator.Library = rig.RepinClips;
			rig.Repin.AddComponent<Repin>();
			rig.Walk = rig.Repin.AddComponent<RepinWalk>();
			rig.Walk.startDelay = 0f;
			rig.Repin.AddComponent<HighlightableObject>();
			var shadow = new GameObject("Shadow") { tag = "shadow" };
			shadow.transform.parent = rig.Repin.transform;
			rig.Shadow = tk2dSprite.AddComponent(shadow, repinSprites, 0);
			shadow.AddComponent<CircleCollider2D>().radius = 0.3f;

			// The cursor: particles (with the foot collider), upgrade particles, two animators.
			rig.Cursor = new GameObject("Cursor") { tag = "cursor" };
			rig.Cursor.transform.position = new Vector3(cam.x - 2f, cam.y, -50f);
			rig.CursorScript = rig.Cursor.AddComponent<Cursor>();
			// Deep enough to reach the close-up highlights, which sit at z -1800 or so.
			rig.Cursor.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 4000f);
			rig.Cursor.AddComponent<Rigidbody>().isKinematic = true;
			var particles = Child(rig.Cursor, "Particles");
			rig.CursorScript.standard_cursor = particles.AddComponent<ParticleSystem>();
			particles.AddComponent<CircleCollider2D>().radius = 0.2f;
			var upgrade = Child(rig.Cursor, "Upgrade");
			rig.CursorScript.upgrade_cursor = upgrade.AddComponent<ParticleSystem>();
			upgrade.SetActive(false);
			var cursorClips = tk2dSpriteAnimation.Create("CursorClips",
				new tk2dSpriteAnimationClip("CursorUpgrade", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6));
			rig.CursorScript.cursorAnimations = Animator(Sprite(rig.Cursor, "CursorAnimation", repinSprites, null).gameObject, cursorClips);
			rig.CursorScript.cursorAnimation2 = Animator(Sprite(rig.Cursor, "CursorAnimation2", repinSprites, null).gameObject, cursorClips);

			// Pause menu (InGameMenu): six sprites, the three options with a child sprite each.
			var pause = new GameObject("PauseMenu");
			rig.PauseMenu = pause.AddComponent<InGameMenu>();
			rig.PauseMenu.black = Sprite(pause, "Black", rig.Data, "black");
			rig.PauseMenu.pause = Sprite(pause, "Pause", rig.Data, "placeholder");
			rig.PauseMenu.bg = Sprite(pause, "Background", rig.Data, "placeholder");
			rig.PauseMenu.resume = Sprite(pause, "Resume", rig.Data, "placeholder");
			rig.PauseMenu.reset = Sprite(pause, "Reset", rig.Data, "placeholder");
			rig.PauseMenu.mainmenu = Sprite(pause, "MainMenu", rig.Data, "placeholder");
			foreach (var option in new[] { rig.PauseMenu.resume, rig.PauseMenu.reset, rig.PauseMenu.mainmenu })
				Sprite(option.gameObject, option.name + "Text", rig.Data, "placeholder");

			rig.LightningFlash = Sprite(null, "LightningFlash", rig.Data, "placeholder");
			rig.OSFOverlay = Sprite(null, "OSFOverlay", rig.Data, "black");
			rig.OSFOverlay.gameObject.tag = "OSFOverlay";

			// The camera last (tk2dCamera.Instance is the one enabled last), with LevelManager on it.
			rig.Camera = new GameObject("LevelCamera") { tag = "MainCamera" };
			rig.Camera.transform.position = new Vector3(cam.x, cam.y, -10f);
			rig.Camera.AddComponent<Camera>().orthographicSize = ViewHalfHeight;
			rig.Camera.AddComponent<tk2dCamera>();
			rig.PavCamera = rig.Camera.AddComponent<PavilionCamera>();
			rig.Camera.AddComponent<TiltShiftHdr>();
			rig.Camera.AddComponent<Vignetting>();
			rig.Manager = rig.Camera.AddComponent<LevelManager>();
			rig.Manager.tile_index_file = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Pavilion", "tile_index.xml")));
			rig.Manager.current_level = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Pavilion", "Levels", levelName + ".xml")));
			rig.Manager.data = rig.Data;
			rig.Manager.m_osf_data = osf;
			rig.Manager.m_background_music = new List<string>(music ?? new[] { levelName + "_bgm" });
			rig.Manager.color_correction = new Texture2D(1, 1);
			Child(rig.Camera, "AudioListener").tag = "AudioListener";
			return rig;
		}

		/// <summary>Prefabs LevelManager.Start loads: LevelLoader, Blink, OSFCamera.</summary>
		static void RegisterLevelPrefabs()
		{
			Engine.Prefabs["LevelLoader"] = () =>
			{
				var go = new GameObject("LevelLoader");
				var coll = tk2dSpriteCollectionData.Create("LoaderData", new Vector2(0.5f, 0.5f), "loader");
				coll.transform.parent = go.transform;
				tk2dSprite.AddComponent(go, coll, 0);
				go.AddComponent<tk2dSpriteAnimator>();
				go.AddComponent<LevelLoader>();
				return go;
			};
			Engine.Prefabs["Blink"] = () =>
			{
				// Four lids half a view above and below the centre, each with a child sprite.
				var go = new GameObject("Blink");
				var coll = tk2dSpriteCollectionData.Create("EyelidData", new Vector2(20f, 6f), "eyelid");
				coll.transform.parent = go.transform;
				var blink = go.AddComponent<Blink>();
				blink.up_left = Lid(go, "UpLeft", coll, -5f, ViewHalfHeight + 3f);
				blink.up_right = Lid(go, "UpRight", coll, 5f, ViewHalfHeight + 3f);
				blink.down_right = Lid(go, "DownRight", coll, 5f, -ViewHalfHeight - 3f);
				blink.down_left = Lid(go, "DownLeft", coll, -5f, -ViewHalfHeight - 3f);
				return go;
			};
			Engine.Prefabs["OSFCamera"] = () =>
			{
				// The overlay camera goes where the level camera goes (it is tk2dCamera.Instance once made).
				var go = new GameObject("OSFCamera");
				go.AddComponent<Camera>().orthographicSize = ViewHalfHeight;
				go.AddComponent<tk2dCamera>();
				go.AddComponent<HighlightingEffect>();
				go.AddComponent<FollowCamera>();
				return go;
			};
		}

		/// <summary>Every clip the Repin code plays (and "Aware"), with the frame events the walk waits on.</summary>
		static tk2dSpriteAnimation RepinClipLibrary()
		{
			var clips = new List<tk2dSpriteAnimationClip>();
			const tk2dSpriteAnimationClip.WrapMode Loop = tk2dSpriteAnimationClip.WrapMode.Loop, Once = tk2dSpriteAnimationClip.WrapMode.Once;
			// Walking and running: a step sound on two frames.
			foreach (var n in new[] { "RunUp", "RunDown", "RunDownAlt", "RepinWalkUp", "RepinWalkDown", "RepinRunSide",
				"RepinRunScaredUp", "RepinRunScaredDown", "RepinRunScaredUpStair", "RepinRunScaredDownStair", "RepinStairsUp", "RepinStairsDown",
				"RepinChasedBlockUp", "RepinChasedBlockDown" })
				clips.Add(new tk2dSpriteAnimationClip(n, 12f, Loop, 8).SetEvent(1, "sound:step").SetEvent(5, "sound:step"));
			// Idles and other loops.
			foreach (var n in new[] { "RepinIdle", "RepinIdleBack", "RepinAgainstWallLoop", "RepinBetweenBlocksLoop", "RepinFallScaredAltLoop",
				"RepinFallScaredLoop", "RepinFloatAirLoop", "RepinHurtHunch", "RepinLying", "RepinMansionDoorClosedIdle", "RepinOutOfWaterLoop",
				"RepinPrayStartLoop", "RepinScaredIdle", "RepinSwim", "RepinSwimUp", "RepinClimbUp", "RepinClimbDown", "RepinClimbTile",
				"RepinWarmArms", "RepinWarmHands", "RepinWarmHandsAlt", "RepinSlide", "RepinSlideUp" })
				clips.Add(new tk2dSpriteAnimationClip(n, 12f, Loop, 6));
			// One-shot clips, some with the event their end is waited on.
			var once = new Dictionary<string, string>
			{
				{ "RepinStart", "RepinStarted" }, { "RepinStartUp", "RepinStarted" }, { "Knock", "knockEnd" },
				{ "RepinLadderStartUp", "ladderStartUp" }, { "RepinLadderStartDown", "ladderStartDown" },
				{ "RepinLadderEndUp", "ladderEndUp" }, { "RepinLadderEndDown", "ladderEndDown" }, { "RepinHalfLadder", "RepinHalfLadder" },
				{ "RepinHurtLadder", "repinHurtLadder" }, { "RepinJumpDown", "jumpedDown" }, { "RepinJumpDownHigh", "jumpedDown" },
				{ "RepinJumpDownTile", "jumpedDownTile" }, { "RepinFallScaredStart", "repinFallScaredStart" },
				{ "RepinFallScaredGround", "repinFallScaredGround" }, { "RepinFallScaredStand", "repinFallScaredStand" },
				{ "RepinHurtStand", "repinHurtStand" }, { "RepinHurtIntoHunch", "repinHurtIntoHunch" }, { "RepinPrayLoop", "RepinPrayLoop" },
				{ "RepinPrayBell", "RepinPrayBellEnded" }, { "RepinPrayStart", "RepinPrayStartLoop" }, { "RepinWarmStart", "RepinWarmStart" },
				{ "RepinSuckedIn", "repinSuckedIn" }, { "RepinSuckedDimension", "repinDimension" }, { "RepinHitGround", "RepinHitGround" },
				{ "RepinIdleSpejj", "spejjDone" }, { "Aware", "awareEnd" }, { "RepinInvest", "awareEnd" }, { "RepinInvestOneHand", "awareEnd" },
				{ "RepinInvestOneHandAlt", "awareEnd" }, { "RepinInvestOneHandDen", "awareEnd" }, { "RepinDiscoverPath", "awareEnd" },
				{ "RepinDiscoverPathDown", "awareEnd" }, { "RepinDiscoverPathDownShort", "awareEnd" }, { "RepinTieShoe", "returnToIdle" },
				{ "RepinTurn", "repinTurned" }, { "RepinTurnHalf", "repinTurned" }, { "RepinLongJump", "finishedLongJump" },
				{ "RepinLongJumpShort", "finishedLongJump" }, { "RepinFallDownInJump", "repinFallDownInJump" },
				{ "RepinOutOfWater", "outOfWater" }, { "RepinOutOfWaterReverse", "outOfWater" }, { "RepinOutOfWaterNoTriggers", "" },
				{ "RepinLadderFromWater", "ladderEndUp" }, { "RepinJumpLadder", "ladderStartDown" }, { "RepinPushBoxStart", "" },
				{ "RepinPushBoxEnd", "pushBoxEnded" }, { "RepinScaredIdleStart", "scareIdleStarted" },
				{ "RepinScaredIdleStartReverse", "scareIdleStarted" }, { "RepinScaredIdleEnd", "scareIdleEnded" },
				{ "RepinScaredIdleEndReverse", "scareIdleEnded" }, { "RepinStop", "" }, { "RepinStopUp", "" }, { "RepinStopDown", "" },
				{ "RepinStand", "" }, { "RepinAgainstWall", "" }, { "RepinBetweenBlocks", "" }, { "RepinFloatAirStart", "" },
				{ "RepinFloatAirEnd", "" }, { "RepinHurtStandAlt", "repinHurtStandAlt" },
				{ "RepinMansionDoorOpeningBalance", "" }, { "RepinMansionDoorOpeningFall", "repinFallMansion" },
				{ "RepinMansionDoorOpeningKullerbytta", "" },
			};
			foreach (var kv in once)
			{
				var clip = new tk2dSpriteAnimationClip(kv.Key, 12f, Once, 6);
				if (kv.Value.Length > 0) clip.SetEvent(-1, kv.Value);
				clips.Add(clip);
			}
			// RepinPickUp: the item is taken mid-clip.
			clips.Add(new tk2dSpriteAnimationClip("RepinPickUp", 12f, Once, 8).SetEvent(3, "RepinPickUpMid").SetEvent(-1, "RepinPickUp"));
			return tk2dSpriteAnimation.Create("RepinClips", clips.ToArray());
		}

		/// <summary>An object under parent (a root object when parent is null), at the parent's origin.</summary>
		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			return go;
		}

		/// <summary>An empty object at a world position (a way point, a target, an anchor).</summary>
		static GameObject Marker(GameObject parent, string name, Vector3 position)
		{
			var go = Child(parent, name);
			go.transform.position = position;
			return go;
		}

		/// <summary>The world position of tile (ix, iy) in the shipped level files' layout.</summary>
		public static Vector2 TilePos(int ix, int iy)
		{
			return new Vector2((ix + iy) * 0.6f, (iy - ix) * 0.3f);
		}

		static GameObject Wall(GameObject parent, string tag, Vector3 position)
		{
			var go = Child(parent, tag);
			go.tag = tag;
			go.transform.position = position;
			return go;
		}

		/// <summary>
		/// A sprite of coll (the sprite named, or the collection's first) on a new object under parent (a
		/// root object when parent is null), at the parent's origin or at a world position; white, and
		/// transparent unless an alpha is given.
		/// </summary>
		static tk2dSprite Sprite(GameObject parent, string name, tk2dSpriteCollectionData coll, string sprite, float alpha = 0f, Vector3? position = null)
		{
			var go = Child(parent, name);
			if (position.HasValue) go.transform.position = position.Value;
			var s = tk2dSprite.AddComponent(go, coll, sprite == null ? 0 : coll.GetSpriteIdByName(sprite));
			s.color = new Color(1f, 1f, 1f, alpha);
			return s;
		}

		/// <summary>
		/// An animator on go playing lib (defaultClip: what Play() plays); with coll, go first gets a sprite of
		/// coll when it has none.
		/// </summary>
		static tk2dSpriteAnimator Animator(GameObject go, tk2dSpriteAnimation lib, tk2dSpriteCollectionData coll = null, string defaultClip = null)
		{
			if (coll != null && go.GetComponent<tk2dSprite>() == null) tk2dSprite.AddComponent(go, coll, 0);
			var anim = go.AddComponent<tk2dSpriteAnimator>();
			anim.Library = lib;
			if (defaultClip != null) anim.DefaultClipId = lib.GetClipIdByName(defaultClip);
			return anim;
		}

		static tk2dSprite Lid(GameObject blink, string name, tk2dSpriteCollectionData coll, float x, float y)
		{
			var go = Child(blink, name);
			go.transform.localPosition = new Vector3(x, y, -1000f);
			var lid = tk2dSprite.AddComponent(go, coll, 0);
			tk2dSprite.AddComponent(Child(go, name + "Edge"), coll, 0);
			return lid;
		}
	}
}

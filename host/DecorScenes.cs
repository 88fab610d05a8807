/*
 * Registers three scenes and a set of prefab factories with Engine, then builds those scenes from
 * code. BuildCoast lays the decorative components of "a1_coast" over the shared level rig and
 * wires each to the sprites, markers and rig objects it reads. BuildEditorTools builds a grid and
 * tiler, an OSF prefab with one stage of four actions, and IMGUI test tools. EditorInspector then
 * turns mouse and key input on the grid and tiler into calls and log lines. In both builders a
 * camera's tk2dCamera is added last.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The decorative behaviours on the objects of one level, "a1_coast" (its target tile runs
	/// the coastScene callback that fades the sun wheels in; Static and MoveUpDown stand with what starts
	/// them, in a1_apartment_second and a1_coast_first), and the editor and debug tools: the
	/// "editor_tools" scene (Grid, Tiler, the OSF editor classes, BlurControl, Slider, ScrollingTest,
	/// ReadSceneNames) and "a1_coast_debug" (the same level with LevelManager's debug tiles and FPS label).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Prefab factories are registered here, when the scenes are registered, so they exist
		/// before any of these scenes is built.
		/// </summary>
		static partial void RegisterDecor()
		{
			Engine.AddScene("a1_coast", BuildCoast);
			Engine.AddScene("a1_coast_debug", () =>
			{
				// Only the rig is built: neither the wide bounds Rect nor any of BuildCoast's
				// decor objects are part of the debug scene.
				var rig = BuildLevelRig("a1_coast", new[] { "water_ambience" });
				rig.Manager.m_show_debug_tiles = true;
				rig.Manager.showFps = true;
			});
			Engine.AddScene("editor_tools", BuildEditorTools);
			RegisterDecorPrefabs();
		}

		// ---- E: the decorative behaviours in one level ----

		static void BuildCoast()
		{
			// Wide bounds so that the camera can pan (Paralax, FollowCamera, ColorGradeTween follow it).
			var rig = BuildLevelRig("a1_coast", new[] { "water_ambience" }, new Rect(-14f, -10f, 32f, 20f));
			// One sprite collection, "DecorData", feeds every decor sprite in the level, and one
			// clip library feeds every animator made with Animator(...).
			var coll = tk2dSpriteCollectionData.Create("DecorData", new Vector2(0.5f, 0.5f), "decor");
			var clips = tk2dSpriteAnimation.Create("DecorClips",
				new tk2dSpriteAnimationClip("Loop", 12f, tk2dSpriteAnimationClip.WrapMode.Loop, 8),
				new tk2dSpriteAnimationClip("Butterfly", 12f, tk2dSpriteAnimationClip.WrapMode.Loop, 4),
				new tk2dSpriteAnimationClip("ButterflyIdle", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 4),
				new tk2dSpriteAnimationClip("firePedestalExpand", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 4).SetEvent(-1, "fireExpanded"));

			// Sprite pulses and fades.
			Sprite(null, "Pulse", coll, null, 1f, new Vector3(-6f, 3f, 0f)).gameObject.AddComponent<Pulse>();
			// The glow sprite is created as a child of the flicker object, so it moves with it.
			var flicker = Sprite(null, "FireFlicker", coll, null, 1f, new Vector3(-5f, 3f, 0f)).gameObject.AddComponent<FireFlicker>();
			flicker.m_sprite_2 = Sprite(flicker.gameObject, "FireFlickerGlow", coll, null, 1f, new Vector3(-5f, 3f, 0f));
			// The lamp's light and glow are children of a plain object, created before LampFlicker
			// is added to that object.
			var lamp = new GameObject("LampFlicker");
			Sprite(lamp, "LampLight", coll, null, 1f, new Vector3(-4f, 3f, 0f));
			Sprite(lamp, "LampGlow", coll, null, 1f, new Vector3(-4f, 3f, 0f));
			lamp.AddComponent<LampFlicker>();
			// StartAtRandomFrame goes on before the animator exists; playAutomatically makes the
			// animator start without a Play call.
			var randomFrame = Sprite(null, "RandomFrame", coll, null, 1f, new Vector3(-2f, 3f, 0f)).gameObject;
			randomFrame.AddComponent<StartAtRandomFrame>();
			Animator(randomFrame, clips).playAutomatically = true;
			Sprite(null, "RandomScale", coll, null, 1f, new Vector3(-1f, 3f, 0f)).gameObject.AddComponent<RandomScale>();
			// The grade markers sit at x -8.5 and x 11.5, 20 units apart. Both lie inside the rig
			// bounds, which run from x -14 to 18 (-14 + 32) and from y -10 to 10.
			var grade = new GameObject("ColorGrade").AddComponent<ColorGradeTween>();
			grade.start = new GameObject("GradeStart");
			grade.start.transform.position = new Vector3(-8.5f, -0.5f, 0f);
			grade.end = new GameObject("GradeEnd");
			grade.end.transform.position = new Vector3(11.5f, -0.5f, 0f);
			// All four corner sprites start at the origin as children of one object, and
			// DarkCorners is added only after they exist.
			var corners = new GameObject("DarkCorners");
			foreach (var n in new[] { "LowerLeft", "LowerRight", "UpperRight", "UpperLeft" })
				Sprite(corners, n, coll, null, 1f, new Vector3(0f, 0f, 0f));
			corners.AddComponent<DarkCorners>();
			// The four feedback sprites start at alpha 0, so they are invisible until their colour
			// changes.
			var feedback = new GameObject("CameraMoveFeedback");
			foreach (var n in new[] { "FeedbackDown", "FeedbackUp", "FeedbackRight", "FeedbackLeft" })
				Sprite(feedback, n, coll, null, 1f, new Vector3(0f, 0f, 0f)).color = new Color(1f, 1f, 1f, 0f);
			feedback.AddComponent<CameraMoveFeedback>();
			// The light's circle collider (radius 1) and the feedback object's 2x2 box are centred
			// on the same point (5, 3), and slf.lbs links the feedback to the light object.
			var light = Sprite(null, "StaticLight", coll, null, 1f, new Vector3(5f, 3f, 0f)).gameObject;
			light.AddComponent<CircleCollider2D>().radius = 1f;
			var lightFeedback = new GameObject("StaticLightFeedback");
			lightFeedback.transform.position = new Vector3(5f, 3f, 0f);
			var slf = lightFeedback.AddComponent<StaticLightFeedback>();
			slf.glow = Sprite(lightFeedback, "Glow", coll, null, 1f, new Vector3(5f, 3f, 0f));
			slf.circ_1 = Sprite(lightFeedback, "Circle1", coll, null, 1f, new Vector3(5f, 3f, 0f));
			slf.circ_2 = Sprite(lightFeedback, "Circle2", coll, null, 1f, new Vector3(5f, 3f, 0f));
			slf.circ_3 = Sprite(lightFeedback, "Circle3", coll, null, 1f, new Vector3(5f, 3f, 0f));
			slf.lbs = light;
			lightFeedback.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);

			// Movers.
			var loop = new GameObject("MoveLoop").AddComponent<MoveLoop>();
			// MoveLoop has no sprite and stays at the origin; its move is given as an offset (1,
			// 0) and a time of 2.
			loop.time = 2f;
			loop.relative_move = new Vector2(1f, 0f);
			Sprite(null, "Rotation", coll, null, 1f, new Vector3(-5f, 1f, 0f)).gameObject.AddComponent<Rotation>();
			// The orbit centre is at (-4, 1) and the orbiting sprite starts at (-3, 1), one unit
			// to its right.
			var centre = new GameObject("OrbitCentre");
			centre.transform.position = new Vector3(-4f, 1f, 0f);
			Sprite(null, "RotateAround", coll, null, 1f, new Vector3(-3f, 1f, 0f)).gameObject.AddComponent<RotateAround>().rotate_around = centre;
			var fixedPos = Sprite(null, "FixedPosition", coll, null, 1f, new Vector3(-2f, 1f, 0f)).gameObject.AddComponent<FixedPosition>();
			// The follow target is the rig's cursor object, with the y fixed and the offset kept.
			fixedPos.follow_position = rig.Cursor;
			fixedPos.fixed_y = true;
			fixedPos.offset = true;
			Sprite(null, "FollowCamera", coll, null, 1f, new Vector3(0f, 0f, 0f)).gameObject.AddComponent<FollowCamera>();
			Sprite(null, "FollowRepin", coll, null, 1f, new Vector3(0f, 0f, 0f)).gameObject.AddComponent<FollowRepin>();
			// The sprite is placed at y -0.5, the same value given as on_top_value.
			var onTop = Sprite(null, "OnTopOf", coll, null, 1f, new Vector3(0f, -0.5f, 0f)).gameObject.AddComponent<OnTopOf>();
			onTop.on_top_object = rig.Repin;
			onTop.on_top_value = -0.5f;
			Sprite(null, "MaskMovement", coll, null, 1f, new Vector3(0f, 0f, 0f)).gameObject.AddComponent<MaskMovement>();
			Sprite(null, "DustCloud", coll, null, 1f, new Vector3(-1f, -3f, 0f)).gameObject.AddComponent<DustCloud>();
			// The butterfly's area is a radius-1 circle collider on a separate object at the
			// butterfly's own position.
			var area = new GameObject("ButterflyArea");
			area.transform.position = new Vector3(6f, 1f, 0f);
			var butterfly = Sprite(null, "Butterfly", coll, null, 1f, new Vector3(6f, 1f, 0f)).gameObject;
			Animator(butterfly, clips);
			var b = butterfly.AddComponent<Butterfly>();
			b.area = area.AddComponent<CircleCollider2D>();
			b.area.radius = 1f;
			Sprite(null, "Fish", coll, null, 1f, new Vector3(7f, -3f, 0f)).gameObject.AddComponent<Fish>();
			// The wheel is tagged "SunWheel" and starts at alpha 0; its inner and outer sprites
			// are children and share its position.
			var wheel = Sprite(null, "SunWheel", coll, null, 1f, new Vector3(-6f, -2f, 0f));
			wheel.gameObject.tag = "SunWheel";
			wheel.color = new Color(1f, 1f, 1f, 0f);
			var sun = wheel.gameObject.AddComponent<SunWheel>();
			sun.inner = Sprite(wheel.gameObject, "SunWheelInner", coll, null, 1f, new Vector3(-6f, -2f, 0f));
			sun.outer = Sprite(wheel.gameObject, "SunWheelOuter", coll, null, 1f, new Vector3(-6f, -2f, 0f));
			var walls = new GameObject("PortalWalls");
			walls.transform.position = new Vector3(-3f, -2f, 0f);
			// Each waypoint steps one unit right and half a unit up: i = 0 gives (-3, -2), i = 1
			// gives (-2, -1.5) and i = 2 gives (-1, -1).
			for (int i = 0; i < 3; i++)
				Child(walls, "Waypoint" + i).transform.position = new Vector3(-3f + i, -2f + 0.5f * i, 0f);
			var pw = walls.AddComponent<PortalWalls>();
			// The sparkle and the beat sprite both start at alpha 0; the sparkle's animator plays
			// on its own.
			var sparkle = Sprite(null, "PortalSparkle", coll, null, 1f, new Vector3(-4f, -2f, 0f));
			sparkle.color = new Color(1f, 1f, 1f, 0f);
			pw.sparkle = Animator(sparkle.gameObject, clips);
			pw.sparkle.playAutomatically = true;
			// beat_sprites gets exactly one entry, so index 0 on the next line is that sprite.
			pw.beat_sprites.Add(Sprite(null, "PortalBeat", coll, null, 1f, new Vector3(-2f, -2f, 0f)));
			pw.beat_sprites[0].color = new Color(1f, 1f, 1f, 0f);
			Sprite(null, "CursorBeginning", coll, null, 1f, new Vector3(1f, 0f, 0f)).gameObject.AddComponent<CursorBeginning>();

			// Particles and fire.
			Sprite(null, "Fire", coll, null, 1f, new Vector3(3f, 2f, 0f)).gameObject.AddComponent<Fire>().num_sparks = 3;
			var pedestal = Sprite(null, "FireRandom", coll, null, 1f, new Vector3(4f, 2f, 0f)).gameObject;
			Animator(pedestal, clips).playAutomatically = true;
			pedestal.AddComponent<FireRandom>();
			// "DecorPuff" is the prefab name that RegisterDecorPrefabs registers, and prewarm is
			// set to 2.
			var factory = new GameObject("AnimationFactory").AddComponent<AnimationFactory>();
			factory.prewarm = 2;
			factory.animation_prefab_name = "DecorPuff";
			var line = new GameObject("Line").AddComponent<Line>();
			line.p0 = new Vector3(0f, 0f, 0f);
			line.p1 = new Vector3(1f, 1f, 0f);
			var curve = new GameObject("BezierCurve").AddComponent<BezierCurve>();
			// Unity calls Reset only in the editor, so a component added at runtime has it called
			// by hand here.
			curve.Reset();

			// Effects and cameras.
			var blurCam = new GameObject("MotionBlurCamera") { tag = "MotionBlurCamera" };
			blurCam.transform.position = new Vector3(0f, 0f, -20f);
			blurCam.AddComponent<Camera>().orthographicSize = ViewHalfHeight;
			blurCam.AddComponent<tk2dCamera>();
			blurCam.AddComponent<MotionBlurCamera>();
			blurCam.AddComponent<EnableCameraDepthInForward>();
			var trail = Sprite(null, "MotionBlur", coll, null, 1f, new Vector3(2f, -3f, 0f)).gameObject;
			var body = trail.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.velocity = new Vector3(1f, 0f, 0f);   // a body in flight (nothing here runs physics)
			trail.AddComponent<MotionBlurHandler>();
			var osfCam = new GameObject("OSFCameraPoint");
			osfCam.transform.position = new Vector3(4f, -1f, 0f);
			// "coastBox" is the id for this camera point.
			osfCam.AddComponent<OSFCamera>().id = "coastBox";
			var realtime = new GameObject("RealtimeSprite").AddComponent<RealtimeSprite>();
			realtime.sprite_name = "decor";
			realtime.from_data = coll;
			realtime.on_key = "coastSprite";
			// The parallax rate is half on both axes.
			Sprite(null, "Paralax", coll, null, 1f, new Vector3(0f, 4f, 0f)).gameObject.AddComponent<Paralax>().paralax_rate = new Vector2(0.5f, 0.5f);
			new GameObject("RuiContainer").AddComponent<RuiContainer>();
			new GameObject("GazePoint").AddComponent<GazePoint>();

			// The main camera's tk2dCamera again, last, so that it stays tk2dCamera.Instance.
			Object.DestroyImmediate(rig.Camera.GetComponent<tk2dCamera>());
			rig.Camera.AddComponent<tk2dCamera>();
		}

		/// <summary>
		/// The first two factories are registered only if no entry exists yet; "DecorPuff" and
		/// "EditorTile" are always assigned and replace any earlier factory.
		/// </summary>
		static void RegisterDecorPrefabs()
		{
			// Shared names other scenes may register too: keep theirs.
			if (!Engine.Prefabs.ContainsKey("PowerParticle"))
				Engine.Prefabs["PowerParticle"] = () =>
				{
					var go = new GameObject("PowerParticle");
					var coll = tk2dSpriteCollectionData.Create("ParticleData", new Vector2(0.1f, 0.1f), "particle");
					// The collection object is parented under the instance, so it is destroyed
					// along with the instance.
					coll.transform.parent = go.transform;
					// Sprite id 0 is the collection's only sprite.
					tk2dSprite.AddComponent(go, coll, 0);
					go.AddComponent<PowerParticle>();
					return go;
				};
			if (!Engine.Prefabs.ContainsKey("StaticLightTwinkle"))
				Engine.Prefabs["StaticLightTwinkle"] = () =>
				{
					var go = new GameObject("StaticLightTwinkle");
					var coll = tk2dSpriteCollectionData.Create("TwinkleData", new Vector2(0.3f, 0.3f), "twinkle");
					coll.transform.parent = go.transform;
					tk2dSprite.AddComponent(go, coll, 0);
					var lib = tk2dSpriteAnimation.Create("TwinkleClips",
						new tk2dSpriteAnimationClip("StaticLightTwinkle", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6));
					lib.transform.parent = go.transform;
					go.AddComponent<tk2dSpriteAnimator>().Library = lib;
					return go;
				};
			Engine.Prefabs["DecorPuff"] = () =>
			{
				var go = new GameObject("DecorPuff");
				var coll = tk2dSpriteCollectionData.Create("PuffData", new Vector2(0.5f, 0.5f), "puff");
				coll.transform.parent = go.transform;
				tk2dSprite.AddComponent(go, coll, 0);
				var lib = tk2dSpriteAnimation.Create("PuffClips", new tk2dSpriteAnimationClip("Puff", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 4));
				lib.transform.parent = go.transform;
				go.AddComponent<tk2dSpriteAnimator>().Library = lib;
				return go;
			};
			// The tiler in "editor_tools" names this prefab as its tile_type.
			Engine.Prefabs["EditorTile"] = () =>
			{
				var go = new GameObject("EditorTile");
				var coll = tk2dSpriteCollectionData.Create("EditorTileData", new Vector2(1.2f, 0.6f), "tile");
				coll.transform.parent = go.transform;
				tk2dSprite.AddComponent(go, coll, 0);
				return go;
			};
		}

		// ---- the editor and debug tools ----

		static void BuildEditorTools()
		{
			// "placeholder" becomes sprite id 0 and "osf_sprite" id 1; the OSFSprite object below
			// uses id 1.
			var coll = tk2dSpriteCollectionData.Create("EditorData", new Vector2(0.5f, 0.5f), "placeholder", "osf_sprite");

			// The level grid (Grid finds its view camera by name) and a tiler, worked by the inspector stand-in.
			var grid = new GameObject("Grid").AddComponent<Grid>();
			// The grid is 6 columns by 4 rows.
			grid.x_size = 6;
			grid.y_size = 4;
			// The tiler is anchored at (-4, -3) with a size of (3, 2); tile_type names the
			// "EditorTile" prefab.
			var tiler = new GameObject("Tiler").AddComponent<Tiler>();
			tiler.transform.position = new Vector3(-4f, -3f, 0f);
			tiler.tile_type = "EditorTile";
			tiler.size = new Vector2(3f, 2f);
			// The inspector lives on the grid's own object and holds both tools.
			var inspector = grid.gameObject.AddComponent<EditorInspector>();
			inspector.grid = grid;
			inspector.tiler = tiler;

			// The OSF editor: its data, and a prefab with one stage of actions that OSFStart plays.
			var editorData = new GameObject("OSFEditorData").AddComponent<OSFEditorData>();
			editorData.sprite_data = coll;
			// One OSF, "undergroundBox", is added to the editor data.
			editorData.addOSF("undergroundBox");
			// The object's name "OSFSprite" is the sprite_name that each of the four actions below
			// uses.
			var osfSprite = tk2dSprite.AddComponent(new GameObject("OSFSprite"), coll, 1);
			var osf = new GameObject("OSFPrefab") { tag = "OSFPrefab" };
			var osfBase = osf.AddComponent<OSFPrefabBase>();
			var stage = Child(osf, "Stage 0");
			stage.tag = "OSFStage";
			stage.AddComponent<OSFStage>().osf_base = osfBase;
			// The stage carries four actions on that sprite: a move by (2, 1) over 2 s, a fade to
			// alpha 0 over 1 s, a 90-degree rotation and a scale of 2.
			var move = stage.AddComponent<OSFActionMove>();
			move.sprite_name = "OSFSprite";
			move.duration = 2f;
			move.move_vector = new Vector3(2f, 1f, 0f);
			var fade = stage.AddComponent<OSFActionColor>();
			fade.sprite_name = "OSFSprite";
			fade.duration = 1f;
			fade.color = new Color(1f, 1f, 1f, 0f);
			var turn = stage.AddComponent<OSFActionRotate>();
			turn.sprite_name = "OSFSprite";
			turn.rotation = 90f;
			var scale = stage.AddComponent<OSFActionScale>();
			scale.sprite_name = "OSFSprite";
			scale.scale = new Vector2(2f, 2f);
			new GameObject("OSFStart").AddComponent<OSFStart>();

			// IMGUI test tools and the scene list.
			var plane = new GameObject("BlurPlane");
			// The plane gets a MeshRenderer but no MeshFilter.
			plane.AddComponent<MeshRenderer>();
			plane.AddComponent<BlurControl>();
			var slider = new GameObject("Slider").AddComponent<Slider>();
			// The slider sits at (10, 80) and starts at 0.5.
			slider.position = new Vector3(10f, 80f, 0f);
			slider.hSliderValue = 0.5f;
			var scroll = new GameObject("ScrollingTest");
			scroll.transform.position = new Vector3(6f, 4f, 0f);
			scroll.AddComponent<ScrollingTest>();
			// ToArray copies the scene names at build time, so scenes registered afterwards do not
			// appear in the list.
			new GameObject("ReadSceneNames").AddComponent<ReadSceneNames>().scenes = Engine.Scenes.Keys.ToArray();

			// The scene view's camera last (tk2dCamera.Instance).
			var cam = new GameObject("SceneCamera") { tag = "MainCamera" };
			cam.transform.position = new Vector3(1.5f, 1f, -10f);
			cam.AddComponent<Camera>().orthographicSize = ViewHalfHeight;
			cam.AddComponent<tk2dCamera>();
		}
	}

	/// <summary>
	/// Stand-in for the Unity editor's inspector and scene view working the level tools (the game's
	/// editor scripts are not part of it): the grid gets its base layer as its first drawing gives it;
	/// a click in the scene view marks the nearest tile; L adds a layer, K removes the current one;
	/// P populates the tiler, C clears it. Each action is logged, as the inspector would show it.
	/// </summary>
	public class EditorInspector : MonoBehaviour
	{
		/// <summary>
		/// Both fields are set by BuildEditorTools right after the component is added.
		/// </summary>
		public Grid grid;
		public Tiler tiler;

		void Start()
		{
			// The log is written only when addLayer returns true; it counts the tiles in layer 0.
			if (grid.addLayer("base_layer"))
				Engine.Log("Grid: base_layer, " + grid.tile_data_container.tile_data_layer_value[0].Count + " tiles");
		}

		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				// The camera is looked up by name on each click. With an orthographic camera, the
				// mouse's z of 0 does not change the x and y of the result.
				Vector3 world = GameObject.Find("SceneCamera").GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
				// Clicks outside the grid's scene view are ignored.
				if (grid.insideSceneView(world))
				{
					grid.setMouse(world);
					grid.setMarked(world.x, world.y);
					var t = grid.m_marked_tile;
					// The invariant culture always writes a dot as the decimal sign. The "0.##"
					// format gives at most two decimals: 1.5 prints as "1.5", 2 as "2" and 1.234
					// as "1.23".
					Engine.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Grid: marked tile ({0}, {1}) at ({2:0.##}, {3:0.##}) on {4}", t.tile_index.x, t.tile_index.y, t.position.x, t.position.y, grid.current_layer));
				}
			}
			if (Input.GetKeyDown(KeyCode.L))
			{
				// The new name comes from the current layer count: with only base_layer present it
				// is "layer1".
				string name = "layer" + grid.getLayerNames().Length;
				grid.addLayer(name);
				Engine.Log("Grid: layers " + string.Join(", ", grid.getLayerNames()) + "; current " + grid.current_layer);
			}
			if (Input.GetKeyDown(KeyCode.K))
			{
				// When removeLayer returns false, the log reports that the last layer was kept.
				bool removed = grid.removeLayer(grid.current_layer);
				Engine.Log("Grid: " + (removed ? "removed" : "kept the last layer") + "; layers " + string.Join(", ", grid.getLayerNames()));
			}
			if (Input.GetKeyDown(KeyCode.P))
			{
				// After populating or clearing, the tiler's child count is logged as its tile
				// count.
				tiler.populate();
				Engine.Log("Tiler: " + tiler.transform.childCount + " tiles");
			}
			if (Input.GetKeyDown(KeyCode.C))
			{
				tiler.clear();
				Engine.Log("Tiler: " + tiler.transform.childCount + " tiles");
			}
		}
	}
}

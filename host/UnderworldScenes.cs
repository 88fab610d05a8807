using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// Water and the underground: a water level with swim tiles and the water scenery,
	/// the dark level with its way points and static lights, the dark doubles, the wolf, the den, the
	/// mirror (with the fall into water), the big gate and the energy-ball box, the shaft (mirror
	/// characters, the mirror Repin, layers, the smoke pillar), the start panel with timed lamps and a
	/// light block lighting a wall; and the prefabs their code loads. Also the water level's flood gate
	/// and the lift (a1_underground_elevator).
	/// </summary>
	public static partial class Scenes
	{
		static partial void RegisterUnderworld()
		{
			Engine.AddScene("a1_coast_second", BuildCoastSecond);
			Engine.AddScene("a1_underground", BuildUnderground);
			Engine.AddScene("a1_underground_prison_first", BuildUndergroundDoubles);
			Engine.AddScene("a1_underground_prison_second", BuildUndergroundWolf);
			Engine.AddScene("a1_underground_den", BuildUndergroundDen);
			Engine.AddScene("a1_underground_exit", BuildUndergroundMirror);
			Engine.AddScene("a1_underground_gate", BuildUndergroundGate);
			Engine.AddScene("a1_underground_shaft", BuildUndergroundShaft);
			Engine.AddScene("a1_underground_cursor_upgrade", BuildUndergroundStartPanel);
			Engine.AddScene("a1_underground_elevator", BuildUndergroundElevator);
			RegisterUnderworldPrefabs();
		}

		// ---- water ----

		/// <summary>
		/// One row: Repin wades in at (2,0), swims (3..5,0), sets the house adrift at (7,0) and stops on t1
		/// (9,0), the switch of the flood gate on (10,0); the water scenery around.
		/// </summary>
		static void BuildCoastSecond()
		{
			var rig = BuildLevelRig("a1_coast_second", new[] { "water_ambience" });
			var coll = UwCollection("WaterData");
			// Splash steps on "water" tiles come from Repin's AnimationFactory.
			var steps = rig.Repin.AddComponent<AnimationFactory>();
			steps.prewarm = 2;
			steps.animation_prefab_name = "WaterStep";

			// Particles riding a two-curve spline, fading in and out each loop.
			var particles = new GameObject("WaterParticles");
			particles.transform.position = new Vector3(0f, 1f, 0f);
			var spline = particles.AddComponent<BezierSpline>();
			spline.points = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0.5f, 0f), new Vector3(2f, 0.5f, 0f), new Vector3(3f, 0f, 0f),
				new Vector3(4f, -0.5f, 0f), new Vector3(5f, -0.5f, 0f), new Vector3(6f, 0f, 0f) };
			spline.invisible = new bool[spline.points.Length];
			var spawner = particles.AddComponent<WaterParticleSpawner>();
			spawner.max_patricles = 3;
			spawner.min_time = 2f;
			spawner.max_time = 3f;
			spawner.fade_in = true;
			spawner.fade_out = true;
			spawner.fade_in_time = 0.5f;

			// Foam: a strip of two parts bobbing.
			var foam = new GameObject("WaterFoam");
			foam.transform.position = new Vector3(2f, -1.5f, 0f);
			var waterFoam = foam.AddComponent<WaterFoam>();
			waterFoam.addPart();
			waterFoam.addPart();

			// A drip falling into a splash, a drop with its splash, a rain splash.
			var dripGo = Sprite(null, "WaterDrip", coll, null, 1f).gameObject;
			dripGo.transform.position = new Vector3(3f, -1f, 0f);
			Animator(dripGo, UwClips("DripClips", "Splash"));
			var drip = dripGo.AddComponent<WaterDrip>();
			drip.drip_height = 2f;
			var dropGo = Sprite(null, "Drip", coll, null, 1f).gameObject;
			dropGo.transform.position = new Vector3(4f, -1f, 0f);
			var dropSplash = Sprite(null, "DripSplash", coll, null, 0f).gameObject;
			dropGo.AddComponent<Drip>().splash_animation = Animator(dropSplash, UwClips("DropClips", "Splash"));
			var rain = Sprite(null, "RainSplash", coll, null, 1f).gameObject;
			Animator(rain, UwClips("RainClips", "RainSplash", "RainSplashGround"));
			rain.AddComponent<RainSplash>();

			// A waterfall sheet and a wave moving to their targets; a row of waves.
			var fall = Sprite(null, "Waterfall", coll, null, 1f).gameObject;
			Animator(fall, UwClips("FallClips", "Waterfall"));
			var waterfall = fall.AddComponent<Waterfall>();
			waterfall.target = Marker(null, "WaterfallTo", new Vector3(0f, -3f, 0f));
			waterfall.speed = 2f;
			var waveGo = Sprite(null, "WaterWave", coll, null, 0.8f).gameObject;
			waveGo.transform.position = new Vector3(5f, -2f, 0f);
			Animator(waveGo, UwClips("WaveClips", "Wave"));
			var waterWave = waveGo.AddComponent<WaterWave>();
			waterWave.target = Marker(null, "WaterWaveTo", new Vector3(6f, -2.5f, 0f));
			var waves = new GameObject("WaterWaves");
			waves.transform.position = new Vector3(1f, -2f, 0f);
			waves.AddComponent<WaterWaves>();
			for (int i = 0; i < 2; i++)
			{
				var w = Sprite(waves, "Wave" + i, coll, null, 0f).gameObject;
				w.transform.localPosition = new Vector3(i, 0f, 0f);
				Sprite(w, "Foam", coll, null, 0f);
				var wave = w.AddComponent<Wave>();
				wave.to_position = new Vector2(i, 0.4f);
				wave.leftover = Sprite(waves, "Leftover" + i, coll, null, 0f);
			}

			// The house carried off by the water (tile callback showWaterHouse).
			var house = Sprite(null, "HouseWater", coll, null, 1f).gameObject;
			house.transform.position = new Vector3(6f, 0f, 0f);
			var houseWater = house.AddComponent<HouseWater>();
			houseWater.house_to = Marker(null, "HouseTo", new Vector3(9f, 1f, 0f));
			houseWater.water = Sprite(house, "HouseWaterSurface", coll, null, 1f);
			houseWater.foregrounds.Add(Sprite(null, "HouseForeground", coll, null, 1f));

			// The flood gate on gate tile "floodGate" (10,0): its hatch rises when Repin reaches t1, its switch.
			var flood = new GameObject("FloodGate");
			flood.transform.position = new Vector3(TilePos(10, 0).x, TilePos(10, 0).y + 0.5f, 0f);
			var floodGate = flood.AddComponent<FloodGate>();
			floodGate.gate_name = "floodGate";
			floodGate.hatch = Child(flood, "Hatch");
			tk2dSprite.AddComponent(floodGate.hatch, coll, 0);
			floodGate.hatch_open_height = 1f;
			floodGate.lights = Sprite(flood, "FloodLights", coll, "placeholder");
		}

		// ---- dark and underground levels ----

		static void BuildUnderground()
		{
			var rig = BuildLevelRig("a1_underground", new[] { "underground_ambience" });
			rig.Manager.m_dark_level = true;
			var coll = UwCollection("UndergroundData");
			// Three static lights (own tile and the eight around it). The third is a serial lamp, dark
			// until the energy-ball box before the first way point is solved ("lampsC").
			UwStaticLight("LightA", TilePos(1, 0));
			UwStaticLight("LightB", TilePos(4, 0));
			var lampC = UwStaticLight("LightC", TilePos(7, 0)).gameObject;
			tk2dSprite.AddComponent(lampC, coll, 0);
			lampC.AddComponent<SerialLamp>().trigger_name = "lampsC";
			// Scenery of the dark levels: a lit object with an underground light, a wall fading with
			// Repin's distance, a room hidden while its LOD gate is inactive, hanging drops, a fuse box.
			var lit = Sprite(null, "UndergroundLight", coll, null, 1f).gameObject;
			Animator(lit, UwClips("LitClips", "UndergroundLight"));
			lit.AddComponent<UndergroundLight>();
			var wall = Sprite(null, "FadeWall", coll, null, 1f).gameObject;
			wall.transform.position = new Vector3(TilePos(4, 0).x, TilePos(4, 0).y, 0f);
			var aod = wall.AddComponent<AlphaOnDistance>();
			aod.to_object = rig.Repin;
			aod.no_alpha_distance_above = 3f;
			aod.alpha = true;
			var gate = new GameObject("LodGate");
			var lodGate = gate.AddComponent<LodGate>();
			lodGate.id = "room";
			lodGate.isActive = false;
			var lod = new GameObject("LodRoom");
			lod.AddComponent<LodObject>().connected_gates.Add("room");
			Sprite(lod, "LodRoomWall", coll, null, 1f);
			var dropParent = Sprite(null, "BlackDropParent", coll, null, 1f).gameObject;
			var dropAnim = Animator(dropParent, UwClips("BlackDropClips", "BlackDrop"));
			dropAnim.playAutomatically = true;
			var drop = Sprite(null, "HangingBlackDrop", coll, null, 0f).gameObject;
			var hanging = drop.AddComponent<HangingBlackDrop>();
			hanging.parent_anim = dropAnim;
			var fuse = Sprite(null, "FuseBox", coll, null, 1f).gameObject;
			fuse.AddComponent<FuseBox>().id = "fuse";
			// Lamp C's control box, pulsing until its trigger fires.
			var machine = Sprite(null, "SerialLampMachine", coll, "placeholder");
			machine.color = new Color(1f, 1f, 1f, 0.5f);
			var slm = machine.gameObject.AddComponent<SerialLampMachine>();
			slm.id = "lampsC";
			slm.activate_sprites.Add(machine);
			// Past the second way point, in the dark: a light block lit under the stick, its light
			// (radius 0.5 between tiles 9 and 10) opening the way to "subGoal3" (10,0).
			rig.Manager.m_abilities.Add("light_block");
			var block = Sprite(null, "LightBlockStatic", coll, "placeholder").gameObject;
			block.transform.position = new Vector3(5.7f, -1.35f, 0f);
			block.AddComponent<LightBlockStatic>();
			var blockLight = Child(block, "LightBlockLight");
			blockLight.transform.position = new Vector3(5.7f, -2.85f, 0f);
			blockLight.AddComponent<Light>().intensity = 0f;
			blockLight.AddComponent<CircleCollider2D>().radius = 0.5f;
			blockLight.AddComponent<StaticLight>();
		}

		static void BuildUndergroundDoubles()
		{
			BuildLevelRig("a1_underground_prison_first", new[] { "underground_ambience" });
		}

		static void BuildUndergroundWolf()
		{
			BuildLevelRig("a1_underground_prison_second", new[] { "underground_ambience" });
			var coll = UwCollection("WolfData");
			var wolf = Sprite(null, "Wolf", coll, null, 1f).gameObject;
			wolf.transform.position = new Vector3(TilePos(4, 0).x, TilePos(4, 0).y + 1f, 0f);
			Animator(wolf, UwClips("WolfClips", "WolfHead", "Wolf"));
			wolf.AddComponent<Wolf>();
		}

		static void BuildUndergroundDen()
		{
			BuildLevelRig("a1_underground_den", new[] { "underground_ambience" });
			var coll = UwCollection("DenData");
			var denGo = new GameObject("UndergroundDen");
			var den = denGo.AddComponent<UndergroundDen>();
			var woman = Sprite(denGo, "Woman", coll, null, 1f).gameObject;
			var womanClips = tk2dSpriteAnimation.Create("WomanClips",
				new tk2dSpriteAnimationClip("idleFront", 12f, tk2dSpriteAnimationClip.WrapMode.Loop, 4),
				new tk2dSpriteAnimationClip("giveFlower", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 12).SetEvent(8, "gaveFlower"));
			den.woman = Animator(woman, womanClips);
			den.camera_to = Marker(denGo, "DenCameraTo", new Vector3(2f, 0f, 0f));
			den.pavilion = Sprite(denGo, "Pavilion", coll, null, 1f);
			den.rose = Sprite(denGo, "Rose", coll, null, 0f);
			den.rose_pedal = Sprite(denGo, "RosePedal", coll, null, 0f);
			den.rose_pedal_to = Marker(denGo, "RosePedalTo", new Vector3(2f, 2f, 0f));
			den.rose_highlight = Sprite(denGo, "RoseHighlight", coll, null, 0f);
			den.rose_glows.Add(Sprite(denGo, "RoseGlow", coll, null, 0f));
			var blackDrop = Sprite(denGo, "DenBlackDrop", coll, null, 0f).gameObject;
			den.black_drop = Animator(blackDrop, UwClips("DenDropClips", "BlackDrop"));
			den.sun_wheel = Sprite(denGo, "SunWheel", coll, null, 0f);
			den.pavilion_broken_to = Marker(denGo, "PavilionBrokenTo", new Vector3(2f, -3f, 0f));
			den.pavilion_to_pos = Marker(denGo, "PavilionToPos", new Vector3(2f, 1f, 0f));
			den.pavilion_to = Sprite(denGo, "PavilionTo", coll, null, 1f);
			den.pavilion_base = Sprite(denGo, "PavilionBase", coll, null, 1f);
			den.hole_darkness = Sprite(denGo, "HoleDarkness", coll, null, 0f);
			for (int i = 0; i < 2; i++)
				den.broken_pavilion.Add(Sprite(denGo, "BrokenPavilion" + i, coll, null, 0f));
			den.change_z_to_cover_broken_pavilion.Add(Sprite(denGo, "DenCover", coll, null, 1f));
			// Rose petals blown after the break (a spawner that waits to be fired).
			var petals = new GameObject("RosePetals");
			petals.transform.parent = denGo.transform;
			var petalSpline = petals.AddComponent<BezierSpline>();
			petalSpline.Reset();
			var petalSpawner = petals.AddComponent<WaterParticleSpawner>();
			petalSpawner.startOnWakeUp = false;
			petalSpawner.max_patricles = 2;
			petalSpawner.min_time = 2f;
			petalSpawner.max_time = 3f;
			den.rose_pedals.Add(petalSpawner);
			// The visions shown further on (tile callback showVisions).
			den.vision_cam_to = Marker(denGo, "VisionCameraTo", new Vector3(3f, 0f, 0f));
			for (int i = 0; i < 2; i++)
				den.visions.Add(Sprite(denGo, "Vision" + i, coll, null, 0f));
		}

		static void BuildUndergroundMirror()
		{
			BuildLevelRig("a1_underground_exit", new[] { "underground_ambience" });
			var coll = UwCollection("MirrorData");
			var mirrorGo = new GameObject("UndergroundPavilionMirror");
			var mirror = mirrorGo.AddComponent<UndergroundPavilionMirror>();
			var dark = Sprite(mirrorGo, "MirrorDarkRepin", coll, null, 0f).gameObject;
			dark.transform.position = new Vector3(TilePos(2, 0).x, TilePos(2, 0).y + 1.5f, 0f);
			mirror.dark_repin = Animator(dark, UwClips("MirrorDarkClips", "RepinIdle", "RepinDiscoverPathDownShort", "DarkCharacterDisappears", "RunDown"));
			var wolf = Sprite(mirrorGo, "MirrorWolfHead", coll, null, 0f).gameObject;
			mirror.wolf_head = Animator(wolf, UwClips("MirrorWolfClips", "WolfHead"));
			mirror.dark_mirror = Sprite(mirrorGo, "DarkMirror", coll, null, 0f);
			mirror.dark_mirror_fg = Sprite(mirrorGo, "DarkMirrorFg", coll, null, 0f);
			mirror.fall_fg = Sprite(mirrorGo, "FallFg", coll, null, 0f);
			mirror.wolf_to = Marker(mirrorGo, "WolfTo", new Vector3(TilePos(3, 0).x, TilePos(3, 0).y + 1f, 0f));
			mirror.dark_repin_to_first = Marker(mirrorGo, "DarkRepinToFirst", new Vector3(TilePos(3, 0).x, TilePos(3, 0).y + 1.5f, 0f));
			mirror.dark_repin_to = Marker(mirrorGo, "DarkRepinTo", new Vector3(TilePos(5, 0).x, TilePos(5, 0).y + 1.5f, 0f));
			mirror.fall_to_tile = "fallTo";
			// The fall tile is water ("swim"): the splash (found by name) plays, then Repin climbs out and swims.
			var splash = Sprite(null, "Splash", coll, null, 0f).gameObject;
			splash.transform.position = new Vector3(TilePos(6, 0).x, TilePos(6, 0).y, 0f);
			Animator(splash, UwClips("SplashClips", "WaterSplash"));
			for (int i = 0; i < 2; i++)
				Sprite(splash, "SplashDrop" + i, coll, null, 0f);
		}

		/// <summary>
		/// The shaft: Repin's darkness light; two mirror characters following him, shown one at a time by
		/// flipMirror (tiles 1, 4, 5); a mirror Repin walking its two way points (repinMirror, tile 2); a
		/// layer change there and back (tiles 3 and 7); the smoke pillar (holeSmoke, tile 6) and the mist.
		/// </summary>
		static void BuildUndergroundShaft()
		{
			var rig = BuildLevelRig("a1_underground_shaft", new[] { "underground_ambience" });
			var coll = UwCollection("ShaftData");
			var light = Child(rig.Repin, "DarknessLight");
			light.AddComponent<Light>().intensity = 1f;
			light.AddComponent<RepinLight>();
			for (int i = 0; i < 2; i++)
			{
				var mc = Sprite(null, "MirrorCharacter" + i, coll, null, 0f).gameObject;
				Animator(mc, UwClips("MirrorCharacterClips" + i, "RepinIdleBack", "RunDown", "RunUp"));
				Sprite(mc, "MirrorShadow" + i, coll, null, 0f);
				mc.AddComponent<MirrorCharacter>().repin_offset = new Vector2(i == 0 ? -3f : 3f, 1.5f);
			}
			// The mirror Repin: turns, runs to the first way point and stops; runs on to the second and is gone.
			var mirrorGo = new GameObject("RepinMirror");
			var mirror = mirrorGo.AddComponent<RepinMirror>();
			var mr = Sprite(mirrorGo, "MirrorRepin", coll, null, 1f).gameObject;
			mr.transform.position = new Vector3(TilePos(2, 0).x, TilePos(2, 0).y + 2f, 0f);
			mirror.repin = Animator(mr, UwClips("MirrorRepinClips", "RepinIdle", "RepinTurn", "RepinRunSide", "RepinStop"));
			for (int i = 0; i < 2; i++)
			{
				var at = TilePos(3 + 2 * i, 0);
				var wp = Marker(mirrorGo, "MirrorWaypoint" + i, new Vector3(at.x, at.y + 2f, 0f)).AddComponent<RepinMirrorWaypoint>();
				wp.delay = i == 0 ? 0.5f : 0f;
				wp.start_animation = i == 0 ? "RepinTurn" : string.Empty;
				wp.animation = "RepinRunSide";
				wp.end_animation = i == 0 ? "RepinStop" : string.Empty;
				wp.scale = new Vector2(i == 0 ? 1f : -1f, 1f);
				mirror.waypoints.Add(wp);
			}
			// Layer objects: a wall of the start layer, a wall and a one-time sign of the shaft layer.
			foreach (var l in new[] { "ShaftStartWall:startLayer", "ShaftWall:shaftLayer", "ShaftSign:shaftLayer" })
			{
				var parts = l.Split(':');
				var dl = Sprite(null, parts[0], coll, null, 1f).gameObject.AddComponent<DisableLayer>();
				dl.myLayer = parts[1];
				dl.oneTime = parts[0] == "ShaftSign";
			}
			// The smoke pillar: two dark clouds that fade in and drift up; then the mist (a running
			// spawner and a waiting one, tag Mist) turns black.
			var pillar = new GameObject("SmokePillar");
			pillar.transform.position = new Vector3(TilePos(6, 0).x, TilePos(6, 0).y + 1f, 0f);
			for (int i = 0; i < 2; i++)
				Animator(Sprite(pillar, "Smoke" + i, coll, null, 0f).gameObject, UwClips("SmokeClips" + i, "Smoke"));
			pillar.AddComponent<SmokePillar>().to_position = Marker(null, "SmokeTo", new Vector3(TilePos(6, 0).x, TilePos(6, 0).y + 4f, 0f));
			for (int i = 0; i < 2; i++)
			{
				var mist = new GameObject("Mist" + i) { tag = "Mist" };
				mist.transform.position = new Vector3(-1f, 1f + i, 0f);
				mist.AddComponent<BezierSpline>().Reset();
				var spawner = mist.AddComponent<WaterParticleSpawner>();
				spawner.startOnWakeUp = i == 0;
				spawner.max_patricles = 2;
				spawner.min_time = 2f;
				spawner.max_time = 3f;
			}
		}

		/// <summary>
		/// The start panel: Repin's walk over the switch tile k1 opens the panel (undergroundGateStart) and
		/// its gate g1, whose fence swings open as he first walks through; its press starts the timers of
		/// the two lamps tagged layer0 (1 s and 3 s). The light block's tile "block" has its layers listed
		/// in BlockData.
		/// </summary>
		static void BuildUndergroundStartPanel()
		{
			var rig = BuildLevelRig("a1_underground_cursor_upgrade", new[] { "underground_ambience" });
			rig.Manager.m_osf_data = new List<tk2dSpriteCollectionData>
			{
				tk2dSpriteCollectionData.Create("PanelData", new Vector2(1.5f, 1.5f), "placeholder", "underground_gate_controller_0000_START",
					"underground_gate_controller_0001_ON", "underground_gate_controller_0005_OFF", "underground_gate_controller_0006_Layer-0"),
				UwCollection("PanelData1"), UwCollection("PanelData2"),
			};
			for (int i = 0; i < 2; i++)
			{
				var lamp = UwStaticLight("TimedLight" + i, TilePos(2 + i, 2));
				lamp.gameObject.tag = "layer0";
				lamp.startTimer = 1f + 2f * i;
			}
			// The cursor upgrade's light: a light block (sprite lighting) and a wall brightened by it while it is lit.
			rig.Manager.m_abilities.Add("block");
			rig.Manager.m_abilities.Add("light_block");
			rig.Manager.m_using_sprite_lightning = true;
			rig.Data.AddSprite("light_block_lit");	// the light block's sprite while lit (Block.Start)
			var wall = Sprite(null, "LitWall", UwCollection("LitData"), null, 1f).gameObject;
			wall.transform.position = new Vector3(4.2f, 1.2f, 0f);
			var lit = wall.AddComponent<LitByBlock>();
			lit.block_distance = 4f;
			lit.minimum = 0.2f;
			// The light block's layers, by its tile's name (BlockData).
			new GameObject("BlockData").AddComponent<BlockData>().block_layer_id.Add("block:layer0");
			// The fence on gate g1 (tag fence): it swings open as Repin first walks through the gate.
			var fence = new GameObject("Fence") { tag = "fence" };
			fence.transform.position = new Vector3(TilePos(3, 0).x, TilePos(3, 0).y + 0.5f, 0f);
			var fenceColl = UwCollection("FenceData");
			tk2dSprite.AddComponent(fence, fenceColl, 0);
			fence.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.Create("FenceClips",
				new tk2dSpriteAnimationClip("FenceOpen", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6));
			fence.AddComponent<Fence>();
			// A lamp-bell right of the rows: the cursor brought onto it with the stick lights it, calls
			// Repin to "lampTarget" (4,1) and, held there, flickers until it overloads.
			var lampColl = tk2dSpriteCollectionData.Create("AutoLampData", new Vector2(1f, 1f), "placeholder", "lamp_OFF", "lamp_ON", "lamp_GLOW", "lamp_SUPERGLOW");
			var lampBell = new GameObject("BellAutomatic");
			lampBell.transform.position = new Vector3(6f, 0.5f, 0f);
			// The lamp's sprite starts dim, as it dims again when it goes out; it brightens to full when lit.
			tk2dSprite.AddComponent(lampBell, lampColl, lampColl.GetSpriteIdByName("lamp_ON")).color = new Color(0.2f, 0.2f, 0.2f, 1f);
			lampBell.AddComponent<CircleCollider2D>().radius = 0.5f;
			var auto = lampBell.AddComponent<BellAutomatic>();
			auto.targets.Add("lampTarget");
			auto.overload_sprites.Add(Sprite(lampBell, "LampOverload", lampColl, "lamp_SUPERGLOW"));
		}

		/// <summary>
		/// The lift: Repin starts in it (a vertical Train on trainLayer (3,0), his start tile marked "train");
		/// the up arrow carries it two tiles up to (1,2), where he gets off and walks on to t1 (1,7). On
		/// the way (1,3) makes the lift rumble (callback rumbleTrain) and (1,4) makes it crash down while
		/// he jumps to "ledge" (1,6) (callback crashTrain).
		/// </summary>
		static void BuildUndergroundElevator()
		{
			BuildLevelRig("a1_underground_elevator", new[] { "underground_ambience" });
			var lift = new GameObject("Lift");
			lift.transform.position = new Vector3(TilePos(3, 0).x, TilePos(3, 0).y, 0f);
			var coll = UwCollection("LiftData");
			tk2dSprite.AddComponent(lift, coll, 0);
			var train = lift.AddComponent<Train>();
			train.vertical = true;
			train.repin_start_tile = "start";
			train.interactive_point = Marker(lift, "LiftPoint", lift.transform.position + new Vector3(0f, 0.5f, 0f));
			train.highlight_sprite = Sprite(lift, "LiftHighlight", coll, "placeholder");
			train.highlight = Sprite(lift, "LiftSelected", coll, "placeholder");
			// Its arrows, shown while it goes: 0 up, 1 down.
			foreach (var arrow in new[] { "LiftArrowUp", "LiftArrowDown" })
				train.move_feedback.Add(Sprite(lift, arrow, coll, "placeholder").gameObject.AddComponent<tk2dSpriteAnimator>());
		}

		static void BuildUndergroundGate()
		{
			BuildLevelRig("a1_underground_gate", new[] { "underground_ambience" });
			var coll = UwCollection("GateData");
			// The big door: its own sprite, two doors, walls and shadows; a SerialLamp (firstStage sets its alphaOverride).
			var doorGo = Sprite(null, "UndergroundGateBigDoor", coll, null, 1f).gameObject;
			doorGo.transform.position = new Vector3(TilePos(7, 0).x, TilePos(7, 0).y + 1f, -1f);
			doorGo.AddComponent<SerialLamp>();
			var door = doorGo.AddComponent<UndergroundGateBigDoor>();
			door.inside = Sprite(doorGo, "Inside", coll, null, 1f);
			door.left_wall = Sprite(doorGo, "LeftWall", coll, null, 1f);
			door.right_wall = Sprite(doorGo, "RightWall", coll, null, 1f);
			door.left_door = Sprite(doorGo, "LeftDoor", coll, null, 1f);
			door.right_door = Sprite(doorGo, "RightDoor", coll, null, 1f);
			door.left_door_fg = Sprite(doorGo, "LeftDoorFg", coll, null, 1f);
			door.shadow_left_wall = Sprite(doorGo, "ShadowLeftWall", coll, null, 0f);
			door.shadow_right_wall = Sprite(doorGo, "ShadowRightWall", coll, null, 0f);
			// The hatch the energy ball opens.
			var hatchGo = new GameObject("Hatch");
			var hatch = hatchGo.AddComponent<Hatch>();
			hatch.id = "gateHatch";
			hatch.hatch_sprite = Sprite(hatchGo, "HatchSprite", coll, null, 1f);
			hatch.hatch_sprite_lit = Sprite(hatchGo, "HatchLit", coll, null, 0f);
		}

		/// <summary>Prefabs the water and underground code loads by name.</summary>
		static void RegisterUnderworldPrefabs()
		{
			Engine.Prefabs["WaterStep"] = () => UwPrefabAnim("WaterStep", UwClips("WaterStepClips", "WaterStep"));
			Engine.Prefabs["WaterFoam"] = () => UwPrefabAnim("WaterFoam", null);
			Engine.Prefabs["WaterDrip"] = () => UwPrefabAnim("WaterDrip", null);
			Engine.Prefabs["WaterParticle"] = () =>
			{
				var go = UwPrefabAnim("WaterParticle", UwClips("ParticleClips", "Leaf"));
				go.AddComponent<SplineWalker>().mode = SplineWalker.SplineWalkerMode.Loop;
				return go;
			};
			Engine.Prefabs["darkRepin"] = () =>
			{
				var go = UwPrefabAnim("darkRepin", null);
				var clips = RepinClipLibrary();
				clips.transform.parent = go.transform;
				go.GetComponent<tk2dSpriteAnimator>().Library = clips;
				go.AddComponent<DarkRepin>();
				return go;
			};
			// A light block's sprite light (the glow and its child) and its indicator.
			Engine.Prefabs["BlockLightSprite"] = () =>
			{
				var go = UwPrefabAnim("BlockLightSprite", null);
				go.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
				var light = go.AddComponent<BlockLight>();
				light.isSprite = true;
				light.child_sprite = tk2dSprite.AddComponent(Child(go, "BlockLightChild"), go.GetComponent<tk2dSprite>().Collection, 0);
				light.child_sprite.color = new Color(1f, 1f, 1f, 0f);
				return go;
			};
			Engine.Prefabs["LightCenter"] = () => UwPrefabAnim("LightCenter", null);
			// The energy-ball boxes (UndergroundBoxOSF loads one by the callback's argument); the dark
			// level's box starts the serial lamps "lampsC" when solved.
			Engine.Prefabs["UndergroundBox"] = () => UwEnergyBox("UndergroundBox", null);
			Engine.Prefabs["UndergroundBoxLamps"] = () => UwEnergyBox("UndergroundBoxLamps", "lampsC");
		}

		/// <summary>A box with one energy ball on a one-curve spline from the cursor's start to the right, its close area and glow.</summary>
		static GameObject UwEnergyBox(string name, string lamps)
		{
			var box = UwPrefabAnim(name, null);
			box.AddComponent<BoxCollider2D>().size = new Vector2(30f, 30f);
			var ballGo = new GameObject("EnergyBall");
			ballGo.transform.parent = box.transform;
			ballGo.transform.localPosition = new Vector3(-2f, -3f, 0f);
			var coll = tk2dSpriteCollectionData.Create("BallData", new Vector2(0.5f, 0.5f), "ball", "underground_box_0000_LIGHT_glow");
			coll.transform.parent = box.transform;
			tk2dSprite.AddComponent(ballGo, coll, 0);
			tk2dSprite.AddComponent(Child(ballGo, "BallGlow"), coll, 1);
			ballGo.AddComponent<BoxCollider2D>().size = new Vector2(30f, 30f);
			ballGo.AddComponent<SplineWalker>().mode = SplineWalker.SplineWalkerMode.PingPong;
			var spline = Child(box, "BallSpline").AddComponent<BezierSpline>();
			spline.points = new[] { new Vector3(-2f, -3f, 0f), new Vector3(-1f, -2.5f, 0f), new Vector3(0f, -2.5f, 0f), new Vector3(1f, -3f, 0f) };
			var ball = ballGo.AddComponent<OSFEnergyBall>();
			ball.splines.Add(spline);
			ball.durations.Add(1f);
			ball.glows = new List<tk2dSprite> { tk2dSprite.AddComponent(Child(box, "BallPathGlow"), coll, 1) };
			ball.hatch_name = "gateHatch";
			ball.disableTarget = false;
			if (lamps != null) ball.start_lamps_on_complete.Add(lamps);
			return box;
		}

		// ---- small builders (Uw: this file's own) ----

		/// <summary>A collection of one placeholder sprite.</summary>
		static tk2dSpriteCollectionData UwCollection(string name)
		{
			return tk2dSpriteCollectionData.Create(name, new Vector2(1f, 1f), "placeholder");
		}

		/// <summary>Clips of 6 frames at 12 fps, each played once.</summary>
		static tk2dSpriteAnimation UwClips(string name, params string[] clips)
		{
			var list = new List<tk2dSpriteAnimationClip>();
			foreach (var c in clips)
				list.Add(new tk2dSpriteAnimationClip(c, 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6));
			return tk2dSpriteAnimation.Create(name, list.ToArray());
		}

		/// <summary>A prefab root with a sprite and (with clips) an animator.</summary>
		static GameObject UwPrefabAnim(string name, tk2dSpriteAnimation clips)
		{
			var go = new GameObject(name);
			var coll = UwCollection(name + "Data");
			coll.transform.parent = go.transform;
			tk2dSprite.AddComponent(go, coll, 0);
			if (clips != null) clips.transform.parent = go.transform;
			Animator(go, clips);
			return go;
		}

		static StaticLight UwStaticLight(string name, Vector2 at)
		{
			var go = new GameObject(name);
			go.transform.position = new Vector3(at.x, at.y, 0f);
			go.AddComponent<Light>().intensity = 0f;
			return go.AddComponent<StaticLight>();
		}
	}
}

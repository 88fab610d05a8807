using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// Level scenes for what the player does in a level: bells and lamps
	/// (a1_bell_room_first), a block with its ladder (a1_block_church_simple), switches, gates and tile
	/// scripting (a1_heal_shrine). Each is the shared level rig plus the objects the code reads; the
	/// cursor starts 2 units left of the camera.
	/// </summary>
	public static partial class Scenes
	{
		static partial void RegisterInteractions()
		{
			Engine.AddScene("a1_bell_room_first", BuildBellRoom);
			Engine.AddScene("a1_block_church_simple", BuildBlockChurch);
			Engine.AddScene("a1_heal_shrine", BuildHealShrine);
			Engine.AddScene("a1_under_church_portal", BuildShrines);
			RegisterInteractionPrefabs();
		}

		/// <summary>
		/// One row of tiles: Repin walks over script tiles (setAbility, an unknown callback, changeLayer,
		/// wait, goToTile "side", nextLevel = the isolated goal's link), the trigger "Center" opens gate1 (its
		/// Switch and two-leaf DoorSwitch), the timed trigger "timed" opens gate2 for 3 s (TimedSwitch on
		/// the wall and on the floor) and raises its fence. The gate1 arch and the plate on "Center" (Door)
		/// start with hidden glows, a light over gate1 flashes as it opens, the goal's Exit marker starts
		/// hidden. Layer objects: "Hall" (startLayer) and "Roof" (roofLayer). 2.5 units below the cursor's
		/// start a bell switch with its light: on, it calls Repin to "switchTarget" (0,1), off again it lets
		/// him go his way.
		/// </summary>
		static void BuildHealShrine()
		{
			BuildLevelRig("a1_heal_shrine", new[] { "church_bells_bgm" });
			var coll = InteractionSprites();

			var sw = new GameObject("Switch1");
			sw.transform.position = new Vector3(1.2f, 0.5f, -5f);
			var swc = sw.AddComponent<Switch>();
			swc.door_id = "gate1";
			swc.side_id = "Center";
			for (int i = 0; i < 3; i++)
				swc.sprites.Add(Sprite(sw, "SwitchSprite" + i, coll, "switch_on"));

			var door = new GameObject("Door1");
			door.transform.position = new Vector3(2.4f, -0.6f, -5f);
			var dsc = door.AddComponent<DoorSwitch>();
			dsc.door_id = "gate1";
			dsc.center = Child(door, "Center");
			dsc.switches.Add(swc);
			var leafClips = tk2dSpriteAnimation.Create("DoorLeafClips",
				new tk2dSpriteAnimationClip("DoorOpen", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6).SetEvent(-1, "doorOpen"));
			dsc.m_left_side = DoorLeaf(door, "LeftLeaf", coll, leafClips);
			dsc.m_right_side = DoorLeaf(door, "RightLeaf", coll, leafClips);

			// The timed switch: the wall piece counts down, the floor piece by the trigger shows it.
			var wall = new GameObject("TimedSwitchWall");
			wall.transform.position = new Vector3(3.6f, 0.5f, -5f);
			var wallSwitch = wall.AddComponent<TimedSwitch>();
			wallSwitch.name = "gate2";
			for (int i = 0; i < 3; i++)
				wallSwitch.inner_sprites.Add(Sprite(wall, "TimedLight" + i, coll, "switch_on"));
			var floor = new GameObject("TimedSwitchFloor");
			floor.transform.position = new Vector3(3.6f, -1.8f, -5f);
			var floorSwitch = floor.AddComponent<TimedSwitch>();
			floorSwitch.name = "gate2";
			floorSwitch.isFloor = true;
			for (int i = 0; i < 3; i++)
				floorSwitch.inner_sprites.Add(Sprite(floor, "TimedFloorLight" + i, coll, "switch_on"));

			// gate1's scenery: the arch (Door) and the plate on "Center" (Door, trigger) start with their
			// glows hidden; the light over the gate (DrawerFeedback) flashes and rises when a trigger names it.
			var arch = new GameObject("GateArch");
			arch.transform.position = new Vector3(2.4f, -0.9f, -5f);
			tk2dSprite.AddComponent(arch, coll, coll.GetSpriteIdByName("switch_off"));
			arch.AddComponent<tk2dSpriteAnimator>();
			var archDoor = arch.AddComponent<Door>();
			archDoor.door = true;
			archDoor.door_glow = Sprite(arch, "GateArchGlow", coll, "switch_on");
			archDoor.door_glow.color = Color.white;
			var plate = new GameObject("SwitchPlate");
			plate.transform.position = new Vector3(1.2f, -0.6f, -5f);
			tk2dSprite.AddComponent(plate, coll, coll.GetSpriteIdByName("switch_off"));
			var plateDoor = plate.AddComponent<Door>();
			plateDoor.trigger = true;
			plateDoor.circle_glow = Sprite(plate, "SwitchPlateGlow", coll, "switch_on");
			plateDoor.circle_glow.color = Color.white;
			var gateLight = Sprite(null, "GateLight", coll, "switch_on");
			gateLight.transform.position = new Vector3(2.4f, -0.6f, -5f);
			gateLight.gameObject.AddComponent<DrawerFeedback>().door_name = "gate1";

			// gate2's fence (TimedSwitchFence) rises while the gate is open and drops when it closes.
			var fence = new GameObject("TimedFence");
			fence.transform.position = new Vector3(4.2f, -1.8f, -5f);
			tk2dSprite.AddComponent(fence, coll, coll.GetSpriteIdByName("switch_off"));
			fence.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.Create("TimedFenceClips",
				new tk2dSpriteAnimationClip("timedDoorOpen", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6),
				new tk2dSpriteAnimationClip("timedDoorClose", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6));
			var fenceScript = fence.AddComponent<TimedSwitchFence>();
			fenceScript.name = "gate2";
			fenceScript.move_height = 1.2f;
			fenceScript.complete_sprite = Sprite(fence, "TimedFenceComplete", coll, "switch_on");
			fenceScript.complete_light = Sprite(fence, "TimedFenceLight", coll, "switch_on");

			// The exit's marker on the goal starts hidden (Exit without fade_out).
			var exit = new GameObject("Exit");
			exit.transform.position = new Vector3(2.4f, 1.2f, -5f);
			tk2dSprite.AddComponent(exit, coll, coll.GetSpriteIdByName("switch_on"));
			exit.AddComponent<Exit>().fade_out = false;

			var bellSwitch = NewBell("BellSwitch", coll, new Vector3(-0.5f, -2.5f, -5f), "switchTarget");
			bellSwitch.isBell = false;
			bellSwitch.on_off_sprite = Sprite(bellSwitch.gameObject, "BellSwitchLight", coll, "switch_on");

			// Layer objects: the hall of the start layer, a roof shown on changeLayer:roofLayer.
			foreach (var layer in new[] { "startLayer", "roofLayer" })
			{
				var go = new GameObject(layer == "startLayer" ? "Hall" : "Roof");
				tk2dSprite.AddComponent(go, coll, 0);
				go.AddComponent<DisableLayer>().myLayer = layer;
			}
		}

		/// <summary>
		/// One row of shrines: Repin is hurt on (1,0) (callback setHurt) and limps to "healShrine" (3,0),
		/// whose highlight is where the cursor starts; then the block shrine (5,0) (he knocks: callback
		/// playAnim:Knock) grants "block"; last the temporary upgrade tile (10,0) (message
		/// tempUpgrade:light_block) with its shrine sprite (tag tmpUpgradeShrine). Above them the portal
		/// lamp: lit, with the black portal shown and the second background hidden; its stopper tile
		/// "portalStopper" (2,1) is closed until the lamp is first switched.
		/// </summary>
		static void BuildShrines()
		{
			var rig = BuildLevelRig("a1_under_church_portal", new[] { "church_bells_bgm" });
			var coll = InteractionSprites();
			// The hurt walk clips (RepinAnimation.setHurt swaps RunUp/RunDown for them). The prayer at a
			// shrine is a plain loop here: the rig's clip fires "RepinPrayLoop" (the ritual's cursor
			// upgrade), which restarts the clip and upgrades the cursor again every cycle.
			var clips = new List<tk2dSpriteAnimationClip>(rig.RepinClips.clips);
			clips.RemoveAll(c => c.name == "RepinPrayLoop");
			clips.Add(new tk2dSpriteAnimationClip("RepinPrayLoop", 12f, tk2dSpriteAnimationClip.WrapMode.Loop, 6));
			foreach (var n in new[] { "WalkUpHurt", "WalkDownHurt" })
				clips.Add(new tk2dSpriteAnimationClip(n, 12f, tk2dSpriteAnimationClip.WrapMode.Loop, 8).SetEvent(1, "sound:step").SetEvent(5, "sound:step"));
			rig.RepinClips.clips = clips.ToArray();

			var heal = new GameObject("HealShrine");
			heal.transform.position = new Vector3(1.8f, -0.4f, -5f);
			var hs = heal.AddComponent<HealingShrine>();
			hs.tile_name = "healShrine";
			hs.canActivateSprite = Sprite(heal, "CanActivate", coll, "shrine");
			hs.highlight = Sprite(heal, "HealHighlight", coll, "shrine");
			hs.highlight.transform.position = rig.Cursor.transform.position;
			hs.triangle = Sprite(heal, "Triangle", coll, "heal_triangle_2");
			hs.heal_sprites.Add(Sprite(heal, "HealLight", coll, "shrine"));
			var smoke = Child(heal, "Smoke");
			tk2dSprite.AddComponent(smoke, coll, 0);
			hs.smoke_animation = smoke.AddComponent<tk2dSpriteAnimator>();

			var block = new GameObject("BlockShrine") { tag = "blockShrine" };
			block.transform.position = new Vector3(3f, -1f, -5f);
			var bs = block.AddComponent<BlockShrine>();
			bs.tile_name = "blockShrine";
			bs.cursor_to_point = Child(block, "CursorPoint");
			bs.highlight = Sprite(block, "BlockShrineHighlight", coll, "shrine");
			bs.shrine_effects.Add(Sprite(block, "ShrineEffect", coll, "shrine"));

			var tmp = new GameObject("TmpUpgradeShrine") { tag = "tmpUpgradeShrine" };
			tmp.transform.position = new Vector3(3.6f, -0.7f, -5f);
			tk2dSprite.AddComponent(tmp, coll, coll.GetSpriteIdByName("shrine")).color = new Color(1f, 1f, 1f, 0f);

			var portal = new GameObject("PortalLamp");
			portal.transform.position = new Vector3(2.5f, 1.5f, -5f);
			tk2dSprite.AddComponent(portal, coll, coll.GetSpriteIdByName("lamp"));
			var pl = portal.AddComponent<PortalLamp>();
			pl.portal_collision = Child(portal, "PortalCollision");
			pl.portal_highlight = Child(portal, "PortalHighlight");
			pl.portal_highlight.AddComponent<HighlightableObject>();
			pl.portal_highlight.AddComponent<HighlightInterface>();
			pl.portal_black = Sprite(portal, "PortalBlack", coll, "placeholder").gameObject;
			pl.portal_black.GetComponent<tk2dSprite>().color = Color.black;
			pl.second_background = Child(null, "SecondBackground");
			pl.second_background.SetActive(false);
		}

		/// <summary>One leaf of a DoorSwitch: idle sprite, lock circles, the opening clip.</summary>
		static DoorSwitchHalf DoorLeaf(GameObject door, string name, tk2dSpriteCollectionData coll, tk2dSpriteAnimation clips)
		{
			var go = Child(door, name);
			tk2dSprite.AddComponent(go, coll, coll.GetSpriteIdByName("switch_off"));
			go.AddComponent<tk2dSpriteAnimator>().Library = clips;
			var leaf = go.AddComponent<DoorSwitchHalf>();
			leaf.idle.Add(Sprite(go, name + "Idle", coll, "switch_mid"));
			leaf.outer_circle = Sprite(go, name + "Outer", coll, "switch_mid");
			leaf.inner_circle = Sprite(go, name + "Inner", coll, "switch_mid");
			return leaf;
		}

		/// <summary>
		/// Ground of 8x7 tiles, Repin at "start" (7,0), a block with a left ladder on (5,2) (footprint
		/// (3..5, 2..4)); ability "block"; a bell under the block. The cursor starts on the block's
		/// interaction point, with its two sparks.
		/// </summary>
		static void BuildBlockChurch()
		{
			var rig = BuildLevelRig("a1_block_church_simple", new[] { "church_bells_bgm" }, null, new Vector2(6.2f, -0.82f));
			rig.Manager.m_abilities.Add("block");
			// A bell under the block (its position inside the block's collider): covered, it does nothing.
			NewBell("CoveredBell", InteractionSprites(), new Vector3(4.2f, -0.8f, -5f), "start").canBeCoveredByBlock = true;
			// Two sparks of the cursor (CursorChild), half a unit either side of it: they circle what the
			// cursor rests on and trail it as it moves.
			for (int i = 0; i < 2; i++)
			{
				var spark = Sprite(null, "CursorSpark" + i, rig.Data, "placeholder");
				spark.transform.position = rig.Cursor.transform.position + new Vector3(i == 0 ? 0.5f : -0.5f, 0f, 0f);
				spark.gameObject.AddComponent<CursorChild>();
			}
		}

		/// <summary>
		/// Two rows of tiles, Repin at "start" (0,0). The cursor starts on Bell1 (calls Repin to
		/// "bellTarget", where a bell point glows until he is there); 2 units to the right lamp A (id
		/// "pair", off, its shadow over tile (4,0), its glow sprite lit with it), 2 more Bell2 (covered by
		/// lamp A; rung, it reports the secret bell), 2 more lamp B (id "pair", on, shadow over tile
		/// (6,0)). Below lamp A, 2.5 units down, a bell behind a closed door: its trigger tile "BellDoor"
		/// (4,-1) is reached only over (4,0), so through lamp A's light.
		/// </summary>
		static void BuildBellRoom()
		{
			BuildLevelRig("a1_bell_room_first", new[] { "church_bells_bgm" });
			var coll = InteractionSprites();
			NewBell("Bell1", coll, new Vector3(-0.5f, 0f, -5f), "bellTarget");
			var lampA = NewLamp("LampA", coll, new Vector3(1.5f, -0.5f, -5f), TilePos(4, 0), 0.4f, "pair", false);
			var glow = Sprite(null, "LampAGlow", coll, "lamp");
			glow.transform.position = new Vector3(1.5f, -0.5f, -5.1f);
			glow.gameObject.AddComponent<LampSprite>().lamp = lampA;
			var bell2 = NewBell("Bell2", coll, new Vector3(3.5f, 0f, -5f), "bellTarget");
			bell2.covering_lamp = lampA;
			bell2.callback_on_interaction = "callback:achievement:secret_bell";
			NewLamp("LampB", coll, new Vector3(5.5f, -0.5f, -5f), TilePos(6, 0), 0.4f, "pair", true);

			// The bell point over "bellTarget": its base sprite and the glow shown while Repin is called there.
			var point = new GameObject("BellPoint");
			point.transform.position = new Vector3(TilePos(7, 0).x, TilePos(7, 0).y, -4f);
			var bp = point.AddComponent<BellPoint>();
			bp.name = "bellTarget";
			bp.sprites.Add(Sprite(point, "BellPointBase", coll, "bell_highlight"));
			bp.sprites[0].color = Color.white;
			bp.sprites.Add(Sprite(point, "BellPointGlow", coll, "bell_highlight"));

			// The bell behind the door (named like its trigger tile), unusable until the door opens.
			var doorBell = NewBell("BellDoor", coll, new Vector3(1.5f, -2.5f, -5f), "bellTarget");
			doorBell.m_can_use = false;
			var bd = doorBell.gameObject.AddComponent<BellDoor>();
			var doorClips = tk2dSpriteAnimation.Create("BellDoorClips",
				new tk2dSpriteAnimationClip("DoorOpen", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 6).SetEvent(-1, "doorOpen"));
			foreach (var side in new[] { "Left", "Right" })
			{
				var leaf = Child(doorBell.gameObject, "BellDoor" + side);
				tk2dSprite.AddComponent(leaf, coll, coll.GetSpriteIdByName("switch_off"));
				var anim = leaf.AddComponent<tk2dSpriteAnimator>();
				anim.Library = doorClips;
				if (side == "Left") bd.door_left = anim; else bd.door_right = anim;
			}
			bd.door_idle_left = Sprite(doorBell.gameObject, "BellDoorIdleLeft", coll, "switch_mid");
			bd.door_idle_right = Sprite(doorBell.gameObject, "BellDoorIdleRight", coll, "switch_mid");
			bd.switch_idle = Sprite(doorBell.gameObject, "BellDoorSwitchIdle", coll, "switch_off");
			bd.switch_complete = Sprite(doorBell.gameObject, "BellDoorSwitchComplete", coll, "switch_on");
		}

		/// <summary>The sprites of the interaction objects (a placeholder first).</summary>
		static tk2dSpriteCollectionData InteractionSprites()
		{
			return tk2dSpriteCollectionData.Create("InteractionData", new Vector2(1f, 1f),
				"placeholder", "bell", "bell_highlight", "lamp", "lamp_shadow", "shrine", "switch_off", "switch_mid", "switch_on",
				"heal_triangle_2", "heal_triangle_3");
		}

		/// <summary>A bell: sprite, highlight sprite child, Bell calling Repin to the tiles named target.</summary>
		static Bell NewBell(string name, tk2dSpriteCollectionData coll, Vector3 position, string target)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			tk2dSprite.AddComponent(go, coll, coll.GetSpriteIdByName("bell"));
			go.AddComponent<HighlightableObject>();
			var bell = go.AddComponent<Bell>();
			bell.linked_target = target;
			bell.highlight_Sprite = Sprite(go, name + "Highlight", coll, "bell_highlight");
			return bell;
		}

		/// <summary>
		/// A lamp in its three levels: the clickable parent at position, the child with Lamp and the
		/// shadow sprite, the grandchild sprite marking the shadow centre (over tiles).
		/// </summary>
		static Lamp NewLamp(string name, tk2dSpriteCollectionData coll, Vector3 position, Vector2 shadowCentre, float distance, string id, bool on)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			tk2dSprite.AddComponent(go, coll, coll.GetSpriteIdByName("lamp"));
			go.AddComponent<HighlightableObject>();
			var shadow = Child(go, name + "Shadow");
			tk2dSprite.AddComponent(shadow, coll, coll.GetSpriteIdByName("lamp_shadow"));
			var lamp = shadow.AddComponent<Lamp>();
			lamp.distance = distance;
			lamp.id = id;
			lamp.isOn = on;
			var centre = Child(shadow, name + "ShadowCentre");
			centre.transform.position = new Vector3(shadowCentre.x, shadowCentre.y, -4f);
			tk2dSprite.AddComponent(centre, coll, coll.GetSpriteIdByName("lamp_shadow"));
			return lamp;
		}

		/// <summary>Prefabs the interaction code loads.</summary>
		static void RegisterInteractionPrefabs()
		{
			// Block: smoke puffs when it moves, direction arrows (shown in eyetracker mode).
			foreach (var name in new[] { "WhiteSmokeLeft", "WhiteSmokeRight" })
			{
				string n = name;
				Engine.Prefabs[n] = () => { var go = new GameObject(n); go.AddComponent<ParticleSystem>(); return go; };
			}
			foreach (var name in new[] { "EyetrackerBlockUp", "EyetrackerBlockDown" })
			{
				string n = name;
				Engine.Prefabs[n] = () =>
				{
					var go = new GameObject(n);
					var coll = tk2dSpriteCollectionData.Create(n + "Data", new Vector2(1f, 1f), "arrow");
					coll.transform.parent = go.transform;
					tk2dSprite.AddComponent(go, coll, 0);
					go.AddComponent<tk2dSpriteAnimator>();
					return go;
				};
			}
			Engine.Prefabs["BellAnimation"] = () =>
			{
				var go = new GameObject("BellAnimation");
				var coll = tk2dSpriteCollectionData.Create("BellAnimationData", new Vector2(1f, 1f), "bell_swing");
				coll.transform.parent = go.transform;
				tk2dSprite.AddComponent(go, coll, 0);
				go.AddComponent<tk2dSpriteAnimator>().Library = tk2dSpriteAnimation.Create("BellAnimationClips",
					new tk2dSpriteAnimationClip("BellRing", 12f, tk2dSpriteAnimationClip.WrapMode.Once, 8));
				return go;
			};
		}
	}
}

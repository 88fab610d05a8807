using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The story's scenes: the end portal (a1_end_portal: EndSwitch → end, FakeEndPortal), the end
	/// of act one (a1_end: Act1End), the closing scene "end" (end), the closing apartment (apartment_end:
	/// Apartment), the mansion gate, the apartments (ApartmentPortal, ApartmentManager, PortalApartment; the
	/// entrance portal in a1_apartment_second), the coast's telescope, the beam telescope by a1_infront_church's
	/// bridge and the train station.
	/// Levels are the shared rig plus the objects the code reads; the cursor starts 2 units left of the camera.
	/// </summary>
	public static partial class Scenes
	{
		static partial void RegisterStory()
		{
			Engine.AddScene("a1_end_portal", BuildEndPortal);
			Engine.AddScene("a1_end", BuildAct1End);
			Engine.AddScene("end", BuildEnd);
			Engine.AddScene("apartment_end", BuildApartmentEnd);
			Engine.AddScene("a1_mansion_entrance", BuildMansionEntrance);
			Engine.AddScene("a1_apartment_first", BuildApartmentFirst);
			Engine.AddScene("a1_coast_first", BuildCoastFirst);
			Engine.AddScene("a1_train_station", BuildTrainStation);
			Engine.AddScene("a1_apartment_second", BuildApartmentSecond);
			Engine.Prefabs["CursorParticlePortal"] = () => new GameObject("CursorParticlePortal");
			// A block's direction arrows in the mansion's darkness (Block.Start).
			foreach (var side in new[] { "Left", "Right" })
			{
				string name = "BlockDarkDir" + side;
				Engine.Prefabs[name] = () =>
				{
					var go = new GameObject(name);
					Animator(go, tk2dSpriteAnimation.Create(go.name + "Clips", Clip(name, 4, true)), StorySprites());
					return go;
				};
			}
		}

		static tk2dSpriteCollectionData StorySprites()
		{
			return tk2dSpriteCollectionData.Create("StoryData", new Vector2(1f, 1f),
				"placeholder", "black", "portal", "text", "room", "figure", "highlight", "lever", "door", "crystal", "glow");
		}

		static tk2dSpriteAnimationClip Clip(string name, int frames, bool loop = false)
		{
			return new tk2dSpriteAnimationClip(name, 12f, loop ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once, frames);
		}

		/// <summary>Adds clips to the level's Repin library (clips only this level plays).</summary>
		static void AddRepinClips(LevelRig rig, params tk2dSpriteAnimationClip[] clips)
		{
			var all = new List<tk2dSpriteAnimationClip>(rig.RepinClips.clips);
			all.AddRange(clips);
			rig.RepinClips.clips = all.ToArray();
		}

		// ---- the end portal ------------------------------------------------------------------

		/// <summary>
		/// Row of 6 tiles; on tile 3 Repin looks into the portal (callback:playAnim:RepinInvestPortal, its
		/// event "repinInvest" smudges the portal), the portal (tag endPortal, EndSwitch) opens space, pulls
		/// Repin in ("RepinSuckedDimension" → "repinDimension" → "EndPortalClose") and its close event loads
		/// "end". The level plays end_music (LevelManager keys that on the name).
		/// </summary>
		static void BuildEndPortal()
		{
			var rig = BuildLevelRig("a1_end_portal", new[] { "act1_theme" });
			AddRepinClips(rig, Clip("RepinInvestPortal", 24).SetEvent(0, "repinInvest"));
			var coll = StorySprites();
			var portal = Sprite(null, "EndPortal", coll, "portal", 1f, new Vector3(3.6f, -1f, -2f)).gameObject;
			portal.tag = "endPortal";
			Animator(portal, tk2dSpriteAnimation.Create(portal.name + "Clips", Clip("portalLoop", 4, true), Clip("EndportalSmudge", 2).SetEvent(0, "endportalSmudge"), Clip("EndportalFlickr", 4, true), Clip("EndportalOpenSpace", 4, true), Clip("EndPortalClose", 4).SetEvent(-1, "endportalClose")), coll);
			portal.AddComponent<EndSwitch>();

			// The fake end portal (FakeEndPortal): a figure that looks in (its clip plays at once) and a portal
			// of its own (untagged); each finished clip starts the next: smudge, sucked in, open space, close.
			var fakeRepin = Sprite(null, "FakeRepin", coll, "figure", 1f, new Vector3(5f, 1f, -2f)).gameObject;
			var fr = Animator(fakeRepin, tk2dSpriteAnimation.Create(fakeRepin.name + "Clips", Clip("RepinInvestPortal", 6), Clip("RepinSuckedDimension", 6)), coll);
			fr.playAutomatically = true;
			var fakePortal = Sprite(null, "FakePortal", coll, "portal", 1f, new Vector3(6f, 1f, -2f)).gameObject;
			var fp = Animator(fakePortal, tk2dSpriteAnimation.Create(fakePortal.name + "Clips", Clip("EndportalSmudge", 4), Clip("EndportalOpenSpace", 4, true), Clip("EndPortalClose", 4)), coll);
			var fake = new GameObject("FakeEndPortal").AddComponent<FakeEndPortal>();
			fake.repin = fr;
			fake.portal = fp;
		}

		/// <summary>
		/// The mansion gate: MansionPortal (tag MansionPortal; gate state from Save "gateState", lowered on
		/// entering by startLeft/startRight) with two crystal sides (clip with "crystalFull", loops), glows
		/// and darkness; tile 3 (callback:mansionGate:right) opens the right side; on the last state the full
		/// portal opens, frees the lever (Spak) and PortalGate (direct start: gathers its particles into a
		/// cursor upgrade; on the portal's end fades in and loads a1_apartment). The lever's highlight is at
		/// the cursor's start; pushing it past 80 degrees opens the doors, moves the block to blockInDarkness
		/// and drops Repin into the darkness.
		/// </summary>
		static void BuildMansionEntrance()
		{
			var rig = BuildLevelRig("a1_mansion_entrance", new[] { "mansion_bgm" });
			foreach (var n in new[] { "block_darkness", "block_glow_darkness", "block_gold_bars_glow_darkness", "block_gold_bars_darkness" })
				rig.Data.AddSprite(n);
			var coll = StorySprites();
			var go = new GameObject("MansionPortal") { tag = "MansionPortal" };
			go.transform.position = new Vector3(3f, 2f, -2f);
			var mp = go.AddComponent<MansionPortal>();
			foreach (var side in new[] { "Left", "Right" })
			{
				var sprite = Sprite(go, side + "Side", coll, "door", 1f, go.transform.position + new Vector3(side == "Left" ? -1f : 1f, 0f, 0f));
				var crystal = Child(sprite.gameObject, side + "Crystal");
				Animator(crystal, tk2dSpriteAnimation.Create(crystal.name + "Clips", Clip("Crystal" + side + "Fire", 6).SetEvent(-1, "crystalFull"), Clip("Crystal" + side + "Loop", 4, true)), coll);
				crystal.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
				var glow = Sprite(go, side + "Glow", coll, "glow", 0f, sprite.transform.position);
				if (side == "Left") { mp.left_side = sprite; mp.left_glow = glow; } else { mp.right_side = sprite; mp.right_glow = glow; }
			}
			for (int i = 0; i < 3; i++)
			{
				var dark = Child(go, "Darkness" + (i + 1));
				dark.SetActive(false);
				mp.darkness.Add(dark);
			}
			mp.disable_on_full.Add(Child(go, "Roses"));
			mp.portal_fg = Sprite(go, "PortalFg", coll, "portal", 0f, go.transform.position);

			// The lever: highlight at the cursor's start, doors either side, direction arrow, head. It stands
			// in the last darkness, so it is there only on the full portal's visit, and free from the start
			// (isDone off, as the full portal leaves it): the 80 degrees take longer than the portal's way to
			// the next level. When turned, Repin falls to "repinInDarkness".
			var spakGo = Marker(mp.darkness[2], "Spak", new Vector3(-0.5f, -0.5f, -3f));
			var spak = spakGo.AddComponent<Spak>();
			spak.isDone = false;
			spak.fall_to_tile = "repinInDarkness";
			spak.highlight_Sprite = Sprite(spakGo, "SpakHighlight", coll, "highlight", 0f, spakGo.transform.position);
			spak.camera_to = Child(spakGo, "SpakCamera");
			spak.spak_head = Child(spakGo, "SpakHead");
			var dir = Child(spakGo, "SpakDirection");
			spak.spak_direction = Animator(dir, tk2dSpriteAnimation.Create(dir.name + "Clips", Clip("SpakDirection", 4, true)), coll);
			spak.rose = Sprite(null, "Rose", coll, "placeholder", 0f, new Vector3(38f, 0f, -2f));
			spak.left_door = Sprite(null, "LeftDoor", coll, "door", 1f, new Vector3(38f, 0f, -2f));
			spak.right_door = Sprite(null, "RightDoor", coll, "door", 1f, new Vector3(39.6f, 0f, -2f));
			spak.on_complete.Add(Sprite(null, "DoorLight", coll, "glow", 0f, new Vector3(38.8f, 0f, -2f)));
			spak.RepinFallToPos = new GameObject("RepinFallToPos");

			// The portal gate: three spinning rings.
			var gate = new GameObject("PortalGate");
			gate.transform.position = new Vector3(5f, 2f, -4f);
			var pg = gate.AddComponent<PortalGate>();
			for (int i = 0; i < 3; i++)
				pg.sprites.Add(Sprite(gate, "Ring" + (i + 1), coll, "portal", 1f, gate.transform.position));
			// No particles: at a fixed 1/60 s frame a particle steps 0.033 towards the centre and one that
			// lands 0.01-0.023 from it steps across it for ever (the gate waits for all within 0.01).
			pg.maxParticles = 0;
		}

		/// <summary>
		/// a1_apartment_first: Repin walks to "portalGoal". Two ApartmentLights (light_block ability) flare
		/// up under the moving cursor; when both are overloaded ApartmentPropp puts the room light out, the
		/// ApartmentPortal (main light = room light) opens, and with Repin on its goal tile fades out and
		/// loads to_level (the route's a1_coast_first).
		/// </summary>
		static void BuildApartmentFirst()
		{
			var rig = BuildLevelRig("a1_apartment_first", new[] { "apartment_bgm" });
			rig.Manager.m_abilities.Add("light_block");
			var coll = StorySprites();
			var room = new GameObject("RoomLight");
			var roomLight = room.AddComponent<Light>();
			roomLight.intensity = 1f;
			for (int i = 0; i < 2; i++)
			{
				var lamp = new GameObject("ApartmentLight" + (i + 1));
				lamp.transform.position = new Vector3(0.5f + i * 1.5f, -0.5f, -3f);
				lamp.AddComponent<ApartmentLight>();
				Child(lamp, "Light").AddComponent<Light>().intensity = 1f;
			}
			var propp = new GameObject("ApartmentPropp").AddComponent<ApartmentPropp>();
			propp.room_light = roomLight;
			propp.particle = Child(propp.gameObject, "Sparks").AddComponent<ParticlePlayground.PlaygroundParticlesC>();

			var go = new GameObject("ApartmentPortal");
			go.transform.position = new Vector3(2.4f, 0f, -2f);
			tk2dSprite.AddComponent(go, coll, coll.GetSpriteIdByName("portal")).color = new Color(1f, 1f, 1f, 0f);
			var ap = go.AddComponent<ApartmentPortal>();
			ap.light = Child(go, "PortalLight").AddComponent<Light>();
			ap.main_light = roomLight;
			ap.exit_fade = Sprite(go, "ExitFade", coll, "black", 0f, new Vector3(1.5f, -0.5f, -30f));
			ap.goal_name = "portalGoal";
			ap.to_level = "a1_coast_first";
			ap.to_level_door = "start";
			// A floating chair the portal lifts (furnitureOnActivation → Furniture.moveUp).
			ap.furnitureOnActivation = true;
			Sprite(null, "FloatingChair", coll, "room", 1f, new Vector3(3.5f, 0.5f, -2f)).gameObject.AddComponent<Furniture>().moveOnStart = false;

			// ApartmentManager on the level manager's object: tile (1,0) (callback:startApartment) shows the
			// first visit's props and floats its book, or, entered at start_second, the second visit's.
			var am = rig.Camera.AddComponent<ApartmentManager>();
			am.m_first_time.Add(new GameObject("FirstTimeProps"));
			am.m_second_time.Add(new GameObject("SecondTimeProps"));
			am.m_first_time_books.Add(MakeBook(coll, "BookFirst", new Vector3(0f, 1.8f, -2f)));
			am.m_second_time_books.Add(MakeBook(coll, "BookSecond", new Vector3(1f, 1.8f, -2f)));
			Sprite(null, "Radio", coll, "figure", 1f, new Vector3(-1f, 0.5f, -2f)).gameObject.AddComponent<ApartmentElectronic>();

			// The aquarium (tiles "aquarium" (4,2), (5,2)): dims while the shelf half covers it; covered,
			// it locks the shelf that covered it.
			var aq = new GameObject("Aquarium").AddComponent<ApartmentAquarium>();
			aq.id = "aquarium";
			aq.light = Child(aq.gameObject, "AquariumLight").AddComponent<Light>();
			aq.light.intensity = 1f;
			aq.sprites.Add(Sprite(aq.gameObject, "AquariumWater", coll, "glow", 1f, new Vector3(3.9f, -0.4f, -2f)));
			aq.sprites.Add(Sprite(aq.gameObject, "AquariumFish", coll, "figure", 1f, new Vector3(3.9f, -0.4f, -2.1f)));

			// Second visit (door start_second): the ghost portal (PortalApartment). Repin's target tile
			// "portalTarget" fades its last piece in (a Fade named by the tile's message); whole, the portal
			// lifts Repin and after 10 s (+3) loads to_scene at to_scene_start.
			var paGo = Sprite(null, "PortalApartment", coll, "portal", 1f, new Vector3(0.6f, 1.8f, -2f)).gameObject;
			var pa = paGo.AddComponent<PortalApartment>();
			var piece = Sprite(null, "PortalPiece", coll, "portal", 0f, new Vector3(1.2f, 1.8f, -2f));
			piece.gameObject.AddComponent<Fade>().name = "portalPiece";
			pa.portals.Add(piece);
			pa.full_portal = Sprite(paGo, "FullPortal", coll, "glow", 0f, paGo.transform.position);
			for (int i = 0; i < 2; i++)
				pa.ghosts.Add(Animator(Sprite(paGo, "Ghost" + (i + 1), coll, "figure", 1f, paGo.transform.position).gameObject, tk2dSpriteAnimation.Create("Ghost" + (i + 1) + "Clips", Clip("Ghost", 4, true))).gameObject);
			pa.portal_tile_name = "portalTarget";
			pa.to_scene = "a1_infront_church";
			pa.to_scene_start = "bridge_start";

			// The book shelf: selected at the cursor's start, slides along its row (2,2) one tile a step.
			var shelfGo = new GameObject("BookShelf");
			shelfGo.transform.position = new Vector3(-0.5f, -0.5f, -2f);
			tk2dSprite.AddComponent(shelfGo, coll, coll.GetSpriteIdByName("room"));
			var shelf = shelfGo.AddComponent<BookShelf>();
			shelf.start_tile = "shelfStart";
			shelf.highlight_sprite = Sprite(shelfGo, "ShelfHighlight", coll, "highlight", 0f, shelfGo.transform.position);
			shelf.highlight_goldbars = Sprite(shelfGo, "ShelfGoldbars", coll, "highlight", 0f, shelfGo.transform.position);
			shelf.up_dir = Animator(Child(shelfGo, "ShelfUp"), tk2dSpriteAnimation.Create("ShelfUpClips", Clip("Arrow", 4, true)), coll);
			shelf.down_dir = Animator(Child(shelfGo, "ShelfDown"), tk2dSpriteAnimation.Create("ShelfDownClips", Clip("Arrow", 4, true)), coll);
		}

		/// <summary>A floating book (Book) with a shadow sprite below it.</summary>
		static Book MakeBook(tk2dSpriteCollectionData coll, string name, Vector3 position)
		{
			var go = Sprite(null, name, coll, "text", 1f, position).gameObject;
			Sprite(go, name + "Shadow", coll, "black", 1f, position + new Vector3(0f, -0.3f, 0.1f));
			return go.AddComponent<Book>();
		}

		/// <summary>
		/// a1_coast_first: the telescope on tile 2 (message "telescope"): black cover, the look-out view
		/// (pavilion sprite with a child, one parallax layer, the telescope frame, side fog), its bounds around
		/// the camera.
		/// </summary>
		static void BuildCoastFirst()
		{
			BuildLevelRig("a1_coast_first", new[] { "coast_bgm" });
			var coll = StorySprites();
			var go = new GameObject("Telescope");
			var t = go.AddComponent<Telescope>();
			t.black = Sprite(go, "TelescopeBlack", coll, "black", 0f, new Vector3(1.5f, -0.5f, -40f));
			t.pavilion_sprite = Sprite(null, "LookoutView", coll, "room", 0f, new Vector3(1.5f, -0.5f, -35f));
			Sprite(t.pavilion_sprite.gameObject, "LookoutDetail", coll, "figure", 0f, new Vector3(1.5f, -0.5f, -35.5f));
			t.parallax_sprites.Add(Sprite(go, "LookoutLayer", coll, "room", 0f, new Vector3(1.5f, -0.5f, -36f)));
			t.telescope = Sprite(go, "TelescopeFrame", coll, "portal", 0f, new Vector3(1.5f, -0.5f, -38f)).gameObject;
			t.top = Child(go, "Top").transform; t.top.position = new Vector3(1.5f, 1.5f, 0f);
			t.bottom = Child(go, "Bottom").transform; t.bottom.position = new Vector3(1.5f, -2.5f, 0f);
			t.left = Child(go, "Left").transform; t.left.position = new Vector3(-1.5f, -0.5f, 0f);
			t.right = Child(go, "Right").transform; t.right.position = new Vector3(4.5f, -0.5f, 0f);
			// Side fog (MoveUpDown) that bobs while the view is open and goes back when it closes.
			var fog = Sprite(null, "SideFog", coll, "glow");
			fog.transform.position = new Vector3(-1f, -0.5f, -37f);
			var bob = fog.gameObject.AddComponent<MoveUpDown>();
			bob.move = 0.2f;
			t.side_fog.Add(bob);

			// Props on the cursor's way right: a wind tree (hit by the cursor's foot) and a flower
			// (opens while the cursor is inside its circle, closes with the "Reverse" clip).
			var tree = Sprite(null, "WindTree", coll, "figure", 1f, new Vector3(0.5f, -0.5f, -2f));
			tree.gameObject.AddComponent<WindTree>().hasPhysics = true;
			var flowerGo = Sprite(null, "Flower", coll, "figure", 1f, new Vector3(2.5f, -0.5f, -2f)).gameObject;
			Animator(flowerGo, tk2dSpriteAnimation.Create(flowerGo.name + "Clips", Clip("FlowerOpen", 6), Clip("FlowerOpenReverse", 6)), coll);
			flowerGo.AddComponent<CircleCollider2D>().radius = 0.5f;
			flowerGo.AddComponent<Flower>();
		}

		/// <summary>
		/// a1_infront_church's beam telescope (MovingTelescope), on the bridge_start side: on the target tile
		/// (callback:startBeam) Repin looks on and 2 s later the beam starts; then the lever (highlight at the
		/// cursor's start) takes Activate and Right, turning the telescope so its aim passes the two door
		/// segments; the last opens the door (2 s) and makes "mansion_goal" a goal to a1_mansion_entrance,
		/// which Repin, idle by the door's bridge tile, then finds.
		/// </summary>
		static void BuildMovingTelescope()
		{
			var coll = StorySprites();
			var pivot = new Vector3(-4f, 1f, -2f);
			var mtGo = new GameObject("MovingTelescope");
			mtGo.transform.position = pivot;
			var mt = mtGo.AddComponent<MovingTelescope>();
			mt.aim = Child(mtGo, "Aim");
			mt.aim.transform.localPosition = new Vector3(5f, 0f, 0f);
			mt.spak = Sprite(null, "BeamLever", coll, "lever", 1f, new Vector3(-0.5f, -0.5f, -3f));
			mt.spak_highlight = Sprite(mt.spak.gameObject, "BeamLeverHighlight", coll, "highlight", 0f, mt.spak.transform.position);
			mt.spak_glow = Sprite(mt.spak.gameObject, "BeamLeverGlow", coll, "glow", 0f, mt.spak.transform.position);
			mt.spak_on = Sprite(mt.spak.gameObject, "BeamLeverOn", coll, "lever", 0f, mt.spak.transform.position);
			mt.spak_on_glow = Sprite(mt.spak.gameObject, "BeamLeverOnGlow", coll, "glow", 0f, mt.spak.transform.position);
			mt.spak_direction = Animator(Child(mt.spak.gameObject, "BeamLeverDirection"), tk2dSpriteAnimation.Create("BeamLeverDirectionClips", Clip("SpakDirection", 4, true)), coll);
			mt.spak_head = Child(mt.spak.gameObject, "BeamLeverHead");
			mt.camera_to = Child(mtGo, "BeamCamera");
			mt.beam_sprites.Add(Sprite(mtGo, "Beam", coll, "glow", 0f, pivot));
			mt.door_full_highlight = Sprite(null, "BeamDoorFull", coll, "highlight", 0f, new Vector3(1f, 1.5f, -2f));
			mt.door_bg = Sprite(null, "BeamDoorBack", coll, "door", 1f, new Vector3(1f, 1.5f, -1.9f));
			mt.door_fg = Sprite(null, "BeamDoorFront", coll, "door", 1f, new Vector3(1f, 1.5f, -2.1f));
			foreach (float deg in new[] { 4f, 8f })
			{
				float r = deg * Mathf.Deg2Rad;
				var seg = Sprite(null, "BeamDoorSegment" + deg, coll, "highlight", 0f, pivot + new Vector3(5f * Mathf.Cos(r), 5f * Mathf.Sin(r), 0f));
				seg.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
				mt.door_highlights.Add(seg);
			}
		}

		/// <summary>
		/// a1_train_station: a cart (Train) on trainLayer tile "trainStart" (2,0), its highlight point at the
		/// cursor's start; Repin walks onto the cart's base tile (message "train") and boards; Activate on the
		/// cart and the arrows drive it along (2,0)..(2,3); where it stops Repin gets off onto the base tile and
		/// walks on to the goal (0,3), which leads to the route's next level, a1_underground. The boarding tile
		/// and the next, (2,1), are named "trainOn" (Train.Start disables them): the track is walkable only
		/// past the cart, and (2,1) only while the cart stands on it.
		/// </summary>
		static void BuildTrainStation()
		{
			BuildLevelRig("a1_train_station", new[] { "train_station_bgm" });
			var coll = StorySprites();
			var go = Sprite(null, "Train", coll, "room", 1f, new Vector3(1.2f, -0.6f, -2f)).gameObject;
			go.AddComponent<CircleCollider2D>().radius = 0.6f;
			var train = go.AddComponent<Train>();
			train.interactive_point = Child(go, "TrainPoint");
			train.interactive_point.transform.position = new Vector3(-0.5f, -0.5f, -2f);
			train.highlight_sprite = Sprite(go, "TrainHighlight", coll, "highlight", 0f, go.transform.position);
			train.highlight = Sprite(go, "TrainSelected", coll, "highlight", 0f, go.transform.position);

			// A broken cart (Train.broken, BrokenTrain) on its own track tile: no highlight, never driven.
			var brokenGo = Sprite(null, "BrokenCart", coll, "room", 1f, new Vector3(3f, -1.5f, -2f)).gameObject;
			var broken = brokenGo.AddComponent<Train>();
			broken.broken = true;
			broken.start_tile_name = "brokenStart";
			brokenGo.AddComponent<BrokenTrain>();

			// A wind tree by the track; the moving cart's circle knocks it down (WindTree.setDown) and
			// it rises again behind the cart.
			Sprite(null, "TrackTree", coll, "figure", 1f, new Vector3(2.5f, -0.2f, -2f)).gameObject.AddComponent<WindTree>().hasPhysics = true;
		}

		/// <summary>
		/// a1_apartment_second: Repin pushes a box on tile (1,0) (callback:pushBox:Box: the box runs its
		/// waypoints), passes (3,0) (callback:setStuckTo:block_portal: the entrance portal's right side
		/// lights, the left ball bobs, the portal furniture half glows) and stops on "repinPortal" (the left
		/// side lights: the furniture is full); both on, the portal opens, Repin walks onto "portal" and the
		/// level changes to to_level; static drifts over the open portal. Portal walls sparkle beside it.
		/// </summary>
		static void BuildApartmentSecond()
		{
			var rig = BuildLevelRig("a1_apartment_second", new[] { "apartment_bgm" });
			AddRepinClips(rig, Clip("RepinPushBox", 6, true), Clip("RepinPushBoxDown", 6, true));
			var coll = StorySprites();

			var box = Sprite(null, "Box", coll, "room", 1f, new Vector3(1f, -0.4f, -2f)).gameObject.AddComponent<Box>();
			foreach (var wp in new[] { new Vector3(1.4f, -0.6f, -2f), new Vector3(1.8f, -0.7f, -2f) })
			{
				var w = new GameObject("BoxWaypoint");
				w.transform.position = wp;
				box.animation_waypoints.Add(w);
				box.animation_waypoint_speed.Add(0.5f);
			}

			var go = new GameObject("EntrancePortal");
			go.transform.position = new Vector3(3f, 0f, -2f);
			var ep = go.AddComponent<ApartmentEntrancePortal>();
			var sideClips = new[] { Clip("portal_left", 4), Clip("portal_left_back", 4), Clip("portal_right", 4), Clip("portal_right_back", 4) };
			ep.portal_left = Animator(Sprite(go, "PortalLeft", coll, "portal", 1f, go.transform.position + Vector3.left).gameObject, tk2dSpriteAnimation.Create("PortalLeftClips", sideClips));
			ep.portal_right = Animator(Sprite(go, "PortalRight", coll, "portal", 1f, go.transform.position + Vector3.right).gameObject, tk2dSpriteAnimation.Create("PortalRightClips", sideClips));
			ep.left_glow = Sprite(go, "LeftGlow", coll, "glow", 0f, go.transform.position);
			ep.right_glow = Sprite(go, "RightGlow", coll, "glow", 0f, go.transform.position);
			ep.left_connection = Sprite(go, "LeftConnection", coll, "glow", 0f, go.transform.position);
			ep.right_connection = Sprite(go, "RightConnection", coll, "glow", 0f, go.transform.position);
			ep.left_unlit = Sprite(go, "LeftUnlit", coll, "portal", 1f, go.transform.position);
			ep.right_unlit = Sprite(go, "RightUnlit", coll, "portal", 1f, go.transform.position);
			ep.portal_darkness = Sprite(go, "PortalDarkness", coll, "black", 0f, go.transform.position);
			ep.left_sprites.Add(Sprite(go, "LeftLit", coll, "glow", 0f, go.transform.position));
			ep.right_sprites.Add(Sprite(go, "RightLit", coll, "glow", 0f, go.transform.position));
			for (int i = 0; i < 3; i++)
				ep.sunwheel.Add(Sprite(null, "Sunwheel" + (i + 1), coll, "glow", 0f, new Vector3(3f, 1f, -2f)));
			ep.portal_ball_left = MakePortalBall(coll, "PortalBallLeft", new Vector3(2f, 1f, -2f));
			ep.portal_ball_right = MakePortalBall(coll, "PortalBallRight", new Vector3(4f, 1f, -2f));
			// Static over the portal: drifts up and fades, over and over, from the portal's opening.
			var stat = Sprite(null, "PortalStatic", coll, "glow");
			stat.transform.position = go.transform.position + Vector3.up;
			ep.static_anim.Add(stat.gameObject.AddComponent<Static>());
			ep.to_level = "a1_infront_church";
			ep.to_door = "bridge_start";
			ep.end_delay = 0.5f;

			// Portal furniture: base (hidden) and the pieces it finds by name.
			var pf = Sprite(null, "PortalChair", coll, "room", 0f, new Vector3(2f, -1.5f, -2f)).gameObject;
			foreach (var n in new[] { "Lit", "Pixel", "Blur", "Shadow" })
				Sprite(pf, n, coll, n == "Shadow" ? "black" : "glow", 0f, pf.transform.position);
			ep.portal_furniture.Add(pf.AddComponent<PortalFurniture>());

			// Portal walls: a sparkle runs along two waypoints (children) every 3-6 s.
			var walls = new GameObject("PortalWalls");
			walls.transform.position = new Vector3(4f, 1.5f, -2f);
			for (int i = 0; i < 2; i++)
				Child(walls, "WallPoint" + i).transform.position = new Vector3(4.5f + i, 1.5f, -2f);
			var pw = walls.AddComponent<PortalWalls>();
			pw.sparkle = Animator(Sprite(null, "WallSparkle", coll, "glow", 0f, walls.transform.position).gameObject, tk2dSpriteAnimation.Create("WallSparkleClips", Clip("Sparkle", 4, true)));
			pw.beat_sprites.Add(Sprite(walls, "WallBeat", coll, "glow", 0f, walls.transform.position));
		}

		/// <summary>A portal ball (PortalBall): idle sprite, lit/unlit/glow pieces and a curve for its walker.</summary>
		static PortalBall MakePortalBall(tk2dSpriteCollectionData coll, string name, Vector3 position)
		{
			var go = Sprite(null, name, coll, "crystal", 1f, position).gameObject;
			var ball = go.AddComponent<PortalBall>();
			ball.alt_gfx = Sprite(go, name + "Alt", coll, "crystal", 0f, position);
			ball.ball_off = Sprite(go, name + "Off", coll, "crystal", 0.1f, position);
			ball.ball_on = Sprite(go, name + "On", coll, "crystal", 0f, position);
			ball.ball_glow = Sprite(go, name + "Glow", coll, "glow", 0f, position);
			ball.curve = Child(go, name + "Curve").AddComponent<BezierSpline>();
			ball.curve.points = new[] { Vector3.zero, new Vector3(0.5f, 0.5f, 0f), new Vector3(1f, 0.5f, 0f), new Vector3(1.5f, 0f, 0f) };
			ball.curve_speed = 4f;
			return ball;
		}

		// ---- The ends --------------------------------------------------------------------------------

		/// <summary>
		/// a1_end: the rig on two tiles, Act1End with a black cover (opaque), a Repin figure that stands up
		/// and the two closing texts (transparent).
		/// </summary>
		static void BuildAct1End()
		{
			BuildLevelRig("a1_end", new[] { "apartment" });
			var coll = StorySprites();
			var go = new GameObject("Act1End");
			var end = go.AddComponent<Act1End>();
			end.black = Sprite(go, "Black", coll, "black", 1f, new Vector3(1.5f, -0.5f, -20f));
			var figure = new GameObject("RepinFigure");
			end.repin = Animator(figure, tk2dSpriteAnimation.Create(figure.name + "Clips", Clip("RepinFallScaredStand", 6)), coll);
			end.end_text_1 = Sprite(go, "EndText1", coll, "text", 0f, new Vector3(1.5f, 0f, -21f));
			end.end_text_2 = Sprite(go, "EndText2", coll, "text", 0f, new Vector3(1.5f, -1f, -21f));
		}

		/// <summary>"end": the end object with its black cover, an audio listener and the audio manager.</summary>
		static void BuildEnd()
		{
			var coll = StorySprites();
			var cam = new GameObject("Camera") { tag = "MainCamera" };
			cam.AddComponent<Camera>().orthographicSize = ViewHalfHeight;
			cam.AddComponent<tk2dCamera>();
			Child(cam, "AudioListener").tag = "AudioListener";
			if (GameObject.FindGameObjectWithTag("AudioManager") == null)
				Object.Instantiate(Resources.Load("MasterAudio"));
			var go = new GameObject("End");
			go.AddComponent<end>().black = Sprite(go, "Black", coll, "black", 0f, new Vector3(0f, 0f, -10f));
		}

		/// <summary>
		/// The closing apartment: Apartment (with TiltShiftHdr) turning three rooms into place, a Repin figure
		/// that stands up (event repinFallScaredStand), one other figure, two thank-you cards, the covers.
		/// </summary>
		static void BuildApartmentEnd()
		{
			var coll = StorySprites();
			var cam = new GameObject("Camera") { tag = "MainCamera" };
			cam.transform.position = new Vector3(0f, 0f, -10f);
			cam.AddComponent<Camera>().orthographicSize = ViewHalfHeight;
			cam.AddComponent<tk2dCamera>();
			Child(cam, "AudioListener").tag = "AudioListener";

			var go = new GameObject("Apartment");
			var ap = go.AddComponent<Apartment>();
			go.AddComponent<TiltShiftHdr>();
			ap.black = Sprite(go, "Black", coll, "black", 0f, new Vector3(0f, 0f, -20f));
			ap.last_black = Sprite(go, "LastBlack", coll, "black", 0f, new Vector3(0f, 0f, -30f));
			ap.apartment = Sprite(go, "Room1", coll, "room", 1f, Vector3.zero).gameObject;
			ap.apartment2 = Sprite(go, "Room2", coll, "room", 1f, Vector3.zero).gameObject;
			ap.apartment3 = Sprite(go, "Room3", coll, "room", 1f, Vector3.zero).gameObject;
			ap.apartment.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
			ap.apartment2.transform.localEulerAngles = new Vector3(0f, 0f, 60f);
			ap.apartment3.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			var figure = Child(go, "RepinFigure");
			ap.repin = Animator(figure, tk2dSpriteAnimation.Create(figure.name + "Clips", Clip("RepinFallScaredStand", 6).SetEvent(-1, "repinFallScaredStand"), Clip("RepinIdle", 4, true)), coll);
			var other = Child(go, "OtherFigure");
			ap.other_repins.Add(Animator(other, tk2dSpriteAnimation.Create(other.name + "Clips", Clip("RepinIdle", 4, true)), coll));
			other.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			for (int i = 0; i < 2; i++)
				ap.thankyou.Add(Sprite(go, "ThankYou" + (i + 1), coll, "text", 0f, new Vector3(0f, 0f, -25f)));
		}
	}
}

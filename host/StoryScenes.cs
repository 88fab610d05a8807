using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The story's scenes (issue 14): the end portal (a1_end_portal: EndSwitch → end, FakeEndPortal), the end
	/// of act one (a1_end: Act1End), the closing scene "end" (end), the closing apartment (apartment_end:
	/// Apartment), the mansion gate, the apartments (ApartmentPortal, ApartmentManager, PortalApartment; the
	/// entrance portal in a1_apartment_second), the coast's telescopes and the train station.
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
					Animator(go, StorySprites(), Clip(name, 4, true));
					return go;
				};
			}
		}

		static tk2dSpriteCollectionData StorySprites()
		{
			return tk2dSpriteCollectionData.Create("StoryData", new Vector2(1f, 1f),
				"placeholder", "black", "portal", "text", "room", "figure", "highlight", "lever", "door", "crystal", "glow");
		}

		/// <summary>A sprite of the story collection at a world position (alpha as given).</summary>
		static tk2dSprite StorySprite(GameObject parent, string name, tk2dSpriteCollectionData coll, string sprite, Vector3 position, float alpha = 1f)
		{
			var go = Marker(parent, name, position);
			var s = tk2dSprite.AddComponent(go, coll, coll.GetSpriteIdByName(sprite));
			s.color = new Color(1f, 1f, 1f, alpha);
			return s;
		}

		static tk2dSpriteAnimator Animator(GameObject go, tk2dSpriteCollectionData coll, params tk2dSpriteAnimationClip[] clips)
		{
			if (go.GetComponent<tk2dSprite>() == null) tk2dSprite.AddComponent(go, coll, 0);
			var anim = go.AddComponent<tk2dSpriteAnimator>();
			anim.Library = tk2dSpriteAnimation.Create(go.name + "Clips", clips);
			return anim;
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

		// ---- D14: the end portal ------------------------------------------------------------------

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
			var portal = StorySprite(null, "EndPortal", coll, "portal", new Vector3(3.6f, -1f, -2f)).gameObject;
			portal.tag = "endPortal";
			Animator(portal, coll,
				Clip("portalLoop", 4, true),
				Clip("EndportalSmudge", 2).SetEvent(0, "endportalSmudge"),
				Clip("EndportalFlickr", 4, true),
				Clip("EndportalOpenSpace", 4, true),
				Clip("EndPortalClose", 4).SetEvent(-1, "endportalClose"));
			portal.AddComponent<EndSwitch>();

			// The fake end portal (FakeEndPortal): a figure that looks in (its clip plays at once) and a portal
			// of its own (untagged); each finished clip starts the next: smudge, sucked in, open space, close.
			var fakeRepin = StorySprite(null, "FakeRepin", coll, "figure", new Vector3(5f, 1f, -2f)).gameObject;
			var fr = Animator(fakeRepin, coll, Clip("RepinInvestPortal", 6), Clip("RepinSuckedDimension", 6));
			fr.playAutomatically = true;
			var fakePortal = StorySprite(null, "FakePortal", coll, "portal", new Vector3(6f, 1f, -2f)).gameObject;
			var fp = Animator(fakePortal, coll, Clip("EndportalSmudge", 4), Clip("EndportalOpenSpace", 4, true), Clip("EndPortalClose", 4));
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
				var sprite = StorySprite(go, side + "Side", coll, "door", go.transform.position + new Vector3(side == "Left" ? -1f : 1f, 0f, 0f));
				var crystal = Child(sprite.gameObject, side + "Crystal");
				Animator(crystal, coll, Clip("Crystal" + side + "Fire", 6).SetEvent(-1, "crystalFull"), Clip("Crystal" + side + "Loop", 4, true));
				crystal.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
				var glow = StorySprite(go, side + "Glow", coll, "glow", sprite.transform.position, 0f);
				if (side == "Left") { mp.left_side = sprite; mp.left_glow = glow; } else { mp.right_side = sprite; mp.right_glow = glow; }
			}
			for (int i = 0; i < 3; i++)
			{
				var dark = Child(go, "Darkness" + (i + 1));
				dark.SetActive(false);
				mp.darkness.Add(dark);
			}
			mp.disable_on_full.Add(Child(go, "Roses"));
			mp.portal_fg = StorySprite(go, "PortalFg", coll, "portal", go.transform.position, 0f);

			// The lever: highlight at the cursor's start, doors either side, direction arrow, head. It stands
			// in the last darkness, so it is there only on the full portal's visit, and free from the start
			// (isDone off, as the full portal leaves it): the 80 degrees take longer than the portal's way to
			// the next level. When turned, Repin falls to "repinInDarkness".
			var spakGo = Marker(mp.darkness[2], "Spak", new Vector3(-0.5f, -0.5f, -3f));
			var spak = spakGo.AddComponent<Spak>();
			spak.isDone = false;
			spak.fall_to_tile = "repinInDarkness";
			spak.highlight_Sprite = StorySprite(spakGo, "SpakHighlight", coll, "highlight", spakGo.transform.position, 0f);
			spak.camera_to = Child(spakGo, "SpakCamera");
			spak.spak_head = Child(spakGo, "SpakHead");
			var dir = Child(spakGo, "SpakDirection");
			spak.spak_direction = Animator(dir, coll, Clip("SpakDirection", 4, true));
			spak.rose = StorySprite(null, "Rose", coll, "placeholder", new Vector3(38f, 0f, -2f), 0f);
			spak.left_door = StorySprite(null, "LeftDoor", coll, "door", new Vector3(38f, 0f, -2f));
			spak.right_door = StorySprite(null, "RightDoor", coll, "door", new Vector3(39.6f, 0f, -2f));
			spak.on_complete.Add(StorySprite(null, "DoorLight", coll, "glow", new Vector3(38.8f, 0f, -2f), 0f));
			spak.RepinFallToPos = new GameObject("RepinFallToPos");

			// The portal gate: three spinning rings.
			var gate = new GameObject("PortalGate");
			gate.transform.position = new Vector3(5f, 2f, -4f);
			var pg = gate.AddComponent<PortalGate>();
			for (int i = 0; i < 3; i++)
				pg.sprites.Add(StorySprite(gate, "Ring" + (i + 1), coll, "portal", gate.transform.position));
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
			ap.exit_fade = StorySprite(go, "ExitFade", coll, "black", new Vector3(1.5f, -0.5f, -30f), 0f);
			ap.goal_name = "portalGoal";
			ap.to_level = "a1_coast_first";
			ap.to_level_door = "start";
			// A floating chair the portal lifts (furnitureOnActivation → Furniture.moveUp).
			ap.furnitureOnActivation = true;
			StorySprite(null, "FloatingChair", coll, "room", new Vector3(3.5f, 0.5f, -2f)).gameObject.AddComponent<Furniture>().moveOnStart = false;

			// ApartmentManager on the level manager's object: tile (1,0) (callback:startApartment) shows the
			// first visit's props and floats its book, or, entered at start_second, the second visit's.
			var am = rig.Camera.AddComponent<ApartmentManager>();
			am.m_first_time.Add(new GameObject("FirstTimeProps"));
			am.m_second_time.Add(new GameObject("SecondTimeProps"));
			am.m_first_time_books.Add(MakeBook(coll, "BookFirst", new Vector3(0f, 1.8f, -2f)));
			am.m_second_time_books.Add(MakeBook(coll, "BookSecond", new Vector3(1f, 1.8f, -2f)));
			StorySprite(null, "Radio", coll, "figure", new Vector3(-1f, 0.5f, -2f)).gameObject.AddComponent<ApartmentElectronic>();

			// The aquarium (tiles "aquarium" (4,2), (5,2)): dims while the shelf half covers it; covered,
			// it locks the shelf that covered it.
			var aq = new GameObject("Aquarium").AddComponent<ApartmentAquarium>();
			aq.id = "aquarium";
			aq.light = Child(aq.gameObject, "AquariumLight").AddComponent<Light>();
			aq.light.intensity = 1f;
			aq.sprites.Add(StorySprite(aq.gameObject, "AquariumWater", coll, "glow", new Vector3(3.9f, -0.4f, -2f)));
			aq.sprites.Add(StorySprite(aq.gameObject, "AquariumFish", coll, "figure", new Vector3(3.9f, -0.4f, -2.1f)));

			// Second visit (door start_second): the ghost portal (PortalApartment). Repin's target tile
			// "portalTarget" fades its last piece in (a Fade named by the tile's message); whole, the portal
			// lifts Repin and after 10 s (+3) loads to_scene at to_scene_start.
			var paGo = StorySprite(null, "PortalApartment", coll, "portal", new Vector3(0.6f, 1.8f, -2f)).gameObject;
			var pa = paGo.AddComponent<PortalApartment>();
			var piece = StorySprite(null, "PortalPiece", coll, "portal", new Vector3(1.2f, 1.8f, -2f), 0f);
			piece.gameObject.AddComponent<Fade>().name = "portalPiece";
			pa.portals.Add(piece);
			pa.full_portal = StorySprite(paGo, "FullPortal", coll, "glow", paGo.transform.position, 0f);
			for (int i = 0; i < 2; i++)
				pa.ghosts.Add(Animator(StorySprite(paGo, "Ghost" + (i + 1), coll, "figure", paGo.transform.position).gameObject, coll, Clip("Ghost", 4, true)).gameObject);
			pa.portal_tile_name = "portalTarget";
			pa.to_scene = "a1_infront_church";
			pa.to_scene_start = "bridge_start";

			// The book shelf (D13): selected at the cursor's start, slides along its row (2,2) one tile a step.
			var shelfGo = new GameObject("BookShelf");
			shelfGo.transform.position = new Vector3(-0.5f, -0.5f, -2f);
			tk2dSprite.AddComponent(shelfGo, coll, coll.GetSpriteIdByName("room"));
			var shelf = shelfGo.AddComponent<BookShelf>();
			shelf.start_tile = "shelfStart";
			shelf.highlight_sprite = StorySprite(shelfGo, "ShelfHighlight", coll, "highlight", shelfGo.transform.position, 0f);
			shelf.highlight_goldbars = StorySprite(shelfGo, "ShelfGoldbars", coll, "highlight", shelfGo.transform.position, 0f);
			shelf.up_dir = Animator(Child(shelfGo, "ShelfUp"), coll, Clip("Arrow", 4, true));
			shelf.down_dir = Animator(Child(shelfGo, "ShelfDown"), coll, Clip("Arrow", 4, true));
		}

		/// <summary>A floating book (Book) with a shadow sprite below it.</summary>
		static Book MakeBook(tk2dSpriteCollectionData coll, string name, Vector3 position)
		{
			var go = StorySprite(null, name, coll, "text", position).gameObject;
			StorySprite(go, name + "Shadow", coll, "black", position + new Vector3(0f, -0.3f, 0.1f));
			return go.AddComponent<Book>();
		}

		/// <summary>
		/// a1_coast_first: the telescope on tile 2 (message "telescope"): black cover, the look-out view
		/// (pavilion sprite with a child, one parallax layer, the telescope frame, side fog), its bounds around
		/// the camera.
		/// </summary>
		static void BuildCoastFirst()
		{
			var rig = BuildLevelRig("a1_coast_first", new[] { "coast_bgm" });
			var coll = StorySprites();
			var go = new GameObject("Telescope");
			var t = go.AddComponent<Telescope>();
			t.black = StorySprite(go, "TelescopeBlack", coll, "black", new Vector3(1.5f, -0.5f, -40f), 0f);
			t.pavilion_sprite = StorySprite(null, "LookoutView", coll, "room", new Vector3(1.5f, -0.5f, -35f), 0f);
			StorySprite(t.pavilion_sprite.gameObject, "LookoutDetail", coll, "figure", new Vector3(1.5f, -0.5f, -35.5f), 0f);
			t.parallax_sprites.Add(StorySprite(go, "LookoutLayer", coll, "room", new Vector3(1.5f, -0.5f, -36f), 0f));
			t.telescope = StorySprite(go, "TelescopeFrame", coll, "portal", new Vector3(1.5f, -0.5f, -38f), 0f).gameObject;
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

			// D13 props on the cursor's way right: a wind tree (hit by the cursor's foot) and a flower
			// (opens while the cursor is inside its circle, closes with the "Reverse" clip).
			var tree = StorySprite(null, "WindTree", coll, "figure", new Vector3(0.5f, -0.5f, -2f));
			tree.gameObject.AddComponent<WindTree>().hasPhysics = true;
			var flowerGo = StorySprite(null, "Flower", coll, "figure", new Vector3(2.5f, -0.5f, -2f)).gameObject;
			Animator(flowerGo, coll, Clip("FlowerOpen", 6), Clip("FlowerOpenReverse", 6));
			flowerGo.AddComponent<CircleCollider2D>().radius = 0.5f;
			flowerGo.AddComponent<Flower>();

			// Entered at "start_beam" (by a1_infront_church's "mansionGoal", the bridge's way on): on the target
			// tile (callback:startBeam) Repin looks on and 2 s later the beam starts (MovingTelescope.startBeam);
			// then the lever (highlight at the cursor's start)
			// takes Activate and Right, turning the telescope so its aim passes the two door segments; the
			// last opens the door (2 s) and makes "mansion_goal" a goal to a1_mansion_entrance.
			var pivot = new Vector3(-4f, 1f, -2f);
			var mtGo = new GameObject("MovingTelescope");
			mtGo.transform.position = pivot;
			var mt = mtGo.AddComponent<MovingTelescope>();
			mt.aim = Child(mtGo, "Aim");
			mt.aim.transform.localPosition = new Vector3(5f, 0f, 0f);
			mt.spak = StorySprite(null, "BeamLever", coll, "lever", new Vector3(-0.5f, -0.5f, -3f));
			mt.spak_highlight = StorySprite(mt.spak.gameObject, "BeamLeverHighlight", coll, "highlight", mt.spak.transform.position, 0f);
			mt.spak_glow = StorySprite(mt.spak.gameObject, "BeamLeverGlow", coll, "glow", mt.spak.transform.position, 0f);
			mt.spak_on = StorySprite(mt.spak.gameObject, "BeamLeverOn", coll, "lever", mt.spak.transform.position, 0f);
			mt.spak_on_glow = StorySprite(mt.spak.gameObject, "BeamLeverOnGlow", coll, "glow", mt.spak.transform.position, 0f);
			mt.spak_direction = Animator(Child(mt.spak.gameObject, "BeamLeverDirection"), coll, Clip("SpakDirection", 4, true));
			mt.spak_head = Child(mt.spak.gameObject, "BeamLeverHead");
			mt.camera_to = Child(mtGo, "BeamCamera");
			mt.beam_sprites.Add(StorySprite(mtGo, "Beam", coll, "glow", pivot, 0f));
			mt.door_full_highlight = StorySprite(null, "BeamDoorFull", coll, "highlight", new Vector3(1f, 1.5f, -2f), 0f);
			mt.door_bg = StorySprite(null, "BeamDoorBack", coll, "door", new Vector3(1f, 1.5f, -1.9f));
			mt.door_fg = StorySprite(null, "BeamDoorFront", coll, "door", new Vector3(1f, 1.5f, -2.1f));
			foreach (float deg in new[] { 4f, 8f })
			{
				float r = deg * Mathf.Deg2Rad;
				var seg = StorySprite(null, "BeamDoorSegment" + deg, coll, "highlight", pivot + new Vector3(5f * Mathf.Cos(r), 5f * Mathf.Sin(r), 0f), 0f);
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
			var rig = BuildLevelRig("a1_train_station", new[] { "train_station_bgm" });
			var coll = StorySprites();
			var go = StorySprite(null, "Train", coll, "room", new Vector3(1.2f, -0.6f, -2f)).gameObject;
			go.AddComponent<CircleCollider2D>().radius = 0.6f;
			var train = go.AddComponent<Train>();
			train.interactive_point = Child(go, "TrainPoint");
			train.interactive_point.transform.position = new Vector3(-0.5f, -0.5f, -2f);
			train.highlight_sprite = StorySprite(go, "TrainHighlight", coll, "highlight", go.transform.position, 0f);
			train.highlight = StorySprite(go, "TrainSelected", coll, "highlight", go.transform.position, 0f);

			// A broken cart (Train.broken, BrokenTrain) on its own track tile: no highlight, never driven.
			var brokenGo = StorySprite(null, "BrokenCart", coll, "room", new Vector3(3f, -1.5f, -2f)).gameObject;
			var broken = brokenGo.AddComponent<Train>();
			broken.broken = true;
			broken.start_tile_name = "brokenStart";
			brokenGo.AddComponent<BrokenTrain>();

			// D13: a wind tree by the track; the moving cart's circle knocks it down (WindTree.setDown) and
			// it rises again behind the cart.
			StorySprite(null, "TrackTree", coll, "figure", new Vector3(2.5f, -0.2f, -2f)).gameObject.AddComponent<WindTree>().hasPhysics = true;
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

			var box = StorySprite(null, "Box", coll, "room", new Vector3(1f, -0.4f, -2f)).gameObject.AddComponent<Box>();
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
			ep.portal_left = Animator(StorySprite(go, "PortalLeft", coll, "portal", go.transform.position + Vector3.left).gameObject, coll, sideClips);
			ep.portal_right = Animator(StorySprite(go, "PortalRight", coll, "portal", go.transform.position + Vector3.right).gameObject, coll, sideClips);
			ep.left_glow = StorySprite(go, "LeftGlow", coll, "glow", go.transform.position, 0f);
			ep.right_glow = StorySprite(go, "RightGlow", coll, "glow", go.transform.position, 0f);
			ep.left_connection = StorySprite(go, "LeftConnection", coll, "glow", go.transform.position, 0f);
			ep.right_connection = StorySprite(go, "RightConnection", coll, "glow", go.transform.position, 0f);
			ep.left_unlit = StorySprite(go, "LeftUnlit", coll, "portal", go.transform.position);
			ep.right_unlit = StorySprite(go, "RightUnlit", coll, "portal", go.transform.position);
			ep.portal_darkness = StorySprite(go, "PortalDarkness", coll, "black", go.transform.position, 0f);
			ep.left_sprites.Add(StorySprite(go, "LeftLit", coll, "glow", go.transform.position, 0f));
			ep.right_sprites.Add(StorySprite(go, "RightLit", coll, "glow", go.transform.position, 0f));
			for (int i = 0; i < 3; i++)
				ep.sunwheel.Add(StorySprite(null, "Sunwheel" + (i + 1), coll, "glow", new Vector3(3f, 1f, -2f), 0f));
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
			var pf = StorySprite(null, "PortalChair", coll, "room", new Vector3(2f, -1.5f, -2f), 0f).gameObject;
			foreach (var n in new[] { "Lit", "Pixel", "Blur", "Shadow" })
				StorySprite(pf, n, coll, n == "Shadow" ? "black" : "glow", pf.transform.position, 0f);
			ep.portal_furniture.Add(pf.AddComponent<PortalFurniture>());

			// Portal walls: a sparkle runs along two waypoints (children) every 3-6 s.
			var walls = new GameObject("PortalWalls");
			walls.transform.position = new Vector3(4f, 1.5f, -2f);
			for (int i = 0; i < 2; i++)
				Child(walls, "WallPoint" + i).transform.position = new Vector3(4.5f + i, 1.5f, -2f);
			var pw = walls.AddComponent<PortalWalls>();
			pw.sparkle = Animator(StorySprite(null, "WallSparkle", coll, "glow", walls.transform.position, 0f).gameObject, coll, Clip("Sparkle", 4, true));
			pw.beat_sprites.Add(StorySprite(walls, "WallBeat", coll, "glow", walls.transform.position, 0f));
		}

		/// <summary>A portal ball (PortalBall): idle sprite, lit/unlit/glow pieces and a curve for its walker.</summary>
		static PortalBall MakePortalBall(tk2dSpriteCollectionData coll, string name, Vector3 position)
		{
			var go = StorySprite(null, name, coll, "crystal", position).gameObject;
			var ball = go.AddComponent<PortalBall>();
			ball.alt_gfx = StorySprite(go, name + "Alt", coll, "crystal", position, 0f);
			ball.ball_off = StorySprite(go, name + "Off", coll, "crystal", position, 0.1f);
			ball.ball_on = StorySprite(go, name + "On", coll, "crystal", position, 0f);
			ball.ball_glow = StorySprite(go, name + "Glow", coll, "glow", position, 0f);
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
			var rig = BuildLevelRig("a1_end", new[] { "apartment" });
			var coll = StorySprites();
			var go = new GameObject("Act1End");
			var end = go.AddComponent<Act1End>();
			end.black = StorySprite(go, "Black", coll, "black", new Vector3(1.5f, -0.5f, -20f));
			var figure = new GameObject("RepinFigure");
			end.repin = Animator(figure, coll, Clip("RepinFallScaredStand", 6));
			end.end_text_1 = StorySprite(go, "EndText1", coll, "text", new Vector3(1.5f, 0f, -21f), 0f);
			end.end_text_2 = StorySprite(go, "EndText2", coll, "text", new Vector3(1.5f, -1f, -21f), 0f);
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
			go.AddComponent<end>().black = StorySprite(go, "Black", coll, "black", new Vector3(0f, 0f, -10f), 0f);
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
			ap.black = StorySprite(go, "Black", coll, "black", new Vector3(0f, 0f, -20f), 0f);
			ap.last_black = StorySprite(go, "LastBlack", coll, "black", new Vector3(0f, 0f, -30f), 0f);
			ap.apartment = StorySprite(go, "Room1", coll, "room", Vector3.zero).gameObject;
			ap.apartment2 = StorySprite(go, "Room2", coll, "room", Vector3.zero).gameObject;
			ap.apartment3 = StorySprite(go, "Room3", coll, "room", Vector3.zero).gameObject;
			ap.apartment.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
			ap.apartment2.transform.localEulerAngles = new Vector3(0f, 0f, 60f);
			ap.apartment3.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			var figure = Child(go, "RepinFigure");
			ap.repin = Animator(figure, coll, Clip("RepinFallScaredStand", 6).SetEvent(-1, "repinFallScaredStand"), Clip("RepinIdle", 4, true));
			var other = Child(go, "OtherFigure");
			ap.other_repins.Add(Animator(other, coll, Clip("RepinIdle", 4, true)));
			other.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			for (int i = 0; i < 2; i++)
				ap.thankyou.Add(StorySprite(go, "ThankYou" + (i + 1), coll, "text", new Vector3(0f, 0f, -25f), 0f));
		}
	}
}

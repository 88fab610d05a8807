using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>The story's objects and ends (a1_end, end, the closing apartment).</summary>
	public sealed class StoryTests : GameTest
	{
		static Tile RepinTile { get { return Repin.inst.onTile; } }

		[Fact]
		public void TheTelescopeViewOpens_TheStickPansIt_ActivateClosesItAndRepinWalksOn()
		{
			var p = new Play("a1_coast_first").Do("seconds 4");
			var t = UnityEngine.Object.FindObjectOfType<Telescope>();
			Assert.True(t.isActivated);                                  // Repin reached the telescope tile
			Assert.Equal(1f, t.pavilion_sprite.color.a);
			float x0 = t.pavilion_sprite.transform.position.x;
			p.Do("stick -1 0", "seconds 0.5", "stick 0 0");
			Assert.True(t.pavilion_sprite.transform.position.x > x0 + 0.5f);  // panned the other way, 2 units a second
			p.Do("tap Space", "seconds 3");
			Assert.False(t.isActivated);
			Assert.Equal(0f, t.pavilion_sprite.color.a);
			Assert.True(LevelManager.instance.getCurrentLevel().tileFromName("telescopeLink").tile_data.goal);
			p.Do("seconds 4");
			Assert.Equal("telescopeLink", RepinTile.tile_data.name);        // walked on past the sub-goal
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheMansionGatesLastState_ItsPortalUpgradesTheCursorAndLeadsOn_TheLeverOpensTheDoorsMeanwhile()
		{
			Save.SetString("door", "start");                                 // the first visit: no lever
			new Play("a1_mansion_entrance").Do("frames 2");
			Assert.False(Go("Spak").activeInHierarchy);

			// Back from a1_mansion_left, by the left door: the state drops to the last one (1).
			menuScript.startedThroughMenu = true;
			Save.SetString("door", "startLeft");
			Save.SetInt("gateState", 2);
			var p = new Play("a1_mansion_entrance").Do("frames 2");
			var mp = UnityEngine.Object.FindObjectOfType<MansionPortal>();
			Assert.Equal(1, mp.gateState);
			Assert.All(mp.darkness, d => Assert.True(d.activeSelf));
			var spak = UnityEngine.Object.FindObjectOfType<Spak>();
			var left = Go("LeftDoor").transform;
			float x0 = left.position.x;
			p.Do("tap Space", "press RightArrow", "seconds 3");
			Assert.True(left.position.x < x0);                             // the doors part as the lever turns
			Until(p, "Sound: play BoxLightFire");                          // tile 3: callback mansionGate:right
			Assert.Equal(1, Save.GetInt("gateState"));
			Assert.Equal(1, Save.GetInt("mansionGateright"));
			Assert.True(p.Logged("Saving data, next level a1_end"));
			Assert.True(p.Logged("Saving gate state: 1"));
			Until(p, "Sound: play CursorCreation", 12f);                   // the gate's particles gathered
			Assert.True(p.Logged("Sound: play thunder"));                    // the cursor upgrade's thunder
			Until(p, "Sound: fade furniture_drag");                        // the sides moved apart
			Until(p, "Sound: play pavilion_black_drop", 25f);
			p.Do("release RightArrow", "seconds 4");
			Assert.True(spak.isDone);
			Assert.Equal(36.15f, left.position.x, 2);
			Assert.Equal(41.51f, Go("RightDoor").transform.position.x, 2);
			Assert.Equal(-112f, spak.transform.eulerAngles.z - 360f, 1);
			Assert.Equal("repinInDarkness", RepinTile.tile_data.name);     // Repin fell into the darkness
			Until(p, "Loaded scene: a1_apartment", 10f);                   // and the portal still leads on
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheApartmentPortalOpensWhenTheRoomLightDies_RepinOnItsTileLeavesForToLevel()
		{
			var p = new Play("a1_apartment_first").Do("seconds 3");
			Assert.Equal("portalGoal", RepinTile.tile_data.name);
			var portal = UnityEngine.Object.FindObjectOfType<ApartmentPortal>();
			Assert.False(portal.isStarting);
			p.Do("stick 1 0", "seconds 0.5", "stick 0 0", "frames 2");  // the cursor sweeps over both lamps
			Assert.Equal(0f, portal.main_light.intensity);                 // all lamps overloaded: the fuse blew
			Assert.True(portal.isStarting);
			float chairY = Go("FloatingChair").transform.position.y;
			p.Do("seconds 1.3");
			Assert.True(Go("FloatingChair").transform.position.y > chairY + 0.2f);  // the portal lifts the furniture
			Until(p, "Loaded scene: a1_coast_first", 10f);
			Assert.Equal("start", Save.GetString("door"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheEndPortalTakesRepin_EndSwitchLoadsEnd_ThereActivateFadesTheMusicAndEscapeQuits()
		{
			var p = new Play("a1_end_portal").Do("frames 2");
			Assert.True(p.Logged("Sound: play end_music"));               // keyed on the level's name
			Until(p, "Loaded scene: end", 10f);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<end>());
			p.Do("tap Space", "seconds 1.5");
			Assert.True(p.Logged("Sound: fade end_music to 0 over 1s"));
			Assert.True(p.Logged("Sound: stop end_music"));
			p.Do("tap Escape");
			Assert.True(Engine.QuitRequested);
			Assert.True(NoException(p));
		}

		[Fact]
		public void Ends_Act1EndFadesOutShowsTheTextsAndReturnsToTheMainMenu()
		{
			var p = new Play("a1_end").Do("seconds 4");
			var end = UnityEngine.Object.FindObjectOfType<Act1End>();
			Assert.Equal(0f, end.black.color.a, 2);                      // faded in from black
			Assert.True(p.Logged("Achievement ACHIEVEMENT_ID_END"));
			Assert.Equal(3, Save.GetInt("gateState"));
			p.Do("seconds 7");
			Assert.Equal(1f, end.black.color.a, 2);                      // black again, the first text up
			Assert.Equal(1f, end.end_text_1.color.a, 2);
			Until(p, "Loaded scene: main_menu", 15f);
			Assert.True(p.Logged("Sound: fade apartment to 0 over 2s"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void Ends_TheClosingApartmentClearsTheSave_TurnsTheRooms_ThanksAndReturnsToTheMainMenu()
		{
			Save.doSave("a1_end");
			var p = new Play("apartment_end").Do("frames 2");
			Assert.False(Save.HasKey("pavilion_save"));
			p.Do("seconds 10.5");
			Assert.Equal(0f, Go("Room3").transform.localEulerAngles.z, 1);
			Assert.True(Go("RepinFigure").transform.localScale.x < 0f);   // stood up and turned
			Until(p, "Loaded scene: main_menu", 20f);
			Assert.True(p.Logged("Sound: stop playlists"));                // toMenu let the audio go
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheBookShelfSlidesOneTileAStep_FreeingAndCoveringTiles()
		{
			var p = new Play("a1_apartment_first").Do("frames 30");
			var shelf = UnityEngine.Object.FindObjectOfType<BookShelf>();
			var level = LevelManager.instance.getCurrentLevel();
			Assert.True(level.tileFromIndex(1, 2).DISABLED && level.tileFromIndex(3, 2).DISABLED);
			p.Do("tap Space");
			Assert.True(shelf.selected);
			p.Do("stick 0 -1", "frames 3", "stick 0 0", "seconds 1");       // down-right on screen: +x
			Assert.Equal(3f, shelf.current_tile.tile_data.tile_index.x);
			Assert.False(level.tileFromIndex(1, 2).DISABLED);
			Assert.True(level.tileFromIndex(4, 2).DISABLED);
			var aquarium = UnityEngine.Object.FindObjectOfType<ApartmentAquarium>();
			Assert.InRange(aquarium.sprites[0].color.a, 0.45f, 0.55f);             // half the aquarium covered: dimmed
			p.Do("stick 0 -1", "frames 3", "stick 0 0", "seconds 1");               // covering all of it
			Assert.Equal(4f, shelf.current_tile.tile_data.tile_index.x);
			Assert.False(shelf.canMove);                                            // the aquarium locked the shelf
			Assert.True(Math.Abs(aquarium.sprites[0].color.a - 0.5f) > 0.3f);      // covered: its sprites toggled from the dim look
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheCursorHitsTheWindTreeAndOpensTheFlowerWhileInside()
		{
			var p = new Play("a1_coast_first").Do("frames 30");
			var tree = Go("WindTree").transform;
			var flower = UnityEngine.Object.FindObjectOfType<Flower>();
			p.Do("stick 1 0", "frames 8", "stick 0 0", "seconds 0.3");      // over the tree
			float z = tree.localEulerAngles.z;
			Assert.True(Math.Abs(z > 180f ? z - 360f : z) > 20f, "tree at " + z);
			Assert.False(flower.open);
			p.Do("stick 1 0", "frames 12", "stick 0 0");                    // into the flower's circle
			Assert.True(flower.open);
			p.Do("stick 1 0", "frames 10", "stick 0 0");                    // and out again
			Assert.False(flower.open);
			Assert.Equal("FlowerOpenReverse", flower.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Assert.True(NoException(p));
		}

		[Fact]
		public void RepinBoardsTheCart_TheArrowsDriveItTileByTile_HeGetsOffWhereItStopsAndWalksOnToTheGoal()
		{
			menuScript.startedThroughMenu = true;	// as the menu leaves it: input mode 1
			Save.SetInt("input_mode", 1);
			var p = new Play("a1_train_station").Do("seconds 4");
			var train = Go("Train").GetComponent<Train>();
			var broken = Go("BrokenCart").GetComponent<Train>();
			var tree = Go("TrackTree").transform;
			Assert.Same(train.transform, Repin.inst.repin_walk.transform.parent);   // boarded on the "train" tile
			p.Do("tap Space");
			Assert.Same(train, Train.current);
			Assert.True(p.Logged("Sound: play train start") && p.Logged("Sound: play train running loop"));
			p.Do("press UpArrow");
			bool treeDown = false;
			for (int i = 0; i < 240 && Repin.inst.repin_walk.transform.parent != null; i++)
			{
				p.Do("frames 1");
				treeDown |= Math.Abs(tree.eulerAngles.z - 270f) < 0.5f;
			}
			p.Do("release UpArrow");
			Assert.True(treeDown);                                                  // the cart knocked the wind tree down
			Assert.Equal(3f, train.current_tile.tile_data.tile_index.y);          // (2,0) to the track's end (2,3)
			Assert.True(train.locked);                                             // got off there
			Assert.Equal(new Vector2(2f, 3f), Repin.inst.onTile.tile_data.tile_index);
			Assert.Equal("base_layer", Repin.inst.onTile.tile_data.layer);
			Assert.Equal(new Vector2(3f, -1.5f), (Vector2)broken.transform.position); // the broken cart: never driven, no highlight
			Assert.Null(broken.GetComponent<HighlightInterface>());
			p.Do("seconds 0.6");
			Assert.Equal(0f, tree.eulerAngles.z, 1);                                // the tree rose behind the cart
			Assert.True(NoException(p));
			Until(p, "Loaded scene: a1_underground", 8f);                          // walked on to the goal
			Assert.Equal("start", Save.GetString("door"));
		}

		[Fact]
		public void StoppedAfterOneTile_RepinGetsOffThereAndWalksOnToTheGoal()
		{
			var p = new Play("a1_train_station").Do("seconds 4", "tap Space", "press UpArrow", "frames 30", "release UpArrow", "seconds 1");
			Assert.Equal(1f, Go("Train").GetComponent<Train>().current_tile.tile_data.tile_index.y);
			Assert.Null(Repin.inst.repin_walk.transform.parent);                    // got off at (2,1)
			Until(p, "Loaded scene: a1_underground", 8f);
		}

		[Fact]
		public void InGamepadModeTheCartRunsOnByItself()
		{
			menuScript.startedThroughMenu = true;
			Save.SetInt("input_mode", PavilionInput.InputMode.Gamepad);
			// Activate is held to drive; one push sets the cart running to the track's end.
			var p = new Play("a1_train_station").Do("seconds 4", "press Space", "frames 5", "press UpArrow", "frames 30", "release UpArrow");
			var train = Go("Train").GetComponent<Train>();
			Until(p, () => Repin.inst.repin_walk.transform.parent == null, 5f);
			Assert.Equal(3f, train.current_tile.tile_data.tile_index.y);
		}

		[Fact]
		public void Apartment_StartApartmentShowsTheVisitsProps_FirstTime_AndFloatsItsBook()
		{
			var p = new Play("a1_apartment_first").Do("frames 2");
			Assert.NotNull(Go("Radio").GetComponent<HighlightableObject>());      // ApartmentElectronic
			var book = Go("BookFirst").transform;
			float y = book.position.y;
			p.Do("seconds 3");                                                      // passed tile (1,0): callback:startApartment
			Assert.True(Go("FirstTimeProps").activeSelf);
			Assert.False(Go("SecondTimeProps").activeSelf);
			Assert.True(book.position.y > y + 0.3f);
			Assert.Equal(1.8f, Go("BookSecond").transform.position.y, 2);
			Assert.True(NoException(p));
		}

		[Fact]
		public void SecondVisit_TheGhostPortalWholeLiftsRepinAndLeadsToToScene()
		{
			menuScript.startedThroughMenu = true;
			Save.SetString("door", "start_second");
			var p = new Play("a1_apartment_first").Do("seconds 2");
			Assert.False(Go("FirstTimeProps").activeSelf);                        // second visit's props
			Assert.True(Go("SecondTimeProps").activeSelf);
			Until(p, "Sound: play apartment_portal_start", 3f);                    // its last piece faded in on tile (2,5)
			var portal = UnityEngine.Object.FindObjectOfType<PortalApartment>();
			Assert.True(portal.started);
			Assert.True(Repin.inst.repin_walk.dontUpdate);
			Until(p, "Loaded scene: a1_infront_church", 20f);
			Assert.Equal("bridge_start", Save.GetString("door"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void RepinPushesTheBoxAlongItsWaypoints()
		{
			var p = new Play("a1_apartment_second").Do("seconds 2");
			Assert.True(p.Logged("Sound: play box_push"));
			Assert.Equal(new Vector2(1.8f, -0.7f), (Vector2)UnityEngine.Object.FindObjectOfType<Box>().transform.position);
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheEntrancePortal_BothSidesLit_OpensAndTakesRepinToTheNextLevel()
		{
			var p = new Play("a1_apartment_second");
			var furniture = UnityEngine.Object.FindObjectOfType<PortalFurniture>();
			var sparkle = Go("WallSparkle").transform;
			Until(p, () => sparkle.position.x > 4.1f, 7f, "the portal walls' sparkle runs (after 3-6 s)");
			Until(p, "Sound: play portal_ball", 5f);                                // right side lit (setStuckTo): the left ball bobs
			Until(p, "Sound: play ElectricityLoop", 5f);
			p.Do("seconds 3");                                                      // left side lit too (Repin on repinPortal)
			Assert.True(furniture.lit.color.a > 0.5f);                             // full furniture level
			Until(p, "Sound: fade ElectricityLoop to 0 over 0.5s", 10f);           // opened; Repin on "portal"
			Assert.Equal("portal", Repin.inst.onTile.tile_data.name);
			Assert.True(NoException(p));
			Until(p, "Loaded scene: a1_infront_church", 10f);
			Assert.Equal("bridge_start", Save.GetString("door"));
		}

		[Fact]
		public void FromTheBridge_TheMovingTelescopesLeverTurnsItsAimOverTheDoor_RepinWalksOnIntoTheMansion()
		{
			// The arrows move the cursor (onto the lever) and push the lever.
			menuScript.startedThroughMenu = true;
			Save.SetInt("input_mode", 1);
			LevelManager.firstTime = false;	// a later level of the session keeps the door
			Save.SetString("door", "bridge_start");
			var p = new Play("a1_infront_church");
			Until(p, "Sound: play beam_loop", 6f);                                 // callback:startBeam, 2 s after the beam tile
			p.Do("press RightArrow", "frames 2", "release RightArrow", "seconds 0.5", "tap Space", "press RightArrow");
			Until(p, "Sound: play beam_activate", 15f);                            // the aim reached the last door segment
			p.Do("release RightArrow", "seconds 4");
			Assert.True(UnityEngine.Object.FindObjectOfType<MovingTelescope>().transform.eulerAngles.z > 6f);
			Assert.Equal(0f, Go("BeamDoorFront").GetComponent<tk2dSprite>().color.a, 2);
			var goal = LevelManager.instance.getCurrentLevel().tileFromName("mansion_goal");
			Assert.True(goal.tile_data.goal);
			Assert.Equal("a1_mansion_entrance", goal.tile_data.link);
			Assert.True(p.Logged("Achievement ACHIEVEMENT_ID_BEAM"));
			Until(p, "Loaded scene: a1_mansion_entrance", 20f);               // idle, Repin finds the new goal past the door's bridge tile
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheFakeEndPortal_SmudgesPullsTheFigureInAndCloses()
		{
			var p = new Play("a1_end_portal").Do("seconds 2");
			var repin = Go("FakeRepin");
			Assert.Equal(new Vector2(-5f, 3f), (Vector2)repin.transform.position);   // pulled into the dimension (-10, +2)
			Assert.Equal(0f, repin.GetComponent<tk2dSprite>().color.a);
			Assert.Equal("EndPortalClose", Go("FakePortal").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Assert.True(NoException(p));
		}
	}
}

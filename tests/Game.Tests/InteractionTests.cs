using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Bells, lamps, blocks, switches and gates, tile scripting, shrines,
	/// played in the interaction level scenes from their start on host commands.
	/// </summary>
	public class InteractionTests : GameTest
	{
		static Level Level => LevelManager.instance.getCurrentLevel();
		static Tile TileAt(int x, int y, string layer = "layer0") => Level.tileFromIndex(x, y, layer);
		static bool RepinOn(int x, int y) => Level.getRepinTile().xIndex() == x && Level.getRepinTile().yIndex() == y;

		// The cursor moves 2 units right in 14 frames of full stick.
		static readonly string[] CursorRight2 = { "stick 1 0", "frames 14", "stick 0 0", "frames 2" };

		[Fact]
		public void BellCallsRepinAroundTheShadow_CoveredBellDoesNothing()
		{
			var p = new Play("a1_bell_room_first").Do("frames 120");
			Assert.True(RepinOn(0, 0));
			p.Do("tap Return", "frames 400");
			Assert.True(p.Logged("Sound: play bell"));
			Assert.True(p.Logged("Walk to bell"));
			// Lamp A is off: its shadow closes tile (4,0), so he went round by row 1 to "bellTarget".
			Assert.True(TileAt(4, 0).DISABLED);
			Assert.True(RepinOn(7, 0));

			// Bell2 lies under the unlit lamp A: Activate there rings nothing.
			int bells = p.Log.Count(l => l == "Sound: play bell");
			p.Do(CursorRight2).Do(CursorRight2).Do("tap Return", "frames 30");
			Assert.Equal(bells, p.Log.Count(l => l == "Sound: play bell"));
			Assert.DoesNotContain(p.Log, l => l.Contains("Exception"));
		}

		[Fact]
		public void LampSwitchesItsShadow_LampsSharingAnIdExcludeEachOther()
		{
			var p = new Play("a1_bell_room_first").Do("frames 120").Do(CursorRight2);
			Assert.True(TileAt(4, 0).DISABLED);
			Assert.False(TileAt(6, 0).DISABLED);

			// Lamp A on: its tile opens; lamp B (same id "pair") goes off and closes its tile.
			p.Do("tap Return", "frames 10");
			Assert.True(p.Logged("Sound: play r_light_on"));
			Assert.False(TileAt(4, 0).DISABLED);
			Assert.True(TileAt(6, 0).DISABLED);
			Assert.True(TileAt(6, 0).disabledByLamp.id == "pair");

			// And off again.
			p.Do("frames 30", "tap Return", "frames 10");
			Assert.True(p.Logged("Sound: play r_light_off"));
			Assert.True(TileAt(4, 0).DISABLED);
			Assert.DoesNotContain(p.Log, l => l.Contains("Exception"));
		}

		[Fact]
		public void BellPointGlowsWhileRepinIsCalledThere()
		{
			var p = new Play("a1_bell_room_first").Do("frames 120", "tap Return", "frames 70");
			Assert.Equal(1f, Alpha("BellPointGlow"));
			p.Do("frames 400");
			Assert.True(RepinOn(7, 0));
			Assert.Equal(0f, Alpha("BellPointGlow"));
		}

		[Fact]
		public void TheBellUnderTheLampRunsItsCallbackWhenRung()
		{
			var p = new Play("a1_bell_room_first").Do("frames 120").Do(CursorRight2).Do("tap Return", "frames 30").Do(CursorRight2).Do("tap Return", "frames 10");
			Assert.True(p.Logged("Sound: play bell"));
			Assert.True(p.Logged("Social: achievement ACHIEVEMENT_ID_SECRET_BELL"));
		}

		[Fact]
		public void LampLightLetsRepinReachTheBellDoorsTile_TheDoorOpensAndItsBellCallsHim()
		{
			var p = new Play("a1_bell_room_first").Do("frames 120").Do(CursorRight2);
			var bell = Go("BellDoor").GetComponent<Bell>();
			Assert.False(bell.canUse());
			// Lamp A lit opens (4,0): Repin walks on to the door's tile (4,-1).
			p.Do("tap Return");
			Until(p, "Sound: play door", 20f);
			Assert.True(RepinOn(4, -1));
			Assert.True(Go("BellDoor").GetComponent<BellDoor>().isOpen);
			p.Do("frames 120");
			Assert.Equal(0f, Alpha("BellDoorLeft"));
			Assert.True(bell.canUse());
			p.Do("stick 0 -1", "frames 19", "stick 0 0", "frames 2", "tap Return", "frames 400");
			Assert.True(p.Logged("Sound: play bell"));
			Assert.True(RepinOn(7, 0));
			Assert.Single(p.Log, l => l == "Sound: play door");
		}

		[Fact]
		public void LampSpriteShowsWhileItsLampIsLit()
		{
			var p = new Play("a1_bell_room_first").Do("frames 120").Do(CursorRight2);
			Assert.Equal(0f, Alpha("LampAGlow"));
			p.Do("tap Return", "frames 2");
			Assert.Equal(1f, Alpha("LampAGlow"));
			p.Do("frames 30", "tap Return", "frames 2");
			Assert.Equal(0f, Alpha("LampAGlow"));
		}

		[Fact]
		public void ThingsLeftAfterOneIsDestroyedStillHighlight()
		{
			var p = new Play("a1_bell_room_first").Do("frames 120");
			var lampLight = LevelManager.instance.m_interact_highlight_list[1].Key.GetComponent<HighlightInterface>();
			Object.Destroy(Go("Bell1"));	// registered before lamp A
			p.Do(CursorRight2);
			Assert.True(lampLight.isHighlighted);
		}

		[Fact]
		public void BellSwitchOnCallsRepin_OffAgainHeGoesHisWay()
		{
			var p = new Play("a1_heal_shrine").Do("frames 20", "stick 0 -1", "frames 19", "stick 0 0", "frames 2", "tap Return", "frames 20");
			Assert.Equal(1f, Alpha("BellSwitchLight"));
			Assert.Equal("switchTarget", Repin.inst.target.tile_data.name);
			p.Do("tap Return", "frames 2");
			Assert.Equal(0f, Alpha("BellSwitchLight"));
			Assert.Equal("Center", Level.m_current_path.Last().owner.tile_data.name);
			for (int i = 0; i < 600 && !p.Logged("Open gate gate1"); i++) { p.Do("frames 1"); Assert.False(RepinOn(0, 1)); }
			Assert.True(p.Logged("Open gate gate1"));
		}

		[Fact]
		public void PortalLampSwitchedOpensItsStopper_OnATargetItShowsTheBlackPortal_ThenTheSecondBackground()
		{
			var p = new Play("a1_under_church_portal").Do("frames 1");
			Assert.True(Level.tileFromName("portalStopper").DISABLED);
			// Activate away from the lamp leaves it; over it, it goes out and opens the stopper.
			p.Do("frames 30", "tap Return", "frames 2");
			Assert.Equal(1f, Alpha("PortalLamp"));
			var collision = Go("PortalCollision").transform;
			Steer(p, collision, () => Vector2.Distance(collision.position, Pos("Cursor")) < 0.5f);
			p.Do("tap Return", "frames 2");
			Assert.Equal(0f, Alpha("PortalLamp"));
			Assert.False(Level.tileFromName("portalStopper").DISABLED);
			// At the heal shrine (a target tile) the next Activate lights it with the black portal, the one after opens it.
			p.Do("frames 120", "tap Return", "frames 2");
			Assert.True(RepinOn(3, 0));
			Assert.Equal(1f, Alpha("PortalLamp"));
			p.Do("tap Return", "frames 2");
			Assert.True(Go("SecondBackground").activeSelf);
			Assert.False(Go("PortalBlack").activeSelf);
			Assert.Equal(0f, Alpha("PortalLamp"));
		}

		[Fact]
		public void BlockPickedMovedOneTileAndDropped_WithItsLadder()
		{
			var p = new Play("a1_block_church_simple").Do("frames 120");
			var block = Object.FindObjectOfType<Block>();
			var bell = Object.FindObjectOfType<Bell>();
			Assert.Equal("bottomLadderLeft" + block.m_current_tile.index, TileAt(4, 1).tile_data.name);
			Assert.Equal(block, bell.coveringBlock);

			// Without the "block" ability (as callback setAbility:block=false takes it) the block stays put.
			LevelManager.instance.ability_manager.setAbility("block", false);
			p.Do("tap Return", "frames 60", "press UpArrow", "frames 3", "release UpArrow", "frames 60");
			Assert.Equal(new Vector2(5, 2), block.m_current_tile.tile_data.tile_index);
			LevelManager.instance.ability_manager.setAbility("block", true);

			p.Do("tap Return", "frames 60", "press UpArrow", "frames 3", "release UpArrow", "frames 60");
			Assert.True(p.Logged("Sound: play block"));
			Assert.Equal(new Vector2(5, 3), block.m_current_tile.tile_data.tile_index);
			// The bell it stood on rang at neither Activate; moved off, the block frees it.
			Assert.False(p.Logged("Sound: play bell"));
			Assert.Null(bell.coveringBlock);
			// The footprint moved with it: (3..5, 3..5) closed, row 2 open again; the ladder was rebuilt.
			Assert.True(TileAt(3, 5).DISABLED);
			Assert.False(TileAt(4, 2).DISABLED);
			Assert.Equal("bottomLadderLeft" + block.m_current_tile.index, TileAt(4, 2).tile_data.name);
			Assert.True(TileAt(3, 3, "blockLadder").tile_data.ladder);

			// Up once more fits; the next would leave the ground: "can't move" keeps it there.
			p.Do("press UpArrow", "frames 3", "release UpArrow", "frames 60", "press UpArrow", "frames 3", "release UpArrow", "frames 60");
			Assert.Equal(new Vector2(5, 4), block.m_current_tile.tile_data.tile_index);

			// Activate drops it: the arrows no longer move it.
			p.Do("tap Return", "frames 30", "press LeftArrow", "frames 3", "release LeftArrow", "frames 60");
			Assert.Equal(new Vector2(5, 4), block.m_current_tile.tile_data.tile_index);
			Assert.DoesNotContain(p.Log, l => l.Contains("Exception"));
		}
	
		[Fact]
		public void TriggerTilesOpenTheirGates_TheTimedGateClosesAfterItsSeconds()
		{
			var p = new Play("a1_heal_shrine").Do("frames 30");
			Assert.False(TileAt(4, 0).gate_open);
			Assert.True(Level.checkDisable(TileAt(4, 0)));
			Until(p, "Open gate gate1", 40f);
			Assert.True(TileAt(4, 0).gate_open);

			Until(p, "Open gate gate2", 40f);
			Assert.True(p.Logged("Sound: play door"));                     // gate1's Switch turned
			Assert.True(TileAt(7, 0).gate_open);
			Assert.True(p.Logged("Sound: play light1"));                   // the timed switch starts
			Until(p, "Reset visited", 40f);                                      // 3 s after he walked on
			Assert.False(TileAt(7, 0).gate_open);
			Assert.True(Level.getRepinTile().xIndex() > 7);                 // he was through in time
			Assert.DoesNotContain(p.Log, l => l.Contains("Exception"));
		}

		[Fact]
		public void GateSceneryFollowsItsGates_TheLightOverGate1Flashes_Gate2sFenceRisesAndDropsAgain()
		{
			var p = new Play("a1_heal_shrine").Do("frames 2");
			// The arch's glow, the plate on "Center" and its glow, the goal's exit marker start hidden.
			Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { Alpha("GateArchGlow"), Alpha("SwitchPlate"), Alpha("SwitchPlateGlow"), Alpha("Exit") });
			float lightY = Pos("GateLight").y, fenceY = Pos("TimedFence").y;

			Until(p, "Open gate gate1", 40f);
			p.Do("frames 30");
			Assert.Equal(1f, Alpha("GateLight"));                            // lit as gate1 opened, rising
			Assert.InRange(Pos("GateLight").y, lightY + 0.1f, lightY + 0.4f);

			Until(p, "Open gate gate2", 40f);
			p.Do("seconds 1.1");
			Assert.True(p.Logged("Sound: play timed_door_open"));
			Assert.Equal(fenceY + 1.2f, Pos("TimedFence").y, 3);            // the fence is up, its glow on
			Assert.Equal(1f, Alpha("TimedFenceComplete"), 3);
			Until(p, "Reset visited", 40f);                                  // the 3 s ran out
			p.Do("seconds 1.6");
			Assert.Equal(fenceY, Pos("TimedFence").y, 3);                   // down again, glow off
			Assert.Equal(0f, Alpha("TimedFenceComplete"), 3);
			Assert.Equal(lightY + 0.5f, Pos("GateLight").y, 3);             // the light rose half a unit and faded
			Assert.Equal(0f, Alpha("GateLight"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void CursorSparksCircleWhatTheCursorRestsOn_AndTrailItAsItMoves()
		{
			var p = new Play("a1_block_church_simple").Do("frames 10");
			Transform spark = Go("CursorSpark0").transform, cursor = Go("Cursor").transform;
			Vector2 before = spark.position;
			// The cursor rests on the block's point: the spark turns round it half a unit out.
			p.Do("frames 20");
			Assert.Equal(0.5f, Vector2.Distance(spark.position, cursor.position), 3);
			Assert.True(Vector2.Distance(before, spark.position) > 0.1f);
			// The stick moves the cursor: the spark leaves the circle and trails it to its place half a unit above.
			Vector2 start = cursor.position;
			p.Do("stick 1 0", "frames 15");
			Assert.True(Vector2.Distance(start, cursor.position) > 2f);
			Assert.InRange(Vector2.Distance(spark.position, (Vector2)cursor.position + new Vector2(0f, 0.5f)), 0f, 1f);
			Assert.True(NoException(p));
		}

		[Fact]
		public void TileCallbacksRunTheirEffects_AnUnknownOneIsHarmless()
		{
			DisableLayer.current_layer = "startLayer";
			var p = new Play("a1_heal_shrine").Do("frames 30");
			Assert.False(LevelManager.instance.ability_manager.hasAbility("block"));
			Assert.False(GameObject.Find("Roof") != null);

			// (1) setAbility:block=true, (3) an unknown callback, (5) changeLayer:roofLayer, (8) wait:1.
			Until(p, "Keep same traverse after pause", 40f);
			Assert.True(LevelManager.instance.ability_manager.hasAbility("block"));
			Assert.Equal("roofLayer", DisableLayer.current_layer);
			Assert.True(DisableLayer.layers["roofLayer"].Exists(d => d != null && d.gameObject.activeSelf));
			Assert.False(DisableLayer.layers["startLayer"].Exists(d => d != null && d.gameObject.activeSelf));

			// (9) goToTile:side takes him past his target t_end (closed behind him by (11,0)
			// disableTileInstant:t_end); "side" runs nextLevel: the goal's link loads, once.
			Until(p, "Loaded scene: a1_block_church_simple", 40f);
			Assert.True(p.Logged("Saving last scene: a1_heal_shrine"));
			Assert.Single(p.Log, l => l.StartsWith("Saving data, next level a1_block_church_simple"));
			Assert.DoesNotContain(p.Log, l => l.Contains("Exception"));
		}
	
		[Fact]
		public void HurtRepinHealedAtTheShrine_BlockShrineGrantsItsAbility_TemporaryUpgrade()
		{
			var p = new Play("a1_under_church_portal").Do("frames 150");
			// Hurt on (1,0), he limped to the heal shrine and crouches there; Activate (the cursor is on it) heals him.
			Assert.True(Repin.inst.isHurt && RepinOn(3, 0));
			Assert.Equal("RepinHurtHunch", Repin.inst.repin_walk.m_repin_animation.currentAnimation());
			p.Do("tap Return");
			Assert.True(p.Logged("Sound: play healshrine"));

			// Healed, he runs to the block shrine, knocks; the cursor upgrades and "block" is granted.
			Until(p, "Sound: play block_upgrade2", 40f);
			Assert.False(Repin.inst.isHurt);
			Assert.False(LevelManager.instance.ability_manager.hasAbility("block"));
			Until(p, "Sound: play thunder", 40f);
			// Meanwhile he reached the temporary upgrade tile: "light_block" holds while he stays.
			Assert.True(RepinOn(5, 1));
			Assert.True(LevelManager.instance.ability_manager.hasAbility("light_block"));
			Until(p, "Sound: fade lastportal", 40f);
			Assert.True(LevelManager.instance.ability_manager.hasAbility("block"));
			// He walks on: the temporary upgrade ends.
			p.Do("frames 60");
			Assert.False(LevelManager.instance.ability_manager.hasAbility("light_block"));
			Assert.DoesNotContain(p.Log, l => l.Contains("Exception"));
		}

		[Fact]
		public void PathSearch_GoesRoundALampShadow_UnlessScaredOrUnchecked()
		{
			new Play("a1_bell_room_first").Do("frames 60");
			Tile target = Level.tileFromName("bellTarget");
			var round = Level.getPathTo(target, true, TileAt(0, 0));
			Assert.DoesNotContain(round, n => n.owner == TileAt(4, 0));
			Assert.Contains(round, n => n.owner.yIndex() == 1);
			Assert.Contains(Level.getPathTo(target, false, TileAt(0, 0)), n => n.owner == TileAt(4, 0));

			// A scared Repin runs through the shadow.
			Repin.inst.scared = true;
			Assert.False(Level.checkDisable(TileAt(4, 0)));
			Repin.inst.scared = false;
			// Only tiles strictly inside the shadow's distance close: (4,1) is 0.67 from its centre.
			Assert.False(TileAt(4, 1).DISABLED);
		}
	}
}

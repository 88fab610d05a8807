using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>Water and the dark and underground levels (D16).</summary>
	public sealed class UnderworldTests : GameTest
	{
		static string RepinClip() { return Go("Repin").GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }

		[Fact]
		public void WaterParticlesFoamAndDripsRunAndRepinSwimsAcrossWater()
		{
			var p = new Play("a1_coast_second");
			var clips = new HashSet<string>();
			var walkers = new List<SplineWalker>();
			var spline = Go("WaterParticles").GetComponent<BezierSpline>();
			float minAlpha = 1f, maxAlpha = 0f, minFoam = float.MaxValue, maxFoam = float.MinValue;
			bool onSpline = true, dripShown = false;
			for (int f = 0; f < 900; f++)
			{
				p.Do("frames 1");
				clips.Add(RepinClip());
				if (walkers.Count == 0) walkers = Engine.AllGameObjects().Select(g => g.GetComponent<SplineWalker>()).Where(w => w != null).ToList();
				foreach (var w in walkers)
				{
					float a = w.GetComponent<tk2dSprite>().color.a;
					minAlpha = Math.Min(minAlpha, a);
					maxAlpha = Math.Max(maxAlpha, a);
					// Every walker stays on the curve: its position is a point of the spline.
					var pos = w.transform.position;
					bool near = false;
					for (int i = 0; i <= 200 && !near; i++) near = Vector3.Distance(spline.GetPoint(i / 200f), pos) < 0.1f;
					onSpline &= near;
				}
				float y = Go("WaterFoam").GetComponent<WaterFoam>().vertext_positions[0].y;
				minFoam = Math.Min(minFoam, y);
				maxFoam = Math.Max(maxFoam, y);
				dripShown |= Go("WaterDrip").GetComponent<tk2dSprite>().color.a > 0.5f;
			}
			Assert.True(NoException(p));
			// Three particles ride the spline, fading in to 0.5 and out to 0.
			Assert.Equal(3, walkers.Count);
			Assert.True(onSpline);
			Assert.Equal(0f, minAlpha);
			Assert.True(maxAlpha > 0.4f && maxAlpha <= 0.5f, "alpha " + maxAlpha);
			// The foam bobs by 0.05, a drop fell into its splash.
			Assert.InRange(maxFoam - minFoam, 0.04f, 0.06f);
			Assert.True(dripShown);
			// Repin splashed on the water tile, swam the swim tiles and reached the far side, where the house drifted off.
			Assert.True(p.Logged("Sound: play step_water"));
			Assert.Contains("RepinSwim", clips);
			Assert.Equal("t1", Repin.inst.onTile.tile_data.name);
			Assert.True(p.Logged("Sound: play RumbleEnd"));
		}
		static Tile TileAt(int x) { return LevelManager.instance.getCurrentLevel().tileFromIndex(x, 0); }

		[Fact]
		public void DarkLevel_OnlyLitTilesAreOpen_RepinFollowsTheWayPoints_ALampLightsOnceTheBoxIsSolved()
		{
			var p = new Play("a1_underground");
			p.Do("frames 5");
			var level = LevelManager.instance.getCurrentLevel();
			// Lights A and B light tiles 0-5; lamp C (dark) would light 6-8.
			Assert.False(TileAt(4).DISABLED);
			Assert.True(TileAt(7).DISABLED);
			Assert.Equal("subGoal1", level.current_underground_wp.tile_data.name);
			// On the way to the first way point the energy-ball box comes down; Activate on the ball solves it.
			Until(p, () => p.Logged("Sound: play drawer open"));
			p.Do("frames 60", "tap Return");
			Until(p, () => p.Logged("Sound: play drawer close"));
			Assert.True(TileAt(7).DISABLED);
			// Lamp C lights 1.5 s later, opening its tiles; Repin goes on to the second way point.
			Until(p, () => p.Logged("Sound: play spotlight"));
			Assert.Equal(16f, Go("LightC").GetComponent<Light>().intensity);
			Assert.False(TileAt(7).DISABLED);
			Until(p, () => Repin.inst.onTile.tile_data.name == "subGoal2");
			// The scenery: the drop stretched after its parent clip, the room behind the inactive LOD gate is hidden,
			// the wall faded by Repin's distance.
			Assert.Equal(2f, Go("HangingBlackDrop").transform.localScale.y, 2);
			Assert.False(Go("LodRoomWall").activeSelf);
			Assert.InRange(Go("FadeWall").GetComponent<tk2dSprite>().color.a, 0f, 0.99f);
			Assert.True(NoException(p));
		}

		[Fact]
		public void LampCsControlBoxPulsesUntilItsTriggerFires_ALightBlockLitUnderTheStickLightsTheWayOn()
		{
			// Lamp C's control box pulses between half and full; the box solved, its trigger (the machine's) brightens it at once.
			var p = new Play("a1_underground");
			var box = Go("SerialLampMachine").GetComponent<tk2dSprite>();
			float low = 1f, high = 0f;
			for (int i = 0; i < 120; i++) { p.Do("frames 1"); low = Math.Min(low, box.color.a); high = Math.Max(high, box.color.a); }
			Assert.Equal(0.5f, low, 2);
			Assert.Equal(1f, high, 2);
			Until(p, () => p.Logged("Sound: play drawer open"));
			p.Do("frames 60", "tap Return");
			var lampC = Go("LightC").GetComponent<SerialLamp>();
			Until(p, () => lampC.shouldActivate);
			Assert.Equal(Go("SerialLampMachine").GetComponent<SerialLampMachine>(), LevelManager.instance.m_serial_lamps.Single(t => t.id == "lampsC").machine);
			p.Do("frames 12");
			Assert.Equal(1f, box.color.a, 2);

			// At the second way point Repin waits: the third lies in the dark until the stick brings the cursor onto the light block.
			Until(p, () => Repin.inst.onTile.tile_data.name == "subGoal2");
			p.Do("seconds 2");
			Assert.True(TileAt(10).DISABLED);
			Assert.Equal("subGoal2", Repin.inst.onTile.tile_data.name);
			var block = Go("LightBlockStatic").GetComponent<LightBlockStatic>();
			Steer(p, block.transform, () => block.isOn);
			Assert.True(p.Logged("Sound: play light_block_1"));
			Assert.False(TileAt(9).DISABLED);
			Assert.False(TileAt(10).DISABLED);
			Until(p, () => Repin.inst.onTile.tile_data.name == "subGoal3");
			Assert.True(NoException(p));
		}

		[Fact]
		public void DarkDoublesMirrorRepinsStepsAndVanishTogether_AWolfScaresHimIntoARun()
		{
			var p = new Play("a1_underground_prison_first");
			p.Do("frames 2");
			var doubles = LevelManager.instance.m_dark_repin.ToList();
			Assert.Equal(2, doubles.Count);
			var walker = doubles.First(d => d.m_start_tile.xIndex() == 0);
			var seen = new List<int>();
			Until(p, () =>
			{
				if (walker.isAlive && !seen.Contains(walker.m_current_tile.xIndex())) seen.Add(walker.m_current_tile.xIndex());
				return Repin.inst.onTile.tile_data.name == "t1";
			});
			// The first double stepped right with Repin (0, 1, 2) until it met the second on tile 3, held at the wall: both gone.
			Assert.Equal(new[] { 0, 1, 2 }, seen);
			Assert.All(doubles, d => Assert.False(d.isAlive || d.gameObject.activeSelf));
			Assert.True(NoException(p));

			p = new Play("a1_underground_prison_second");
			p.Do("frames 2");
			var clips = new HashSet<string>();
			Until(p, () => { clips.Add(RepinClip()); return Repin.inst.onTile.tile_data.name == "t1"; });
			// One tile before the scare tile the wolf shows its head and howls; on it Repin runs scared two tiles right.
			Assert.Equal("WolfHead", Go("Wolf").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Assert.True(p.Logged("Sound: play wolf"));
			Assert.True(p.Logged("Run in direction right from tile (3.0, 0.0)"));
			Assert.Contains("RepinRunScaredDown", clips);
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheDenGivesTheRoseAndBreaksThePavilionOnActivate_TheMirrorDoubleDropsRepinIntoWaterAndHeSwimsOut()
		{
			var p = new Play("a1_underground_den");
			var den = Go("UndergroundDen").GetComponent<UndergroundDen>();
			Until(p, () => p.Logged("Sound: play pavilion_rose"));
			p.Do("frames 70");
			Assert.Equal(1f, den.rose.color.a, 2);
			Assert.Equal(0, Repin.inst.onTile.xIndex() - 2);
			p.Do("tap Return");
			Until(p, () => p.Logged("Sound: play pavilion_after_down"));
			// The petal flew off, the pieces fell, the drop played; after the visions Repin walks on to his target.
			Assert.Equal(0f, den.rose_pedal.color.a, 2);
			Assert.Equal(1f, den.black_drop.Sprite.color.a);
			Until(p, () => Repin.inst.onTile.tile_data.name == "t1");
			Assert.True(NoException(p));

			p = new Play("a1_underground_exit");
			Until(p, () => p.Logged("Fall to (6.0, 0.0)"));
			// The double stepped out of the mirror, the wolf howled, Repin fell into the water.
			Assert.Equal(Go("DarkRepinToFirst").transform.position, Go("MirrorDarkRepin").transform.position);
			Assert.True(p.Logged("Sound: play wolf"));
			Until(p, () => p.Logged("Sound: play splash_1"));
			Assert.Equal("WaterSplash", Go("Splash").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			// He climbs out, swims off the fall tile and walks to his target.
			var clips = new HashSet<string>();
			Until(p, () => { clips.Add(RepinClip()); return Repin.inst.onTile.tile_data.name == "t1"; });
			Assert.Contains("RepinOutOfWater", clips);
			Assert.Contains("RepinSwim", clips);
			Assert.True(p.Logged("Sound: play swim"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheGateOpens_TheEnergyBallBoxIsSolvedWithActivate_TheHatchOpens_TheCrackedDoorLetsRepinOut()
		{
			var p = new Play("a1_underground_gate");
			var door = Go("UndergroundGateBigDoor").GetComponent<UndergroundGateBigDoor>();
			float doorX = door.left_door.transform.position.x;
			Until(p, () => p.Logged("Sound: play drawer open"));
			// The box came down: Activate on the ball sends it along its spline.
			p.Do("frames 60", "tap Return");
			Until(p, () => p.Logged("Sound: play drawer close"));
			Assert.True(p.Logged("Ball Complete"));
			// Meanwhile the first stage slid the doors 0.57 left.
			p.Do("frames 60");
			Assert.Equal(doorX - 0.57f, door.left_door.transform.position.x, 2);
			Assert.Equal(0f, Go("HatchSprite").GetComponent<tk2dSprite>().color.a, 2);
			// Then the door cracks open and Repin walks through to the goal, into the next level.
			Until(p, () => p.Logged("Loaded scene: a1_underground_den"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheStartPanelStartsTheLampTimers_TheGateFenceSwingsOpen_ALitBlockLightsTheWallNearIt()
		{
			// Pressing the panel's START key starts the timers of the lamps tagged layer0; each lights when its own runs out.
			var p = new Play("a1_underground_cursor_upgrade");
			Func<int, float> lamp = i => Go("TimedLight" + i).GetComponent<Light>().intensity;
			Until(p, () => LevelManager.instance.osfManager().current()?.name == "undergroundGateStart");
			p.Do("frames 90");
			var key = Engine.AllGameObjects().Select(g => g.GetComponent<OSFHighlight>()).First(h => h != null);
			Steer(p, key.transform, () => key.isActive);
			p.Do("tap Return", "frames 30");
			Assert.Equal(0f, lamp(0));
			p.Do("seconds 0.6");
			Assert.Equal(2f, lamp(0));
			Assert.Equal(0f, lamp(1));
			p.Do("seconds 2");
			Assert.Equal(2f, lamp(1));
			Until(p, () => Repin.inst.onTile.tile_data.name == "t1");
			// On his way through g1 its fence swung open, once.
			Assert.Single(p.Log, l => l == "Sound: play fence_unlock");
			Assert.Single(p.Log, l => l == "Sound: play gate");
			// With the cursor on the light block it lights, and the wall near it is lit to 1 - distance * 0.8 / 4;
			// with the cursor away the block goes out and the wall fades to its minimum 0.2.
			var block = UnityEngine.Object.FindObjectOfType<Block>();
			Assert.Equal(new[] { "layer0" }, block.block_data.layerFromId("block"));   // the level's BlockData, by its tile's name
			Assert.Equal("light_block_lit", block.GetComponent<tk2dSprite>().CurrentSprite.name);   // from the level's collection
			var wall = Go("LitWall").GetComponent<tk2dSprite>();
			Steer(p, block.m_mid_go.transform, () => block.m_block_light.isOn);
			p.Do("frames 30");
			float dist = Vector2.Distance(wall.transform.position, block.m_mid_go.transform.position);
			Assert.Equal(1f - dist * 0.2f, wall.color.a, 2);
			Steer(p, Go("Repin").transform, () => !block.m_block_light.isOn);
			p.Do("seconds 2");
			Assert.Equal(0.2f, wall.color.a, 2);
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheFloodGateOpensWhenRepinReachesItsSwitch()
		{
			var p = new Play("a1_coast_second");
			float hatchY = Pos("Hatch").y;
			Until(p, () => p.Logged("Open gate floodGate"));
			p.Do("frames 1");
			Assert.Equal("t1", Repin.inst.onTile.tile_data.name);
			Assert.True(LevelManager.instance.getCurrentLevel().tileFromName("floodGate").gate_open);
			Assert.Equal("RepinInvestOneHandAlt", RepinClip());
			// The hatch rises a unit after 1.25 s, with its sound, and stays up.
			Until(p, () => p.Logged("Sound: play watergate_end"));
			Assert.True(p.Logged("Sound: play watergate"));
			p.Do("seconds 2");
			Assert.Equal(hatchY + 1f, Pos("Hatch").y, 3);
			Assert.Single(p.Log, l => l == "Open gate floodGate");
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheLiftCarriesRepinUp_ItRumblesAsHePasses_ThenCrashesDownAsHeJumpsOff()
		{
			var p = new Play("a1_underground_elevator").Do("frames 60");
			var lift = Go("Lift").GetComponent<Train>();
			var repin = Go("Repin").transform;
			// He starts in the lift, which is driven at once; the up arrow carries it up to (1,2), where he gets off.
			Assert.Same(lift.transform, repin.parent);
			Assert.True(p.Logged("Sound: play elevator running loop"));
			p.Do("press UpArrow");
			Until(p, () => repin.parent == null);
			p.Do("release UpArrow");
			Assert.Equal(new Vector2(1f, 2f), lift.current_tile.tile_data.tile_index);
			Assert.Equal(0.3f, lift.transform.position.y, 3);
			Assert.Equal(new Vector2(1f, 2f), Repin.inst.onTile.tile_data.tile_index);
			Assert.True(p.Logged("Sound: play elevator_going_down_short"));
			// (1,3): the lift shakes and he waits before walking on.
			Until(p, () => p.Logged("Sound: play elevator_metal_swoop"));
			Assert.True(p.Logged("Sound: play elevator_down_start"));
			Assert.Equal(new Vector2(1f, 3f), Repin.inst.onTile.tile_data.tile_index);
			// (1,4): he jumps to the ledge while the lift tilts and falls 5 units; then he walks on to the goal.
			Until(p, () => lift.transform.position.y < 0.3f - 5f + 0.001f, 6f);
			Assert.Equal(0.3f - 5f, lift.transform.position.y, 3);
			Assert.Equal(340f, lift.transform.eulerAngles.z, 1);
			Until(p, "Loaded scene: a1_underground_prison_first", 15f);        // on by the route's goal
			Assert.True(NoException(p));
		}

		[Fact]
		public void ALampBellLitUnderTheStickCallsRepin_HeldThereItFlickersIntoOverload()
		{
			var p = new Play("a1_underground_cursor_upgrade");
			Until(p, () => LevelManager.instance.osfManager().current()?.name == "undergroundGateStart");
			p.Do("frames 90");
			var key = Engine.AllGameObjects().Select(g => g.GetComponent<OSFHighlight>()).First(h => h != null);
			Steer(p, key.transform, () => key.isActive);
			p.Do("tap Return");
			Until(p, () => Repin.inst.onTile.tile_data.name == "t1");
			// Repin idle at t1: the lamp lit under the cursor calls him to its tile; held, it sparks and overloads.
			p.Do("seconds 1");
			var lamp = Go("BellAutomatic");
			var sprite = lamp.GetComponent<tk2dSprite>();
			Steer(p, lamp.transform, () => sprite.color.r > 0.2f);
			Assert.Equal(lamp.GetComponent<BellAutomatic>(), Repin.inst.to_auto_bell);
			Until(p, () => Repin.inst.onTile.tile_data.name == "lampTarget");
			Until(p, () => p.Logged("Sound: play lamp_overload_2"));
			Assert.True(p.Logged("Sound: play lamp_spark"));
			Assert.Equal(1f, Alpha("LampOverload"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void MirrorCharactersFollowRepinOneAtATime_TheMirrorRepinWalksItsWayPoints_TheSmokePillarBlackensTheMist()
		{
			DisableLayer.current_layer = "startLayer";
			var p = new Play("a1_underground_shaft");
			var mirrors = LevelManager.instance.mirror_manager;
			Func<int, float> alpha = i => Go("MirrorCharacter" + i).GetComponent<tk2dSprite>().color.a;
			p.Do("frames 2");
			Assert.Equal(0f, Go("DarknessLight").GetComponent<Light>().intensity);
			// Tile 1 shows the first copy (shadow at half), which keeps its offset to Repin.
			Until(p, () => mirrors.isActive);
			p.Do("frames 2");
			Assert.Equal(new[] { 1f, 0f }, new[] { alpha(0), alpha(1) });
			Assert.Equal(0.5f, Go("MirrorShadow0").GetComponent<tk2dSprite>().color.a);
			Assert.InRange(Go("MirrorCharacter0").transform.position.x - Go("Repin").transform.position.x, -3.1f, -2.9f);
			// Tile 4 hides it, tile 5 shows the second.
			Until(p, () => !mirrors.isActive);
			Until(p, () => mirrors.isActive);
			p.Do("frames 2");
			Assert.Equal(new[] { 0f, 1f }, new[] { alpha(0), alpha(1) });
			// Tile 3 changed to the shaft layer.
			Assert.False(Go("ShaftStartWall").activeSelf);
			Assert.True(Go("ShaftWall").activeSelf && Go("ShaftSign").activeSelf);
			// Tile 6: Repin waits while the smoke fades in and drifts up; the mirror Repin went its two way points and is gone.
			Until(p, () => Repin.inst.onTile.xIndex() == 6);
			p.Do("seconds 4");
			Assert.Equal(6, Repin.inst.onTile.xIndex());
			Assert.Equal(1f, Go("Smoke0").GetComponent<tk2dSprite>().color.a);
			var mirrorRepin = Go("MirrorRepin").transform;
			Assert.Equal(Go("MirrorWaypoint1").transform.position, mirrorRepin.position);
			Assert.Equal(-1f, mirrorRepin.localScale.x);
			Assert.Equal(0f, mirrorRepin.GetComponent<tk2dSprite>().color.a);
			// At the top the mist turns black (the waiting spawner is fired) and Repin walks on, back to the start layer.
			Until(p, () => Repin.inst.onTile.tile_data.name == "t1");
			Assert.Equal(Go("SmokeTo").transform.position, Go("SmokePillar").transform.position);
			Assert.All(new[] { "Mist0", "Mist1" }, m => Assert.Equal(new Color(0f, 0f, 0f), Go(m).GetComponent<WaterParticleSpawner>().rgb_color));
			Assert.Equal(4, Engine.AllGameObjects().Count(g => g.GetComponent<SplineWalker>() != null));
			Assert.True(Go("ShaftStartWall").activeSelf && !Go("ShaftWall").activeSelf);
			// The one-time sign stays.
			Assert.True(Go("ShaftSign").activeSelf);
			Assert.True(NoException(p));
		}
	}
}

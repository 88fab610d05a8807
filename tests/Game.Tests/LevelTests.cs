using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>A level plays: the level rig and data, walking, cursor, camera, music, level changes, saves
	/// and abilities.</summary>
	public sealed class LevelTests : GameTest
	{
		static string SaveXml { get { return Path.Combine(Application.persistentDataPath, "save_data.xml"); } }
		static Level Level { get { return LevelManager.instance.getCurrentLevel(); } }
		static Tile At(int x, int y) { return Level.tileFromIndex(x, y, "layer0"); }

		[Fact]
		public void TheLevelIsBuiltFromItsFileAndTheSessionSetUp()
		{
			Save.SetString("lastSceneDoor", "old");                     // wiped: not entered through the menu
			var p = new Play("a1_water_entrance").Do("frames 1");
			Assert.True(p.Logged("Loaded a1_water_entrance"));
			Assert.Equal(23, Level.m_search_nodes.Count);
			Assert.Equal("start", Level.m_start_tile.tile_data.name);
			Assert.Equal("a1_infront_church", Level.m_goal_tile.tile_data.link);
			Assert.Equal(12, Level.getPathTo(Level.m_goal_tile).Count);  // along the first row
			Assert.Equal(new Vector2(0f, 0f), (Vector2)Pos("Repin"));
			Assert.Equal("start", Save.GetString("door"));
			Assert.False(Save.HasKey("lastSceneDoor"));
			Assert.Equal(1, Save.GetInt("input_mode"));
			Assert.NotNull(GameObject.FindGameObjectWithTag("InControl"));
			Assert.NotNull(GameObject.FindGameObjectWithTag("AudioManager"));
			Assert.NotNull(LevelManager.instance.m_blink);
			Assert.NotNull(LevelManager.instance.osf_camera);
			Assert.True(LevelManager.instance.cameraLocked);             // until the eyes open

			// A later level of the session keeps the door: the start tile named by it is taken.
			LevelManager.firstTime = false;
			Save.SetString("door", "bridge_start");
			p = new Play("a1_infront_church").Do("frames 1");
			Assert.Equal("bridge_start", Level.m_start_tile.tile_data.name);
			Assert.Equal(new Vector2(1.2f, 0.6f), (Vector2)Pos("Repin"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void RepinWalksTileByTileToTheGoal()
		{
			var p = new Play("a1_water_entrance");
			var tiles = new List<Tile>();
			var clips = new HashSet<string>();
			for (int i = 0; i < 600 && !p.Logged("Loaded scene: a1_infront_church"); i++)
			{
				p.Do("frames 1");
				if (Application.loadedLevelName == "a1_water_entrance")
					clips.Add(GameObject.FindWithTag("Repin").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
				if (Repin.inst != null && Repin.inst.onTile != null && (tiles.Count == 0 || tiles[tiles.Count - 1] != Repin.inst.onTile))
					tiles.Add(Repin.inst.onTile);
			}
			// The start clip's event starts the walk; then one tile after the other along the row.
			Assert.True(p.Log.IndexOf("STARTED") > p.Log.IndexOf("Starting traverse RepinStart"));
			Assert.Equal(Enumerable.Range(0, 12), tiles.Select(t => t.xIndex()));
			Assert.All(tiles, t => Assert.Equal(0, t.yIndex()));
			Assert.Superset(new HashSet<string> { "RepinStart", "RunDown" }, clips);
			Assert.True(p.Log.Count(l => l == "Sound: play concrete footstep") >= 11);
			Assert.True(NoException(p));
		}

		[Fact]
		public void RepinReplansWhenTheWayChanges()
		{
			// A tile of his way is switched off (as a lamp does): he goes round by the second row.
			var p = new Play("a1_water_entrance").Do("frames 40");
			At(7, 0).DISABLED = true;
			Repin.inst.lampHasChange = true;
			var xs = new HashSet<int>();
			for (int i = 0; i < 600 && !p.Logged("Saving data"); i++)
			{
				p.Do("frames 1");
				if (Repin.inst.onTile.yIndex() == 0) xs.Add(Repin.inst.onTile.xIndex());
			}
			Assert.DoesNotContain(7, xs);
			Assert.Equal(11, Repin.inst.onTile.xIndex());
			Assert.True(NoException(p));

			// No way to the goal at all: he walks to the target and waits there.
			p = new Play("a1_water_entrance").Do("frames 40");
			At(7, 0).DISABLED = At(7, 1).DISABLED = true;
			Repin.inst.lampHasChange = true;
			p.Do("seconds 6");
			Assert.Equal("t1", Repin.inst.onTile.tile_data.name);
			Assert.Equal("a1_water_entrance", Application.loadedLevelName);
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheCursorMovesWithinTheCameraAndHighlightsTheClosestThing()
		{
			// The rig plus one thing to use (a healing shrine) on the cursor's way.
			Engine.AddScene("level_test_shrine", () =>
			{
				var rig = Scenes.BuildLevelRig("a1_water_entrance", new[] { "water_ambience" });
				var shrine = new GameObject("Shrine").AddComponent<HealingShrine>();
				shrine.highlight = tk2dSprite.AddComponent(new GameObject("ShrineHighlight"), rig.Data, 0);
				shrine.highlight.transform.position = new Vector3(3f, -0.5f, 0f);
				shrine.triangle = tk2dSprite.AddComponent(new GameObject("ShrineTriangle"), rig.Data, 0);
				shrine.smoke_animation = new GameObject("ShrineSmoke").AddComponent<tk2dSpriteAnimator>();
			});
			var p = new Play("level_test_shrine").Do("frames 60");
			var cursor = LevelManager.instance.m_cursor;
			var shrineLight = GameObject.Find("ShrineHighlight").GetComponent<HighlightInterface>();
			float x0 = cursor.transform.position.x;
			p.Do("press RightArrow", "frames 30", "release RightArrow", "frames 1");
			Assert.Equal(x0 + 30 * (0.01f + 8f / 60f), cursor.transform.position.x, 2);  // 8 units a second and the stick's 0.01 a frame
			Assert.True(shrineLight.isHighlighted);                       // within 1.5 of the cursor
			p.Do("stick 1 0", "frames 30", "stick 0 0", "frames 1");
			Assert.False(shrineLight.isHighlighted);
			p.Do("stick 1 0", "seconds 3", "stick 0 0", "frames 1");
			Vector3 screen = LevelManager.instance.camera().WorldToScreenPoint(cursor.transform.position);
			Assert.InRange(screen.x, 1700f, 1920f);                      // at the right edge, not beyond
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheCameraPansAtTheEdgeAndStaysInsideTheBounds()
		{
			var p = new Play("a1_water_entrance").Do("frames 40");
			var camera = LevelManager.instance.camera();
			p.Do("press RightArrow", "frames 30");
			Assert.Equal(1.5f, camera.position.x);                       // cursor not at the edge yet
			float wall = GameObject.FindGameObjectWithTag("cameraBoundsRight").transform.position.x;
			var xs = new List<float>();
			for (int i = 0; i < 120; i++) { p.Do("frames 1"); xs.Add(camera.position.x); }
			p.Do("release RightArrow");
			Assert.True(xs.Max() > 1.5f);
			Assert.Equal(wall - Scenes.ViewHalfWidth, camera.position.x, 3); // pans to the wall, no further
			Assert.True(xs.Max() <= wall - Scenes.ViewHalfWidth + 0.001f);
			Assert.True(NoException(p));
		}

		[Fact]
		public void MusicStartsAfterASecondCarriesOverAndFadesAtTheLevelChange()
		{
			var p = new Play("a1_water_entrance").Do("frames 55");
			Assert.False(p.Logged("Sound: play water_ambience"));
			p.Do("frames 10");
			Assert.True(p.Logged("Sound: play water_ambience") && p.Logged("Sound: play act1_theme"));

			// a1_water_entrance hands its music over; the next level names act1_theme too.
			Until(p, "Loaded scene: a1_infront_church");
			int loaded = p.Log.IndexOf("Loaded scene: a1_infront_church");
			Until(p, "Sound: play church_bells_bgm");
			var after = p.Log.Skip(loaded).ToList();
			Assert.DoesNotContain("Sound: play act1_theme", after);
			Assert.Contains("Sound: fade water_ambience to 0 over 4s", after);

			// a1_infront_church fades its music at its exit, and the level change waits for the fade.
			Until(p, "Sound: fade church_bells_bgm to 0 over 4s");
			var loader = LevelManager.instance.level_loader;
			p.Do("seconds 3.9");
			Assert.True(loader.waitForSound);
			Until(p, "Sound: stop church_bells_bgm", 0.2f);
			Assert.False(loader.waitForSound);
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheGoalClosesTheEyesAndLoadsTheNextLevelAtItsStartTile_RestartReloads()
		{
			var p = new Play("a1_water_entrance");
			Until(p, "a1_infront_church");                                // the goal's link, logged by nextLevel
			Assert.True(LevelManager.instance.cameraLocked);
			float lid = 0f, eyes = 1f;
			while (Application.loadedLevelName == "a1_water_entrance")
			{
				lid = Pos("UpLeft").y;
				eyes = LevelManager.instance.camera().position.y;
				p.Do("frames 1");
			}
			Assert.Equal(eyes, lid, 3);                                    // the lids met before the load
			Assert.True(p.Logged("Loaded scene: a1_infront_church"));
			p.Do("frames 1");
			Assert.Equal("start", Level.m_start_tile.tile_data.name);   // the goal's unlockDoor, not the first start tile
			Assert.Equal(new Vector2(0f, 0f), (Vector2)Pos("Repin"));
			Assert.Equal("a1_water_entrance", Save.GetString("lastScene"));

			// Pause menu, RESET SCENE: the same level again.
			p = new Play("a1_water_entrance").Do("frames 90", "tap Escape", "seconds 1", "tap DownArrow", "frames 20", "tap Return");
			Assert.True(p.Logged("Restart Level"));
			Until(p, () => p.Log.Count(l => l == "Loaded scene: a1_water_entrance") >= 2, 2f);
			Assert.Equal(2, p.Log.Count(l => l == "Loaded scene: a1_water_entrance"));
			p.Do("frames 1");
			Assert.Equal("start", Repin.inst.onTile.tile_data.name);
			Assert.True(NoException(p));
		}

		[Fact]
		public void AForwardLevelChangeSavesAndContinueBringsTheLevelBack()
		{
			var p = new Play("main_menu").Do("frames 40", "tap Return");       // New Game
			Until(p, "Loaded scene: a1_water_entrance", 2f);
			Until(p, "Loaded scene: a1_infront_church");
			string saved = PlayerPrefs.GetString("pavilion_save");
			Assert.StartsWith("level:a1_infront_church-lastScene:a1_water_entrance-door:start", saved);
			Assert.True(File.Exists(Path.Combine(p.DataPath, "userData.sav")));
			Assert.Equal(saved, Save.loadFromDisk());

			Until(p, "Loaded scene: a1_bell_room_first", 30f);             // by the route's goal, not the bridge's

			// Another day: Continue in the main menu.
			ResetStatics();
			p = new Play("main_menu", p.DataPath).Do("frames 40", "tap Return");
			Until(p, "Loaded scene: a1_bell_room_first", 2f);
			Assert.True(p.Logged("Loaded scene: menu"));
			p.Do("frames 1");
			Assert.Equal("start", Level.m_start_tile.tile_data.name);
			Assert.True(NoException(p));
		}

		[Fact]
		public void SaveDoSaveIsReadBackWholeByLoadSave()
		{
			var p = new Play("a1_water_entrance");
			Save.SetString("lastScene", "a1_water_entrance");
			Save.SetString("door", "bridge_start");
			Save.SetString("lastSceneDoor", "start");
			Save.SetInt("gateState", 2);
			Save.setItem("letter_left", 1);
			Save.setItem("drawerLocketKey", 0);
			Save.doSave("a1_infront_church");
			Save.items.Clear();
			Assert.True(Save.loadSave());
			Assert.Equal("level:a1_infront_church-lastScene:a1_water_entrance-door:bridge_start-lastSceneDoor:start-mansion_gate:2-letter_left:1-drawerLocketKey:0", Save.save_data);
			Assert.Equal(("a1_infront_church", "bridge_start", "a1_water_entrance", "start", 2), (Save.level_name, Save.start_tile, Save.last_level_name, Save.last_level_start_tile, Save.gate_state));
			Assert.Equal(new[] { "letter_left", "drawerLocketKey" }, Save.items.Keys);
			Assert.Equal(0, Save.items["drawerLocketKey"]);

			// Another session: only the file is left, and what it restored is saved again whole.
			Save.DeleteAll();
			Assert.True(Save.loadSave());
			Save.doSave("a1_bell_room_first");
			Assert.Equal("level:a1_bell_room_first-lastScene:a1_water_entrance-door:bridge_start-lastSceneDoor:start-mansion_gate:2-letter_left:1-drawerLocketKey:0", Save.save_data);

			Assert.True(Save.clearSave());
			Assert.False(Save.loadSave());
			// A new game after the clear saves nothing of the old one.
			Save.doSave("a1_water_entrance");
			Assert.Equal("level:a1_water_entrance-door:start", Save.save_data);
		}

		[Fact]
		public void SaveManagerKeepsTheTileAndAbilitiesAndTheLevelStartsFromThem()
		{
			try
			{
				// The level's own list gives the abilities; a1_water_entrance has none.
				var p = new Play("a1_infront_church").Do("frames 1");
				Assert.True(LevelManager.instance.ability_manager.hasAbility("block"));
				Assert.Equal(new[] { "block" }, SaveManager.INST.cursor_abilities());
				p = new Play("a1_water_entrance").Do("frames 60");
				Assert.False(LevelManager.instance.ability_manager.hasAbility("block"));

				// Written where Repin stands, with an ability got on the way and a visited tile.
				LevelManager.instance.ability_manager.setAbility("light_block", true);
				At(1, 1).visited = true;
				int tile = Repin.inst.onTile.index;
				Assert.NotEqual(At(0, 0).index, tile);
				SaveManager.INST.saveToDisk();
				Assert.Contains("<cursor_abilities><string>light_block</string></cursor_abilities>", File.ReadAllText(SaveXml));

				// Loaded when asked: the abilities come from the save and Repin starts on the saved tile.
				Save.SetInt("shouldLoad", 1);
				p = new Play("a1_water_entrance", p.DataPath).Do("frames 1");
				Assert.True(SaveManager.INST.loaded);
				Assert.True(LevelManager.instance.ability_manager.hasAbility("light_block"));
				Assert.Equal(tile, Level.m_start_tile.index);
				Assert.True(SaveManager.INST.getTileSaveData(At(1, 1).index).visited);
				Assert.True(NoException(p));
			}
			finally
			{
				File.Delete(SaveXml);
			}
		}
	}
}

using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>Level select (level_menu): Sephirot's ring, the cursor's side colliders, start and back.</summary>
	public class LevelSelectTests : GameTest
	{
		// The level menu with a saved level, written and read back the way the game does
		// (LevelLoader's Save.doSave, the main menu's Save.loadSave) before the scene's first frame.
		static Play LevelMenu(string savedLevel)
		{
			var p = new Play("level_menu");
			MenuManager.isDemo = false;	// a full build (a demo build reads no save)
			Save.DeleteAll();
			Save.doSave(savedLevel);
			Assert.True(Save.loadSave());
			p.Do("frames 70");	// Start, the fade-in from black
			return p;
		}

		static Sephirot Ring() => Object.FindObjectOfType<Sephirot>();


		[Fact]
		public void ArrowsTurnTheRingAndSwapThePreview_LevelsPastTheSavedOneDimmed()
		{
			var p = LevelMenu("a1_church");	// entry 7
			var s = Ring();
			Assert.All(s.level_circles.Take(8), c => Assert.Equal(Color.white, c.color));
			Assert.All(s.level_circles.Skip(8), c => Assert.Equal(new Color(0.15f, 0.15f, 0.15f, 1f), c.color));

			p.Do("tap RightArrow", "frames 70");
			Assert.Equal(1, s.current_level);
			Assert.Equal("level_menu_img_2", s.level_image_second.CurrentSprite.name);
			Assert.Equal(1f, s.level_image_second.color.a, 3);
			Assert.Equal(0f, s.level_image_first.color.a, 3);
			Assert.Equal(4f, Pos("Circle_2").y, 3);	// the selected circle is at the top
			Assert.False(p.Logged("Exception"));
		}

		[Fact]
		public void WhileLevelsAreLocked_TheRingStopsAtBothEnds()
		{
			var p = LevelMenu("a1_water_entrance");	// entries 0 and 1 open
			var s = Ring();
			p.Do("tap LeftArrow", "frames 70");
			Assert.Equal(0, s.current_level);
			p.Do("tap RightArrow", "frames 70", "tap RightArrow", "frames 70");
			Assert.Equal(1, s.current_level);
			Assert.Equal("level_menu_img_2", s.level_image_second.CurrentSprite.name);

			// A saved level that the ring doesn't hold opens only the first entry.
			p = LevelMenu("a1_coast");
			p.Do("tap RightArrow", "frames 70");
			Assert.Equal(0, Ring().current_level);
		}

		[Fact]
		public void StickMovesTheCursorOntoTheLeftCollider_ActivateThereTurnsTheRingAndStartsThatLevel()
		{
			var p = LevelMenu("a1_end");	// all open: the ring wraps
			var s = Ring();
			Assert.All(s.level_circles, c => Assert.Equal(Color.white, c.color));
			// Holding the stick left moves the cursor (and turns the ring once, to the last entry) onto the collider.
			p.Do("press LeftArrow", "frames 45", "release LeftArrow", "frames 70");
			Assert.Equal(28, s.current_level);
			Assert.True(Object.FindObjectOfType<LevelMenuCursor>().left_collider.OverlapPoint(Pos("LevelMenuCursor")));

			// The press turns the ring to entry 27 and starts it: its door, not entry 28's, and no gate state.
			p.Do("tap Return", "frames 70");
			Assert.Equal(27, s.current_level);
			Assert.Equal("level_menu_img_28", s.level_image_first.CurrentSprite.name);
			Assert.Equal("start", Save.GetString("door"));
			Assert.Equal(-1, Save.GetInt("gateState", -1));
			Assert.True(p.Logged("scene: a1_mansion_left"));	// its load was asked for
		}

		[Fact]
		public void ActivateSavesTheStartTileAndLoadsTheLevel_FurtherInputIgnored()
		{
			var p = LevelMenu("a1_church");
			menuScript.startedThroughMenu = false;
			Save.SetString("save", "a1_church");	// the furthest level this session entered
			p.Do("tap RightArrow", "frames 70", "tap Return", "frames 10", "tap Escape", "frames 70");
			Assert.Equal("start", Save.GetString("door"));
			Assert.True(menuScript.startedThroughMenu);
			Assert.Equal("a1_water_entrance", Application.loadedLevelName);
			Assert.Equal("a1_church", Save.GetString("save"));	// an earlier level leaves it
			Assert.False(p.Logged("Loaded scene: main_menu"));	// Escape during the fade did nothing
		}

		[Fact]
		public void AfterTheEnd_LeftWrapsToTheMansionEntrance_StartedAtItsDoorWithTheGateState()
		{
			var p = LevelMenu("a1_end");
			var s = Ring();
			p.Do("tap LeftArrow", "frames 70");
			Assert.Equal(28, s.current_level);
			Assert.Equal("level_menu_img_29", s.level_image_second.CurrentSprite.name);
			p.Do("tap Space", "frames 70");
			Assert.Equal("startLeft", Save.GetString("door"));
			Assert.Equal(1, Save.GetInt("gateState", -1));
			Assert.True(p.Logged("scene: a1_mansion_entrance"));	// its load was asked for
		}

		[Fact]
		public void OptionReturnsToTheMainMenu()
		{
			var p = LevelMenu("a1_church");
			p.Do("tap Escape", "frames 70");
			Assert.Equal("main_menu", Application.loadedLevelName);
		}
	}
}

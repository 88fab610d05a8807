using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>Secrets, the later acts (a3_/a4_) and the ritual and church set pieces.</summary>
	public sealed class SetPieceTests : GameTest
	{
		static tk2dSprite Sprite(string name) { return Go(name).GetComponent<tk2dSprite>(); }
		static Tile RepinTile { get { return Repin.inst.onTile; } }

		static int Count(Play p, string text) { return p.Log.Count(l => l == text); }

		[Fact]
		public void SignAndSecretGoalAreKeptAndTheLevelIsEnteredFlipped()
		{
			// Through the menu router (the Save survives the level change); first visit by the door "start".
			var p = new Play("secret_bush_menu").Do("frames 2");
			Assert.Equal("start", Level0().m_start_tile.tile_data.name);
			Assert.False(Go("RightFlipped").activeSelf);
			Assert.Equal(0f, Sprite("sign1").color.a);
			// On the way: the secret thing (the sign named by secret_bush_name fades in), the visible sign, the secret goal.
			Until(p, () => Save.GetInt("sign1") == 1, 10f, "sign1 found");
			Until(p, () => Sprite("sign1").color.a == 1f, 3f, "sign1 fades in");
			Until(p, () => Go("SecretSign").GetComponent<SecretSign>().isOn, 10f, "sign turned on");
			Until(p, () => Count(p, "Loaded scene: secret_bush") == 2, 20f, "the secret goal leads back in");
			Assert.Equal(1, Count(p, "Sound: play CursorCreation"));            // the prayer there upgraded the cursor once

			// Second visit, from the right: flipped, the sign shown at once, the secret goal gone.
			p.Do("frames 1");
			Assert.Equal(1, Save.GetInt("secret_goal1"));
			Assert.Equal("right", Save.GetString("flipped"));
			Assert.Equal("start_right", Level0().m_start_tile.tile_data.name);
			Assert.True(Go("RightFlipped").activeSelf);
			Assert.False(Go("LeftFlipped").activeSelf);
			Assert.Equal(1f, Sprite("sign1").color.a);
			Assert.Equal(0f, Sprite("sign2").color.a);
			Assert.Null(Level0().m_goal_tile);
			Assert.False(Level0().tileFromName("secret_goal1", string.Empty).tile_data.goal);
			Assert.True(NoException(p));
		}

		static Level Level0() { return LevelManager.instance.getCurrentLevel(); }

		[Fact]
		public void LaterActs_RepinWalksAct3ThroughALinkThenChasesTheCursorInAct4()
		{
			var p = new Play("a3_tower").Do("frames 2");
			Assert.IsType<RepinPathAct3>(Repin.inst.repin_walk.m_repin_path);
			Tile linkA = Level0().tileFromName("linkA", string.Empty), linkB = Level0().tileFromName("linkB", string.Empty);
			Assert.Contains(linkB, linkA.m_linked_tiles);
			// The only way to the goal is the link between the rows.
			Until(p, () => RepinTile == linkB, 10f, "over the link");
			Until(p, () => p.Logged("Loaded scene: a4_garden"), 15f, "goal of act 3");

			// Act 4: Repin heads for the tile under the cursor; the place on the way shows while he is in it.
			p.Do("frames 2");
			Assert.IsType<RepinPathAct4>(Repin.inst.repin_walk.m_repin_path);
			Tile underCursor = Level0().closestAvailableTile(Go("Cursor").transform.position, "base_layer");
			Assert.Equal(7, underCursor.xIndex());
			Until(p, () => Sprite("LocationSprite").color.a > 0f, 10f, "place shown");
			Until(p, () => RepinTile == underCursor, 10f, "at the cursor");
			Until(p, () => Sprite("LocationSprite").color.a == 0f, 3f, "place hidden again");
			// Idle there: the level light narrows.
			p.Do("seconds 2");
			Assert.True(Go("LevelLight").GetComponent<Light>().spotAngle < 2000f);
			// Each time the cursor moves away (4 units), he follows it again.
			foreach (var key in new[] { "LeftArrow", "RightArrow" })
			{
				p.Do("press " + key, "seconds 0.5", "release " + key, "seconds 0.5");
				Tile next = Level0().closestAvailableTile(Go("Cursor").transform.position, "base_layer");
				Assert.NotEqual(RepinTile, next);
				Until(p, () => RepinTile == next, 10f, "after the cursor");
			}
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheRitualLocksCameraAndCursorThenTheBellCallsRepin()
		{
			var p = new Play("a1_ritual").Do("frames 2");
			Assert.True(LevelManager.instance.cameraLocked);
			Assert.True(LevelManager.instance.m_cursor.isLocked);
			var bell = GameObject.FindGameObjectWithTag("bigBell").GetComponent<BigBell>();
			// Zoom out, pan, prayer: the prayer unlocks the bell, the cursor has come to it.
			Until(p, () => bell.m_unlocked, 10f, "the prayer unlocks the bell");
			Assert.Equal(1f, LevelManager.instance.GetComponent<tk2dCamera>().ZoomFactor);
			// The cursor, locked since the start, is freed when its power has come (4 s) and lights the bell.
			Until(p, () => LevelManager.instance.m_cursor.isHighlighting(), 8f, "the bell highlighted");
			p.Do("tap Space");
			Assert.True(bell.m_used);
			Assert.True(p.Logged("Sound: play BigIntroBell"));
			Assert.False(LevelManager.instance.cameraLocked);
			// Repin prays to the bell, then walks to it.
			Until(p, () => RepinTile.tile_data.name == "BigBell", 10f, "Repin at the bell");
			p.Do("tap Space");
			Assert.Equal(1, p.Log.Count(l => l == "Sound: play BigIntroBell"));
			Assert.True(NoException(p));
		}

		[Fact]
		public void TheBellStaysSilentUntilThePrayer()
		{
			var p = new Play("a1_ritual").Do("frames 2");
			var bell = GameObject.FindGameObjectWithTag("bigBell").GetComponent<BigBell>();
			var cursor = LevelManager.instance.m_cursor;
			// The cursor has been carried to the bell, but Repin has not prayed yet.
			Until(p, () => cursor.transform.position.x == Go("CursorTo").transform.position.x, 8f, "the cursor at the bell");
			Assert.False(bell.m_unlocked);
			p.Do("tap Space");
			Assert.False(bell.m_used);
			Assert.False(p.Logged("Sound: play BigIntroBell"));
		}

		[Fact]
		public void ChurchPiecesPlayTheirPartsAndAClickStandsTheIntroRepinUp()
		{
			var p = new Play("a1_church_pieces").Do("frames 2");
			var intro = Go("RepinIntro").GetComponent<tk2dAnimatedSprite>();
			Assert.Equal("RepinLying", intro.CurrentClip.name);
			Assert.True(LevelManager.instance.m_intro);
			// A click on the force field (at the view's centre) stands him up.
			p.Do("mouse 960 540", "click");
			Assert.Equal("RepinStand", intro.CurrentClip.name);

			// The white knight: Repin stops to look at it until its mirrors light, then walks on.
			Until(p, () => RepinTile.tile_data.name == "knight" && Repin.inst.repin_walk.dontUpdate, 5f, "Repin watches the knight");
			Until(p, () => Sprite("MirrorRight2").color.a == 1f, 15f, "the mirrors light");
			Assert.Equal(Go("KnightPoint").transform.position, Go("WhiteKnight").transform.position);
			Assert.False(Repin.inst.repin_walk.dontUpdate);
			// The wife runs her waypoints and holds the key on the fourth.
			Until(p, () => Go("WifeTrigger").GetComponent<WifeTrigger>().play_counter == 2, 10f, "the wife's run");
			Assert.Equal(Go("WifeWaypoint3").transform.position, Go("Wife").transform.position);
			// The church window: its close-up face plays and ends, freeing the camera; then the glass clip
			// sends Repin on to the goal.
			var glass = Go("ChurchWindow").GetComponent<tk2dSpriteAnimator>();
			Until(p, () => glass.CurrentClip != null && glass.CurrentClip.name == "Glass", 10f, "the window plays");
			var face = Go("OSF").GetComponent<tk2dSpriteAnimator>();
			Assert.Equal("WomanFace", face.CurrentClip.name);
			Assert.True(LevelManager.instance.cameraLocked);
			var waiting = Pos("Repin");
			Until(p, () => !face.Playing, 3f, "the face clip ends");
			Assert.False(LevelManager.instance.cameraLocked);
			Assert.False(LevelManager.instance.osfManager().isPlayingOsf());
			Assert.Equal(waiting, Pos("Repin"));
			Until(p, () => p.Logged("Loaded scene: a3_tower"), 15f, "on to the goal");
			Assert.True(NoException(p));
		}
	}
}

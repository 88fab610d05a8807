using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>Close-up overlays (OSF) in a1_inside_church and a1_church, and the overlay manager's rules.</summary>
	public sealed class OverlayTests : GameTest
	{
		// Save and the menu flag outlive a scene load: start each test from none.
		static int Count(Play p, string text) { return p.Log.Count(l => l.Contains(text)); }
		static Vector3 RepinAt() { return GameObject.FindWithTag("Repin").transform.position; }
		static string Current() { return LevelManager.instance.osfManager().current()?.name; }

		// Moves the cursor with the stick for some frames, then lets go.
		static string[] Stick(string xy, int frames) { return new[] { "stick " + xy, "frames " + frames, "stick 0 0", "frames 2" }; }

		[Fact]
		public void LettersAreTakenAndCombinedThenShoes_ThenRepinWalksOnToHisTarget()
		{
			var p = new Play("a1_inside_church");
			// letter_left fades in over Repin's head; the cursor meets its highlight, Activate puts it away.
			p.Do("frames 200").Do(Stick("1 1", 15)).Do("tap Space", "frames 400");
			Assert.Equal(1, Save.GetInt("letter_left", 0));
			Assert.Equal(1, Count(p, "Sound: play letter"));
			// letter_right comes in at the same place; when it closes, both halves make letter_combi play by itself.
			p.Do("tap Space", "frames 400");
			Assert.Equal(1, Save.GetInt("letter_right", 0));
			Assert.True(p.Logged("Sound: play locket_open"));
			Assert.Equal("letter_combi", Current());
			p.Do(Stick("0 -1", 8)).Do("tap Space", "frames 400");
			Assert.Equal(3, Count(p, "Sound: play letter"));
			// Repin walks on to the shoes, each closed with Activate.
			p.Do("tap Space", "frames 400", "tap Space", "frames 600");
			Assert.Equal(2, Count(p, "Sound: play shoe"));
			// No drawer on the way (DrawerOSF has no highlight and nothing closes it): he walks on to t1.
			Assert.False(p.Logged("Sound: play drawer_open"));
			Assert.False(LevelManager.instance.isOsfPlaying());
			Assert.Equal(new Vector2(7.2f, -3.6f), (Vector2)RepinAt());
			Assert.True(NoException(p));
		}

		[Fact]
		public void DrawerLocketAndKeyAreTakenAndCombined_ThenAutoSilentSelfPlayingAndPanelOverlaysLetRepinThrough()
		{
			var p = new Play("a1_church");
			p.Do("frames 200").Do(Stick("0.5 0.875", 30)).Do("tap Space", "frames 400");
			Assert.Equal(1, Save.GetInt("drawerLocket", 0));
			Assert.True(p.Logged("Sound: play drawer close"));
			Assert.Equal(0, Save.GetInt("drawerLocketKey", 0));
			p.Do(Stick("0 -1", 28)).Do("tap Space", "frames 200");
			// Taking the key completes the pair: the combined locket plays, the key turns in it on Activate.
			Assert.Equal(1, Save.GetInt("drawerLocketKey", 0));
			Assert.Equal("drawerLocketKeyCombined", Current());
			p.Do(Stick("1 0.6", 13)).Do("tap Space", "frames 400");
			Assert.True(p.Logged("Sound: play locket - key turn ambience"));
			Assert.NotEqual("drawerLocketKeyCombined", Current());
			// key1:auto takes its key without input, key2:silent plays nothing, the locket fades in and out by itself
			// and then clears the dark overlay; Repin stops at the first gate panel.
			Until(p, () => Current() == "locket");
			Until(p, () => Current() == null);
			p.Do("frames 40");
			Assert.Equal(0f, GameObject.FindWithTag("OSFOverlay").GetComponent<tk2dSprite>().color.a);
			Assert.Equal(3, Count(p, "Sound: play take_key"));
			Until(p, () => Current() == "undergroundGateStart");
			p.Do("frames 60");
			Assert.Equal("undergroundGateStart", Current());
			// Start, left and right panels each wait for Activate on their button, then the QR frame.
			p.Do(Stick("-0.5 0.96", 27)).Do("tap Space", "frames 400", "tap Space", "frames 400", "tap Space", "frames 400");
			Assert.Equal(6, Count(p, "Sound: play drawer_open"));
			Assert.Equal("qr_frame", Current());
			p.Do(Stick("0 -1", 30)).Do("tap Space", "frames 600");
			Assert.False(LevelManager.instance.isOsfPlaying());
			Assert.Equal(new Vector2(12.6f, -6.3f), (Vector2)RepinAt());
			Assert.True(NoException(p));
		}

		[Fact]
		public void AnUnknownNameIsRefusedAndLeavesNoOverlay()
		{
			var p = new Play("a1_inside_church");
			p.Do("frames 10");
			Assert.False(LevelManager.instance.playScript("no_such_overlay"));
			Assert.Null(LevelManager.instance.osfManager().current());
			Assert.False(LevelManager.instance.isOsfPlaying());
			// The formerly unregistered overlays are known by their names now.
			foreach (var name in new[] { "womanface", "feather", "fence", "rose", "painting_1", "painting_2", "painting_3", "shrine", "level2_frame", "wall_symbol", "wolf" })
			{
				Assert.True(LevelManager.instance.playScript(name), name);
				Assert.Equal(name, Current());
			}
			Assert.True(NoException(p));
		}

		[Fact]
		public void OneOverlayAtATime()
		{
			var p = new Play("a1_inside_church");
			p.Do("frames 200");
			Assert.Equal("letter_left", Current());
			// Asking for the running overlay again leaves it alone; another one takes its place.
			Assert.True(LevelManager.instance.playScript("letter_left"));
			Assert.Equal("letter_left", Current());
			Assert.True(LevelManager.instance.playScript("wolf"));
			Assert.Equal("wolf", Current());
			p.Do("frames 60");
			Assert.True(LevelManager.instance.isOsfPlaying());
			Assert.True(NoException(p));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Game.Tests
{
	/// <summary>The decorative behaviours in a level, one test a group of behaviours, and the editor and debug tools.</summary>
	public sealed class DecorTests : GameTest
	{

		// Runs n frames, taking a sample after each.
		static List<T> Sample<T>(Play p, int n, Func<T> f)
		{
			var list = new List<T>();
			for (int i = 0; i < n; i++) { p.Do("frames 1"); list.Add(f()); }
			return list;
		}

		[Fact]
		public void SpritesPulseFadeAndFlicker()
		{
			var p = new Play("a1_coast").Do("frames 1");
			Assert.InRange(Go("RandomFrame").GetComponent<tk2dSpriteAnimator>().CurrentFrame, 1, 7);  // never frame 0
			p.Do("frames 89");
			Assert.InRange(Alpha("Pulse"), 0.4f, 0.6f);                      // fading out in its second second
			var flicker = Sample(p, 120, () => Alpha("FireFlicker"));
			Assert.All(flicker, a => Assert.InRange(a, 0.5f, 1f));
			Assert.True(flicker.Distinct().Count() > 20);
			Assert.Equal(Alpha("FireFlicker"), Alpha("FireFlickerGlow"), 2);
			Assert.True(Sample(p, 60, () => Alpha("LampLight")).Distinct().Count() > 10);
			Assert.InRange(Go("RandomScale").transform.localScale.x, 0.965f, 1.035f);
			Assert.NotEqual(1f, Go("RandomScale").transform.localScale.x);
			Assert.False(Go("DarkCorners").activeSelf);                         // the level turns them off
			Assert.Equal(4, LevelManager.instance.camera_move_feedback.sprites.Count);
			// The light's twinkle has jumped somewhere in its box; the colour blend grows as the camera
			// pans towards its end.
			Assert.NotEqual(new Vector2(5f, 3f), (Vector2)Pos("StaticLightTwinkle(Clone)"));
			float blend = LevelManager.instance.amplify_color.BlendAmount;
			Assert.Equal(0.5f, blend, 2);
			p.Do("stick 1 0", "seconds 2", "stick 0 0", "frames 1");
			Assert.True(LevelManager.instance.amplify_color.BlendAmount > blend + 0.1f);
			Assert.True(NoException(p));
		}

		[Fact]
		public void MoversFollowOrbitAndDrift()
		{
			var p = new Play("a1_coast").Do("frames 2");
			var start = new Dictionary<string, Vector3>();
			foreach (var n in new[] { "Fish", "Butterfly", "PortalSparkle", "RotateAround" }) start[n] = Pos(n);
			p.Do("mouse 960 540", "seconds 8");
			Assert.Equal(start["Fish"].x - 2f, Pos("Fish").x, 1);               // 0.5 left every 2 s
			Assert.NotEqual(start["Butterfly"], Pos("Butterfly"));
			Assert.True(Go("ButterflyArea").GetComponent<CircleCollider2D>().OverlapPoint(Pos("Butterfly")));
			Assert.NotEqual(start["PortalSparkle"], Pos("PortalSparkle"));
			Assert.NotEqual(start["RotateAround"], Pos("RotateAround"));
			Assert.Equal(1f, Vector2.Distance(Pos("RotateAround"), Pos("OrbitCentre")), 2);
			Assert.Equal(1f, ((Vector2)Pos("CursorBeginning")).magnitude, 2);
			Assert.NotEqual(0f, Go("Rotation").transform.localEulerAngles.z);
			// Sun wheel rings turn both ways; the target tile's coastScene callback faded the wheel in.
			Assert.Equal(360f - Go("SunWheelInner").transform.localEulerAngles.z, Go("SunWheelOuter").transform.localEulerAngles.z, 1);
			Assert.Equal("t1", Repin.inst.onTile.tile_data.name);
			Assert.Equal(1f, Alpha("SunWheel"), 2);
			// Followers: Repin (x, y; and in front of him), the camera, the cursor's x, the mouse.
			Assert.Equal((Vector2)Pos("Repin"), (Vector2)Pos("FollowRepin"));
			Assert.Equal(Pos("Repin").z - 0.5f, Pos("OnTopOf").z, 3);
			Assert.Equal(new Vector2(1.5f, -0.5f), (Vector2)Pos("MaskMovement"));
			p.Do("stick 1 0", "seconds 2", "stick 0 0", "frames 1");
			Assert.Equal(Pos("LevelCamera"), Pos("FollowCamera"));
			Assert.True(Pos("FixedPosition").x > 5f);
			Assert.Equal(2.5f, Pos("FixedPosition").y, 3);
			Assert.True(NoException(p));
		}

		[Fact]
		public void StaticAndSideFogMoveOnlyOnceTheirPortalOrTelescopeStartsThem()
		{
			// The telescope's side fog bobs while its view is open and goes back when it closes.
			var p = new Play("a1_coast_first").Do("frames 2");
			float fogY = Pos("SideFog").y;
			p.Do("seconds 4");                                                  // Repin at the telescope: the view opened
			Assert.NotEqual(fogY, Pos("SideFog").y);
			p.Do("tap Space", "seconds 3");
			Assert.Equal(fogY, Pos("SideFog").y, 3);

			// The static over the entrance portal stays put until the portal opens, then drifts up.
			p = new Play("a1_apartment_second").Do("frames 2");
			float staticY = Pos("PortalStatic").y;
			Until(p, "Sound: play ElectricityStart", 20f);                   // both sides lit: the portal opens
			Assert.Equal(staticY, Pos("PortalStatic").y);
			Assert.Contains(Sample(p, 600, () => Pos("PortalStatic").y), y => y > staticY + 0.5f);   // within 10 s
			Assert.True(NoException(p));
		}

		[Fact]
		public void FireSparksRiseAndPooledAnimationsWait()
		{
			var p = new Play("a1_coast").Do("frames 2");
			var sparks = Engine.AllGameObjects().Where(g => g.name == "PowerParticle(Clone)").ToList();
			Assert.Equal(3, sparks.Count);
			var heights = Sample(p, 120, () => sparks.Max(s => s.transform.position.y));
			Assert.True(heights.Max() > 3f);                                    // 1.5 up from the fire
			Assert.Contains(Sample(p, 120, () => sparks.Max(s => s.GetComponent<tk2dSprite>().color.a)), a => a > 0.5f);
			// The fire pedestal: registered, playing; when a block uncovers it, it expands and goes back.
			var fire = LevelManager.instance.closestFire(new Vector2(4f, 2f));
			Assert.Equal("FireRandom", fire.name);
			fire.expand();
			var anim = fire.GetComponent<tk2dSpriteAnimator>();
			Assert.Equal("firePedestalExpand", anim.CurrentClip.name);
			p.Do("frames 30");
			Assert.Equal("Loop", anim.CurrentClip.name);
			Assert.True(anim.Playing);
			// The pool holds its two hidden instances.
			var puffs = Engine.AllGameObjects().Where(g => g.name == "DecorPuff(Clone)").ToList();
			Assert.Equal(2, puffs.Count);
			Assert.All(puffs, g => Assert.Equal(0f, g.GetComponent<tk2dSprite>().color.a));
			Assert.True(NoException(p));
		}

		[Fact]
		public void CamerasTrailsAndParallax()
		{
			var p = new Play("a1_coast").Do("frames 30");
			Assert.Equal(DepthTextureMode.Depth, Go("MotionBlurCamera").GetComponent<Camera>().depthTextureMode);
			Assert.Same(Go("OSFCameraPoint").GetComponent<OSFCamera>(), OSFCamera.osfCameraFromId("coastBox"));
			Assert.Contains(Go("RealtimeSprite").GetComponent<RealtimeSprite>(), LevelManager.instance.m_realtime_sprite);
			Assert.True(p.Logged("Starting gazePoint"));
			// A moving body leaves five copies, each fainter; at rest they fade one by one and go.
			var copies = Go("MotionBlur").GetComponentsInChildren<FadeInTime>().Where(f => f.transform.parent == Go("MotionBlur").transform).ToList();
			Assert.Equal(5, copies.Count);
			Assert.Equal(0.35f, copies[0].GetComponent<tk2dSprite>().color.a, 2);
			Assert.Equal(0.2f, copies[1].GetComponent<tk2dSprite>().color.a, 2);
			Assert.Single(Engine.AllGameObjects(), g => g.GetComponent<MotionBlurHandler>() != null);   // a copy is only a sprite
			Go("MotionBlur").GetComponent<Rigidbody>().velocity = Vector3.zero;
			p.Do("frames 30");
			Assert.DoesNotContain(Engine.AllGameObjects(), g => g.name == "MotionBlur(Clone)");
			// The camera pans right: the motion blur camera keeps up, the parallax layer goes half as far back.
			float camX = Pos("LevelCamera").x, layerX = Pos("Paralax").x;
			p.Do("stick 1 0", "seconds 2", "stick 0 0", "frames 5");
			float moved = Pos("LevelCamera").x - camX;
			Assert.True(moved > 1f);
			Assert.Equal(Pos("LevelCamera").x, Pos("MotionBlurCamera").x, 3);
			Assert.Equal(layerX - moved * 0.5f, Pos("Paralax").x, 2);
			Assert.True(NoException(p));
		}

		[Fact]
		public void EditorToolsAndLevelDebugView()
		{
			var p = new Play("editor_tools").Do("frames 1");
			var grid = Go("Grid").GetComponent<Grid>();
			Assert.Equal(24, grid.tile_data_container.tile_data_layer_value[0].Count);
			// A click in the scene view marks the nearest tile of the current layer.
			p.Do("mouse 960 540", "click");
			Assert.Equal(new Vector2(0f, 3f), grid.m_marked_tile.tile_index);
			Assert.Equal(new Vector2(1.8f, 0.9f), grid.m_marked_tile.position);
			// A layer added, then removed; the last layer stays.
			p.Do("tap L");
			Assert.Equal(new[] { "base_layer", "layer1" }, grid.getLayerNames());
			p.Do("tap K", "tap K");
			Assert.Equal(new[] { "base_layer" }, grid.getLayerNames());
			// The tiler lays its prefab out a sprite's size apart, and clears it.
			p.Do("tap P");
			var tiler = Go("Tiler").transform;
			Assert.Equal(6, tiler.childCount);
			Assert.Equal(new Vector3(-4f + 2 * 1.2f, -3f + 0.6f, 0f), tiler.GetChild(5).position);
			p.Do("tap C");
			Assert.Equal(0, tiler.childCount);
			// OSFStart played the prefab's stage: the sprite moved to its target and faded.
			Assert.True(p.Logged("Play Action 4"));
			p.Do("press UpArrow", "seconds 2", "release UpArrow", "frames 1");
			Assert.Equal(new Vector3(2f, 1f, 0f), Pos("OSFSprite"));
			Assert.Equal(0f, Alpha("OSFSprite"));
			Assert.Equal(2f, Go("BlurPlane").GetComponent<Renderer>().material.GetFloat("_blurSizeXY"), 1);
			Assert.True(Pos("ScrollingTest").y < 4f - 5f * 2f);
			Assert.Contains("a1_coast", Go("ReadSceneNames").GetComponent<ReadSceneNames>().scenes);
			Assert.True(NoException(p));

			// The level with LevelManager's debug tiles (no tile sprites) and FPS label still plays.
			p = new Play("a1_coast_debug").Do("seconds 5");
			Assert.DoesNotContain(Engine.AllGameObjects(), g => g.GetComponent<tk2dSprite>() != null && (Vector2)g.transform.position == new Vector2(0.6f, -0.3f));
			Assert.Equal("t1", Repin.inst.onTile.tile_data.name);
			Assert.True(NoException(p));
		}
	}
}

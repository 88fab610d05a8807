using System;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// The level select scene "level_menu": a ring of 29 level circles run by Sephirot, two
	/// preview sprites that cross-fade, a fade sprite, the side arrows (left_en/right_en) and the marker of
	/// the selected circle; a stick cursor (LevelMenuCursor) with the left/right colliders; the camera
	/// bounds; drifting tree nodes joined by lines (LevelMenuSelection) behind it all.
	/// </summary>
	public static partial class Scenes
	{
		static partial void RegisterLevelSelect()
		{
			// Holding Activate over a side collider turns the ring in LevelMenuCursor.Update, and the same
			// press starts the selected level in Sephirot.Update: the cursor goes first so that the door
			// saved and the scene loaded belong to the same (already turned) entry.
			Engine.ExecutionOrder[typeof(LevelMenuCursor)] = -1;
			Engine.AddScene("level_menu", LevelMenuBuilder.Build);
		}

		// Helpers in their own class, clear of the names other scene files give theirs.
		static class LevelMenuBuilder
		{
			/// <summary>Entries in Sephirot's level list (its Start adds 29); the ring needs one circle each.</summary>
			const int LevelCount = 29;

			public static void Build()
			{
				var names = new string[7 + LevelCount];
				names[0] = "level_menu_circ";
				names[1] = "level_menu_node";
				names[2] = "level_menu_active";
				names[3] = "level_menu_arrow";
				names[4] = "level_menu_arrow_glow";
				names[5] = "level_menu_fade";
				names[6] = "level_menu_cursor";
				for (int i = 1; i <= LevelCount; i++) names[6 + i] = "level_menu_img_" + i;
				var coll = tk2dSpriteCollectionData.Create("LevelMenuSprites", new Vector2(1f, 1f), names);

				// Background: the tree's nodes drift around their places, each drawing a line to the next.
				var tree = new GameObject("Tree");
				Vector2[] nodes = { new Vector2(0f, 4f), new Vector2(2f, 3f), new Vector2(-2f, 3f), new Vector2(2f, 1f), new Vector2(-2f, 1f),
					new Vector2(0f, 0f), new Vector2(2f, -1.5f), new Vector2(-2f, -1.5f), new Vector2(0f, -2.5f), new Vector2(0f, -4f) };
				LevelMenuSelection previous = null;
				for (int i = 0; i < nodes.Length; i++)
				{
					var node = Sprite(tree, "Node_" + i, coll, "level_menu_node", 1f, new Vector3(nodes[i].x, nodes[i].y, 3f)).gameObject;
					node.AddComponent<LineRenderer>();
					var selection = node.AddComponent<LevelMenuSelection>();
					if (previous != null) previous.next_level = node;
					previous = selection;
				}

				// Preview of the selected level: two sprites, the shown one and the one fading in next.
				var first = Sprite(null, "LevelImageFirst", coll, "level_menu_img_1", 1f, new Vector3(0f, 0f, 1f));
				var second = Sprite(null, "LevelImageSecond", coll, "level_menu_img_1", 1f, new Vector3(0f, 0f, 1f));
				second.color = new Color(1f, 1f, 1f, 0f);

				// The ring: circle i clockwise from the top, where the selected entry's circle sits.
				var sephirotGo = new GameObject("Sephirot");
				var sephirot = sephirotGo.AddComponent<Sephirot>();
				for (int i = 0; i < LevelCount; i++)
				{
					float a = (90f - i * 360f / LevelCount) * Mathf.Deg2Rad;
					var circle = Sprite(sephirotGo, "Circle_" + (i + 1), coll, "level_menu_node", 1f, new Vector3(4f * Mathf.Cos(a), 4f * Mathf.Sin(a), 0f)).gameObject;
					circle.AddComponent<LevelMenuCircle>().sprite_data = coll;
					sephirot.level_circles.Add(circle.GetComponent<tk2dSprite>());
				}
				sephirot.level_image_first = first;
				sephirot.level_image_second = second;
				sephirot.active_circ = Sprite(null, "ActiveCircle", coll, "level_menu_active", 1f, new Vector3(0f, 4f, -0.5f));
				sephirot.left_en = Arrow(coll, "LeftEnabled", -6.5f);
				sephirot.right_en = Arrow(coll, "RightEnabled", 6.5f);

				// Side colliders for the cursor: the first child sprite stays, the others light up on hover.
				var left = SideCollider(coll, "LeftCollider", -6.5f);
				var right = SideCollider(coll, "RightCollider", 6.5f);

				var cursorGo = Sprite(null, "LevelMenuCursor", coll, "level_menu_cursor", 1f, new Vector3(0f, 0f, -1f)).gameObject;
				var cursor = cursorGo.AddComponent<LevelMenuCursor>();
				cursor.white = cursorGo.GetComponent<tk2dSprite>();
				cursor.black = Sprite(cursorGo, "CursorBlack", coll, "level_menu_cursor", 1f, cursorGo.transform.position);
				cursor.black.color = Color.black;
				cursor.left_collider = left;
				cursor.right_collder = right;
				cursor.sephirot = sephirot;

				// Camera bounds just outside the view (16:9, half-height 5).
				var bounds = new GameObject("Bounds");
				Wall(bounds, "cameraBoundsTop", new Vector3(0f, 5.5f, 0f));
				Wall(bounds, "cameraBoundsDown", new Vector3(0f, -5.5f, 0f));
				Wall(bounds, "cameraBoundsLeft", new Vector3(-9.5f, 0f, 0f));
				Wall(bounds, "cameraBoundsRight", new Vector3(9.5f, 0f, 0f));

				// Black over everything: Sephirot fades it out at Start and in before a scene change.
				var fade = Sprite(null, "Fade", coll, "level_menu_fade", 1f, new Vector3(0f, 0f, -5f));
				fade.scale = new Vector3(20f, 12f, 1f);
				sephirot.fadeout = fade;

				// The camera last, so that it is tk2dCamera.Instance.
				var cam = new GameObject("LevelMenuCamera") { tag = "MainCamera" };
				cam.transform.position = new Vector3(0f, 0f, -10f);
				cam.AddComponent<Camera>().orthographicSize = 5f;
				cam.AddComponent<tk2dCamera>();
			}

			static tk2dSpriteAnimator Arrow(tk2dSpriteCollectionData coll, string name, float x)
			{
				var go = Sprite(null, name, coll, "level_menu_arrow_glow", 1f, new Vector3(x, 0f, -0.5f)).gameObject;
				go.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
				return go.AddComponent<tk2dSpriteAnimator>();
			}

			static CircleCollider2D SideCollider(tk2dSpriteCollectionData coll, string name, float x)
			{
				var go = new GameObject(name);
				go.transform.position = new Vector3(x, 0f, -0.5f);
				var collider = go.AddComponent<CircleCollider2D>();
				collider.radius = 1f;
				Sprite(go, name + "Icon", coll, "level_menu_arrow", 1f, go.transform.position);
				Sprite(go, name + "Glow", coll, "level_menu_arrow_glow", 1f, go.transform.position).color = new Color(1f, 1f, 1f, 0f);
				return collider;
			}
		}
	}
}

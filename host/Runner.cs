using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	/// <summary>
	/// Runs the game on the engine stand-in: sets up the registries and reads the host's commands
	/// (frames, seconds, press, release, tap, stick, button, unbutton, mouse, click, touch, untouch, dump, console, quit).
	/// </summary>
	public class Runner
	{
		public bool Ended { get; private set; }

		public Runner(string persistentDataPath)
		{
			Directory.CreateDirectory(persistentDataPath);
			// Scenes.Register returns at once on a second call, so building another Runner in the
			// same process does not register the scenes twice.
			Scenes.Register();
			Engine.Reset(Path.Combine(RepoRoot(), "Assets"), persistentDataPath);
			HostDevice.Reset();
			DarkTonic.MasterAudio.MasterAudio.HostReset();
		}

		/// <summary>The folder holding Game.sln (Application.dataPath is its Assets/).</summary>
		public static string RepoRoot()
		{
			// Walks up from the build output folder; if no ancestor holds Game.sln, the working
			// directory is used, and Assets is then looked for there.
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
					return dir.FullName;
			return Directory.GetCurrentDirectory();
		}

		public void Start(string scene)
		{
			Engine.LoadScene(scene);
		}

		public void Frames(int n)
		{
			// Stops early once Ended is set, so 'frames 100' where the third step requests a quit
			// runs only three steps.
			for (int i = 0; i < n && !Ended; i++)
			{
				Engine.Step();
				Ended = Engine.QuitRequested;
			}
		}

		/// <summary>Runs one command line; '#' starts a comment.</summary>
		public void Command(string line)
		{
			// 'tap Space # jump' runs 'tap Space'; a line that is only a comment becomes empty and
			// is skipped.
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash);
			line = line.Trim();
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || Ended) return;
			// A missing argument or an unparsable number, key or control name throws inside Run;
			// it is logged with the line, and the runner carries on with the next line.
			try
			{
				Run(w, line);
			}
			catch (Exception e)
			{
				Engine.Log("Bad command '" + line + "': " + e.Message);
			}
		}

		void Run(string[] w, string line)
		{
			switch (w[0])
			{
				case "frames": Frames(int.Parse(w[1])); break;
				// Sixty frames a second: 'seconds 0.5' gives 30 frames, and 'seconds 0.01' rounds
				// 0.6 up to 1.
				case "seconds": Frames((int)Math.Round(F(w[1]) * 60)); break;
				case "press": HostInput.SetKey(Key(w[1]), true); break;
				case "release": HostInput.SetKey(Key(w[1]), false); break;
				// Holds the key for one frame, then releases it for one frame, so the game sees
				// both edges; a tap costs two frames.
				case "tap": HostInput.SetKey(Key(w[1]), true); Frames(1); HostInput.SetKey(Key(w[1]), false); Frames(1); break;
				case "stick": HostDevice.SetStick(F(w[1]), F(w[2])); break;
				case "button": HostDevice.SetControl(Control(w[1]), true); break;
				case "unbutton": HostDevice.SetControl(Control(w[1]), false); break;
				case "mouse": HostInput.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0)); break;
				case "click": HostInput.SetMouseButton(0, true); Frames(1); HostInput.SetMouseButton(0, false); Frames(1); break;
				case "touch": HostInput.SetTouches(new UnityEngine.Touch { fingerId = 0, position = new Vector2(F(w[1]), F(w[2])), phase = TouchPhase.Began }); break;
				case "untouch": HostInput.SetTouches(); break;
				// The words after 'dump' are rejoined with single spaces, so a name with doubled
				// spaces is not found.
				case "dump": Engine.Log(w.Length > 1 ? DumpObject(string.Join(" ", w.Skip(1))) : DumpScene()); break;
				case "console": Engine.Log(ConsoleCommandsRepository.Instance.ExecuteCommand(string.Join(" ", w.Skip(1)))); break;
				// Ended is set directly, so no later command runs even though no frame is stepped.
				case "quit": Application.Quit(); Ended = true; break;
				default: Engine.Log("Unknown command: " + line); break;
			}
		}

		/// <summary>
		/// '0.5' parses the same under any locale; key and control names ignore case.
		/// </summary>
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }
		static InputControlType Control(string s) { return (InputControlType)Enum.Parse(typeof(InputControlType), s, true); }

		/// <summary>Every object of the scene: name, tag, active, position, indented under its parent.</summary>
		public static string DumpScene()
		{
			var sb = new System.Text.StringBuilder("Scene " + Application.loadedLevelName + ":\n");
			// Only root objects start a tree; children are reached through DumpTree, two more
			// spaces per level.
			foreach (var go in Engine.AllGameObjects().Where(g => g.transform.parent == null))
				DumpTree(sb, go.transform, 1);
			return sb.ToString().TrimEnd();
		}

		static void DumpTree(System.Text.StringBuilder sb, Transform t, int depth)
		{
			sb.Append(new string(' ', depth * 2)).Append(Header(t.gameObject)).Append('\n');
			for (int i = 0; i < t.childCount; i++)
				DumpTree(sb, t.GetChild(i), depth + 1);
		}

		/// <summary>One object: its components and their public fields.</summary>
		public static string DumpObject(string name)
		{
			// Only the first object with that exact name is shown.
			var go = Engine.AllGameObjects().FirstOrDefault(g => g.name == name);
			if (go == null) return "No object named " + name;
			var sb = new System.Text.StringBuilder();
			sb.Append(Header(go)).Append('\n');
			foreach (var c in go.GetComponents<Component>())
			{
				sb.Append("  ").Append(c.GetType().Name).Append('\n');
				foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					sb.Append("    ").Append(f.Name).Append(" = ").Append(Show(f.GetValue(c))).Append('\n');
				// The state that stand-ins keep behind properties (a sprite's colour, a text, a scale).
				for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (var pr in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
						if (pr.CanRead && pr.GetIndexParameters().Length == 0 && pr.Name != "material" && pr.Name != "mesh")
							sb.Append("    ").Append(pr.Name).Append(" = ").Append(Property(pr, c)).Append('\n');
			}
			return sb.ToString().TrimEnd();
		}

		// name [tag] active|inactive (x, y, z)
		static string Header(GameObject go)
		{
			var p = go.transform.position;
			return go.name + " [" + go.tag + "] " + (go.activeInHierarchy ? "active" : "inactive")
				+ string.Format(CultureInfo.InvariantCulture, " ({0:0.###}, {1:0.###}, {2:0.###})", p.x, p.y, p.z);
		}

		static string Property(PropertyInfo pr, object c)
		{
			// A getter that throws is reported in place of its value, so one property does not
			// abort the dump.
			try { return Show(pr.GetValue(c)); }
			catch (TargetInvocationException e) { return "(throws " + e.InnerException.GetType().Name + ": " + e.InnerException.Message + ")"; }
		}

		static string Show(object v)
		{
			// Checked before the null test: a destroyed Unity object compares equal to null
			// through its overloaded operator and shows as "null".
			if (v is UnityEngine.Object o) return o == null ? "null" : o.name;
			if (v == null) return "null";
			if (v is string s) return "\"" + s + "\"";
			// Strings are caught above, so only other collections get here; each is cut to its
			// first 20 items, each shown recursively.
			if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Take(20).Select(Show)) + "]";
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}
	}
}

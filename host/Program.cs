using System;
using System.IO;

namespace Host
{
	/// <summary>
	/// The program: plays the engine's part. Options: --scene NAME (start scene, default the boot scene),
	/// --script FILE (commands, else standard input), --data DIR (persistentDataPath).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = Scenes.Boot, script = null;
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-host");
			for (int i = 0; i < args.Length; i++)
			{
				string a = args[i];
				string next = i + 1 < args.Length ? args[i + 1] : null;
				if (next == null && a.StartsWith("--")) { Console.Error.WriteLine("missing value for " + a); return 2; }
				switch (a)
				{
					case "--scene": scene = next; i++; break;
					case "--script": script = next; i++; break;
					case "--data": data = next; i++; break;
					default: Console.Error.WriteLine("unknown option " + a); return 2;
				}
			}
			var runner = new Runner(data);
			runner.Start(scene);
			TextReader reader = script != null ? new StreamReader(script) : Console.In;
			string line;
			while (!runner.Ended && (line = reader.ReadLine()) != null)
				runner.Command(line);
			return 0;
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the host in a scene with a fresh temporary persistentDataPath and keeps its log.</summary>
	public sealed class Play
	{
		public readonly Runner Runner;
		public readonly List<string> Log = new List<string>();
		public readonly string DataPath;

		public Play(string scene, string dataPath = null)
		{
			DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Runner = new Runner(DataPath);
			Engine.Log = Log.Add;
			Runner.Start(scene);
		}

		/// <summary>Runs host commands, one a line.</summary>
		public Play Do(params string[] commands)
		{
			foreach (var c in commands) Runner.Command(c);
			return this;
		}

		public bool Logged(string text) => Log.Exists(l => l.Contains(text));
	}
}

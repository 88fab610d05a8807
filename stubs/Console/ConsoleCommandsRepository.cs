using System.Collections.Generic;

// Stand-in for the in-game developer console's ConsoleCommandsRepository (its command registry): the
// game registers its commands by name (PavilionConsoleCommands.Start); a typed line runs the command named
// by its first word with the other words as arguments and answers the command's text.
public delegate string ConsoleCommandCallback(params string[] args);

public class ConsoleCommandsRepository
{
	static ConsoleCommandsRepository instance;

	readonly Dictionary<string, ConsoleCommandCallback> commands = new Dictionary<string, ConsoleCommandCallback>();

	public static ConsoleCommandsRepository Instance
	{
		get
		{
			if (instance == null)
				instance = new ConsoleCommandsRepository();
			return instance;
		}
	}

	public void RegisterCommand(string command, ConsoleCommandCallback callback)
	{
		commands[command] = callback;
	}

	/// <summary>Runs a typed line: the first word names the command, the rest are its arguments.</summary>
	public string ExecuteCommand(string line)
	{
		string[] words = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return string.Empty;
		ConsoleCommandCallback callback;
		if (!commands.TryGetValue(words[0], out callback))
			return "Unknown command: " + words[0];
		string[] args = new string[words.Length - 1];
		System.Array.Copy(words, 1, args, 0, args.Length);
		return callback(args);
	}
}

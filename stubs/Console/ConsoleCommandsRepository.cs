// Stand-in for the in-game developer console's ConsoleCommandsRepository (command registry): a
// singleton dictionary from command name to callback, so that a registered command can be run.
using System;
using System.Collections.Generic;

// A console command: takes the words after the command name, returns the text to show.
public delegate string ConsoleCommandCallback(params string[] args);

public class ConsoleCommandsRepository
{
	static ConsoleCommandsRepository instance;

	public static ConsoleCommandsRepository Instance
	{
		get
		{
			if (instance == null)
				instance = new ConsoleCommandsRepository();
			return instance;
		}
	}

	readonly Dictionary<string, ConsoleCommandCallback> commands = new Dictionary<string, ConsoleCommandCallback>();

	public void RegisterCommand(string command, ConsoleCommandCallback callback)
	{
		commands[command] = callback;
	}

	public bool HasCommand(string command)
	{
		return commands.ContainsKey(command);
	}

	public string ExecuteCommand(string command, params string[] args)
	{
		ConsoleCommandCallback callback;
		if (!commands.TryGetValue(command, out callback))
			return "Command " + command + " not found.";
		return callback(args);
	}
}

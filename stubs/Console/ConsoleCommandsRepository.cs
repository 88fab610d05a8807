// Stand-in for the in-game developer console's ConsoleCommandsRepository (its command registry): the
// game only takes the singleton (PavilionConsoleCommands.Start) and registers nothing with it.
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
}

// Stand-in for the Google Play Games plug-in for Unity (PlayGamesPlatform, PlayGamesClientConfiguration,
// IEventsClient; sign-in service, not rebuilt): there is no client here. Activation and configuration
// are accepted (nothing uses them); an incremented event is logged.
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using UnityEngine.Hosting;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform();
		}

		// Makes this platform the one Social uses; there is no service behind it here.
		public static PlayGamesPlatform Activate()
		{
			if (DebugLogEnabled)
				Engine.Log("PlayGamesPlatform: activated (no sign-in service here)");
			return Instance;
		}

		readonly IEventsClient events = new LoggedEvents();

		public IEventsClient Events
		{
			get { return events; }
		}

		class LoggedEvents : IEventsClient
		{
			public void IncrementEvent(string eventId, uint stepsToIncrement)
			{
				Engine.Log("PlayGamesPlatform: event " + eventId + " +" + stepsToIncrement + " (not sent: no service here)");
			}
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	// Nothing reads a configuration back, so the builder's settings are not kept.
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder RequireGooglePlus()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}

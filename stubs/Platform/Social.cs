// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms.ILocalUser (Unity's
// social API; sign-in service, not rebuilt): there is no service here, so authentication answers
// false and an achievement report is logged and answers false.
using System;
using UnityEngine.Hosting;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Engine.Log("Social: achievement " + achievementID + " progress " + progress + " (not reported: no service here)");
			if (callback != null)
				callback(false);
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				Engine.Log("Social: sign-in failed (no service here)");
				if (callback != null)
					callback(false);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

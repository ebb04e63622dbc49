// Stand-in for Unity's Social API (leaderboard and sign-in service, not rebuilt): sign-in answers
// "not signed in" unless a test allows it; a reported score and the board are kept and answered.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();

		/// <summary>Set by a test: the next Authenticate signs in.</summary>
		public static bool signInAllowed;
		public static long reportedScore = -1;
		public static string reportedBoard;
		public static int leaderboardShown;

		public static ILocalUser localUser
		{
			get { return user; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated)
			{
				reportedScore = score;
				reportedBoard = board;
			}
			if (callback != null)
				callback(user.authenticated);
		}

		public static void ShowLeaderboardUI()
		{
			leaderboardShown++;
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = signInAllowed;
				if (callback != null)
					callback(authenticated);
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

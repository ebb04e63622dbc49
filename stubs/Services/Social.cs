// Stand-in for Unity's Social API (leaderboard and sign-in service, not rebuilt): the local user is
// signed in when the game authenticates, unless a test makes it refuse; a reported score and the
// board are kept and answered.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();

		/// <summary>Set by a test: the next Authenticate refuses.</summary>
		public static bool signInRefused;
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
				authenticated = !signInRefused;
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

// The host's session: starts the game (scene 0, then the loop) and carries out the commands read
// from standard input; the tests drive it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AdNetwork;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandIn;

namespace Example
{
	public class Game
	{
		public const float FrameTime = 1f / 30f;

		readonly Dictionary<string, int> logged = new Dictionary<string, int>();

		/// <summary>Saved state goes under dataPath (a default folder when null).</summary>
		public Game(string dataPath = null)
		{
			if (!string.IsNullOrEmpty(dataPath))
				Application.persistentDataPath = dataPath;
			Engine.RegisterScene(0, SplashScene.Build);
			Engine.RegisterScene(1, GameScene.Build);
			Engine.LoadScene(0);
		}

		public void Wait(float seconds)
		{
			Engine.Run(seconds, FrameTime);
		}

		/// <summary>A touch on the slope, below the middle of the screen, for one frame.</summary>
		public void Tap()
		{
			Engine.Tap(new Vector2(Engine.screenWidth * 0.5f, Engine.screenHeight * 0.35f));
			Engine.Step(FrameTime);
		}

		/// <summary>Clicks the active button of that name; false when none is on screen or it
		/// takes no touches.</summary>
		public bool Click(string name)
		{
			Button button = Find<Button>(name);
			Image image = button != null ? button.GetComponent<Image>() : null;
			if (button == null || (image != null && !image.raycastTarget))
				return false;
			Engine.Click(button);
			Engine.Step(FrameTime);
			return true;
		}

		public bool Drag(string name, float dx)
		{
			ScrollRect scroll = Find<ScrollRect>(name);
			if (scroll == null)
				return false;
			Engine.Drag(scroll, dx, FrameTime);
			return true;
		}

		public void Focus()
		{
			Engine.Focus();
			Engine.Step(FrameTime);
		}

		/// <summary>The first active object of that name, with the component, under the screens
		/// shown last first.</summary>
		public static T Find<T>(string name) where T : Component
		{
			return Engine.AllObjects().Reverse().Where(go => go.name == name && go.activeInHierarchy)
				.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		public string Execute(string line)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return "";
			float number;
			switch (words[0])
			{
				case "wait":
					if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						return "usage: wait SECONDS\n";
					Wait(number);
					return "";
				case "tap":
					Tap();
					return "";
				case "click":
					if (words.Length != 2)
						return "usage: click NAME\n";
					return Click(words[1]) ? "" : "error: no button " + words[1] + " on screen\n";
				case "drag":
					if (words.Length != 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						return "usage: drag NAME DX\n";
					return Drag(words[1], number) ? "" : "error: no scroll view " + words[1] + " on screen\n";
				case "focus":
					Focus();
					return "";
				case "screen":
					return Report.Screen();
				case "log":
					return Log();
				default:
					return "error: unknown command " + words[0] + " (wait, tap, click, drag, focus, screen, log, quit)\n";
			}
		}

		/// <summary>What the stand-ins kept since the last log.</summary>
		public string Log()
		{
			StringBuilder text = new StringBuilder();
			Take(text, "sound", AudioSource.history);
			Take(text, "ads", AdNetworkSdk.log);
			Take(text, "store", StandInStore.log);
			Take(text, "url", Application.openedUrls);
			Take(text, "device", AndroidJavaObject.calls);
			Take(text, "error", Engine.Errors);
			if (Social.reportedScore >= 0)
				text.Append("leaderboard: score " + Social.reportedScore + " on " + Social.reportedBoard + "\n");
			if (Social.leaderboardShown > 0)
				text.Append("leaderboard: shown " + Social.leaderboardShown + " times\n");
			return text.ToString();
		}

		void Take(StringBuilder text, string kind, List<string> entries)
		{
			int from;
			logged.TryGetValue(kind, out from);
			if (from > entries.Count)
				from = 0;
			foreach (string entry in entries.Skip(from))
				text.Append(kind + ": " + entry.Split('\n')[0] + "\n");
			logged[kind] = entries.Count;
		}
	}
}

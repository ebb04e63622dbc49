// Shared start for the tests: the stand-ins emptied, Random seeded, PlayerPrefs in a temporary
// folder, and the game started by the host as `dotnet run --project example` does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AdNetwork;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Snowball.Tests
{
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "snowball-test-" + Guid.NewGuid().ToString("N"));
		protected Game game;

		protected GameTest()
		{
			AudioSource.history.Clear();
			AdNetworkSdk.log.Clear();
			AdNetworkSdk.noFill = false;
			AdNetworkSdk.skipVideo = false;
			StandInStore.log.Clear();
			Application.openedUrls.Clear();
			Application.trackingEnabled = true;
			AndroidJavaObject.calls.Clear();
			AndroidJavaObject.answers.Clear();
			RemoteSettings.values.Clear();
			Social.signInAllowed = false;
			Social.reportedScore = -1;
			Social.leaderboardShown = 0;
			UnityEngine.Random.InitState(7);
		}

		/// <summary>A new start of the app (statics as a new process has them), to the main menu.</summary>
		protected Game Start(bool toMainMenu = true)
		{
			Engine.Reset();
			foreach (Type type in typeof(DataManager).Assembly.GetTypes())
				for (Type t = type.BaseType; t != null; t = t.BaseType)
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ELBELIA.HMSingleton<>))
						t.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			foreach (FieldInfo field in typeof(ELBELIA.Purchaser).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
				field.SetValue(null, null);
			game = new Game(dataPath);
			if (toMainMenu)
				game.Wait(5f);
			return game;
		}

		protected static T Find<T>(string name) where T : Component
		{
			return Game.Find<T>(name);
		}

		protected static bool Shown(string name)
		{
			return Engine.AllObjects().Any(go => go.name == name && go.activeInHierarchy);
		}

		protected void Click(string name)
		{
			Assert.True(game.Click(name), "no button " + name + " on screen");
		}

		public void Dispose()
		{
			Assert.Empty(Engine.Errors);
			Engine.Reset();
			if (Directory.Exists(dataPath))
				Directory.Delete(dataPath, true);
		}
	}
}

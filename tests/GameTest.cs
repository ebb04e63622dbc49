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
			Application.advertisingId = "00000000-0000-4000-8000-000000000001";
			AndroidJavaObject.calls.Clear();
			AndroidJavaObject.answers.Clear();
			RemoteSettings.values.Clear();
			Social.signInRefused = false;
			Social.reportedScore = -1;
			Social.leaderboardShown = 0;
			UnityEngine.Random.InitState(7);
		}

		/// <summary>Saved state as an earlier session left it, before Start.</summary>
		protected void Saved(string key, int value)
		{
			Application.persistentDataPath = dataPath;
			PlayerPrefs.SetInt(key, value);
		}

		/// <summary>Puts an object on the slope by the game's own placing method.</summary>
		protected static void Place(string method, params object[] arguments)
		{
			typeof(GameplayController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Invoke(GameplayController.instance, arguments);
		}

		/// <summary>The names of the objects on the slope.</summary>
		protected static string[] OnSlope()
		{
			Transform content = (Transform)Build.Get(GameplayController.instance, "gameObjectsTransform");
			return content.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).ToArray();
		}

		/// <summary>A new start of the app (statics as a new process has them), to the main menu.</summary>
		protected Game Start(bool toMainMenu = true)
		{
			Engine.Reset();
			foreach (FieldInfo field in typeof(ELBELIA.Purchaser).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
				field.SetValue(null, null);
			game = new Game(dataPath);
			if (toMainMenu)
				game.Wait(5f);
			return game;
		}

		protected static PlayerController Ball
		{
			get { return PlayerController.instance; }
		}

		/// <summary>Play from the menus, until the ball waits for its first tap.</summary>
		protected void Play()
		{
			Click("btnPlay");
			game.Wait(6f);
			Assert.Equal(PlayerState.Wait, Ball.state);
		}

		/// <summary>Taps as a player would: a turn before the edge, or when a tree, hill, bear
		/// or pool lies in the ball's way and not in the other; stops when the ball dies.</summary>
		protected void Steer(float seconds)
		{
			for (float t = 0f; t < seconds && Ball.state != PlayerState.Dead; t += Game.FrameTime)
			{
				int direction = (int)Build.Get(Ball, "xDirection");
				Vector3 p = Ball.position;
				if (direction * p.x > 1.9f || (Blocked(p, direction) && !Blocked(p, -direction) && direction * p.x > -2f))
					game.Tap();
				else
					game.Wait(Game.FrameTime);
			}
		}

		static bool Blocked(Vector3 p, int direction)
		{
			int mask = (1 << 4) | (1 << 9) | (1 << 10);
			return Enumerable.Range(1, 12).Any(i => new[] { -0.45f, 0f, 0.45f }.Any(dx =>
				Physics2D.Raycast(new Vector2(p.x + direction * i * 0.12f + dx, p.y + i * 0.06f), Vector2.zero, 0f, mask).collider != null));
		}

		/// <summary>Lets the ball run off the slope.</summary>
		protected void Crash()
		{
			for (int i = 0; i < 90 && Ball.state != PlayerState.Dead; i++)
				game.Wait(Game.FrameTime);
			Assert.Equal(PlayerState.Dead, Ball.state);
		}

		/// <summary>A run that ends, through the continue popup's Close, at the game over.</summary>
		protected void ToGameOver(float steer = 0f)
		{
			Play();
			game.Tap();
			Steer(steer);
			Crash();
			game.Wait(3f);
			Click("btnClose");
			game.Wait(2f);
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

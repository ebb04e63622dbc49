/*
 * Covers the services around gameplay: singleton recreation, remote tuning of costs and gift
 * timing, ad placements and the daily rewarded limit, refreshing the advertising id on focus,
 * haptics and badge clearing. Most checks read AdNetworkSdk.log and AndroidJavaObject.calls rather
 * than what is on screen.
 */
using System.Linq;
using AdNetwork;
using ELBELIA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Snowball.Tests
{
	public class ServiceTests : GameTest
	{
		/// <summary>
		/// An empty subclass gives this test its own HMSingleton instance, apart from the game's
		/// singletons.
		/// </summary>
		class Probe : HMSingleton<Probe>
		{
		}

		[Fact]
		public void ASingletonDestroyedWithItsSceneIsMadeAgainWhenAsked()
		{
			GameObject placed = new GameObject("probe");
			Probe probe = placed.AddComponent<Probe>();
			Assert.Same(probe, Probe.Instance);
			Object.Destroy(placed);
			// Stepping a frame applies the destruction. Instance is then expected to build a new
			// object rather than return the destroyed one.
			UnityStandIn.Engine.Step(Example.Game.FrameTime);
			Assert.NotNull(Probe.Instance);
			Assert.NotSame(probe, Probe.Instance);
		}

		[Fact]
		public void RemoteSettingsTuneTheGame()
		{
			RemoteSettings.values["MiniGameCost"] = 50;
			// With the delay list "0 30", the next gift is 30 s away after one is claimed, so 1.5
			// s later the label reads 00:29.
			RemoteSettings.values["FreeGiftTimeDelay"] = "0 30";
			Start();
			ToGameOver();
			Click("btnGift");
			game.Wait(1f);
			Click("ScreenTouched");
			game.Wait(1.5f);
			Assert.Equal("next gift in 00:29", Find<Text>("lblNextGiftTime").text);
			Click("btnClose");
			game.Wait(1f);
			Click("btnPrize");
			game.Wait(1f);
			Assert.Equal("play for 50", Find<Text>("lblBtnPlay").text);
		}

		[Fact]
		public void AdsShowBannersAndInterstitialsOnceEnoughGamesWerePlayed()
		{
			// With five games already played, a startup interstitial shows. The first game over
			// gives banners only, and the second also gives the interstitial.
			Saved("gamesPlayed", 5);
			Start();
			Assert.Equal(new[] { "banner shown: p_corner_main_menu", "interstitial shown: p_startup" }, AdNetworkSdk.log);
			AdNetworkSdk.log.Clear();
			ToGameOver();
			Assert.Contains("banner shown: p_corner_game_over", AdNetworkSdk.log);
			Assert.Contains("banner shown: p_banner", AdNetworkSdk.log);
			Assert.DoesNotContain("interstitial shown: p_game_over", AdNetworkSdk.log);
			ToGameOver();
			Assert.Contains("interstitial shown: p_game_over", AdNetworkSdk.log);
		}

		[Fact]
		public void RewardedVideosStopAtTheDailyLimit()
		{
			Start();
			int finished = 0;
			// The event is static, so the handler is removed after the loop to keep it from
			// outliving this test.
			System.Action counted = () => finished++;
			AdsManager.OnFullscreenFinished += counted;
			// Five rewarded ads reach the daily limit. After that the continue popup offers coins
			// rather than video.
			for (int i = 0; i < 5; i++)
				AdsManager.Instance.StartRewardedAd((place, watched) => Assert.Equal("p_watch_video", place));
			AdsManager.OnFullscreenFinished -= counted;
			Assert.Equal(5, finished);
			Assert.False(AdsManager.Instance.IsRewardedAdAvailable());
			Play();
			game.Tap();
			Crash();
			game.Wait(1f);
			Assert.True(Shown("btnCoins"));
			Assert.False(Shown("btnVideo"));
		}

		[Fact]
		public void TheAdvertisingIdIsFetchedAtStartAndItsChangeReportedOnFocus()
		{
			Start();
			Assert.Equal(Application.advertisingId, IDFA.Instance.value);
			string changed = null;
			System.Action<string> listen = id => changed = id;
			IDFA.OnIDFAChanged += listen;
			// A new id with tracking on is reported once, even across two focus events. After
			// tracking is turned off, the hidden id is not taken up. Three async requests are
			// expected across the start and the three focus events.
			Application.advertisingId = "new-id";
			game.Focus();
			game.Focus();
			game.Wait(3f);
			Application.trackingEnabled = false;
			Application.advertisingId = "hidden-id";
			game.Focus();
			IDFA.OnIDFAChanged -= listen;
			Assert.Equal("new-id", changed);
			Assert.Equal("new-id", IDFA.Instance.value);
			Assert.Equal(3, AndroidJavaObject.calls.Count(c => c == "Application.RequestAdvertisingIdentifierAsync()"));
		}

		[Fact]
		public void TheDeviceVibratesOnTurnsPickupsAndDeathsAndItsBadgeIsCleared()
		{
			Start();
			Assert.Contains(AndroidJavaObject.calls, c => c.Contains("clearAppIconBadge"));
			Play();
			game.Tap();
			Place("AddCoinOnPosition", Ball.position + new Vector3(0.4f, 0.2f, 0f));
			game.Wait(0.2f);
			Assert.Equal(1, DataManager.Instance.coinsCount);
			Crash();
			// Each haptic call is cut down to its method name plus the text after its last comma.
			// For example, "Haptic.impact(activity, 0)" becomes "impact 0)". hasVibrator queries
			// are left out.
			string[] haptic = AndroidJavaObject.calls.Where(c => c.StartsWith("com.example.haptic.Haptic.") && !c.Contains("hasVibrator")).Select(c => c.Split('(')[0].Split('.').Last() + c.Split(',').Last()).ToArray();
			Assert.Equal(new[] { "impact 0)", "impact 1)", "notification 2)" }, haptic);
			AndroidJavaObject.calls.Clear();
			// With vibration disabled, the next run must make no Haptic calls at all.
			DataManager.Instance.vibroDisable = true;
			game.Wait(3f);
			Click("btnClose");
			game.Wait(2f);
			Play();
			game.Tap();
			Crash();
			Assert.DoesNotContain(AndroidJavaObject.calls, c => c.Contains("Haptic"));
		}
	}
}

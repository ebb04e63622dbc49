using System.Linq;
using AdNetwork;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Snowball.Tests
{
	public class GameOverTests : GameTest
	{
		[Fact]
		public void GameOverShowsTheNewRecordAndPaysCoinsForAVideo()
		{
			UnityEngine.Random.InitState(2);
			Start();
			ToGameOver(3f);
			Assert.True(Shown("imgLabelRecord"));
			Assert.Equal(DataManager.Instance.scoreRecord, Find<NumberController>("lblScoreValue").value);
			Assert.True(DataManager.Instance.scoreRecord > 0);
			Assert.True(Shown("btnGift") && Shown("btnPrize") && Shown("btnShare"));
			// The video pays 300, the button label then shows what was paid, and the next game
			// over offers the video again.
			Click("btnVideo");
			game.Wait(0.5f);
			Assert.Equal(300, DataManager.Instance.coinsCount);
			Assert.Equal("+300 coins", Find<Text>("lblBtnVideo1").text);
			Assert.Contains("event: watched_video_coins", AdNetworkSdk.log);
			ToGameOver();
			Assert.Equal("+300 for a video", Find<Text>("lblBtnVideo0").text);
		}

		/// <summary>A game over whose offer is drawn (the free gift is not ready) with all the
		/// chance on one offer.</summary>
		void ToGameOverOffering(string chance)
		{
			// One opened gift plus a fresh timer reset keep the free gift waiting, so the game
			// over draws an offer; the chances are set after Start so that the draw reads them.
			Saved("freeGiftsOpened", 1);
			Start();
			DataManager.Instance.ResetFreeGiftTimer();
			foreach (string offer in new[] { "GameOverVideoChance", "GameOverBuyChance", "GameOverRateUsChance", "GameOverTryChance" })
				RemoteSettings.values[offer] = offer == chance ? 100 : 0;
			ToGameOver();
		}

		[Fact]
		public void RateUsOpensTheStorePage()
		{
			ToGameOverOffering("GameOverRateUsChance");
			Assert.False(Shown("btnVideo"));
			Click("btnRateUs");
			Assert.Equal(DataManager.Instance.rateUsUrl, Application.openedUrls.Single());
		}

		[Fact]
		public void ABallTriedByVideoIsOfferedWithBonusCoinsAfterwards()
		{
			ToGameOverOffering("GameOverTryChance");
			int offered = DataManager.Instance.offerBallIndex;
			Assert.False(BallsInfo.instance.BallUnlocked(offered));
			Click("btnTry");
			game.Wait(6f);
			Assert.Equal(offered, Ball.ballIndex);
			// Playing the tried ball sets a counter of 3 for the later buy offer, and the purchase
			// clears it to 0.
			Assert.Equal(3, DataManager.Instance.offerBallCounter);
			game.Tap();
			Crash();
			game.Wait(3f);
			Click("btnClose");
			game.Wait(2f);
			Assert.Equal("buy now and get 3000 coins", Find<Text>("lblDescription").text);
			// The first buy is unpaid and leaves the ball locked; the second goes through.
			Click("btnBuy");
			Assert.Equal("purchase " + DataManager.IAP_PREFIX + BallsInfo.instance.balls[offered].iapSuffix + ": unpaid", StandInStore.log.Last());
			Assert.False(BallsInfo.instance.BallUnlocked(offered));
			StandInStore.LetNextPurchaseThrough();
			Click("btnBuy");
			game.Wait(1f);
			Assert.True(BallsInfo.instance.BallUnlocked(offered));
			Assert.Equal(offered, DataManager.Instance.activeBallIndex);
			Assert.Equal(3000, DataManager.Instance.coinsCount);
			Assert.Equal(0, DataManager.Instance.offerBallCounter);
			Assert.Contains("event: purchased_from_gameover", AdNetworkSdk.log);
		}

		[Fact]
		public void ShareSendsTheScoreMessageThroughAnAndroidIntent()
		{
			UnityEngine.Random.InitState(2);
			Start();
			ToGameOver(3f);
			Click("btnShare");
			string text = string.Format("I scored {0} points in Snowball! {1}", DataManager.Instance.scoreValue, RSettings.GetString(RSettings.ShareScoreUrlA));
			Assert.Contains(AndroidJavaObject.calls, call => call.Contains("putExtra") && call.EndsWith(text + ")"));
			Assert.Contains(AndroidJavaObject.calls, call => call.EndsWith(".startActivity(android.content.Intent.createChooser())"));
		}

		[Fact]
		public void TheRecordIsReportedAndTheLeaderboardShown()
		{
			UnityEngine.Random.InitState(2);
			Start();
			ToGameOver(3f);
			Assert.Equal(DataManager.Instance.scoreRecord, Social.reportedScore);
			Assert.Equal(DataManager.LEADERBOARD_ID, Social.reportedBoard);
			Click("btnLeaders");
			Assert.Equal(1, Social.leaderboardShown);
		}

		[Fact]
		public void HomeReturnsToTheMainMenuAndPlayStartsAnotherRun()
		{
			Start();
			ToGameOver();
			Click("btnHome");
			game.Wait(1f);
			Assert.False(Shown("gameOver"));
			Assert.True(Shown("btnInfo"));
			Play();
		}
	}
}

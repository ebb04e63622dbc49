/*
 * Checks GameStateController's menu stack and how it picks the game over element. Open waits 0.7 s
 * after each click so that a menu transition finishes before the next click or check; GameOver
 * calls ShowGameOver directly and reads the private gameOverElements field.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Snowball.Tests
{
	public class GameStateTests : GameTest
	{
		void Open(string button)
		{
			Click(button);
			game.Wait(0.7f);
		}

		[Fact]
		public void ClosingAMenuReturnsToTheOneBeneath()
		{
			Start();
			Open("btnCoinsShop");
			Open("btnSettings");
			Assert.True(Shown("settingsMenu"));
			Assert.False(Shown("coinsShop"));
			// Close pops one level at a time: settings back to the coins shop, then back to the
			// main menu.
			Open("btnClose");
			Assert.True(Shown("coinsShop"));
			Assert.False(Shown("settingsMenu"));
			Open("btnClose");
			Assert.True(Shown("mainMenu"));
			Assert.True(Shown("btnPlay"));
			Assert.False(Shown("coinsShop"));
		}

		[Fact]
		public void HomeReturnsToTheMainMenuFromAnyDepth()
		{
			Start();
			Open("btnBallsShop");
			Open("btnSettings");
			// Home clears the whole stack, so no Close button is left showing.
			Open("btnHome");
			Assert.True(Shown("mainMenu"));
			Assert.False(Shown("settingsMenu"));
			Assert.False(Shown("ballsShop"));
			Assert.False(Shown("btnClose"));
			Open("btnBallsShop");
			Open("btnClose");
			Assert.True(Shown("mainMenu"));
		}

		GameOverElements GameOver()
		{
			GameStateController.instance.ShowGameOver();
			game.Wait(0.5f);
			return (GameOverElements)Build.Get(GameStateController.instance, "gameOverElements");
		}

		[Fact]
		public void APendingOfferComesFirstThenAReadyFreeGift()
		{
			Start();
			DataManager.Instance.offerBallCounter = 2;
			DataManager.Instance.offerBallIndex = 5;
			// A counter above 0 brings back the pending ball offer with its index unchanged; at 0,
			// with the gift ready after a fresh Start, the element is Video.
			Assert.Equal(GameOverElements.BuyBall, GameOver());
			Assert.Equal(5, DataManager.Instance.offerBallIndex);
			DataManager.Instance.offerBallCounter = 0;
			Assert.Equal(GameOverElements.Video, GameOver());
		}

		[Fact]
		public void OtherwiseTheOfferIsDrawnByTheRemoteChances()
		{
			Start();
			DataManager.Instance.ResetFreeGiftTimer();
			DataManager.Instance.freeGiftsOpened = 1;
			RemoteSettings.values[RSettings.GameOverVideoChance] = 0;
			RemoteSettings.values[RSettings.GameOverTryChance] = 0;
			RemoteSettings.values[RSettings.GameOverRateUsChance] = 0;
			BallsInfo.instance.UnlockBall(4);
			BallsInfo.instance.UnlockBall(6);
			BallsInfo.instance.UnlockBall(7);
			// The gift is not ready, and with 4, 6 and 7 unlocked only ball 5 is left to offer.
			Assert.Equal(GameOverElements.BuyBall, GameOver());
			Assert.Equal(5, DataManager.Instance.offerBallIndex);
			RemoteSettings.values[RSettings.GameOverBuyChance] = 0;
			RemoteSettings.values[RSettings.GameOverTryChance] = 100;
			Assert.Equal(GameOverElements.TryBall, GameOver());
			RemoteSettings.values[RSettings.GameOverTryChance] = 0;
			RemoteSettings.values[RSettings.GameOverRateUsChance] = 100;
			Assert.Equal(GameOverElements.RateUs, GameOver());
			BallsInfo.instance.UnlockBall(5);
			// With every sold ball unlocked, the element is Video even though the rate-us chance
			// is still 100.
			Assert.Equal(GameOverElements.Video, GameOver());
		}
	}
}

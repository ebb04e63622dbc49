/*
 * Tests the balls shop and the coins shop. Paging works by dragging the carousel, and ShownBall
 * reads which ball is on show. Purchases not preceded by LetNextPurchaseThrough are logged as
 * unpaid and change nothing. After that call, the coins, the ad removal or the ball unlock take
 * effect.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Snowball.Tests
{
	public class ShopTests : GameTest
	{
		static int ShownBall()
		{
			// The shop counts the random slot as 0, so subtracting 1 gives a ball index, with -1
			// for the random slot.
			return (int)Build.Get(Object.FindObjectOfType(typeof(BallsShopController)), "activeBallIndex") - 1;
		}

		[Fact]
		public void TheBallsShopUnlocksFreeBallsSellsPaidOnesAndHasARandomSlot()
		{
			Start();
			Click("btnBallsShop");
			game.Wait(1f);
			Assert.Equal("grey", Find<Text>("lblBallName").text);
			Assert.True(Shown("imgSelected"));
			// The first drag past the grey ball lands on a free ball, which can be unlocked by
			// video.
			game.Drag("scrollRect", -150f);
			game.Wait(2f);
			int ball = ShownBall();
			Assert.True(BallsInfo.instance.balls[ball].free);
			Assert.Equal(BallsInfo.instance.balls[ball].nameKey.Replace("ball_", ""), Find<Text>("lblBallName").text);
			Click("btnUnlockVideo");
			Assert.True(BallsInfo.instance.BallUnlocked(ball));
			Assert.Equal(ball, DataManager.Instance.activeBallIndex);
			// Two balls are unlocked now: the grey one plus the one just unlocked.
			Assert.Equal("balls 2/" + BallsInfo.instance.ballsCount, Find<Text>("lblUnlockedBalls").text);
			// The test pages one ball at a time until a paid ball shows. Which buy button appears
			// depends on that ball.
			while (BallsInfo.instance.balls[ShownBall()].free)
			{
				game.Drag("scrollRect", -132f);
				game.Wait(2f);
			}
			Assert.True(Shown("btnBuyBall") || Shown("btnBuy2XCoins"));
			Click(Shown("btnBuyBall") ? "btnBuyBall" : "btnBuy2XCoins");
			Assert.EndsWith(BallsInfo.instance.balls[ShownBall()].iapSuffix + ": unpaid", StandInStore.log.Single());
			Assert.False(BallsInfo.instance.BallUnlocked(ShownBall()));
			// A large positive drag is expected to end on the random slot.
			game.Drag("scrollRect", 3000f);
			game.Wait(3f);
			Assert.Equal(-1, ShownBall());
			Assert.Equal("random ball", Find<Text>("lblBallName").text);
			Click("btnSelect");
			Assert.Equal(-1, DataManager.Instance.activeBallIndex);
			// With random selected, the active ball resolves to one of the two unlocked balls.
			Assert.Contains(BallsInfo.instance.ActiveBallIndex(), new[] { 0, ball });
		}

		[Fact]
		public void UnlockingForCoinsWithoutEnoughOpensTheCoinsShopThatSellsNothingUnpaid()
		{
			Start();
			AdNetwork.AdNetworkSdk.noFill = true;
			Click("btnBallsShop");
			game.Wait(1f);
			game.Drag("scrollRect", -150f);
			game.Wait(2f);
			// With no coins, unlocking for 300 opens the coins shop instead.
			Assert.Equal("unlock for 300", Find<Text>("lblBtnCoins").text);
			Click("btnUnlockCoins");
			game.Wait(1f);
			Assert.True(Shown("coinsShop"));
			// These are the three pack sizes. The first matches the CoinsPack1 default of 3000.
			Assert.Equal(new[] { 3000, 6300, 9600 }, new[] { "packCoins1", "packCoins2", "packCoins3" }.Select(n => Find<NumberController>(n).value));
			Assert.Equal("buy", Find<Text>("packPrice1").text);
			Click("btnCoins1");
			game.Wait(1f);
			// An unpaid purchase gives no coins and leaves no overlay up.
			Assert.Equal(0, DataManager.Instance.coinsCount);
			Assert.False(Shown("overlay"));
			Click("btnRestorePurchases");
			Click("btnClose");
			game.Wait(1f);
			// Closing the coins shop returns to the balls shop it was opened from.
			Assert.True(Shown("ballsShop"));
			Assert.False(Shown("coinsShop"));
		}

		[Fact]
		public void APaidPurchaseGivesCoinsRemovesAdsOrUnlocksTheBall()
		{
			Start();
			Click("btnCoinsShop");
			game.Wait(1f);
			StandInStore.LetNextPurchaseThrough();
			Click("btnCoins2");
			// Pack 2 gives 6300 coins and spawns a coin particle effect.
			Assert.Equal(6300, DataManager.Instance.coinsCount);
			Assert.NotNull(Object.FindObjectOfType(typeof(ParticleCoinController)));
			StandInStore.LetNextPurchaseThrough();
			Click("btnRemoveAds");
			game.Wait(1f);
			Assert.True(DataManager.Instance.removeAdsPurchased);
			// Once ads are removed, that button is hidden.
			Assert.False(Shown("btnRemoveAds"));
			Click("btnClose");
			game.Wait(1f);
			Click("btnBallsShop");
			game.Wait(1f);
			while (BallsInfo.instance.balls[ShownBall()].free)
			{
				game.Drag("scrollRect", -132f);
				game.Wait(2f);
			}
			int ball = ShownBall();
			StandInStore.LetNextPurchaseThrough();
			Click(Shown("btnBuyBall") ? "btnBuyBall" : "btnBuy2XCoins");
			// The paid ball is unlocked, made active and shown as selected.
			Assert.True(BallsInfo.instance.BallUnlocked(ball));
			Assert.Equal(ball, DataManager.Instance.activeBallIndex);
			Assert.True(Shown("imgSelected"));
		}
	}
}

/*
 * Checks DataManager's coin balance, free gift delay, purchases and plural localisation keys, each
 * after a fresh Start. A purchase goes through only when StandInStore.LetNextPurchaseThrough was
 * called just before it; otherwise the store logs it as unpaid and nothing is granted.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Snowball.Tests
{
	public class DataManagerTests : GameTest
	{
		[Fact]
		public void CoinsRefuseToGoBelowZero()
		{
			Start();
			DataManager data = DataManager.Instance;
			data.ChangeCoinsValueBy(100);
			int updates = 0;
			Action counted = () => updates++;
			// The event is static, so the counter is removed in finally even when an assertion
			// throws.
			DataManager.OnCoinsUpdated += counted;
			try
			{
				// Taking 101 from 100 is refused, leaving the balance, the saved value and the
				// event untouched; taking exactly 100 is allowed and reaches 0.
				Assert.False(data.ChangeCoinsValueBy(-101, true));
				Assert.Equal(100, data.coinsCount);
				Assert.Equal(100, PlayerPrefs.GetInt("coinsCount"));
				Assert.Equal(0, updates);
				Assert.True(data.ChangeCoinsValueBy(-100));
				Assert.Equal(0, data.coinsCount);
				Assert.Equal(1, updates);
			}
			finally
			{
				DataManager.OnCoinsUpdated -= counted;
			}
		}

		[Fact]
		public void FreeGiftDelayGrowsWithTheGiftsOpened()
		{
			Start();
			DataManager data = DataManager.Instance;
			// Right after Start the gift is ready; after a reset with no gifts opened the delay is
			// 0, and the range allows for time that has passed.
			Assert.True(data.timeToNextFreeGift <= 0f);
			data.ResetFreeGiftTimer();
			Assert.InRange(data.timeToNextFreeGift, -5f, 0f);
			data.freeGiftsOpened = 1;
			// The delay grows with freeGiftsOpened: 60 s after one gift, a day (86400 s) after
			// nine.
			Assert.InRange(data.timeToNextFreeGift, 55f, 60f);
			data.freeGiftsOpened = 9;
			Assert.InRange(data.timeToNextFreeGift, 86395f, 86400f);
			// The remote setting is read on the next Start; the 0-5 range covers either of its two
			// values.
			RemoteSettings.values[RSettings.FreeGiftTimeDelay] = "0 5";
			Start();
			Assert.InRange(DataManager.Instance.timeToNextFreeGift, 0f, 5f);
		}

		[Fact]
		public void PaidPurchasesGiveWhatWasBought()
		{
			Start();
			DataManager data = DataManager.Instance;
			StandInStore.LetNextPurchaseThrough();
			data.BuyProduct("p0");
			Assert.Equal(3000, data.coinsCount);
			StandInStore.LetNextPurchaseThrough();
			data.BuyProduct("ra");
			Assert.True(data.removeAdsPurchased);
			// The 500 offer coins are paid with the ball purchase, which also unlocks and selects
			// the ball, and are then cleared: 3000 + 500 = 3500.
			data.offerCoins = 500;
			StandInStore.LetNextPurchaseThrough();
			data.BuyProduct(BallsInfo.instance.BallInfoWithIndex(4).iapSuffix);
			Assert.True(BallsInfo.instance.BallUnlocked(4));
			Assert.Equal(4, data.activeBallIndex);
			Assert.Equal(3500, data.coinsCount);
			Assert.Equal(0, data.offerCoins);
			StandInStore.LetNextPurchaseThrough();
			data.BuyProduct("p1");
			Assert.Equal(3500 + 6300, data.coinsCount);
			game.Wait(1f);
			Assert.False(Shown("overlay"));
		}

		[Fact]
		public void AnUnpaidPurchaseChangesNothing()
		{
			Start();
			DataManager data = DataManager.Instance;
			string suffix = BallsInfo.instance.BallInfoWithIndex(4).iapSuffix;
			data.offerCoins = 500;
			data.BuyProduct(suffix);
			// Exactly one store entry, marked unpaid; the offer coins are cleared even so.
			Assert.Equal("purchase " + DataManager.IAP_PREFIX + suffix + ": unpaid", Assert.Single(StandInStore.log));
			Assert.False(BallsInfo.instance.BallUnlocked(4));
			Assert.Equal(0, data.activeBallIndex);
			Assert.Equal(0, data.coinsCount);
			Assert.Equal(0, data.offerCoins);
			game.Wait(1f);
			Assert.False(Shown("overlay"));
		}

		[Fact]
		public void PluralKeysFollowTheLanguage()
		{
			Start();
			DataManager data = DataManager.Instance;
			// In language 0 only 1 takes the _one form, and a prefix without plural forms comes
			// back unchanged.
			Assert.Equal("shareMessage_d_one", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 1));
			Assert.Equal("shareMessage_d_other", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 0));
			Assert.Equal("shareMessage_d_other", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 21));
			Assert.Equal("coinsToGo_d", data.LocalizationKeyWithPrefixForNumber("coinsToGo_d", 1));
			data.languageIndex = 1;
			// In language 1 the form follows the last digit: 21 is one, 3 and 42 are few, while
			// 11, 12, 5 and 0 are many.
			Assert.Equal("shareMessage_d_one", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 21));
			Assert.Equal("shareMessage_d_few", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 3));
			Assert.Equal("shareMessage_d_few", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 42));
			Assert.Equal("shareMessage_d_many", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 11));
			Assert.Equal("shareMessage_d_many", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 12));
			Assert.Equal("shareMessage_d_many", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 5));
			Assert.Equal("shareMessage_d_many", data.LocalizationKeyWithPrefixForNumber("shareMessage_d", 0));
		}
	}
}

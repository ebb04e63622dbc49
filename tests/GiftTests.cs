using System.Linq;
using AdNetwork;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Snowball.Tests
{
	public class GiftTests : GameTest
	{
		[Fact]
		public void ThePrizeGameShufflesTheThimblesAndPaysWhatIsUnderTheOneTapped()
		{
			Saved("coinsCount", 300);
			Start();
			Click("btnBallsShop");
			game.Wait(1f);
			Click("btnPrize");
			game.Wait(1f);
			Assert.Equal("play for 300", Find<Text>("lblBtnPlay").text);
			Click("btnPlay");
			Assert.Equal(0, DataManager.Instance.coinsCount);
			// A tap during the shuffle pays nothing; after 4 s the tap hint shows and the tapped
			// thimble pays 20.
			Click("imageThimble1");
			Assert.Equal(0, DataManager.Instance.coinsCount);
			game.Wait(4f);
			Assert.True(Shown("imageTap1"));
			Click("imageThimble1");
			Assert.Equal(20, DataManager.Instance.coinsCount);
			game.Wait(1.5f);
			Click("btnAgain");
			game.Wait(1f);
			Assert.False(Shown("lblCoinsToGo"));
			Click("btnVideo");
			Assert.Contains("event: prize_game_played_video", AdNetworkSdk.log);
			game.Wait(4f);
			Click("imageThimble2");
			game.Wait(0.5f);
			Assert.Equal(2, BallsInfo.instance.ballsUnlockedCount);
			// Sprite names are compared with the frame suffix [1]-[3] turned into [0], so any
			// frame of the active ball matches its first sprite.
			Assert.Equal(BallsInfo.instance.balls[DataManager.Instance.activeBallIndex].sprites.First().name, Find<Image>("prize2ImageBall").sprite.name.Replace("[1]", "[0]").Replace("[2]", "[0]").Replace("[3]", "[0]"));
			Assert.Contains(AdNetworkSdk.log, e => e.StartsWith("event: unlock_ball") && e.EndsWith("_prize"));
		}

		[Fact]
		public void TheFreeGiftOpensWhenReadyStartsTheNextTimerAndAsksForNotifications()
		{
			Start();
			ToGameOver();
			Click("btnGift");
			game.Wait(1f);
			Assert.True(Shown("imageTap"));
			Click("ScreenTouched");
			game.Wait(1.5f);
			Assert.InRange(DataManager.Instance.coinsCount, 20, 100);
			Assert.Equal(DataManager.Instance.coinsCount, Find<NumberController>("numberCoinsValue").value);
			// After one opened gift the next comes in a minute, shown as 00:59.
			Assert.Equal("next gift in 00:59", Find<Text>("lblNextGiftTime").text);
			Click("ScreenTouched");
			Assert.Equal(1, DataManager.Instance.freeGiftsOpened);
			Click("btnClose");
			game.Wait(1f);
			Assert.True(Shown("lblBtnGift1"));
			Assert.False(DataManager.Instance.notificationsOn);
			// With all delays 0 and the app refocused, the gift is ready again; closing it this
			// time turns notifications on and requests the Android permission.
			RemoteSettings.values["FreeGiftTimeDelay"] = "0 0 0";
			game.Focus();
			Click("btnGift");
			game.Wait(1f);
			Click("ScreenTouched");
			game.Wait(1.5f);
			Click("btnClose");
			Assert.True(DataManager.Instance.notificationsOn);
			Assert.Contains("Permission.RequestUserPermission(android.permission.POST_NOTIFICATIONS)", AndroidJavaObject.calls);
		}

		[Fact]
		public void TheVideoGiftComesAfterSomeRunsFreeAtFirstThenForAVideo()
		{
			// A saved counter of 2 puts the video gift at the next game over. The first one is
			// free (continue, 300 coins); the second needs a watched video, making 600 in all.
			Saved("videoGiftCounter", 2);
			Start();
			ToGameOver();
			Assert.True(Shown("giftVideoMenu"));
			Assert.Equal("continue", Find<Text>("lblBtnVideo").text);
			Click("btnVideo");
			game.Wait(3f);
			Assert.Equal(300, DataManager.Instance.coinsCount);
			Click("btnClose");
			game.Wait(1f);
			DataManager.Instance.videoGiftCounter = 2;
			ToGameOver();
			Assert.True(Shown("giftVideoMenu"));
			Assert.Equal("watch a video", Find<Text>("lblBtnVideo").text);
			Click("btnVideo");
			game.Wait(1.5f);
			Assert.Contains("rewarded video shown: p_open_chest, watched", AdNetworkSdk.log);
			Assert.Equal(600, DataManager.Instance.coinsCount);
		}
	}
}

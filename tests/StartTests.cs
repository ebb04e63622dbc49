/*
 * Follows the game from the splash screen to the main menu, and checks that progress written in
 * one session is read back by the next Start. Timings are checked by waiting set amounts of game
 * time.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Snowball.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void TheSplashFadesInSetsUpTheStoreAndLoadsTheGame()
		{
			Start(false);
			// The logo starts transparent and is fully opaque 0.5 s later. By then the purchaser
			// is ready, although product p0 has no cost.
			Assert.Equal(0f, Find<UnityEngine.UI.Image>("logo").color.a);
			game.Wait(0.5f);
			Assert.Equal(1f, Find<UnityEngine.UI.Image>("logo").color.a);
			Assert.True(ELBELIA.Purchaser.Instance.IsReady());
			Assert.Null(DataManager.Instance.ProductCost("p0"));
			// The splash ends within 3.5 s, and the gameplay singletons exist afterwards.
			game.Wait(3f);
			Assert.False(Shown("logo"));
			Assert.NotNull(GameStateController.instance);
			Assert.NotNull(BallsInfo.instance);
		}

		[Fact]
		public void TheMainMenuSlidesItsSceneryInAndShowsTheBars()
		{
			Start(false);
			// The test polls frame by frame for the menu, then waits one more frame before reading
			// the starting positions.
			while (Object.FindObjectOfType(typeof(MainMenuController)) == null)
				game.Wait(Game.FrameTime);
			game.Wait(Game.FrameTime);
			MainMenuController menu = (MainMenuController)Object.FindObjectOfType(typeof(MainMenuController));
			Assert.Equal(new Vector3(0f, -9f, 0f), ((Transform)Build.Get(menu, "hillTransform")).localPosition);
			Assert.False(Shown("btnPlay"));
			game.Wait(2f);
			// Over 2 s the hill rises from -9 to 0.6, the sky settles at 3.2 and the logo reaches
			// full scale. 24 menu trees are active.
			Assert.Equal(new Vector3(0f, 0.6f, 0f), ((Transform)Build.Get(menu, "hillTransform")).localPosition);
			Assert.Equal(new Vector3(0f, 3.2f, 0f), ((Transform)Build.Get(menu, "skyTransform")).localPosition);
			Assert.Equal(Vector3.one, ((Transform)Build.Get(menu, "logoTransform")).localScale);
			Assert.Equal(24, Engine().Count(go => go.activeInHierarchy && go.GetComponent<MainMenuTreeController>() != null));
			Assert.True(Shown("btnPlay") && Shown("btnBallsShop") && Shown("btnCoinsShop") && Shown("btnSettings") && Shown("btnInfo"));
			Assert.Contains("logoSound", AudioSource.history);
		}

		/// <summary>
		/// This method is named Engine, which hides the UnityStandIn.Engine type inside this class,
		/// so the type has to be named in full here.
		/// </summary>
		static System.Collections.Generic.IEnumerable<GameObject> Engine()
		{
			return UnityStandIn.Engine.AllObjects();
		}

		[Fact]
		public void CoinsRecordBallsSettingsAndGiftsSurviveARestart()
		{
			UnityEngine.Random.InitState(2);
			Start();
			// Every value changed here must survive the second Start. gamesPlayed counts the one
			// finished game, and language index 1 comes back as "ru".
			DataManager.Instance.ChangeCoinsValueBy(120);
			BallsInfo.instance.UnlockBall(2);
			DataManager.Instance.activeBallIndex = 2;
			DataManager.Instance.musicDisable = true;
			DataManager.Instance.languageIndex = 1;
			DataManager.Instance.freeGiftsOpened = 1;
			DataManager.Instance.ResetFreeGiftTimer();
			ToGameOver(3f);
			int record = DataManager.Instance.scoreRecord;
			Assert.True(record > 0);
			Start();
			Assert.Equal(120, DataManager.Instance.coinsCount);
			Assert.Equal(record, DataManager.Instance.scoreRecord);
			Assert.Equal(1, DataManager.Instance.gamesPlayed);
			Assert.True(BallsInfo.instance.BallUnlocked(2));
			Assert.Equal(2, DataManager.Instance.activeBallIndex);
			Assert.True(DataManager.Instance.musicDisable);
			Assert.Equal("ru", SmartLocalization.LanguageManager.Instance.CurrentLanguage);
			// After the reset and the game played, the gift timer is expected to have 40 to 60 s
			// left.
			Assert.InRange(DataManager.Instance.timeToNextFreeGift, 40f, 60f);
		}
	}
}

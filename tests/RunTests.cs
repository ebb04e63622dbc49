/*
 * Plays whole runs: tap to start, steer, place obstacles or pickups ahead of the ball, crash, then
 * check the continue popup and the game-over screen. Saved values and a fixed Random seed are set
 * before Start, so slopes and scores repeat from run to run. game.Wait advances game time, which
 * is why each popup or sound is checked only after a wait.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Snowball.Tests
{
	public class RunTests : GameTest
	{
		[Fact]
		public void ARunScoresPassesTheRecordAndEndsOnTheSlope()
		{
			// A record of 3 should be beaten during a 9-second steer. The seeded broken-ball data
			// should put the marker of an earlier death on the slope.
			Saved("scoreRecord", 3);
			Saved("brokenSkinIndex", 2);
			// This is set before Start so the game reads its files from the test's dataPath.
			Application.persistentDataPath = dataPath;
			PlayerPrefs.SetFloat("brokenPositionY", 20f);
			UnityEngine.Random.InitState(2);
			Start();
			Play();
			Assert.True(Shown("imageTapToPlay"));
			game.Tap();
			// The score display starts as a single zero digit.
			Assert.Equal("digit0", Assert.Single(Find<NumberController>("scoreValue").numbers).GetComponent<UnityEngine.UI.Image>().sprite.name);
			Assert.Equal(PlayerState.Active, Ball.state);
			Assert.Contains("recordLine", OnSlope());
			Assert.Contains("brokenBall", OnSlope());
			Steer(9f);
			Assert.Equal(PlayerState.Active, Ball.state);
			Assert.True(DataManager.Instance.scoreValue >= 4);
			Assert.Equal(DataManager.Instance.scoreValue, Find<NumberController>("scoreValue").value);
			Assert.True(DataManager.Instance.recordBeaten);
			Assert.Contains("recordBeatenSound", AudioSource.history);
			// At least one coin, tree or hill must have been spawned on the slope.
			Assert.Contains(new[] { "coin", "tree", "hill" }, kind => OnSlope().Any(name => name.StartsWith(kind)));
			Crash();
			game.Wait(0.5f);
			Assert.True(Shown("continueMenu"));
		}

		[Fact]
		public void ATreeOrABearBreaksTheBallAndWaterDrownsIt()
		{
			// Each obstacle is tried in a fresh game with the same seed and an empty sound
			// history, so exactly one death sound is expected per pass.
			foreach (string method in new[] { "AddTreeOnPosition", "AddBigPool", "AddBear" })
			{
				UnityEngine.Random.InitState(1);
				Start();
				AudioSource.history.Clear();
				Play();
				game.Tap();
				Vector3 ahead = Ball.position + new Vector3(0.6f, 0.3f, 0f);
				if (method == "AddTreeOnPosition") // a wide group, met where two of its trees stand side by side
					Place(method, ahead + new Vector3(0f, 0.3f, 0f), false);
				else if (method == "AddBear")
					Place(method, ahead);
				else
				{
					// Moving tilesOffsetY to just above the ball is expected to lay the big pool
					// in the ball's path.
					Build.Set(GameplayController.instance, "tilesOffsetY", Ball.position.y + 0.2f);
					Place("AddBigPool");
				}
				game.Wait(0.5f);
				Assert.Equal(PlayerState.Dead, Ball.state);
				Assert.Equal(1, AudioSource.history.Count(sound => sound == (method == "AddBigPool" ? "waterSound" : "breakSound")));
				game.Wait(0.5f);
				Assert.True(Shown("continueMenu"));
			}
			// The close button only appears after a delay, so the test waits before clicking it.
			game.Wait(3f);
			Click("btnClose");
			game.Wait(2f);
			// The last death in the loop was the bear, so the broken marker placed in view is
			// expected to use the bear sprite.
			DataManager.Instance.brokenPosition = new Vector3(0f, 20f, 0f);
			Play();
			game.Tap();
			Assert.Equal("brokenBear", ((GameObject)Build.Get(GameplayController.instance, "brokenBall")).GetComponent<SpriteRenderer>().sprite.name);
		}
	
		[Fact]
		public void ACrystalShieldsTheBallBumpByBumpUntilItRunsOut()
		{
			UnityEngine.Random.InitState(2);
			Start();
			Play();
			game.Tap();
			Place("AddCrystalOnPosition", Ball.position + new Vector3(0.4f, 0.2f, 0f));
			game.Wait(0.2f);
			Assert.True(Ball.shieldValue > 9f);
			Assert.Contains("shieldOnSound", AudioSource.history);
			Steer(0.5f);
			// The shield bar's fill is expected to equal the shield value divided by 10, to two
			// decimal places.
			Assert.Equal(Ball.shieldValue / 10f, Find<UnityEngine.UI.Image>("bar").fillAmount, 2);
			float before = Ball.shieldValue;
			// The tree is placed in the ball's current xDirection so the ball meets it. With a
			// shield, the ball bumps instead of dying and loses 2 to 2.3 shield.
			Place("AddTreeOnPosition", Ball.position + new Vector3(0.6f * (int)Build.Get(Ball, "xDirection"), 0.3f, 0f), true);
			game.Wait(0.2f);
			Assert.Equal(PlayerState.Active, Ball.state);
			Assert.InRange(before - Ball.shieldValue, 2f, 2.3f);
			Assert.Contains("bumpSound", AudioSource.history);
			// The test runs until 1.5 shield is left, then samples the shield sprite's alpha over
			// 9 frames. A dip below 0.9 shows that it blinks when low.
			Steer(Ball.shieldValue - 1.5f);
			GameObject shield = (GameObject)Build.Get(Ball, "shield");
			float lowest = 1f;
			for (int i = 0; i < 9; i++)
			{
				Steer(Game.FrameTime);
				lowest = System.Math.Min(lowest, shield.GetComponent<SpriteRenderer>().color.a);
			}
			Assert.True(lowest < 0.9f);
			// Once the shield is used up, the ball is still alive, the shield is hidden and the
			// off sound has played.
			Steer(2f);
			Assert.Equal(PlayerState.Active, Ball.state);
			Assert.True(Ball.shieldValue <= 0f);
			Assert.False(shield.activeSelf);
			Assert.Contains("shieldOffSound", AudioSource.history);
		}
	
		[Fact]
		public void TheContinuePopupRevivesForCoinsOnceThenTheGameIsOver()
		{
			// 350 coins pay for one 300-coin revive and leave 50. With no ad fill the video button
			// is hidden, so coins are the only offer.
			Saved("coinsCount", 350);
			Start();
			AdNetwork.AdNetworkSdk.noFill = true;
			Play();
			game.Tap();
			Crash();
			game.Wait(1f);
			Assert.False(Shown("btnVideo"));
			Assert.Equal("revive for 300", Find<UnityEngine.UI.Text>("lblBtnCoins").text);
			Click("btnCoins");
			game.Wait(2f);
			Assert.Equal(50, DataManager.Instance.coinsCount);
			Assert.False(Shown("continueMenu"));
			Assert.NotEqual(PlayerState.Dead, Ball.state);
			game.Wait(4f);
			Assert.True(Shown("imageTapToPlay"));
			game.Tap();
			// A second crash in the same run gets no continue popup, only game over.
			Crash();
			game.Wait(2f);
			Assert.False(Shown("continueMenu"));
			Assert.True(Shown("gameOver"));
		}

		[Fact]
		public void TheContinuePopupRevivesByVideo()
		{
			Start();
			Play();
			game.Tap();
			Crash();
			game.Wait(1f);
			Assert.False(Shown("btnCoins"));
			Click("btnVideo");
			game.Wait(2f);
			Assert.Contains("rewarded video shown: p_revive, watched", AdNetwork.AdNetworkSdk.log);
			Assert.Contains("event: watched_video_revive", AdNetwork.AdNetworkSdk.log);
			Assert.False(Shown("continueMenu"));
			Assert.NotEqual(PlayerState.Dead, Ball.state);
			game.Wait(4f);
			game.Tap();
			Crash();
			game.Wait(2f);
			// The coins shop is opened from game over, and closing it returns there.
			Click("btnCoinsShop");
			game.Wait(1f);
			Click("btnClose");
			game.Wait(1f);
			Assert.False(Shown("coinsShop"));
			Assert.True(Shown("gameOver"));
			Click("btnGift");
			game.Wait(1f);
			Assert.True(Shown("giftMenu"));
		}

		[Fact]
		public void CloseAfterTheSkipDelayOrTheTimeoutEndsTheGame()
		{
			Start();
			Play();
			game.Tap();
			Crash();
			game.Wait(1f);
			// The close button is hidden 1 s after the crash and clickable by 3 s.
			Assert.False(Shown("btnClose"));
			game.Wait(2f);
			Click("btnClose");
			game.Wait(2f);
			Assert.True(Shown("gameOver"));
			Play();
			game.Tap();
			Crash();
			// Left alone, the popup is still up at 4 s and gone by 6 s, leaving game over.
			game.Wait(4f);
			Assert.True(Shown("continueMenu"));
			game.Wait(2f);
			Assert.False(Shown("continueMenu"));
			Assert.True(Shown("gameOver"));
		}
	}
}

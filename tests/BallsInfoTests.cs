/*
 * Checks which ball indices BallsInfo can pick for a try, a prize or the random slot, and that
 * unlocks survive a restart. Picks runs a picker 200 times and keeps the distinct results, so each
 * assertion is on the set of possible indices, not on how often each one comes out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Snowball.Tests
{
	/// <summary>Balls 1-3 are free, 4-7 sold (SplashScene).</summary>
	public class BallsInfoTests : GameTest
	{
		static HashSet<int> Picks(Func<int> pick)
		{
			return new HashSet<int>(Enumerable.Range(0, 200).Select(i => pick()));
		}

		[Fact]
		public void TryOffersOnlyLockedSoldBalls()
		{
			Start();
			BallsInfo balls = BallsInfo.instance;
			balls.UnlockBall(5);
			// With 5 unlocked, the locked sold balls 4, 6 and 7 remain; once all four are unlocked
			// none is left and -1 comes back.
			Assert.Equal(new HashSet<int> { 4, 6, 7 }, Picks(balls.AnyBallIndexForTry));
			balls.UnlockBall(4);
			balls.UnlockBall(6);
			balls.UnlockBall(7);
			Assert.Equal(-1, balls.AnyBallIndexForTry());
		}

		[Fact]
		public void PrizeOffersLockedFreeBallsFirstThenUnlockedOnes()
		{
			Start();
			BallsInfo balls = BallsInfo.instance;
			balls.UnlockBall(2);
			Assert.Equal(new HashSet<int> { 1, 3 }, Picks(balls.AnyBallIndexForPrize));
			balls.UnlockBall(1);
			balls.UnlockBall(3);
			balls.UnlockBall(5);
			// With every free ball unlocked, the prize falls back to unlocked free balls 0-3; the
			// unlocked sold ball 5 is not among them.
			Assert.Equal(new HashSet<int> { 0, 1, 2, 3 }, Picks(balls.AnyBallIndexForPrize));
		}

		[Fact]
		public void TheRandomSlotPlaysAnUnlockedBall()
		{
			Start();
			BallsInfo balls = BallsInfo.instance;
			DataManager.Instance.activeBallIndex = 6;
			Assert.Equal(6, balls.ActiveBallIndex());
			balls.UnlockBall(6);
			DataManager.Instance.activeBallIndex = -1;
			Assert.Equal(new HashSet<int> { 0, 6 }, Picks(balls.ActiveBallIndex));
		}

		[Fact]
		public void ABallOfWeightZeroIsNeverPicked()
		{
			Start();
			// The weights are one per ball index, so weight 0 at index 4 keeps ball 4 out.
			RemoteSettings.values[RSettings.RandomBallWeight] = "1 1 1 1 0 1 1 1";
			Assert.Equal(new HashSet<int> { 5, 6, 7 }, Picks(BallsInfo.instance.AnyBallIndexForTry));
			RemoteSettings.values[RSettings.RandomBallWeight] = "1 1 1 1 1 1 0 0";
			Assert.Equal(new HashSet<int> { 4, 5 }, Picks(BallsInfo.instance.AnyBallIndexForTry));
		}

		[Fact]
		public void UnlockedBallsAreSaved()
		{
			Start();
			Assert.Equal(1, BallsInfo.instance.ballsUnlockedCount);
			BallsInfo.instance.UnlockBall(3);
			BallsInfo.instance.UnlockBall(7);
			// A second Start reloads from the same data folder: ball 0 plus 3 and 7 makes 3.
			Start();
			Assert.True(BallsInfo.instance.BallUnlocked(7));
			Assert.False(BallsInfo.instance.BallUnlocked(4));
			Assert.Equal(3, BallsInfo.instance.ballsUnlockedCount);
		}
	}
}

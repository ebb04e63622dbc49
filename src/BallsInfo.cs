using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The balls of the game, set in the splash scene and kept across the scene load. Index -1 is the
/// "random ball" slot; ball 0 is the grey starting ball. Both are always unlocked.
/// </summary>
public class BallsInfo : MonoBehaviour {

	[Serializable]
	public class BallInfo {
		public Sprite[] sprites;
		public Sprite broken;
		/// <summary>
		/// Store product suffix of a sold ball; also names the ball in analytics events.
		/// </summary>
		public string iapSuffix;
		public GameObject[] specialHills;
		public string nameKey;
		/// <summary>
		/// Unlocked for coins or a video; a ball that is not free is sold in the store.
		/// </summary>
		public bool free;
		/// <summary>
		/// Doubles the coins while unlocked.
		/// </summary>
		public bool premium;
	}

	public static BallsInfo instance;

	public BallInfo[] balls;
	[SerializeField] private Sprite randomBallSprite;
	[SerializeField] private string randomBallNameKey;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public int ballsCount {
		get { return balls.Length; }
	}

	public int ballsUnlockedCount {
		get {
			int count = 0;
			for (int i = 0; i < balls.Length; i++) {
				if (BallUnlocked(i))
					count++;
			}
			return count;
		}
	}

	/// <summary>
	/// The ball to play with: the chosen one, or for the random slot a random unlocked ball.
	/// </summary>
	public int ActiveBallIndex() {
		int index = DataManager.Instance.activeBallIndex;
		if (index >= 0)
			return index;

		List<int> unlocked = new List<int>();
		for (int i = 0; i < balls.Length; i++) {
			if (BallUnlocked(i))
				unlocked.Add(i);
		}
		return WeightedPick(unlocked);
	}

	public bool BallUnlocked(int index) {
		return index <= 0 || PlayerPrefs.GetInt("ballUnlocked_" + index, 0) == 1;
	}

	public void UnlockBall(int index) {
		PlayerPrefs.SetInt("ballUnlocked_" + index, 1);
	}

	public bool BallIsFree(int index) {
		return index < 0 || balls[index].free;
	}

	public bool BallIsPremium(int index) {
		return index >= 0 && balls[index].premium;
	}

	public string NameKey(int index) {
		return index < 0 ? randomBallNameKey : balls[index].nameKey;
	}

	/// <summary>
	/// The ball sold under iapSuffix, or -1.
	/// </summary>
	public int BallIndex(string iapSuffix) {
		return Array.FindIndex(balls, ball => ball.iapSuffix == iapSuffix);
	}

	public BallInfo BallInfoWithIndex(int index) {
		return balls[index];
	}

	/// <summary>
	/// The frame shown while the ball stands still.
	/// </summary>
	public int BallSpriteIndex(int index) {
		return 0;
	}

	public Sprite BallSprite(int index) {
		return index < 0 ? randomBallSprite : balls[index].sprites[BallSpriteIndex(index)];
	}

	/// <summary>
	/// A random locked ball above 0 that is sold, to offer for a try or a purchase; -1 when every
	/// sold ball is unlocked.
	/// </summary>
	public int AnyBallIndexForTry() {
		List<int> candidates = new List<int>();
		for (int i = 1; i < balls.Length; i++) {
			if (!balls[i].free && !BallUnlocked(i))
				candidates.Add(i);
		}
		return WeightedPick(candidates);
	}

	/// <summary>
	/// A random free ball, locked ones first; when all are unlocked, an owned one is shown as the
	/// prize (ball 0, free and always unlocked, keeps that list from being empty).
	/// </summary>
	public int AnyBallIndexForPrize() {
		List<int> locked = new List<int>();
		List<int> unlocked = new List<int>();
		for (int i = 0; i < balls.Length; i++) {
			if (balls[i].free)
				(BallUnlocked(i) ? unlocked : locked).Add(i);
		}
		return WeightedPick(locked.Count > 0 ? locked : unlocked);
	}

	/// <summary>
	/// Ball i weighs RandomBallWeight[i]. Gives -1 for no candidates and the last one when all
	/// weights are 0.
	/// </summary>
	private int WeightedPick(List<int> candidates) {
		if (candidates.Count == 0)
			return -1;

		int total = 0;
		foreach (int i in candidates)
			total += RSettings.GetInt(RSettings.RandomBallWeight, i);

		int pick = UnityEngine.Random.Range(0, total);
		foreach (int i in candidates) {
			pick -= RSettings.GetInt(RSettings.RandomBallWeight, i);
			if (pick < 0)
				return i;
		}
		return candidates[candidates.Count - 1];
	}
}

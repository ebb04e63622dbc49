using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Purchasing;
using SmartLocalization;
using ELBELIA;

/// <summary>
/// The player's saved state and the services around it: store, leaderboard, language, sharing.
/// Saved values are read back in InitDataOnStart and each setter saves at once.
/// </summary>
public class DataManager : HMSingleton<DataManager> {

	public const bool TEST_MODE = false;
	public const bool SCREENSHOTS = false;

	public const string IAP_PREFIX = "com.examplestudio.snowball.";
	public const string LEADERBOARD_ID = "snowball_record";

	public static event Action OnCoinsUpdated;
	public static event Action OnCoinsAnimate;
	public static event Action OnScoreUpdated;
	public static event Action OnScoreAnimate;
	public static event Action<int> OnLanguageChanged;
	public static event Action<bool> OnNotificationChanged;

	private int _coinsCount;
	private int _scoreRecord;
	private int _gamesPlayed;
	private int _activeBallIndex;
	private int _offerBallCounter;
	private int _offerBallIndex;
	private int _brokenSkinIndex = -1;
	private Vector3 _brokenPosition;
	private bool _brokenFlipped;
	private bool _soundDisable;
	private bool _musicDisable;
	private bool _vibroDisable;
	private bool _notificationsOn;
	private int _languageIndex;
	private int _freeGiftsOpened;
	private int _videoGiftsOpened;
	private int _videoGiftCounter;
	private bool _removeAdsPurchased;
	private bool _anythingBought;
	private long _lastFreeGiftTicks;
	private List<string> _languages;

	#region Saved values
	public int coinsCount {
		get { return _coinsCount; }
	}

	public int scoreRecord {
		get { return _scoreRecord; }
		set { _scoreRecord = value; PlayerPrefs.SetInt("scoreRecord", value); }
	}

	public int gamesPlayed {
		get { return _gamesPlayed; }
		set { _gamesPlayed = value; PlayerPrefs.SetInt("gamesPlayed", value); }
	}

	/// <summary>
	/// -1 is the random ball slot.
	/// </summary>
	public int activeBallIndex {
		get { return _activeBallIndex; }
		set { _activeBallIndex = value; PlayerPrefs.SetInt("activeBallIndex", value); }
	}

	/// <summary>
	/// Runs left with the offered ball; above 0 the offer is pending.
	/// </summary>
	public int offerBallCounter {
		get { return _offerBallCounter; }
		set { _offerBallCounter = value; PlayerPrefs.SetInt("offerBallCounter", value); }
	}

	public int offerBallIndex {
		get { return _offerBallIndex; }
		set { _offerBallIndex = value; PlayerPrefs.SetInt("offerBallIndex", value); }
	}

	/// <summary>
	/// The ball of the last death, -1 for none; an index past the balls marks a death by bear.
	/// </summary>
	public int brokenSkinIndex {
		get { return _brokenSkinIndex; }
		set { _brokenSkinIndex = value; PlayerPrefs.SetInt("brokenSkinIndex", value); }
	}

	public Vector3 brokenPosition {
		get { return _brokenPosition; }
		set {
			_brokenPosition = value;
			PlayerPrefs.SetFloat("brokenPositionX", value.x);
			PlayerPrefs.SetFloat("brokenPositionY", value.y);
			PlayerPrefs.SetFloat("brokenPositionZ", value.z);
		}
	}

	public bool brokenFlipped {
		get { return _brokenFlipped; }
		set { _brokenFlipped = value; SetBool("brokenFlipped", value); }
	}

	public bool soundDisable {
		get { return _soundDisable; }
		set { _soundDisable = value; SetBool("soundDisable", value); }
	}

	public bool musicDisable {
		get { return _musicDisable; }
		set {
			_musicDisable = value;
			SetBool("musicDisable", value);
			if (MusicController.instance != null)
				MusicController.instance.mute = value;
		}
	}

	public bool vibroDisable {
		get { return _vibroDisable; }
		set { _vibroDisable = value; SetBool("vibroDisable", value); }
	}

	public bool notificationsOn {
		get { return _notificationsOn; }
		set {
			_notificationsOn = value;
			SetBool("notificationsOn", value);
			if (OnNotificationChanged != null)
				OnNotificationChanged(value);
		}
	}

	/// <summary>
	/// Index into the shipped languages (LanguageManager.GetSupportedLanguages).
	/// </summary>
	public int languageIndex {
		get { return _languageIndex; }
		set {
			_languageIndex = value;
			PlayerPrefs.SetInt("languageIndex", value);
			ApplyLanguage();
			if (OnLanguageChanged != null)
				OnLanguageChanged(value);
		}
	}

	public int freeGiftsOpened {
		get { return _freeGiftsOpened; }
		set { _freeGiftsOpened = value; PlayerPrefs.SetInt("freeGiftsOpened", value); }
	}

	public int videoGiftsOpened {
		get { return _videoGiftsOpened; }
		set { _videoGiftsOpened = value; PlayerPrefs.SetInt("videoGiftsOpened", value); }
	}

	/// <summary>
	/// Game overs since the last video gift was offered.
	/// </summary>
	public int videoGiftCounter {
		get { return _videoGiftCounter; }
		set { _videoGiftCounter = value; PlayerPrefs.SetInt("videoGiftCounter", value); }
	}

	public bool removeAdsPurchased {
		get { return _removeAdsPurchased; }
		private set { _removeAdsPurchased = value; SetBool("removeAdsPurchased", value); }
	}
	#endregion

	#region Values of the session
	public int scoreValue { get; private set; }
	public bool recordBeaten { get; set; }
	public bool rewardedVideoViewed { get; set; }
	/// <summary>
	/// Bonus coins of the ball offer, given with the purchase that is running.
	/// </summary>
	public int offerCoins { get; set; }
	#endregion

	#region Derived values
	/// <summary>
	/// 2 while a premium ball is unlocked.
	/// </summary>
	public int coinsMultiplier {
		get {
			BallsInfo info = BallsInfo.instance;
			for (int i = 0; i < info.ballsCount; i++) {
				if (info.BallIsPremium(i) && info.BallUnlocked(i))
					return 2;
			}
			return 1;
		}
	}

	/// <summary>
	/// Seconds of shield a crystal gives; it blinks in its last 2 s.
	/// </summary>
	public float shieldMax {
		get { return 10f; }
	}

	/// <summary>
	/// Seconds of shield one bump costs.
	/// </summary>
	public float shieldDecrement {
		get { return 2f; }
	}

	/// <summary>
	/// Seconds until the next free gift by the wall clock; 0 or less means it is ready. The delay
	/// grows with the gifts opened (FreeGiftTimeDelay list).
	/// </summary>
	public float timeToNextFreeGift {
		get {
			DateTime next = new DateTime(_lastFreeGiftTicks, DateTimeKind.Utc).AddSeconds(RSettings.GetInt(RSettings.FreeGiftTimeDelay, freeGiftsOpened));
			return (float)(next - DateTime.UtcNow).TotalSeconds;
		}
	}

	/// <summary>
	/// After VideoGiftRunsDelay game overs; the first VideoGiftFreeCount gifts are free, later ones
	/// need a video.
	/// </summary>
	public bool videoGiftCanBeShown {
		get {
			return videoGiftCounter >= RSettings.GetInt(RSettings.VideoGiftRunsDelay)
				&& (videoGiftsOpened < RSettings.GetInt(RSettings.VideoGiftFreeCount) || AdsManager.Instance.IsRewardedAdAvailable("p_open_chest"));
		}
	}

	public bool bannerAndPopupAdsAvailable {
		get { return !removeAdsPurchased && gamesPlayed >= RSettings.GetInt(RSettings.PlaysToBanner); }
	}

	/// <summary>
	/// Buyers skip the waits before Close buttons.
	/// </summary>
	public bool instantSkip {
		get { return RSettings.GetBool(RSettings.InstantSkipForBuyers) && _anythingBought; }
	}

	public string rateUsUrl {
		get { return RSettings.GetString(Application.platform == RuntimePlatform.IPhonePlayer ? RSettings.RateUsUrlI : RSettings.RateUsUrlA); }
	}

	public Font activeFont { get; private set; }
	#endregion

	#region Init
	public void InitDataOnStart() {
		_coinsCount = PlayerPrefs.GetInt("coinsCount", 0);
		_scoreRecord = PlayerPrefs.GetInt("scoreRecord", 0);
		_gamesPlayed = PlayerPrefs.GetInt("gamesPlayed", 0);
		_activeBallIndex = PlayerPrefs.GetInt("activeBallIndex", 0);
		_offerBallCounter = PlayerPrefs.GetInt("offerBallCounter", 0);
		_offerBallIndex = PlayerPrefs.GetInt("offerBallIndex", 0);
		_brokenSkinIndex = PlayerPrefs.GetInt("brokenSkinIndex", -1);
		_brokenPosition = new Vector3(PlayerPrefs.GetFloat("brokenPositionX", 0f), PlayerPrefs.GetFloat("brokenPositionY", 0f), PlayerPrefs.GetFloat("brokenPositionZ", 0f));
		_brokenFlipped = GetBool("brokenFlipped");
		_soundDisable = GetBool("soundDisable");
		_musicDisable = GetBool("musicDisable");
		_vibroDisable = GetBool("vibroDisable");
		_notificationsOn = GetBool("notificationsOn");
		_languageIndex = PlayerPrefs.GetInt("languageIndex", Math.Max(0, languages.IndexOf("en")));
		_freeGiftsOpened = PlayerPrefs.GetInt("freeGiftsOpened", 0);
		_videoGiftsOpened = PlayerPrefs.GetInt("videoGiftsOpened", 0);
		_videoGiftCounter = PlayerPrefs.GetInt("videoGiftCounter", 0);
		_removeAdsPurchased = GetBool("removeAdsPurchased");
		_anythingBought = GetBool("anythingBought");
		// A missing time is long ago, so the first gift is ready.
		_lastFreeGiftTicks = PlayerPrefs.HasKey("lastFreeGiftTime") ? long.Parse(PlayerPrefs.GetString("lastFreeGiftTime")) : 0L;

		ApplyLanguage();

		IDFA.Instance.Initialize();
		HMNotifications.ResetAppIconBadge();
	}

	public void InitDataOnSplash() {
		List<Purchaser.ProductInfo> products = new List<Purchaser.ProductInfo>();
		products.Add(NewProductInfo("p0", ProductType.Consumable));
		products.Add(NewProductInfo("p1", ProductType.Consumable));
		products.Add(NewProductInfo("p2", ProductType.Consumable));
		products.Add(NewProductInfo("ra", ProductType.NonConsumable));
		foreach (BallsInfo.BallInfo ball in BallsInfo.instance.balls) {
			if (!ball.free)
				products.Add(NewProductInfo(ball.iapSuffix, ProductType.NonConsumable));
		}

		// Removed first, so that a second call does not apply each purchase twice.
		Purchaser.OnProductPurchased -= ProductPurchased;
		Purchaser.OnProductRestored -= ProductPurchased;
		Purchaser.OnProductPurchaseFailed -= ProductPurchaseFailed;
		Purchaser.OnProductPurchased += ProductPurchased;
		Purchaser.OnProductRestored += ProductPurchased;
		Purchaser.OnProductPurchaseFailed += ProductPurchaseFailed;

		Purchaser.Instance.Initialize(products.ToArray(), RSettings.GetInt(RSettings.IapVerificationStrenght));

		Social.localUser.Authenticate(success => { });
	}

	public void InitDataAfterSplash() {
		AdsManager.Instance.Initialize();
	}
	#endregion

	#region Coins, score, gifts
	/// <summary>
	/// Refuses, changing nothing, when the coins would go below 0.
	/// </summary>
	public bool ChangeCoinsValueBy(int delta, bool animate = false) {
		if (_coinsCount + delta < 0)
			return false;

		_coinsCount += delta;
		PlayerPrefs.SetInt("coinsCount", _coinsCount);

		if (OnCoinsUpdated != null)
			OnCoinsUpdated();
		if (animate && OnCoinsAnimate != null)
			OnCoinsAnimate();
		return true;
	}

	public void ResetScoreValue() {
		scoreValue = 0;
		recordBeaten = false;
		if (OnScoreUpdated != null)
			OnScoreUpdated();
	}

	public void UpdateScoreValueAnimated(int value) {
		scoreValue = value;
		if (OnScoreUpdated != null)
			OnScoreUpdated();
		if (OnScoreAnimate != null)
			OnScoreAnimate();
	}

	public void ReportScoreRecord() {
		Social.ReportScore(scoreRecord, LEADERBOARD_ID, success => { });
	}

	public void ShowLeaderboardView() {
		Social.ShowLeaderboardUI();
	}

	public void ResetFreeGiftTimer() {
		_lastFreeGiftTicks = DateTime.UtcNow.Ticks;
		PlayerPrefs.SetString("lastFreeGiftTime", _lastFreeGiftTicks.ToString());
	}

	public void RegisterForNotifications() {
		notificationsOn = true;
		Permission.RequestUserPermission("android.permission.POST_NOTIFICATIONS");
	}
	#endregion

	#region Purchases
	public void BuyProduct(string suffix) {
		GameStateController.instance.OverlayScreenWithLoading(true);
		if (!Purchaser.Instance.BuyProduct(IAP_PREFIX + suffix)) {
			offerCoins = 0;
			GameStateController.instance.OverlayScreenWithLoading(false);
		}
	}

	/// <summary>
	/// The store's price text, or null when it gives none.
	/// </summary>
	public string ProductCost(string suffix) {
		return Purchaser.Instance.ProductCost(IAP_PREFIX + suffix);
	}

	public void RestorePurchases() {
		Purchaser.Instance.RestorePurchases();
	}

	private Purchaser.ProductInfo NewProductInfo(string suffix, ProductType type) {
		Purchaser.ProductInfo info = new Purchaser.ProductInfo();
		info.productIdAndroid = IAP_PREFIX + suffix;
		info.productType = type;
		return info;
	}

	/// <summary>
	/// Purchases and restores alike. The screens are updated only when the game scene is up: the
	/// store may hand in a purchase during the splash.
	/// </summary>
	private void ProductPurchased(Product product) {
		string suffix = product.definition.id.Substring(IAP_PREFIX.Length);

		switch (suffix) {
			case "p0":
				ChangeCoinsValueBy(RSettings.GetInt(RSettings.CoinsPack1));
				break;
			case "p1":
				ChangeCoinsValueBy(RSettings.GetInt(RSettings.CoinsPack2));
				break;
			case "p2":
				ChangeCoinsValueBy(RSettings.GetInt(RSettings.CoinsPack3));
				break;
			case "ra":
				removeAdsPurchased = true;
				AdsManager.Instance.CancelAllAds();
				break;
			default:
				int ballIndex = BallsInfo.instance.BallIndex(suffix);
				BallsInfo.instance.UnlockBall(ballIndex);
				activeBallIndex = ballIndex;
				break;
		}

		if (offerCoins > 0)
			ChangeCoinsValueBy(offerCoins);
		offerCoins = 0;

		_anythingBought = true;
		SetBool("anythingBought", true);

		if (GameStateController.instance != null) {
			GameStateController.instance.OverlayScreenWithLoading(false);
			GameStateController.instance.ProcessIapPurchased(suffix);
		}
	}

	private void ProductPurchaseFailed(Product product) {
		offerCoins = 0;
		if (GameStateController.instance != null)
			GameStateController.instance.OverlayScreenWithLoading(false);
	}
	#endregion

	#region Language and sharing
	private List<string> languages {
		get {
			if (_languages == null)
				_languages = LanguageManager.Instance.GetSupportedLanguages();
			return _languages;
		}
	}

	private void ApplyLanguage() {
		string code = languages[languageIndex];
		LanguageManager.Instance.ChangeLanguage(code);
		activeFont = Resources.Load<Font>("Fonts/" + code);
	}

	/// <summary>
	/// The key of n's plural form in the active language (prefix + "_one", "_few", "_many" or
	/// "_other", by CLDR rules) when the language file holds it, else prefix.
	/// </summary>
	public string LocalizationKeyWithPrefixForNumber(string prefix, int number) {
		string form;
		if (languages[languageIndex] == "ru") {
			int mod10 = number % 10;
			int mod100 = number % 100;
			if (mod10 == 1 && mod100 != 11)
				form = "one";
			else if (mod10 >= 2 && mod10 <= 4 && (mod100 < 12 || mod100 > 14))
				form = "few";
			else
				form = "many";
		} else {
			form = number == 1 ? "one" : "other";
		}

		string key = prefix + "_" + form;
		return LanguageManager.Instance.HasKey(key) ? key : prefix;
	}

	/// <summary>
	/// Android's share sheet with the text and the store address.
	/// </summary>
	public void OpenSharingDialog(string text) {
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
		intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intent.Call<AndroidJavaObject>("setType", "text/plain");
		intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text + " " + RSettings.GetString(RSettings.ShareScoreUrlA));
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, "Share");

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", chooser);
	}
	#endregion

	private static bool GetBool(string key) {
		return PlayerPrefs.GetInt(key, 0) == 1;
	}

	private static void SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}

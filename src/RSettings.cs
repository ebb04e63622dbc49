/*
 * Remotely tunable settings: each getter returns the Unity RemoteSettings value for a key, or a
 * built-in default when none is set remotely. Defaults sit in three lazily created dictionaries
 * split by type, with bools stored as 0 or 1 and doubles narrowed to float, and are loaded on the
 * first getter call. Some settings are space-separated lists read through the indexed getters,
 * which pick one entry by position.
 */
using UnityEngine;
using System.Collections.Generic;

public class RSettings
{		
	/// <summary>
	/// These constants are the remote keys; several differ from their key strings, so callers
	/// should pass the constants rather than the names.
	/// </summary>
	public const string InterstitialAdRunsDelay = "Fullscreen";
	public const string VideoAdsDailyLimit = "DailyLimit";
	public const string IgnoreSafeAreaForBanner = "IgnoreSafeAreaForBanner";
	public const string VideoAdReward = "VideoAdReward";
	public const string PlaysToBanner = "Plays";
	public const string InstantSkipForBuyers = "InstantSkip";
    public const string IapVerificationStrenght = "IapVerificationStrenght";
	public const string TryBallCount = "TryBallCount";
	public const string OfferCoins = "OfferCoins";
	public const string GameOverBuyChance = "GameOverBuyChance";
	public const string GameOverTryChance = "GameOverTryChance";
	public const string GameOverVideoChance = "GameOverVideoChance";
	public const string GameOverRateUsChance = "GameOverRateUsChance";
	public const string SaveGameCost = "SaveGameCost";
	public const string SaveGameTimeout = "SaveGameTimeout";
	public const string SaveGameSkipTimeDelay = "SaveGameSkipTimeDelay";
	public const string SavesCount = "SavesCount";
	public const string CoinsPack1 = "CoinsPack1";
	public const string CoinsPack2 = "CoinsPack2";
	public const string CoinsPack3 = "CoinsPack3";
	public const string MiniGameTier1 = "MiniGameTier1";
	public const string MiniGameTier2 = "MiniGameTier2";
	public const string MiniGameCost = "MiniGameCost";
	public const string RandomBallWeight = "RandomBallWeight";
	public const string FreeGiftTimeDelay = "FreeGiftTimeDelay";
	public const string FreeGiftValueMin = "FreeGiftValueMin";
	public const string FreeGiftValueMax = "FreeGiftValueMax";
	public const string FreeGiftBallChance = "FreeGiftBallChance";
	public const string FreeGiftNotificateAfter = "FreeGiftNotificateAfter";
	public const string VideoGiftFreeCount = "VideoGiftFreeCount";
	public const string VideoGiftRunsDelay = "VideoGiftRunsDelay";
	public const string VideoGiftSkipTimeDelay = "VideoGiftSkipTimeDelay";
    public const string FacebookPage = "FacebookPage";
	public const string RateUsOnBall = "RateUsOnBall";
	public const string RateUsNative = "RateUsNative";
	public const string RateUsUrlI = "RateUsUrlI";
	public const string RateUsUrlA = "RateUsUrlA";
	public const string ShareScoreUrlI = "ShareScoreUrlI";
	public const string ShareScoreUrlA = "ShareScoreUrlA";

    private static bool _initialized = false;
    private static Dictionary<string, int> _iDefault;
	/// <summary>
	/// Created on first use, so SetDefault works even before InitDefaults has run.
	/// </summary>
	private static Dictionary<string, int> iDefault 
    {
        get 
        {
            if (_iDefault == null)
                _iDefault = new Dictionary<string, int>();
            return _iDefault;
        }
	}

    private static Dictionary<string, float> _fDefault;
    private static Dictionary<string, float> fDefault
    {
        get
        {
            if(_fDefault == null)
                _fDefault = new Dictionary<string, float>();
            return _fDefault;
        }
    }
    	
	private static Dictionary<string, string> _sDefault;
	private static Dictionary<string, string> sDefault
    {
        get
        {
            if(_sDefault == null)
                _sDefault = new Dictionary<string, string>();
            return _sDefault;
        }
    }
    	
	private static void InitDefaults()
	{
		// Raised first, so defaults load once per run; a later SetDefault for a key already
		// registered here throws, because Dictionary.Add rejects duplicates.
		_initialized = true;
		// The literal's type picks the dictionary: 5.0f goes to fDefault, so GetInt on
		// SaveGameTimeout truncates it to 5.
		SetDefault(InterstitialAdRunsDelay, 2);
		SetDefault(VideoAdsDailyLimit, 5);
		SetDefault(IgnoreSafeAreaForBanner, false);
		SetDefault(VideoAdReward, 300);			
		SetDefault(PlaysToBanner, 5);
		SetDefault(InstantSkipForBuyers, true);
        SetDefault(IapVerificationStrenght, 1);
		SetDefault(TryBallCount, 3);
		SetDefault(OfferCoins, 3000);
		SetDefault(GameOverBuyChance, 30);
		SetDefault(GameOverTryChance, 10);
		SetDefault(GameOverVideoChance, 30);
		SetDefault(GameOverRateUsChance, 3);
		SetDefault(SaveGameCost, 300);
		SetDefault(SaveGameTimeout, 5.0f);
		SetDefault(SaveGameSkipTimeDelay, 2.0f);
		SetDefault(SavesCount, 1);
		SetDefault(CoinsPack1, 3000);
		SetDefault(CoinsPack2, 6300);
		SetDefault(CoinsPack3, 9600);
		SetDefault(MiniGameTier1, 20);
		SetDefault(MiniGameTier2, 50);
		SetDefault(MiniGameCost, 300);
		// List defaults are stored as space-separated strings for the indexed getters.
		SetDefault(RandomBallWeight, "3 2 1");
		SetDefault(FreeGiftTimeDelay, "0 60 360 86400");
		SetDefault(FreeGiftValueMin, 20);
		SetDefault(FreeGiftValueMax, 100);
		SetDefault(FreeGiftBallChance, 0.02f);
		SetDefault(FreeGiftNotificateAfter, 2);
		SetDefault(VideoGiftFreeCount, 1);
		SetDefault(VideoGiftRunsDelay, 2);
		SetDefault(VideoGiftSkipTimeDelay, 3f);
        SetDefault(FacebookPage, "https://www.facebook.com/examplestudio/");
		SetDefault(RateUsOnBall, 4);
		SetDefault(RateUsNative, true);
		SetDefault(RateUsUrlI, "itms-apps://itunes.apple.com/app/idYOUR_APP_ID?mt=8&ct=r&action=write-review");
		SetDefault(RateUsUrlA, "http://play.google.com/store/apps/details?id=com.examplestudio.snowball");
		SetDefault(ShareScoreUrlI, "https://itunes.apple.com/app/idYOUR_APP_ID");
		SetDefault(ShareScoreUrlA, "https://play.google.com/store/apps/details?id=com.examplestudio.snowball");
	}
	
	public static void SetDefault(string key, bool value)
	{
		// Bools share the int dictionary as 1 or 0.
		iDefault.Add(key, value ? 1 : 0);
	}
    
    public static void SetDefault(string key, int value)
	{
		iDefault.Add(key, value);
	}

	public static void SetDefault(string key, float value)
	{
        fDefault.Add(key, value);
	}

    public static void SetDefault(string key, double value)
	{
		// Narrowed to float, losing any precision beyond it.
		fDefault.Add(key, (float)value);
	}
	
	public static void SetDefault(string key, string value)
	{
		sDefault.Add(key, value);
	}
	
	//getters
	//bool
	public static bool GetBool(string key)
	{
		if(!_initialized)
			InitDefaults();

		// The default is looked up in ints, then floats (truncated), then strings; an unknown key
		// defaults to 0, that is false.
		int defaultValue = 0;
		
		if (iDefault.ContainsKey(key))
			defaultValue = iDefault[key];
        else if (fDefault.ContainsKey(key))
            defaultValue = (int)fDefault[key];
        else if (sDefault.ContainsKey (key))
        {
            bool defaultValueFromString = false;
            // A string default may be "true" or "false" or a whole number; anything else makes
            // int.Parse throw.
            if (bool.TryParse(sDefault[key], out defaultValueFromString))
            {
                defaultValue = (defaultValueFromString? 1 : 0);
            } else
            {
                defaultValue = int.Parse(sDefault[key]);
            }
        }

		// Any nonzero remote or default integer reads as true.
		return UnityEngine.RemoteSettings.GetInt(key, defaultValue) == 0 ? false : true;
	}
	
	//integer
	public static int GetInt(string key)
	{
		if(!_initialized)
			InitDefaults();

		int defaultValue = 0;
		
		if (iDefault.ContainsKey(key))
			defaultValue = iDefault[key];
		else if (fDefault.ContainsKey(key))
            defaultValue = (int)fDefault[key];
        else if (sDefault.ContainsKey (key))
			defaultValue = int.Parse (sDefault [key]);
		
		return UnityEngine.RemoteSettings.GetInt(key, defaultValue);
	}
	
	/// <summary>
	/// With "3 2 1", index 1 gives 2 and index 7 clamps to the last entry, 1; without clamping,
	/// index 7 gives 0, while a negative index still clamps to the first entry.
	/// </summary>
	public static int GetInt(string key, int index, bool clampIndex = true)
	{
		if(!_initialized)
			InitDefaults();
		
		string defaultValues = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
		string valuesString = UnityEngine.RemoteSettings.GetString(key, defaultValues);
		
		// No remote value and no string default gives 0.
		if (valuesString != null && valuesString.Length > 0)
		{
			// Splitting on single spaces means a double space yields an empty entry, on which
			// int.Parse throws.
			string[] valuesArray = valuesString.Split(' ');
			
			if (!clampIndex && index >= valuesArray.Length)
				return 0;
			
			index = Mathf.Clamp(index, 0, valuesArray.Length - 1);
			return int.Parse(valuesArray[index]);
		}
		return 0;
	}
	
	//float
	public static float GetFloat(string key)
	{
		if(!_initialized)
			InitDefaults();
		
		float defaultValue = 0;
		
		// Float lookup checks floats before ints, the reverse of the integer getter.
		if (fDefault.ContainsKey(key))
            defaultValue = fDefault[key];
        else if (iDefault.ContainsKey(key))
            defaultValue = iDefault[key];
        else if(sDefault.ContainsKey (key))
            defaultValue = float.Parse (sDefault [key]);
		
		return UnityEngine.RemoteSettings.GetFloat(key, defaultValue);
	}
	
	public static float GetFloat(string key, int index, bool clampIndex = true)
	{
		if(!_initialized)
			InitDefaults();
		
        string defaultValues = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
		string valuesString = UnityEngine.RemoteSettings.GetString(key, defaultValues);
		
		if (valuesString != null && valuesString.Length > 0)
		{
			string[] valuesArray = valuesString.Split(' ');
			
			if (!clampIndex && index >= valuesArray.Length)
				return 0;
			
			index = Mathf.Clamp(index, 0, valuesArray.Length - 1);
			// The invariant culture makes "." the decimal separator on every device.
			return float.Parse(valuesArray[index], System.Globalization.CultureInfo.InvariantCulture);
		}
		return 0;
	}
	
	//string
	public static string GetString(string key)
	{
		if(!_initialized)
			InitDefaults();

		// Without a registered default the result is an empty string rather than null.
		if (sDefault.ContainsKey(key))
			return UnityEngine.RemoteSettings.GetString(key, sDefault[key]);
		else
			return UnityEngine.RemoteSettings.GetString(key, string.Empty);
	}
	
	public static string GetString(string key, int index, bool clampIndex = true)
	{
		if(!_initialized)
			InitDefaults();
		
		string defaultValues = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
		string valuesString = UnityEngine.RemoteSettings.GetString(key, defaultValues);
		
		if (valuesString != null && valuesString.Length > 0)
		{
			string[] valuesArray = valuesString.Split(' ');
			
			// Mirrors the numeric overloads, but returns an empty string where they return 0.
			if (!clampIndex && index >= valuesArray.Length)
				return string.Empty;
			
			index = Mathf.Clamp(index, 0, valuesArray.Length - 1);
			return valuesArray[index];
		}
		return string.Empty;
	}
	
	//array
	public static string[] GetStringsArray(string key)
	{
		if(!_initialized)
			InitDefaults();
		
		string defaultValues = sDefault.ContainsKey(key) ? sDefault[key] : string.Empty;
		string valuesString = UnityEngine.RemoteSettings.GetString(key, defaultValues);

		if (valuesString != null && valuesString.Length > 0)
		{
			// The remote or default string is split as is, so an empty entry appears wherever two
			// spaces meet.
			return valuesString.Split(' ');
		}
		// Null, not an empty array, when there is no value, so callers must check before indexing.
		return null;
	}
}

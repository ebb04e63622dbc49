// Stand-in for the ad network and analytics SDK under ELBELIA.AdsManager (an ad service is not
// rebuilt). A rewarded video, an interstitial and banners are always ready unless a test sets
// noFill; a rewarded video is watched to the end unless a test sets skipVideo; there are no alert
// ads. Shown ads close at once. What was shown and tracked is kept in `log`.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdNetwork
{
	public static class AdNetworkSdk
	{
		/// <summary>Set by a test: no ad of any kind is ready.</summary>
		public static bool noFill;
		/// <summary>Set by a test: rewarded videos are closed before their end.</summary>
		public static bool skipVideo;

		public static readonly List<string> log = new List<string>();

		public static bool IsRewardedVideoReady()
		{
			return !noFill;
		}

		public static bool IsInterstitialReady()
		{
			return !noFill;
		}

		public static bool IsAlertReady()
		{
			return false;
		}

		public static bool IsBannerReady()
		{
			return !noFill;
		}

		public static void ShowBanner(string place)
		{
			log.Add("banner shown: " + place);
		}

		public static void HideBanners()
		{
			log.Add("banners hidden");
		}

		public static void ShowInterstitial(string place, Action onClosed)
		{
			log.Add("interstitial shown: " + place);
			if (onClosed != null)
				onClosed();
		}

		public static void ShowRewardedVideo(string place, Action<bool> onClosed)
		{
			bool watched = !skipVideo;
			log.Add("rewarded video shown: " + place + (watched ? ", watched" : ", skipped"));
			if (onClosed != null)
				onClosed(watched);
		}

		public static void TrackEvent(string name, IDictionary<string, object> parameters)
		{
			string values = parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			log.Add("event: " + name + values);
		}
	}
}

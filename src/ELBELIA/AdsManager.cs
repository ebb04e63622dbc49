using System;
using System.Collections.Generic;
using UnityEngine;
using AdNetwork;

namespace ELBELIA
{
    /// <summary>
    /// Ads and analytics over the ad network, by place: banners p_banner, p_corner_main_menu and
    /// p_corner_game_over; fullscreen p_startup, p_return_main, p_game_over and p_alert; rewarded
    /// videos p_watch_video, p_try_for_free, p_revive, p_unlock and p_open_chest. No ad is shown
    /// before Initialize.
    /// </summary>
    public class AdsManager : HMSingleton<AdsManager>
    {
        private const string DEFAULT_REWARDED_PLACE = "p_watch_video";

        /// <summary>
        /// Raised when a fullscreen or rewarded ad closes, before the rewarded callback.
        /// </summary>
        public static event Action OnFullscreenFinished;

        private bool initialized;
        private int gameOverCalls;

        public void Initialize()
        {
            initialized = true;
        }

        /// <summary>
        /// True when an ad was shown. p_game_over shows an interstitial on every
        /// InterstitialAdRunsDelay-th call (counted until one is shown).
        /// </summary>
        public bool StartAdAtPlace(string place)
        {
            if (!initialized)
                return false;

            switch (place)
            {
                case "p_banner":
                case "p_corner_main_menu":
                case "p_corner_game_over":
                    if (!AdNetworkSdk.IsBannerReady())
                        return false;
                    AdNetworkSdk.ShowBanner(place);
                    return true;
                case "p_game_over":
                    gameOverCalls++;
                    if (gameOverCalls < RSettings.GetInt(RSettings.InterstitialAdRunsDelay) || !AdNetworkSdk.IsInterstitialReady())
                        return false;
                    gameOverCalls = 0;
                    ShowFullscreen(place);
                    return true;
                case "p_startup":
                case "p_return_main":
                    if (!AdNetworkSdk.IsInterstitialReady())
                        return false;
                    ShowFullscreen(place);
                    return true;
                case "p_alert":
                    if (!AdNetworkSdk.IsAlertReady())
                        return false;
                    ShowFullscreen(place);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A video is ready and fewer than VideoAdsDailyLimit were watched today.
        /// </summary>
        public bool IsRewardedAdAvailable(string place = null)
        {
            return initialized && AdNetworkSdk.IsRewardedVideoReady() && VideosWatchedToday() < RSettings.GetInt(RSettings.VideoAdsDailyLimit);
        }

        public void StartRewardedAd(Action<string, bool> callback)
        {
            StartRewardedAd(DEFAULT_REWARDED_PLACE, callback);
        }

        /// <summary>
        /// On close the video is counted for today, OnFullscreenFinished is raised, then
        /// callback(place, watchedToTheEnd) runs.
        /// </summary>
        public void StartRewardedAd(string place, Action<string, bool> callback)
        {
            AdNetworkSdk.ShowRewardedVideo(place, watched =>
            {
                CountVideoWatched();
                FullscreenFinished();
                if (callback != null)
                    callback(place, watched);
            });
        }

        /// <summary>
        /// Hides the banners. Fullscreen ads are shown at once when asked for, so none waits to be
        /// dropped.
        /// </summary>
        public void CancelAllAds()
        {
            AdNetworkSdk.HideBanners();
        }

        public void TrackEvent(string name, Dictionary<string, object> parameters = null, AnalyticsNetwork network = AnalyticsNetwork.ForAnalytics)
        {
            AdNetworkSdk.TrackEvent(name, parameters);
        }

        private void ShowFullscreen(string place)
        {
            AdNetworkSdk.ShowInterstitial(place, FullscreenFinished);
        }

        private void FullscreenFinished()
        {
            if (OnFullscreenFinished != null)
                OnFullscreenFinished();
        }

        /// <summary>
        /// The count is saved with its day (local date) and starts again from 0 on another day.
        /// </summary>
        private int VideosWatchedToday()
        {
            return PlayerPrefs.GetInt("videoAdsDay", -1) == Today() ? PlayerPrefs.GetInt("videoAdsWatched", 0) : 0;
        }

        private void CountVideoWatched()
        {
            int watched = VideosWatchedToday() + 1;
            PlayerPrefs.SetInt("videoAdsDay", Today());
            PlayerPrefs.SetInt("videoAdsWatched", watched);
        }

        private static int Today()
        {
            return (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
        }
    }
}

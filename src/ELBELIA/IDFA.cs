/*
 * Keeps the latest advertising identifier from Unity's
 * Application.RequestAdvertisingIdentifierAsync and raises OnIDFAChanged when it changes.
 * Initialize and each regain of focus start a fetch, but a fetch within 3 seconds of the previous
 * one is skipped.
 */
using UnityEngine;
using System;

namespace ELBELIA
{
    public class IDFA : HMSingleton<IDFA>
    {
        public static event Action<string> OnIDFAChanged;

        private string _idfa = string.Empty;
        public string value { get { return _idfa; } }

        /// <summary>
        /// Real time when the last fetch started; -1 means none yet, so the first call is never
        /// skipped.
        /// </summary>
        float timestamp = -1;

        public void Initialize()
        {
            Log.White("IDFA: Initialize");
            FetchIDFA();
        }

        void OnApplicationFocus(bool isFocused)
        {
            Log.White("IDFA: OnApplicationFocus: " + isFocused);
            if (isFocused)
                FetchIDFA();
        }

        private void FetchIDFA()
        {
            // Example: Initialize at 0.5 s and a focus event at 2.0 s gives 1.5 < 3, so the second
            // request is skipped.
            if (timestamp >= 0f && Time.realtimeSinceStartup - timestamp < 3f)
            {
                Log.White("IDFA: FetchIDFA: already fetched a moment ago");
                return;
            }

            timestamp = Time.realtimeSinceStartup;

            Log.White("IDFA: FetchIDFA: RequestAdvertisingIdentifierAsync: prevValue:"+_idfa);
            Application.RequestAdvertisingIdentifierAsync(
                 (string advertisingId, bool trackingEnabled, string errorMsg) => 
                 {
                     Log.White("IDFA: AdvertisingIdentifierCallback: trackingEnabled:" + trackingEnabled + ", value: " + advertisingId);
                     
                     // With tracking disabled or an unchanged id, value and listeners are left as
                     // they were.
                     if (trackingEnabled && _idfa != advertisingId)
                     {
                         _idfa = advertisingId;

                         if (OnIDFAChanged != null)
                             OnIDFAChanged(_idfa);
                     }
                 }
            );
        }
    }
}

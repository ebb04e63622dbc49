/*
 * Names the analytics target that AdsManager.TrackEvent takes; ForAnalytics is its default
 * argument.
 */
namespace ELBELIA
{
    public enum AnalyticsNetwork
    {
        ForAnalytics
    }
}

// Stand-in for the project's Firebase Analytics wrapper: events print (see AnalyticsService); never contacts Firebase.
using UnityEngine;

public class ServiceFirebaseAnalytics : AnalyticsService
{
    public static ServiceFirebaseAnalytics Instance { get; } = new ServiceFirebaseAnalytics();

    ServiceFirebaseAnalytics() : base("Firebase")
    {
    }

    // The remote "ads_rate" setting, kept in PlayerPrefs here.
    public int GetAdsRate() => PlayerPrefs.GetInt("ads_rate", 1);
}

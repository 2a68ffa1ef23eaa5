// Stand-in for the analytics SDKs behind ServiceFirebaseAnalytics and ServiceGameAnalytics: the shared event
// methods print one line each; no analytics service is ever contacted.
using System;

public abstract class AnalyticsService
{
    readonly string service;

    protected AnalyticsService(string service)
    {
        this.service = service;
    }

    public void LogEarnSoftCurrency(string source, int amount) => Print("earn_soft_currency " + source + " " + amount);
    public void LogSpendSoftCurrency(string item, int amount) => Print("spend_soft_currency " + item + " " + amount);
    public void LogRemoveAdsClicked(string place) => Print("remove_ads_clicked " + place);
    public void LogRewardedAdsWatched(string place) => Print("rewarded_ads_watched " + place);
    public void LogTutorialComplete(string tutorial) => Print("tutorial_complete " + tutorial);
    public void LogShareScore() => Print("share_score");

    void Print(string line)
    {
        Console.WriteLine(service + ": " + line);
    }
}

// Stand-in for the project's GameAnalytics wrapper: events print (see AnalyticsService); never contacts GameAnalytics.
public class ServiceGameAnalytics : AnalyticsService
{
    public static ServiceGameAnalytics Instance { get; } = new ServiceGameAnalytics();

    ServiceGameAnalytics() : base("GameAnalytics")
    {
    }
}

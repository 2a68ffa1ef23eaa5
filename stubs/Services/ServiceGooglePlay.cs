// Stand-in for the project's Google Play Games wrapper: achievements print; nobody is signed in and the service is
// never contacted.
using System;

public class ServiceGooglePlay
{
    public static ServiceGooglePlay Instance { get; } = new ServiceGooglePlay();

    public void IncrementAchievement(string id, int steps) => Console.WriteLine("Google Play: increment " + id + " by " + steps);
    public void UnlockAchievement(string id) => Console.WriteLine("Google Play: unlock " + id);
}

// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): prints the log line; never contacts the service.
using System;

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        public static void Log(string message)
        {
            Console.WriteLine("Crashlytics: " + message);
        }
    }
}

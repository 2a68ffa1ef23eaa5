// Stand-in for Firebase Analytics (Firebase.Analytics): prints the screen; never contacts the service.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("Firebase screen: " + screenName + " (" + screenClass + ")");
        }
    }
}

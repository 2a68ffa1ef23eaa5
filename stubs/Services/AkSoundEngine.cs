// Stand-in for the Wwise sound engine (AkSoundEngine): prints each posted event; no sound is played.
using System;

public static class AkSoundEngine
{
    public static uint PostEvent(string eventName, UnityEngine.GameObject gameObject)
    {
        Console.WriteLine("Wwise: " + eventName);
        return 0;
    }
}

// Stand-in for the project's IronSource ad wrapper: a rewarded video is ready (unless a test sets VideoReady false)
// and reports success once it "plays"; banners and interstitials only print. No ad network is ever contacted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServiceIronSource
{
    public static ServiceIronSource Instance { get; } = new ServiceIronSource();

    public bool VideoReady = true;
    readonly List<Action> loadedCallbacks = new List<Action>();
    readonly List<Action> loadingCallbacks = new List<Action>();

    ServiceIronSource()
    {
        Engine.Resetting += () => VideoReady = true;
    }

    public bool CheckRewardBasedVideo() => VideoReady;

    public bool CallShowRewardedVideo(Action<bool> callback)
    {
        if (!VideoReady)
        {
            return false;
        }
        Console.WriteLine("IronSource: rewarded video played");
        callback(true);
        return true;
    }

    public void CallDisplayBanner() => Console.WriteLine("IronSource: banner shown");
    public void CallDestroyBanner() => Console.WriteLine("IronSource: banner removed");
    public void CallShowInterstitial() => Console.WriteLine("IronSource: interstitial shown");

    public void AddRewardedVideoLoadedCallback(Action callback) => loadedCallbacks.Add(callback);
    public void RemoveRewardedVideoLoadedCallback(Action callback) => loadedCallbacks.Remove(callback);
    public void AddRewardedVideoLoadingCallback(Action callback) => loadingCallbacks.Add(callback);
    public void RemoveRewardedVideoLoadingCallback(Action callback) => loadingCallbacks.Remove(callback);
}

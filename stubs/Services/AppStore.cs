// Stand-in for the app store billing behind IAPManager: every purchase is answered unpaid and prices are never
// ready; only a test's own GrantNextPurchase lets one purchase succeed. No store is ever contacted.
using System;
using UnityEngine;

public static class AppStore
{
    static bool grantNext;

    static AppStore()
    {
        Engine.Resetting += () => grantNext = false;
    }

    public static bool PricesReady => false;

    public static void GrantNextPurchase() => grantNext = true;

    public static void Purchase(string productId, Action<bool> done)
    {
        bool paid = grantNext;
        grantNext = false;
        Console.WriteLine("AppStore: " + productId + (paid ? " paid" : " not paid"));
        done(paid);
    }
}

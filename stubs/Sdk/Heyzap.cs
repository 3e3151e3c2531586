// Stand-in for the Heyzap ads SDK: start and the interstitial AdManager shows; nothing is
// fetched, the ad is only printed and counted.
using System;

public static class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;

    public static void start(string publisherId, int options)
    {
        UnityEngine.Engine.Print("[ads] started");
    }
}

public static class HZInterstitialAd
{
    // host/tests: how many interstitials were shown.
    public static int Shown;

    public static void Show()
    {
        Shown++;
        UnityEngine.Engine.Print("[ads] interstitial shown");
    }
}

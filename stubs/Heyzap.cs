// Stand-in for the Heyzap ad network SDK: ads are always ready once fetched, showing one prints a line.
using System;

namespace Heyzap;

public static class HZIncentivizedAd
{
    public delegate void AdDisplayListener(string adState, string adTag);
    static AdDisplayListener listener;
    static bool available;
    internal static void ResetState() { listener = null; available = false; }

    public static void SetDisplayListener(AdDisplayListener l) => listener = l;
    public static void Fetch()
    {
        available = true;
        listener?.Invoke("available", "default");
    }
    public static bool IsAvailable() => available;
    // A ready ad is used up: the listener hears "show" and then "hide".
    public static void Show()
    {
        if (!available) return;
        available = false;
        Console.WriteLine("Heyzap: rewarded video ad shown");
        listener?.Invoke("show", "default");
        listener?.Invoke("hide", "default");
    }
}

public static class HZVideoAd
{
    static bool available;
    internal static void ResetState() => available = false;
    public static void Fetch() => available = true;
    public static bool IsAvailable() => available;
    public static void Show()
    {
        if (!available) return;
        available = false;
        Console.WriteLine("Heyzap: video ad shown");
    }
}

public static class HZInterstitialAd
{
    public static void Show() => Console.WriteLine("Heyzap: interstitial ad shown");
}

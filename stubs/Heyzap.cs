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
    public static void Fetch(string tag = "default")
    {
        available = true;
        listener?.Invoke("available", tag);
    }
    public static bool IsAvailable(string tag = "default") => available;
    // A ready ad is used up: the listener hears "show" and then "hide".
    public static void Show(string tag = "default")
    {
        if (!available) return;
        available = false;
        Console.WriteLine("Heyzap: rewarded video ad shown");
        listener?.Invoke("show", tag);
        listener?.Invoke("hide", tag);
    }
}

public static class HZVideoAd
{
    static bool available;
    internal static void ResetState() => available = false;
    public static void Fetch(string tag = "default") => available = true;
    public static bool IsAvailable(string tag = "default") => available;
    public static void Show(string tag = "default")
    {
        if (!available) return;
        available = false;
        Console.WriteLine("Heyzap: video ad shown");
    }
}

public static class HZInterstitialAd
{
    public static void Show(string tag = "default") => Console.WriteLine("Heyzap: interstitial ad shown");
}

// Stand-in for the Android services plugin (Java class com.ralnozo.unityplugins.Main) that
// GameServices reaches through AndroidJavaClass: each call prints its name and arguments; sign-in
// is a flag, billing is unpaid unless a test sets Paid, and answers go back as UnitySendMessage does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace com.ralnozo.unityplugins;

public static class Main
{
    public static bool SignedIn;
    public static bool Paid;
    public static List<string> InstalledPackages = new();
    static readonly string[] prices = { "0.99 USD", "1.99 USD", "4.99 USD", "9.99 USD", "19.99 USD", "49.99 USD" };

    internal static void ResetState() { SignedIn = false; Paid = false; InstalledPackages = new List<string>(); }

    static void Log(string method, params object[] args) =>
        Console.WriteLine("Main." + method + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");

    // UnitySendMessage: to the active GameObject of that name.
    static void Send(string objectName, string method, string message)
    {
        var go = GameObject.Find(objectName);
        // The message is delivered at once, inside the plugin call, whereas UnitySendMessage from
        // Java queues it for Unity's main thread; so here answers such as PricesFetched or
        // PurchaseCompleted reach their handler before the call that asked for them returns.
        if (go != null) go.SendMessage(method, message);
    }

    static void SetSignedIn(bool value)
    {
        if (SignedIn == value) return;
        SignedIn = value;
        Send("endScreen", "GoogleServicesStateUpdated", value ? "signed in" : "signed out");
    }

    public static void startGoogleAnalytics(string trackingId) => Log("startGoogleAnalytics", trackingId);
    public static void trackEvent(string category, string action, string label) => Log("trackEvent", category, action, label);
    public static void trackEventWithValue(string category, string action, string label, long value) => Log("trackEventWithValue", category, action, label, value);
    public static void reportScreenView(string screenName) => Log("reportScreenView", screenName);
    public static void loadAds(string adUnitId) => Log("loadAds", adUnitId);
    public static void displayInterstitial() => Log("displayInterstitial");
    public static bool isAdLoaded() { Log("isAdLoaded"); return false; }
    public static void showExitConfirm() => Log("showExitConfirm");
    public static void openSharePanel(string message) => Log("openSharePanel", message);
    public static void submitScore(string leaderboardId, int score) => Log("submitScore", leaderboardId, score);
    public static void showLeaderboard(string leaderboardId) => Log("showLeaderboard", leaderboardId);
    public static void reportAchievement(string achievementId) => Log("reportAchievement", achievementId);
    public static void showAchievements() => Log("showAchievements");
    public static void saveGameData(string data) => Log("saveGameData", data);
    public static bool isPlayerSignedIn() { Log("isPlayerSignedIn"); return SignedIn; }
    public static void leaderboardSignIn() { Log("leaderboardSignIn"); SetSignedIn(true); }
    public static void leaderboardUserSignIn() { Log("leaderboardUserSignIn"); SetSignedIn(true); }
    public static void googlePlayServicesSignOut() { Log("googlePlayServicesSignOut"); SetSignedIn(false); }

    // Ids separated by ';'; the answer is a JSON object with a distinct price per id.
    public static void fetchInAppInfo(string productIds)
    {
        Log("fetchInAppInfo", productIds);
        var ids = (productIds ?? "").Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        var answer = new Dictionary<string, string>();
        for (int i = 0; i < ids.Count; i++)
            answer[ids[i]] = i < prices.Length ? prices[i] : (99.99 + i).ToString("0.00", CultureInfo.InvariantCulture) + " USD";
        Send("InAppPurchaseListener", "PricesFetched", JsonSerializer.Serialize(answer));
    }

    public static void purchaseProduct(string productId) { Log("purchaseProduct", productId); if (Paid) Send("InAppPurchaseListener", "PurchaseCompleted", productId); }
    public static void purchaseConsumableInApp(string productId) { Log("purchaseConsumableInApp", productId); if (Paid) Send("InAppPurchaseListener", "PurchaseCompleted", productId); }
    public static void removeAds() { Log("removeAds"); if (Paid) Send("InAppPurchaseListener", "RemoveAds", null); }
    public static bool getIsPackagedInstalled(string packageName) { Log("getIsPackagedInstalled", packageName); return packageName != null && InstalledPackages.Contains(packageName); }
}

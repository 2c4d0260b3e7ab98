/*
 * Forwards game requests for analytics, interstitial ads, sign-in, leaderboards, achievements,
 * in-app purchases and saves to static methods on the Java class named packageName + ".Main",
 * using Unity's AndroidJavaClass bridge. Each bridge method builds its own wrapper, makes one
 * CallStatic and keeps nothing afterwards, so packageName is the only state the methods share. The
 * three bool-returning bridge methods take their answer straight from the Java side. Video-ad
 * loading and availability go to Heyzap's incentivized ad API instead of the Java class.
 */
using UnityEngine;
public class GameServices : MonoBehaviour {

	/// <summary>
	/// Prefix of the Java class that every bridge method resolves, so changing it retargets all of
	/// them at once.
	/// </summary>
	protected static string packageName = "com.ralnozo.unityplugins";

	public static void UseAppleAds ()
	{

	}

	public static void StartGoogleAnalytics ( string trackingId )
	{
		// A new AndroidJavaClass wrapper is built on every call and is not cached, and the other
		// bridge methods follow the same pattern.
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("startGoogleAnalytics", trackingId);
	}
	
	public static void TrackEvent ( string category, string action, string label )
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass ( packageName + ".Main" );
		java_GameActivity.CallStatic ( "trackEvent", category, action, label );
	}
	
	public static void TrackEventWithValue ( string category, string action, string label, double value )
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass ( packageName + ".Main" );
		// The cast to long truncates toward zero before the value crosses to Java, so 3.7 arrives
		// as 3 and -1.5 as -1.
		java_GameActivity.CallStatic ( "trackEventWithValue", category, action, label, (long)value );
	}
	
	public static void TrackScreenView ( string screenName )
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("reportScreenView", screenName);
	}

	public static void LoadAd (string adUnitId)
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("loadAds", adUnitId);
	}

	public static void ShowAd ()
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("displayInterstitial");
	}

	public static bool IsAdLoaded()
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		// CallStatic<bool> reads the Java method's boolean return value, and that value is
		// returned unchanged.
		bool isAdReady = java_GameActivity.CallStatic<bool> ("isAdLoaded");
		return isAdReady;
	}

	public static bool IsAdDisplayed ()
	{
		return false;
	}

	public static void ShowExitConfirm()
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("showExitConfirm");
	}

	public static void SocialShare ( string service , string message)
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("openSharePanel", message);
	}

	public static void SocialShareWithScreenshot ( string service, string message)
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("openSharePanel", message);
	}

	public static void GooglePlayServicesUserSignIn()
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("leaderboardSignIn");
	}

	public static void SubmitScore(string leaderboardId, int score)
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		// The score crosses as an int, so it is limited to the C# int range.
		java_GameActivity.CallStatic ("submitScore", leaderboardId, score);
	}

	public static void ShowLeaderboard(string leaderboardId)
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("showLeaderboard", leaderboardId);
	}

	public static void ReportAchievement(string achievementId)
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		java_GameActivity.CallStatic ("reportAchievement", achievementId);
	}

	public static void ShowAchievements()
	{
		AndroidJavaClass gameActivity = new AndroidJavaClass(packageName + ".Main");
		gameActivity.CallStatic ("showAchievements");
	}

	public static bool IsPlayerSignedIn() {
		AndroidJavaClass gameActivity = new AndroidJavaClass(packageName + ".Main");
		return gameActivity.CallStatic<bool> ("isPlayerSignedIn");
	}

	public static void ForceSignIn() {
		AndroidJavaClass startUpActivity = new AndroidJavaClass(packageName + ".Main");
		startUpActivity.CallStatic("leaderboardUserSignIn");
	}

	public static void ForceSignOut() {
		AndroidJavaClass javaClass = new AndroidJavaClass(packageName + ".Main");
		javaClass.CallStatic ("googlePlayServicesSignOut");
	}

	public static void RemoveAdsInApp() {
		AndroidJavaClass javaClass = new AndroidJavaClass(packageName + ".Main");
		javaClass.CallStatic ("removeAds");
	} 

	public static void FetchInAppProducts() {
		// Four product ids joined into one string with semicolons between them and none at the
		// end, passed to Java as a single argument.
		string strJsonProductIDs = "com.ralnozo.vault.removeads;" +
			"com.ralnozo.vault.buycoins1;" +
			"com.ralnozo.vault.buycoins2;" +
			"com.ralnozo.vault.buycoins3";
		AndroidJavaClass invokerObj = new AndroidJavaClass(packageName + ".Main");
		invokerObj.CallStatic("fetchInAppInfo", strJsonProductIDs);
	}

	public static void RestoreInApp() {
		AndroidJavaClass invokerObj = new AndroidJavaClass(packageName + ".Main");
		invokerObj.CallStatic ("removeAds");
	}

	public static void PurchaseInApp(string inAppId) {
		AndroidJavaClass invoker = new AndroidJavaClass(packageName + ".Main");
		invoker.CallStatic ("purchaseProduct", inAppId);
	}

	public static void PurchaseConsumableInApp(string inAppId) {
		AndroidJavaClass invoker = new AndroidJavaClass(packageName + ".Main");
		invoker.CallStatic ("purchaseConsumableInApp", inAppId);
	}

	public static bool IsAppInstalled(string appPackageName) {
		AndroidJavaClass invoker = new AndroidJavaClass(packageName + ".Main");
		// Asks the Java side whether the given package name is installed and returns its boolean
		// answer unchanged.
		return invoker.CallStatic<bool> ("getIsPackagedInstalled", appPackageName);
	}
	

	public static void LoadVideoAd (string adId)
	{
		// Starts a Heyzap incentivized-ad fetch, and IsVideoAdAvailable reports when that fetched
		// ad is ready to show.
		Heyzap.HZIncentivizedAd.Fetch ();
	}

	public static void ShowVideoAd ()
	{
	}

	public static bool IsVideoAdAvailable()
	{
		return Heyzap.HZIncentivizedAd.IsAvailable ();
	}

	public static bool recordingIsSupported()
	{
		return false;
	}

	public static void showPreviewRecording()
	{

	}

	public static void startNextRecording()
	{

	}

	public static void stopCurrentRecording()
	{

	}

	public static void SaveGameData ( string data )
	{
		AndroidJavaClass java_GameActivity = new AndroidJavaClass (packageName + ".Main");
		// The data goes across as one string, so any serialization is up to the caller.
		java_GameActivity.CallStatic ("saveGameData", data);
	}



}

/*
 * Decides when to show full-screen ads and handles the rewarded video that lets a player continue.
 * A persistent singleton counts sessions, downloads an XML config that can be narrowed by platform
 * and session number, and registers a rewarded-video listener. The game calls EndOfGame or
 * RestartPressed, and whichever matches the configured display mode runs DisplayAdsIfNeeded. That
 * method applies time-based or game-count rules and schedules ShowAd after a delay, and
 * ShouldWaitForAds reports the pending window. LoadAd applies the same rules to prefetch a video.
 */
using System.Collections; 
using System.Xml; 
using System;
using System.Collections.Generic;
using UnityEngine;
using Heyzap;

public class AdsManager : MonoBehaviour {

	public enum AdsMode{
		TimeBased=0,
		GameBased
	};

	public enum AdsDisplayMode{
		OnRestart=0,
		OnEndScreen
	};
	protected int currentSession;
	protected AdsMode mode=AdsMode.GameBased;
	protected AdsDisplayMode displayMode;
	
	//video vs full chance - float value between 0-1;
	protected float InterstitialsVSVideoBalance=0.5f;

	protected int endOfGameCount;

	protected bool adsEnabled=true;
	protected int frequency = 3;
	protected int startThreshold = 2;

	protected double startTime;
	protected double lastAdDisplayedTime;
	protected float delayBeforeDisplayingAd;

	protected string adsConfigURL="http://www.studio.example/dev/vault/admob_config.xml";
	protected string platformFilter="android";

	protected bool adsDelayedFlag=false;

	public static AdsManager instance;

	void Awake () {
		if(!instance){
			Init();
			AdsManager.instance=this;
			DontDestroyOnLoad(gameObject);
		}else{
			Destroy (gameObject);
		}
	}
	
	void Init () {
		// currentSession is the stored count from before this launch, starting at 0. The stored
		// value moves ahead for the next launch.
		currentSession=PlayerPrefs.GetInt("sessionNumber",0);
		PlayerPrefs.SetInt("sessionNumber",currentSession+1);
		PlayerPrefs.Save();

		if (Application.platform == RuntimePlatform.Android) {
			platformFilter = "android";
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			platformFilter = "ios";
		}

		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

		StartCoroutine(WaitForXMLFileRequest(new WWW(adsConfigURL+"?t=" + currentEpochTime)));
		// startTime uses the same seconds scale as the checks in DisplayAdsIfNeeded, so time-based
		// thresholds are measured from launch.
		startTime=(System.DateTime.UtcNow - epochStart).TotalSeconds;
		endOfGameCount=0;

		HZIncentivizedAd.AdDisplayListener listener = 
			delegate(string adState, string adTag) {
				if ( adState.Equals("show") ) { 
				Debug.Log("######## HZincentivizedAd show");
				}
				if ( adState.Equals("hide") ) {
				// Called when the ad is closed.
				Debug.Log("######## HZincentivizedAd hide");
				// Any close of the rewarded video counts as watched: the continue panel closes and
				// the run restarts. This is guarded for when no GameController exists, and the
				// event is tracked either way.
				if(GameController.instance!=null){
					GameController.instance.hasWatchedVideoAd=true;
					GameController.instance.continuePanel.close();
					GameController.instance.restart();
				}
				GameServices.TrackEvent("Continue System", "watched ad", string.Empty);
			}
			if ( adState.Equals("click") ) { 
				Debug.Log("######## HZincentivizedAd click");
			}
			if ( adState.Equals("failed") ) { 
				Debug.Log("######## HZincentivizedAd failed");
			}
			if ( adState.Equals("available") ) { 
				Debug.Log("######## HZincentivizedAd available");
			}
			if( adState.Equals("fetch_failed") ) { 
				Debug.Log("######## HZincentivizedAd fetch_failed");
			}
			if( adState.Equals("audio_starting") ) { 
				Debug.Log("######## HZincentivizedAd audio start");
			}
			if( adState.Equals("audio_finished") ) { 
				Debug.Log("######## HZincentivizedAd audio finished");
			}
		};
		HZIncentivizedAd.SetDisplayListener(listener);
	}

	/// <summary>
	/// If the download fails, the field defaults stay in effect.
	/// </summary>
	IEnumerator WaitForXMLFileRequest(WWW www) {
		yield return www;
		if(www.error==null){
			SetAdsParameters(www.text);
		}
	}

	void SetAdsParameters(string data){
		SortedDictionary<int,int> freqMap=new SortedDictionary<int, int>();
		SortedDictionary<int,int> startMap=new SortedDictionary<int, int>();
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(data); // load the file.
		XmlNodeList xmlAds=xmlDoc.GetElementsByTagName("ads");
		XmlNode adsNode=null;
		if(xmlAds.Count>0){
			adsNode=xmlAds.Item(0);
		}

		bool useAppleAds=false;

		// Every config element with no platform attribute or a matching one is applied in document
		// order, so later matches override earlier values.
		foreach(XmlNode configNode in adsNode.ChildNodes){
			if(configNode.Name=="config"){
				//check for specific platform
				if(configNode.Attributes.GetNamedItem("platform")==null || configNode.Attributes.GetNamedItem("platform").Value==platformFilter){
					//process parameters
					foreach(XmlNode node in configNode.ChildNodes){
						if(node.Name=="mode"){
							mode=node.InnerText=="time"?AdsMode.TimeBased:AdsMode.GameBased;
						}else if(node.Name=="display"){
							displayMode= node.InnerText=="onRestart"? AdsDisplayMode.OnRestart : AdsDisplayMode.OnEndScreen;
							if(node.Attributes.GetNamedItem("delay")!=null){
								delayBeforeDisplayingAd=float.Parse(node.Attributes.GetNamedItem("delay").Value,System.Globalization.CultureInfo.InvariantCulture);
							}
						}else if(node.Name=="enabled"){
							adsEnabled=node.InnerText=="true"? true : false;
						}else if(node.Name=="useAppleAds"){
							useAppleAds=node.InnerText=="true" ? true : false;
						}else if(node.Name=="start"){
							int session=0;
							if(node.Attributes.GetNamedItem("session")!=null){
								session=int.Parse(node.Attributes.GetNamedItem("session").Value);
							}
							// Keys are session numbers, or 0 when the attribute is missing.
							// Repeating a session value for the same element name makes Add throw
							// and stops the parse.
							startMap.Add(session,int.Parse(node.InnerText));
						}else if(node.Name=="frequency"){
							int session=0;
							if(node.Attributes.GetNamedItem("session")!=null){
								session=int.Parse(node.Attributes.GetNamedItem("session").Value);
							}
							freqMap.Add(session,int.Parse(node.InnerText));
						}else if(node.Name=="interstitialBalance"){
							InterstitialsVSVideoBalance=float.Parse(node.InnerText,System.Globalization.CultureInfo.InvariantCulture);
						}
					}
				}
			}
		}

		// SortedDictionary iterates keys in ascending order, so the entry with the highest session
		// not above currentSession wins. With frequency entries 0→3 and 5→2, session 7 uses 2 and
		// session 3 uses 3.
		foreach(KeyValuePair<int,int> entry in freqMap){
			if(entry.Key<=currentSession){
				frequency=entry.Value;
			}
		}

		foreach(KeyValuePair<int,int> entry in startMap){
			if(entry.Key<=currentSession){
				startThreshold=entry.Value;
			}
		}

		if(useAppleAds){
			GameServices.UseAppleAds();
		}
	}

	protected void DisplayAdsIfNeeded(){
		if(AreAdsRemoved()){
			return;
		}

		if(mode==AdsMode.TimeBased){
			System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
			int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
			// In time mode, startThreshold and frequency are seconds. The first ad needs
			// startThreshold seconds since launch, later ones need more than frequency seconds
			// since the last ad, and a video must be available.
			if(currentEpochTime>=startTime+startThreshold && currentEpochTime>lastAdDisplayedTime+frequency && HZVideoAd.IsAvailable()){
				adsDelayedFlag=true;
				Invoke("ShowAd",delayBeforeDisplayingAd);
				lastAdDisplayedTime=currentEpochTime;
			}
		}else if(mode==AdsMode.GameBased){
			// endOfGameCount is checked before it is incremented. So with start 2 and frequency 3,
			// ads show on the 3rd, 6th and 9th calls (counts 2, 5 and 8).
			if(endOfGameCount>=startThreshold && (endOfGameCount-startThreshold)%frequency==0){
				adsDelayedFlag=true;
				Invoke("ShowAd",delayBeforeDisplayingAd);
			}
			endOfGameCount++;
		}else{
			adsDelayedFlag=false;
		}
	}

	protected void ShowAd(){
		float random=UnityEngine.Random.Range(0.0f,1.0f);
		// A draw below InterstitialsVSVideoBalance gives a normal interstitial, so 0.3 means about
		// 30% interstitials. The video branch falls back to an interstitial when no video is
		// ready.
		if(random<InterstitialsVSVideoBalance){
			Debug.Log(">> normal interstitial");
			HZInterstitialAd.Show();
		}else{
			Debug.Log(">> video interstitial");
			if(HZVideoAd.IsAvailable()){
				HZVideoAd.Show();
			}else{
				HZInterstitialAd.Show();
			}
		}

		// The wait flag stays set for half a second after the ad is requested.
		Invoke("DisableDelayFlag",0.5f);
	}

	protected void DisableDelayFlag(){
		adsDelayedFlag=false;
	}

	public void EndOfGame(){
		// Only one of EndOfGame and RestartPressed acts, depending on displayMode. The other does
		// nothing.
		if(displayMode==AdsDisplayMode.OnEndScreen){
			DisplayAdsIfNeeded();
		}
	}

	public void RestartPressed(){
		if(displayMode==AdsDisplayMode.OnRestart){
			DisplayAdsIfNeeded();
		}
	}

	public bool AreAdsRemoved(){
		String IAPPurchased=PlayerPrefs.GetString("AdsRemoved");
		bool removed=false;
		if(IAPPurchased=="true"){
			removed=true;
		}
		// Ads are off when the stored purchase flag is the string true or when the config disabled
		// them.
		return removed || !adsEnabled;
	}

	public bool ShouldWaitForAds(){
		return adsDelayedFlag;
	}

	public int GetCurrentSession(){
		return currentSession;
	}

	/// <summary>
	/// Repeats the DisplayAdsIfNeeded conditions without the availability check or the counter
	/// increment. Once a game end has incremented endOfGameCount, it tests the count the next game
	/// end will use.
	/// </summary>
	protected bool ShouldLoadAd(){
		if(AreAdsRemoved()){
			return false;
		}
		if(mode==AdsMode.TimeBased){
			System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
			int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
			if(currentEpochTime>=startTime+startThreshold && currentEpochTime>lastAdDisplayedTime+frequency){
				return true;
			}
		}else if(mode==AdsMode.GameBased){
			if(endOfGameCount>=startThreshold && (endOfGameCount-startThreshold)%frequency==0){
				return true;
			}
		}

		return false;
	}        

	public void LoadAd(){
		if(ShouldLoadAd()){
			HZVideoAd.Fetch();
		}
	}

}

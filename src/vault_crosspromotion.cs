/*
 * Fetches a remote XML list of other games to promote, downloads the banner image for each one not
 * already installed, and picks one as the popup for this session. A persistent CrossPromotion
 * singleton counts sessions in PlayerPrefs and requests the list. It builds one AdUnit component
 * per usable slot, then chooses the slot from a rolling counter that resets after a configured
 * number of hours. AdUnit holds a slot's links and fills its image texture once the download
 * finishes.
 */
using System.Collections;
using System.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdUnit :MonoBehaviour{
	public string url;
	public string imageUrl;
	public Texture2D image;
	public string urlScheme;
	public string packageName;

	public void Init(string url,string imageUrl){
		this.url=url;
		this.imageUrl=imageUrl;
	}

	/// <summary>
	/// Starts the image download and hands it to a coroutine. image stays null until the request
	/// finishes without error.
	/// </summary>
	public void Load(){
		WWW www = new WWW(imageUrl);
		Debug.Log("WWW: " + www);
		if(www.error==null){
			Debug.Log("WWW NO ERROR");
		}else{
			Debug.Log("WWW ERROR");
		}

		StartCoroutine(LoadImage(www));
	}
	
	IEnumerator LoadImage(WWW www){
		yield return www;
		if(www!=null && www.error==null){
			image=www.texture;
		}
	}
}

public class CrossPromotion : MonoBehaviour {

	protected string gameIdentifier="vault";
	protected string crossPromotionConfigFileURL="http://www.studio.example/interchange/crosspromotion/xml/";
	protected string moreRalnozoURL="http://www.studio.example/";
	protected int frequency = 1;	//means every session greater than startSessinNumber
	protected int startSessionThreshold = 1;
	protected int resetPeriod=24;	//hours
	protected int currentSession;
	protected int rollingCounter;
	protected int currentSlotId=-1;

	protected bool crossPromotionDisplayed=false;
	public bool crossPromotionCurrentlyDisplayed=false;

	public AdUnit popupAd;

	public static CrossPromotion instance;
	
	public List<AdUnit> units=new List<AdUnit>();

	/// <summary>
	/// The first instance survives scene loads and runs Init. Later copies destroy themselves, so
	/// only one request and one session increment happen.
	/// </summary>
	void Awake () {
		if(!instance){
			Init();
			CrossPromotion.instance=this;
			DontDestroyOnLoad(gameObject);
		}else{
			Destroy(gameObject);
		}
	}
	
	void Init () {
		// currentSession keeps the count from before this launch, so the first launch is session
		// 0. The stored value moves ahead for the next launch.
		currentSession=PlayerPrefs.GetInt("crossPromotionSessionNumber",0);
		PlayerPrefs.SetInt("crossPromotionSessionNumber",currentSession+1);
		PlayerPrefs.Save();

		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
		
		string platform="ios";
		if(Application.platform==RuntimePlatform.Android){
			platform="play";
			moreRalnozoURL="https://play.google.com/store/apps/developer?id=Ralnozo";
		}else if(Application.platform==RuntimePlatform.IPhonePlayer){
			platform="ios";
			moreRalnozoURL="https://itunes.apple.com/artist/ralnozo/id568079484";
		}

		// The query names the game, the store type and the current count of seconds, which makes
		// each request URL distinct.
		StartCoroutine(WaitForXMLFileRequest(new WWW(crossPromotionConfigFileURL + "?app="+gameIdentifier+"&type="+platform+"&t=" + currentEpochTime)));
	}

	IEnumerator WaitForXMLFileRequest(WWW www) {
		yield return www;
		if(www.error==null){
			LoadCrossPromotionParameters(www.text);
		}else{
			Debug.Log("Cross-promotion Error");
		}
	}

	void LoadCrossPromotionParameters(string data){
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(data); // load the file.
		XmlNodeList xmlCrossPromotion=xmlDoc.GetElementsByTagName("crossPromotion");
		XmlNode crossPromotionNode=xmlDoc.CreateElement("crossPromotion");
		if(xmlCrossPromotion.Count>0){
			crossPromotionNode=xmlCrossPromotion.Item(0);
		}
		// A missing root element, or any attribute missing from it, leaves that field at its default.
		if(crossPromotionNode.Attributes.GetNamedItem("frequency")!=null){
			frequency=int.Parse(crossPromotionNode.Attributes.GetNamedItem("frequency").Value);
		}
		if(crossPromotionNode.Attributes.GetNamedItem("start")!=null){
			startSessionThreshold=int.Parse(crossPromotionNode.Attributes.GetNamedItem("start").Value);
		}
		if(crossPromotionNode.Attributes.GetNamedItem("reset")!=null){
			resetPeriod=int.Parse(crossPromotionNode.Attributes.GetNamedItem("reset").Value);
		}

		XmlNodeList xmlSlots=xmlDoc.GetElementsByTagName("slot");
		foreach(XmlNode slotNode in xmlSlots){
			// Slots without both image and url are ignored. Games already installed are skipped
			// before their image is requested.
			if(slotNode.Attributes.GetNamedItem("image")!=null && slotNode.Attributes.GetNamedItem("url")!=null){
				AdUnit unit=gameObject.AddComponent<AdUnit>();
				unit.Init(slotNode.Attributes.GetNamedItem("url").Value,slotNode.Attributes.GetNamedItem("image").Value);
				if(slotNode.Attributes.GetNamedItem("urlScheme")!=null){
					unit.urlScheme=slotNode.Attributes.GetNamedItem("urlScheme").Value;
				}

				if(slotNode.Attributes.GetNamedItem("packageName")!=null){
					unit.packageName=slotNode.Attributes.GetNamedItem("packageName").Value;
				}

				if(IsGameInstalled(unit.urlScheme,unit.packageName)){
					continue;
				}

				unit.Load();

				units.Add(unit);
			}
		}
		
		SelectCurrentSlot();
	}

	void SelectCurrentSlot(){
		int lastSessionTime = PlayerPrefs.GetInt ("crossPromotionLastSessionTime", 0);
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
		int elapsedTime=currentEpochTime-lastSessionTime;
		
		// A session qualifies from startSessionThreshold onward, once every frequency sessions.
		// With start 1 and frequency 2, sessions 1, 3 and 5 qualify.
		if(frequency>0 && (currentSession-startSessionThreshold)%frequency==0 && currentSession>=startSessionThreshold){
			// The stored time is written only on a reset, so the period counts from the last
			// reset. Within the period the counter goes up by one per qualifying session, starting
			// from 0 when nothing was stored. With 3 units and a counter of 4, slot 1 is chosen.
			if(elapsedTime>=resetPeriod*3600){
				PlayerPrefs.SetInt("crossPromotionLastSessionTime", currentEpochTime);
				rollingCounter=0;
			}else{
				rollingCounter=PlayerPrefs.GetInt("crossPromotionRollingCounter",-1)+1;
			}
			PlayerPrefs.SetInt("crossPromotionRollingCounter",rollingCounter);

			if(units.Count>0){
				currentSlotId=rollingCounter % units.Count;
			}
		}

		// If the session did not qualify or no units loaded, currentSlotId stays -1 and popupAd is
		// left unset.
		if(currentSlotId>=0){
			popupAd=units[currentSlotId];
			popupAd.Load();
		}

		PlayerPrefs.Save();
	}

	public void SetCrossPromotionDisplayed(bool value){
		crossPromotionDisplayed=value;
	}

	public bool GetCrossPromotionDisplayed(){
		return crossPromotionDisplayed;
	}

	/// <summary>
	/// Android checks by package name and iOS by URL scheme. Every other platform reports the game
	/// as not installed, so all slots are kept there.
	/// </summary>
	public bool IsGameInstalled(string urlScheme,string packageName){
		if(Application.platform==RuntimePlatform.Android){
			return GameServices.IsAppInstalled(packageName);
		}else if(Application.platform==RuntimePlatform.IPhonePlayer){
			return GameServices.IsAppInstalled(urlScheme);
		}
		return false;
	}

	public void OpenMoreRalnozo(){
		if(moreRalnozoURL!=null){
			Application.OpenURL(moreRalnozoURL);
		}
	}
}

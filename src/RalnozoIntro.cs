/*
 * Splash sequence: on start it initialises game, ad, store and analytics services and loads 33
 * numbered frames, then shows each for four fixed steps with timed sounds and moves to scene 1
 * after 170 steps or on a tap, unloading unused assets first.
 */
using UnityEngine;

public class RalnozoIntro : MonoBehaviour {
 
	private SpriteRenderer spriteRenderer;
	protected Sprite[] sprites;
	
	private int timer;
	private bool tapped;
	
	void Start()
	{
		if(GameCenterSingleton.Instance != null)
			GameCenterSingleton.Instance.Initialize();
		GameServices.GooglePlayServicesUserSignIn();
		GameServices.FetchInAppProducts();
		GameServices.LoadVideoAd("YOUR_VIDEO_AD_ZONE_ID");
		GameServices.StartGoogleAnalytics("YOUR_ANALYTICS_TRACKING_ID");
		
		spriteRenderer = GetComponent<Renderer>() as SpriteRenderer;
		
		sprites = new Sprite[33];
		
		string s = string.Empty;
		for(int n=0;n<33;n++)
		{
			s = string.Empty;
			// Numbers below 10 get a leading zero, so frame 7 loads "ralnozo
			// intro/ralnozo_intro_07".
			if(n<10)
			{
				s = "0";
			}
			sprites[n] = Resources.Load("ralnozo intro/ralnozo_intro_"+s+n, typeof(Sprite)) as Sprite;
		}
	}
	

	private void FixedUpdate ()
	{
		// timer/4 reaches index 32 at step 128; from step 132 the last frame stays.
		if(timer/4<=32)
		{
			spriteRenderer.sprite = sprites[timer/4];
		}
		
		timer ++;
		
		if(timer == 28)
		{
			SoundManager.instance.playSound(SoundManager.instance.dopplerAudioClip,0.9f);
		}
		
		if(timer == 34)
		{
			SoundManager.instance.playSound(SoundManager.instance.poleHitAudioClip,0.9f);
		}
		
		if(timer == 78)
		{
			SoundManager.instance.playSound(SoundManager.instance.bodyGroundAudioClip,0.9f);
		}
		
		if(timer == 105)
		{
			SoundManager.instance.playSound(SoundManager.instance.ralnozoSoundAudioClip,0.9f);
		}
		
		if(timer == 170)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Application.LoadLevel(1);
		}
		
		if(tapped)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Application.LoadLevel(1);
		}
	}
	
	// a tap lasts one frame, and a frame may run no fixed step
	private void Update ()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// The flag stays set, so the next fixed step changes the scene.
			tapped = true;
		}
	}
}

/*
 * Shows a cross-promotion popup on the title screen once its timer passes 70 and CrossPromotion
 * holds an ad image that has not yet been shown. Opacity eases toward a target each frame. Showing
 * the popup pauses time-scaled play and disables the title buttons, and hiding it undoes both and
 * fades out. Tapping the body opens the ad's url, and the close button hides the popup. The popup
 * and CrossPromotion share display flags.
 */
using UnityEngine;

public class PopupController : MonoBehaviour {
	
	public GameObject overlay;
	public GameObject closeButton;
	public GameObject frame;
	public Sprite[] closeButtonStates;
	public TitleScreen titleScreen;
	protected float opacity;
	protected float targetOpacity;
	/// <summary>
	/// Default target for a body tap, replaced by the ad's url when the popup is shown.
	/// </summary>
	protected string url = "http://www.ralnozo.com";
	/// <summary>
	/// Is set only when a press starts while targetOpacity &gt; 0, so a press that began before the
	/// popup appeared or during fade-out cannot close it or open the url.
	/// </summary>
	protected bool fingerDown;
	
	void Start () {
		
	}

	void Update () {

		// Setting the displayed flag right after ShowPopup keeps this from firing again on later
		// frames while the flag stays set.
		if (titleScreen.runningTimer > 70 && !CrossPromotion.instance.GetCrossPromotionDisplayed() && CrossPromotion.instance.popupAd!=null && CrossPromotion.instance.popupAd.image!=null){
						ShowPopup ();
						url = CrossPromotion.instance.popupAd.url;
						CrossPromotion.instance.SetCrossPromotionDisplayed (true);
				}


		if (GetComponent<Renderer>().enabled) {
			// Moves a quarter of the remaining gap each frame, so fading in goes 0, 0.25, 0.4375,
			// 0.578. No deltaTime is used, so the fade still runs while timeScale is 0.
			opacity += (targetOpacity - opacity) * 0.25f;
	
			// This is true only on fade-out. It snaps opacity to 0 and disables this renderer, so
			// the whole block stops running from the next frame.
			if (opacity < 0.05f && targetOpacity == 0) {
				GetComponent<Renderer>().enabled = false;
				overlay.GetComponent<Renderer>().enabled = false;
				closeButton.GetComponent<Renderer>().enabled = false;
				frame.GetComponent<Renderer>().enabled = false;	
				opacity = 0;
			}
	
			SetOpacity ( opacity );
			
			Vector2 pos	=	(Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

	
			if (Input.GetMouseButtonDown(0)) {
				fingerDown = targetOpacity > 0;
			}
			
			SpriteRenderer spr = closeButton.GetComponent<Renderer>() as SpriteRenderer;
			// Reset to the normal sprite every frame, so the pressed sprite shows only while the
			// button is held over the close button.
			spr.sprite = closeButtonStates[0];
			
			if (closeButton.GetComponent<Collider2D>() && closeButton.GetComponent<Collider2D>().OverlapPoint (pos)) {
				if (Input.GetMouseButton(0)) {
					spr.sprite = closeButtonStates[1];
				} else if (Input.GetMouseButtonUp(0) && fingerDown) {
					HidePopup ();
					spr.sprite = closeButtonStates[0];
					// Returning here keeps the same release from also reaching the body-tap check
					// below and opening the url.
					return;
				}
			}

			if (Input.GetMouseButtonUp(0) && fingerDown) {
				
				if (GetComponent<Collider2D>() && GetComponent<Collider2D>().OverlapPoint (pos)) {
					Application.OpenURL (url);
					HidePopup ();
				}
			}
		} 
	}
	
	private void ShowPopup () {

		GetComponent<Renderer>().enabled = true;
		overlay.GetComponent<Renderer>().enabled = true;
		closeButton.GetComponent<Renderer>().enabled = true;
		frame.GetComponent<Renderer>().enabled = true;	
		SetOverlayColor(new Color(0,0,0,0.6f));
		
		Texture2D tex = CrossPromotion.instance.popupAd.image;
		SpriteRenderer background = GetComponent<Renderer>() as SpriteRenderer;
		tex.filterMode = FilterMode.Point;
		// Uses a centre pivot and 16 pixels per unit, so a 320-pixel-wide texture becomes 20 world
		// units wide.
		background.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f,0.5f), 16);
		
		// The collider is sized to the sprite's bounds and is the Collider2D that the body-tap
		// check in Update finds.
		BoxCollider2D bc = gameObject.AddComponent<BoxCollider2D>();
		bc.size = new Vector2 ( background.sprite.bounds.size.x , background.sprite.bounds.size.y );
		
		opacity = 0;
		targetOpacity = 1;
		
		SetOpacity ( opacity );
		
		// Freezes time-scaled gameplay while the popup is up, and HidePopup sets it back to 1.
		Time.timeScale = 0;

		CrossPromotion.instance.crossPromotionCurrentlyDisplayed = true;
				
		titleScreen.pressStartButton.setClickable (false);
		titleScreen.cogButton.setClickable (false);
	}
	
	private void HidePopup () {	
		targetOpacity = 0;
		Time.timeScale = 1;
		CrossPromotion.instance.crossPromotionCurrentlyDisplayed = false;

		titleScreen.pressStartButton.setClickable (true);
		titleScreen.cogButton.setClickable (true);
	}
	
	private void SetOpacity ( float value ) {
		// The overlay's alpha tops out at 0.6, so value 0.5 gives 0.3, while the other three
		// sprites use value directly as their alpha.
		SetOverlayColor ( new Color (0,0,0,0.6f*value) );
		
		SpriteRenderer background = GetComponent<Renderer>() as SpriteRenderer;	
		background.color = new Color ( 1,1,1,1 * value );
		
		SpriteRenderer closeButtonSprite = closeButton.GetComponent<Renderer>() as SpriteRenderer;	
		closeButtonSprite.color = new Color ( 1,1,1,1 * value );
		
		SpriteRenderer frameSprite = frame.GetComponent<Renderer>() as SpriteRenderer;	
		frameSprite.color = new Color ( 1,1,1,1 * value );
	}
	
	private void SetOverlayColor ( Color color ) {
		SpriteRenderer sr = overlay.GetComponent<Renderer>() as SpriteRenderer;
		sr.color = color;
	}
}

/*
 * Turns the left mouse button into taps on a sprite. A press that starts over the collider arms
 * the button, and the sprite shows its down state while it is held over it. isPressed reports a
 * release over the button in that frame and plays the click sound.
 */
using UnityEngine;

public class SimpleButton : MonoBehaviour {

	public Sprite spriteUp;
	public Sprite spriteDown;
	public SpriteRenderer spriteRenderer;
	public bool toRefreshMouse;

	private bool clickable = true;
	private bool fingerDown;
	private bool shownDown;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			fingerDown = clickable && mouseOver();
		}

		bool down = fingerDown && Input.GetMouseButton(0) && mouseOver();
		// toRefreshMouse forces one redraw of the sprite even when the state has not changed.
		if(down != shownDown || toRefreshMouse)
		{
			shownDown = down;
			spriteRenderer.sprite = down ? spriteDown : spriteUp;
			toRefreshMouse = false;
		}
	}

	private bool mouseOver()
	{
		Collider2D c = GetComponent<Collider2D>();
		return c != null && c.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
	}

	public void setClickable(bool c)
	{
		clickable = c;
		if(!c)
		{
			fingerDown = false;
		}
	}

	// true in the frame the finger is lifted over the button after going down over it
	public bool isPressed()
	{
		if(!clickable || !fingerDown || !gameObject.activeInHierarchy || !Input.GetMouseButtonUp(0) || !mouseOver())
		{
			return false;
		}
		SoundManager.instance.playSound(SoundManager.instance.buttonClickAudioClip, 0.8f);
		return true;
	}
}

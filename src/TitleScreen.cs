/*
 * Runs the title screen. It starts the title music, sends the start button through the fade to the
 * game scene, switches all sound on the cog button, and asks for exit confirmation on Escape.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour {

	public SimpleButton pressStartButton;
	public SimpleButton cogButton;
	public TransitionController transition;

	public int runningTimer;

	void Start()
	{
		SoundManager.instance.playMusic(SoundManager.instance.musicTitleAudioClip, 0.8f, 0);
	}

	void Update()
	{
		runningTimer++;

		if(pressStartButton.isPressed())
		{
			transition.fadeIn("game");
		}

		// sound on and off: music and effects together
		if(cogButton.isPressed())
		{
			// 1 - musicEnabled flips 0 and 1. Music fades out before sound goes off, and the title
			// tune restarts after it comes back on.
			int enabled = 1 - SoundManager.instance.musicEnabled;
			if(enabled == 0)
			{
				SoundManager.instance.fadeOutMusic();
			}
			SoundManager.instance.musicEnabled = enabled;
			SoundManager.instance.sfxEnabled = enabled;
			PlayerPrefs.SetInt("music enabled", enabled);
			PlayerPrefs.SetInt("sfx enabled", enabled);
			PlayerPrefs.Save();
			if(enabled == 1)
			{
				SoundManager.instance.playMusic(SoundManager.instance.musicTitleAudioClip, 0.8f, 0);
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GameServices.ShowExitConfirm();
		}
	}
}

/*
 * Handles the outcome of a rewarded video: a watched video sets GameController's hasWatchedVideoAd
 * flag, closes the continue panel, restarts and logs an analytics event, while an unwatched one is
 * only logged.
 */
using UnityEngine;

public class IcentivizedAdListener : MonoBehaviour {
	
	public void VideoWatched(  )
	{
		Debug.Log ("Video watched");
		GameController.instance.hasWatchedVideoAd = true;
		GameController.instance.continuePanel.close ();
		GameController.instance.restart ();
		GameServices.TrackEvent ("Continue System", "watched ad", string.Empty);
	}

	public void VideoNotWatched()
	{
		Debug.Log ("Video not watched");
	}
}

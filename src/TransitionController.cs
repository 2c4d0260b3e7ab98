using UnityEngine;

// Fades a full-screen sprite to black, then loads the scene. Counted in Update so it runs while paused.
public class TransitionController : MonoBehaviour {

	private const int FADE_FRAMES = 12;

	private SpriteRenderer sr;
	private string scene;
	private int timer;

	void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		sr.color = new Color(0, 0, 0, 0);
	}

	public void fadeIn(string s)
	{
		if(timer > 0)
		{
			return;
		}
		if(s == "game")
		{
			AdsManager.instance.RestartPressed();
		}
		scene = s;
		timer = 1;
	}

	void Update()
	{
		if(timer == 0)
		{
			return;
		}
		sr.color = new Color(0, 0, 0, (float)timer / FADE_FRAMES);
		if(timer == FADE_FRAMES)
		{
			Application.LoadLevel(scene);
		}
		timer++;
	}
}

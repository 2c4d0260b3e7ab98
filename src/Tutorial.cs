/*
 * Loops a sprite animation at half the frame rate, partly transparent, until fadeout() is called.
 * It then fades over ten frames and deactivates itself.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

    public Sprite[] sprites;
    private SpriteRenderer sr;
    private int timer;
    private float opacity = 0.65f;
    private int fadeoutTimer;

	// Use this for initialization
	void Start () {
        sr = GetComponent<Renderer>() as SpriteRenderer;
        sr.color = new Color(1,1,1,opacity);
	}
	
	// Update is called once per frame
	void Update () {
        // Cycles through 47 sprites, so sprites needs at least 47 entries. Index 16 is never
        // assigned, which leaves sprite 15 showing for two more updates.
        if (timer / 2 % 47 != 16)
        {
            sr.sprite = sprites[ timer / 2 % 47];
        }
        timer++;

        if(fadeoutTimer > 0)
        {
            // Starting from 0.65 and dropping 0.07 per frame, opacity reaches zero on the tenth
            // frame.
            opacity -= 0.07f;
            sr.color = new Color(1,1,1,opacity);
            if (opacity <= 0.0f)
            {
                gameObject.SetActive(false);
            }
        }
	}

    public void fadeout()
    {
        if(fadeoutTimer == 0)
        {
            fadeoutTimer = 1;
        }
    }
}

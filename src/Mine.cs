/*
 * Red ball obstacle on a pole of a given height: the first contact kills the character, throws it
 * away from the ball and upward, plays a short animation and counts toward a persisted death
 * total.
 */
using UnityEngine;

public class Mine : MonoBehaviour {
 
	public Sprite[]	sprites;
	private SpriteRenderer sr;
	
	public GameObject top1;
	public GameObject top2;
	public GameObject middle;
	public GameObject bottom;
	
	
	private int contactTimer;
	
	public int height;
	
	void Start()
	{
		sr = GetComponent<Renderer>() as SpriteRenderer;
		
		// Height 0 shows only the short top piece; otherwise it is hidden, the middle stretches to
		// height*24-7 and the bottom drops 1.5 units per step above one, so height 1 gives scale
		// 17 and no drop.
		if(height == 0)
		{
			top1.SetActive(false);
			middle.SetActive(false);
			bottom.SetActive(false);
		}
		else
		{
			top2.SetActive(false);
			
			Vector3 v = middle.transform.localScale;
			v.y = height*24-7;
			middle.transform.localScale = v;
			
			bottom.transform.position = new Vector3(bottom.transform.position.x,bottom.transform.position.y-1.5f*(height-1),bottom.transform.position.z);
		}
	}
	
	public void flip()
	{
		top2.transform.localPosition = new Vector3(0.63f,top2.transform.localPosition.y,top2.transform.localPosition.z);
		
		Vector3 v = top2.transform.localScale;
		v.x = -1;
		top2.transform.localScale = v;
	}
	

	private void FixedUpdate ()
	{
		if(contactTimer>0)
		{
			// contactTimer/2 walks indices 0 to 11 over 23 steps before resetting at 24, so
			// sprites needs 12 entries.
			sr.sprite = sprites[contactTimer/2];
			contactTimer ++;
			
			if(contactTimer == 24)
			{
				contactTimer = 0;
				sr.sprite = sprites[0];
			}
		}
	}
	
	public void contact()
	{
		if(contactTimer==0)
		{
			contactTimer = 1;
			
			GameController.instance.character.die("died from red ball", Character.DEATH_TYPE.RED_BALL);
			
			// Away-from-ball direction plus 1.2 upward, renormalised, at speed 17: a character due
			// right gives (1,1.2), about (0.64,0.77).
			Vector2 v = GameController.instance.character.transform.position-transform.position;
			v.Normalize();
			v += new Vector2(0,1.2f);
			v.Normalize();
			
			GameController.instance.character.GetComponent<Rigidbody2D>().velocity = v*17; 
			
			int n = PlayerPrefs.GetInt("balloon deaths");
			n++;
			PlayerPrefs.SetInt("balloon deaths",n);
			PlayerPrefs.Save();
			
			// Achievement !!
			if(n>=50)
			{
				Achievements.report(Achievements.ACHIEVEMENTS.VAULT_50_DEATHS_ON_BALLOONS);
			}
			
			SoundManager.instance.playSound(SoundManager.instance.redBalloonAudioClip,0.8f);
		}
	}
}

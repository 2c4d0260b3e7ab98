/*
 * Animates an obstacle hoop whose legs are stretched to its height, reacting once to a miss with a
 * spin-and-settle sequence and once to a pass-through with behind, front and bonus sequences. miss
 * and goThrough only arm timers, and FixedUpdate advances them and picks the frames, with the
 * pass-through taking priority. A pass-through also adds two to the score, raises a persisted hoop
 * count and plays a sound.
 */
using UnityEngine;

public class Hoop : MonoBehaviour {
 
	public Sprite[]	rotationSprites;
	public Sprite[]	behindGoThroughSprites;
	public Sprite[]	frontGoThroughSprites;
	public GameObject legTop;
	public GameObject legMiddle;
	public GameObject legBottom;
	public GameObject front;
	public GameObject bonus;

	public Sprite[] bonusSprites;
	
	private SpriteRenderer sr;
	private SpriteRenderer frontSr;
	private SpriteRenderer bonusSr;
	
	private float rotationTimer;
	private int goThroughTimer;
	
	public int height;
	
	void Start()
	{
		sr = GetComponent<Renderer>() as SpriteRenderer;
		frontSr = front.GetComponent<Renderer>() as SpriteRenderer;
		bonusSr = bonus.GetComponent<Renderer>() as SpriteRenderer;
		

		// Each height step adds 24 to the middle leg's vertical scale and drops the bottom leg by
		// 1.5 units, one tile; height 2 gives scale 53 and a 3-unit drop.
		if(height>0)
		{
			Vector3 v = legMiddle.transform.localScale;
			v.y = 5+height*24;
			legMiddle.transform.localScale = v;
			
			legBottom.transform.position = new Vector3(legBottom.transform.position.x,legBottom.transform.position.y-1.5f*height,legBottom.transform.position.z);
		}
		bonus.SetActive(false);
		
	}
	
	public void flip()
	{
		Vector3 v = legTop.transform.localScale;
		v.x = -1;
		legTop.transform.localScale = v;

		legTop.transform.localPosition = new Vector3(1,legTop.transform.localPosition.y,legTop.transform.localPosition.z);
		
		Vector3 v2 = legMiddle.transform.localScale;
		v2.x = -1;
		legMiddle.transform.localScale = v2;

		legMiddle.transform.localPosition = new Vector3(1,legMiddle.transform.localPosition.y,legMiddle.transform.localPosition.z);

		legBottom.transform.localScale = v;
		legBottom.transform.localPosition = new Vector3(1,legBottom.transform.localPosition.y,legBottom.transform.localPosition.z);
	}
	
	private void FixedUpdate ()
	{
		if(goThroughTimer>0)
		{
			// Behind and front sprites hold at index 9 after ten steps, while the bonus sprite
			// keeps advancing to index 23 as the timer stops at 24, so bonusSprites needs 24
			// entries.
			int n = goThroughTimer-1;
			if(n>9)
			{
				n = 9;
			}
			
			sr.sprite = behindGoThroughSprites[n];
			frontSr.sprite = frontGoThroughSprites[n];
			bonusSr.sprite = bonusSprites[goThroughTimer-1];
			
			if(goThroughTimer<24)
			{
				goThroughTimer++;
			}
		}
		else if(rotationTimer>0)
		{
			int n = (int)rotationTimer-1;
			if(n>17)
			{
				n = 17;
			}
			
			sr.sprite = rotationSprites[n];
			
			// The spin slows down: the timer runs 1,3,5,7,9,11, then 12 to 15, then in half steps,
			// so the frame index climbs to 17 and holds there; the timer is never reset.
			if(rotationTimer<=9)
			{
				rotationTimer += 2;
			}
			else if(rotationTimer<=14)
			{
				rotationTimer ++;
			}
			else
			{
				rotationTimer += 0.5f;
			}	
		}
	}
	
	public void miss()
	{
		if(rotationTimer == 0 && goThroughTimer == 0)
		{
			rotationTimer = 1;
			SoundManager.instance.playSound(SoundManager.instance.hoopMissedAudioClip,0.8f);
		}
	}
	
	public void goThrough()
	{
		if(goThroughTimer==0)
		{
			goThroughTimer = 1;
			front.SetActive(true);
			bonus.SetActive(true);
			GameController.instance.setScore(GameController.instance.scoreValue+2);
			
			int n = PlayerPrefs.GetInt("hoops");
			n++;
			PlayerPrefs.SetInt("hoops",n);
			PlayerPrefs.Save();
			
			// Achievement !!
			if(n>=100)
			{
				Achievements.report(Achievements.ACHIEVEMENTS.VAULT_GO_THROUGH_100_HOOPS);
			}
			
			SoundManager.instance.playSound(SoundManager.instance.hoopAudioClip,0.8f);
		}
	}
}

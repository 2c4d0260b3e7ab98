/*
 * Spring pad that kills the character on a side hit and otherwise sets it on top and launches it,
 * then plays a short press animation and counts the jump toward a persisted total.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour {
 
	public Sprite[]	sprites;
	
	private SpriteRenderer sr;
	
	private int jumpTimer;
	
	void Start()
	{
		sr = GetComponent<Renderer>() as SpriteRenderer;
	}
	

	private void FixedUpdate ()
	{
		if(jumpTimer>0)
		{
			// Frames 1 to 11 play on successive steps, frame 0 returns at step 12 and the timer
			// clears at 15, so a new jump can start only three steps later.
			if(jumpTimer<12)
			{
				sr.sprite = sprites[jumpTimer];
			}
			
			jumpTimer ++;
			
			if(jumpTimer == 12)
			{
				sr.sprite = sprites[0];
			}
			
			if(jumpTimer == 15)
			{
				jumpTimer = 0;
			}
		}
	}
	
	void OnCollisionEnter2D (Collision2D col) {
		
		if(col.gameObject.tag == "player")
		{	
			Character character = GameController.instance.character;
			// A side hit means the character's position is more than 0.244 units below the pad's.
			if(character.transform.position.y+0.244f<transform.position.y)
			{
				character.die("died from colliding side of jump pad", Character.DEATH_TYPE.GENERIC);
			}
			else if(character.deadTimer == 0)
			{	
				character.transform.position = new Vector3(character.transform.position.x,transform.position.y+0.45f,character.transform.position.z);
				jump();
			}
		}
	}
	
	private void jump()
	{
		if(jumpTimer==0)
		{
			jumpTimer = 1;
			
			Character character = GameController.instance.character;
			character.toJump = true;
			
			int n = PlayerPrefs.GetInt("pad jumps");
			n++;
			PlayerPrefs.SetInt("pad jumps",n);
			PlayerPrefs.Save();
			
			// Achievement !!
			if(n>=50)
			{
				Achievements.report(Achievements.ACHIEVEMENTS.VAULT_50_JUMPS_ON_PADS);
			}
			
			SoundManager.instance.playSound(SoundManager.instance.jumpPadAudioClip,1);
		}
	}
}

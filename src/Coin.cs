/*
 * Animates a collectible coin. On pickup it plays a one-shot collect animation, increments and
 * saves the coin total, and reports an achievement at 60 coins in one session.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	public Sprite[] sprites;
	public Sprite[] getSprites;

	SpriteRenderer sr;
	int timer=0;
	int getTimer=0;

	// Use this for initialization
	void Start () {
		sr=GetComponent<Renderer>() as SpriteRenderer;
	}
	
	// Update is called once per physics step
	void FixedUpdate () {
		// After pickup the counter steps from 1 through 11 over getSprites, fading alpha from step
		// 8 onward, and hides the coin at step 12.
		if(getTimer>0){
			if(getTimer==12){
				gameObject.SetActive(false);
			}else{
				sr.sprite=getSprites[getTimer];
				if(getTimer==8){
					sr.color=new Color(1,1,1,0.8f);
                }
                if (getTimer == 9)
                {
                    sr.color = new Color(1, 1, 1, 0.6f);
                }
                if (getTimer == 10)
                {
                    sr.color = new Color(1, 1, 1, 0.4f);
                }
                if (getTimer == 11)
                {
                    sr.color = new Color(1, 1, 1, 0.2f);
                }
                getTimer ++;
			}
		}else{
			// In the idle loop each of 12 sprites shows for two physics steps, so sprites needs at
			// least 12 entries.
			sr.sprite=sprites[(timer/2)%12];
			timer++;
		}
	}
	public void pickup(){
		// getTimer stops one coin from being counted twice. The equality check makes the
		// achievement fire only when the session count reaches exactly 60.
		if(getTimer==0){
			getTimer=1;
			GameController.instance.totalCoins++;
			GameController.instance.updateCoinCounter();
			PlayerPrefs.SetInt("total coins",GameController.instance.totalCoins);
			PlayerPrefs.Save();
					
			GameController.instance.totalCoinsInSession++;
			if(GameController.instance.totalCoinsInSession==60){
				Achievements.report(Achievements.ACHIEVEMENTS.VAULT_COLLECT_60_COINS_IN_A_GAME);
			}

            SoundManager.instance.playSound(SoundManager.instance.coinAudioClip, 0.3f, false);
		}
	}
}

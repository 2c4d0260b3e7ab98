/*
 * Runs the continue popup shown when a run ends. Opening it scales it in, reprices the paid
 * continue and sets up the buttons. Each frame it polls three buttons: exit shows the end screen,
 * pay spends coins to restart or sends the player to the store, and watch-ad plays an incentivized
 * ad. open() and close() share openTimer, which marks the scale-in animation. The coin price is
 * tracked across opens through paidContinues and pricedContinues, so it rises only after a
 * continue was actually bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinuePanel : MonoBehaviour {

    public SimpleButton exitButton;
    public SimpleButton payButton;
    public GameObject payDisabledButton;
    public SimpleButton watchAdButton;
    public GameObject adUnavailableButton;

    public TextComponent costText;

    private int openTimer;
    private int closeTimer;
    private int paidContinues;
    /// <summary>
    /// Number of paid continues already reflected in cost; open() compares it with paidContinues so
    /// that each open doubles the price at most once.
    /// </summary>
    private int pricedContinues;
    private int cost = 50;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Scale-in animation: open() sets the scale to 1.25 and this shrinks it by 0.08 a frame
        // (1.25 → 1.17 → 1.09 → 1.01 → clamped to 1), so it settles on the fourth frame and clears
        // openTimer.
        if(openTimer > 0)
        {
            Vector3 s = transform.localScale;

            s.x -= 0.08f;

            if(s.x <= 1)
            {
                s.x = 1;
                openTimer = 0;
            }

            s.y = s.x;

            transform.localScale = s;
        }

        // exit pressed = close with no action
        if (exitButton.isPressed())
        {
            close();

            GameController.instance.endScreen.gameObject.SetActive(true);

            GameServices.TrackEvent("Continue", "not continuing", string.Empty);
        }

        // pay pressed = see if enough coins -> if so, close and continue
        // if not - store
        if (payButton.isPressed())
        {
            // if enough coins
            if (GameController.instance.totalCoins >= cost)
            {
                paidContinues++;

                GameController.instance.totalCoins -= cost;
                GameController.instance.updateCoinCounter();
                // The new balance is written to PlayerPrefs and saved at once, so the spent coins
                // stay spent even if the game quits before another save.
                PlayerPrefs.SetInt("total coins", GameController.instance.totalCoins);
                PlayerPrefs.Save();

                close();
                GameController.instance.restart();

                SoundManager.instance.playSound(SoundManager.instance.spendAudioClip, 0.8f);

                GameServices.TrackEvent("Continue", "continued", string.Empty);
            }
            else
            {
                GameServices.TrackEvent("Continue", "not enough money", string.Empty);

                // The CONTINUE origin tells the store which screen the player came from.
                GameController.instance.storeMenu.open(StoreMenu.WHERE_FROM.CONTINUE);
                close();
            }
        }

        // watch ad pressed = watch ad and then close and continue

        if (watchAdButton.isPressed())
        {
            // Made unclickable at once so repeated presses don't show the ad again; another ad is
            // fetched right after showing so one is ready next time.
            watchAdButton.setClickable(false);
            if (Heyzap.HZIncentivizedAd.IsAvailable())
            {
                Heyzap.HZIncentivizedAd.Show();
                
                Heyzap.HZIncentivizedAd.Fetch();
            }
        }
	}

    public void open()
    {
        // Ignored while the scale-in is running (openTimer non-zero), so repeated calls don't
        // restart it or reprice.
        if(openTimer == 0)
        {
            openTimer = 1;
            closeTimer = 0;

            this.gameObject.SetActive(true);
            Vector3 s = transform.localScale;
            s.x = 1.25f;
            s.y = s.x;
            transform.localScale = s;

            // Price doubles only when a continue was bought since the last repricing: 50, then
            // 100, 200 and 400 after three purchases. The cap keeps it at 400 when a fourth
            // purchase would give 800.
            if(paidContinues > pricedContinues)
            {
                cost *= 2;
                pricedContinues = paidContinues;
            }
            if(cost > 400)
            {
                cost = 400;
            }

            costText.setValue(cost);

            // After four paid continues the pay button is swapped for the disabled one and the
            // price is redrawn in grey. setValue is called again because the colour only reaches
            // the digit sprites when they are rebuilt.
            if (paidContinueAvailable() == false)
            {
                payButton.gameObject.SetActive(false);
                payDisabledButton.SetActive(true);

                costText.color = new Color(0.69f, 0.69f, 0.69f, 1);
                costText.setValue(cost);
            }

            if (videoAdAvailable() == false)
            {
                watchAdButton.gameObject.SetActive(false);
                adUnavailableButton.SetActive(true);
            }
            else
            {
                watchAdButton.gameObject.SetActive(true);
                adUnavailableButton.SetActive(false);
            }

            SoundManager.instance.playSound(SoundManager.instance.popupAudioClip, 0.8f);
        }
    }

    public void close()
    {
        if(closeTimer == 0)
        {
            openTimer = 0;
            this.gameObject.SetActive(false);
        }
    }

    public bool paidContinueAvailable()
    {
        // paid continue available when limit hasn't been reached yet
        if (paidContinues == 4)
        {
            return false;
        }
        return true;
    }

    public bool videoAdAvailable()
    {
        if (GameServices.IsVideoAdAvailable() && !GameController.instance.hasWatchedVideoAd)
        {
            return true;
        }
        return false;
    }
}

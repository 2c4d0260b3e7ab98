/*
 * Runs the end-of-round screen as a set of state machines advanced once per frame, timed in frames
 * rather than seconds. Start loads the saved character and best score and records this round's
 * score. It also stores every button's scene position and hides the score until an iris circle has
 * shrunk from scale 3.5 and grown back to 1. Update then advances the circle, the character
 * bounce, the character-switch slide and the unlock effect, and slides two button sets between
 * their two positions depending on characterMode. It finally polls button presses, and skips them
 * entirely while an unlock effect runs. Selection, coins and unlocks are saved in PlayerPrefs and
 * shared through GameController.instance.
 */
using System;
using UnityEngine;

public class EndScreen : MonoBehaviour
{
    /// <summary>
    /// Used by three independent state machines: the iris circle (phase), the selected character's
    /// bounce (characterBouncePhase) and the switch between characters (characterChangePhase). NONE
    /// means that machine is idle.
    /// </summary>
    private enum PHASE
    {
        NONE,
        SHRINK,
        GROW
    }

    public GameObject circle;
    public GameObject top;
    public GameObject bottom;
    public GameObject left;
    public GameObject right;
    public GameObject jungleBg;
    public TextComponent scoreText;
    public TextComponent bestText;
    public GameObject bestLabel;
    public GameObject characterStrip;
    public GameObject[] characters;
    public Sprite[] selectButtonUpSprites;
    public Sprite[] selectButtonDownSprites;
    public SimpleButton playButton;
    private Vector2 playButtonStartPos;
    /// <summary>
    /// Start positions are read from the scene in Start, and end positions are fixed here. Play and
    /// select share one end point, as do achievements and left arrow, no-ads and right arrow,
    /// twitter and share, and facebook and google. As characterMode flips, one button of each pair
    /// slides into that spot while the other slides back to its start.
    /// </summary>
    private Vector2 playButtonEndPos = new Vector2(0f, -5.4f);
    public SimpleButton selectButton;
    private Vector2 selectButtonStartPos;
    private Vector2 selectButtonEndPos = new Vector2(0f, -5.4f);
    public SimpleButton achievementsButton;
    private Vector2 achievementsButtonStartPos;
    private Vector2 achievementsButtonEndPos = new Vector2(-5.25f, -5f);
    public SimpleButton leftArrowButton;
    private Vector2 leftArrowButtonStartPos;
    private Vector2 leftArrowButtonEndPos = new Vector2(-5.25f, -5f);
    public SimpleButton noAdsButton;
    private Vector2 noAdsButtonStartPos;
    private Vector2 noAdsButtonEndPos = new Vector2(5.25f, -5f);
    public SimpleButton rightArrowButton;
    private Vector2 rightArrowButtonStartPos;
    private Vector2 rightArrowButtonEndPos = new Vector2(5.25f, -5f);
    public SimpleButton highscoresButton;
    private Vector2 highscoresButtonStartPos;
    private Vector2 highscoresButtonEndPos = new Vector2(-7.35f, -2.94f);
    public SimpleButton twitterButton;
    private Vector2 twitterButtonStartPos;
    private Vector2 twitterButtonEndPos = new Vector2(7.35f, -2.94f);
    public SimpleButton shareButton;
    private Vector2 shareButtonStartPos;
    private Vector2 shareButtonEndPos = new Vector2(7.35f, -2.94f);
    public SimpleButton ralnozoButton;
    private Vector2 ralnozoButtonStartPos;
    private Vector2 ralnozoButtonEndPos = new Vector2(-8f, -0.24f);
    public SimpleButton facebookButton;
    private Vector2 facebookButtonStartPos;
    private Vector2 facebookButtonEndPos = new Vector2(8f, -0.24f);
    public SimpleButton googleButton;
    private Vector2 googleButtonStartPos;
    private Vector2 googleButtonEndPos = new Vector2(8f, -0.24f);
    public SimpleButton characterButton;
    private Vector2 characterButtonStartPos;
    private Vector2 characterButtonEndPos = new Vector2(0f, 4.2f);
    public SimpleButton characterImageButton;
    public SimpleButton backButton;
    private Vector2 backButtonStartPos;
    private Vector2 backButtonEndPos = new Vector2(-6.5f, 2.5f);
    public Sprite[] achievementButtonSprites;
    public Sprite[] leaderboardButtonSprites;
    public GameObject lockDebris1;
    public GameObject lockDebris2;
    public GameObject funFair;
    public Sprite[] funFairSprites;
    /// <summary>
    /// Drives both the circle and the masks around it through setScale. It starts at 3.5, drops by
    /// speed each frame to 0.1, then rises by speed/1.3 and rests at 1.
    /// </summary>
    private float circleScaleValue = 3.5f;
    /// <summary>
    /// The intro starts shrinking on the first frame, and the bounce is already set to GROW, so the
    /// character bounces once when the intro ends.
    /// </summary>
    private EndScreen.PHASE phase = EndScreen.PHASE.SHRINK;
    private EndScreen.PHASE characterBouncePhase = EndScreen.PHASE.GROW;
    private Vector3 circleScale;
    /// <summary>
    /// Applied per frame, not per second. Example: shrinking 3.5 to 0.1 takes 3.4/0.16, about 22
    /// frames, and growing 0.1 to 1 at about 0.123 per frame takes about 8 frames.
    /// </summary>
    private float speed = 0.16f;
    public GameObject newSign;
    public Sprite[] newSignSprites;
    /// <summary>
    /// Counts frames while the new sign is visible. It picks the sign's sprite and triggers its
    /// sound at frame 30.
    /// </summary>
    private int newSignTimer;
    private EndScreen.PHASE characterChangePhase;
    public bool characterMode;
    /// <summary>
    /// Indexes characters, characterNames, characterCosts, lockedIllustrations and
    /// characterUnlocked together. The arrow buttons keep it between 0 and characterNames.Length -
    /// 1.
    /// </summary>
    private int characterSelected;
    /// <summary>
    /// The character that shrinks away while the strip slides to the new selection.
    /// </summary>
    private int oldCharacterSelected;
    /// <summary>
    /// Prices by character index, matched to characterNames. Index 0 costs 0, so it always counts
    /// as affordable.
    /// </summary>
    private int[] characterCosts = new int[]
    {
        0,
        50,
        300,
        600,
        1000,
        2000
    };
    private string[] characterNames = new string[]
    {
        "King Edward",
        "Mr Fish",
        "Panic Bot",
        "The Dragon",
        "Dave",
        "Chairman Meow"
    };
    /// <summary>
    /// Strip x that centers the selected character. Characters sit 8 units apart, so index i is
    /// centered at -8*i, e.g. index 3 gives -24.
    /// </summary>
    private float stripXTarget;
    public GameObject[] lockedIllustrations;
    public GameObject cost;
    public TextComponent costText;
    /// <summary>
    /// 0 means no unlock effect is running. Values 1 to 60 are frames of the running effect, and
    /// button input is ignored while it is non-zero.
    /// </summary>
    private int unlockTimer;
    /// <summary>
    /// Cached sign-in state, read every frame by updateGameServicesButtons and refreshed in Start
    /// and GoogleServicesStateUpdated.
    /// </summary>
    private bool googleSignedIn;

    private void Start()
    {
        // Puts the time scale back to 1 so anything time-based runs at normal speed on this
        // screen.
        Time.timeScale = 1f;
        GameController.instance.character.hasEnded = true;
        AdsManager.instance.EndOfGame();
        // PlayerPrefs.GetInt returns 0 for a missing key, so a first run starts on character 0.
        this.characterSelected = PlayerPrefs.GetInt("character");
        // Snaps the strip so the saved character is centered without a slide, e.g. index 2 gives x
        // = -16.
        this.characterStrip.transform.localPosition = new Vector3(-this.characterSelected * 8f, this.characterStrip.transform.localPosition.y, this.characterStrip.transform.localPosition.z);
        this.jungleBg.SetActive(false);
        this.circleScale = this.circle.transform.localScale;
        // Applies scale 3.5 before the first frame so the masks start from the large circle.
        this.setScale(this.circleScaleValue);
        GameController.instance.scoreText.gameObject.SetActive(false);
        // The value is set now, but the object stays hidden until the intro and the first bounce
        // finish.
        this.scoreText.setValue(GameController.instance.scoreValue, 1f);
        this.scoreText.gameObject.SetActive(false);
        // The best score is raised and saved before bestText is filled, so a new record already
        // shows as the best.
        if (GameController.instance.scoreValue > GameController.instance.bestScore)
        {
            GameController.instance.bestScore = GameController.instance.scoreValue;
            PlayerPrefs.SetInt("best score", GameController.instance.bestScore);
            PlayerPrefs.Save();
        }
        this.bestText.setValue(GameController.instance.bestScore, 1f);
        this.bestText.gameObject.SetActive(false);
        this.bestLabel.SetActive(false);
        // These scene-placed positions are one of the two targets each button eases between in
        // Update.
        this.playButtonStartPos = this.playButton.transform.localPosition;
        this.achievementsButtonStartPos = this.achievementsButton.transform.localPosition;
        this.noAdsButtonStartPos = this.noAdsButton.transform.localPosition;
        this.highscoresButtonStartPos = this.highscoresButton.transform.localPosition;
        this.twitterButtonStartPos = this.twitterButton.transform.localPosition;
        this.shareButtonStartPos = this.shareButton.transform.localPosition;
        this.ralnozoButtonStartPos = this.ralnozoButton.transform.localPosition;
        this.googleButtonStartPos = this.googleButton.transform.localPosition;
        this.facebookButtonStartPos = this.facebookButton.transform.localPosition;
        this.characterButtonStartPos = this.characterButton.transform.localPosition;
        this.selectButtonStartPos = this.selectButton.transform.localPosition;
        this.leftArrowButtonStartPos = this.leftArrowButton.transform.localPosition;
        this.rightArrowButtonStartPos = this.rightArrowButton.transform.localPosition;
        this.backButtonStartPos = this.backButton.transform.localPosition;
        // Sorting order 4 draws the selected character above the others. During a switch the old
        // one drops to 1.
        this.characters[this.characterSelected].GetComponent<SpriteRenderer>().sortingOrder = 4;
        // Hidden until the circle's GROW phase turns it on.
        this.characterStrip.SetActive(false);
        // These three read characterSelected, so they must run after it is loaded above.
        this.updateLocks();
        this.updateCost();
        this.updateSelectButton();
        if (GameController.instance.hasSeenTutorial == 0)
        {
            GameController.instance.tutorial.fadeout();
        }
        SoundManager.instance.playMusic(SoundManager.instance.scoreScreenAudioClip, 0.55f, 0f);
        this.newSign.SetActive(false);
        // Shows the new sign only if some locked character costs no more than the current coins.
        for (int i = 0; i < this.characterNames.Length; i++)
        {
            if (GameController.instance.characterUnlocked[i] == 0)
            {
                if (GameController.instance.totalCoins >= this.characterCosts[i])
                {
                    this.newSign.SetActive(true);
                    break;
                }
            }
        }
        this.shareButton.gameObject.SetActive(true);
        this.googleButton.gameObject.SetActive(true);
        // Only the share and google buttons are active. Update still moves the twitter and
        // facebook buttons along with the others.
        this.twitterButton.gameObject.SetActive(false);
        this.facebookButton.gameObject.SetActive(false);
        // Cached for the button sprites. The round's score is submitted whether or not it is a new
        // best.
        this.googleSignedIn = GameServices.IsPlayerSignedIn();
        GameServices.SubmitScore("YOUR_LEADERBOARD_ID", GameController.instance.scoreValue);
        // Track screenview if the score is in the range 0-9, 10-19, 20-39, 40-74, 75-99, 100++
        if (GameController.instance.scoreValue < 10) { GameServices.TrackScreenView("End Screen: score: 0-9"); }
        else if (GameController.instance.scoreValue < 20) { GameServices.TrackScreenView("End Screen: score: 10-19"); }
        else if (GameController.instance.scoreValue < 40) { GameServices.TrackScreenView("End Screen: score: 20-39"); }
        else if (GameController.instance.scoreValue < 75) { GameServices.TrackScreenView("End Screen: score: 40-74"); }
        else if (GameController.instance.scoreValue < 100) { GameServices.TrackScreenView("End Screen: score: 75-99"); }
        else { GameServices.TrackScreenView("End Screen: score: 100+"); }
    }

    /// <summary>
    /// Shows each character's sprite or its locked illustration from characterUnlocked, where 1
    /// means unlocked. The loop starts at 1, so character 0's objects are never toggled here.
    /// </summary>
    private void updateLocks()
    {
        for (int i = 1; i < this.characterNames.Length; i++)
        {
            if (GameController.instance.characterUnlocked[i] == 1)
            {
                this.characters[i].SetActive(true);
                this.lockedIllustrations[i].SetActive(false);
            }
            else
            {
                this.characters[i].SetActive(false);
                this.lockedIllustrations[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows the price only in character mode and only for a locked character, e.g. selecting index
    /// 3 while it is locked shows 600.
    /// </summary>
    private void updateCost()
    {
        if (!this.characterMode)
        {
            this.cost.SetActive(false);
            return;
        }
        if (GameController.instance.characterUnlocked[this.characterSelected] == 1)
        {
            this.cost.SetActive(false);
        }
        else
        {
            this.cost.SetActive(true);
        }
        // activeInHierarchy also needs the parents to be active, so the text is set only when the
        // price is actually visible.
        if (this.cost.activeInHierarchy)
        {
            this.costText.setValue(this.characterCosts[this.characterSelected], 1f);
        }
    }

    /// <summary>
    /// Sprite pair 0 is used for an unlocked character and pair 1 for a locked one. The renderer
    /// gets the up sprite at once, so the change shows without a press.
    /// </summary>
    private void updateSelectButton()
    {
        if (GameController.instance.characterUnlocked[this.characterSelected] == 1)
        {
            this.selectButton.spriteUp = this.selectButtonUpSprites[0];
            this.selectButton.spriteDown = this.selectButtonDownSprites[0];
        }
        else
        {
            this.selectButton.spriteUp = this.selectButtonUpSprites[1];
            this.selectButton.spriteDown = this.selectButtonDownSprites[1];
        }
        this.selectButton.spriteRenderer.sprite = this.selectButton.spriteUp;
    }

    /// <summary>
    /// The name label lives on the shared controller GUI. It is shown only in character mode.
    /// </summary>
    private void updateCharacterName()
    {
        if (!this.characterMode)
        {
            GameController.instance.guiCharacterName.enabled = false;
            return;
        }
        GameController.instance.guiCharacterName.enabled = true;
        GameController.instance.guiCharacterName.text = this.characterNames[this.characterSelected];
    }

    /// <summary>
    /// Runs every frame from Update and from the sign-in callback. Sprite slots 0 and 1 are for a
    /// signed-in player, slots 2 and 3 otherwise.
    /// </summary>
    private void updateGameServicesButtons()
    {
        if (this.googleSignedIn)
        {
            this.achievementsButton.spriteUp = this.achievementButtonSprites[0];
            this.achievementsButton.spriteDown = this.achievementButtonSprites[1];
            this.highscoresButton.spriteUp = this.leaderboardButtonSprites[0];
            this.highscoresButton.spriteDown = this.leaderboardButtonSprites[1];
            return;
        }
        this.achievementsButton.spriteUp = this.achievementButtonSprites[2];
        this.achievementsButton.spriteDown = this.achievementButtonSprites[3];
        this.highscoresButton.spriteUp = this.leaderboardButtonSprites[2];
        this.highscoresButton.spriteDown = this.leaderboardButtonSprites[3];
    }

    /// <summary>
    /// Returns the unlock effect to its starting look: the fun-fair sprite is opaque again, and the
    /// debris is back at its local spots, keeping its current world z. The debris is hidden until
    /// the next purchase.
    /// </summary>
    private void resetFunFair()
    {
        SpriteRenderer funFairSr = this.funFair.GetComponent<SpriteRenderer>();
        funFairSr.color = new Color(1f, 1f, 1f, 1f);
        this.lockDebris1.transform.localPosition = new Vector3(0f, 0f, this.lockDebris1.transform.position.z);
        this.lockDebris2.transform.localPosition = new Vector3(0f, -1.7f, this.lockDebris2.transform.position.z);
        this.lockDebris1.SetActive(false);
        this.lockDebris2.SetActive(false);
    }

    private void Update()
    {
        if (this.newSign.activeInHierarchy)
        {
            SpriteRenderer newSignSr = this.newSign.GetComponent<SpriteRenderer>();
            // Loops through 12 sprites, one per frame, e.g. timer 25 shows sprite 1.
            newSignSr.sprite = this.newSignSprites[this.newSignTimer % 12];
            this.newSignTimer++;
            // The timer only goes up, so the sound plays once, 30 frames after the sign appears.
            if (this.newSignTimer == 30)
            {
                SoundManager.instance.playSound(SoundManager.instance.newCharacterAudioClip, 0.8f, false);
            }
        }
        // Unlock effect: frames 1 to 11 show fun-fair sprites 0 to 10, with alpha fading on frames
        // 7 to 10. From frame 12 the fun fair is hidden. After frame 60 resetFunFair runs and the
        // timer goes back to 0, which lets input through again.
        if (this.unlockTimer > 0)
        {
            if (this.unlockTimer <= 11)
            {
                SpriteRenderer funFairSr = this.funFair.GetComponent<SpriteRenderer>();
                funFairSr.sprite = this.funFairSprites[this.unlockTimer - 1];
                if (this.unlockTimer == 7)
                {
                    funFairSr.color = new Color(1f, 1f, 1f, 0.8f);
                }
                if (this.unlockTimer == 8)
                {
                    funFairSr.color = new Color(1f, 1f, 1f, 0.6f);
                }
                if (this.unlockTimer == 9)
                {
                    funFairSr.color = new Color(1f, 1f, 1f, 0.4f);
                }
                if (this.unlockTimer == 10)
                {
                    funFairSr.color = new Color(1f, 1f, 1f, 0.3f);
                }
            }
            else
            {
                this.funFair.SetActive(false);
            }
            this.unlockTimer++;
            if (this.unlockTimer > 60)
            {
                this.resetFunFair();
                this.unlockTimer = 0;
            }
        }
        if (this.phase == EndScreen.PHASE.SHRINK)
        {
            this.circleScaleValue -= this.speed;
            if (this.circleScaleValue < 0.1f)
            {
                this.circleScaleValue = 0.1f;
                this.phase = EndScreen.PHASE.GROW;
            }
            // The jungle background stays hidden while the iris closes.
            this.jungleBg.SetActive(false);
        }
        else if (this.phase == EndScreen.PHASE.GROW)
        {
            this.circleScaleValue += this.speed / 1.3f;
            if (this.circleScaleValue > 1f)
            {
                this.circleScaleValue = 1f;
                this.phase = EndScreen.PHASE.NONE;
            }
            // The background and strip appear once the circle grows. The selected character's
            // scale follows the circle from 0.1 to 1, so it opens with the iris.
            this.jungleBg.SetActive(true);
            this.characterStrip.SetActive(true);
            Vector3 localScale = this.characters[this.characterSelected].transform.localScale;
            localScale.x = this.circleScaleValue;
            localScale.y = localScale.x;
            this.characters[this.characterSelected].transform.localScale = localScale;
        }
        else if (this.characterBouncePhase == EndScreen.PHASE.GROW)
        {
            Vector3 bounceScale = this.characters[this.characterSelected].transform.localScale;
            if (this.characterMode)
            {
                bounceScale.x += 0.05f;
            }
            else
            {
                bounceScale.x += 0.08f;
            }
            if (bounceScale.x > 1.2f)
            {
                this.characterBouncePhase = EndScreen.PHASE.SHRINK;
            }
            bounceScale.y = bounceScale.x;
            this.characters[this.characterSelected].transform.localScale = bounceScale;
        }
        else if (this.characterBouncePhase == EndScreen.PHASE.SHRINK)
        {
            Vector3 bounceScale = this.characters[this.characterSelected].transform.localScale;
            if (this.characterMode)
            {
                bounceScale.x -= 0.05f;
            }
            else
            {
                bounceScale.x -= 0.08f;
            }
            if (bounceScale.x < 1f)
            {
                bounceScale.x = 1f;
                this.characterBouncePhase = EndScreen.PHASE.NONE;
            }
            bounceScale.y = bounceScale.x;
            this.characters[this.characterSelected].transform.localScale = bounceScale;
        }
        // Buttons start sliding once the circle begins to grow. In normal mode the main buttons go
        // to their end positions and the character-mode buttons to their start positions;
        // character mode swaps the two sets.
        if (this.phase == EndScreen.PHASE.GROW || this.phase == EndScreen.PHASE.NONE)
        {
            if (!this.characterMode)
            {
                this.moveButton(this.playButton, this.playButtonEndPos);
                this.moveButton(this.achievementsButton, this.achievementsButtonEndPos);
                this.moveButton(this.noAdsButton, this.noAdsButtonEndPos);
                this.moveButton(this.highscoresButton, this.highscoresButtonEndPos);
                this.moveButton(this.twitterButton, this.twitterButtonEndPos);
                this.moveButton(this.ralnozoButton, this.ralnozoButtonEndPos);
                this.moveButton(this.facebookButton, this.facebookButtonEndPos);
                this.moveButton(this.characterButton, this.characterButtonEndPos);
                this.moveButton(this.shareButton, this.shareButtonEndPos);
                this.moveButton(this.googleButton, this.googleButtonEndPos);
                this.moveButton(this.selectButton, this.selectButtonStartPos);
                this.moveButton(this.leftArrowButton, this.leftArrowButtonStartPos);
                this.moveButton(this.rightArrowButton, this.rightArrowButtonStartPos);
                this.moveButton(this.backButton, this.backButtonStartPos);
            }
            else
            {
                this.moveButton(this.playButton, this.playButtonStartPos);
                this.moveButton(this.achievementsButton, this.achievementsButtonStartPos);
                this.moveButton(this.noAdsButton, this.noAdsButtonStartPos);
                this.moveButton(this.highscoresButton, this.highscoresButtonStartPos);
                this.moveButton(this.twitterButton, this.twitterButtonStartPos);
                this.moveButton(this.ralnozoButton, this.ralnozoButtonStartPos);
                this.moveButton(this.facebookButton, this.facebookButtonStartPos);
                this.moveButton(this.characterButton, this.characterButtonStartPos);
                this.moveButton(this.shareButton, this.shareButtonStartPos);
                this.moveButton(this.googleButton, this.googleButtonStartPos);
                this.moveButton(this.selectButton, this.selectButtonEndPos);
                this.moveButton(this.leftArrowButton, this.leftArrowButtonEndPos);
                this.moveButton(this.rightArrowButton, this.rightArrowButtonEndPos);
                this.moveButton(this.backButton, this.backButtonEndPos);
            }
        }
        if (this.characterMode)
        {
            this.scoreText.gameObject.SetActive(false);
            this.bestText.gameObject.SetActive(false);
            this.bestLabel.SetActive(false);
        }
        else if (this.characterBouncePhase == EndScreen.PHASE.NONE && this.characterChangePhase == EndScreen.PHASE.NONE)
        {
            this.scoreText.gameObject.SetActive(true);
            this.bestText.gameObject.SetActive(true);
            this.bestLabel.SetActive(true);
        }
        // Switch animation: the old character shrinks by 0.04 per frame down to 0.8, about 5
        // frames from 1, and then drops behind at sorting order 1.
        if (this.characterChangePhase == EndScreen.PHASE.SHRINK)
        {
            this.cost.SetActive(false);
            Vector3 oldScale = this.characters[this.oldCharacterSelected].transform.localScale;
            oldScale.x -= 0.04f;
            if (oldScale.x < 0.8f)
            {
                oldScale.x = 0.8f;
                this.characters[this.oldCharacterSelected].GetComponent<SpriteRenderer>().sortingOrder = 1;
            }
            oldScale.y = oldScale.x;
            this.characters[this.oldCharacterSelected].transform.localScale = oldScale;
            // An exact comparison works here because the value was clamped to exactly 0.8f just
            // above.
            if (oldScale.x == 0.8f)
            {
                // Each frame covers 1/1.6 of the remaining gap, capped at 1 unit. From x 0 to -8
                // the strip moves 1 unit per frame until the gap is under 1.6, then 62.5% of what
                // is left, and it snaps once within 0.05.
                float step = (this.stripXTarget - this.characterStrip.transform.localPosition.x) / 1.6f;
                if (step > 1f)
                {
                    step = 1f;
                }
                if (step < -1f)
                {
                    step = -1f;
                }
                this.characterStrip.transform.localPosition += new Vector3(step, 0f, 0f);
                if (Mathf.Abs(this.stripXTarget - this.characterStrip.transform.localPosition.x) < 0.05f)
                {
                    // On arrival the strip snaps and the old character returns to scale 1. The new
                    // character is raised to order 4 and bounces, and the cost, locks, select
                    // button and name are refreshed.
                    this.characterStrip.transform.localPosition = new Vector3(this.stripXTarget, this.characterStrip.transform.localPosition.y, this.characterStrip.transform.localPosition.z);
                    this.characterBouncePhase = EndScreen.PHASE.GROW;
                    this.characterChangePhase = EndScreen.PHASE.NONE;
                    oldScale = this.characters[this.oldCharacterSelected].transform.localScale;
                    oldScale.x = 1f;
                    oldScale.y = 1f;
                    this.characters[this.oldCharacterSelected].transform.localScale = oldScale;
                    this.characters[this.characterSelected].GetComponent<SpriteRenderer>().sortingOrder = 4;
                    this.updateLocks();
                    this.updateCost();
                    this.updateSelectButton();
                    this.updateCharacterName();
                }
            }
        }
        // Sprites are refreshed every frame, and setScale applies this frame's circle value.
        this.updateGameServicesButtons();
        this.setScale(this.circleScaleValue);
        // No button input is handled while the unlock effect runs.
        if (this.unlockTimer > 0)
        {
            return;
        }
        if (this.playButton.isPressed())
        {
            GameController.instance.transition.fadeIn("game");
        }
        if (this.selectButton.isPressed())
        {
            // Three outcomes: an unlocked character is saved and the round starts; an affordable
            // one is bought; otherwise the store opens.
            if (GameController.instance.characterUnlocked[this.characterSelected] == 1)
            {
                PlayerPrefs.SetInt("character", this.characterSelected);
                PlayerPrefs.Save();
                GameController.instance.transition.fadeIn("game");
            }
            else if (GameController.instance.totalCoins >= this.characterCosts[this.characterSelected])
            {
                // The coin deduction, the unlock and the selection are written together and saved
                // once. Example: 1000 coins buying index 3 for 600 leaves 400.
                GameController.instance.totalCoins -= this.characterCosts[this.characterSelected];
                GameController.instance.updateCoinCounter();
                PlayerPrefs.SetInt("total coins", GameController.instance.totalCoins);
                GameController.instance.characterUnlocked[this.characterSelected] = 1;
                // The key is "unlocked" followed by the index, e.g. "unlocked3".
                PlayerPrefs.SetInt("unlocked" + this.characterSelected, 1);
                PlayerPrefs.SetInt("character", this.characterSelected);
                PlayerPrefs.Save();
                this.updateCost();
                this.updateLocks();
                this.updateSelectButton();
                this.characterBouncePhase = EndScreen.PHASE.GROW;
                // The two debris pieces get random pushes up-left and up-right. Setting
                // unlockTimer to 1 starts the frame-counted effect on the next Update.
                this.lockDebris1.SetActive(true);
                this.lockDebris2.SetActive(true);
                this.funFair.SetActive(true);
                this.lockDebris1.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(-300f, -200f), UnityEngine.Random.Range(400f, 600f)));
                this.lockDebris2.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(200f, 300f), UnityEngine.Random.Range(400f, 600f)));
                this.unlockTimer = 1;
                // Report Character Unlocked achievement
                Achievements.report(Achievements.ACHIEVEMENTS.VAULT_UNLOCK_A_CHARACTER);
                // Checked after the new unlock is recorded, so the final purchase counts.
                if (this.allCharactersUnlocked()) { Achievements.report(Achievements.ACHIEVEMENTS.VAULT_UNLOCK_ALL_CHARACTERS); }
                SoundManager.instance.playSound(SoundManager.instance.unlockAudioClip, 1f, false);
                GameServices.TrackEvent("Character Unlock", "unlocked", this.characterNames[this.characterSelected]);
            }
            else
            {
                // The character-mode buttons are made unclickable before the store opens from
                // character select.
                this.backButton.setClickable(false);
                this.leftArrowButton.setClickable(false);
                this.rightArrowButton.setClickable(false);
                this.selectButton.setClickable(false);
                GameServices.TrackEvent("Character Unlock", "not enough money", this.characterNames[this.characterSelected]);
                GameController.instance.storeMenu.open(StoreMenu.WHERE_FROM.CHARACTER_SELECT);
            }
        }
        if (this.characterButton.isPressed())
        {
            this.characterMode = true;
            this.updateCharacterName();
        }
        // Tapping the character image enters character mode too, but only from normal mode.
        if (this.characterImageButton.isPressed() && !this.characterMode)
        {
            this.characterMode = true;
            this.updateCharacterName();
        }
        if (this.backButton.isPressed())
        {
            this.exitCharacterMode();
        }
        if (this.rightArrowButton.isPressed())
        {
            // At the last character the press is ignored. The return also ends this frame's
            // Update, so later buttons are not checked this frame.
            if (this.characterSelected == this.characterNames.Length - 1)
            {
                return;
            }
            this.oldCharacterSelected = this.characterSelected;
            this.characterSelected++;
            // Example: moving from index 3 to 4 sets the target to -32, and the old index shrinks
            // first.
            this.stripXTarget = -this.characterSelected * 8f;
            this.characterChangePhase = EndScreen.PHASE.SHRINK;
            // Only unlocked characters are saved, so leaving character mode goes back to the last
            // unlocked one viewed.
            if (GameController.instance.characterUnlocked[this.characterSelected] == 1)
            {
                PlayerPrefs.SetInt("character", this.characterSelected);
                PlayerPrefs.Save();
            }
        }
        if (this.leftArrowButton.isPressed())
        {
            // At index 0 the press is ignored. The return also skips the later buttons for this
            // frame.
            if (this.characterSelected == 0)
            {
                return;
            }
            this.oldCharacterSelected = this.characterSelected;
            this.characterSelected--;
            this.stripXTarget = -this.characterSelected * 8f;
            this.characterChangePhase = EndScreen.PHASE.SHRINK;
            if (GameController.instance.characterUnlocked[this.characterSelected] == 1)
            {
                PlayerPrefs.SetInt("character", this.characterSelected);
                PlayerPrefs.Save();
            }
        }
        if (this.achievementsButton.isPressed())
        {
            // Shows achievements when the player is signed in, otherwise asks them to sign in. The
            // leaderboard button below follows the same rule.
            if (GameServices.IsPlayerSignedIn())
            {
                GameServices.ShowAchievements();
            }
            else
            {
                GameServices.ForceSignIn();
            }
        }
        if (this.highscoresButton.isPressed())
        {
            if (GameServices.IsPlayerSignedIn())
            {
                GameServices.ShowLeaderboard("YOUR_LEADERBOARD_ID");
            }
            else
            {
                GameServices.ForceSignIn();
            }
        }
        if (this.facebookButton.isPressed())
        {
            // Range(0, 2) with ints returns 0 or 1, picking one of two messages that include this
            // round's score.
            int messageIndex = UnityEngine.Random.Range(0, 2);
            if (messageIndex == 0) GameServices.SocialShareWithScreenshot("facebook", "Can anyone beat " + GameController.instance.scoreValue.ToString() + " at Vault? www.ralnozo.example #Ralnozo #Retro #Vault");
            if (messageIndex == 1) GameServices.SocialShareWithScreenshot("facebook", "Just got " + GameController.instance.scoreValue.ToString() + " at Vault! www.ralnozo.example #Ralnozo #Retro #Vault");
        }
        if (this.twitterButton.isPressed())
        {
            int messageIndex = UnityEngine.Random.Range(0, 2);
            if (messageIndex == 0) GameServices.SocialShareWithScreenshot("twitter", "Can anyone beat " + GameController.instance.scoreValue.ToString() + " at Vault? www.ralnozo.example #Ralnozo #Retro #Vault");
            if (messageIndex == 1) GameServices.SocialShareWithScreenshot("twitter", "Just got " + GameController.instance.scoreValue.ToString() + " at Vault! www.ralnozo.example #Ralnozo #Retro #Vault");
        }
        if (this.shareButton.isPressed())
        {
            // The share button posts the same messages to the same "facebook" target as the
            // facebook button.
            int messageIndex = UnityEngine.Random.Range(0, 2);
            if (messageIndex == 0) GameServices.SocialShareWithScreenshot("facebook", "Can anyone beat " + GameController.instance.scoreValue.ToString() + " at Vault? www.ralnozo.example #Ralnozo #Retro #Vault");
            if (messageIndex == 1) GameServices.SocialShareWithScreenshot("facebook", "Just got " + GameController.instance.scoreValue.ToString() + " at Vault! www.ralnozo.example #Ralnozo #Retro #Vault");
        }
        if (this.noAdsButton.isPressed())
        {
            GameServices.RemoveAdsInApp();
        }
        if (this.ralnozoButton.isPressed())
        {
            CrossPromotion.instance.OpenMoreRalnozo();
            // Track Cross Promotion: More Ralnozo while in Vault
            GameServices.TrackEvent("Cross Promotion", "Clicked More Ralnozo", string.Empty);
        }
        if (this.googleButton.isPressed())
        {
            // The google button toggles sign-in. The sprite update follows through
            // GoogleServicesStateUpdated or the next Start.
            if (GameServices.IsPlayerSignedIn())
            {
                GameServices.ForceSignOut();
            }
            else
            {
                GameServices.ForceSignIn();
            }
        }
    }

    /// <summary>
    /// Leaves character mode. If the viewed character differs from the saved one, as after browsing
    /// a locked character, it starts a slide back to the saved index using the shrink and slide
    /// above.
    /// </summary>
    public void exitCharacterMode()
    {
        this.characterMode = false;
        if (this.characterSelected != PlayerPrefs.GetInt("character"))
        {
            this.oldCharacterSelected = this.characterSelected;
            this.characterSelected = PlayerPrefs.GetInt("character");
            this.stripXTarget = -this.characterSelected * 8f;
            this.characterChangePhase = EndScreen.PHASE.SHRINK;
        }
        this.updateCharacterName();
    }

    /// <summary>
    /// Eases the button toward endPos by half the remaining distance per frame, capped at 0.8
    /// units. A gap of 4 moves 0.8, a gap of 1 moves 0.5. A Vector2 target converts to a Vector3
    /// with z = 0, so z also eases toward 0.
    /// </summary>
    private void moveButton(SimpleButton obj, Vector3 endPos)
    {
        Vector3 step = endPos - obj.transform.localPosition;
        step /= 2f;
        if (step.magnitude > 0.8f)
        {
            step.Normalize();
            step *= 0.8f;
        }
        obj.transform.localPosition += step;
    }

    /// <summary>
    /// Scales the circle evenly and sizes the four masks around it from the same value. Example: s
    /// = 1 gives circleSize ≈ 8.06, left and right x ≈ 21.94, top y ≈ 15.52 and bottom y ≈ 12.53.
    /// Right reuses the scale vector read from left.
    /// </summary>
    private void setScale(float s)
    {
        this.circleScale.x = s;
        this.circleScale.y = s;
        this.circle.transform.localScale = this.circleScale;
        float circleSize = s / 16f * 129f;
        Vector3 sideScale = this.left.transform.localScale;
        sideScale.x = 30f - circleSize;
        this.left.transform.localScale = sideScale;
        this.right.transform.localScale = sideScale;
        Vector3 topScale = this.top.transform.localScale;
        topScale.y = (20f - circleSize) * 1.3f;
        this.top.transform.localScale = topScale;
        Vector3 bottomScale = this.bottom.transform.localScale;
        bottomScale.y = (20f - circleSize) * 1.05f;
        this.bottom.transform.localScale = bottomScale;
    }

    /// <summary>
    /// True only when every index, including 0, is marked 1.
    /// </summary>
    private bool allCharactersUnlocked()
    {
        for (int i = 0; i < this.characterNames.Length; i++)
        {
            if (GameController.instance.characterUnlocked[i] == 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Refreshes the cached sign-in state and the two buttons' sprites; msg is not used.
    /// toRefreshMouse is set on the two buttons whose sprites were just swapped.
    /// </summary>
    public void GoogleServicesStateUpdated(string msg)
    {
        if (GameServices.IsPlayerSignedIn())
        {
            this.googleSignedIn = true;
        }
        else
        {
            this.googleSignedIn = false;
        }
        this.updateGameServicesButtons();
        this.achievementsButton.toRefreshMouse = true;
        this.highscoresButton.toRefreshMouse = true;
    }
}

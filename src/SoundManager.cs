/*
 * Persistent singleton that plays sound effects and background music. Effects go through a ring of
 * five AudioSources filled in turn, with two guards: the same clip is dropped if it is requested
 * again within 8 frames, and a slot holding the earthquake clip is stepped over. Music uses a
 * sixth, looping source. playMusic starts or restarts it, and fadeOutMusic starts a fade that
 * Update carries out frame by frame. The music and sfx flags loaded from PlayerPrefs in Awake can
 * mute each path.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public static SoundManager instance;

    // audio
    protected AudioSource[] audioSources = new AudioSource[5];
    protected AudioClip lastSoundPlayed;
    /// <summary>
    /// Frames since lastSoundPlayed started; Update counts it up and playSound resets it.
    /// </summary>
    protected int lastSoundTimer;
    protected int indexSound = 0;

    public AudioClip musicTitleAudioClip;     // title screen
    public AudioClip scoreScreenAudioClip;
    public AudioClip musicGameAudioClip;      // game screen
    public AudioClip ralnozoSoundAudioClip;     // studio logo
    public AudioClip flashAudioClip;

    public AudioClip buttonClickAudioClip;
    public AudioClip countdownAudioClip;
    public AudioClip countdown2AudioClip;

    public AudioClip spendAudioClip;
    public AudioClip unlockAudioClip;
    public AudioClip popupAudioClip;

    public AudioClip newCharacterAudioClip;
    public AudioClip dopplerAudioClip;

    public AudioClip poleHitAudioClip;
    public AudioClip poleSoft1AudioClip;
    public AudioClip poleSoft2AudioClip;
    public AudioClip bodyGroundAudioClip;
    public AudioClip bodyHit1AudioClip;
    public AudioClip bodyHit2AudioClip;
    public AudioClip bodyHit3AudioClip;
    public AudioClip deathVocal1AudioClip;
    public AudioClip deathVocal2AudioClip;
    public AudioClip deathVocal3AudioClip;
    public AudioClip deathVocal4AudioClip;
    public AudioClip deathVocal5AudioClip;
    public AudioClip deathVocal6AudioClip;
    public AudioClip deathVocalFish1AudioClip;
    public AudioClip deathVocalFish2AudioClip;
    public AudioClip deathVocalKitty1AudioClip;
    public AudioClip deathVocalKitty2AudioClip;
    public AudioClip vaultVocal1AudioClip;
    public AudioClip vaultVocal2AudioClip;
    public AudioClip coinAudioClip;
    public AudioClip hoopAudioClip;
    public AudioClip hoopMissedAudioClip;
    public AudioClip jumpPadAudioClip;
    public AudioClip earthQuakeAudioClip;
    public AudioClip earthQuakeFadeoutAudioClip;
    public AudioClip redBalloonAudioClip;

    // music
    protected AudioSource musicAudioSource;

    private bool musicFadingOut;
    private bool musicFadingIn;
    public bool musicIsPlaying;
    /// <summary>
    /// Volume the music source is at; Update lowers it during a fade and playMusic resets it.
    /// </summary>
    private float musicCurrentVolume = 0.8f;
    /// <summary>
    /// 1 plays and 0 mutes; Awake loads it from PlayerPrefs and uses 1 when no key is stored.
    /// </summary>
    public int musicEnabled = 1;
    public int sfxEnabled = 1;

    void Awake()
    {
        // When an instance already exists, this object returns without loading clips or adding
        // sources, so the first instance stays the one in use.
        if (instance)
        {
            return;
        }

        if (PlayerPrefs.HasKey("music enabled") == false)
        {
            musicEnabled = 1;
        }
        else
        {
            musicEnabled = PlayerPrefs.GetInt("music enabled");
        }
        if (PlayerPrefs.HasKey("sfx enabled") == false)
        {
            sfxEnabled = 1;
        }
        else
        {
            sfxEnabled = PlayerPrefs.GetInt("sfx enabled");
        }

        // instance is set before the sources are added, so other scripts can reach it as soon as
        // Awake returns.
        instance = this;

        for (int i = 0; i < 5; i++)
        {
            audioSources[i] = gameObject.AddComponent<AudioSource>();
        }

        musicAudioSource = gameObject.AddComponent<AudioSource>();

        // Clips are loaded from Resources by path, replacing anything assigned in the inspector; a
        // path that doesn't resolve to an AudioClip leaves the field null.
        musicTitleAudioClip = Resources.Load("music/pole vaulting introV2") as AudioClip;
        scoreScreenAudioClip = Resources.Load("music/score screen music") as AudioClip;
        musicGameAudioClip = Resources.Load("music/pole vaulting mainV2") as AudioClip;

        buttonClickAudioClip = Resources.Load("sound/beep") as AudioClip;

        ralnozoSoundAudioClip = Resources.Load("sound/ralnozo_sound") as AudioClip;
        flashAudioClip = Resources.Load("sound/flash") as AudioClip;

        countdownAudioClip = Resources.Load("sound/countdown") as AudioClip;
        countdown2AudioClip = Resources.Load("sound/countdown2") as AudioClip;

        spendAudioClip = Resources.Load("sound/continue") as AudioClip;
        unlockAudioClip = Resources.Load("sound/funfair") as AudioClip;
        popupAudioClip = Resources.Load("sound/popup") as AudioClip;

        newCharacterAudioClip = Resources.Load("sound/new_character") as AudioClip;
        dopplerAudioClip = Resources.Load("sound/doppler") as AudioClip;

        poleHitAudioClip = Resources.Load("sound/pole_hit") as AudioClip;
        poleSoft1AudioClip = Resources.Load("sound/pole_soft1") as AudioClip;
        poleSoft2AudioClip = Resources.Load("sound/pole_soft2") as AudioClip;
        bodyGroundAudioClip = Resources.Load("sound/body_ground") as AudioClip;
        bodyHit1AudioClip = Resources.Load("sound/hit1") as AudioClip;
        bodyHit2AudioClip = Resources.Load("sound/hit2") as AudioClip;
        bodyHit3AudioClip = Resources.Load("sound/hit3") as AudioClip;
        deathVocal1AudioClip = Resources.Load("sound/vocal1") as AudioClip;
        deathVocal2AudioClip = Resources.Load("sound/vocal2") as AudioClip;
        deathVocal3AudioClip = Resources.Load("sound/vocal3") as AudioClip;
        deathVocal4AudioClip = Resources.Load("sound/vocal4") as AudioClip;
        deathVocal5AudioClip = Resources.Load("sound/vocal5") as AudioClip;
        deathVocal6AudioClip = Resources.Load("sound/vocal6") as AudioClip;
        deathVocalFish1AudioClip = Resources.Load("sound/fish1") as AudioClip;
        deathVocalFish2AudioClip = Resources.Load("sound/fish2") as AudioClip;
        deathVocalKitty1AudioClip = Resources.Load("sound/kitty1") as AudioClip;
        deathVocalKitty2AudioClip = Resources.Load("sound/kitty2") as AudioClip;
        vaultVocal1AudioClip = Resources.Load("sound/vocal_soft1") as AudioClip;
        vaultVocal2AudioClip = Resources.Load("sound/vocal_soft2") as AudioClip;
        coinAudioClip = Resources.Load("sound/coin3") as AudioClip;
        hoopAudioClip = Resources.Load("sound/hoop2") as AudioClip;
        hoopMissedAudioClip = Resources.Load("sound/hoop_missed") as AudioClip;
        jumpPadAudioClip = Resources.Load("sound/spring") as AudioClip;
        earthQuakeAudioClip = Resources.Load("sound/quake") as AudioClip;
        earthQuakeFadeoutAudioClip = Resources.Load("sound/quake_fadeout") as AudioClip;
        redBalloonAudioClip = Resources.Load("sound/red_balloon") as AudioClip;

        // Kept across scene loads so the sources and clips are created only once.
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        lastSoundTimer++;

        if (musicFadingOut)
        {
            musicFadingIn = false;

            // The volume drops 0.07 per frame, so from the default 0.8 it reaches zero on the
            // twelfth frame. The source isn't stopped: it keeps playing at volume 0 while
            // musicIsPlaying turns false, which lets playMusic restart it.
            musicCurrentVolume -= 0.07f;
            if (musicCurrentVolume <= 0)
            {
                musicCurrentVolume = 0;
                musicFadingOut = false;
                musicIsPlaying = false;
            }
            musicAudioSource.volume = musicCurrentVolume;   
        }
    }

    public void playSound(AudioClip clip, float v = 0.8f, bool loop = false)
    {
        if (sfxEnabled == 0)
        {
            return;
        }

        // Example: if the coin clip is requested on two frames in a row it plays once, since
        // lastSoundTimer is still below 8. A different clip always gets through.
        if (clip == lastSoundPlayed && lastSoundTimer < 8)
        {
            return;     // to eliminate double sound
        }

        // to always be able to play earthquake sound
        if (audioSources[indexSound].clip == earthQuakeAudioClip)
        {
            indexSound++;
            if (indexSound == 5)
            {
                indexSound = 0;
            }
        }

        audioSources[indexSound].volume = v;
        audioSources[indexSound].clip = clip;
        audioSources[indexSound].loop = loop;
        // Giving the slot a new clip cuts off what it was playing, so a sixth overlapping sound
        // replaces the oldest one.
        audioSources[indexSound].Play();

        lastSoundPlayed = clip;
        lastSoundTimer = 0;

        indexSound++;
        if (indexSound == 5)
        {
            indexSound = 0;
        }
    }

    /// <summary>
    /// Stops and empties every effect slot holding this clip, which covers a clip started several
    /// times.
    /// </summary>
    public void stopSound(AudioClip clip)
    {
        for (int i = 0; i < 5; i++)
        {
            if (audioSources[i].clip == clip)
            {
                audioSources[i].Stop();
                audioSources[i].clip = null;
            }
        }
    }

    public bool playMusic(AudioClip music, float v = 0.8f, float startTime = 0)
    {
        if (musicEnabled == 0)
        {
            return false;
        }

        // music already playing
        if (!musicFadingOut && musicIsPlaying && music == musicAudioSource.clip)
        {
            return false;
        }

        musicCurrentVolume = v;

        musicAudioSource.clip = music;
        musicAudioSource.volume = musicCurrentVolume;
        musicAudioSource.loop = true;

        // A startTime of zero or less leaves the playback position untouched.
        if (startTime > 0)
        {
            musicAudioSource.time = startTime;
        }

        musicAudioSource.Play();
        musicIsPlaying = true;
        musicFadingOut = false;
        return true;
    }

    public bool fadeOutMusic()
    {
        if (musicEnabled == 0)
        {
            return false;
        }

        // no music playing
        if (musicIsPlaying == false)
        {
            return false;
        }
        // Returns true both when a fade begins and when one is already running; false means music
        // is disabled or not playing.
        if (musicFadingOut == false)
        {
            musicFadingOut = true;
        }
        
        return true;
    }
}

/*
 * Runs an endless side-scrolling level: GameController keeps one growing list of Platform records,
 * builds them a few ahead of the character, and drives the camera, score, speed and pause state
 * from the character's progress. Awake loads chunk templates from XML, sorts them by difficulty,
 * designs an initial stretch of platforms, fills the object pools and restores saved progress from
 * PlayerPrefs. designPlatform picks one layout per call (staircase, step-up, regular, small stump
 * or XML chunk), and each layout adds platforms through makePlatform, makeSmallPlatform or
 * makeChunk, which chain every new platform's position off the last one. Update advances
 * platformNumber as the character passes each platform, which triggers scoring, speed-up,
 * building, hiding and more level design. FixedUpdate handles timed effects: background trees, the
 * shaking collapsing platform with its puffs and rock bits, and the score pulse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
 
public class GameController : MonoBehaviour
{
	private int normalFontSize = 70; //for desktop web

	public GameObject hoopPref;
	public GameObject minePref;
	public GameObject coinPref;
	public GameObject jumpPadPref;
 	public Character character;
	public GameObject softPole;
	public GameObject[] softSections;
	public PhysicsMaterial2D platformMaterial;
	public TextComponent scoreText;
	public GUIText guiCharacterName;
	public TextComponent coinText;
	public EndScreen endScreen;
	public TransitionController transition;
	public SimpleButton cog;
	public GameObject coinBg;
	public PauseMenu pauseMenu;
	public ContinuePanel continuePanel;
	public StoreMenu storeMenu;
	public Tutorial tutorial;

	private float cameraY;
	private const int PLATFORMS_AHEAD = 4; //show 4 platforms ahead

	/* level pieces */
	public GameObject tilePref;
	public Sprite[] tileSprites;
	public GameObject[] tileSidePref;
	public GameObject[] smallTilePref;

	public int platformNumber = 0;
	public int scoreValue = 0;
	public int bestScore;
	
	public TextComponent score;

	public static GameController instance;

	//Screen ref and iPad 2 proportions
	public float screenRefRatio;
	public float screenRatio;
	public float ratioCoef;
	
	public float cameraZoomNormalSize;
	
	public float pixelRatio;

	/// <summary>
	/// Camera x recorded in Update before the camera moves; FixedUpdate subtracts it from the
	/// current camera x to find how far the camera moved, and scrolls the trees by a quarter of
	/// that.
	/// </summary>
	private float camXLast;

	//xml thing
	private string[] chunkNames = new string[]{
		"a", "b", "c", "d", "e", "f", "h",
		"balloon1", "balloon2", "balloon3",
		"collapsing1", "collapsing2", "collapsing3", 
		"jump1", "jump2", "jump3", "jump4",
		"small_platforms1", "small_platforms2", "small_platforms3", "small_platforms4"
	};
	/// <summary>
	/// Filled in Awake in chunkNames order. order sorts this same list in place and returns it, so
	/// orderedChunks ends up referring to the same sorted list.
	/// </summary>
	public List<ChunkTemplate> chunks = new List<ChunkTemplate>();
	public List<ChunkTemplate> orderedChunks = new List<ChunkTemplate>();
	/// <summary>
	/// Platforms whose build is still in progress; Update calls pursueBuild on each one every
	/// frame, walking backwards so entries can drop out of the list during the loop.
	/// </summary>
	public List<Platform> currentBuilds = new List<Platform>();
	/// <summary>
	/// Every platform designed so far, in level order. Positions chain from one entry to the next,
	/// and platformNumber indexes into this list.
	/// </summary>
	public List<Platform> platforms = new List<Platform>();

	//score effects
	private float scoreScale = 1f;

	//time scale to restore after pause
	private float currentTimeScale = 1f;

	//screen shake
	protected float screenShakeXValue = 0;
	protected float screenShakeYValue = 0;

	//trees
	private const int TREES_PER_TYPE = 3;
	private List<GameObject> trees = new List<GameObject>();
	public GameObject[] frontTreePref;
	/// <summary>
	/// Fifteen trees in five type slots of TREES_PER_TYPE each; type t owns indices t*3 to t*3+2.
	/// </summary>
	private GameObject[] treePool = new GameObject[15];
	private int treeGeneratorTimer = 60;

	//puffs
	public GameObject puffPref;
	/// <summary>
	/// Ten puff objects shared by all puff effects; createPuff returns null when every one is
	/// active.
	/// </summary>
	private GameObject[] puffPool = new GameObject[10];
	public List<Puff> puffs = new List<Puff>();
	/// <summary>
	/// A struct, so changing frame means copying the entry out, changing it and writing it back
	/// into the list, as updatePuffs does.
	/// </summary>
	public struct Puff
    {
		public GameObject go;
		public int frame;
	}

	public GameObject[] rockBitPref;
	/// <summary>
	/// Fifteen rock bits in three type slots of five; type t owns indices t*5 to t*5+4.
	/// </summary>
	private GameObject[] rockQuakePool = new GameObject[15];
	private List<GameObject> rockBits = new List<GameObject>();
	public Sprite[] puffSprites;
	private int quakeTimer = 0;

	public GameObject characterDebrisPref;

	/// <summary>
	/// Set by code outside this class. While it is non-null, FixedUpdate shakes and sinks it and
	/// spawns quake effects; Update clears it once the character moves past it.
	/// </summary>
	public Platform collapsingPlatform;

	/// <summary>
	/// These remember whether the last regular platform got a coin on its right edge high or low,
	/// so the next platform skips a left-edge coin at that same height.
	/// </summary>
	private bool lastCoinRightUp = false;
	private bool lastCoinRightDown = false;

	//scoring
	private int timer = 0;
	public int totalCoins = 0;
	public int totalCoinsInSession = 0;

	//character
	public int characterSelected = 0;
	/// <summary>
	/// Index 0 stays 1 because Awake only loads the saved unlock flags for indices 1 and up.
	/// </summary>
	public int[] characterUnlocked = new int[] { 1, 0, 0, 0, 0, 0 };
	public bool hasWatchedVideoAd = false;

	//restart / countdown
	public GameObject countdown;
	public Sprite[] countdownSprites;

	public int hasSeenTutorial = 0;
	public int hasPassedEasyMode = 0;
	/// <summary>
	/// Incremented by restart; while it is non-zero, FixedUpdate spawns no trees until timer passes
	/// 120.
	/// </summary>
	private int usedContinues = 0;

	//order chunks
	List<ChunkTemplate> order(List<ChunkTemplate> list)
	{
		// Insertion sort by ascending difficulty, done in place: when list[i] is easier than some
		// earlier list[j], it is removed and reinserted at the first such j, which keeps the
		// prefix sorted. Items with equal difficulty keep their order. Example difficulties
		// [3,1,2]: i=1 moves 1 to the front to give [1,3,2], then i=2 moves 2 before 3 to give
		// [1,2,3].
		for (int i = 0; i < list.Count; i ++)
        {
			for (int j = 0; j < i; j++)
            {
				if (list[i].difficulty < list[j].difficulty)
                {
					ChunkTemplate temp = list[i];
					list.RemoveAt(i);
					list.Insert(j, temp);
					break;
                }
            }
        }
		return list;
	}

	void Awake()
	{
		AdsManager.instance.LoadAd();//leave it on one platform for a while to ensure it runs
		// Set before the pools are created further down, because those loops read prefabs through
		// GameController.instance.
		instance = this;
		
		/* resize camera proportionally when screen is wider than refence ratio */
		screenRefRatio = 1.5f;
		screenRatio = (float) Screen.width / (float) Screen.height;
		// Below 1.5 (narrower than 3:2) the coefficient is above 1 and the view grows; at or above
		// 1.5 the clamp below keeps the minimum. For example 4:3 gives 1.5/1.333 = 1.125 and a
		// size of 7.5, while 16:9 gives 0.844 and a size of 5.63, which is clamped back up to
		// about 6.667.
		ratioCoef = screenRefRatio/screenRatio;
			
		cameraZoomNormalSize = 6.666666f;
		cameraZoomNormalSize *= ratioCoef;

		if (cameraZoomNormalSize < 6.666666f) {
			cameraZoomNormalSize = 6.6666665f;
		}

		Camera.main.orthographicSize = cameraZoomNormalSize;

		Debug.Log("camera size: " + cameraZoomNormalSize);

		// Screen pixels per world unit, divided by 16. For example, a 640-pixel-high screen at
		// size 6.667 gives 320 / 6.667 / 16 = 3.
		pixelRatio = (Screen.height / 2f) / cameraZoomNormalSize/16;
		score.setValue(0, 1.0f);
	
		Time.timeScale = 1.0f;
		
		// Starts the camera where Update will aim it, ahead of the character, so the first frames
		// don't pan in from elsewhere.
		Camera.main.transform.position = new Vector3(character.transform.position.x+8.0f, character.transform.position.y+1.3f, -10);
		
		Application.targetFrameRate = 60;

//reading xml
		for (int i = 0; i < chunkNames.Length; i ++)
        {
			// Chunks must be loaded and sorted before designPlatform runs below, because its XML
			// branch indexes orderedChunks.
			ChunkTemplate template = readChunkXml(chunkNames[i]);
			chunks.Add(template);
        }
		orderedChunks = order(chunks);
//end of reading xml

		hasSeenTutorial = PlayerPrefs.GetInt("has seen tutorial");
		// PlayerPrefs.GetInt returns 0 for a key that was never saved, so a first run counts as
		// not having seen the tutorial.
		if (hasSeenTutorial == 1)
        {
			tutorial.gameObject.SetActive(false);
        }

		hasPassedEasyMode = PlayerPrefs.GetInt("has passed easy mode");
		if (hasSeenTutorial == 1)
		{
			// The first platform sits at the origin and its length depends on the tutorial flag:
			// 12 tiles, or 26 when the tutorial still shows, giving that run a longer start.
			makePlatform(12, 3.0f, 0, false, false, false);
		}
		else
        {
			makePlatform(26, 3.0f, 0, false, false, false);
		}
		
		// Designs at least 100 platforms up front, since some calls add several. Update adds more
		// whenever the character gets within five platforms of the end.
		for (int i = 0; i < 100; i ++)
        {
			designPlatform();        
        }

		for (int i = 0; i < PLATFORMS_AHEAD; i++)
        {
			// Builds the first PLATFORMS_AHEAD platforms at once. After that, Update launches one
			// new build each time platformNumber advances.
			platforms[i].launchBuild(true);
        }

		//create tree pool
		for (int i = 0; i < treePool.Length; i++)
        {
			// Integer division gives three trees each for prefab types 0 to 4.
			int type = i / TREES_PER_TYPE;
			GameObject tree = (GameObject)Instantiate(GameController.instance.frontTreePref[type]);
			// Parked off to the left and inactive until createTree moves it into view.
			tree.transform.position = new Vector3(-20, 0, -5);
			treePool[i] = tree;
			treePool[i].SetActive(false);
        }
		//create puff pool
		for (int i = 0; i < puffPool.Length; i++)
		{
			GameObject puff = (GameObject)Instantiate(GameController.instance.puffPref);
			puffPool[i] = puff;
			puffPool[i].SetActive(false);
		}
		//create rock quake pool
		for (int i = 0; i < rockQuakePool.Length; i++)
		{
			// Five rock bits each for prefab types 0 to 2.
			int type = i / 5;
			GameObject rockBit = (GameObject)Instantiate(GameController.instance.rockBitPref[type]);
			rockQuakePool[i] = rockBit;
			rockQuakePool[i].SetActive(false);
		}

		//relocate score
		scoreText.transform.localPosition = new Vector3(0, 3.8f + ((cameraZoomNormalSize - 3.8f) / 2f), scoreText.transform.localPosition.z);
		endScreen.gameObject.SetActive(false);
		// Half the view width is cameraZoomNormalSize * screenRatio, so the cog sits 0.9 units in
		// from the top-right corner and the coin background 0.2 units in from the left edge. The
		// score line above is placed halfway between y 3.8 and the top edge.
		cog.transform.localPosition = new Vector3(cameraZoomNormalSize * screenRatio - 0.9f, cameraZoomNormalSize - 0.9f, 10);
		coinBg.transform.localPosition = new Vector3(-cameraZoomNormalSize * screenRatio + 0.2f, cameraZoomNormalSize - 0.7f, coinBg.transform.localPosition.z);

		totalCoins = PlayerPrefs.GetInt("total coins");
		updateCoinCounter();

		bestScore = PlayerPrefs.GetInt("best score");

		characterSelected = PlayerPrefs.GetInt("character");
		for (int i = 1; i < characterUnlocked.Length; i++)
        {
			// Keys are "unlocked1" to "unlocked5"; a missing key reads as 0, meaning locked.
			characterUnlocked[i] = PlayerPrefs.GetInt("unlocked" + i);
        }

		//set smaller font in smaller screens
		float ratio = (float)Screen.height/640.0f;
		// Scales the font against a 640-pixel-high screen; for example, 1280 pixels gives size 68.
		guiCharacterName.fontSize = (int)(34 * ratio);
		guiCharacterName.enabled = false;

		//restart pause menu
		pauseMenu.gameObject.SetActive(false);
		continuePanel.gameObject.SetActive(false);
		SoundManager.instance.fadeOutMusic();
		GameServices.TrackScreenView("Game");
	}

	public void updateCoinCounter()
    {
		// Counts of 10000 or more are drawn at 0.8 scale, presumably so the extra digit fits the
		// counter.
		if (totalCoins < 10000)
		{
			coinText.setValue(totalCoins, 1.0f);
		}
		else
		{
			coinText.setValue(totalCoins, 0.8f);
		}
	}

	GameObject createTree(int type, Vector3 pos)
    {
		// Looks only in the slot for this type and returns the first inactive tree; returns null
		// when all three are in use, and callers skip the tree then.
		for (int i = type * TREES_PER_TYPE; i < type * TREES_PER_TYPE + TREES_PER_TYPE; i++)
        {
			if (!treePool[i].activeInHierarchy)
            {
				treePool[i].transform.position = pos;
				treePool[i].SetActive(true);
				return treePool[i];
            }
        }
		return null;
    }

	GameObject createPuff(Vector3 pos)
    {
		for (int i = 0; i < puffPool.Length; i++)
		{
			if (!puffPool[i].activeInHierarchy)
			{
				puffPool[i].transform.position = pos;
				puffPool[i].SetActive(true);
				return puffPool[i];
			}
		}
		return null;
	}

	GameObject createRockQuake(int type, Vector3 pos)
    {
		// Same slot search as createTree, with five bits per type.
		for (int i = type * 5; i < type * 5 + 5; i++)
		{
			if (!rockQuakePool[i].activeInHierarchy)
			{
				rockQuakePool[i].transform.position = pos;
				rockQuakePool[i].SetActive(true);
				return rockQuakePool[i];
			}
		}
		return null;
	}

	//updates trees and puffs
	public void updatePuffs()
	{
		// Runs once per FixedUpdate. The sprite is chosen before frame is incremented, so frames 0
		// to 37 show sprites 0 to 18, two steps each, and the puff is released when frame reaches
		// 38. Puffs are pinned to 1.2 units above the camera's bottom edge, so they follow the
		// camera vertically. The loop goes backwards so RemoveAt doesn't skip entries.
		for (int i = puffs.Count - 1; i >= 0; i--)
		{
			SpriteRenderer sr = (SpriteRenderer)puffs[i].go.GetComponent(typeof(SpriteRenderer));
			sr.sprite = GameController.instance.puffSprites[puffs[i].frame / 2];

			Puff puff = puffs[i];
			puff.frame++;
			puffs[i] = puff;

			puffs[i].go.transform.position = new Vector3(puffs[i].go.transform.position.x, Camera.main.transform.position.y - GameController.instance.cameraZoomNormalSize + 1.2f, -4);
			
			if (puffs[i].frame == 38)
			{
				puffs[i].go.SetActive(false);
				puffs.RemoveAt(i);
			}
		}
	}

	public void releasePuffs()
	{
		// Deactivates every tracked puff and empties the list, so pooled puffs can be reused at
		// once.
		for (int i = 0; i < puffs.Count; i++)
		{
			if (puffs[i].go.activeInHierarchy)
            {
				puffs[i].go.SetActive(false);
			}
		}
		puffs.Clear();
	}

	void FixedUpdate()
	{
		// Counts fixed steps since the last restart; step 15 starts the game music, and the tree
		// delay and the collapse wobble also read it.
		timer ++;

		if (timer == 15)
        {
			SoundManager.instance.playMusic(SoundManager.instance.musicGameAudioClip, 0.45f, 0);
        }

		//creating trees
		if (treeGeneratorTimer >= 60 && character.jumpPadTimer == 0 && character.deadTimer == 0)
        {
			// Once at least 60 steps have passed since the last tree, each fixed step has a 1 in
			// 80 chance to spawn one, 18 units right of the camera. After a continue, trees wait
			// until timer passes 120.
			if (timer > 120 || usedContinues == 0)
			{
				int chance = UnityEngine.Random.Range(0, 80);
				if (chance == 0)
				{
					int type = UnityEngine.Random.Range(0, 5);
					GameObject tree = createTree(type, new Vector3(Camera.main.transform.position.x + 18, Camera.main.transform.position.y - UnityEngine.Random.Range(2.5f, 2.9f), -5));
					if (tree != null)
					{
						trees.Add(tree);
                        treeGeneratorTimer = 0;
                    }
				}
			}
		}
		for (int i = trees.Count-1; i >= 0; i--)
        {
			float xDiff = Camera.main.transform.position.x - camXLast;
			// Moving each tree left by a quarter of the camera's movement makes it scroll past
			// 1.25 times faster than the level, as a foreground layer. Trees more than 18 units
			// behind the camera go back to the pool.
			trees[i].transform.Translate(- xDiff / 4f, 0, 0);
			float xPos = trees[i].transform.position.x - Camera.main.transform.position.x;
			if (xPos < -18)
            {
				trees[i].SetActive(false);
				trees.RemoveAt(i);
            }
        }
		treeGeneratorTimer++;
		updatePuffs();

		if (collapsingPlatform != null)
        {
			// Wobbles around the platform's stored xPos with a cosine of 0.15 units amplitude and
			// sinks by collapsingSpeed each fixed step.
			collapsingPlatform.go.transform.position = new Vector3(collapsingPlatform.xPos + Mathf.Cos(timer / 0.9f) * 0.15f, collapsingPlatform.go.transform.position.y - collapsingPlatform.collapsingSpeed, collapsingPlatform.go.transform.position.z);
			// quakeTimer alternates the effects: steps 0, 12, 24… spawn a puff and steps 6, 18,
			// 30… spawn a rock bit, each at a random x along the platform's width (length * 1.5).
			if (quakeTimer % 12 == 0)
            {
				GameObject puff = createPuff(new Vector3(UnityEngine.Random.Range(collapsingPlatform.go.transform.position.x, collapsingPlatform.go.transform.position.x + collapsingPlatform.length * 1.5f), Camera.main.transform.position.y - cameraZoomNormalSize + 1.2f, -4));
				
				if (puff)
                {
					Puff p = new Puff();
					p.go = puff;
					p.frame = 0;

					puffs.Add(p);
				}
            }
			if (quakeTimer % 12 == 6)
            {
				int type = UnityEngine.Random.Range(0, 3);

				GameObject rockBit = createRockQuake(type, new Vector3(UnityEngine.Random.Range(collapsingPlatform.go.transform.position.x, collapsingPlatform.go.transform.position.x + collapsingPlatform.length * 1.5f), Camera.main.transform.position.y - cameraZoomNormalSize - 1, -4));
				
				if (rockBit)
                {
					// Launched upward from below the camera's bottom edge with random sideways and
					// spin velocity, so it arcs into view.
					rockBit.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-6f, 6f), UnityEngine.Random.Range(11f, 15f));
					rockBit.GetComponent<Rigidbody2D>().angularVelocity = UnityEngine.Random.Range(-400f, 450f);
					rockBits.Add(rockBit);
                }
            }
			quakeTimer += 1;
        }
		for (int i = rockBits.Count - 1; i >= 0; i--)
        {
			// Bits that fall more than 5 units below the camera's bottom edge are deactivated but
			// stay in rockBits until deleteRockQuakes clears the list.
			if (rockBits[i].transform.position.y < Camera.main.transform.position.y - cameraZoomNormalSize - 5)
            {
				rockBits[i].SetActive(false);
            }
        }

		if (scoreScale > 1f)
		{
			// setScore sets the scale to 1.28, and it shrinks by 0.07 per step, reaching 1 after
			// about four steps.
			scoreScale -= 0.07f;
			if (scoreScale < 1f)
            {
				scoreScale = 1f;
            }
			scoreText.setScale2(scoreScale);
		}
	}

	public void restart()
    {
		// Clears the collapse effect and resets timer so the music cue and the tree delay run
		// again from the start.
		character.restart();
		collapsingPlatform = null;
		timer = 0;
		usedContinues += 1;
	}
	public void deleteRockQuakes()
    {
		// Deactivates the whole pool, not just the tracked bits, then forgets them.
		for (int i = 0; i < rockQuakePool.Length; i++)
        {
			rockQuakePool[i].SetActive(false);
        }
		rockBits.Clear();
    }

	void Update()
	{
		//countdown stuff
		if (character.restartingTimer > 0)
        {
			// The countdown shows once restartingTimer is below 180: 179 to 120 shows sprite 2,
			// 119 to 60 sprite 1, and 59 to 1 sprite 0. The tick sound plays only when the timer
			// is an exact multiple of 60, such as 120 or 60.
			countdown.SetActive(true);
			SpriteRenderer sr = countdown.GetComponent<SpriteRenderer>();

			int number = character.restartingTimer / 60;
			
			if (number <= 2)
            {
				sr.sprite = countdownSprites[number];

				float nDiv = (character.restartingTimer / 60f);
				if (nDiv == (int)nDiv)
                {
					SoundManager.instance.playSound(SoundManager.instance.countdownAudioClip, 0.2f, false);
				}
			}
        }
		//end of countdown stuff

		cameraY = 0;
		
		Vector3 targetPos;
		if (character.deadTimer == 0)
        {
			if (platformNumber == 0)
            {
				// Before any platform has been passed, the camera aims at a fixed height of 1.5.
				targetPos = new Vector3(character.transform.position.x + 8.5f, 1.5f, -10);
			}
			else
            {
				// The camera follows the height of the platform last passed, not the character's
				// own height, so ordinary jumps don't move it vertically.
				targetPos = new Vector3(character.transform.position.x + 8.5f, platforms[platformNumber - 1].yPos + 1.5f, -10);
				if (character.jumpPadTimer > 0)
                {
					// During a jump-pad launch, if the character rises more than
					// cameraZoomNormalSize - 5.5 above the target (about 1.17 at the base size),
					// the target is raised so that gap stays fixed.
					if (character.transform.position.y - targetPos.y > cameraZoomNormalSize - 5.5f)
                    {
						targetPos.y = (character.transform.position.y - cameraZoomNormalSize + 5.5f);
					}
				}
			}
        }
		else
        {
			//deathtype set character x pos
			if (characterSelected == 2)
            {
				//cat
				targetPos = Camera.main.transform.position;
			}
			else if (character.deathType == Character.DEATH_TYPE.RED_BALL)
            {
				// After death the camera keeps its height; the red-ball death aims 3 units ahead
				// of the character instead of 8.5, and character 2 freezes the camera where it is.
				targetPos = new Vector3(character.transform.position.x + 3, Camera.main.transform.position.y, -10);
            }
			else
            {
				targetPos = new Vector3(character.transform.position.x + 8.5f, Camera.main.transform.position.y, -10);
			}
        }
		if (character.restartingTimer > 0)
        {
			// While restarting, the camera catches up a third of the way here, and the easing
			// below can move it again in the same frame.
			targetPos = new Vector3(character.transform.position.x + 8.5f, Camera.main.transform.position.y, -10);
			Camera.main.transform.position += (targetPos - Camera.main.transform.position) / 3f;

		}

		//last frame values
		camXLast = Camera.main.transform.position.x;

		//calculate new position
		if (!pauseMenu.gameObject.activeInHierarchy && character.deadTimer < 90)
        {
			// Each frame the camera moves 1/11 of the remaining distance to the target, and it
			// stops following while paused or from deadTimer 90 on.
			Camera.main.transform.position += (targetPos - Camera.main.transform.position) / 11f;
		}
        
        if (screenShakeXValue > 0 || screenShakeYValue > 0)
        {
            Vector3 shake = new Vector3(0, 0, 0);
            // Both axes use the same sine of timer, so the shake moves diagonally; each amplitude
            // drops by 0.01 per frame until it reaches zero.
            shake.x = Mathf.Sin(timer * 3.14f / 2.8f) * screenShakeXValue;
            shake.y = Mathf.Sin(timer * 3.14f / 2.8f) * screenShakeYValue;
            Camera.main.transform.position += shake;

            screenShakeXValue -= .01f;
            if (screenShakeXValue < 0)
                screenShakeXValue = 0;

            screenShakeYValue -= .01f;
            if (screenShakeYValue < 0)
                screenShakeYValue = 0;
        }
		
		// Passing a platform's left x counts as reaching it. platformNumber then means "platforms
		// reached", so platforms[platformNumber - 1] is the one the character is on.
		if (character.transform.position.x > platforms[platformNumber].xPos)
		{
			if (platformNumber >= 1)
            {
				// Leaving a collapsing platform switches the quake loop to its fade-out sound and
				// stops the collapse effects.
				if (platforms[platformNumber - 1].collapsing)
                {
					SoundManager.instance.stopSound(SoundManager.instance.earthQuakeAudioClip);
					SoundManager.instance.playSound(SoundManager.instance.earthQuakeFadeoutAudioClip, 0.9f, false);
					collapsingPlatform = null;
                }
            }
			platformNumber ++;
			if (platformNumber > 1 && character.deadTimer == 0)
            {
				// No point for reaching the first platform, so reaching platform 2 scores 1.
				// Nothing is scored while the character is dead.
				setScore(scoreValue + 1);
            }
			if (hasPassedEasyMode == 0 && platformNumber >= 4)
            {
				PlayerPrefs.SetInt("has passed easy mode", 1);
				PlayerPrefs.Save();
				hasPassedEasyMode = 1;
            }

			// Each platform adds 0.06 to speed, up to 10.2, and 0.011 to the time scale, up to
			// 1.3. The new scale is stored so unpauseGame can restore it.
			character.speed += 0.06f;
			if (character.speed > 10.2f)
            {
				character.speed = 10.2f;
            }
			
			Time.timeScale += 0.011f;
			if (Time.timeScale > 1.3f)
            {
				Time.timeScale = 1.3f;
            }
			currentTimeScale = Time.timeScale;

			// Keeps PLATFORMS_AHEAD platforms built ahead: reaching platform n launches the build
			// of index n + 3. Platforms three behind are hidden.
			platforms[platformNumber + PLATFORMS_AHEAD - 1].launchBuild(false);
			if (platformNumber >= 3)
            {
				platforms[platformNumber - 3].go.SetActive(false);
			}
			
			// When fewer than five designed platforms are left beyond the current one, five more
			// designPlatform calls extend the list.
			if (platformNumber >= platforms.Count - 5)
			{
				//generate new platforms
				for (int i = 0; i < 5; i ++)
                {
					designPlatform();
                }
			}
		}

		//extenct collapsing platform timer
		if (character.transform.position.x > (platforms[platformNumber - 1].xPos + platforms[platformNumber - 1].length * 1.5f - 3.75f))
        {
			// Within 3.75 units of the right end of the current platform, a collapsing platform
			// gets a sink speed of 0.006 per fixed step.
			if (platforms[platformNumber - 1].collapsing)
            {
				platforms[platformNumber - 1].collapsingSpeed = 0.006f;
            }
        }

		//death fall
		if (character.transform.position.y < platforms[platformNumber - 1].go.transform.position.y - 0.4f)
		{
			// Falling 0.4 units below the current platform's top counts as death. This check and
			// the one above index platformNumber - 1, so they rely on platformNumber already being
			// at least 1 here.
			character.die("died from falling too low", Character.DEATH_TYPE.FALLING);
        }

		//platform to character
		for (int i = currentBuilds.Count-1; i >= 0; i--)
		{
			// The index is passed along with the platform; the loop goes backwards so a build can
			// finish and leave the list mid-loop.
			currentBuilds[i].pursueBuild(i, false);
		}

		//cog in generic options
		if (cog.isPressed() && character.restartingTimer == 0)
        {
            // While an end, continue or store screen is open, the cog leads to the title screen;
            // otherwise it toggles the pause menu. It does nothing during the restart countdown.
            if (endScreen.gameObject.activeInHierarchy || continuePanel.gameObject.activeInHierarchy || storeMenu.gameObject.activeInHierarchy)
            {
				transition.fadeIn("title_screen");
            }
            else if (pauseMenu.gameObject.activeInHierarchy)
            {
				unpauseGame();
				pauseMenu.gameObject.SetActive(false);
            }
			else
            {
				pauseGame();
				pauseMenu.gameObject.SetActive(true);
            }
        }


		// Handle the back key.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The back key steps back one screen: continue panel to end screen, store to its
			// caller, character mode to the end screen, end screen to the title screen, and
			// otherwise it toggles pause. Unlike the cog, it also works during the countdown.
			if (continuePanel.gameObject.activeInHierarchy)
            {
				continuePanel.close();
				GameController.instance.endScreen.gameObject.SetActive(true);
			}
			else if (endScreen.gameObject.activeInHierarchy)
            {
				if (storeMenu.gameObject.activeInHierarchy)
				{
					storeMenu.close();
				}
                else if (endScreen.characterMode)
                {
					endScreen.exitCharacterMode();
                }
				else
				{
					transition.fadeIn("title_screen");
				}
			}
			else if (storeMenu.gameObject.activeInHierarchy)
            {
				storeMenu.close();
				continuePanel.open();
			}
			else if (pauseMenu.gameObject.activeInHierarchy)
			{
				unpauseGame();
				pauseMenu.gameObject.SetActive(false);
			}
			else
			{
				pauseGame();
				pauseMenu.gameObject.SetActive(true);
			}
		}
	}
 
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
        {
			// Only pauses when no menu or intermission is already showing and no countdown is
			// running; resuming the app doesn't unpause.
			if (!pauseMenu.gameObject.activeInHierarchy && !continuePanel.gameObject.activeInHierarchy && !endScreen.gameObject.activeInHierarchy && !storeMenu.gameObject.activeInHierarchy && character.restartingTimer == 0)
            {
				//automatically pause if not already paused or at an intermission screen
				pauseGame();
				pauseMenu.gameObject.SetActive(true);
			}
		}
	}
	
	public void setScore(int score)
    {
		scoreValue = score;

		scoreText.setValue(scoreValue, 1.0f);
		// Starts the score pulse that FixedUpdate shrinks back to normal size.
		scoreScale = 1.28f;
		scoreText.setScale2(scoreScale);

		// Score rises by one per platform, so each threshold is hit exactly once per run, and the
		// matching achievement is reported then.
		if (score == 10)
			Achievements.report(Achievements.ACHIEVEMENTS.VAULT_SCORE_10);
		else if (score == 25)
			Achievements.report(Achievements.ACHIEVEMENTS.VAULT_SCORE_25);
		else if (score == 50)
			Achievements.report(Achievements.ACHIEVEMENTS.VAULT_SCORE_50);
		else if (score == 100)
			Achievements.report(Achievements.ACHIEVEMENTS.VAULT_SCORE_100);
	}
	
	public void screenShake(float xValue, float yValue = -1)
    {
		screenShakeXValue = xValue;

		//-1 = same as x
		if (yValue == -1)
        {
			// -1 acts as a marker for "use the x amplitude"; any other value, even 0, sets y on
			// its own.
			screenShakeYValue = screenShakeXValue;
		}
		else
        {
			screenShakeYValue = yValue;
		}
    }

	public void pauseGame()
    {
		// Only stops time; the pause menu is shown by the caller. A time scale of 0 also halts
		// FixedUpdate, which freezes every effect driven from there.
		Time.timeScale = 0f;
	}

	public void unpauseGame()
    {
		// Restores the speed-up reached so far rather than 1.
		Time.timeScale = currentTimeScale;
    }

	private ChunkTemplate readChunkXml(string name)
    {
		ChunkTemplate template = new ChunkTemplate();

		string reference = "levels/" + name;

		XmlDocument xmldoc = new XmlDocument();
		// Loads Resources/levels/<name> as text. If the asset is missing, the cast yields null and
		// reading .text throws.
		TextAsset myDocumentText = Resources.Load(reference, typeof(TextAsset)) as TextAsset;
		xmldoc.LoadXml(myDocumentText.text);
		XmlNodeList nodes = xmldoc.GetElementsByTagName("level");

		XmlNode data = null;
		if (nodes.Count > 0)
        {
			// Only the first <level> element is used. When there is none, the template keeps its
			// default values and has no platforms.
			data = nodes.Item(0);
        }

		if (data != null)
        {
			// Attributes w, h, d1, force_prev and force_next must all be present; reading .Value
			// from a missing one throws.
			int levelWidth = XmlConvert.ToInt32(data.Attributes.GetNamedItem("w").Value);
			int levelHeight = XmlConvert.ToInt32(data.Attributes.GetNamedItem("h").Value);
			template.difficulty = XmlConvert.ToInt32(data.Attributes.GetNamedItem("d1").Value);
			template.forcePoleOnPrevious = XmlConvert.ToBoolean(data.Attributes.GetNamedItem("force_prev").Value);
			template.forcePoleOnNext = XmlConvert.ToBoolean(data.Attributes.GetNamedItem("force_next").Value);
			
			foreach (XmlNode node in data.ChildNodes)
			{
				if (node.Name == "t")
                {
					// Child elements named "t" are read as tile layers, while "a" and "f" both go
					// to readLayerXml; both readers get the level width.
					template.readTileLayerXml(node.InnerText, levelWidth);
				}
				if (node.Name == "a")
				{
					template.readLayerXml(node.InnerText, levelWidth);
				}
				if (node.Name == "f")
				{
					template.readLayerXml(node.InnerText, levelWidth);
				}
            }
		}

		return template;
    }

	private void makeChunk(int chunkIndex, float nextGap, float nextHeightGap)
    {
		// Chunk gaps are in tile units and are multiplied by 1.5 to match platform widths of
		// length * 1.5. The last platform of the chunk uses the caller's gap instead, so the chunk
		// joins the level that follows.
		for (int i = 0; i < orderedChunks[chunkIndex].platforms.Count; i++)
		{
			if (i < orderedChunks[chunkIndex].platforms.Count - 1)
            {
				makePlatform(orderedChunks[chunkIndex].platforms[i].length, orderedChunks[chunkIndex].platforms[i].nextGap * 1.5f, orderedChunks[chunkIndex].platforms[i].nextHeightGap * 1.5f, false, false, false);
			}
			else
            {
				makePlatform(orderedChunks[chunkIndex].platforms[i].length, nextGap, nextHeightGap, false, false, false);
			}
			// Every platform in the chunk copies the chunk's pole flags; designPlatform later
			// reads forcePoleOnNext on the last one when picking the next chunk.
			platforms[platforms.Count - 1].forcePoleOnPrevious = orderedChunks[chunkIndex].forcePoleOnPrevious;
			platforms[platforms.Count - 1].forcePoleOnNext = orderedChunks[chunkIndex].forcePoleOnNext;
			platforms[platforms.Count - 1].tiles.AddRange(orderedChunks[chunkIndex].platforms[i].items);
		}
	}
	
	private void makeSmallPlatform(int indexSize, float nextGap, float nextHeightGap)
    {
		Platform platform = new Platform();

		//set pos
		if (platforms.Count > 0)
        {
			// Placed right after the previous platform: its x plus its width (length * 1.5) plus
			// its gap, with the previous height gap added to its y.
			platform.xPos =  platforms[platforms.Count - 1].xPos + platforms[platforms.Count - 1].length * 1.5f + platforms[platforms.Count - 1].nextGap;
			platform.yPos =  platforms[platforms.Count - 1].yPos + platforms[platforms.Count - 1].nextHeightGap;	
		}
		
		platform.length = 1;
		platform.nextGap = nextGap;
		platform.nextHeightGap = nextHeightGap;
		
		string type = string.Empty;

		switch (indexSize)
        {
			case 0:
				type = "stump_medium";
				break;
			case 1:
				type = "stump_small";
				break;
			case 2:
				type = "stump_smaller";
				break;
			case 3:
				type = "stump_tiny";
				// Only the tiniest stump is flagged as a tiny log.
				platform.isTinyLog = true;
				break;
		}

		platform.storeTile(type, 0, 0, 1, 1);
		platforms.Add(platform);
	}

	//create platform methods
	private void makePlatform(int size, float nextGap, float nextHeightGap, bool leftCrack = false, bool rightCrack = false, bool collapsing = false)
	{
		Platform platform = new Platform();
		
		//set pos
		if (platforms.Count > 0)
		{
			// Same chaining as makeSmallPlatform. For example, a previous platform at x 0 with
			// length 12 and gap 3 puts this one at 0 + 18 + 3 = 21. The first platform starts at
			// the origin.
			platform.xPos =  platforms[platforms.Count - 1].xPos + platforms[platforms.Count - 1].length * 1.5f + platforms[platforms.Count - 1].nextGap;
			platform.yPos =  platforms[platforms.Count - 1].yPos + platforms[platforms.Count - 1].nextHeightGap;	
		}
		else
		{
			platform.xPos = 0;
			platform.yPos = 0;
		}
		
		platform.length = size;
		platform.nextGap = nextGap;
		platform.nextHeightGap = nextHeightGap;
		platform.toCollapse = collapsing;
		
		//creates content at sides
		int[] pattern = null;
		// Picks one of three edge styles; each has its own side tiles (cracked variants when
		// requested) and its own column of row heights in pattern.
		int terrainVar = UnityEngine.Random.Range(0, 3);
		if (terrainVar == 0)
		{
			if (leftCrack)
			{
				platform.storeTile("leftside_A_crack", 0, 0, 1, 1);
			}
			else
			{
				platform.storeTile("leftside_A", 0, 0, 1, 1);
			}
			if (rightCrack)
			{
				platform.storeTile("rightside_A_crack", size - 1, 0, 1, 1);
			}
			else
			{
			platform.storeTile("rightside_A", size - 1, 0, 1, 1);
			}
			pattern = new int[] { 2, 1, 1, 2, 1, 1 };
			//generate tiles up right
		}
		if (terrainVar == 1)
		{
			if (leftCrack)
			{
				platform.storeTile("leftside_B_crack", 0, 0, 1, 1);
			}
			else
			{
			platform.storeTile("leftside_B", 0, 0, 1, 1);
			}
			if (rightCrack)
			{
				platform.storeTile("rightside_B_crack", size - 1, 0, 1, 1);
			}
			else
			{
			platform.storeTile("rightside_B", size - 1, 0, 1, 1);
			}
			pattern = new int[] { 1, 1, 1, 2, 1, 1, 1 };
			//generate tiles up right
		}
		if (terrainVar == 2)
		{
			if (leftCrack)
			{
				platform.storeTile("leftside_C_crack", 0, 0, 1, 1);
			}
			else
			{
			platform.storeTile("leftside_C", 0, 0, 1, 1);
			}
			if (rightCrack)
			{
				platform.storeTile("rightside_C_crack", size - 1, 0, 1, 1);
			}
			else
			{
			platform.storeTile("rightside_C", size - 1, 0, 1, 1);
			}
			pattern = new int[] { 1, 2, 2, 1, 1, 1 };
			//generate tiles up right
		}
		
		// rephase is the row where the current pattern entry starts; each entry takes 1 or 2 rows.
		// For example, {2,1,1,2,1,1} starts rows at 0, 2, 3, 4, 6 and 7, for eight rows in all.
		// Columns 0 and size - 1 hold the side tiles, so only the inner columns are filled here.
		int grassright = 0;
		int rephase = 0;
		for (int i = 0; i < pattern.Length; i ++)
		{
			//draws individual floor
			for (int j = 1; j < size - 1; j ++)
			{
				//terrain behavior
				if (rephase == 0)
				{
					//grass on upper piece
					grassright += 1;
					// On the top row, grassright alternates per column, starting at 1 for column
					// 1, so base tiles 3 and 2 alternate. Each column has a 1 in 4 chance to swap
					// in a decoration tile instead.
					grassright %= 2;
					if (grassright == 0)
					{
						int grassVar = UnityEngine.Random.Range(0, 4); //chance of grass left disappear
						if (grassVar == 0)
						{
							// Styles B and C begin with a one-row entry and get one decoration
							// set; style A, which begins with a two-row entry, gets another.
							if (pattern[0] == 1)
							{
								//grass with enough upper to be grass left
								int grassLeftOrFlower = UnityEngine.Random.Range(0, 3); //chance of flower or normal
								if (grassLeftOrFlower == 0)
                                {
									platform.storeTile(6, j, rephase, 1, 1);
								}
								if (grassLeftOrFlower == 1)
                                {
									platform.storeTile(27, j, rephase, 1, 1);
								}
								if (grassLeftOrFlower == 2)
                                {
									platform.storeTile(28, j, rephase, 1, 1);
								}
							}
							else
							{
								int grassLowerOrFlower = UnityEngine.Random.Range(0, 4); //probability of grass1 or grass2
								if (grassLowerOrFlower == 0)
                                {
									platform.storeTile(7, j, rephase, 1, 1);
								}
								else if (grassLowerOrFlower == 1)
                                {
									platform.storeTile(8, j, rephase, 1, 1);
								}
								if (grassLowerOrFlower == 2)
                                {
									platform.storeTile(27, j, rephase, 1, 1);
								}
								if (grassLowerOrFlower == 3)
                                {
									platform.storeTile(28, j, rephase, 1, 1);
								}
							}
						}
						else
                        {
							platform.storeTile(2, j, rephase, 1, 1);
						}
					}
					if (grassright == 1)
					{
						int grassVar = UnityEngine.Random.Range(0, 4); //chance of grass left disappear
						if (grassVar == 0)
						{
							if (pattern[0] == 1)
							{
								//grass with enough upper to be grass left
								int grassLeftVariation = UnityEngine.Random.Range(0, 6);
								if (grassLeftVariation == 0)
								{
									platform.storeTile(6, j, rephase, 1, 1);
								}
								if (grassLeftVariation == 1)
								{
									platform.storeTile(26, j, rephase, 1, 1);
								}
								if (grassLeftVariation == 2)
								{
									platform.storeTile(27, j, rephase, 1, 1);
								}
								if (grassLeftVariation == 3)
								{
									platform.storeTile(28, j, rephase, 1, 1);
								}
								if (grassLeftVariation == 4)
								{
									platform.storeTile(29, j, rephase, 1, 1);
								}
								if (grassLeftVariation == 5)
								{
									platform.storeTile(30, j, rephase, 1, 1);
								}
							}
							else
							{
								int grassLowerVariation = UnityEngine.Random.Range(0, 2); //probability of grass1 or grass2
								if (grassLowerVariation == 0)
                                {
									platform.storeTile(7, j, rephase, 1, 1);
								}
								else if (grassLowerVariation == 1)
                                {
									platform.storeTile(8, j, rephase, 1, 1);
								}
							}
						}
						else
                        {
							platform.storeTile(3, j, rephase, 1, 1);
						}
					}
					//draw piece
					if (pattern[i] == 1)
                    {
						// The first pattern entry always adds a body tile under the grass row,
						// whichever height that entry has.
						platform.storeTile(4, j, rephase + 1, 1, 1);
					}
					if (pattern[i] == 2)
                    {
						platform.storeTile(5, j, rephase + 1, 1, 1);
					}
				}
				else
				{
					//upper pieces
					if (pattern[i] == 1)
					{
						//rocks inside rarely
						int rocksVar = UnityEngine.Random.Range(0, 3 + rephase);
						// Deeper rows get rocks less often (a chance of 1 in 3 + rephase), and
						// never in the last inner column. Single rows use tile indices 9 to 18;
						// the lower tile of a double row uses 19 to 25.
						if (rocksVar == 0 && j < size - 2)
						{
							int rockStone = UnityEngine.Random.Range(0, 10);
							rockStone += 9;
							platform.storeTile(rockStone, j, rephase, 1, 1);
						}
						else
                        {
							platform.storeTile(4, j, rephase, 1, 1);
						}
					}
					if (pattern[i] == 2)
					{
						//draw lower
						platform.storeTile(4, j, rephase, 1, 1);
						//rocks inside rarely
						int rocksVar = UnityEngine.Random.Range(0, 3 + rephase);
						if (rocksVar == 0 && j < size - 2)
						{
							int rockStone = UnityEngine.Random.Range(0, 7);
							rockStone += 19;
							platform.storeTile(rockStone, j, rephase + 1, 1, 1);
						}
						else
                        {
							platform.storeTile(5, j, rephase + 1, 1, 1);
						}
					}
				}
			}
			rephase += pattern[i];
		}
		
		platforms.Add(platform);
	}

	private void designRegularPlatform(bool leftCrack = false, bool rightCrack = false, bool collapsing = false)
    {
		// Platforms get shorter and gaps wider as the level grows: lengths 5 to 11 up to the tenth
		// platform, then 4 to 11 up to 22, then 3 to 11. Gaps go from 2.8–3.9 to 2.8–4.2 to
		// 3.2–4.6 world units.
		int platformAmount = platforms.Count;
		int platformLength;
		if (platformAmount <= 9)
        {
			platformLength = UnityEngine.Random.Range(5, 12);
        }
		else if (platformAmount <= 22)
        {
			platformLength = UnityEngine.Random.Range(4, 12);
        }
		else
        {
			platformLength = UnityEngine.Random.Range(3, 12);				
		}
			
		float gap;
		if (platformAmount <= 7)
		{
			gap = UnityEngine.Random.Range(2.8f, 3.9f);
		}
		else if (platformAmount <= 15)
		{
			gap = UnityEngine.Random.Range(2.8f, 4.2f);
		}
		else
		{
			gap = UnityEngine.Random.Range(3.2f, 4.6f);				
		}

		// Only platforms of 9 or more tiles may collapse, and those get a gap 2.8 units shorter.
		if (platformLength < 9)
        {
			collapsing = false;
        }
		if (collapsing)
        {
			gap -= 2.8f;
        }

		makePlatform(platformLength, gap, 0, leftCrack, rightCrack, collapsing);
	}
	
	//level design
	private void designPlatform()
	{
		int platformAmount = platforms.Count;
		
		// Out of 36: 0–2 is a rising staircase of cracked platforms, 3–5 a run of step-ups, 6–13 a
		// regular platform, 14–21 a stump followed by a regular platform, and 22–35 an XML chunk.
		// Until easy mode is passed, the first platforms are forced to be regular.
		int action = UnityEngine.Random.Range(0, 36);
		
        if (hasPassedEasyMode == 0 && platforms.Count <= 4)
        {
			action = 6;
        }

		if (action >= 0 && action < 3)
		{
			// Two to five platforms with no gap, each higher than the last by 2 to 3.5 units;
			// cracks are requested on the edges where they meet, and the run ends with a regular
			// platform that has a left crack.
			int platFormation = UnityEngine.Random.Range(2, 6);
			for (int i = 0; i < platFormation; i ++)
			{
				int platformLength;
				if (platformAmount < 10)
                {
					platformLength = UnityEngine.Random.Range(8, 14);
                }
				else
                {
					platformLength = UnityEngine.Random.Range(7, 11);
				}
				float topOffset = UnityEngine.Random.Range(2f, 3.5f);
				if (i == 0)
					makePlatform(platformLength, 0, topOffset, false, true, false);
				if (i == platFormation - 1)
				{
					designRegularPlatform(true, false, false);
				}
				else
				{
					//set up crack
					makePlatform(platformLength, 0, topOffset, true, true, false);
					int chanceOfCoin = UnityEngine.Random.Range(0, 2);
					if (chanceOfCoin == 0)
					{
						int coinFormation = UnityEngine.Random.Range(0, 3);
						if (coinFormation == 0)
                        {
							int gapPos = UnityEngine.Random.Range(0, 3);
							int jumpHeight = UnityEngine.Random.Range(1, 3);
							// Coin patterns use platform-local positions: a low coin or pair near
							// the left end, or a short rising arc three to four tiles before the
							// right end.
							platforms[platforms.Count - 1].addCoin(gapPos, 0);
							if (jumpHeight == 2)
                            {
								platforms[platforms.Count - 1].addCoin(gapPos + 1, 0);
							}
						}
						if (coinFormation == 1)
						{
							platforms[platforms.Count - 1].addCoin(platformLength - 4, 1);
							platforms[platforms.Count - 1].addCoin(platformLength - 4, 2);
							platforms[platforms.Count - 1].addCoin(platformLength - 3, 3);
						}
						if (coinFormation == 2)
						{
							platforms[platforms.Count - 1].addCoin(platformLength - 4, 1);
							platforms[platforms.Count - 1].addCoin(platformLength - 3, 2);
							platforms[platforms.Count - 1].addCoin(platformLength - 2, 2);
						}
					}
				}
			}
		}
		else if (action >= 3 && action < 6)
		{
			//vertical platforms junt to cracks
			int platFormation = UnityEngine.Random.Range(2, 5);
			for (int i = 0; i < platFormation; i ++)
			{
				int platformLength;
				if (platformAmount < 7)
                {
					platformLength = UnityEngine.Random.Range(8, 14);
                }
                else
                {
					platformLength = UnityEngine.Random.Range(7, 11);
				}
				float topOffset = UnityEngine.Random.Range(2f, 3f);
				float gap;
				if (platformAmount <= 7)
				{
					// The gap is reduced by topOffset / 1.5, so higher steps sit closer. For
					// example, a base gap of 3.5 with an offset of 2.4 leaves 1.9.
					gap = UnityEngine.Random.Range(2.8f, 3.9f) - topOffset / 1.5f;
				}
				else if (platformAmount <= 15)
				{
					gap = UnityEngine.Random.Range(2.8f, 4.2f) - topOffset / 1.5f;
				}
				else
				{
					gap = UnityEngine.Random.Range(3.2f, 4.6f) - topOffset / 1.5f;				
				}
				if (i == platFormation - 1)
				{
					//last platform regular design
					designRegularPlatform(false, false, false);
				}
				else
				{
					makePlatform(platformLength, gap, topOffset, false, false, false);
					int chanceOfCoin = UnityEngine.Random.Range(0, 2);
					if (chanceOfCoin == 0)
					{
						int coinFormation = UnityEngine.Random.Range(0, 3);
						if (coinFormation == 0)
                        {
							int gapPos = UnityEngine.Random.Range(0, 3);
							int jumpHeight = UnityEngine.Random.Range(1, 3);
							platforms[platforms.Count - 1].addCoin(gapPos, 0);
							if (jumpHeight == 2)
                            {
								platforms[platforms.Count - 1].addCoin(gapPos + 1, 0);
							}
						}
						if (coinFormation == 1)
						{
							platforms[platforms.Count - 1].addCoin(platformLength - 4, 1);
							platforms[platforms.Count - 1].addCoin(platformLength - 4, 2);
							platforms[platforms.Count - 1].addCoin(platformLength - 3, 3);
						}
						if (coinFormation == 2)
						{
							platforms[platforms.Count - 1].addCoin(platformLength - 4, 1);
							platforms[platforms.Count - 1].addCoin(platformLength - 3, 2);
							platforms[platforms.Count - 1].addCoin(platformLength - 2, 2);
						}
					}
				}
			}
		}
		else if (action >= 6 && action < 14)
		{
			//regular platform
			int chance = 1;
			// chance is fixed at 1, so collapsing is false here.
			bool collapsing = chance == 0;
			designRegularPlatform(false, false, collapsing);

			int generateCoinBatch = UnityEngine.Random.Range(0, 2);
			//random coins if no scaffold creation
			if (generateCoinBatch == 0)
			{
				int chanceOfValue = UnityEngine.Random.Range(0, 4);
				if (chanceOfValue == 0)
				{
					// The x position is drawn from 2 up to length - 4, and the height from 0 to 2.
					// A coin at height 2 gets two lower coins to its left, leading up to it.
					int xPlace = UnityEngine.Random.Range(2, platforms[platforms.Count - 1].length - 3);
					int yPlace = UnityEngine.Random.Range(0, 3);
					platforms[platforms.Count - 1].addCoin(xPlace, yPlace);
					//create aditional coins to help players
					if (yPlace == 3-1)
                    {
						platforms[platforms.Count - 1].addCoin(xPlace - 2, yPlace - 1);
						platforms[platforms.Count - 1].addCoin(xPlace - 1, yPlace);
					}
				}
				else
				{
					int chanceOfEdge = UnityEngine.Random.Range(0, 4);
					if (chanceOfEdge == 0)
					{
						//coin at right down
						platforms[platforms.Count - 1].addCoin(platforms[platforms.Count - 1].length - 1, 0);
						// A right-edge coin is recorded so a left-edge coin at the same height
						// isn't placed at the start of the next regular platform.
						lastCoinRightDown = true;
						lastCoinRightUp = false;
					}
					if (chanceOfEdge == 1)
					{
						//coin at right up
						platforms[platforms.Count - 1].addCoin(platforms[platforms.Count - 1].length - 1, 2);
						lastCoinRightUp = true;
						lastCoinRightDown = false;
					}
					if (chanceOfEdge == 2)
					{
						if (!lastCoinRightUp)
						{
							//coin at left up
							platforms[platforms.Count - 1].addCoin(0, 2);
							lastCoinRightUp = false;
							lastCoinRightDown = false;
						}
					}
					if (chanceOfEdge == 3)
					{
						//coin at left level or up?
						int levelOrUp = UnityEngine.Random.Range(0, 3);
						//don't create coins random if just created coin at right
						bool makeIt = true;
						// Left coins at height 0 are skipped after a right-low coin, and at height
						// 2 after a right-high one; either way, the flags are reset afterwards.
						if (levelOrUp == 0 && lastCoinRightDown)
						{
							makeIt = false;
						}
						if (levelOrUp == 2 && lastCoinRightUp)
						{
							makeIt = false;
						}

						if (makeIt)
						{
							platforms[platforms.Count - 1].addCoin(0, levelOrUp);
						}
						lastCoinRightUp = false;
						lastCoinRightDown = false;
					}
				}
			}
			else
			{
				//dont generate coins
				lastCoinRightUp = false;
				lastCoinRightDown = false;
			}
		}
		else if (action >= 14 && action < 22)
        {
			//small platforms

			if (platformAmount <= 7)
            {
				int type = UnityEngine.Random.Range(0, 3);
				// Early stumps use sizes 0 to 2; from the ninth platform on, sizes 1 to 3, which
				// includes the tiny log, with wider gaps.
				makeSmallPlatform(type, UnityEngine.Random.Range(2.8f, 4.2f), 0);
			}
			else
			{
				int type = UnityEngine.Random.Range(1, 4);
				makeSmallPlatform(type, UnityEngine.Random.Range(3.2f, 4.6f), 0);
			}
				
			int chanceOfCoin = UnityEngine.Random.Range(0, 2);
			if (chanceOfCoin == 0)
			{
				//add 3 coins and increase difficulty with bigger gap
				
				platforms[platforms.Count - 1].addCoin(1, 2);
				// Three coins over and after the stump, roughly following the jump arc.
				platforms[platforms.Count - 1].addCoin(2, 2);
				platforms[platforms.Count - 1].addCoin(3, 1);		
			}
				
			//create regular platform
			designRegularPlatform(false, false, false);
		}
		//xml design
		else if (action >= 22)
        {
			// chunkNum counts platforms excluding the first three and picks a difficulty band in
			// orderedChunks. With 21 chunks: below 10 it picks from indices 0–9 (easier), from 10
			// to 24 any of 0–20, and from 25 on 7–20.
			int chunkNum = platforms.Count - 3;
			if (chunkNum < 0)
            {
				chunkNum = 0;
            }

			int chunkIndex = 0;
			int loopChecker = 0;
			bool sameDifficulty = false;
			do
			{
				int chunkLow = 0;
				if (chunkNum < 10)
				{
					chunkLow = UnityEngine.Random.Range(0, chunkNames.Length / 2);
				}
				if (chunkNum >= 10 && chunkNum < 25)
				{
					chunkLow = UnityEngine.Random.Range(0, chunkNames.Length);
				}
				if (chunkNum >= 25)
				{
					chunkLow = UnityEngine.Random.Range(chunkNames.Length / 3, chunkNames.Length);
				}

				chunkIndex = chunkLow;
				loopChecker += 1;
				// Redraws up to five times while the previous platform forces a pole on its next
				// neighbour and the chosen chunk forces one on its previous; after five tries, the
				// last pick is used anyway.
				sameDifficulty = platforms[platforms.Count - 1].forcePoleOnNext && orderedChunks[chunkIndex].forcePoleOnPrevious;
			} while (sameDifficulty && loopChecker < 5);
			
			// The chunk's last platform gets a 4.0 gap and no height change before the next
			// design.
			makeChunk(chunkIndex, 4.0f, 0);
		}
	}
}

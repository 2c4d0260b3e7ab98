/*
 * Drives a physics-based pole-vaulting runner: it reads hold input, moves the body through four
 * states, animates sprites and dust, and handles death and respawn. Update turns mouse presses
 * into the holding flag, keeps the five-section soft pole on the rigid pole, and runs the pole's
 * slide-back sequence. FixedUpdate, once per physics step, checks the ground, switches between
 * running, vault hold and release, and drives the hinge motor. Much of the state is in frame or
 * step counters that the two loops share, plus the GameController singleton's platforms and soft
 * sections. restart() respawns the body and sets restartingTimer to 1; the next FixedUpdate pauses
 * the game, and Update then blinks the sprites until it unpauses.
 */
using UnityEngine;

public class Character : MonoBehaviour {

	/// <summary>
	/// RUNNING moves at constant speed; JUMP_HOLD drives the pole on its hinge motor while the
	/// button is held; JUMP_RELEASE is airborne after letting go or after a jump pad;
	/// NON_FUNCTIONAL is never assigned in this class.
	/// </summary>
	public enum STATE {RUNNING, JUMP_HOLD, JUMP_RELEASE, NON_FUNCTIONAL};
	public enum DEATH_TYPE {GENERIC, TRIPPING, FALLING, STILL, RED_BALL};

	public GameObject pole;
	public Transform groundCheck1;
	public Transform groundCheck2;
	public Transform groundCheckCenter;
	public LayerMask groundCollisionMask;
	public GameObject[] softGraphics;
	public GameObject hands;
	public GameObject hand1; public GameObject hand2;
	private SpriteRenderer hand1Sr; private SpriteRenderer hand2Sr;
	public Sprite[] handSprites;
	/// <summary>
	/// Ten debris objects are created once in Start and reused on each death; resetDebris hides
	/// them all again.
	/// </summary>
	private GameObject[] debrisPool = new GameObject[10];
	public Sprite[] headbandSprites;
	private Sprite[] runSprites;
	private Sprite[] jumpSprites;
	private Sprite[] fallSprites;
	private Sprite[] hurtSprites;
	public Sprite[] redNoseRunSprites;
	public Sprite[] redNoseJumpSprites;
	public Sprite[] redNoseFallSprites;
	public Sprite[] redNoseHurtSprites;
	public Sprite[] mrFishRunSprites;
	public Sprite[] mrFishJumpSprites;
	public Sprite[] mrFishFallSprites;
	public Sprite[] mrFishHurtSprites;

	public Sprite[] panicBotRunSprites;
	public Sprite[] panicBotJumpSprites;
	public Sprite[] panicBotFallSprites;
	public Sprite[] panicBotHurtSprites;
	
	public Sprite[] briefcaseRunSprites;
	public Sprite[] briefcaseJumpSprites;
	public Sprite[] briefcaseFallSprites;
	public Sprite[] briefcaseHurtSprites;
	
	public Sprite[] ripperRunSprites;
	public Sprite[] ripperJumpSprites;
	public Sprite[] ripperFallSprites;
	public Sprite[] ripperHurtSprites;

	public Sprite[] catRunSprites;
	public Sprite[] catJumpSprites;
	public Sprite[] catFallSprites;
	public Sprite[] catHurtSprites;

	private SpriteRenderer sr;
	public Sprite[] dust1Sprites;
	public Sprite[] dust2Sprites;
	public Sprite[] polePuffSprites;
	public Sprite[] impactSprites;
	public GameObject dust1; public GameObject dust2; public GameObject polePuff; public GameObject impact;
	private SpriteRenderer dust1Sr; private SpriteRenderer dust2Sr; private SpriteRenderer polePuffSr; private SpriteRenderer impactSr;
	public GameObject deathBlade;
	public Sprite[] botDebris;
	public Sprite[] briefcaseDebris;
	public Sprite reaperDebris;
	public Sprite catDebris;
	/// <summary>
	/// Vertical scale of the blade graphic, kept between 0 and 1: it shrinks by 0.2 per frame while
	/// the pole slides back and grows by 0.3 per frame while it swings upright.
	/// </summary>
	private float deathBladeScale = 1f;


	private Vector3 mouseFirstPos;
	public bool holding;
	private bool grounded = true;
	/// <summary>
	/// False from the start of a vault until the pole has swung back to rest; a new vault can begin
	/// only while it is true.
	/// </summary>
	private bool hasRepositionned = true;
	
	private HingeJoint2D mainJoint;
	private bool poleAttached;
	
	public int deadTimer = 0; public int impactTimer = 0;
	public bool deadDontMove;
	public Character.DEATH_TYPE deathType;
	private Rigidbody2D body;
	private bool hasLeftGround = false;
	/// <summary>
	/// Counts physics steps spent running; it drives the 24-frame run cycle and the pole bob, and a
	/// vault needs it above 7.
	/// </summary>
	private int runningTimer = 1;
	public float speed = 2.5f;
	private bool poleGraphics = false;
	/// <summary>
	/// Pole angle in degrees while running; 286 is the rest angle used across the class, here
	/// bobbed by plus or minus one degree.
	/// </summary>
	private float restingAngle = 286f;
	public Character.STATE state = 0;
	/// <summary>
	/// poleRepositionTimer counts Update frames through the slide, flip and swing sequence that
	/// returns the pole to rest.
	/// </summary>
	public bool poleRepositionning = false;
	public int poleRepositionTimer = 0;
	private float anglePoleSlide = 0f;
	private int jumpHoldTimer = 0;
	private int jumpReleaseTimer = 0;
	private int fallingTimer = 0;
	/// <summary>
	/// Nonzero after a toJump launch; it turns off the JUMP_RELEASE speed caps until running sets
	/// it back to 0.
	/// </summary>
	public int jumpPadTimer = 0;
	private int holdingTimer = 0;
	private int dustFrame = 0;
	private int polePuffTimer = 0;
	private float xPosLast = 0;
	/// <summary>
	/// Set from outside the class; the next FixedUpdate launches the body and clears it.
	/// </summary>
	public bool toJump;
	/// <summary>
	/// Both log flags are set on touching a platform of length 1 and reported on the next landing
	/// on a platform longer than 1.
	/// </summary>
	private bool logAchievementIsOn;
	private bool smallLogAchievementIsOn;

	/// <summary>
	/// Counts landings in a row on platforms marked toCollapse, each with a higher index than the
	/// last, for the collapsing-platform achievement.
	/// </summary>
	private bool quakeAchievementIsOn;
	private int quakeAchievementPlatformNumber = 0;
	private int quakeAchievementTotalPlatforms = 0;

	/// <summary>
	/// 0 means no respawn in progress; 1 means restart() is waiting for FixedUpdate to pause the
	/// game; values from 2 count the frames of the blinking countdown.
	/// </summary>
	public int restartingTimer = 0;

	private float highest;
	/// <summary>
	/// While above 0 it counts up each physics step to 40 and then drops to 0; until then the
	/// vault-backward death check is skipped.
	/// </summary>
	public int allowNotMovingTimer;
	public bool hasEnded;

	// Use this for initialization
	void Start () {

		body = GetComponent<Rigidbody2D>();
		sr = GetComponent<Renderer>() as SpriteRenderer;

		hand1Sr = hand1.GetComponent<Renderer>() as SpriteRenderer;
		hand2Sr = hand2.GetComponent<Renderer>() as SpriteRenderer;

		dust1Sr = dust1.GetComponent<Renderer>() as SpriteRenderer;
		dust2Sr = dust2.GetComponent<Renderer>() as SpriteRenderer;
		polePuffSr = polePuff.GetComponent<Renderer>() as SpriteRenderer;
		impactSr = impact.GetComponent<Renderer>() as SpriteRenderer;
		xPosLast = transform.position.x;
		pole.GetComponent<SpriteRenderer>().enabled = false;
		polePuff.SetActive(false);
		impact.SetActive(false);

		// Picks the four sprite sets for character indices 0 to 5; any other index leaves them
		// null, and animationControl indexes into them every step.
		switch(GameController.instance.characterSelected){
		case 0:
			runSprites = redNoseRunSprites; jumpSprites = redNoseJumpSprites;  fallSprites = redNoseFallSprites;
			hurtSprites = redNoseHurtSprites;
			break;
		case 1:
			runSprites = mrFishRunSprites; jumpSprites = mrFishJumpSprites; fallSprites = mrFishFallSprites;
			hurtSprites = mrFishHurtSprites;
			break;
		case 2:
			runSprites = panicBotRunSprites; jumpSprites = panicBotJumpSprites; fallSprites = panicBotFallSprites;
			hurtSprites = panicBotHurtSprites;
			break;
		case 3:
			runSprites= briefcaseRunSprites; jumpSprites = briefcaseJumpSprites; fallSprites = briefcaseFallSprites;
			hurtSprites = briefcaseHurtSprites;
			break;
		case 4:
			runSprites = ripperRunSprites; jumpSprites = ripperJumpSprites; fallSprites = ripperFallSprites;
			hurtSprites = ripperHurtSprites;
			break;
		case 5:
			runSprites = catRunSprites; jumpSprites = catJumpSprites; fallSprites = catFallSprites;
			hurtSprites = catHurtSprites;
			break;
		}

		// handSprites needs one entry per character index, in the same order as the switch above.
		hand1Sr.sprite = handSprites[GameController.instance.characterSelected];
		hand2Sr.sprite = handSprites[GameController.instance.characterSelected];

		// The pool is filled from the GameController debris prefab, and all objects start hidden.
		for(int i=0;i<debrisPool.Length;i++){
			GameObject debris = (GameObject) Instantiate(GameController.instance.characterDebrisPref);
			debrisPool[i] = debris;
			debrisPool[i].SetActive(false);
		}
		// Only character 4 shows the blade; Update and restart keep it hidden for every other
		// character.
		if(GameController.instance.characterSelected!=4){ deathBlade.SetActive(false);}
	}

	/// <summary>
	/// Uses all ten pooled objects, so botDebris needs at least ten sprites. These Random.Range
	/// calls take integers, so x speeds are whole numbers from -5 to 9 and y speeds from 3 to 14.
	/// </summary>
	public void createDebrisForBot(){
		for(int i=0;i<10;i++){
			SpriteRenderer sr = debrisPool[i].GetComponent<SpriteRenderer>(); sr.sprite = botDebris[i];
			debrisPool[i].SetActive(true);
			Rigidbody2D rb = debrisPool[i].GetComponent<Rigidbody2D>();
			rb.transform.position = transform.position;
			rb.velocity = new Vector2(Random.Range(-5,10), Random.Range(3,15));
		}

	}

	/// <summary>
	/// Uses the first six pool objects, so briefcaseDebris needs at least six sprites; integer
	/// ranges give x from -3 to 7 and y from 12 to 21.
	/// </summary>
	public void createDebrisForBriefcase(){
		for(int i=0;i<6;i++){
			SpriteRenderer sr = debrisPool[i].GetComponent<SpriteRenderer>(); sr.sprite = briefcaseDebris[i];
			debrisPool[i].SetActive(true);
			Rigidbody2D rb = debrisPool[i].GetComponent<Rigidbody2D>();
			rb.transform.position = transform.position;
			rb.velocity = new Vector2(Random.Range(-3,8), Random.Range(12,22));
		}
		
	}
	/// <summary>
	/// Single piece: it keeps 80% of the body's horizontal speed, gets a float upward speed between
	/// 10 and 18, and an integer spin from -300 to 299 degrees per second. The reaper and cat
	/// versions below differ only in the sprite.
	/// </summary>
	public void createDebrisForRedNose(){
			SpriteRenderer sr = debrisPool[0].GetComponent<SpriteRenderer>(); sr.sprite = headbandSprites[0];
			debrisPool[0].SetActive(true);
			Rigidbody2D rb = debrisPool[0].GetComponent<Rigidbody2D>();
			rb.transform.position = transform.position;
			rb.velocity = new Vector2(body.velocity.x*0.8f, Random.Range(10f,18f));
			rb.angularVelocity = Random.Range(-300, 300);
	}
	public void createDebrisForReaper(){

		SpriteRenderer sr = debrisPool[0].GetComponent<SpriteRenderer>(); sr.sprite = reaperDebris;
		debrisPool[0].SetActive(true);
		Rigidbody2D rb = debrisPool[0].GetComponent<Rigidbody2D>();
		rb.transform.position = transform.position;
		rb.velocity = new Vector2(body.velocity.x*0.8f, Random.Range(10f,18f));
		rb.angularVelocity = Random.Range(-300, 300);
	}
	public void createDebrisForCat(){
		SpriteRenderer sr = debrisPool[0].GetComponent<SpriteRenderer>(); sr.sprite = catDebris;
		debrisPool[0].SetActive(true);
		Rigidbody2D rb = debrisPool[0].GetComponent<Rigidbody2D>();
		rb.transform.position = transform.position;
		rb.velocity = new Vector2(body.velocity.x*0.8f, Random.Range(10f,18f));
		rb.angularVelocity = Random.Range(-300, 300);
	}
	/// <summary>
	/// Hides every pooled piece, including any not used by the current character's debris.
	/// </summary>
	public void resetDebris(){
		for(int i=0;i<debrisPool.Length;i++){
			debrisPool[i].SetActive(false);
		}
	}
	/// <summary>
	/// Respawns after a continue. The body returns to the current platform, or, if that platform
	/// has length 1 or less, to the one before it. Example: platformNumber 5 with
	/// platforms[4].length 1 gives offset 2 and a spawn on platforms[3]. The body sits 0.75 right
	/// of and 0.45 above that platform's origin.
	/// </summary>
	public void restart(){
		resetDebris();
		deadTimer = 0;
		//POSITION
		bool noPole = GameController.instance.platforms[GameController.instance.platformNumber-1].length<=1;
		int offset = 1;
		if(noPole){ offset = 2;}
		GameController.instance.platforms[GameController.instance.platformNumber-1].resetAndClear();
		GameController.instance.releasePuffs();
		GameController.instance.deleteRockQuakes();
		body.transform.position = new Vector3(GameController.instance.platforms[GameController.instance.platformNumber-offset].go.transform.position.x +.75f, GameController.instance.platforms[GameController.instance.platformNumber-offset].go.transform.position.y +0.45f, body.transform.position.z);
	 	body.velocity = new Vector2(0,0);
		Quaternion rotation = Quaternion.Euler(new Vector3(0,0,0));
		this.transform.rotation = rotation;
		// die() may have allowed free rotation for FALLING deaths; rotation is locked again here.
		body.fixedAngle = true;
		// Setting this to 1 starts the countdown: FixedUpdate pauses the game on its next step and
		// moves it to 2, and Update then runs the blinking.
		restartingTimer = 1;
		hasLeftGround = false;
		hasRepositionned = true;
		// run() goes before reset() so the state is already RUNNING; reset() then reattaches the
		// pole at rest and sets forward speed.
		run();
		runningTimer = 1; jumpPadTimer = 0; fallingTimer = 0;
		deadDontMove = false;
		reset();
		resetSoftPole();
		switchPoleGraphics(true, false);

	}

	void Update () {
		// Countdown blink: restartingTimer % 12 < 6 shows the character for 6 frames and hides it
		// for 6. Counting runs from 2 until it passes 180, about 179 frames, then the game
		// unpauses and everything becomes visible.
		if(restartingTimer>1){
			bool showFrame = restartingTimer%12<6;
			sr.enabled = showFrame; pole.GetComponent<SpriteRenderer>().enabled = showFrame;
			hands.SetActive(showFrame);
			dust1.SetActive(false); dust2.SetActive(false);
			if(GameController.instance.characterSelected==4){deathBlade.SetActive(showFrame);}

			restartingTimer++;
			if(restartingTimer>180
			   ){
				restartingTimer = 0;
				GameController.instance.unpauseGame();
				sr.enabled = true; pole.GetComponent<SpriteRenderer>().enabled = true;
				hands.SetActive(true); 
				if(GameController.instance.characterSelected==4){deathBlade.SetActive(true);}
				GameController.instance.countdown.SetActive(false);
				SoundManager.instance.playSound(SoundManager.instance.countdown2AudioClip, .2f, false);
			}
		}

		if(Input.GetMouseButtonDown(0)){

			// Presses that start in the top-right corner (right 9% of the width, top 14% of the
			// height) are left out of hold input, for both the press and the release below.
			if(Input.mousePosition.x/Screen.width>0.91f && Input.mousePosition.y/Screen.height>0.86f){
			}  else {
				holding = true;
			  	
			}
		}
		
		if(Input.GetMouseButtonUp(0)){
			if(Input.mousePosition.x/Screen.width>0.91f && Input.mousePosition.y/Screen.height>0.86f){
			}  else {
				holding = false;
				// The tutorial closes on the first release after a hold of more than 50 Update
				// frames, and PlayerPrefs keeps it closed in later sessions.
				if(GameController.instance.hasSeenTutorial==0 && holdingTimer>50){
					GameController.instance.tutorial.fadeout();
					GameController.instance.hasSeenTutorial = 1;
					PlayerPrefs.SetInt("has seen tutorial", 1);
					PlayerPrefs.Save();
				}
			}
		}
		
		// holdingTimer counts Update frames, not physics steps; FixedUpdate compares it against 20
		// to decide whether a hold may start a vault.
		if(holding){ 
			holdingTimer++;
		}else {
			holdingTimer = 0;
		}
		
		// While dead, only the blade keeps following the free pole, at 4.3 units along its length,
		// and the rest of Update is skipped.
		if(deadTimer>0){
			if(GameController.instance.characterSelected==4){
				float bladeAngle = pole.transform.rotation.eulerAngles.z*Mathf.PI/180.0f + Mathf.PI/2.0f;
				deathBlade.transform.position = pole.transform.position +new Vector3(Mathf.Cos(bladeAngle)*4.3f, Mathf.Sin(bladeAngle)*4.3f, 0);
				Quaternion bladeRotation = Quaternion.Euler(new Vector3(0,0,pole.transform.rotation.eulerAngles.z+90));
				deathBlade.transform.rotation = bladeRotation;
			}
			return;
		}
		
		// Soft sections 0 and 4 get a velocity of 50 times their gap to the pole's hinge anchor
		// and to mark4, so they chase those two points each frame. The sections in between follow
		// through whatever joins them.
		Vector3  polePos1 = pole.GetComponent<HingeJoint2D>().connectedAnchor+(Vector2)this.transform.position;
		Vector2 newVelor1 = polePos1 - GameController.instance.softSections[0].transform.position;
		Vector3  polePos2 = pole.GetComponent<Pole>().mark4.position;
		Vector2 newVelor2 = polePos2 - GameController.instance.softSections[4].transform.position;
		
		GameController.instance.softSections[0].GetComponent<Rigidbody2D>().velocity = newVelor1*50;
		GameController.instance.softSections[4].GetComponent<Rigidbody2D>().velocity = newVelor2*50;

		if(newVelor2.magnitude>highest){
			highest = newVelor2.magnitude;
		}
		// A squared gap above 1.4, about 1.18 units, at the tip during a vault hold turns off the
		// tip's collider. run() turns it back on.
		if(newVelor2.sqrMagnitude>1.4f && state==STATE.JUMP_HOLD){
			Debug.Log("snap");
			GameController.instance.softSections[4].GetComponent<BoxCollider2D>().enabled = false;
		}
		
		// Pole return sequence, one step per frame: frames 0 to 7 slide the unhinged pole along
		// its axis, frame 8 flips it 180 degrees, and later frames turn it toward 286 degrees. It
		// does not run during JUMP_HOLD.
		if(state!=STATE.JUMP_HOLD && poleRepositionning){
			// The start angle is captured once and pushed 10 degrees (minus when airborne, plus
			// when running), then converted to radians. The eulerAngles z value is already in 0 to
			// 360, so the while loop seldom changes it.
			if(poleRepositionTimer==0){
				anglePoleSlide = pole.transform.rotation.eulerAngles.z;
				while(anglePoleSlide>360f){ anglePoleSlide -= 360f; }
				if(state!=STATE.RUNNING){ anglePoleSlide -= 10; }
				else { anglePoleSlide += 10; }
				anglePoleSlide *= Mathf.PI/180.0f;
			}
			float angle1 = pole.transform.rotation.eulerAngles.z;
			while(angle1>360f){ angle1 -= 360f; }
			angle1 *= Mathf.PI/180.0f;
			Vector3 offsetPos = transform.position +new Vector3(0.161f, 0.307f, -0.5f) - pole.transform.position;
			if(poleRepositionTimer<8){

				pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().enabled = false;
				// The pole's offset along its axis grows by half a unit per frame: (timer + 2) / 2
				// gives 1 at frame 0 and 4.5 at frame 7.
				pole.transform.position = transform.position +new Vector3(0.161f, 0.307f, -0.5f) - new Vector3(-Mathf.Sin(anglePoleSlide), Mathf.Cos(anglePoleSlide), 0)*(poleRepositionTimer+2)/2;
				Quaternion rotationPole = Quaternion.Euler(new Vector3(0,0,anglePoleSlide*180f/Mathf.PI));
				pole.transform.rotation = rotationPole;
				if(state == STATE.RUNNING){ pole.GetComponent<Rigidbody2D>().angularVelocity = 0;}
				deathBladeScale -= 0.2f;
				if(deathBladeScale<0){deathBladeScale=0;}
			}
			else if(poleRepositionTimer==8){

				// Turns the pole end-for-end and moves it back to the hand position, shifted a
				// third of a unit along its old direction.
				Quaternion rotationPole = Quaternion.Euler(new Vector3(0,0,pole.transform.rotation.eulerAngles.z+180f));
				pole.transform.rotation = rotationPole;
				offsetPos += new Vector3(-Mathf.Sin(angle1), Mathf.Cos(angle1), 0)/3;
				pole.transform.position += offsetPos;
			} else if(poleRepositionTimer>8){
				deathBladeScale+=0.3f;
				if(deathBladeScale>1){deathBladeScale=1f;}
				// minimumAngle wraps the difference into -pi..pi so the pole takes the shorter way
				// round. Example: a pole at 60 degrees gives 4.99 - 1.05 = 3.94, wrapped to -2.34,
				// so it turns clockwise.
				float angleDif = minimumAngle(4.991642f-pole.transform.rotation.eulerAngles.z*Mathf.PI/180.0f);
				if(Mathf.Abs(angleDif)<0.1f){
					Quaternion rotationPole = Quaternion.Euler(new Vector3(0,0,286));
					pole.transform.rotation = rotationPole;
					pole.GetComponent<Rigidbody2D>().angularVelocity = 0;
					hasRepositionned = true;
					deathBladeScale = 1f;
					setPoleCollision(true);
					// While airborne the flag stays set, so the pole is snapped to 286 again each
					// frame until the body is running, and only then is it reattached with
					// reset().
					if(state == STATE.RUNNING){
						poleRepositionning = false;
						reset();
					}
					
				} else {
					// Angular velocity is 20 times the remaining gap in degrees per second, so the
					// swing slows as it nears the target.
					pole.GetComponent<Rigidbody2D>().angularVelocity = angleDif*180/Mathf.PI*20;
				}

				// Position is re-pinned to the hand point each frame, shifted back along the pole
				// by 1/1.3 units, while the pole rotates.
				offsetPos -=  new Vector3(-Mathf.Sin(angle1), Mathf.Cos(angle1), 0)/1.3f;
				pole.transform.position += offsetPos;
			}
			poleRepositionTimer++;
		}

		// Default hand angle is the rigid pole's angle in radians; during JUMP_HOLD it is replaced
		// below by the angle of the first soft segment.
		float angle = pole.transform.rotation.eulerAngles.z*Mathf.PI/180.0f;
		
		//draw the soft pole
		for(int i=0;i<5;i++){
			Vector3 pos1 = GameController.instance.softSections[i].transform.position;
			float angle2;
			// Each of the first four soft sprites points at the next section; subtracting pi/2
			// lines up the sprite's vertical axis with the segment. The last sprite copies its own
			// section's rotation.
			if(i<=3){
			Vector3  pos2 = GameController.instance.softSections[i+1].transform.position;
			angle2 = Mathf.Atan2(pos2.y - pos1.y, pos2.x - pos1.x) -  Mathf.PI/2;
			}else {
				angle2 = GameController.instance.softSections[i].transform.rotation.eulerAngles.z*Mathf.PI/180.0f;
			}
			softGraphics[i].transform.position = pos1;
			Quaternion rotation = Quaternion.Euler(new Vector3(0,0,angle2*180f/Mathf.PI));
			softGraphics[i].transform.rotation = rotation;
			if((state == STATE.JUMP_HOLD && i==0)){
				angle = angle2;
			}
		}
		// The blade's y scale is written every frame, including for characters that never show the
		// blade.
		Vector3 deathBladeScal = deathBlade.transform.localScale;
		deathBladeScal.y = deathBladeScale;
		deathBlade.transform.localScale = deathBladeScal;
		// During a vault hold the blade sits on the tip of the soft pole; otherwise it sits 4.3
		// units along the rigid pole.
		if(GameController.instance.characterSelected==4){
			if(state == STATE.JUMP_HOLD ){
				deathBlade.transform.position = softGraphics[4].transform.position;
				Quaternion bladeRotation = Quaternion.Euler(new Vector3(0,0,softGraphics[4].transform.rotation.eulerAngles.z+90));
				deathBlade.transform.rotation = bladeRotation;
			} else {
				float bladeAngle = pole.transform.rotation.eulerAngles.z*Mathf.PI/180.0f + Mathf.PI/2.0f;
				deathBlade.transform.position = pole.transform.position +new Vector3(Mathf.Cos(bladeAngle)*4.3f, Mathf.Sin(bladeAngle)*4.3f, 0);
				Quaternion bladeRotation = Quaternion.Euler(new Vector3(0,0,pole.transform.rotation.eulerAngles.z+90));
				deathBlade.transform.rotation = bladeRotation;
			}
		}
		// The hands hold the pole at its angle plus 90 degrees; during a hold they move to the
		// first soft section, and otherwise they go back to the body-local grip point.
		Quaternion rotationhand = Quaternion.Euler(new Vector3(0,0,angle*180f/Mathf.PI+90));
		hands.transform.rotation = rotationhand;
		if(state == STATE.JUMP_HOLD){
			hands.transform.position = softGraphics[0].transform.position;
		} else {
			hands.transform.localPosition = new Vector3(0.161f, 0.307f, 0f);
		}
		// Per-character hands: 0 keeps both upright, 1 turns them opposite ways around the pole
		// angle, and 4 mirrors the second hand on x.
		if(GameController.instance.characterSelected==0){
			Quaternion rotationhand1 = Quaternion.Euler(new Vector3(0,0,0));
			hand1.transform.rotation = rotationhand1; hand2.transform.rotation = rotationhand1;
		} else if (GameController.instance.characterSelected==1){
				Quaternion rotationhand1 = Quaternion.Euler(new Vector3(0,0,angle*180f/Mathf.PI+90));
				hand1.transform.rotation = rotationhand1;
				Quaternion rotationhand2 = Quaternion.Euler(new Vector3(0,0,angle*180f/Mathf.PI-90));
				hand2.transform.rotation = rotationhand2;
		} else if(GameController.instance.characterSelected==4){
				Vector3 hand2scale = hand2.transform.localScale;
				hand2scale.x = -1;
				hand2.transform.localScale = hand2scale;
		}
	}

	/// <summary>
	/// Wraps an angle in radians into the range -pi to pi by adding or removing whole turns.
	/// </summary>
	float minimumAngle(float a){
		for(;a<-Mathf.PI;a+=Mathf.PI*2){}
		for(;a>Mathf.PI;a-=Mathf.PI*2){}
		return a;
	}
	
	void FixedUpdate () {

		
		// Once the run has ended the body is held still and nothing else in the step runs.
		if (hasEnded) {
			body.velocity = new Vector2(0,0);
			return;
		}
		
		if (allowNotMovingTimer > 0) {
			allowNotMovingTimer++;
			if (allowNotMovingTimer == 40){
				allowNotMovingTimer = 0;
			}
		}
		
		// The body is grounded if either foot point overlaps the ground layer mask within a
		// 0.1-unit radius.
		grounded =  Physics2D.OverlapCircle(groundCheck1.position, 0.1f, (int) groundCollisionMask);
		if(!grounded){
			grounded =  Physics2D.OverlapCircle(groundCheck2.position, 0.1f, (int) groundCollisionMask);
		}
		
		animationControl();
		
		
		
		// Death for going backward: the x position falls by more than 0.04 in one step after over
		// 20 steps of a vault hold. jumpHoldTimer is reset by run() and fall(), so this applies
		// only during JUMP_HOLD.
		if(allowNotMovingTimer==0){
			float xMovement = (transform.position.x-xPosLast);

			if(xMovement < -0.04f && jumpHoldTimer>20 ){
				die("died from vaulting backward", Character.DEATH_TYPE.GENERIC);
			}
		}
		
		// Updated every step, dead or alive, so the next comparison always measures a single step.
		xPosLast = transform.position.x;
		
		// Death sequence in physics steps: the vocal sound at step 8, and at step 80 either the
		// continue panel (if a paid or video continue is available) or the end screen.
		if(deadTimer>0){
			
			deadTimer++;
			
			if(deadTimer==8){
			
				if(GameController.instance.characterSelected==2){
					
					SoundManager.instance.playSound(SoundManager.instance.flashAudioClip,0.8f, false);
				} else if(GameController.instance.characterSelected==1) {
					int rand = Random.Range(0,2);
					if(rand==0){
						SoundManager.instance.playSound(SoundManager.instance.deathVocalFish1AudioClip,0.8f, false);
					}
					if(rand==1){
						SoundManager.instance.playSound(SoundManager.instance.deathVocalFish2AudioClip,0.8f, false);
					}
				}else if(GameController.instance.characterSelected==5) {
					int rand = Random.Range(0,2);
					if(rand==0){
						SoundManager.instance.playSound(SoundManager.instance.deathVocalKitty1AudioClip,0.8f, false);
					}
					if(rand==1){
						SoundManager.instance.playSound(SoundManager.instance.deathVocalKitty2AudioClip,0.8f, false);
					}
				}else {
					int rand = Random.Range(0,4);
					if(rand==0){
						SoundManager.instance.playSound(SoundManager.instance.deathVocal1AudioClip,0.8f, false);
					}
					if(rand==1){
						SoundManager.instance.playSound(SoundManager.instance.deathVocal2AudioClip,0.8f, false);
					}
					if(rand==2){
						SoundManager.instance.playSound(SoundManager.instance.deathVocal4AudioClip,0.8f, false);
					}
					if(rand==3){
						SoundManager.instance.playSound(SoundManager.instance.deathVocal5AudioClip,0.8f, false);
					}
				}
			}
			if(deadTimer==80){
				if(GameController.instance.continuePanel.paidContinueAvailable() || GameController.instance.continuePanel.videoAdAvailable()){
					GameController.instance.continuePanel.open();
				} else {
						GameController.instance.endScreen.gameObject.SetActive(true);
				}
				// If the platform died on was collapsing, the earthquake loop is cut and its
				// fade-out plays.
				if(GameController.instance.platforms[GameController.instance.platformNumber-1].collapsing){
					GameController.instance.collapsingPlatform = null;
					SoundManager.instance.stopSound(SoundManager.instance.earthQuakeAudioClip);
					SoundManager.instance.playSound(SoundManager.instance.earthQuakeFadeoutAudioClip,.9f, false);
				}
			}
			// While dead the rigid pole stays visible and the soft one hidden, and nothing below
			// runs.
			switchPoleGraphics(true, false);
			return;
		} else {
			// Landing after more than 20 hold steps forces a release, even if the button is still
			// down, and counts as having finished the tutorial.
			if(grounded){
				if(state == STATE.JUMP_HOLD && jumpHoldTimer>20){
					holding = false;
					holdingTimer = 0;
					if(GameController.instance.hasSeenTutorial==0){
						GameController.instance.tutorial.fadeout();
						GameController.instance.hasSeenTutorial = 1;
						PlayerPrefs.SetInt("has seen tutorial", 1);
						PlayerPrefs.Save();
						
					}
				}
			} else {
				hasLeftGround = true;
			}

			// Launch: a fixed (0.6 × speed, 17.5) velocity, which is (1.5, 17.5) at the default
			// speed. If the pole is not already returning, it is unhinged and its return sequence
			// starts.
			if(toJump){ 
				Debug.Log("******************** JUMP  *************************");
				if(poleRepositionning==true){
					body.velocity = new Vector2 (speed*1.2f/2, 17.5f);

				} else {
					pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().enabled = false;
					body.velocity = new Vector2 (speed*1.2f/2, 17.5f);
					poleRepositionning = true;
					poleRepositionTimer = 0;
				}
				fall();
				hasLeftGround = false;
				hasRepositionned = true;
				holding = false;
				toJump = false;
				// jumpPadTimer = 1 stops the JUMP_RELEASE caps below from cutting this launch down
				// to 9 upward.
				jumpPadTimer = 1;
				fallingTimer = 0;
			} else if(holding){
				// A hold starts a vault only if the pole is back at rest, the body has run more
				// than 7 steps, and the button has been down for under 20 Update frames, so a long
				// hold carried over from the last landing does not vault again. Landing while
				// still holding goes straight back to running.
				if(hasRepositionned && state==STATE.RUNNING && runningTimer>7 && holdingTimer<20){
					resetSoftPole();
					jump();
					hasLeftGround = false;
					hasRepositionned = false;
				}
				else if(grounded && hasLeftGround && state != STATE.JUMP_HOLD){
					run();
					hasLeftGround = false;
					
				}
			} else {
				// Releasing the button on the ground starts the pole return if a vault has not yet
				// been followed by one.
				if(grounded){
						run();
						hasLeftGround = false;
					if(hasRepositionned==false && poleRepositionning==false){
						
						poleRepositionning = true;
						poleRepositionTimer = 0;
					}
				} else if(state == STATE.JUMP_HOLD && jumpHoldTimer>13) {
					// Releasing in the air after more than 13 hold steps ends the vault; releases
					// before that keep the hold state.
					fall();
					poleRepositionning = true;
					poleRepositionTimer = 0;
				}
			}
			
			// Horizontal speed is forced to speed every running step; vertical speed is left to
			// physics.
			if(state == STATE.RUNNING){
				body.velocity = new Vector2(speed, body.velocity.y);
				if(poleRepositionning==false){
					restingAngle = 286f;

					// Pole bob: (runningTimer + 8) % 12 times pi/6 gives one cosine cycle every 12
					// steps. Example: runningTimer 4 gives 12 % 12 = 0, cos 0 = 1, so the angle is
					// 287 degrees.
					float runAngle = (runningTimer+8)%12; 
					runAngle *=Mathf.PI/6;
					restingAngle = 286f + Mathf.Cos(runAngle) *1f;
					Quaternion rotation = Quaternion.Euler(new Vector3(0,0,restingAngle));
					pole.transform.rotation = rotation;
				}
				runningTimer++;
				jumpPadTimer = 0;
				
			}	
			if(state == STATE.JUMP_HOLD){
				// Hinge motor during the hold: at step 0 it turns at 265 with torque 1000, from
				// step 14 at 145 with torque 205, and from step 30 the motor is off. The order of
				// the branches means step 14 takes the second setting.
				if(jumpHoldTimer==0){
					JointMotor2D motorWrenching = pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().motor;
					motorWrenching.motorSpeed = 265f;
					motorWrenching.maxMotorTorque = 1000; 
					pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().motor = motorWrenching;
					pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().useMotor = true;
				} else if(jumpHoldTimer>=30){
					pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().useMotor = false;
				
				}else if(jumpHoldTimer==14){
					JointMotor2D motorWrenching = pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().motor;
					motorWrenching.motorSpeed = 145f;
					motorWrenching.maxMotorTorque = 205; 
					pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().motor = motorWrenching;
					pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().useMotor = true;
				}
				// Random.Range(0, 8) gives 0 to 7, so a vault vocal plays in 2 of 8 vaults.
				if(jumpHoldTimer==19){
					int rand = Random.Range(0,8);
					if(rand==0){
						SoundManager.instance.playSound(SoundManager.instance.vaultVocal1AudioClip,0.8f, false);
					}
					if(rand==1){
						SoundManager.instance.playSound(SoundManager.instance.vaultVocal2AudioClip,0.7f, false);
					}
					
				}

				// In the first 15 hold steps the pole also gets a constant downward push of 20.
				if(jumpHoldTimer<15){
					pole.GetComponent<Rigidbody2D>().AddForce(new Vector2(0,-20));
				}
				jumpHoldTimer++;
				
			}
			
			// After a normal release, speed is capped at 8 horizontal and 9 upward; a toJump
			// launch is exempt while jumpPadTimer is nonzero.
			if(state == STATE.JUMP_RELEASE && jumpPadTimer==0){
				if(body.velocity.x > 8){
					body.velocity = new Vector2(8,body.velocity.y);
				}
				if(body.velocity.y > 9){
					body.velocity = new Vector2(body.velocity.x, 9);
				}
			}
			
			
			
			
			// The soft pole is drawn from hold step 2 onward; at every other time the rigid pole
			// sprite is shown.
			if(state == STATE.JUMP_HOLD && jumpHoldTimer>1){
				switchPoleGraphics(false, true);
			} else {
				switchPoleGraphics(true, false);
			}
			// Second stage of restart(): pause on the first physics step after it, then hand over
			// to Update's blink countdown.
			if(restartingTimer==1){
				GameController.instance.pauseGame();
				restartingTimer = 2;
				dust1.SetActive(true); dust2.SetActive(true);
			}
		}
		
	}
	
	/// <summary>
	/// Advances the sprite animations one frame per physics step. The same dustFrame counter serves
	/// both dust puffs, and only one plays at a time, with dust1 taking priority.
	/// </summary>
	void animationControl(){

		// Each dust puff shows 12 frames; starting a puff sets dustFrame back to 0 in the running
		// branch below.
		if(dust1.activeInHierarchy){
			dust1Sr.sprite = dust1Sprites[dustFrame];
			dustFrame++;
			if(dustFrame==12){
				dust1.SetActive(false);
			}
		} else if(dust2.activeInHierarchy){
			
			dust2Sr.sprite = dust2Sprites[dustFrame];
			dustFrame++;
			if(dustFrame==12){
				dust2.SetActive(false);
			}
		}
		// The pole puff shows sprites 1 to 12 and is hidden at step 14; the timer stays above 0,
		// so startPolePuff will not start another until running sets it to 0.
		if(polePuffTimer>0){
			if(polePuffTimer<=12){
				polePuffSr.sprite = polePuffSprites[polePuffTimer-1];
			}
			polePuffTimer++;
			if(polePuffTimer == 14){
				polePuff.SetActive(false);
			}
		}

		// Character 2 plays 15 hurt frames and then hides its sprite. The others play a 12-frame
		// impact, then pick a hurt sprite: indices 3 and 4 for TRIPPING, 2 for FALLING, and 0 or 1
		// for the rest. The second index of each pair is used once the body has settled.
		if(deadTimer>0){

			if(GameController.instance.characterSelected==2){
				if(deadTimer<=15){
				sr.sprite = hurtSprites[deadTimer-1];
				} else {
					sr.enabled = false;
				}
				impact.SetActive(false);
			} else {
				if(impactTimer>0){
					int frame = impactTimer-1;
					if(frame<12){
						impactSr.sprite = impactSprites[frame];
						impactTimer++;
					} else {
						impact.SetActive(false);
					}
				}
			 
			// deadDontMove keeps the settled sprite: once set, nothing below changes the sprite.
			if(!deadDontMove){
			 	if(deathType == DEATH_TYPE.TRIPPING){
			 		if(deadTimer>10 && grounded){
			 			sr.sprite = hurtSprites[4];
			 			deadDontMove = true;
			 			body.velocity = new Vector2(0,0);
			 		} else {
			 			sr.sprite = hurtSprites[3];
			 		}
			 	}else if(deathType == DEATH_TYPE.FALLING){
			 		sr.sprite = hurtSprites[2];
			 	}else {
					if(deadTimer>10 && body.velocity.magnitude<.5){
						sr.sprite = hurtSprites[1];
						deadDontMove = true;
					} else {
						sr.sprite = hurtSprites[0];
					}
				}
				}
			}
			hands.SetActive(false);
		} else if(state == STATE.RUNNING){
			polePuffTimer = 0;
			// The run cycle is 24 frames long. Dust1 starts at frame 0 and dust2 at frame 12, so
			// there is a puff every 12 steps.
			int frame = (runningTimer-1)%24;
			sr.sprite = runSprites[frame];
			fallingTimer = 0;
			if(frame==0){
				dust1.SetActive(true);
				dust2.SetActive(false);
				if(GameController.instance.platformNumber>0){
					float height = GameController.instance.platforms[GameController.instance.platformNumber-1].go.transform.position.y;
				// The dust sits at the current platform's height, unless that differs from the
				// body's y by more than 1, in which case it sits 0.2 above the body.
				if(Mathf.Abs(height - transform.position.y)>1.0f){
						height = transform.position.y+0.2f;
					}
				dust1.transform.position = new Vector3(transform.position.x-0.2f, height, transform.position.z);}
				dustFrame = 0;
			} else if(frame==12){
				dust1.SetActive(false);
				dust2.SetActive(true);
				if(GameController.instance.platformNumber>0){
					float height = GameController.instance.platforms[GameController.instance.platformNumber-1].go.transform.position.y;
				if(Mathf.Abs(height - transform.position.y)>1.0f){
						height = transform.position.y+0.2f;
					}
				dust2.transform.position = new Vector3(transform.position.x-0.2f, height, transform.position.z);}
				dustFrame = 0;
			}
		} else {

			// Rising uses the jump sprite after 5 hold steps or after a release, and otherwise run
			// frame 7. Falling steps through the fall sprites and stays on the last one.
			if(body.velocity.y>0){
				if((state == STATE.JUMP_HOLD && jumpHoldTimer>5) || state==STATE.JUMP_RELEASE){
					sr.sprite = jumpSprites[0];
				} else {
					sr.sprite = runSprites[7];
				}
				
			} else {
				sr.sprite = fallSprites[fallingTimer];
				if(fallingTimer<fallSprites.Length-1){
					fallingTimer++;
				}
			}
		}
	}
	
	/// <summary>
	/// The first flag shows the rigid pole sprite and the second shows the five soft-section
	/// sprites; callers pass opposite values so only one pole is visible.
	/// </summary>
	void switchPoleGraphics(bool physics, bool graphics){
		pole.GetComponent<SpriteRenderer>().enabled = physics;
		for(int i=0;i<5;i++){
			softGraphics[i].GetComponent<SpriteRenderer>().enabled = graphics;
		}
		poleGraphics = graphics;
	}
	
	/// <summary>
	/// Lines the five soft sections up on the rigid pole (its origin, then mark1 to mark4) at 286
	/// degrees with no motion, so a vault starts from a straight pole.
	/// </summary>
	void resetSoftPole(){
		for(int i=0;i<5;i++){
			Quaternion rotation = Quaternion.Euler(new Vector3(0,0,286));
			GameController.instance.softSections[i].transform.rotation = rotation;
			GameController.instance.softSections[i].GetComponent<Rigidbody2D>().velocity = new Vector3(0,0,0);
			GameController.instance.softSections[i].GetComponent<Rigidbody2D>().angularVelocity = 0;
		}
		GameController.instance.softSections[0].transform.position = pole.transform.position;
		GameController.instance.softSections[1].transform.position = pole.GetComponent<Pole>().mark1.position;
		GameController.instance.softSections[2].transform.position = pole.GetComponent<Pole>().mark2.position;
		GameController.instance.softSections[3].transform.position = pole.GetComponent<Pole>().mark3.position;
		GameController.instance.softSections[4].transform.position = pole.GetComponent<Pole>().mark4.position;
	}
	
	/// <summary>
	/// Turns the rigid pole's box collider on or off.
	/// </summary>
	public void setPoleCollision(bool c){
		pole.GetComponent<BoxCollider2D>().enabled = c;
		
	}
	
	/// <summary>
	/// Switches to running. Effects, sounds and achievement checks happen only on a real
	/// transition; a run() while already running just clears the jump timers. The landing sound is
	/// muted during the respawn countdown, and an extra vocal plays one time in 7.
	/// </summary>
	void run(){
		if(state!=STATE.RUNNING){
			
			runningTimer = 0;
			GameController.instance.screenShake(0f, 0.09f);
			if(restartingTimer==0){
				SoundManager.instance.playSound(SoundManager.instance.bodyGroundAudioClip, 0.8f, false);
				int rand = Random.Range(0,7);
				if(rand==0){
					SoundManager.instance.playSound(SoundManager.instance.deathVocal3AudioClip, 0.7f, false);
				}
			}

			// Achievement rule: a flag raised by touching a length-1 platform is reported only
			// once the body is running on a platform longer than 1.
			if(logAchievementIsOn && GameController.instance.platforms[GameController.instance.platformNumber-1].length>1){

				Achievements.report(Achievements.ACHIEVEMENTS.VAULT_LAND_ON_A_LOG);

				logAchievementIsOn = false;
			}
			if(smallLogAchievementIsOn && GameController.instance.platforms[GameController.instance.platformNumber-1].length>1){
				Achievements.report(Achievements.ACHIEVEMENTS.VAULT_LAND_ON_SMALL_LOG );
				smallLogAchievementIsOn = false;
			}
			// Landing on a platform not marked toCollapse ends the collapse chain; the achievement
			// is reported only if the chain reached exactly two platforms.
			if(quakeAchievementIsOn && !GameController.instance.platforms[GameController.instance.platformNumber-1].toCollapse){
				if(quakeAchievementTotalPlatforms==2 ){
					Achievements.report(Achievements.ACHIEVEMENTS.VAULT_JUMP_ON_COLLAPSING_PLATFORM);
				}
				quakeAchievementIsOn = false;
				quakeAchievementPlatformNumber = 0;
				quakeAchievementTotalPlatforms = 0;
			}
			// Counts a collapsing platform only if its index is higher than the last one counted,
			// so landing again on the same platform does not count twice.
			if(GameController.instance.platforms[GameController.instance.platformNumber-1].toCollapse && GameController.instance.platformNumber-1>quakeAchievementPlatformNumber){
				quakeAchievementIsOn = true;
				quakeAchievementPlatformNumber = GameController.instance.platformNumber-1;
				quakeAchievementTotalPlatforms++;
			}
		}
		state = STATE.RUNNING;
		jumpHoldTimer = 0;
		jumpReleaseTimer = 0;
		// Restores the soft tip collider that Update turns off when the tip stretches too far.
		GameController.instance.softSections[4].GetComponent<BoxCollider2D>().enabled = true;
	}
	/// <summary>
	/// Enters release; jumpReleaseTimer is kept if already releasing, and the hold and run counters
	/// are cleared.
	/// </summary>
	void fall(){
		if(state!=STATE.JUMP_RELEASE){
		 jumpReleaseTimer = 0;
		}
		state = STATE.JUMP_RELEASE;
		jumpHoldTimer = 0;
		runningTimer = 0;
	}
	/// <summary>
	/// Enters the vault hold; the hold counter is reset and the whoosh plays only when coming from
	/// another state.
	/// </summary>
	void jump(){
		
		if(state!=STATE.JUMP_HOLD){
			jumpHoldTimer = 0;
			SoundManager.instance.playSound(SoundManager.instance.dopplerAudioClip,0.9f, false);
		}
		state = STATE.JUMP_HOLD;
		runningTimer = 0;
		jumpReleaseTimer = 0;
	}

	/// <summary>
	/// Only one puff at a time. The screen shakes only while alive, and the hit sound plays only
	/// while the pole is still hinged to the body.
	/// </summary>
	public void startPolePuff(Vector3 point){
		if(polePuffTimer == 0){
			polePuffTimer = 1;
			polePuff.SetActive(true);
			polePuff.transform.position = new Vector3(point.x,point.y,pole.transform.position.z+1);
			if(deadTimer == 0){
				GameController.instance.screenShake(0.0f, 0.065f);
			}
			if(pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().enabled){
				SoundManager.instance.playSound(SoundManager.instance.poleHitAudioClip,0.9f,false);
			}
		}
	}

	/// <summary>
	/// Puts the pole back at rest: stopped, at 286 degrees, at a fixed offset from the body. A
	/// zero-speed motor with torque 10000 holds the angle. Pass false to leave the hinge off.
	/// </summary>
	public void reset(bool reattach=true){
		pole.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
		pole.GetComponent<Rigidbody2D>().angularVelocity = 0;
		pole.transform.position = transform.position+ new Vector3(-0.357f, -0.307f, -0.5f);
		
		Quaternion rotation = Quaternion.Euler(new Vector3(0,0,286));
		pole.transform.rotation = rotation;
			
		JointMotor2D motorWrenching = pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().motor;
		motorWrenching.motorSpeed = 0f;
		motorWrenching.maxMotorTorque = 10000; 
		pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().motor = motorWrenching;
		pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().useMotor = true;
		setPoleCollision(true);
		
		if(reattach){
			pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().enabled = true;
		}
		body.velocity = new Vector2(speed, body.velocity.y);
	}
	
	/// <summary>
	/// Does nothing while the pause menu is open. Only the first call while alive acts, because it
	/// sets deadTimer to 1 and restart() is the only place here that sets it back to 0.
	/// </summary>
	public void die(string msg ="", DEATH_TYPE type=DEATH_TYPE.GENERIC){
		if(GameController.instance.pauseMenu.gameObject.activeInHierarchy){
			return;
		}
		if(deadTimer == 0){
			polePuffTimer = 0;
			poleRepositionning = false;
		Debug.Log(msg);
		deadTimer =1;
		deathType = type;
		// The pole is unparented and unhinged so it falls on its own; the death type then sets how
		// the body and pole fly.
		pole.transform.parent = null;
		pole.GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().enabled = false;
		setPoleCollision(true);
		if(type == DEATH_TYPE.TRIPPING){
			body.velocity = new Vector2(5.2f,6);
			pole.GetComponent<Rigidbody2D>().velocity = new Vector2(pole.GetComponent<Rigidbody2D>().velocity.x, 11);
			pole.GetComponent<Rigidbody2D>().angularVelocity *=3;	
		}
		if(type == DEATH_TYPE.FALLING){
			body.fixedAngle = false;
			pole.GetComponent<Rigidbody2D>().velocity = new Vector2(pole.GetComponent<Rigidbody2D>().velocity.x, Random.Range(  6f , 12f  ));
			pole.GetComponent<Rigidbody2D>().angularVelocity *=-8.5f;
			pole.GetComponent<Rigidbody2D>().angularVelocity = 40f;
		}
		if(type == DEATH_TYPE.RED_BALL){

			pole.GetComponent<Rigidbody2D>().velocity = new Vector2(pole.GetComponent<Rigidbody2D>().velocity.x, Random.Range(  6f , 12f  ));
			pole.GetComponent<Rigidbody2D>().angularVelocity = Random.Range(-300f, 300f);
		}
		if(type == DEATH_TYPE.GENERIC){
			body.velocity = new Vector2(Random.Range(-2f, -2f),0);
			pole.GetComponent<Rigidbody2D>().angularVelocity *=3;
		}
		// Debris per character: index 0 drops its headband except for STILL deaths, and index 1
		// has no debris.
		if(GameController.instance.characterSelected==0 && type!=DEATH_TYPE.STILL){
			createDebrisForRedNose();
		}
		
		if(GameController.instance.characterSelected==2){
			createDebrisForBot();
		}
		if(GameController.instance.characterSelected==3){
			createDebrisForBriefcase();
		}
		if(GameController.instance.characterSelected==4){
			createDebrisForReaper();
		}
		if(GameController.instance.characterSelected==5){
			createDebrisForCat();
		}
		dust1.SetActive(false); dust2.SetActive(false);
		Debug.Log(deathType);
		// Every death type except STILL plays the impact burst, a strong screen shake and one of
		// three hit sounds.
		if(type == DEATH_TYPE.FALLING || type == DEATH_TYPE.TRIPPING || type == DEATH_TYPE.RED_BALL || type == DEATH_TYPE.GENERIC){
			impact.SetActive(true);
	 		impact.transform.position = new Vector3(transform.position.x, transform.position.y+0.4f, impact.transform.position.z);
			impactTimer = 1;
			GameController.instance.screenShake(0.35f, 0.35f);
			int rand = Random.Range(0,3);
			if(rand ==0){
				SoundManager.instance.playSound(SoundManager.instance.bodyHit1AudioClip,0.8f, false);
			}
			if(rand==1){
				SoundManager.instance.playSound(SoundManager.instance.bodyHit2AudioClip,0.8f, false);
			}
			if(rand==2){
				SoundManager.instance.playSound(SoundManager.instance.bodyHit3AudioClip,0.8f, false);
			}
		}
		SoundManager.instance.fadeOutMusic();
		
		}
	}
	
	/// <summary>
	/// A hoop counts as passed if the body is still to its left when the trigger is entered;
	/// otherwise it counts as a miss.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other){
		if(other.tag == "hoop"){
			GameObject hoop = other.gameObject;
			if(transform.position.x<hoop.transform.position.x){
				hoop.GetComponent<Hoop>().goThrough();
			} else {
				hoop.GetComponent<Hoop>().miss();
			}
		
		}
		if(other.tag == "coin"){
			GameObject coin = other.gameObject;
			coin.GetComponent<Coin>().pickup();
			
		}
	}
	/// <summary>
	/// For a RED_BALL death, after more than 4 dead steps the body settles upright and stops on the
	/// first platform contact while grounded.
	/// </summary>
	void OnCollisionStay2D(Collision2D col){
		GameObject other = col.gameObject;
		if(other.tag =="platform"){
		if(deadTimer>4 && deathType == DEATH_TYPE.RED_BALL && grounded){
			sr.sprite = hurtSprites[1];
			Quaternion rotation = Quaternion.Euler(new Vector3(0,0,0));
			transform.rotation = rotation;
			body.fixedAngle = true;
			deadDontMove = true;
			body.velocity = new Vector2(0,0);
		}
			return;
		}

	}
	/// <summary>
	/// Handles mines and platforms on contact. Touching the current platform starts its collapse
	/// and may arm a log achievement. Hitting the next platform while alive kills the body if it is
	/// more than 0.18 below that platform's origin, and otherwise snaps the body on top.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col){
		GameObject other = col.gameObject;
		if(other.tag=="mine"){
			other.GetComponent<Mine>().contact();
		}
		if(other.tag =="platform"){
			
			// The thud plays only for a body still flying after death, not during the respawn
			// countdown.
			if(deadTimer>0 && restartingTimer==0 && !deadDontMove){
				SoundManager.instance.playSound(SoundManager.instance.bodyGroundAudioClip, 0.8f, false);
			}

			// Skipped while platformNumber is 1 or less, so the first platform never collapses and
			// the platforms[platformNumber] lookup below does not run then.
			if(GameController.instance.platformNumber-1 > 0){
				if(other == GameController.instance.platforms[GameController.instance.platformNumber-1].go && !GameController.instance.platforms[GameController.instance.platformNumber-1].collapsing){

					GameController.instance.platforms[GameController.instance.platformNumber-1].setCollapsing(true);
				}
				if(GameController.instance.platforms[GameController.instance.platformNumber-1].length==1){
					if(GameController.instance.platforms[GameController.instance.platformNumber-1].isTinyLog){
						smallLogAchievementIsOn = true;
					} else {
						logAchievementIsOn = true;
					}
				}
				
				if(deadTimer == 0 && other == GameController.instance.platforms[GameController.instance.platformNumber].go){
					if(transform.position.y+0.18f < other.transform.position.y){
						GameController.instance.character.die("NEW DEATH: bump against side of platform", DEATH_TYPE.GENERIC);
					} else {
					    // Corner snap: the body is placed 0.45 above the platform origin, the same
					    // height restart() uses, and given running speed again.
					    transform.position = new Vector3(other.transform.position.x, other.transform.position.y + 0.45f, transform.position.z);
					    body.velocity = new Vector2(speed, body.velocity.y);
						Debug.Log("corner reposition");
					}
				}
			}
			
		}
	}
}

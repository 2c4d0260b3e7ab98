// The three scenes, built in code as the editor laid them out: 0 the studio intro (with the objects
// that live on), 1 "title_screen", 2 "game".
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// These layer numbers go on the item prefabs, the runner and every pole piece. As bits they
	/// are 256, 512 and 1024, and none of them is in the runner's ground mask of 1.
	/// </summary>
	const int ITEMS_LAYER = 8;
	const int PLAYER_LAYER = 9;
	const int POLE_LAYER = 10;

	/// <summary>
	/// The names matter elsewhere: TransitionController loads "game" by name, and Host.Status tests
	/// for "game" and "title_screen". Renaming one here breaks those checks.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene(0, "intro", BuildIntro);
		Engine.RegisterScene(1, "title_screen", BuildTitle);
		Engine.RegisterScene(2, "game", BuildGame);
	}

	// ---- helpers ----

	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		// The parent is set before the position, so x, y and z are taken relative to the parent,
		// or to the world when there is none. For example, a child at local z 1 under the camera
		// at z -10 ends at world z -9.
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Spr(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = Obj(name, parent, x, y, z);
		go.AddComponent<SpriteRenderer>().sprite = Blank(name);
		return go;
	}

	static Sprite Blank(string name)
	{
		// A 16 by 16 texture at 16 pixels per unit makes a 1 by 1 unit sprite. The centred pivot
		// (0.5, 0.5) puts its bounds centre on the object's origin.
		Sprite s = UnityEngine.Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 16);
		s.name = name;
		return s;
	}

	/// <summary>
	/// Names are numbered from 0: Sprites("coin", 12) gives coin0 to coin11, and a count of 0 gives
	/// an empty array.
	/// </summary>
	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
		{
			sprites[i] = Blank(name + i);
		}
		return sprites;
	}

	/// <summary>
	/// The offset moves the box away from the object's origin. A box of width w offset by w/2
	/// therefore starts at the origin and reaches right, as the stump and jump pad use it.
	/// </summary>
	static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false, float ox = 0, float oy = 0)
	{
		BoxCollider2D bc = go.AddComponent<BoxCollider2D>();
		bc.size = new Vector2(w, h);
		bc.offset = new Vector2(ox, oy);
		bc.isTrigger = trigger;
		return bc;
	}

	static SimpleButton Button(string name, GameObject parent, float x, float y)
	{
		GameObject go = Spr(name, parent, x, y, -1);
		// SimpleButton tests the pointer against this Collider2D and never fires without one. The
		// sprite already on the object becomes the up state.
		Box(go, 1.2f, 1.2f);
		SimpleButton b = go.AddComponent<SimpleButton>();
		b.spriteUp = go.GetComponent<SpriteRenderer>().sprite;
		b.spriteDown = Blank(name + "Down");
		return b;
	}

	static TextComponent Text(string name, GameObject parent, float x, float y, TextComponent.ALIGN align, GameObject digitPrefab)
	{
		GameObject go = Spr(name, parent, x, y, -1);
		TextComponent t = go.AddComponent<TextComponent>();
		// Each text gets its own ten digit sprites, number0 to number9. The digit prefab passed in
		// is shared by every text of the game scene.
		t.numberSprites = Sprites("number", 10);
		t.digitPrefab = digitPrefab;
		t.labelSize = 0.6f;
		t.number1Size = 0.4f;
		t.align = align;
		return t;
	}

	static Camera MainCamera(float y = 0)
	{
		GameObject go = Obj("Main Camera", null, 0, y, -10);
		// The tag lets Camera.main find this camera, and screen points are mapped through its
		// orthographicSize. The value 6.666666 is half the visible height, so the screen shows
		// about 13.33 units top to bottom.
		go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = 6.666666f;
		return cam;
	}

	// prefabs are assets, out of the scene: Instantiate makes live copies
	static GameObject PrefabHolder()
	{
		return Engine.MakePrefab(Obj("prefabs"));
	}

	static GameObject Body(GameObject go)
	{
		go.AddComponent<Rigidbody2D>();
		return go;
	}

	// ---- scene 0: studio intro and the objects that live on ----

	static void BuildIntro()
	{
		MainCamera();
		GameObject intro = Spr("RalnozoIntro");
		intro.AddComponent<RalnozoIntro>();

		Obj("SoundManager").AddComponent<SoundManager>();
		Obj("AdsManager").AddComponent<AdsManager>();
		Obj("GlobalSettings").AddComponent<GlobalSettings>().characterSprites = Sprites("character", 42);
		Obj("CrossPromotion").AddComponent<CrossPromotion>();
		// the plugin's and the ad network's listeners live on too
		Object.DontDestroyOnLoad(Obj("InAppPurchaseListener").AddComponent<InAppPurchaseListener>().gameObject);
		Object.DontDestroyOnLoad(Obj("IcentivizedAdListener").AddComponent<IcentivizedAdListener>().gameObject);
	}

	// ---- scene 1: title screen ----

	static void BuildTitle()
	{
		Camera cam = MainCamera();
		GameObject camGo = cam.gameObject;
		Spr("titleBackground", null, 0, 0, 5);

		TitleScreen title = Obj("TitleScreen").AddComponent<TitleScreen>();
		title.pressStartButton = Button("pressStartButton", null, 0, -3);
		title.cogButton = Button("cogButton", null, 9, 5.8f);
		// The fade sprite is a camera child at local z 1, which is world z -9. That puts it nearer
		// the camera than anything else in the scene, the nearest other piece being the close
		// button at -7.
		title.transition = Spr("transition", camGo, 0, 0, 1).AddComponent<TransitionController>();

		GameObject popup = Spr("popup", null, 0, 0, -5);
		// The popup and its three parts start hidden by disabling their renderers, not their
		// objects. They stay active, and Host.Status tests the popup's renderer.
		popup.GetComponent<SpriteRenderer>().enabled = false;
		PopupController pc = popup.AddComponent<PopupController>();
		pc.overlay = Spr("overlay", null, 0, 0, -4);
		pc.frame = Spr("frame", null, 0, 0, -6);
		pc.closeButton = Spr("closeButton", null, 4, 3, -7);
		Box(pc.closeButton, 1, 1);
		foreach (GameObject go in new GameObject[] { pc.overlay, pc.frame, pc.closeButton })
		{
			go.GetComponent<SpriteRenderer>().enabled = false;
		}
		pc.closeButtonStates = Sprites("closeButton", 2);
		pc.titleScreen = title;
	}

	// ---- scene 2: the game ----

	static void BuildGame()
	{
		Camera cam = MainCamera();
		GameObject camGo = cam.gameObject;
		GameObject prefabs = PrefabHolder();
		// This digit template is passed to every text built in this scene.
		GameObject digit = Spr("digit", prefabs);

		GameController gc = Obj("GameController").AddComponent<GameController>();
		gc.platformMaterial = new PhysicsMaterial2D();
		gc.tilePref = Spr("tile", prefabs);
		gc.tileSprites = Sprites("tile", 31);
		gc.tileSidePref = new GameObject[12];
		for (int i = 0; i < 12; i++)
		{
			gc.tileSidePref[i] = Spr("tileSide" + i, prefabs);
		}
		gc.smallTilePref = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// a stump stands alone: its own ground collider
			GameObject stump = Spr("stump" + i, prefabs);
			stump.tag = "platform";
			// The box's top edge sits on the stump's origin and the box hangs down. For i = 0 it
			// is 15 tall with offset -7.5, spanning y -15 to 0; for i = 3 it is 12 tall, spanning
			// -12 to 0. The x offset of 0.75 with width 1.5 spans x 0 to 1.5.
			Box(stump, 1.5f, 15 - i, false, 0.75f, -(15 - i) / 2f);
			gc.smallTilePref[i] = stump;
		}
		gc.frontTreePref = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			gc.frontTreePref[i] = Spr("tree" + i, prefabs);
		}
		gc.puffPref = Spr("puff", prefabs);
		gc.puffSprites = Sprites("puff", 19);
		gc.rockBitPref = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Rock bits and character debris each get a Rigidbody2D, unlike the other prefabs.
			gc.rockBitPref[i] = Body(Spr("rockBit" + i, prefabs));
		}
		gc.characterDebrisPref = Body(Spr("characterDebris", prefabs));
		gc.coinPref = MakeCoin(prefabs);
		gc.hoopPref = MakeHoop(prefabs);
		gc.minePref = MakeMine(prefabs);
		gc.jumpPadPref = MakeJumpPad(prefabs);

		// the runner, its pole and the soft pole
		gc.softPole = Obj("softPole");
		gc.softSections = new GameObject[5];
		// Builds five pole sections, each a body on the pole layer with a 0.1 unit box, all under
		// one softPole parent. The runner's softGraphics are built to the same count of five.
		for (int i = 0; i < 5; i++)
		{
			GameObject section = Body(Obj("softSection" + i, gc.softPole));
			section.layer = POLE_LAYER;
			Box(section, 0.1f, 0.1f);
			gc.softSections[i] = section;
		}
		gc.character = MakeCharacter(gc);

		// what the camera carries
		TextComponent score = Text("scoreText", camGo, 0, 5, TextComponent.ALIGN.CENTER, digit);
		// scoreText and score refer to the same TextComponent.
		gc.scoreText = score;
		gc.score = score;
		gc.coinBg = Spr("coinBg", camGo, -9, 6, 1);
		gc.coinText = Text("coinText", gc.coinBg, 1, 0, TextComponent.ALIGN.LEFT, digit);
		gc.cog = Button("cog", camGo, 9, 5.8f);
		// The character name label is a plain root object. Host.Status prints its text while the
		// end screen is in character mode.
		gc.guiCharacterName = Obj("characterName").AddComponent<GUIText>();
		gc.transition = Spr("transition", camGo, 0, 0, 1).AddComponent<TransitionController>();
		gc.countdown = Spr("countdown", camGo, 0, 1, 2);
		gc.countdown.SetActive(false);
		gc.countdownSprites = Sprites("countdown", 3);
		gc.tutorial = Spr("tutorial", camGo, 0, -2, 3).AddComponent<Tutorial>();
		gc.tutorial.sprites = Sprites("tutorial", 47);

		PauseMenu pause = Obj("pauseMenu", camGo, 0, 0, 4).AddComponent<PauseMenu>();
		pause.playButton = Button("resumeButton", pause.gameObject, 0, 1.5f);
		pause.restartButton = Button("restartButton", pause.gameObject, -2.5f, -1.5f);
		pause.exitButton = Button("exitButton", pause.gameObject, 2.5f, -1.5f);
		gc.pauseMenu = pause;

		ContinuePanel cont = Obj("continuePanel", camGo, 0, 0, 4).AddComponent<ContinuePanel>();
		GameObject cp = cont.gameObject;
		cont.exitButton = Button("continueExitButton", cp, 4, 3);
		cont.payButton = Button("payButton", cp, -2.5f, -1.5f);
		// The disabled pay button and the ad-unavailable sprite take the positions of the pay and
		// watch-ad buttons, (-2.5, -1.5) and (2.5, -1.5), and both start inactive.
		cont.payDisabledButton = Spr("payDisabledButton", cp, -2.5f, -1.5f);
		cont.payDisabledButton.SetActive(false);
		cont.watchAdButton = Button("watchAdButton", cp, 2.5f, -1.5f);
		cont.adUnavailableButton = Spr("adUnavailableButton", cp, 2.5f, -1.5f);
		cont.adUnavailableButton.SetActive(false);
		cont.costText = Text("costText", cp, -2.5f, 0, TextComponent.ALIGN.CENTER, digit);
		gc.continuePanel = cont;

		StoreMenu store = Obj("storeMenu", camGo, 0, 0, 3).AddComponent<StoreMenu>();
		store.packButtons = new SimpleButton[3];
		store.priceTexts = new TextComponent[3];
		// StoreMenu.Update indexes packButtons[i] and priceTexts[i] for each of its three product
		// ids, so both arrays need three entries. For i = 0, 1 and 2 they are placed at x -4, 0
		// and 4.
		for (int i = 0; i < 3; i++)
		{
			store.packButtons[i] = Button("pack" + (i + 1) + "Button", store.gameObject, -4 + 4 * i, 0.5f);
			store.priceTexts[i] = Text("pack" + (i + 1) + "Price", store.gameObject, -4 + 4 * i, -1.5f, TextComponent.ALIGN.CENTER, digit);
		}
		store.gameObject.SetActive(false);
		gc.storeMenu = store;

		gc.endScreen = MakeEndScreen(camGo, digit);
	}

	static GameObject MakeCoin(GameObject prefabs)
	{
		GameObject coin = Spr("coin", prefabs);
		coin.tag = "coin";
		coin.layer = ITEMS_LAYER;
		Box(coin, 1, 1, true);
		Coin c = coin.AddComponent<Coin>();
		c.sprites = Sprites("coin", 12);
		c.getSprites = Sprites("coinGet", 12);
		return coin;
	}

	static GameObject MakeHoop(GameObject prefabs)
	{
		GameObject hoop = Spr("hoop", prefabs);
		hoop.tag = "hoop";
		hoop.layer = ITEMS_LAYER;
		// the gate reaches from the ring down to the ground under it
		Box(hoop, 0.5f, 2, true, 0, -0.9f);
		Hoop h = hoop.AddComponent<Hoop>();
		h.rotationSprites = Sprites("hoopRotation", 18);
		h.behindGoThroughSprites = Sprites("hoopBehind", 10);
		h.frontGoThroughSprites = Sprites("hoopFront", 10);
		h.bonusSprites = Sprites("hoopBonus", 24);
		h.legTop = Spr("legTop", hoop, 0, -0.6f);
		h.legMiddle = Spr("legMiddle", hoop, 0, -1);
		h.legBottom = Spr("legBottom", hoop, 0, -1.6f);
		h.front = Spr("front", hoop, 0, 0, -1);
		h.bonus = Spr("bonus", hoop, 0, 1, -2);
		return hoop;
	}

	static GameObject MakeMine(GameObject prefabs)
	{
		GameObject mine = Spr("mine", prefabs);
		mine.tag = "mine";
		mine.layer = ITEMS_LAYER;
		// A circle of radius 0.5 is 1 unit across, the size of a blank sprite. Unlike the coin and
		// the hoop, it is not a trigger.
		mine.AddComponent<CircleCollider2D>().radius = 0.5f;
		Mine m = mine.AddComponent<Mine>();
		m.sprites = Sprites("mine", 12);
		m.top1 = Spr("top1", mine, 0, -0.6f);
		m.top2 = Spr("top2", mine, 0, -0.6f);
		m.middle = Spr("middle", mine, 0, -1);
		m.bottom = Spr("bottom", mine, 0, -1.4f);
		return mine;
	}

	static GameObject MakeJumpPad(GameObject prefabs)
	{
		GameObject pad = Spr("jumpPad", prefabs);
		pad.tag = "jump pad";
		pad.layer = ITEMS_LAYER;
		// Width 1.5 and height 0.3, offset by (0.75, 0.15), put the pad's box at x 0 to 1.5 and y
		// 0 to 0.3, resting on its origin. It is solid, not a trigger.
		Box(pad, 1.5f, 0.3f, false, 0.75f, 0.15f);
		pad.AddComponent<JumpPad>().sprites = Sprites("jumpPad", 12);
		return pad;
	}

	static Character MakeCharacter(GameController gc)
	{
		GameObject go = Spr("character", null, 1.5f, 0.45f, 0);
		go.tag = "player";
		go.layer = PLAYER_LAYER;
		Box(go, 0.6f, 0.96f);
		// fixedAngle keeps the runner's body from turning.
		go.AddComponent<Rigidbody2D>().fixedAngle = true;
		Character ch = go.AddComponent<Character>();
		ch.groundCollisionMask = 1;
		// The three ground points sit at local y -0.45, which is 0.03 above the bottom of the 0.96
		// tall box at -0.48. Across the runner they sit at x -0.2, 0.2 and 0.
		ch.groundCheck1 = Obj("groundCheck1", go, -0.2f, -0.45f).transform;
		ch.groundCheck2 = Obj("groundCheck2", go, 0.2f, -0.45f).transform;
		ch.groundCheckCenter = Obj("groundCheckCenter", go, 0, -0.45f).transform;

		GameObject pole = Spr("pole", go, -0.357f, -0.307f, -0.5f);
		pole.layer = POLE_LAYER;
		pole.AddComponent<Rigidbody2D>();
		pole.AddComponent<HingeJoint2D>().connectedAnchor = new Vector2(-0.357f, -0.307f);
		Box(pole, 0.2f, 0.2f);
		Pole p = pole.AddComponent<Pole>();
		// The marks stand at 1, 2, 3 and 4 units along the pole's local y, and endPole stands at
		// 4.7.
		p.mark1 = Obj("mark1", pole, 0, 1).transform;
		p.mark2 = Obj("mark2", pole, 0, 2).transform;
		p.mark3 = Obj("mark3", pole, 0, 3).transform;
		p.mark4 = Obj("mark4", pole, 0, 4).transform;
		p.endPole = Obj("endPole", pole, 0, 4.7f).transform;
		p.colliders = new GameObject[0];
		p.pole1 = new PhysicsMaterial2D();
		p.pole2 = new PhysicsMaterial2D();
		ch.pole = pole;

		ch.hands = Obj("hands", go, 0.161f, 0.307f);
		ch.hand1 = Spr("hand1", ch.hands);
		ch.hand2 = Spr("hand2", ch.hands);
		ch.handSprites = Sprites("hand", 6);
		ch.softGraphics = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			ch.softGraphics[i] = Spr("softGraphic" + i);
		}
		ch.dust1 = Spr("dust1");
		ch.dust2 = Spr("dust2");
		ch.polePuff = Spr("polePuff");
		ch.impact = Spr("impact");
		ch.deathBlade = Spr("deathBlade");
		ch.dust1Sprites = Sprites("dust1", 12);
		ch.dust2Sprites = Sprites("dust2", 12);
		ch.polePuffSprites = Sprites("polePuff", 12);
		ch.impactSprites = Sprites("impact", 12);
		ch.headbandSprites = Sprites("headband", 1);
		ch.botDebris = Sprites("botDebris", 10);
		ch.briefcaseDebris = Sprites("briefcaseDebris", 6);
		ch.reaperDebris = Blank("reaperDebris");
		ch.catDebris = Blank("catDebris");

		// Six characters in the order of the assignments below, each with four sets: 24 run, 1
		// jump, 4 fall and 15 hurt frames. sets[i][k] is character i's set k, so sets[2][3] holds
		// panicBotHurt0 to panicBotHurt14.
		string[] names = { "redNose", "mrFish", "panicBot", "briefcase", "ripper", "cat" };
		Sprite[][][] sets = new Sprite[6][][];
		for (int i = 0; i < 6; i++)
		{
			sets[i] = new Sprite[][] { Sprites(names[i] + "Run", 24), Sprites(names[i] + "Jump", 1), Sprites(names[i] + "Fall", 4), Sprites(names[i] + "Hurt", 15) };
		}
		ch.redNoseRunSprites = sets[0][0]; ch.redNoseJumpSprites = sets[0][1]; ch.redNoseFallSprites = sets[0][2]; ch.redNoseHurtSprites = sets[0][3];
		ch.mrFishRunSprites = sets[1][0]; ch.mrFishJumpSprites = sets[1][1]; ch.mrFishFallSprites = sets[1][2]; ch.mrFishHurtSprites = sets[1][3];
		ch.panicBotRunSprites = sets[2][0]; ch.panicBotJumpSprites = sets[2][1]; ch.panicBotFallSprites = sets[2][2]; ch.panicBotHurtSprites = sets[2][3];
		ch.briefcaseRunSprites = sets[3][0]; ch.briefcaseJumpSprites = sets[3][1]; ch.briefcaseFallSprites = sets[3][2]; ch.briefcaseHurtSprites = sets[3][3];
		ch.ripperRunSprites = sets[4][0]; ch.ripperJumpSprites = sets[4][1]; ch.ripperFallSprites = sets[4][2]; ch.ripperHurtSprites = sets[4][3];
		ch.catRunSprites = sets[5][0]; ch.catJumpSprites = sets[5][1]; ch.catFallSprites = sets[5][2]; ch.catHurtSprites = sets[5][3];
		return ch;
	}

	static EndScreen MakeEndScreen(GameObject camGo, GameObject digit)
	{
		// The object must be named endScreen, because the plugin's Main.SetSignedIn sends
		// GoogleServicesStateUpdated to the GameObject of that name.
		GameObject es = Obj("endScreen", camGo, 0, 0, 2);
		EndScreen e = es.AddComponent<EndScreen>();
		e.circle = Spr("circle", es);
		// top at y 8 and bottom at y -8 lie past the camera's half height of about 6.67. left and
		// right at x -12 and 12 lie past the half width of about 11.85 on a 16:9 screen.
		e.top = Spr("top", es, 0, 8);
		e.bottom = Spr("bottom", es, 0, -8);
		e.left = Spr("left", es, -12, 0);
		e.right = Spr("right", es, 12, 0);
		e.jungleBg = Spr("jungleBg", es, 0, 0, 1);
		e.scoreText = Text("endScoreText", es, 0, 3, TextComponent.ALIGN.CENTER, digit);
		e.bestText = Text("bestText", es, 0, 1.8f, TextComponent.ALIGN.CENTER, digit);
		e.bestLabel = Spr("bestLabel", es, -2, 1.8f);

		e.characterStrip = Obj("characterStrip", es, 0, 0.5f);
		e.characters = new GameObject[6];
		e.lockedIllustrations = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			// Strip slots are 8 units apart, with slot i at x 8i, so the sixth is at 40. Each
			// locked illustration shares its character's slot.
			e.characters[i] = Spr("stripCharacter" + i, e.characterStrip, 8 * i, 0);
			e.lockedIllustrations[i] = Spr("lockedCharacter" + i, e.characterStrip, 8 * i, 0);
		}
		e.characterImageButton = Button("characterImageButton", es, 0, 0.5f);

		// normal-mode buttons wait below the screen; character-mode buttons off its sides
		e.playButton = Button("playButton", es, 0, -9);
		e.achievementsButton = Button("achievementsButton", es, -5.25f, -9);
		e.noAdsButton = Button("noAdsButton", es, 5.25f, -9);
		e.highscoresButton = Button("highscoresButton", es, -7.35f, -9);
		e.twitterButton = Button("twitterButton", es, 7.35f, -9);
		e.shareButton = Button("shareButton", es, 7.35f, -10.5f);
		e.ralnozoButton = Button("ralnozoButton", es, -13, -0.24f);
		e.facebookButton = Button("facebookButton", es, 13, -0.24f);
		e.googleButton = Button("googleButton", es, 13, -1.74f);
		// The character button waits above the top edge, at y 9.
		e.characterButton = Button("characterButton", es, 0, 9);
		e.selectButton = Button("selectButton", es, 0, -10.5f);
		e.leftArrowButton = Button("leftArrowButton", es, -14, -5);
		e.rightArrowButton = Button("rightArrowButton", es, 14, -5);
		e.backButton = Button("backButton", es, -14, 2.5f);
		e.selectButtonUpSprites = Sprites("selectUp", 2);
		e.selectButtonDownSprites = Sprites("selectDown", 2);
		e.achievementButtonSprites = Sprites("achievementButton", 4);
		e.leaderboardButtonSprites = Sprites("leaderboardButton", 4);

		e.lockDebris1 = Body(Spr("lockDebris1", es, 0, 0, -1));
		e.lockDebris2 = Body(Spr("lockDebris2", es, 0, -1.7f, -1));
		e.lockDebris1.SetActive(false);
		e.lockDebris2.SetActive(false);
		e.funFair = Spr("funFair", es, 0, 0.5f, -2);
		e.funFair.SetActive(false);
		e.funFairSprites = Sprites("funFair", 11);
		e.newSign = Spr("newSign", es, 3, 3);
		e.newSignSprites = Sprites("newSign", 12);
		e.cost = Obj("cost", es, 0, -2.5f);
		e.costText = Text("characterCostText", e.cost, 0, 0, TextComponent.ALIGN.CENTER, digit);
		return e;
	}
}

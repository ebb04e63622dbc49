// Scene 1 as the host builds it: the camera and the world (player, slope content, main menu
// scenery), the prefabs the scripts instantiate, and the canvas with every screen. Colliders sit
// on their layers (water 4, trees and hills 9, bears 10, coins 11, crystals 12); each button's
// onClick is wired to its handler and the button is named as the field that holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ELBELIA;
using static Example.Build;

namespace Example
{
	/// <summary>
	/// Builds the whole scene in one pass. The static fields carry shared objects between the
	/// builder methods, so order matters: prefabs must exist before any Drawn or Spawned call,
	/// background before any Menu, and languages before any per-language sprite list.
	/// </summary>
	static class GameScene
	{
		/// <summary>
		/// Reference size of the canvas. Full-screen panels use both values, and Scroll puts its
		/// viewport at -canvasWidth / 2, which is -375.
		/// </summary>
		const float canvasWidth = 750f;
		const float canvasHeight = 1334f;

		static List<string> languages;
		static Transform prefabs;
		static GameObject background;
		static GameObject digit;
		static GameStateController state;

		public static void Build()
		{
			// Each localized image gets one sprite per supported language, and the settings flags
			// follow this list's order.
			languages = SmartLocalization.LanguageManager.Instance.GetSupportedLanguages();

			GameObject cameraObject = World("Main Camera");
			// The camera sits 10 units back on z, so objects at z = 0 lie in front of it.
			cameraObject.transform.position = Vector3.back * 10f;
			Camera camera = Add<Camera>(cameraObject);
			camera.orthographicSize = 8f;
			GameObject cameraContent = World("cameraContent", cameraObject.transform);
			Add<EventSystem>(World("EventSystem"));

			prefabs = World("Prefabs").transform;
			// Templates live under this inactive root, so they neither render nor update. Their
			// own active flag stays set, so clones made outside this root are active.
			prefabs.gameObject.SetActive(false);
			// Digit template shared by every Number built below.
			digit = Image("digit", prefabs);

			GameObject gameObjects = World("GameObjects");
			Add<Animator2D>(gameObjects);
			GameObject particles = World("particles");
			Add<ParticleSystem>(particles);

			PlayerController player = Player(gameObjects.transform);

			// From here on, fields are named by string, so renaming one in a controller is not
			// caught at compile time.
			GameplayController gameplay = Add<GameplayController>(World("GameplayController"));
			Set(gameplay, "mainCamera", camera);
			Set(gameplay, "cameraContent", cameraContent.transform);
			Set(gameplay, "maxCameraOffsetY", 3f);
			Set(gameplay, "cameraTransform", cameraObject.transform);
			Set(gameplay, "player", player.gameObject);
			Set(gameplay, "gameObjectsTransform", gameObjects.transform);
			Set(gameplay, "particles", particles);
			GameObject lblRecord = Drawn("lblRecord", prefabs);
			Add<Animator2D>(lblRecord);
			Set(Add<LblRecordController>(lblRecord), "sprites", Sprites("lblRecord", languages.Count));
			Set(gameplay, "lblRecordPrefab", lblRecord);
			GameObject bear = Drawn("bear", prefabs);
			Add<Rigidbody2D>(bear);
			Add<BearController>(bear);
			// The collider and layer 10 go on the child body, not on the bear root. GetChild(0)
			// finds that child only while body is the bear's first child.
			Add<BoxCollider2D>(World("body", bear.transform)).size = new Vector2(0.5f, 0.4f);
			bear.transform.GetChild(0).gameObject.layer = 10;
			Set(gameplay, "bearPrefab", bear);
			GameObject steps = Drawn("bearSteps", prefabs);
			Add<BearStepsController>(steps);
			Set(gameplay, "bearStepsPrefab", steps);
			// Each tile string is both the name of the sprite object and the GameplayController
			// field that receives it.
			foreach (string tile in new[] { "forest_t_l", "forest_t_c", "forest_t_r", "forest_m_l_0", "forest_m_l_1", "forest_m_c_0", "forest_m_c_1", "forest_m_r_0", "forest_m_r_1", "forest_b_l", "forest_b_c", "forest_b_r" })
				Set(gameplay, tile, Spawned(tile));
			// Three slope textures (texture0..2) and two pool textures (texture_pool0..1).
			Set(gameplay, "textures", Enumerable.Range(0, 3).Select(i => Spawned("texture" + i)).ToArray());
			Set(gameplay, "textures_pool", Enumerable.Range(0, 2).Select(i => Spawned("texture_pool" + i)).ToArray());
			// The crystal pickup goes into the field named shield. Coins use layer 11 and crystals
			// layer 12.
			Set(gameplay, "coin", Pickup("coin", 11));
			Set(gameplay, "shield", Pickup("crystal", 12));
			Set(gameplay, "brokenPrefab", Spawned("brokenBall"));
			Set(gameplay, "recordLinePrefab", Spawned("recordLine"));
			// The pools are 2.56 and 3.84 high. Each Rect is one water box given as centre x,
			// centre y, width and height. pool_big_1 has two boxes, mirrored at x = ±2.3.
			Set(gameplay, "pool_sm", Pool("pool_sm", 2.56f, new Rect(-2f, 1.28f, 3f, 2.1f)));
			Set(gameplay, "pools_big_1", new[] { Pool("pool_big_1", 3.84f, new Rect(-2.3f, 1.92f, 3.4f, 3.3f), new Rect(2.3f, 1.92f, 3.4f, 3.3f)) });
			Set(gameplay, "pools_big_2", new[] { Pool("pool_big_2", 3.84f, new Rect(0f, 1.92f, 2.4f, 3.3f)) });
			// Trees 0-3 and hills 0-1 have one part; trees 4-6 and hills 2-3 are groups of three.
			// All of them sit on layer 9.
			Set(gameplay, "trees", Enumerable.Range(0, 7).Select(i => Obstacle("tree" + i, prefabs, 9, i < 4 ? 1 : 3)).ToArray());
			Set(gameplay, "hills", Enumerable.Range(0, 4).Select(i => Obstacle("hill" + i, prefabs, 9, i < 2 ? 1 : 3)).ToArray());
			Fill(gameplay);

			// The main menu is built before Canvas because Canvas stores it in the state
			// controller.
			Canvas(MainMenu());

			Add<SoundController>(World("SoundController"));
			Add<MusicController>(World("MusicController"));
		}

		static PlayerController Player(Transform gameObjects)
		{
			// Ball, shield, shadow, penguin and particles are children of this root, so they move
			// with it.
			GameObject go = World("player");
			Add<Rigidbody2D>(go);
			Add<CircleCollider2D>(go).radius = 0.2f;
			PlayerController player = Add<PlayerController>(go);
			Set(player, "startSpeed", 1.5f);
			Set(player, "playSpeed", 2.5f);
			Set(player, "trailPrefab", Drawn("trail", prefabs));
			Set(player, "gameObjectsTransform", gameObjects);
			Set(player, "trailsCachedTransform", World("trailsCache").transform);
			Set(player, "ball", Drawn("ball", go.transform));
			GameObject shield = Drawn("shield", go.transform);
			Add<Animator2D>(shield);
			Set(player, "shield", shield);
			Set(player, "shadow", Drawn("shadow", go.transform));
			GameObject penguin = Drawn("penguin", go.transform);
			Add<Animator>(penguin);
			Set(player, "penguin", penguin);
			// Four shield sprites.
			Set(player, "shieldSprites", Sprites("shield", 4));
			Set(player, "waterSplash", Spawned("waterSplash"));
			GameObject particles = World("particles", go.transform);
			Add<ParticleSystem>(particles);
			Set(player, "particles", particles);
			return Fill(player);
		}

		/// <summary>A slope object prefab, removed by ObjectController once the ball is past it.</summary>
		static GameObject Spawned(string name, float height = 0f)
		{
			GameObject go = Drawn(name, prefabs);
			Set(Add<ObjectController>(go), "height", height);
			return go;
		}

		/// <summary>A coin or crystal: a collider on the root (the pickup destroys it) and a
		/// sprite as its first child.</summary>
		static GameObject Pickup(string name, int layer)
		{
			GameObject go = World(name, prefabs);
			go.layer = layer;
			Add<CircleCollider2D>(go).radius = 0.25f;
			Add<ObjectController>(go);
			Drawn(name + "Sprite", go.transform);
			return go;
		}

		/// <summary>A tree, hill or special hill: one part, or a wide group of three, each drawn,
		/// with one collider on the layer across its width.</summary>
		public static GameObject Obstacle(string name, Transform parent, int layer, int parts)
		{
			GameObject go = World(name, parent);
			go.layer = layer;
			Add<ObjectController>(go);
			// Width for one part is 0.5. For three parts it is 0.5 + 2 × 0.6 = 1.7.
			Add<BoxCollider2D>(go).size = new Vector2(0.5f + (parts - 1) * 0.6f, 0.5f);
			// Parts are centred on the root: with three, their offsets are -0.6, 0 and 0.6; a
			// single part sits at 0.
			for (int i = 0; i < parts; i++)
				Drawn(name + "_part" + i, go.transform, (i - (parts - 1) * 0.5f) * 0.6f, 0f);
			return go;
		}

		/// <summary>A pool of the given height, its water (layer 4) in the boxes (centre x, y, size).</summary>
		static GameObject Pool(string name, float height, params Rect[] water)
		{
			GameObject go = Spawned(name, height);
			// Each box makes its own child, so pool_big_1 gets two children that are both named
			// pool_big_1_water.
			foreach (Rect box in water)
			{
				GameObject part = Drawn(name + "_water", go.transform);
				// Layer 4 marks water. It goes on the child that holds the collider, not on the
				// pool root.
				part.layer = 4;
				BoxCollider2D collider = Add<BoxCollider2D>(part);
				// The collider offset is the box's centre, measured from the child.
				collider.offset = new Vector2(box.x, box.y);
				collider.size = new Vector2(box.width, box.height);
			}
			return go;
		}

		static GameObject MainMenu()
		{
			GameObject menu = World("mainMenu");
			Add<Animator2D>(menu);
			MainMenuController controller = Add<MainMenuController>(menu);
			// Menu trees are parented to an empty object at (0, -2) under the menu.
			Set(controller, "trees", World("trees", menu.transform, 0f, -2f));
			GameObject tree = Drawn("menuTree", prefabs);
			Add<Animator>(tree);
			Set(Add<MainMenuTreeController>(tree), "sprites", Sprites("menuTree", 3));
			Set(controller, "treePrefab", tree);
			Fill(controller);
			return menu;
		}

		static void Canvas(GameObject mainMenu)
		{
			// With no parent, the canvas is a scene root, which is what Report looks for.
			GameObject canvas = UI("Canvas", null, 0f, 0f, canvasWidth, canvasHeight);
			Add<Canvas>(canvas);
			Add<CanvasScaler>(canvas);
			state = Add<GameStateController>(canvas);
			Transform c = canvas.transform;
			// Made before the popups because Menu reads this field as each popup is built. As the
			// first child, it draws beneath all of them.
			background = Image("background", c, 0f, 0f, canvasWidth, canvasHeight);
			Set(state, "background", background);

			Set(state, "gameOver", GameOver(c));
			Set(state, "ballsShop", BallsShop(c));
			Set(state, "coinsShop", CoinsShop(c));
			Set(state, "prizeMenu", PrizeMenu(c));
			Set(state, "giftMenu", Gift("giftMenu", c, false));
			Set(state, "giftVideoMenu", Gift("giftVideoMenu", c, true));
			Set(state, "settingsMenu", Settings(c));
			Set(state, "continueMenu", Continue(c));
			Set(state, "aboutMenu", About(c));
			Set(state, "tutorial", Tutorial(c));
			// Siblings draw in creation order, later ones on top. The bars therefore sit above the
			// popups, with overlay and overlayLoading above everything.
			Set(state, "topBar", TopBar(c));
			Set(state, "bottomBar", BottomBar(c));
			Set(state, "overlay", Image("overlay", c, 0f, 0f, canvasWidth, canvasHeight));
			Set(state, "overlayLoading", Image("overlayLoading", c, 0f, 0f, 120f, 120f));
			Set(state, "mainMenu", mainMenu);
			// Only the nine popups start hidden, once all of them are built; tutorial, bars,
			// overlays and the main menu stay active. Each name here must be a GameObject field,
			// or the cast throws.
			foreach (GameObject menu in new[] { "gameOver", "ballsShop", "coinsShop", "prizeMenu", "giftMenu", "giftVideoMenu", "settingsMenu", "continueMenu", "aboutMenu" }.Select(f => (GameObject)Get(state, f)))
				menu.SetActive(false);

			GameObject coin = Image("particleCoin", prefabs, 0f, 0f, 40f, 40f);
			Add<Animator>(coin);
			Add<ParticleCoinController>(coin);
			Set(state, "particleCoinPrefab", coin);
			GameObject snow = Image("particleSnow", prefabs, 0f, 0f, 30f, 30f);
			Add<ParticleSnowController>(snow);
			Set(state, "particleSnowPrefab", snow);
			Fill(state);
		}

		/// <summary>A popup with its BaseMenuController over the shared background.</summary>
		static GameObject Menu(string name, Transform parent, Color color)
		{
			// Every popup covers the whole canvas and gets the one shared background, paired with
			// its own colour.
			GameObject go = UI(name, parent, 0f, 0f, canvasWidth, canvasHeight);
			Add<Animator2D>(go);
			BaseMenuController menu = Add<BaseMenuController>(go);
			Set(menu, "background", background);
			Set(menu, "backgroundColor", color);
			return go;
		}

		static UnityEngine.Events.UnityAction Call(string handler)
		{
			// The handler is looked up by name on each click, not at build time. A misspelt or
			// non-public name makes GetMethod return null, and the click then throws. The handler
			// must take no arguments. state is read at click time.
			return () => typeof(GameStateController).GetMethod(handler).Invoke(state, null);
		}

		static GameObject TopBar(Transform parent)
		{
			GameObject bar = UI("topBar", parent);
			Add<Animator2D>(bar);
			TopBarController top = Add<TopBarController>(bar);
			GameObject coins = UI("coinsValue", bar.transform, -250f, 600f);
			CoinsController counter = Add<CoinsController>(coins);
			Set(counter, "iconCoin", Image("iconCoin", coins.transform, -60f, 0f, 50f, 50f));
			// The counter keeps the NumberController of the number object, not the object itself.
			Set(counter, "number", Number("coinsNumber", coins.transform, digit, 60f, 0f).GetComponent<NumberController>());
			Fill(counter);
			Set(top, "coinsValue", coins);
			GameObject score = Number("scoreValue", bar.transform, digit, 0f, 520f);
			Set(Add<ScoreController>(score), "numberController", score.GetComponent<NumberController>());
			Set(top, "scoreValue", score);
			GameObject shield = UI("shieldProgress", bar.transform, 250f, 600f);
			Fill(Add<ShieldBarController>(shield));
			Set(top, "shieldProgress", shield);
			Set(top, "btnRemoveAds", Button("btnRemoveAds", bar.transform, Call("BtnRemoveAdsPressed"), 0f, 600f));
			return bar;
		}

		static GameObject BottomBar(Transform parent)
		{
			GameObject bar = UI("bottomBar", parent);
			Add<Animator2D>(bar);
			BottomBarController bottom = Add<BottomBarController>(bar);
			Transform b = bar.transform;
			Set(bottom, "btnPlay", Button("btnPlay", b, Call("BtnPlayPressed"), 0f, -420f));
			Set(bottom, "btnHome", Button("btnHome", b, Call("BtnHomePressed"), -270f, -580f, 100f, 100f));
			Set(bottom, "btnInfo", Button("btnInfo", b, Call("BtnInfoPressed"), 270f, -580f, 100f, 100f));
			Set(bottom, "btnLeaders", Button("btnLeaders", b, Call("BtnLeadersPressed"), -150f, -580f, 100f, 100f));
			GameObject shop = Button("btnBallsShop", b, Call("BtnBallsPressed"), -30f, -580f, 100f, 100f);
			Set(bottom, "btnBallsShop", shop);
			Set(bottom, "btnBallsIcon", Image("btnBallsIcon", shop.transform));
			Set(bottom, "btnClose", Button("btnClose", b, Call("BtnClosePressed"), 0f, -580f, 100f, 100f));
			Set(bottom, "btnCoinsShop", Button("btnCoinsShop", b, Call("BtnShopPressed"), 90f, -580f, 100f, 100f));
			Set(bottom, "btnSettings", Button("btnSettings", b, Call("BtnSettingsPressed"), 180f, -580f, 100f, 100f));
			return bar;
		}

		static GameObject Tutorial(Transform parent)
		{
			GameObject go = UI("tutorial", parent);
			TutorialController tutorial = Add<TutorialController>(go);
			Set(tutorial, "imageTapToPlay", Image("imageTapToPlay", go.transform, 0f, 200f, 300f, 100f));
			Set(tutorial, "btnBalls", Button("btnBalls", go.transform, Call("BtnBallsPressed"), 0f, -450f));
			// btnBallsPosition matches the spot where the button is built; the initial position
			// lies 350 below it.
			Set(tutorial, "btnBallsPositionInit", new Vector2(0f, -800f));
			Set(tutorial, "btnBallsPosition", new Vector2(0f, -450f));
			return go;
		}

		static GameObject GameOver(Transform parent)
		{
			GameObject go = UI("gameOver", parent, 0f, 0f, canvasWidth, canvasHeight);
			Add<Animator2D>(go);
			GameOverController over = Add<GameOverController>(go);
			Transform g = go.transform;
			// Unlike Call, these bind to handlers on the game-over controller itself. The button
			// object is named after its field.
			Action<string, string> button = (field, handler) =>
				Set(over, field, Button(field, g, () => typeof(GameOverController).GetMethod(handler).Invoke(over, null)));
			Set(over, "mainBackground", Image("mainBackground", g, 0f, 0f, canvasWidth, canvasHeight));
			Set(over, "background", UI("background", g));
			button("btnVideo", "BtnVideoPressed");
			button("btnRateUs", "BtnRateUsPressed");
			Set(over, "btnGift", Button("btnGift", g, Call("BtnGiftPressed")));
			Set(over, "btnPrize", Button("btnPrize", g, Call("BtnPrizePressed")));
			GameObject offer = Image("btnTryBuyBackground", g);
			Set(over, "btnTryBuyBackground", offer);
			Set(over, "btnTry", Button("btnTry", offer.transform, () => over.BtnTryPressed()));
			Set(over, "btnBuy", Button("btnBuy", offer.transform, () => over.BtnBuyPressed()));
			GameObject shadow = Image("ballShadow", offer.transform);
			Set(over, "ballShadow", shadow);
			Set(over, "ballObject", Image("ballObject", shadow.transform));
			Set(over, "lblBtnBuy", Label("lblBtnBuy", offer.transform, "{0}"));
			GameObject description = Image("btnTryBuyDescription", g);
			Set(over, "btnTryBuyDescription", description);
			Set(over, "lblDescription", Label("lblDescription", description.transform, "buyNowAndGetBonus_d"));
			// Icons and labels are placed under buttons read back from fields set above, so each
			// button must be set before these lines.
			Set(over, "iconBtnRateUs", Image("iconBtnRateUs", ((GameObject)Get(over, "btnRateUs")).transform));
			Set(over, "iconBtnVideo", Image("iconBtnVideo", ((GameObject)Get(over, "btnVideo")).transform));
			Set(over, "iconBtnGift", Image("iconBtnGift", ((GameObject)Get(over, "btnGift")).transform));
			Set(over, "iconBtnPrize", Image("iconBtnPrize", ((GameObject)Get(over, "btnPrize")).transform));
			// Each of these buttons gets two labels, at index 0 and 1 of its array.
			Set(over, "lblBtnVideo", new[] { Label("lblBtnVideo0", ((GameObject)Get(over, "btnVideo")).transform, "videoForCoins_d"), Label("lblBtnVideo1", ((GameObject)Get(over, "btnVideo")).transform, "coinsEarned_d") });
			Set(over, "lblBtnGift", new[] { Label("lblBtnGift0", ((GameObject)Get(over, "btnGift")).transform, "freeGift"), Label("lblBtnGift1", ((GameObject)Get(over, "btnGift")).transform, "nextGiftIn_s") });
			Set(over, "lblBtnPrize", new[] { Label("lblBtnPrize0", ((GameObject)Get(over, "btnPrize")).transform, "prizeGame"), Label("lblBtnPrize1", ((GameObject)Get(over, "btnPrize")).transform, "coinsToGo_d") });
			Set(over, "btnShare", Button("btnShare", g, Call("BtnSharePressed")));
			GameObject best = Image("bestScoreBlock", g, 0f, 300f);
			Set(over, "bestScoreBlock", best);
			Set(over, "lblScoreValue", Number("lblScoreValue", best.transform, digit, 100f, 0f));
			Set(over, "imgLabelScore", Localized("imgLabelScore", best.transform));
			Set(over, "imgLabelRecord", Localized("imgLabelRecord", best.transform));
			GameObject tile = Image("snowTile", prefabs, 0f, 0f, 256f, 256f);
			GameOverSnowController snow = Add<GameOverSnowController>(tile);
			// Snow tiles fade from transparent white to opaque white.
			Set(snow, "colorInit", new Color(1f, 1f, 1f, 0f));
			Set(snow, "colorTarget", Color.white);
			Set(over, "backgroundPartPrefab", tile);
			Set(over, "backgroundColor", new Color(0.6f, 0.8f, 1f, 1f));
			return Fill(over).gameObject;
		}

		static GameObject Localized(string name, Transform parent)
		{
			// Sits 100 to the left of its parent and has one sprite per supported language.
			GameObject go = Image(name, parent, -100f, 0f);
			Set(Add<LocalizedImageController>(go), "sprites", Sprites(name, languages.Count));
			return go;
		}

		/// <summary>The item of a scrolling row (a ball of the shop, a flag of the settings).</summary>
		static GameObject RowItem(string name)
		{
			// Ball items and flags share this layout and BallShopInfo. The background is 130
			// square, 10 wider than the 120 item.
			GameObject go = UI(name, prefabs, 0f, 0f, 120f, 120f);
			BallShopInfo info = Add<BallShopInfo>(go);
			info.rTransform = go.GetComponent<RectTransform>();
			info.ballBackground = Image("ballBackground", go.transform, 0f, 0f, 130f, 130f).GetComponent<RectTransform>();
			info.ballShadow = Image("ballShadow", go.transform);
			info.ballShadowImage = info.ballShadow.GetComponent<Image>();
			info.ballImage = Image("ballImage", go.transform).GetComponent<Image>();
			return go;
		}

		/// <summary>The scroll row of a shop or of the settings: a ScrollRect with its
		/// ScrollController, set in the owner's fields. The content starts at the canvas's left
		/// edge, so item i is centred when the content is at -132 i.</summary>
		static void Scroll(MonoBehaviour owner, Transform canvas, float y)
		{
			// 160 high and the full canvas width, placed at height y within the owner.
			GameObject go = UI("scrollRect", owner.transform, 0f, y, canvasWidth, 160f);
			ScrollRect scroll = Add<ScrollRect>(go);
			GameObject viewport = UI("viewport", go.transform, -canvasWidth / 2f, 0f);
			scroll.content = UI("scrollContent", viewport.transform, 0f, 0f).GetComponent<RectTransform>();
			scroll.content.gameObject.AddComponent<Animator2D>();
			Set(owner, "scrollRect", scroll);
			Set(owner, "scrollController", Add<ScrollController>(go));
			// The cast throws unless canvas has a RectTransform. The owner must have fields named
			// scrollRect, scrollController, canvasTransform and scrollContent.
			Set(owner, "canvasTransform", (RectTransform)canvas);
			Set(owner, "scrollContent", scroll.content);
		}

		static GameObject BallsShop(Transform parent)
		{
			GameObject go = Menu("ballsShop", parent, new Color(0.7f, 0.85f, 1f, 1f));
			BallsShopController shop = Add<BallsShopController>(go);
			Transform s = go.transform;
			Scroll(shop, parent, 130f);
			// All five action buttons share one spot at (0, -100).
			Set(shop, "btnUnlockVideo", Button("btnUnlockVideo", s, () => shop.BtnVideoPressed(), 0f, -100f));
			Set(shop, "btnUnlockCoins", Button("btnUnlockCoins", s, () => shop.BtnCoinsPressed(), 0f, -100f));
			Set(shop, "btnBuyBall", Button("btnBuyBall", s, () => shop.BtnBuyPressed(), 0f, -100f));
			Set(shop, "btnBuy2XCoins", Button("btnBuy2XCoins", s, () => shop.BtnBuyPressed(), 0f, -100f));
			Set(shop, "btnSelect", Button("btnSelect", s, () => shop.BtnSelectPressed(), 0f, -100f));
			GameObject prize = Button("btnPrize", s, Call("BtnPrizePressed"), 250f, 450f);
			Set(shop, "imgBtnPrizeIcon", Image("imgBtnPrizeIcon", prize.transform));
			Set(shop, "lblUnlockedBalls", Label("lblUnlockedBalls", s, "unlockedBalls_s", 0f, 450f));
			Set(shop, "lblBallName", Label("lblBallName", s, "", 0f, 0f));
			Set(shop, "lblBtnBuyBall", Label("lblBtnBuyBall", ((GameObject)Get(shop, "btnBuyBall")).transform, "{0}"));
			Set(shop, "lblBtnBuy2xCoins", Label("lblBtnBuy2xCoins", ((GameObject)Get(shop, "btnBuy2XCoins")).transform, "{0}"));
			Set(shop, "lblBtnCoins", Label("lblBtnCoins", ((GameObject)Get(shop, "btnUnlockCoins")).transform, "unlockFor_d"));
			Set(shop, "lblBallDescription", Label("lblBallDescription", s, "doubleCoins", 0f, -200f));
			Set(shop, "ballPrefab", RowItem("ballItem"));
			// Background and shadow colours are index-matched pairs. The first background is the
			// same as this popup's own colour.
			Set(shop, "backgroundsColors", new[] { new Color(0.7f, 0.85f, 1f, 1f), new Color(1f, 0.85f, 0.5f, 1f) });
			Set(shop, "shadowsColors", new[] { new Color(0.5f, 0.6f, 0.8f, 1f), new Color(0.8f, 0.6f, 0.3f, 1f) });
			Fill(shop);
			return go;
		}

		static GameObject CoinsShop(Transform parent)
		{
			GameObject go = Menu("coinsShop", parent, new Color(1f, 0.9f, 0.6f, 1f));
			CoinsShopController shop = Add<CoinsShopController>(go);
			Transform s = go.transform;
			string[] handlers = { "BtnCoins1Pressed", "BtnCoins2Pressed", "BtnCoins3Pressed" };
			// Handler i goes to button i + 1. The buttons stack at y = 300, 120 and -60.
			GameObject[] buttons = handlers.Select((h, i) => Button("btnCoins" + (i + 1), s, Call(h), 0f, 300f - 180f * i)).ToArray();
			Set(shop, "packButtons", buttons);
			// packCoins and packPrices are index-matched with packButtons.
			Set(shop, "packCoins", buttons.Select((b, i) => Number("packCoins" + (i + 1), b.transform, digit, -100f, 0f)).ToArray());
			Set(shop, "packPrices", buttons.Select((b, i) => Label("packPrice" + (i + 1), b.transform, "{0}", 100f, 0f)).ToArray());
			GameObject removeAds = Button("btnRemoveAds", s, Call("BtnRemoveAdsPressed"), 0f, -240f);
			Set(shop, "removeAdsRow", removeAds);
			Set(shop, "lblRemoveAdsPrice", Label("lblRemoveAdsPrice", removeAds.transform, "{0}", 100f, 0f));
			// No field keeps this button; it is reached only through its click handler.
			Button("btnRestorePurchases", s, Call("BtnRestorePurchasesPressed"), 0f, -400f);
			return go;
		}

		static GameObject PrizeMenu(Transform parent)
		{
			GameObject go = Menu("prizeMenu", parent, new Color(0.8f, 0.7f, 1f, 1f));
			PrizeMenuController prize = Add<PrizeMenuController>(go);
			Transform p = go.transform;
			for (int i = 1; i <= 3; i++)
			{
				// Boxes sit at x = -200, 0 and 200 for i = 1..3. Box 2 shows the ball prize; boxes
				// 1 and 3 hold two numbers each.
				GameObject box = Image("prize" + i, p, 200f * (i - 2), -160f);
				Set(prize, "prize" + i, box);
				if (i == 2)
				{
					Set(prize, "prize2ImagePrize", Image("prize2ImagePrize", box.transform));
					Set(prize, "prize2ImageBall", Image("prize2ImageBall", box.transform, 0f, 72f));
					Set(prize, "prize2ImageLabel", Label("prize2ImageLabel", box.transform, "ball"));
				}
				else
				{
					Set(prize, "prize" + i + "NumberSmall", Number("prize" + i + "NumberSmall", box.transform, digit));
					Set(prize, "prize" + i + "NumberBig", Number("prize" + i + "NumberBig", box.transform, digit, 0f, 100f));
				}
			}
			for (int i = 1; i <= 3; i++)
			{
				// This copy is needed. Without it, the lambda would capture the shared loop
				// variable, and every thimble would call OpenThimble(3).
				int index = i - 1;
				Set(prize, "imageThimble" + i, Button("imageThimble" + i, p, () => prize.OpenThimble(index), 200f * (i - 2), 70f, 150f, 150f));
				Set(prize, "imageTap" + i, Image("imageTap" + i, p, 200f * (i - 2), -20f));
			}
			Set(prize, "lblCoinsToGo", Label("lblCoinsToGo", p, "coinsToGo_d", 0f, -300f));
			GameObject play = Button("btnPlay", p, () => prize.BtnPlayPressed(), 0f, -420f);
			Set(prize, "btnPlay", play);
			Set(prize, "lblBtnPlay", Label("lblBtnPlay", play.transform, "playFor_d"));
			Set(prize, "btnVideo", Button("btnVideo", p, () => prize.BtnVideoPressed(), 100f, -420f));
			// btnAgain shares btnPlay's spot at (0, -420).
			Set(prize, "btnAgain", Button("btnAgain", p, () => prize.BtnAgainPressed(), 0f, -420f));
			return Fill(prize).gameObject;
		}

		static GameObject Gift(string name, Transform parent, bool video)
		{
			GameObject go = Menu(name, parent, new Color(0.9f, 0.7f, 0.8f, 1f));
			GiftMenuController gift = Add<GiftMenuController>(go);
			Transform g = go.transform;
			Set(gift, "videoGift", video);
			// Only the plain gift gets a tap area, canvasWidth by 900, centred on the popup.
			if (!video)
				Button("ScreenTouched", g, () => gift.ScreenTouched(), 0f, 0f, canvasWidth, 900f);
			GameObject box = Image("gift", g, 0f, 20f, 200f, 270f);
			Set(gift, "gift", box);
			// Lid and base sit at ±135, half the 270 box height.
			Set(gift, "imageGiftTop", Image("imageGiftTop", box.transform, 0f, 135f));
			Set(gift, "imageGiftBottom", Image("imageGiftBottom", box.transform, 0f, -135f));
			Set(gift, "numberCoinsValue", Number("numberCoinsValue", g, digit, 0f, 250f));
			Set(gift, "ballObject", Image("ballObject", g, 0f, -10f));
			GameObject button = Button("btnVideo", g, () => gift.BtnVideoPressed(), 0f, -420f);
			Set(gift, "btnVideo", button);
			Set(gift, "lblBtnVideo", Label("lblBtnVideo", button.transform, "continueVideo"));
			Set(gift, "lblNextGiftTime", Label("lblNextGiftTime", g, "nextGiftIn_s", 0f, -300f));
			// After Fill, the video gift hides its next-gift label and the plain gift hides its
			// video button.
			Fill(gift);
			(video ? (GameObject)Get(gift, "lblNextGiftTime") : button).SetActive(false);
			((GameObject)Get(gift, "imageTap")).SetActive(false);
			((GameObject)Get(gift, "ballObject")).SetActive(false);
			return go;
		}

		static GameObject Settings(Transform parent)
		{
			GameObject go = Menu("settingsMenu", parent, new Color(0.75f, 0.9f, 0.9f, 1f));
			SettingsMenuController settings = Add<SettingsMenuController>(go);
			Transform s = go.transform;
			Scroll(settings, parent, -250f);
			Set(settings, "flagPrefab", RowItem("flag"));
			// One flag sprite per language code, in the same order as languages.
			Set(settings, "flagsSprites", languages.Select(code => Sprite("flag_" + code)).ToArray());
			// Each toggle name yields two fields and one handler. For example, Sound gives
			// btnSoundImage, soundSprites (two sprites) and BtnSettingsSoundPressed.
			string[] toggles = { "Sound", "Music", "Vibro", "Notif" };
			for (int i = 0; i < toggles.Length; i++)
			{
				// The copy gives each lambda its own toggle. The buttons sit at x = -270, -90, 90
				// and 270.
				string toggle = toggles[i];
				GameObject button = Button("btnSettings" + toggle, s, () => typeof(SettingsMenuController).GetMethod("BtnSettings" + toggle + "Pressed").Invoke(settings, null), -270f + 180f * i, 200f, 120f, 120f);
				Set(settings, "btn" + toggle + "Image", button.GetComponent<Image>());
				Set(settings, toggle.ToLowerInvariant() + "Sprites", Sprites(toggle.ToLowerInvariant(), 2));
			}
			Label("lblSettings", s, "settings", 0f, 450f);
			return Fill(settings).gameObject;
		}

		static GameObject Continue(Transform parent)
		{
			GameObject go = UI("continueMenu", parent, 0f, 0f, canvasWidth, canvasHeight);
			Add<Animator2D>(go);
			ContinueController revive = Add<ContinueController>(go);
			GameObject popup = Image("background", go.transform, 0f, 0f, 500f, 600f);
			Set(revive, "background", popup);
			Set(revive, "imgBar", Image("imgBar", popup.transform, 0f, 200f, 400f, 30f));
			Set(revive, "imgHeart", Image("imgHeart", popup.transform, 0f, 50f));
			// The coins and video buttons share the spot (0, -180).
			GameObject coins = Button("btnCoins", popup.transform, () => revive.BtnCoinsPressed(), 0f, -180f);
			Set(revive, "btnCoins", coins);
			GameObject row = UI("row", coins.transform);
			GameObject icon = Image("iconCoin", row.transform, 0f, 0f, 40f, 40f);
			GameObject label = Label("lblBtnCoins", row.transform, "revive_d");
			Set(revive, "lblBtnCoins", label);
			// The row holds the icon and then the label, and both are handed to Autolayout with
			// offsetX 10.
			Autolayout layout = Add<Autolayout>(row);
			Set(layout, "offsetX", 10f);
			Set(layout, "children", new[] { icon.GetComponent<RectTransform>(), label.GetComponent<RectTransform>() });
			GameObject video = Button("btnVideo", popup.transform, () => revive.BtnVideoPressed(), 0f, -180f);
			Set(revive, "btnVideo", video);
			Label("lblBtnVideo", video.transform, "continueVideo");
			return Fill(revive).gameObject;
		}

		static GameObject About(Transform parent)
		{
			GameObject go = Menu("aboutMenu", parent, new Color(0.85f, 0.85f, 0.95f, 1f));
			AboutMenuController about = Add<AboutMenuController>(go);
			Button("btnVisitPage", go.transform, () => about.BtnVisitPagePressed(), 0f, -100f);
			Label("lblAbout", go.transform, "about", 0f, 200f);
			return go;
		}
	}
}

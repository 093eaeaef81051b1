using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVAN.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The engine's part of the start: which scripts each scene (0 splash, 1 login, 2 main menu, 3 table;
/// 4 a test scene that the game never loads) puts on which named object, and what the scene files and
/// prefabs hold that no placeholder rule gives: the lengths of the lists the scripts index, the objects
/// that start inactive, the widgets' objects, the card prefabs. The scene files themselves are engine assets and are not in the repository.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		EngineHost.RegisterScene(0, "Splash",
			new SceneObject("Controller", typeof(SplashManager)),
			new SceneObject("GameSparks", typeof(GameSparksManager), typeof(GameSparks.Platforms.GameSparksUnity)),
			new SceneObject("UltimateController", typeof(UltimateController)),
			new SceneObject("GSHelper", typeof(GSHelper)),
			new SceneObject("Listener", typeof(Listener)),
			new SceneObject("FBHelper", typeof(FBHelper)),
			new SceneObject("NotificationManager", typeof(NotificationManager)));
		EngineHost.RegisterScene(1, "Login",
			new SceneObject("Controller", typeof(FullLoginScript), typeof(Loader)));
		EngineHost.RegisterScene(2, "MainMenu",
			new SceneObject("Controller", typeof(MainMenuController), typeof(SocialController), typeof(ProfileMenuController),
				typeof(BankController), typeof(Purchaser), typeof(InboxController)) { tag = "MainMenuController" },
			new SceneObject("Tables", typeof(ScrollRect), typeof(UI_InfiniteScroll)),
			new SceneObject("SocialMenuTabs", typeof(SideMenu)),
			new SceneObject("ProfileMenuPages", typeof(ScrollRect), typeof(HorizontalScrollSnap)),
			new SceneObject("Sound", typeof(SoundManager)),
			new SceneObject("Main Camera", typeof(Camera)));
		EngineHost.RegisterScene(3, "Table",
			new SceneObject("Controller", typeof(InGameController), typeof(InGameCountdown), typeof(CardPositionChecker)),
			new SceneObject("Sound", typeof(SoundManager)),
			new SceneObject("Main Camera", typeof(Camera)));
		EngineHost.RegisterScene(4, "Test",
			new SceneObject("TestCode", typeof(TestCode)),
			new SceneObject("Deneme", typeof(Deneme)),
			new SceneObject("SpineTest", typeof(SkeletonGraphic), typeof(SpineTest)));
		EngineHost.SceneFilled = Fill;
	}

	/// <summary>What the scene file and its prefabs hold, given to the scene's objects before their Awake.</summary>
	static void Fill(int scene)
	{
		if (scene == 0)
		{
			SplashManager s = Find<SplashManager>();
			PopUps(s.minorUpdatePopUp, s.majorUpdatePopUp, s.connectionPopUp, s.privacyPopUp);
			SpineObject logo = NewSpineObject("Logo", null);
			logo.IsLogo = true;
			logo.LogoAnimations = Animations(logo, "logo", "logo_idle");
		}
		else if (scene == 1)
		{
			FullLoginScript l = Find<FullLoginScript>();
			PopUps(l.minorUpdatePopUp, l.majorUpdatePopUp, l.connectionPopUp, l.privacyPopUp);
			Inactive(l.loading);
			l.dummyLoginButton.AddComponent<TestLogin>();
		}
		else if (scene == 2)
			MainMenu();
		else if (scene == 3)
			Table();
		else if (scene == 4)
			Animations(Find<SpineTest>(), "play_default");
	}

	static void MainMenu()
	{
		MainMenuController m = Find<MainMenuController>();
		m.dailyBonusDays = Items<DailyBonusItem>("day", 7);
		foreach (DailyBonusItem day in m.dailyBonusDays) Inactive(day.Selected, day.Completed);
		m.dailBonusBonuses = Objects("bonus", 7);
		m.allSettings = Objects("setting", 9);
		m.showcases = Objects("showcase", 3).ToList();
		m.showcaseFrames = Objects("showcaseFrame", 3).ToList();
		m.helpFAQs = Objects("faq", 6).ToList();
		m.helpFAQBools = new bool[6].ToList();
		m.toBeDeactivated = Objects("lobbyHidden", 1);
		m.toBeActivated = Objects("lobbyShown", 3);
		Inactive(m.dailyBonus, m.profileMenu, m.storeMenu, m.settingsMenu, m.helpMenu, m.createRoom, m.tutor, m.WatchEarnTutor, m.smallLoading);
		PopUps(m.noMoneyPopUp, m.levelUpPopUp, m.sendGiftPopUp,
			m.transactionSentPopUp, m.giftTransactionCamePopUp, m.challengeRequestPopUp, m.friendRequestPopUp, m.connectionErrorPopUp, m.connectionPopUp,
			m.unlockItemPopUp, m.feedBackPopUp, m.errorPopUp, m.unlockTablePopUp, m.rateUsPopUp, m.WatchEarnError, m.GoldPopUp, m.minorUpdatePopUp,
			m.majorUpdatePopUp);
		// the level-up pop-up: the level's text is the first child of its animation; its Spine animations, coins flying
		// out, a turning shine and sparkles, one of them sliding
		Transform levelUp = m.levelUpPopUp.transform;
		m.levelUpLevelText.transform.SetParent(Put<LevelUpAnimation>(EngineHost.Placeholder("levelUpLevel", levelUp)).transform, false);
		SpineObject levelUpSpine = NewSpineObject("levelUpSpine", levelUp);
		levelUpSpine.IsLevelUp = true;
		levelUpSpine.LevelUpAnimations = Animations(levelUpSpine, "level_up", "level_up_idle");
		SpineObject plant = NewSpineObject("levelUpPlant", levelUp);
		plant.IsLevelUpPlant = true;
		plant.LevelUpPlantAnimations = Animations(plant, "plant", "plant_idle");
		foreach (Vector3 to in new[] { new Vector3(90, -60, 0), new Vector3(-90, -60, 0), new Vector3(150, 30, 0), new Vector3(-150, 30, 0) })
			EngineHost.Placeholder("coin", levelUp).AddComponent<LevelUpCoinMover>().newPos = to;
		EngineHost.Placeholder("shine", levelUp).AddComponent<ShineRotate>();
		for (int i = 0; i < 3; i++)
		{
			GameObject sparkle = EngineHost.Placeholder("sparkle" + i, levelUp);
			sparkle.AddComponent<Image>();
			sparkle.AddComponent<Effect>().Slide = i == 0;
		}
		// the store's Spine animation, three pairs in turn
		SpineObject shop = NewSpineObject("shopSpine", m.storeMenu.transform);
		shop.IsShop = true;
		shop.ShopAnimations = Animations(shop, "shop_01", "shop_02", "shop_03", "shop_04", "shop_05", "shop_06");
		// the objects whose animations call the animator event scripts
		Put<AnimatorEvent>(m.canvas);
		Put<AnimatorEventOnProfile>(m.profileMenu);
		Put<AnimatorEventAccountSettings>(m.settingsMenu);
		Put<AnimatorEventInboxMessages>(Find<InboxController>().messageBase.gameObject);

		// The table carousel: play now, the three tables and the social table, each with its Spine animations.
		UI_InfiniteScroll scroll = Find<UI_InfiniteScroll>();
		scroll.TableItems = new[] { Items<TableItem>("playNow", 1)[0], m.table1, m.table2, m.table3, Items<TableItem>("social", 1)[0] };
		Transform content = EngineHost.Placeholder("content").transform;
		scroll.GetComponent<ScrollRect>().content = (RectTransform)content;
		foreach (TableItem table in scroll.TableItems)
		{
			table.transform.SetParent(content, false);
			table.Anim.transform.SetAsFirstSibling();   // the carousel reads each table's Spine graphic at child 0
			table.Anim.gameObject.AddComponent<SkeletonGraphic>();
			Animations(table.Anim, "animation_01", "animation_02", "animation_03", "animation_04");
			table.LockScreen.SetActive(false);
		}

		SocialController social = Find<SocialController>();
		social.socialMenuFriendsTopStats = Items<Text>("friendStat", 8).ToList();
		social.toBeDeactivatedChallenge = Objects("challengeHidden", 1);
		social.toBeActivatedChallenge = Objects("challengeShown", 3);
		Inactive(social.socialMenu);
		PopUps(social.friendOfflinePopup);
		SideMenu tabs = Find<SideMenu>();
		tabs.Items = Items<SideMenuItem>("tab", 4).ToList();
		foreach (SideMenuItem tab in tabs.Items) { tab.transform.SetParent(tabs.transform, false); tab.Selected.SetActive(false); }
		tabs.transform.SetParent(social.socialMenu.transform, false);

		ProfileMenuController p = Find<ProfileMenuController>();
		p.Frames = Items<ProfileMenuItem>("frame", 10).ToList();
		p.Charms = Items<ProfileMenuItem>("charm", 10).ToList();
		p.Emojis = Items<ProfileMenuItem>("emoji", 10).ToList();
		p.CardFronts = Items<ProfileMenuItem>("cardFront", 10).ToList();
		p.CardBacks = Items<ProfileMenuItem>("cardBack", 10).ToList();
		p.Bakcgrounds = Items<ProfileMenuItem>("background", 10).ToList();
		foreach (ProfileMenuItem slot in new[] { p.Frames, p.Charms, p.Emojis, p.CardFronts, p.CardBacks, p.Bakcgrounds }.SelectMany(l => l))
			Inactive(slot.Lock, slot.LevelLock);
		PopUps(p.PreviewPopup);
		HorizontalScrollSnap pages = Find<HorizontalScrollSnap>();
		pages.profile = true;
		pages.GetComponent<ScrollRect>().content = (RectTransform)EngineHost.Placeholder("pages").transform;
		for (int i = 0; i < 8; i++) EngineHost.Placeholder("page" + i, pages.GetComponent<ScrollRect>().content).transform.localPosition = new Vector3(i * 100, 0, 0);

		BankController bank = Find<BankController>();
		Inactive(bank.bankMenu, Find<InboxController>().inboxMenu);
		// the bank's friend card: the name at child 1, the picture at 2/0/0
		InboxFriendItem card = Put<InboxFriendItem>(bank.sendGoldFriendCard);
		card.Name.transform.SetSiblingIndex(1);
		card.Avatar.transform.SetParent(card.transform.GetChild(2).GetChild(0), false);
		Purchaser store = Find<Purchaser>();
		PopUps(store.verifyPopUp, store.fbPopUp, store.successPopUp);
	}

	static void Table()
	{
		InGameController t = Find<InGameController>();
		t.CardArray = Deck("v1");
		for (int v = 2; v <= 5; v++) Deck("v" + v);   // the other card faces LoadCardFronts may load
		EngineHost.Placeholder("deckItem", t.deckBase.transform);
		t.settingObjects = Objects("setting", 6).ToList();
		t.oppoStats = Items<Text>("oppoStat", 6);
		Inactive(t.EndGameScreen, t.gameIsSynching, t.loadingScreen, t.endScreenCanvas2, t.endScreenRounds);
		PopUps(t.findingPlayersPopUp, t.levelUpPopUp, t.disconnectPopUp, t.GameEndErrorPopUp, t.ExitPopUp);
		// the finding-players pop-up's text, its dots cycling
		Text searching = Put<Text>(EngineHost.Placeholder("searching", t.findingPlayersPopUp.transform));
		searching.gameObject.AddComponent<ThreeDots>().text1 = searching;
		// where the hand's score flies to on the end screen
		EngineHost.Placeholder("scoreMark", t.endScreenPlayerScoreText.transform).transform.position = new Vector3(3f, -2f, 0f);
		EngineHost.Placeholder("scoreMark", t.endScreenEnemyScoreText.transform).transform.position = new Vector3(3f, 2f, 0f);
		t.notifPopUp.AddComponent<AnimatorEvent>().notifAnim = t.notifPopUp.GetComponent<Animator>();
		t.ginAnim.gameObject.AddComponent<AnimatorEvent>().ginAnim = t.ginAnim;
		AnimatorEventOppoProfile oppo = Put<AnimatorEventOppoProfile>(t.oppoStatsBg.gameObject);
		oppo.oppoStatsBg = t.oppoStatsBg;
		oppo.oppoProfileButton = t.oppoProfileButton;
	}

	/// <summary>
	/// The 52 card prefabs of a card face, as LoadCardFronts loads them from Resources (cards_v1/sinekAce_v1 ...): the Cards values,
	/// a collider, and seven drawn children, the last three the set marks, hidden.
	/// </summary>
	static List<GameObject> Deck(string version)
	{
		string[] suits = { "sinek", "karo", "kupa", "maça" };
		string[] ranks = { "Ace", "2", "3", "4", "5", "6", "7", "8", "9", "10", "Joker", "Queen", "King" };
		var deck = new List<GameObject>();
		for (int s = 1; s <= 4; s++)
			for (int r = 1; r <= 13; r++)
			{
				string path = "cards_" + version + "/" + suits[s - 1].Replace('ç', 'c') + ranks[r - 1] + "_" + version;
				var card = (GameObject)Resources.Load(path, typeof(GameObject));
				deck.Add(card);
				if (card.transform.childCount > 0) continue;
				Cards c = card.AddComponent<Cards>();
				c.suit = suits[s - 1];
				c.value = Math.Min(r, 10);
				c.value2 = r;
				c.sortValue = r * 10 + s;
				c.cardId = (s - 1) * 13 + r;
				card.AddComponent<BoxCollider2D>();
				for (int i = 0; i < 7; i++) card.transform.GetChild(i).gameObject.AddComponent<SpriteRenderer>().gameObject.SetActive(i < 4);
			}
		return deck;
	}

	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	static void Inactive(params GameObject[] objects) { foreach (GameObject g in objects) g.SetActive(false); }

	/// <summary>Pop-ups start hidden; their closing animation's event hides them again (AnimatorEventPopUp).</summary>
	static void PopUps(params GameObject[] popUps)
	{
		Inactive(popUps);
		foreach (GameObject g in popUps) g.AddComponent<AnimatorEventPopUp>();
	}

	/// <summary>A script that the scene file puts on the object; its references that the file holds are placeholders.</summary>
	static T Put<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		EngineHost.FillInspector(c);
		return c;
	}

	/// <summary>A Spine graphic with its SpineObject.</summary>
	static SpineObject NewSpineObject(string name, Transform parent)
	{
		GameObject go = EngineHost.Placeholder(name, parent);
		go.AddComponent<SkeletonGraphic>();
		return go.AddComponent<SpineObject>();
	}

	/// <summary>The animations that the object's Spine skeleton data holds, a second each.</summary>
	static string[] Animations(Component spine, params string[] names)
	{
		foreach (string name in names) spine.GetComponent<SkeletonGraphic>().SkeletonData.Animations.Add(new Spine.Animation(name, 1f));
		return names;
	}

	static GameObject[] Objects(string name, int count)
	{
		return Enumerable.Range(0, count).Select(i => EngineHost.Placeholder(name + i)).ToArray();
	}

	static T[] Items<T>(string name, int count) where T : Component
	{
		return Objects(name, count).Select(Put<T>).ToArray();
	}
}

/*
 * Shared game and session state lives on one MonoSingleton component, which also runs the turn
 * timers and the save, load and reconnect flow. Two pairs of countdown coroutines drive the player
 * and enemy timer images: one pair for online play and one for offline play, picked by
 * noServerGame, with the player timers raising waitServer or waitNoServerGame when time runs out.
 * OnApplicationPause(true) cancels any matchmaking and calls Save, which writes playerInfo.dat.
 * Resuming calls Load and then signs in again by Facebook or device, chosen by the scene build
 * index. The sign-in callbacks then either restore an offline game, restart a realtime session
 * from lobbyClass, or load scene 1 or 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameSparks.RT;
using System.IO;
using FullSerializer;
using System;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using GameSparks.Core;
using Facebook.Unity;

public class UltimateController : MonoSingleton<UltimateController>{

	/// <summary>
	/// Raised by CountDown only when the online player timer runs down to zero or below, not when a
	/// gameState change breaks the loop early.
	/// </summary>
	public static event WaitServer waitServer;
	/// <summary>
	/// Raised by NoServerCountDown when the offline player timer runs out; the enemy timers raise
	/// no event.
	/// </summary>
	public static event WaitNoServerGame waitNoServerGame;

	[Header("		Server Test")]
	[Space(10)]
	public List<ParticipantRealtime> participantData;
	public RTPacket1001 rtPacket1001;
	public int opponentPeerId;
	public bool passCalled;
	public bool isOpponentLeft;
	public bool hasOpponentDrewCard;
	public bool hasOpponentPassed;
	public bool isTimeout;
	public bool isNewPlayer = false;

	[Space(30)]
	[Header("		Room Info")]
	[Space(10)]
	public int gameEndScore;
	public short roomIndex_rematch;
	public int score_rematch;
	public int bet_rematch;
	public long jackpot_rematch;

	public bool resumeGameInitCame = true;
	public bool GameEndForJackpot = false;
	public bool GameEndOnlinePlay = false; //this is used to connect the server on purchase purposes

	/// <summary>
	/// Reset to 0 on every resume that is not blocked by NoPause.
	/// </summary>
	public int PlayerFindingState = 0;

	[Space(30)]
	[Header("		-------")]
	[Space(10)]
	public GoogleAnalyticsV4 googleAnalytics;
	public bool BEKLE = false;
	/// <summary>
	/// Picks the timer family: the online Stop/Wait methods return at once when this is true, and
	/// the offline ones return at once when it is false. Save also stores a single-player snapshot
	/// only while it is true, and Load sets it back to true when a snapshot was saved.
	/// </summary>
	public bool noServerGame  = false;
	/// <summary>
	/// Read by the in-game sign-in callbacks: when true the offline game is rebuilt from saved
	/// state, and when false a LeaveGame request is sent and scene 2 is loaded.
	/// </summary>
	public bool noServerCountinue = false;
	public bool inGameFindPlayer = false;
	public bool UnnecessaryStartGameFlag = true;
	/// <summary>
	/// While true, pausing cancels matchmaking, and the in-game sign-in callbacks only clear it
	/// instead of resuming a game. It is saved and loaded with the player data, and it is cleared 3
	/// seconds after an in-game resume.
	/// </summary>
	public bool matchMaking = false;
	/// <summary>
	/// One-shot guard: a resume while this is true skips Load and sign-in, shows the purchase
	/// verify popup, and resets the flag so the next resume runs normally.
	/// </summary>
	public bool NoPause = false;
	public bool newPlayerLock = false;
	public bool LoginSafe = true;
	public Products productList;
	public bool inGameBugflag = false;
	public bool waitForAnim;

	[Space(30)]
	[Header("		NoServer Game")]
	[Space(10)]
	[SerializeField]
	public List<GameObject> enemyCard;
	public List<GameObject> enemyDeadwoods;
	public int oppoEndScore;
	public int cardArrayIndex = 21;
	public int whoStarts;
	/// <summary>
	/// Values -1, 5 and 6 stop the player countdown loops; Save writes 10 as 4.
	/// </summary>
	public int gameState = -1;
	public int resumeGameTimeLeft;
	public SinglePlayer singlePlayerClass;
	[Space(30)]
	[Header("		In Game")]
	[Space(10)]

	//Temporarily stores last opponents packet data<-- 4 purpose getting the card data/
	public PacketManager103 packet103;

	public List<GameObject> myCards;
	public List<GameObject> discards;
	public List<GameObject> deadwoods;
	/// <summary>
	/// List&lt;List&lt;&gt;&gt; is created in Start because Unity's inspector serialization does
	/// not build nested lists.
	/// </summary>
	public List<List<GameObject>> sets;


	public int myEndScore;
	public int score = -1;
	public int oldState = -1;
	public int oldXp;
	public int oldXpForNextLevel;
	public int cardLeftNumber = 31;
	/// <summary>
	/// Sorting order given to the top discard card by DiscardPlace; it is also saved in the offline
	/// snapshot.
	/// </summary>
	public int cardSortingOrder = 3;

	public string gameType = "Knock & Gin";

    /// <summary>
    /// Remaining seconds of the current turn, shared by all four timer coroutines, so whichever ran
    /// last leaves its value here. Save turns it into seconds used as 20 - waitSec.
    /// </summary>
    public float waitSec;
	public GameObject lastPlayed;

	public List<Dialog> dialogs;

	public bool GinKnockTimeoutFlag = false;

	[Space(30)]
	[Header("		Disposals")]
	[Space(10)]
	public bool isFacebookLoggedIn = false;
    public bool isDeviceLoggedIn = false;
	public bool waitForScene = false;
	/// <summary>
	/// Set while the reconnect loading screen is up and cleared at the start of the in-game sign-in
	/// callbacks.
	/// </summary>
	public bool holdingCard = false;

	public bool isDisconnected = false;
	public bool resumeFromGameEnd = false;


	[Space(30)]
	[Header("		Push Notifications")]
	[Space(10)]
	public PushNotification pushNotification;


	[Space(30)]
	[Header("		Daily Bonus")]
	[Space(10)]
	public DailyBonus dailyBonusClass;

	[Space(30)]
	[Header("		Level Up")]
	[Space(10)]
	public LevelUp levelUpClass;

	[Space(30)]
	[Header("		Version Update")]
	[Space(10)]
	public ClientUpdate clientUpdateClass;
	[Space(30)]
	[Header("		Save & Load")]
	[Space(10)]
	public string currentVersion = "1.0.0";
	public string guestPlayerId = string.Empty;
	public string DebugVersion = string.Empty;

	[Space(30)]
	[Header("		Rooms")]
	[Space(10)]
    public List<Room> roomClass;
    public bool giftTaken = true;

    [Space(30)]
    [Header("		Player Profile")]
    [Space(10)]
    public PlayerProfile playerProfileClass;

	public string displayName;
	public string userId;
	public long rateBonus;

	[Space(30)]
	[Header("		Inbox")]
	[Space(10)]
	public Inbox inboxClass;
	public int newMessageCount;
	public int newFriendRequestCount;
	public int transactionsCount;
	public RemainingTimesGift[] remainingTimesGift;

	[Space(30)]
	[Header("		Inventory")]
	[Space(10)]
	public Inventory inventoryClass;

	[Space(30)]
	[Header("		All Items")]
	[Space(10)]
	public List<Item> allFrames;
	public List<Item> allCharms;
	public List<Item> allEmoticons;
	public List<Item> allCardFronts;
	public List<Item> allCardBacks;
	public List<Item> allBgs;

	[Space(30)]
	[Header("		Settings")]
	[Space(10)]
	public Settings settingsClass;
	public bool isSettingsCalled;

	[Space(30)]
	[Header("		Statistics")]
	[Space(10)]
	public Statistics statisticsClass;
	public bool isStatisticsCalled;

	[Space(30)]
	[Header("		Status")]
	[Space(10)]
	public Status statusClass;

	[Space(30)]
	[Header("		Time")]
	[Space(10)]
	public PlayerInfoTime timeClass;

	[Space(30)]
	[Header("		Friends")]
	[Space(10)]
	public FriendsInfo friendsClass;

	[Space(30)]
	[Header("		Leaderboards")]
	[Space(10)]

	public List<LeaderboardData> leaderboardAllTime;
	public List<LeaderboardData> leaderboardWeekly;
	public List<LeaderboardData> leaderboardDaily;
	public List<LeaderboardData> leaderboardWeeklyTmp;
	public List<LeaderboardData> leaderboardFriends;

	[Space(30)]
	[Header("		Loby Info")]
	[Space(10)]
	public bool leaveMatch = false;
	// Holds Lobby Info
	public LobbyInfos lobbyClass;
	public int lobbyInviteCount = 0;
	public bool isLobbyAccepted = false;

	[Space(30)]
	[Header("		Create Room")]
	[Space(10)]
	public int bet;


	/// <summary>
	/// Raw JSON of the saved offline game, kept by Load without being parsed.
	/// </summary>
	public string dataNoServerDataString;

	public bool isFacebookLogBefore;
	public bool isDeviceLogBefore;

	public bool showLevelUp;
	public bool singlePlayerResumeGame;

	public bool isFirstSession;
	public bool isPrivacyShowed;

    public bool isFirstGame;
    public bool showRateUs;

	public System.DateTime time;
    public List<TransactionSaveData> transSaveData;

    public NoServerSaveData noServerData;
	public NoServerSaveData noServerDataLoad;
	public System.DateTime dataTime;

    /// <summary>
    /// Incremented by each Save and capped at 5.
    /// </summary>
    public int sessionCount;
    public int dailyWin;

    [Space(30)]
	[Header("		Others")]
	[Space(10)]
    public bool popUpAvail = false;
    public bool isGameEnd;
    public bool background;
    public bool isGiftForPopUp;
    public bool resumeGameSinglePlayer;

    public bool connectionError;
    public bool timeoutError;

    public GameObject timerPlayer;
    public GameObject timerEnemy;

	//used for re-gift delayed received gifts are given inside
    public Gifts giftForPopUp;

    public TransactionInfo transactionForPopUp;

    public FriendRequest friendRequestForPopUp;
    public FriendChallange challengeForPopUp;

	public System.DateTime checkTime;
    public int checkTimeSec = 0;

    /// <summary>
    /// Time.time reference point; DeviceLoginRTOnConnect acts only once 30 or more seconds have
    /// passed since it.
    /// </summary>
    public float noInternetTime = 0f;

	public int inGameCountDownCount = 0;
	public int ResumeGameState = -1;

	public bool LoadGame = false;
	public Sprite facebookProfilePicture;
	/// <summary>
	/// Holds the sprite built from the latest screenshot; it is null while a capture is pending.
	/// </summary>
	public Sprite bug;
	public int GameCount = 0;

	// this function will be triggered right before quitting the app
	private void OnDisable()
    {
		// Profile and settings are handed to MainMenuController.SaveLoad only when an object
		// tagged MainMenuController carrying that component is found; in other scenes nothing is
		// saved here.
		PreferenceSaveLoadClass preferences = new PreferenceSaveLoadClass();
		preferences.profile = playerProfileClass;
		preferences.settings = settingsClass;

		GameObject mainController = GameObject.FindGameObjectWithTag("MainMenuController");
		if(mainController!=null)
		{
			MainMenuController mainMenuControllerClass = mainController.GetComponent<MainMenuController>();
			if(mainMenuControllerClass!=null)
			{
				mainMenuControllerClass.SaveLoad("Save", preferences);
			}
		}

		// Stops every timer and screenshot coroutine started on this component.
		StopAllCoroutines();
    }

	/// <summary>
	/// Keeps the app running in the background and the screen awake, caps the frame rate at 60, and
	/// creates the card lists empty so later Count and Add calls have lists to work on.
	/// </summary>
	void Start () {

		Application.runInBackground = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		myCards = new List<GameObject> ();
		discards = new List<GameObject> ();
		deadwoods = new List<GameObject> ();
		sets = new List<List<GameObject>> ();
		Application.targetFrameRate = 60;
		googleAnalytics.StartSession();
	}

	public void ScreenShot()
	{
		// The earlier capture and its sprite are dropped first, so that only this capture's file
		// and sprite are waited for.
		bug = null;
		var URL = Application.persistentDataPath + "/Screenshot.png";
		File.Delete(URL);
		ScreenCapture.CaptureScreenshot("Screenshot.png");

		StartCoroutine(LoadScreenShot(URL));
	}

	/// <summary>
	/// Waits for the capture file to appear and then turns it into the bug sprite, cut to the full
	/// screen size.
	/// </summary>
	IEnumerator LoadScreenShot(string url)
	{
		// WaitUntil checks once per frame; ScreenCapture.CaptureScreenshot writes its file only
		// after the frame is rendered, not during the call.
		yield return new WaitUntil(()=>
		{
			return File.Exists(url);
		});

		var bytes = System.IO.File.ReadAllBytes(url);
		// The 2x2 size is only a placeholder; LoadImage resizes the texture to the PNG's real
		// size.
		var tempPic =new Texture2D (2, 2);
		tempPic.LoadImage(bytes);
		bug = Sprite.Create (tempPic, new Rect (0, 0, Screen.width, Screen.height), new Vector2 ());
	}
	/// <summary>
	/// Same capture flow as ScreenShot, but LoadScreenShotDummy cuts a 256x256 sprite instead of a
	/// full-screen one.
	/// </summary>
	public void ScreenShotDummy()
	{
		bug = null;
		var URL = Application.persistentDataPath + "/Screenshot.png";
		File.Delete(URL);
		ScreenCapture.CaptureScreenshot("Screenshot.png");

		StartCoroutine(LoadScreenShotDummy(URL));
	}

	IEnumerator LoadScreenShotDummy(string url)
	{
		yield return new WaitUntil(()=>
		{
			return File.Exists(url);
		});

		var bytes = System.IO.File.ReadAllBytes(url);
		var tempPic =new Texture2D (2, 2);
		tempPic.LoadImage(bytes);
		bug = Sprite.Create (tempPic, new Rect (0, 0, 256, 256), new Vector2 ());
	}


	public void StopAllCor()
	{
		StopAllCoroutines();
	}

	//Looper discard pile
	public void DiscardPlace()
	{
		// Walks from the top card (last index) down, disabling each collider and giving each card
		// 3 less sorting order than the one above. Example: cardSortingOrder 3 with three discards
		// gives the top card 3, then 0, then -3. An empty pile is left untouched.
		int discardCount = discards.Count;
		if(discards.Count > 0)
		{
			int sortingOrder = cardSortingOrder;

			for (int i = discardCount - 1; i>= 0; i--)
			{
				discards[i].GetComponent<BoxCollider2D>().enabled = false;
				discards[i].GetComponent<Cards>().IncreasesortingOrder(sortingOrder);
				sortingOrder -= 3;
			}

			// Only the top card can become clickable again, and only when it is not flagged
			// notDrawable.
			if(!discards[discardCount-1].GetComponent<Cards>().notDrawable)
			{
				discards[discardCount-1].GetComponent<BoxCollider2D>().enabled = true;
			}
		}
	}

	public void StopCountDown()
	{
		if(noServerGame)
			return;
		timerPlayer.SetActive(false);
		if(countdown != null) StopCoroutine (countdown);
	}

	/// <summary>
	/// resumeTimeLeft is the number of seconds already used in the turn, not the seconds left; 0
	/// starts a fresh turn from the current waitSec. Any running player countdown is stopped first,
	/// so only one runs at a time.
	/// </summary>
	public void WaitServerCountDown(float resumeTimeLeft = 0)
	{
		if(noServerGame)
			return;
		if(countdown != null) StopCoroutine (countdown);
		countdown = CountDown(resumeTimeLeft);
		StartCoroutine(countdown);
	}

	IEnumerator countdown = null;
	IEnumerator countdownEnemy = null;
	/// <summary>
	/// Drains the online player timer once per fixed step. The fill goes from 0.9 down toward 0.1
	/// over the turn, and the color shifts from green to red. The color shift totals 1.862745 over
	/// the whole turn: red rises first while it is at most 0.99, then green falls.
	/// </summary>
	IEnumerator CountDown(float resumeTime = 0)
	{
		if(MonoSingleton<UltimateController>.Instance.settingsClass.vibration){
			Handheld.Vibrate();
		}
		timerPlayer.SetActive(true);
		Color col = new Color(20.0f/255.0f,255f/255f,20f/255f);
		float fill = 0.9f;

		float initWaitSec = waitSec;
		// Resume example: with TurnTimeSecond 20 and resumeTime 5, waitSec becomes 15, fill
		// becomes 0.9 - 0.8*5/20 = 0.7, and red gains about 0.466, so the bar starts part way
		// through its turn.
		if(resumeTime != 0){

			waitSec = Listener.Instance.TurnTimeSecond - resumeTime;
			initWaitSec = Listener.Instance.TurnTimeSecond;

			fill -= 0.8f * resumeTime / initWaitSec;
			float colDelta = (1.862745f * resumeTime) / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}

		}

		timerPlayer.GetComponent<Image>().color = col;


		// Each pass takes Time.fixedDeltaTime off waitSec and waits for the next physics step, so
		// the timer follows the physics clock rather than the frame rate.
		while(waitSec >= 0)
		{
			// Game states -1, 5 and 6 end the countdown early; waitSec is then usually above zero,
			// so waitServer is not raised.
			if(gameState == 5 || gameState == 6 || gameState == -1){
				break;
			}

			float colDelta = 1.862745f* Time.fixedDeltaTime / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}
			if(timerPlayer != null){
				timerPlayer.GetComponent<Image>().fillAmount =  fill;
				timerPlayer.GetComponent<Image>().color = col;
			}

			fill -= 0.8f * Time.fixedDeltaTime / initWaitSec;

			waitSec -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}

		if(waitServer != null && waitSec <= 0)
			waitServer ();


		// Both timers are hidden and stopped, even when only the player timer was running.
		waitSec = 0;
		StopCountDownEnemy();
		StopCountDown();
	}

	public void StopCountDownEnemy()
	{
		if(noServerGame)
			return;
		timerEnemy.SetActive(false);
		if(countdownEnemy != null) StopCoroutine (countdownEnemy);
	}


	/// <summary>
	/// Same contract as WaitServerCountDown, but for the enemy image; any running enemy countdown
	/// is replaced.
	/// </summary>
	public void WaitServerCountDownEnemy(float resumeTimeLeft = 0)
	{
		if(noServerGame)
			return;
		if(countdownEnemy != null) StopCoroutine (countdownEnemy);
		countdownEnemy = CountDownEnemy(resumeTimeLeft);
		StartCoroutine(countdownEnemy);

	}

	/// <summary>
	/// Mirrors CountDown for the enemy image, but it has no gameState exit and no timeout event;
	/// when it ends it resets waitSec and hides both timers.
	/// </summary>
	IEnumerator CountDownEnemy(float resumeTime = 0)
	{
		timerEnemy.SetActive(true);
		Color col = new Color(20.0f/255.0f,255f/255f,20f/255f);
		float fill = 0.9f;

		float initWaitSec = waitSec;
		if(resumeTime != 0){

			waitSec = Listener.Instance.TurnTimeSecond - resumeTime;
			initWaitSec = Listener.Instance.TurnTimeSecond;

			fill -= 0.8f * resumeTime / initWaitSec;
			float colDelta = (1.862745f * resumeTime) / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}
		}
		timerEnemy.GetComponent<Image>().color = col;

		while(waitSec >= 0)
		{
			float colDelta = 1.862745f* Time.fixedDeltaTime / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}

			if(timerEnemy != null){
				timerEnemy.GetComponent<Image>().fillAmount =  fill;
				timerEnemy.GetComponent<Image>().color = col;
			}

			fill -= 0.8f * Time.fixedDeltaTime / initWaitSec;
			waitSec -= Time.fixedDeltaTime;

			yield return new WaitForFixedUpdate();
		}

		waitSec = 0;
		StopCountDown();
		StopCountDownEnemy();
	}

	//	no server time
	public void StopNoServerGameCountDown()
	{
		if(!noServerGame)
			return;
		timerPlayer.SetActive(false);
		if(noServerCountdown != null)
			StopCoroutine (noServerCountdown);
	}

	/// <summary>
	/// sec is the full duration for a new turn. When isResume is true, sec is instead the seconds
	/// already used out of a fixed 20-second turn.
	/// </summary>
	public void WaitCountDown(int sec, bool isResume = false)
	{
		if(!noServerGame)
			return;
		if(noServerCountdown != null) StopCoroutine (noServerCountdown);
		noServerCountdown = NoServerCountDown(sec, isResume);
		StartCoroutine(noServerCountdown);
	}

	IEnumerator noServerCountdown = null;

	/// <summary>
	/// Offline player timer. It counts secInside down and copies it into waitSec every step, so a
	/// Save taken mid-turn records how far the turn has gone.
	/// </summary>
	IEnumerator NoServerCountDown(int sec, bool isResume = false )
	{
		if(settingsClass.vibration){
			Handheld.Vibrate();
		}
		timerPlayer.SetActive(true);
		Color col = new Color(20.0f/255.0f,255f/255f,20f/255f);
		float fill = 0.9f;

		float initWaitSec = sec;
		float secInside = sec;
		waitSec = sec;

		if(isResume){
			// Resume example: sec 8 leaves 12 seconds, and fill starts at 0.9 - 0.8*8/20 = 0.58.
			secInside = 20 - sec;
			waitSec = 20 - sec;
			initWaitSec = 20;

			fill -= 0.8f * sec / initWaitSec;
			float colDelta = (1.862745f * sec) / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}
		}

		timerPlayer.GetComponent<Image>().color = col;

		while(secInside >= 0)
		{
			if(gameState == 5 || gameState == 6 || gameState == -1){
				break;
			}

			float colDelta = 1.862745f* Time.fixedDeltaTime / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}
			if(timerPlayer != null){
				timerPlayer.GetComponent<Image>().fillAmount =  fill;
				timerPlayer.GetComponent<Image>().color = col;
			}

			fill -= 0.8f * Time.fixedDeltaTime / initWaitSec;

			secInside -= Time.fixedDeltaTime;
			waitSec = secInside;
			yield return new WaitForFixedUpdate();
		}
		// The event fires only when the time really ran out, not when a gameState of -1, 5 or 6
		// broke the loop.
		if(waitNoServerGame != null && secInside <= 0)
			waitNoServerGame();
	}

	public void StopNoServerGameCountDownenemy()
	{
		if(!noServerGame)
			return;
		timerEnemy.SetActive(false);
		stopEnemyCountdown = true;
		if(noServerCountdownEnemy != null) StopCoroutine (noServerCountdownEnemy);

	}

	public void WaitCountDownEnemy(int sec, bool isResume = false)
	{
		if(!noServerGame)
			return;
		if(noServerCountdownEnemy != null) StopCoroutine (noServerCountdownEnemy);
		noServerCountdownEnemy = NoServerCountDownEnemy(sec, isResume);
		StartCoroutine(noServerCountdownEnemy);
	}


	IEnumerator noServerCountdownEnemy = null;
	bool stopEnemyCountdown = false;
	/// <summary>
	/// Offline enemy timer: it waits one frame, then counts down with the same 20-second resume
	/// rule as NoServerCountDown. It raises no event and leaves the image visible when it ends.
	/// </summary>
	IEnumerator NoServerCountDownEnemy(int sec, bool isResume = false)
	{
		yield return null;

		timerEnemy.SetActive(true);
		Color col = new Color(20.0f/255.0f,255f/255f,20f/255f);
		float fill = 0.9f;

		float initWaitSec = sec;
		float secInside = sec;
		waitSec = sec;

		timerEnemy.GetComponent<Image>().color = col;

		if(isResume){
			secInside = 20 - sec;
			waitSec = 20 - sec;
			initWaitSec = 20;

			fill -= 0.8f * sec / initWaitSec;
			float colDelta = (1.862745f * sec) / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}
		}

		while(secInside >= 0)
		{
			float colDelta = 1.862745f* Time.fixedDeltaTime / initWaitSec;
			if(col.r <= 0.99f){
				col.r += colDelta;
			}else {
				col.g -= colDelta;
			}

			if(timerEnemy != null){
				timerEnemy.GetComponent<Image>().fillAmount =  fill;
				timerEnemy.GetComponent<Image>().color = col;
			}

			fill -= 0.8f * Time.fixedDeltaTime / initWaitSec;

			secInside -= Time.fixedDeltaTime;
			waitSec = secInside;

			yield return new WaitForFixedUpdate();
		}
	}




	public void SendEvent(string category, string action, string label = "")
	{
		// Only an empty string leaves the label off; a null label still goes to SetEventLabel.
		if(label == string.Empty){
			googleAnalytics.LogEvent(new EventHitBuilder()
				.SetEventCategory(category)
				.SetEventAction(action)
			);
		}else {
			googleAnalytics.LogEvent(new EventHitBuilder()
				.SetEventCategory(category)
				.SetEventAction(action)
				.SetEventLabel(label)
			);
		}


	}



	private void OnApplicationQuit()
	{
		Save();
	}

	public void OnApplicationPause(bool paused)
	{
		// On pause, any matchmaking in progress is cancelled before Save runs, so the saved
		// matchMaking flag still shows it was active.
		if (paused)
		{
			Debug.Log(" ---------------------------------------- paused");
			if(matchMaking){
				if(MonoSingleton<UltimateController>.Instance.noServerGame){
					// For offline play the room id and score are stored as strings; int.Parse
					// throws a FormatException if either is not numeric.
					MonoSingleton<GSHelper>.Instance.CancelMatchmaking(int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.roomId), int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.score), MonoSingleton<UltimateController>.Instance.bet);
				}else {
					MonoSingleton<GSHelper>.Instance.CancelMatchmaking(roomIndex_rematch, score_rematch, bet);
				}
			}

			Save();
		}
		else
		{
			

			// Load runs before the scene checks, so flags such as isGameEnd and noServerGame come
			// from the file written at pause.
			if(!NoPause){
				Load();
			Debug.Log(" ---------------------------------------- count'd");
			PlayerFindingState = 0;
			holdingCard = false;
			Scene scene = SceneManager.GetActiveScene();
			Debug.Log("buildIndex: " + scene.buildIndex);
			if(GS.Authenticated){
				Debug.Log("gs.authenticated true");
			}

			// Build index 3 is the scene whose Controller carries an InGameController; the loading
			// screen stays hidden when the game had already ended.
			if (scene.buildIndex == 3) {
				Debug.Log("nsG4: " + noServerGame);
				inGameBugflag = false;
				resumeGameInitCame = false;
				InGameController inGameCLass = GameObject.Find("Controller").GetComponent<InGameController>();
				Debug.Log("nsG5: " + noServerGame);
				if (inGameCLass != null) {
					Debug.Log("nsG6: " + noServerGame);
					holdingCard = true;
					if(!isGameEnd){
						inGameCLass.loadingScreen.SetActive(true);
					}else{
						inGameCLass.loadingScreen.SetActive(false);
					}
				}

				if (isFacebookLoggedIn) {
				Debug.Log("nsG7: " + noServerGame);
					Debug.Log("is fb login true");

					// When the GameSparks connection is not ready yet, sign-in is retried 2
					// seconds later through FBLogin, which always calls FacebookLogin.
					if(GS.Available){
						if(!FB.IsLoggedIn)
						{
							MonoSingleton<FBHelper>.Instance.FacebookLogin(FBLoginRT);
							Debug.Log("nsG7.1: " + noServerGame);
						}
						else {
							MonoSingleton<FBHelper>.Instance.FBLoginGameSparks(FBLoginRT);
							Debug.Log("nsG7.2: " + noServerGame);
						}
					}else{
						// Invoke looks up methods by their string name, so renaming FBLogin,
						// DeviceLoginInGame, DeactivateLoading or DeactivateMatchMaking silently
						// stops these delayed calls.
						Invoke("FBLogin", 2.0f);
						Debug.Log("nsG7.3: " + noServerGame);
					}

					isFacebookLogBefore = true;
					isFacebookLoggedIn = true;
				}

				else if(!isFacebookLoggedIn){
					Debug.Log("is fb login false");
					if(GS.Available)
						DeviceLoginInGame();
					else
						Invoke("DeviceLoginInGame",2.5f);
				}
				if(noServerGame){
					Invoke("DeactivateLoading", 3.0f);
				}
				// matchMaking stays set for 3 seconds, so a sign-in callback arriving before then
				// only clears it and does not resume a game.
				Invoke("DeactivateMatchMaking", 3.0f);

			} else if (scene.buildIndex == 2) {
				// Build index 2 works with a MainMenuController; sign-in there ends in
				// OnFBLoginMenu or Login, both of which reload scene 2.
				background = true;
				MainMenuController mainMenuCLass = GameObject.Find("Controller").GetComponent<MainMenuController>();
				mainMenuCLass.smallLoading.SetActive(false);
				if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn) {
					Debug.Log("is fb login true");
					if(GS.Available){
						if(!FB.IsLoggedIn)
						{
							MonoSingleton<FBHelper>.Instance.FacebookLogin(OnFBLoginMenu);
						}
						else {
							MonoSingleton<FBHelper>.Instance.FBLoginGameSparks(OnFBLoginMenu);
						}
					}else{
						Invoke("FBLoginMenu", 2.0f);
					}
				}

				else if(!MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn){
					Debug.Log("is fb login false");
					if(GS.Available)
						DeviceLoginMenu();
					else
						Invoke("DeviceLoginMenu",2.5f);
				}
			}
			}else {
				Debug.Log("UltController no save purchase");
				Purchaser purchaserClass = GameObject.Find("Controller").GetComponent<Purchaser>();
				if(purchaserClass != null){
					purchaserClass.verifyPopUp.SetActive(true);
		            purchaserClass.verifyPopUp.GetComponent<Animator>().Play("PopUpCome");
				}
				// Cleared here so that only this one resume skips the reload and sign-in.
				NoPause = false;
			}
		}
	}

	private void DeactivateLoading()
	{
		InGameController inGameCLass = GameObject.Find("Controller").GetComponent<InGameController>();
		if(inGameCLass != null){
			inGameCLass.loadingScreen.SetActive(false);
		}
	}
	private void DeactivateMatchMaking()
	{
		matchMaking = false;
	}

	/// <summary>
	/// Runs the in-game reconnect directly: it neither checks GS.Available nor calls Load, and a
	/// device sign-in ends in DeviceLoginRTOnConnect instead of DeviceLoginRT.
	/// </summary>
	public void ConnectInGame()
	{
		InGameController inGameCLass = GameObject.Find("Controller").GetComponent<InGameController>();
		if(inGameCLass != null){
			holdingCard = true;
			inGameCLass.loadingScreen.SetActive(true);
		}

		if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn) {
			Debug.Log("is fb login true");
			if(!FB.IsLoggedIn)
			{
				MonoSingleton<FBHelper>.Instance.FacebookLogin(FBLoginRT);
			}
			else {
				MonoSingleton<FBHelper>.Instance.FBLoginGameSparks(FBLoginRT);
			}

			isFacebookLogBefore = true;
			isFacebookLoggedIn = true;
		}

		else if(!MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn){
			Debug.Log("is fb login false");
			DeviceLoginOnConnect();
		}
	}

	/// <summary>
	/// Retries every 2 seconds until the GSHelper instance exists. The logged-in flags are set as
	/// soon as the request is sent, not when it succeeds.
	/// </summary>
	private void DeviceLoginOnConnect()
	{
		Debug.Log ("device is not authenticated, device login is called");
		if(MonoSingleton<GSHelper>.Instance != null){
			MonoSingleton<GSHelper>.Instance.DeviceLogin(DeviceLoginRTOnConnect);

			isDeviceLoggedIn = true;
			isDeviceLogBefore = true;
		}else {
			Invoke("DeviceLoginOnConnect", 2.0f);
		}
	}

	/// <summary>
	/// Acts only when the connection has been lost for 30 seconds or more since noInternetTime;
	/// otherwise this callback does nothing. It leaves the match the same way for either mode and
	/// goes to scene 2.
	/// </summary>
	private void DeviceLoginRTOnConnect()
	{
		if(Time.time - noInternetTime >= 30f){
			connectionError = true;
			if(!noServerGame){
				// Sends code 206 reliably to this player's own peer id, carrying the peer id and
				// player id, and then disconnects the realtime session.
				using(RTData data = RTData.Get())
				{
					data.SetInt(1, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
					data.SetString(2, MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId);
					MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(
						206,
						GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE,
						data,
						new int[]{MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId});
				}
				MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect ();
				Debug.Log("6 sent");
			}else{
				List<EventAttribute> eventAttribute = new List<EventAttribute>();
				EventAttribute ev;

				ev = new EventAttribute();
				ev.key = "requestAction";
				ev.value = "LeaveGame";
				eventAttribute.Add(ev);

				ev = new EventAttribute();
				ev.key = "requestData";
				ev.value = string.Empty;
				eventAttribute.Add(ev);

				// The response handler is empty, so the scene change below does not wait for the
				// server to answer.
				RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttribute, (response) => {});
			}
			SceneManager.LoadScene (2);
		}


	}

	public void ConnectMainMenu()
	{
		if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn) {
			Debug.Log("is fb login true");
			if(!FB.IsLoggedIn)
			{
				MonoSingleton<FBHelper>.Instance.FacebookLogin(OnFBLoginMenu);
			}
			else {
				MonoSingleton<FBHelper>.Instance.FBLoginGameSparks(OnFBLoginMenu);
			}
		}

		else if(!MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn){
			Debug.Log("is fb login false");
			DeviceLoginMenu();
		}
	}

	private void DeviceLoginInGame()
	{
		Debug.Log ("device is not authenticated, device login is called");
		if(MonoSingleton<GSHelper>.Instance != null){
			MonoSingleton<GSHelper>.Instance.DeviceLogin(DeviceLoginRT);

			isDeviceLoggedIn = true;
			isDeviceLogBefore = true;
		}else {
			Invoke("DeviceLoginInGame", 2.0f);
		}
	}

	/// <summary>
	/// Hides the small loading indicator as soon as the request is sent; the Login callback then
	/// reloads scene 2.
	/// </summary>
	private void DeviceLoginMenu()
	{
		Debug.Log ("device is not authenticated, device login is called");
		if(MonoSingleton<GSHelper>.Instance != null){
			MonoSingleton<GSHelper>.Instance.DeviceLogin(Login);

			isDeviceLoggedIn = true;
			isDeviceLogBefore = true;
			MainMenuController mainMenuCLass = GameObject.Find("Controller").GetComponent<MainMenuController>();
			mainMenuCLass.smallLoading.SetActive(false);
		}else {
			Invoke("DeviceLoginMenu", 2.0f);
		}
	}

	/// <summary>
	/// Device sign-in callback for the in-game scene. The checks run in a fixed order: pending
	/// matchmaking, then offline game, then an empty lobby, and finally restarting the realtime
	/// session from lobbyClass. No success flag is passed in, so failure is not handled here.
	/// </summary>
	private void DeviceLoginRT()
	{
		holdingCard = false;

			InGameController inGameCLass = GameObject.Find("Controller").GetComponent<InGameController>();
			InGameCountdown inGameCountDownClass = GameObject.Find("Controller").GetComponent<InGameCountdown>();
			if(matchMaking){
				matchMaking = false;
			}else if(noServerGame){

				inGameCLass.disconnectPopUp.SetActive(true);
				inGameCLass.disconnectPopUp.GetComponent<Animator>().Play("PopUpReady");
				if (noServerCountinue) {
					Debug.Log ("after authentication, hamleler ilerletiliyor");
					// The countdown is given 25 seconds before InitializePlayersNoServerSave
					// rebuilds the offline game from saved data.
					inGameCountDownClass.waitSec = 25;
					noServerGame = true;
					noServerCountinue = false;
					inGameCLass.InitializePlayersNoServerSave ();
					inGameBugflag = true;

				} else {
					Debug.Log ("after authentication, game is no more");
					List<EventAttribute> eventAttribute = new List<EventAttribute>();
					EventAttribute ev;

					ev = new EventAttribute();
					ev.key = "requestAction";
					ev.value = "LeaveGame";
					eventAttribute.Add(ev);

					ev = new EventAttribute();
					ev.key = "requestData";
					ev.value = string.Empty;
					eventAttribute.Add(ev);

					RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttribute, (response) => {});
					SceneManager.LoadScene(2);
				}
			}else if(lobbyClass.participants == null || lobbyClass.participants.Count == 0) {
				SceneManager.LoadScene(2);
			} else {
				// When the game had ended, the session restarts without the disconnect popup and
				// with resumeFromGameEnd set, which the rest of the resume reads.
				if(isGameEnd){
					Debug.Log("after authentication, rt session is about to start -- gameEnd");
					UnnecessaryStartGameFlag = true;
					noServerGame = false;
					isDisconnected = true;
					resumeFromGameEnd = true;
					resumeGameInitCame = true;

					Debug.Log(JsonUtility.ToJson(lobbyClass));
					MonoSingleton<GSHelper>.Instance.StartNewRtSession(lobbyClass);
				}else{
					inGameCLass.disconnectPopUp.SetActive(true);
					inGameCLass.disconnectPopUp.GetComponent<Animator>().Play("PopUpReady");
					Debug.Log("after authentication, rt session is about to start");
					Debug.Log(JsonUtility.ToJson(lobbyClass));

					UnnecessaryStartGameFlag = true;
					noServerGame = false;
					isDisconnected = true;
					resumeFromGameEnd = false;

					MonoSingleton<GSHelper>.Instance.StartNewRtSession(lobbyClass);
				}
			}

	}

	private void Login()
	{
		Debug.Log("after authentication, loading main menu");
		SceneManager.LoadScene (2);
	}

	/// <summary>
	/// Facebook sign-in callback for the in-game scene; on success it follows the same order as
	/// DeviceLoginRT.
	/// </summary>
	private void FBLoginRT(bool success)
	{
		holdingCard = false;
		if(success){
			Debug.Log("nsG8: " + noServerGame);
			InGameController inGameCLass = GameObject.Find("Controller").GetComponent<InGameController>();
			InGameCountdown inGameCountDownClass = GameObject.Find("Controller").GetComponent<InGameCountdown>();
			if(matchMaking){
				matchMaking = false;
			}else {
				Debug.Log("nsG9: " + noServerGame);
				if(noServerGame){
					
					if (noServerCountinue) {
						// Below option would be used after resume the game
						if(isGameEnd){
							// Another case is if the resume comes after logging out while match making
							Debug.Log ("after authentication, hamleler ilerletiliyor -- gameEnd");
							noServerGame = true;
							noServerCountinue = true;
							resumeFromGameEnd = true;
							resumeGameInitCame = true;
						}else{
							inGameCLass.disconnectPopUp.SetActive(true);
							inGameCLass.disconnectPopUp.GetComponent<Animator>().Play("PopUpReady");
							Debug.Log ("after authentication, hamleler ilerletiliyor");
							inGameCountDownClass.waitSec = 25;
							noServerGame = true;
							noServerCountinue = false;
							resumeFromGameEnd = false;
							inGameCLass.InitializePlayersNoServerSave ();
							inGameBugflag = true;
						}
					} else {
						Debug.Log ("after authentication, game is no more");
						List<EventAttribute> eventAttribute = new List<EventAttribute>();
						EventAttribute ev;

						ev = new EventAttribute();
						ev.key = "requestAction";
						ev.value = "LeaveGame";
						eventAttribute.Add(ev);

						ev = new EventAttribute();
						ev.key = "requestData";
						ev.value = string.Empty;
						eventAttribute.Add(ev);

						RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttribute, (response) => {});
						SceneManager.LoadScene(2);
					}
				}else if(lobbyClass.participants == null || lobbyClass.participants.Count == 0){
					SceneManager.LoadScene(2);
				}
				else {
					if(isGameEnd){
						Debug.Log("after authentication, rt session is about to start -- gameEnd");
						UnnecessaryStartGameFlag = true;
						noServerGame = false;
						isDisconnected = true;
						resumeFromGameEnd = true;
						resumeGameInitCame = true;
						Debug.Log(JsonUtility.ToJson(lobbyClass));
						MonoSingleton<GSHelper>.Instance.StartNewRtSession(lobbyClass);
					}else{
						inGameCLass.disconnectPopUp.SetActive(true);
						inGameCLass.disconnectPopUp.GetComponent<Animator>().Play("PopUpReady");
						Debug.Log("after authentication, rt session is about to start");
						UnnecessaryStartGameFlag = true;
						noServerGame = false;

						isDisconnected = true;
						resumeFromGameEnd = false;

						Debug.Log(JsonUtility.ToJson(lobbyClass));
						MonoSingleton<GSHelper>.Instance.StartNewRtSession(lobbyClass);
					}


				}
			}

		}
		else
		{
			// On failure the player leaves the current match in the same two ways as
			// DeviceLoginRTOnConnect, offline mode is turned off, and scene 1 is loaded.
			Debug.Log("authentication failed, loading loading menu");

			noServerCountinue = false;

			isDisconnected = false;

			if(!noServerGame){
				using(RTData data = RTData.Get())
				{
					data.SetInt(1, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
					data.SetString(2, MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId);
					MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(
						206,
						GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE,
						data,
						new int[]{MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId});
				}
				MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect ();
				Debug.Log("6 sent");
			}else{
				List<EventAttribute> eventAttribute = new List<EventAttribute>();
				EventAttribute ev;

				ev = new EventAttribute();
				ev.key = "requestAction";
				ev.value = "LeaveGame";
				eventAttribute.Add(ev);

				ev = new EventAttribute();
				ev.key = "requestData";
				ev.value = string.Empty;
				eventAttribute.Add(ev);

				RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttribute, (response) => {});
			}
			noServerGame = false;

			SceneManager.LoadScene(1);
		}
	}

	private void FBLogin(){
		if(MonoSingleton<FBHelper>.Instance !=null){
			MonoSingleton<FBHelper>.Instance.FacebookLogin(FBLoginRT);
		}else {
			Invoke ("FBLogin", 2.0f);
		}
	}

	private void FBLoginMenu(){
		if(MonoSingleton<FBHelper>.Instance !=null){
			MonoSingleton<FBHelper>.Instance.FacebookLogin(OnFBLoginMenu);
		}else {
			Invoke ("FBLoginMenu", 2.0f);
		}
	}

	/// <summary>
	/// SceneManager.LoadScene finishes on the next frame, so the Controller found below still
	/// belongs to the scene that is being left.
	/// </summary>
	private void OnFBLoginMenu(bool success)
	{
		if(success){
			Debug.Log("after authentication, loading main menu");
			SceneManager.LoadScene (2);
			isFacebookLogBefore = true;
			isFacebookLoggedIn = true;
			MainMenuController mainMenuCLass = GameObject.Find("Controller").GetComponent<MainMenuController>();
			mainMenuCLass.smallLoading.SetActive(false);
		}
		else
		{
			Debug.Log("authentication failed, loading loading menu");
			SceneManager.LoadScene(1);
		}
	}

	/// <summary>
	/// Writes the full player state to playerInfo.dat as JSON and replaces any earlier file; an
	/// offline game in progress is added as a nested snapshot.
	/// </summary>
	public void Save(){
		Debug.Log("save");

		PlayerData data = new PlayerData();

		data.currentVersion = currentVersion;

		data.isFacebookLogBefore = isFacebookLogBefore;
		data.isDeviceLogBefore = isDeviceLogBefore;

		data.giftTaken = giftTaken;

		// The full LevelUp object is stored only while a level-up is waiting to be shown; its
		// bonus, level and oldLevel are saved in any case.
		if(showLevelUp){
			data.LevelUpClassJson = FSerializer.ToJson<LevelUp>(levelUpClass);
		}
		data.showLevelUp = showLevelUp;

		data.matchMaking = matchMaking;

		data.isFirstSession = isFirstSession;
		data.isPrivacyShowed = isPrivacyShowed;
		time = DateTime.Now;
		data.bigTime = time;

        data.transSaveData = FSerializer.ToJson<List<TransactionSaveData>>(transSaveData);

		data.isFirstGame = isFirstGame;
		data.showRateUs = showRateUs;

        sessionCount++;
        // Example: saving at sessionCount 5 goes to 6 and is set back to 5.
        if (sessionCount > 5) sessionCount = 5;
        data.sessionCount = sessionCount;

		data.levelUpBonus = levelUpClass.bonus;
		data.levelUpNewLevel = levelUpClass.level;
		data.oldLevel = levelUpClass.oldLevel;

		data.isGameEnd = isGameEnd;

		// A snapshot is taken only in scene build index 3, during an offline game whose packet103
		// is not marked as completed; otherwise resumeGame is saved as false.
		if(SceneManager.GetActiveScene().buildIndex==3 && noServerGame && !packet103.gameCompleted)
		{
			InGameController inGameCLass = GameObject.Find("Controller").GetComponent<InGameController>();
			Debug.Log("ns saving in ultimate");

			noServerData = new NoServerSaveData();

			data.noServerSaveData = new NoServerSaveData();

			noServerData.CardArrayShuffle = new List<CardSaveInfo>();
			for(int index = 0; index < inGameCLass.CardArrayShuffle.Count; index++){
				// Null shuffle entries, or entries without a Cards component, are logged and
				// skipped. The hand, enemy and discard lists below are read without that check.
				if(inGameCLass.CardArrayShuffle[index] == null || inGameCLass.CardArrayShuffle[index].GetComponent<Cards>() == null){
					Debug.Log(index+ " is null");
				}else {
					Cards tmpClass = inGameCLass.CardArrayShuffle[index].GetComponent<Cards>();
					noServerData.CardArrayShuffle.Add(new CardSaveInfo(tmpClass.value, tmpClass.cardId, tmpClass.sortValue, tmpClass.value2, tmpClass.suit));
				}
			}

			noServerData.enemyCard = new List<CardSaveInfo>();
			for(int index = 0; index < enemyCard.Count; index++){
				Cards tmpClass = enemyCard[index].GetComponent<Cards>();
				noServerData.enemyCard.Add(new CardSaveInfo(tmpClass.value, tmpClass.cardId, tmpClass.sortValue, tmpClass.value2, tmpClass.suit));
			}

			noServerData.myCards = new List<CardSaveInfo>();
			for(int index = 0; index < myCards.Count; index++){
				Cards tmpClass = myCards[index].GetComponent<Cards>();
				noServerData.myCards.Add(new CardSaveInfo(tmpClass.value, tmpClass.cardId, tmpClass.sortValue, tmpClass.value2, tmpClass.suit));
			}
			noServerData.discards = new List<CardSaveInfo>();
			for(int index = 0; index < discards.Count; index++){
				Cards tmpClass = discards[index].GetComponent<Cards>();
				noServerData.discards.Add(new CardSaveInfo(tmpClass.value, tmpClass.cardId, tmpClass.sortValue, tmpClass.value2, tmpClass.suit));
			}

			noServerData.cardArrayIndex = cardArrayIndex;

			noServerData.singlePlayerClass = singlePlayerClass;
			// gameCounter is set to 0 on the object placed in the snapshot before it is
			// serialized.
			noServerData.singlePlayerClass.gameCounter = 0;

			// State 10 is stored as 4, so a resumed game starts from state 4.
			if (gameState == 10) {
				noServerData.gameState = 4;
			} else {
				noServerData.gameState = gameState;
			}
			noServerData.cardLeftNumber = cardLeftNumber;
			noServerData.cardSortingOrder = cardSortingOrder;

			// Each card list is also stored as its own JSON string next to the list field.
			noServerData.enemyCardString = FSerializer.ToJson<List<CardSaveInfo>>(noServerData.enemyCard);
			noServerData.cardArrayShuffleString = FSerializer.ToJson<List<CardSaveInfo>>(noServerData.CardArrayShuffle);
			noServerData.myCardsString = FSerializer.ToJson<List<CardSaveInfo>>(noServerData.myCards);
			noServerData.discardsString = FSerializer.ToJson<List<CardSaveInfo>>(noServerData.discards);
			// This stores the seconds already used, which matches what NoServerCountDown expects when
			// isResume is true.
			noServerData.resumeWaitSec = 20 - waitSec;

			noServerData.bet = bet;
			noServerData.packet103 = packet103;

				Debug.Log ("Save -- gameState: " + gameState);
			data.noServerDataString = FSerializer.ToJson<NoServerSaveData>(noServerData);

			data.resumeGame = true;
			data.time = DateTime.Now;
		}else {
			data.resumeGame = false;
		}

		File.WriteAllText(Application.persistentDataPath + "/playerInfo.dat", FSerializer.ToJson<PlayerData>(data));
	}

	/// <summary>
	/// Restores the fields written by Save. When the file is missing or parses to null, the current
	/// state is left as it is.
	/// </summary>
	public void Load(){

		if (File.Exists(Application.persistentDataPath + "/playerInfo.dat")) {
			Debug.Log("load");

			PlayerData data = FSerializer.FromJson<PlayerData>(File.ReadAllText(Application.persistentDataPath + "/playerInfo.dat"));
			if (data == null) return;

			currentVersion = data.currentVersion;
			isFacebookLogBefore = data.isFacebookLogBefore;
			isDeviceLogBefore = data.isDeviceLogBefore;
			giftTaken = data.giftTaken;
			time = data.bigTime;
			showLevelUp = data.showLevelUp;
			if(showLevelUp){
				levelUpClass = FSerializer.FromJson<LevelUp>(data.LevelUpClassJson);
			}

			matchMaking = data.matchMaking;

            // A missing or empty transaction string leaves the current transSaveData as it is.
            if (data.transSaveData != null && data.transSaveData != String.Empty)
            {
                transSaveData = FSerializer.FromJson<List<TransactionSaveData>>(data.transSaveData);
            }

			isFirstSession = data.isFirstSession;
			isFirstGame = data.isFirstGame;
			showRateUs = data.showRateUs;
            sessionCount = data.sessionCount;
            isPrivacyShowed = data.isPrivacyShowed;
            isGameEnd = data.isGameEnd;
			// A new LevelUp built from the three saved fields replaces the one read from
			// LevelUpClassJson, so fields outside bonus, level and oldLevel are lost.
			levelUpClass = new LevelUp (){bonus = data.levelUpBonus, level = data.levelUpNewLevel, oldLevel = data.oldLevel};

			Debug.Log("resumeGame: " + data.resumeGame);
			// A saved offline game turns offline mode back on and keeps its JSON and save time;
			// singlePlayerResumeGame tells the rest of the game to restore it.
			if(data.resumeGame){
				singlePlayerResumeGame = true;
				dataTime = data.time;
				noServerGame = true;

				dataNoServerDataString = data.noServerDataString;

				Debug.Log ("Load -- gameState: " + gameState);
			}else {
				singlePlayerResumeGame = false;
			}
		}
	}

	/// <summary>
	/// Signature of the waitNoServerGame event.
	/// </summary>
	public delegate void WaitNoServerGame();
	/// <summary>
	/// Signature of the waitServer event.
	/// </summary>
	public delegate void WaitServer();
}

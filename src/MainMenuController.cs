using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using GameSparks.Core;
using GameSparks.Api.Messages;
using UnityEngine.SceneManagement;
using System.IO;
using GoogleMobileAds.Api;
using System;
using GameSparks.RT;

public class MainMenuController : MonoBehaviour
{
	public GoogleAnalyticsV4 googleAnalytics;
	public GameObject canvas;

	/// <summary>
	/// Assigned from RewardBasedVideoAd.Instance in HandleAdInit and GetHandlers; OnDisable removes
	/// the ad handlers from it only when it is not null.
	/// </summary>
	public RewardBasedVideoAd rewardBasedVideo;
	
	[Header("		Daily Bonus")]
	[Space(10)]
	public GameObject dailyBonus;
	public GameObject dailyBonusShareGoldIcon;
	/// <summary>
	/// Bonus slots: indices 0 and 2 receive the day and level amounts, and 4 and 6 the like and
	/// friend amounts. Indices 1, 3 and 5 are only shown or hidden. Slots 3 to 6 appear only for
	/// Facebook players; for other players slots 0 to 2 are shifted 400 units to the right instead.
	/// </summary>
	public GameObject[] dailBonusBonuses;
	/// <summary>
	/// One entry per day, indexed by day number minus one; CheckDailyBonus reads indices up to 6,
	/// so seven entries are expected.
	/// </summary>
	public DailyBonusItem[] dailyBonusDays;
	public Text dailyBonusShareText, dailBonusGoldText, dailBonusGoldShareText;
	/// <summary>
	/// dailyBonusAd marks that the ad being shown is for the daily bonus. dailyBonusAd2 is raised
	/// by the reward callback and consumed by Update, which then collects the doubled bonus.
	/// </summary>
	public bool dailyBonusAd, dailyBonusAd2;

	public Button dailyBonusAdButton;

	[Space(30)][Header("		Profile")]
	[Space(10)]
	public GameObject goldIcon, avatarMask;
	public Image avatar, charm, frame;
	public Image xpFill;
	public Text level, gold, nameText;

	[Space(30)][Header("		Profile Menu")]
	[Space(10)]
	public ProfileMenuController profileController;
	/// <summary>
	/// Set once the statistics request has been sent; later openings of the profile menu reuse the
	/// loaded values and go straight to ProfileMenuController.
	/// </summary>
	public bool isStatisticsCalled;
	public GameObject profileMenu, profileMenuGoldIcon;
	public Image profileMenuAvatar, profileMenuCharm, profileMenuFrame;
	public Text profileMenuLevel, profileMenuGold, profileMenuNameText, profileMenuGoldText;
	
	[Space(10)][Header("	Stats")]
	[Space(10)]
	public GameObject profilMenuStats;
	public Text profileSettingsGamesPlayedText, profileSettingsWinsText, profileSettingsJackpotsText,
	profileSettingsGinsText, profileSettingsMaxJackPotsText, profileSettingsGoldEarnedText,
	profileSettingsCurrinStreakText, profileSettingsMaxWinStreakText;
	
	[Space(30)][Header("		Store Menu")]
	[Space(10)]
	public GameObject storeMenu;
	public Text ShopBalanceText;

	[Space(30)][Header("		Settings Menu")]
	[Space(10)]
	public GameObject settingsMenu;
	public GameObject settingsMenuGuestAccount, settingsMenuFacebookAccount;
	public GameObject accountSettingAvatar, accountSettingFrame, accountSettingsName;
	public GameObject[] allSettings;

	[Space(30)][Header("		Inbox")]
	[Space(10)]
	public InboxController inboxController;
	/// <summary>
	/// isInboxCalled is set after the first inbox fetch. newInboxMessage makes the next OpenInbox
	/// call InboxController.GetInboxInfo once instead of ActivateInbox.
	/// </summary>
	public bool isInboxCalled;
	public bool newInboxMessage;

	[Space(30)][Header("		Social Menu")]
	[Space(10)]
	public SocialController socialController;
	public List<GameObject> showcases, showcaseFrames;
	/// <summary>
	/// Start sets this, so after the first leaderboard requests the social buttons only activate
	/// the SocialController.
	/// </summary>
	public bool isSocialCalled;
	public GameObject socialEmptyText;

	[Space(30)][Header("		Bank Menu")]
	[Space(10)]
	public BankController bankController;
	/// <summary>
	/// While true, OpenBank calls BankController.OpenBank behind the loading overlay; FriendRequest
	/// and UpdateFriends set it back to true.
	/// </summary>
	public bool bankBool = true;

	[Space(30)][Header("		Help Menu")]
	[Space(10)]
	public GameObject helpMenu;
	public GameObject helpMenuBugReportContent, helpMenuFAQContent, helpMenuFAQContentInside;
	public List<GameObject> helpFAQs;
	/// <summary>
	/// Parallel to helpFAQs: true means that FAQ entry is open and has pushed the entries below it
	/// down by 236 units.
	/// </summary>
	public List<bool> helpFAQBools;
	public Image bugImage;
	public Text bugBodyText, bugTitleText;
	public Dropdown dropdown;

	[Space(30)][Header("		Rooms")]
	[Space(10)]
	public TableItem table1;
	public TableItem table2, table3;

	[Space(30)][Header("		Create Room")]
	[Space(10)]
	public GameObject createRoom;
	public CreateRoomItem createRoomItem;
	/// <summary>
	/// Index into UltimateController.roomClass, which GetMetaData sorts by roomId; it is not a room
	/// id, and OnFindMatchButton may replace it based on the bet.
	/// </summary>
	public short roomIndex;
	/// <summary>
	/// Chosen target score, taken from scores[0] or scores[1] of a room.
	/// </summary>
	public int score;
	/// <summary>
	/// Used as a pair: OnFindMatchButton hides toBeDeactivated and shows toBeActivated while
	/// searching, and the close paths reverse this. CloseCreateRoom tests toBeDeactivated[0] to
	/// tell whether a search is running. toBeActivated[0], [1] and [2] receive the score, game type
	/// and bet texts.
	/// </summary>
	public GameObject[] toBeDeactivated, toBeActivated;
	public Button createButton, leaveButton;

	[Space(30)][Header("		PopUps")]
	[Space(10)]
	public GameObject noMoneyPopUp;
	public GameObject continueGamePopUp, profileMenuSavePopUp, profileMenuSaveSuccessPopUp;
	public GameObject levelUpPopUp;
	public GameObject sendGiftPopUp, transactionSentPopUp, giftTransactionCamePopUp;
	public GameObject challengeRequestPopUp, friendRequestPopUp, connectionErrorPopUp, connectionPopUp;
	public GameObject unlockItemPopUp, feedBackPopUp, errorPopUp, tutor, unlockTablePopUp;
	public GameObject rateUsPopUp, WatchEarnTutor, WatchEarnError, GoldPopUp;

	[Space(30)][Header("		Others")]
	[Space(10)]
	public GameObject smallLoading;
	public Button WatchEarnButton;
	/// <summary>
	/// Same pattern as the daily-bonus pair: WatchEarnAd marks a watch-and-earn ad, and
	/// WatchEarnAd2 is set on reward and makes Update send the bonus request.
	/// </summary>
	public bool WatchEarnAd, WatchEarnAd2;
	public List<Friends> allFriends;
	public GameObject levelUpLevelText, levelUpExtraText, levelUpRewardText, rateUsButton;
	public GameObject challengeRequestPopUpAcceptButton, challengeRequestPopUpRejectButton;
	/// <summary>
	/// requestCount gates ad loads to one outstanding request, and most ad callbacks reset it to 0.
	/// requestLockCount is only increased in this class, so it caps the total number of loads.
	/// openUnlockRoomAfterPurchase is 1 after an unlock price was too high; a value of 2 makes
	/// StoreMenuBackButtonPressed reopen the unlock prompt.
	/// </summary>
	public int requestCount, requestLockCount, openUnlockRoomAfterPurchase;

	/// <summary>
	/// The defaults of 5 videos and 0 ms hold until GET_PLAYER_INFO returns the rewardedVideo
	/// section; SendWatchEarnRequest updates them after each attempt.
	/// </summary>
	private int _remainingVideoCount = 5, _nextVideoMs;
	/// <summary>
	/// CloseCreateRoom clears this, so a FindMatch that MatchLeave has already scheduled does
	/// nothing; OnFindMatchButton sets it again.
	/// </summary>
	private bool reFindMatch = true;
	/// <summary>
	/// Room id, not index, that is waiting for unlock confirmation; a value of -1 makes
	/// UnlockTableConfirm return at once.
	/// </summary>
	public int unlockTableId = -1;
	/// <summary>
	/// Holds the statistics last fetched for another player by GetProfileInfoStatisticsFriend.
	/// </summary>
	private Statistics friendStat = new Statistics();
	public bool callMetaData;

	public GameObject minorUpdatePopUp, majorUpdatePopUp;

	public Text tmpText;

	public PreferenceSaveLoadClass saveItem;

	/// <summary>
	/// Stored so a running countdown can be stopped. Start creates both, MatchFoundNoServer
	/// replaces _countDownNoServer, and CloseCreateRoomAfter101 stops _countDown.
	/// </summary>
	private IEnumerator _countDownNoServer, _countDown;
	/// <summary>
	/// When true at the end of CountDownNoServer, the create-room panel closes instead of the game
	/// scene loading. OnFindMatchButton, MatchLeave and LeaveMatch set it to false.
	/// </summary>
	private bool leaveNoServer;
	/// <summary>
	/// When false, the next CountDownNoServer finish neither loads nor closes, and resets this flag
	/// to true. LeaveMatch clears it once the server answers.
	/// </summary>
	public bool leaveNoServerCheck = true;
	/// <summary>
	/// Table index remembered when the unlock price was too high, so StoreMenuBackButtonPressed can
	/// reopen the prompt for it.
	/// </summary>
	private int openUnlockRoomAfterPurchase_tableId;
	/// <summary>
	/// One retry counter shared by every request in this class: errors raise it, any success sets
	/// it to 0, and the requests that retry stop once it passes 10.
	/// </summary>
	private int requestLimit;
	/// <summary>
	/// The server's new gold total from the last successful watch-and-earn bonus; CollectRewardedAd
	/// copies it into the profile.
	/// </summary>
	private long _bonusGold;
	/// <summary>
	/// Enumerator of the running invite countdown, kept for StopCountdownLobbyInvite.
	/// </summary>
	private IEnumerator countdownLobbyInvite;
	/// <summary>
	/// Handshake with LoadingCoroutine: that coroutine sets this flag to true and shows the
	/// overlay, and the overlay hides once a callback sets it to false.
	/// </summary>
	public bool smallLoadingBool = true;
	/// <summary>
	/// MatchFound and MatchFoundNoServer set this to false; every path that opens or resets the
	/// create-room panel sets it back to true.
	/// </summary>
	public bool leavelobby = true;

	/// <summary>
	/// Shows the minor-update popup with its PopUpCome animation; OnMajorUpdate does the same for
	/// the major-update popup.
	/// </summary>
	public void OnMinorUpdate()
	{
		minorUpdatePopUp.SetActive(true);
		minorUpdatePopUp.GetComponent<Animator>().Play("PopUpCome");
	}

	public void OnMajorUpdate()
	{
		majorUpdatePopUp.SetActive(true);
		majorUpdatePopUp.GetComponent<Animator>().Play("PopUpCome");
	}

    /// <summary>
    /// Subscribes to match, animation and GameSparks message events, and through HandleAdInit to
    /// the ad events. OnDisable removes each one so the handlers do not pile up across enables.
    /// </summary>
    void OnEnable()
    {
		if(MonoSingleton<UltimateController>.Instance != null)
		{
			MonoSingleton<UltimateController>.Instance.popUpAvail = true;
		}

		if(Listener.Instance != null)
		{
			// Listener events are subscribed only when Listener.Instance exists; OnDisable checks
			// the same condition before removing them.
			Listener.matchFound += MatchFound;
			Listener.matchFoundNoServer += MatchFoundNoServer;
			Listener.matchLeave += MatchLeave;
		}

		
		// CloseCreateRoomHelper runs on every AnimatorEvent.animFinish, hiding the create-room
		// panel and resetting its search widgets.
		AnimatorEvent.animFinish += CloseCreateRoomHelper;

		MatchFoundMessage.Listener += OnMatchFoundMessage;
		MatchNotFoundMessage.Listener += OnMatchNotFoundMessage;

		UploadCompleteMessage.Listener += GetUploadMessage;

		// The daily-bonus panel starts hidden in both branches; CheckDailyBonus, called later from
		// Start, shows it when a gift is pending.
		if(MonoSingleton<UltimateController>.Instance != null && MonoSingleton<UltimateController>.Instance.giftTaken)
		{
			dailyBonus.SetActive(false);
		}
		else
		{
			dailyBonus.SetActive(false);
		}

		// While isFirstSession is false the tutorial shows and the flag is set to true, so the
		// tutorial appears once for each UltimateController lifetime.
		if(MonoSingleton<UltimateController>.Instance != null && !MonoSingleton<UltimateController>.Instance.isFirstSession)
		{
			tutor.SetActive(true);
			MonoSingleton<UltimateController>.Instance.isFirstSession = true;
		}
		else
		{
			tutor.SetActive(false);
		}

		// Runs on each enable and registers the ad handlers again; this pairs with their removal
		// in OnDisable.
		HandleAdInit();
    }
	
	void OnDisable()
	{
		// popUpAvail stays false while the menu is disabled.
		if(MonoSingleton<UltimateController>.Instance != null)
		{
			MonoSingleton<UltimateController>.Instance.popUpAvail = false;
		}

		if(Listener.Instance != null)
		{
			Listener.matchFound -= MatchFound;
			Listener.matchFoundNoServer -= MatchFoundNoServer;
			Listener.matchLeave -= MatchLeave;
		}

		
		AnimatorEvent.animFinish -= CloseCreateRoomHelper;

		MatchFoundMessage.Listener -= OnMatchFoundMessage;
		MatchNotFoundMessage.Listener -= OnMatchNotFoundMessage;
		
		UploadCompleteMessage.Listener -= GetUploadMessage;

		if (this.rewardBasedVideo != null)
		{
			// Raised when an ad is loaded into the RewardBasedVideoAd.
			this.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
			// Raised when an ad fails to load into the RewardBasedVideoAd.
			this.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
			// Raised when an ad opens an overlay that covers the screen.
			this.rewardBasedVideo.OnAdOpening -= this.HandleRewardBasedVideoOpened;
			// Raised when the ad starts to play.
			this.rewardBasedVideo.OnAdStarted -= this.HandleRewardBasedVideoStarted;
			// Raised when the user should be rewarded for watching a video.
			this.rewardBasedVideo.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
			// Raised when the RewardBasedVideoAd is closed.
			this.rewardBasedVideo.OnAdClosed -= this.HandleRewardBasedVideoClosed;
			// Raised when the RewardBasedVideoAd will throw application into background
			this.rewardBasedVideo.OnAdLeavingApplication -= this.HandleRewardBasedVideoClicked;

			// HandleOnAdFailedToLoad is a second handler for the failure event that GetHandlers
			// registers, so it is removed here as well.
			this.rewardBasedVideo.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
		}

		// Stops every pending Invoke and InvokeRepeating on this component, including
		// UpdateFriends, PlayAvatarEffectAnim and any scheduled retry.
		CancelInvoke();
	}
	

	/// <summary>
	/// Runs as a coroutine so the normal path can wait for the app to return from the background
	/// before sending requests. Exactly one of three branches runs: resume a single-player game,
	/// rejoin a real-time session, or start the menu normally. The error popups after the branches
	/// are checked in every case.
	/// </summary>
	IEnumerator Start()
	{
		Debug.Log("main menu start   -  noServerCountinue: " + MonoSingleton<UltimateController>.Instance.noServerCountinue + "  -  isDisconnected: " + MonoSingleton<UltimateController>.Instance.isDisconnected + "  -  unnecessaryStartGameFlag: " + MonoSingleton<UltimateController>.Instance.UnnecessaryStartGameFlag + "  -  connectionError: " + MonoSingleton<UltimateController>.Instance.connectionError);

		// Per-game flags on UltimateController are reset each time the menu starts.
		MonoSingleton<UltimateController>.Instance.newPlayerLock = false;
		MonoSingleton<UltimateController>.Instance.GameEndOnlinePlay = false;
		MonoSingleton<UltimateController>.Instance.GameEndForJackpot = false;
		// A player counts as new while isFirstGame is false and at most one session has been
		// counted; Play Now in OpenCrateRoom then skips the room picker.
		if(!MonoSingleton<UltimateController>.Instance.isFirstGame && MonoSingleton<UltimateController>.Instance.sessionCount <= 1)
		{
			MonoSingleton<UltimateController>.Instance.isNewPlayer = true;
		}
		MonoSingleton<UltimateController>.Instance.jackpot_rematch = 0;
		MonoSingleton<UltimateController>.Instance.resumeFromGameEnd = false;
		MonoSingleton<UltimateController>.Instance.isGameEnd = false;
		MonoSingleton<UltimateController>.Instance.BEKLE = false;
		MonoSingleton<UltimateController>.Instance.inGameBugflag = false;

		// Resumes a single-player game only if the checkTime stamp is less than 30 seconds old.
		// For example, a stamp from 20 s ago goes straight to scene 3, while one from 40 s ago
		// falls through to the next branch.
		if(MonoSingleton<UltimateController>.Instance.noServerCountinue &&
			MonoSingleton<UltimateController>.Instance.checkTime.AddSeconds(30) > DateTime.Now)
		{
			Debug.Log("load no server game");
			smallLoading.SetActive(true);
			
			MonoSingleton<UltimateController>.Instance.UnnecessaryStartGameFlag = true;
			MonoSingleton<UltimateController>.Instance.isDisconnected = true;
			MonoSingleton<UltimateController>.Instance.noServerGame = true;

			SceneManager.LoadScene(3);
		}
		else if(MonoSingleton<UltimateController>.Instance.isDisconnected &&
				!MonoSingleton<UltimateController>.Instance.connectionError &&
				!MonoSingleton<UltimateController>.Instance.UnnecessaryStartGameFlag &&
				!MonoSingleton<UltimateController>.Instance.LoadGame)
		{
			smallLoading.SetActive(true);

			// This player's peerId comes from whichever of the two lobby participants has the
			// profile's playerId; the initial value of 1 is overwritten in both branches, and the
			// lobby must hold two participants.
			int peerId = 1;
            if(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].playerId == MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId)
            {
                peerId = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].peerId;
            }
            else
            {
                peerId = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].peerId;
            }

			// resumeGameInitCame is set false on this path and true on the normal path.
			// isDisconnected is cleared before StartNewRtSession, so this branch is not taken
			// again on the next Start.
			MonoSingleton<UltimateController>.Instance.resumeGameInitCame = false;
            MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId = peerId;

			MonoSingleton<UltimateController>.Instance.isDisconnected = false;
            MonoSingleton<GSHelper>.Instance.StartNewRtSession(MonoSingleton<UltimateController>.Instance.lobbyClass);
			Debug.Log("starting new session with peerId: " + peerId);

			SceneManager.LoadScene(3);
		}
		else
		{
			UnityEngine.Debug.Log("main menu start else");
			// The game scene is preloaded with activation held back, and StartScene later releases
			// it. If this call has not run, StartScene has no operation to finish.
			AsyncLoadScene(3);

			MonoSingleton<UltimateController>.Instance.isDisconnected = false;
            MonoSingleton<UltimateController>.Instance.noServerCountinue = false;
            MonoSingleton<UltimateController>.Instance.noServerGame = false;
            MonoSingleton<UltimateController>.Instance.resumeGameInitCame = true;

			// Creates fresh enumerators so that CloseCreateRoomAfter101 and MatchFoundNoServer
			// have something to stop.
			_countDown = CountDown(3);
        	_countDownNoServer = CountDownNoServer();

			// No request is sent until UltimateController.background is false.
			yield return new WaitUntil(() => !MonoSingleton<UltimateController>.Instance.background);

			// The overlay stays until a callback, such as GetMetaData at the end of the
			// GetProfileInfo chain, sets smallLoadingBool to false. GetProfileInfo(true, false)
			// takes the bank path and skips the statistics texts.
			StartCoroutine(LoadingCoroutine());

			// Requests
			GetProfileInfo(true, false);
			GetFriends();
			CheckDailyBonus();
			LeaderboardMultiple(0, true, false);
			LeaderboardMultiple(1, true, false);

			if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
			{
				MonoSingleton<FBHelper>.Instance.GetFacebookPic();
				Invoke("InsertFBProfilePic", 3);
			}

			// Friends and leaderboards refresh every 180 s; the avatar effect plays 1 s after
			// start and then every 30 s. CancelInvoke in OnDisable stops both.
			InvokeRepeating("UpdateFriends", 180, 180);
			isSocialCalled = true;
			InvokeRepeating("PlayAvatarEffectAnim", 1, 30);

			// The popup opens only if the rating prompt has not been answered, the session count
			// is at least 2 and dailyWin is at least 50. For example, session 3 with a dailyWin of
			// 40 shows only the button.
			if(!MonoSingleton<UltimateController>.Instance.showRateUs && MonoSingleton<UltimateController>.Instance.sessionCount >= 2
				&& MonoSingleton<UltimateController>.Instance.dailyWin >= 50)
			{
				rateUsPopUp.SetActive(true);
				rateUsPopUp.transform.GetChild(1).GetChild(5).GetComponent<Text>().text = "Would you like rate us in Google Play and win " + MonoSingleton<UltimateController>.Instance.rateBonus.ToString() + " chips?";
			}

			// Until the rate-us prompt is answered, the rate button takes the place of the
			// watch-and-earn button; after that, the watch-and-earn button shows.
			if(!MonoSingleton<UltimateController>.Instance.showRateUs)
			{
				rateUsButton.SetActive(true);
				WatchEarnButton.gameObject.SetActive(false);
				rateUsPopUp.transform.GetChild(1).GetChild(5).GetComponent<Text>().text = "Would you like rate us in Google Play and win " + MonoSingleton<UltimateController>.Instance.rateBonus.ToString() + " chips?";
			}
			else
			{
				WatchEarnButton.gameObject.SetActive(true);
				rateUsButton.SetActive(false);
			}

			// A pending level-up from the last game shows at once; LoadingCoroutine checks the
			// same flag again when the overlay hides.
			if(MonoSingleton<UltimateController>.Instance.showLevelUp)
			{
				this.LevelUp();
			}
		}

		// Set values
		MonoSingleton<UltimateController>.Instance.inGameFindPlayer = false;
		// A PlayerFindingState of 0 means no match has been found yet; CloseCreateRoom uses this
		// state to pick its cancel path.
		MonoSingleton<UltimateController>.Instance.PlayerFindingState = 0;

		// Each error flag is shown once and then cleared, so the next Start of the menu does not
		// show the popup again.
		if(MonoSingleton<UltimateController>.Instance.connectionError)
		{
			connectionErrorPopUp.SetActive(true);
			connectionErrorPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Connection error! Check your connection to continue playing";
			connectionErrorPopUp.GetComponent<Animator>().Play("PopUpCome");
			MonoSingleton<UltimateController>.Instance.connectionError = false;
		}

		if(MonoSingleton<UltimateController>.Instance.timeoutError)
		{
			connectionErrorPopUp.SetActive(true);
			connectionErrorPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "You lost the game due to consecutive timeouts!";
			connectionErrorPopUp.GetComponent<Animator>().Play("PopUpCome");
			MonoSingleton<UltimateController>.Instance.timeoutError = false;
		}
	}

	/// <summary>
	/// Invoked every 30 s from Start.
	/// </summary>
	void PlayAvatarEffectAnim()
	{
		avatarMask.GetComponent<Animator>().Play("CreateRoomAvatarEffect");
	}

	/// <summary>
	/// Builds the daily-bonus panel from dailyBonusClass when the gift has not been taken. It marks
	/// past days as completed, highlights today, writes the amounts and totals, and shows the extra
	/// Facebook bonuses or the connect prompt. A dayCount of 0 only marks the gift as taken.
	/// </summary>
	void CheckDailyBonus()
	{
		if(!MonoSingleton<UltimateController>.Instance.giftTaken)
		{
			// For Facebook players, the double-reward button waits until an ad has loaded;
			// HandleRewardBasedVideoLoaded enables it again.
			if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
			{
				dailyBonusAdButton.interactable = false;
			}

			// Marks the days before today as completed, so a dayCount of 3 marks indices 1 and 0.
			// Indices above 5 are skipped: a dayCount of 10 starts at 8, but only 5 down to 0
			// change. A dayCount of 0 or 1 makes no pass.
			for(int i = MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayCount - 2; i >= 0; i--)
			{
				if(i < 6)
				{
					Debug.Log("i: " + i);
					dailyBonusDays[i].Completed.SetActive(true);
					dailyBonusDays[i].Normal.SetActive(false);
				}
			}

			// The return comes after the loop, which does not run for a dayCount of 0, and before
			// index dayCount - 1 would become -1.
			if(MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayCount == 0)
			{
				MonoSingleton<UltimateController>.Instance.giftTaken = true;
				return;
			}

			// Past day 7, the labels shift by dayCount % 7 and the highlight stays on the last
			// slot. For example, a dayCount of 10 gives labels Day 4 to Day 10 and sets the stored
			// dayCount on UltimateController to 7, which selects index 6.
			if(MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayCount > 7)
			{
				for(int j = 0; j < 7; j++)
				{
					dailyBonusDays[j].DayText.text = "Day " + (j + 1 + MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayCount % 7);
				}
				MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayCount = 7;
			}

			// Today's slot is index dayCount - 1, so a dayCount of 3 selects the third day.
			dailyBonusDays[MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayCount - 1].Selected.gameObject.SetActive(true);
			dailyBonusDays[MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayCount - 1].Normal.gameObject.SetActive(false);

			dailBonusBonuses[0].transform.GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayBonus.ToString();
			dailBonusBonuses[2].transform.GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.dailyBonusClass.levelBonus.ToString();
			// The guest total is the day bonus plus the level bonus, for example 100 + 50 = 150;
			// the Facebook branch overwrites it.
			dailBonusGoldText.text = (MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayBonus  + MonoSingleton<UltimateController>.Instance.dailyBonusClass.levelBonus).ToString();

			if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
			{
				dailBonusBonuses[4].transform.GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.dailyBonusClass.likeBonus.ToString();
				dailBonusBonuses[6].transform.GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.dailyBonusClass.friendBonus.ToString();
				dailBonusBonuses[3].SetActive(true);
				dailBonusBonuses[4].SetActive(true);
				dailBonusBonuses[5].SetActive(true);
				dailBonusBonuses[6].SetActive(true);
				dailBonusGoldText.text = (MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayBonus  + MonoSingleton<UltimateController>.Instance.dailyBonusClass.levelBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.friendBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.likeBonus).ToString();
				// The shared reward shown is twice the four-part total, the same doubling
				// DailyGiftCollect applies for Ads: 100 + 50 + 30 + 20 = 200, shown as 400.
				dailBonusGoldShareText.text = ((MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayBonus  + MonoSingleton<UltimateController>.Instance.dailyBonusClass.levelBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.friendBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.likeBonus) * 2).ToString();

				dailyBonusShareText.text = "WATCH AD &\nDOUBLE REWARD";
				dailyBonusShareGoldIcon.SetActive(true);
			}
			else
			{
				// Guests have no extra slots, so the three base slots move 400 units to the right;
				// every call of CheckDailyBonus moves them another 400.
				dailBonusBonuses[0].transform.localPosition = new Vector3(dailBonusBonuses[0].transform.localPosition.x + 400f, dailBonusBonuses[0].transform.localPosition.y, dailBonusBonuses[0].transform.localPosition.z);
				dailBonusBonuses[1].transform.localPosition = new Vector3(dailBonusBonuses[1].transform.localPosition.x + 400f, dailBonusBonuses[1].transform.localPosition.y, dailBonusBonuses[1].transform.localPosition.z);
				dailBonusBonuses[2].transform.localPosition = new Vector3(dailBonusBonuses[2].transform.localPosition.x + 400f, dailBonusBonuses[2].transform.localPosition.y, dailBonusBonuses[2].transform.localPosition.z);
				
				dailyBonusShareText.text = "CONNECT WITH FB &\nGET MORE BONUSES";
				dailyBonusShareGoldIcon.SetActive(false);
				dailBonusGoldShareText.gameObject.SetActive(false);
			}

			dailBonusBonuses[0].SetActive(true);
			dailBonusBonuses[1].SetActive(true);
			dailBonusBonuses[2].SetActive(true);

			dailyBonus.SetActive(true);
		}		
		else
		{
			dailyBonus.SetActive(false);
		}
	}

	/// <summary>
	/// Called by a 3 s Invoke after GetFacebookPic; it copies whatever facebookProfilePicture holds
	/// at that moment into the three avatar images.
	/// </summary>
	void InsertFBProfilePic()
	{
		avatar.sprite = MonoSingleton<UltimateController>.Instance.facebookProfilePicture;
		profileMenuAvatar.sprite = MonoSingleton<UltimateController>.Instance.facebookProfilePicture;
		accountSettingAvatar.GetComponent<Image>().sprite = MonoSingleton<UltimateController>.Instance.facebookProfilePicture;
	}

	/// <summary>
	/// Copies the profile into the header, profile menu, create-room and account-settings views;
	/// sprites load from Resources by the avatar, frame and charm ids.
	/// </summary>
	void InsertPlayerInfo()
	{
		level.text = MonoSingleton<UltimateController>.Instance.playerProfileClass.level.ToString("N0");

		Utilities.InsertName(MonoSingleton<UltimateController>.Instance.playerProfileClass.displayName, nameText.gameObject);
		Utilities.InsertName(MonoSingleton<UltimateController>.Instance.playerProfileClass.displayName, profileMenuNameText.gameObject);
		Utilities.InsertName(MonoSingleton<UltimateController>.Instance.playerProfileClass.displayName, createRoomItem.MyName.gameObject);
		Utilities.InsertName(MonoSingleton<UltimateController>.Instance.playerProfileClass.displayName, accountSettingsName);

		Utilities.InsertGold(gold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
		Utilities.InsertGold(profileMenuGoldText.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
		Utilities.InsertGold(profileMenuGold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);

		// The icon's x follows the length of the gold text: under 4 characters gives 91, 4 or 5
		// characters give 101, and 6 or more give 120. Update repositions this icon every frame
		// from the header gold text.
		int x = 91;
		if(profileMenuGoldText.text.Length >= 4)
		{
			x = 101;
		}
		if(profileMenuGoldText.text.Length >= 6)
		{
			x = 120;
		}
		profileMenuGoldIcon.transform.localPosition = new Vector3(x, profileMenuGoldIcon.transform.localPosition.y, profileMenuGoldIcon.transform.localPosition.z);

		avatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.avatarId, typeof(Sprite));
		frame.sprite = (Sprite)Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.frameId, typeof(Sprite));
		charm.sprite = (Sprite)Resources.Load("Profile/Charms/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.charmId, typeof(Sprite));

		profileMenuLevel.text = MonoSingleton<UltimateController>.Instance.playerProfileClass.level.ToString();
		profileMenuAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.avatarId, typeof(Sprite));
		profileMenuFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.frameId, typeof(Sprite));
		profileMenuCharm.sprite = (Sprite)Resources.Load("Profile/Charms/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.charmId, typeof(Sprite));

		accountSettingFrame.GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.frameId, typeof(Sprite));
	}

	/// <summary>
	/// Polls the two ad reward flags so their requests run on the main thread, then refreshes the
	/// gold texts and icon positions from the profile every frame.
	/// </summary>
	void Update()
	{
		if(dailyBonusAd2)
		{
			Debug.Log("dailyBonusAd2 true");
			dailyBonusAd2 = false;
			// The daily collect goes through GiftCollect with a 0.1 s delay.
			Invoke("GiftCollect", 0.1f);
		}
		if(WatchEarnAd2)
		{
			Debug.Log("WatchEarnAd2 true");
			WatchEarnAd2 = false;
			SendWatchEarnRequest();
		}

		if(MonoSingleton<UltimateController>.Instance.playerProfileClass != null)
		{
			Utilities.InsertGold(gold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
			Utilities.InsertGold(profileMenuGold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
			Utilities.InsertGold(createRoomItem.MyGoldText, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);

			// The icons move left 10 units for each extra character, or 7 for the create-room
			// icon. A 5-character gold text gives -(4*10) - 35 = -75 and -(4*7) - 35 = -63. The
			// profile-menu icon takes its y and z from the header icon.
			goldIcon.transform.localPosition = new Vector3(-(gold.text.Length - 1) * 10 - 35f, goldIcon.transform.localPosition.y, goldIcon.transform.localPosition.z);
			createRoomItem.MyGoldIcon.transform.localPosition = new Vector3(-(gold.text.Length - 1) * 7 - 35f, createRoomItem.MyGoldIcon.transform.localPosition.y, createRoomItem.MyGoldIcon.transform.localPosition.z);
			profileMenuGoldIcon.transform.localPosition = new Vector3(-(gold.text.Length - 1) * 10 - 35f, goldIcon.transform.localPosition.y, goldIcon.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Parameterless wrapper so Invoke can collect the doubled Ads bonus.
	/// </summary>
	void GiftCollect()
	{
		DailyGiftCollect("Ads");
	}

	// Invoke calls only methods without parameters; a retry that needs its arguments waits here.
	IEnumerator RetryCoroutine(float delay, Action retry)
	{
		yield return new WaitForSeconds(delay);
		retry();
	}

	/// <summary>
	/// When the server-reported quota is used up, this shows the wait time; otherwise it marks the
	/// ad as watch-and-earn and shows or requests it.
	/// </summary>
	public void WatchEarnButtonPressed()
	{
		if(_remainingVideoCount <= 0)
		{
			int seconds = _nextVideoMs / 1000;
            int minutes = seconds / 60;
            int hours = minutes / 60;

			// Splits the milliseconds into whole hours and the minutes left over. For example,
			// 5,400,000 ms gives 1 hour and (5,400,000 - 3,600,000) / 60,000 = 30, shown as 1
			// Hours and 30 Minutes; 1,500,000 ms gives 25 Minutes.
			int minutesOnly = (_nextVideoMs - (hours * 3600000)) / 60000;
			string stringTime;

			if(hours == 0)
			{
				stringTime = string.Format("{0:00} Minutes", minutesOnly);
			}
			else
			{
				stringTime = string.Format("{0:0} Hours and {1:00} Minutes", hours, minutesOnly);
			}

			WatchEarnError.SetActive(true);
			WatchEarnError.GetComponent<Animator>().Play("PopUpCome");
			WatchEarnError.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "You have reached maximum number ads that can be wathed. Plase wait " + stringTime + " to watch another";
		}
		else
		{
			WatchEarnTutor.SetActive(false);
			// dailyBonusAd is cleared so the reward and close callbacks treat this ad as
			// watch-and-earn only.
			dailyBonusAd = false;
			WatchEarnAd = true;
			ShowAd();
		}
	}

	/// <summary>
	/// Loads scene 3 directly, separately from the preloaded operation that AsyncLoadScene holds.
	/// </summary>
	public void PlayNow()
	{
		Debug.Log("play now load scene");
		SceneManager.LoadScene(3);
	}

	/// <summary>
	/// The first call fetches both leaderboards behind the overlay. Later calls open the social
	/// view with ActivateSocial(true), while OpenSocialMenu passes false.
	/// </summary>
	public void SocialBonusButtonPressed()
	{
		if(!isSocialCalled)
		{
			StartCoroutine(LoadingCoroutine());
			LeaderboardMultiple(0, true, false);
			LeaderboardMultiple(1, true, false);
			isSocialCalled = true;
		}
		else
		{
			socialController.ActivateSocial(true);
		}
		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("PlayWithFriends"));
	}

	/// <summary>
	/// Hides the panel and marks the gift as taken before the server answers. Facebook players
	/// collect with ConnectSocial, which adds all four bonuses; guests collect with no name, which
	/// adds the day and level bonuses only.
	/// </summary>
	public void CollectButtonPressed()
	{
		dailyBonus.SetActive(false);
		MonoSingleton<UltimateController>.Instance.giftTaken = true;

		if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
		{
			DailyGiftCollect("ConnectSocial");
		}
		else
		{
			DailyGiftCollect();
		}
	}
	
	/// <summary>
	/// For Facebook players this shows the double-reward ad, and for guests it starts a Facebook
	/// login; giftTaken is set in both cases.
	/// </summary>
	public void ShareButtonPressed()
	{
		MonoSingleton<UltimateController>.Instance.giftTaken = true;

		if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
		{
			dailyBonusAd = true;
			WatchEarnAd = false;
			ShowAd();
		}
		else
		{
			MonoSingleton<FBHelper>.Instance.FacebookLogin(OnFacebookLogin);
		}
	}

	/// <summary>
	/// Statistics are fetched only once; later openings call ProfileMenuButtonPressed(1) on the
	/// data already loaded.
	/// </summary>
	public void OpenProfileMenu()
	{
		tutor.SetActive(false);
		profileController.InsertOverviewInfo();
		
		if(!isStatisticsCalled)
		{
			StartCoroutine(LoadingCoroutine());
			GetProfileInfoStatistics();
			isStatisticsCalled = true;
		}
		else
		{
			profileController.ProfileMenuButtonPressed(1);
		}

		profileMenu.SetActive(true);

		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Profile").SetEventLabel("Overview"));
	}

	public void OpenStoreMenu()
	{
		Utilities.InsertGold(ShopBalanceText.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
		storeMenu.SetActive(true);

		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Shop"));
	}

	/// <summary>
	/// Closing the store reopens the unlock prompt for the remembered table only when the flag is
	/// 2, then clears the flag.
	/// </summary>
	public void StoreMenuBackButtonPressed()
	{
		storeMenu.SetActive(false);
		if(openUnlockRoomAfterPurchase == 2)
		{
			UnlockTableButtonPressed(openUnlockRoomAfterPurchase_tableId);
			openUnlockRoomAfterPurchase = 0;
		}
	}

	/// <summary>
	/// The Animator isOpen flags mirror settingsClass. Index 2 is not set here, while
	/// GetProfileInfo sets indices 0 to 7 when it refreshes an open menu.
	/// </summary>
	public void OpenSettingsMenu()
	{
		// Facebook players see settingsMenuGuestAccount and guests see
		// settingsMenuFacebookAccount, as these two branches set them.
		if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
		{
			settingsMenuFacebookAccount.SetActive(false);
			settingsMenuGuestAccount.SetActive(true);
		}
		else
		{
			settingsMenuFacebookAccount.SetActive(true);
			settingsMenuGuestAccount.SetActive(false);
		}

		settingsMenu.SetActive(true);

		allSettings[0].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.sounds);
		allSettings[1].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.batterySaver);
		allSettings[3].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.friendRequest);
		allSettings[4].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.emoticons);
		allSettings[5].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.notifications);
		allSettings[6].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.friendNotifications);
		allSettings[7].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.challengeRequests);
		allSettings[8].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.vibration);

		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Settings"));
	}

	/// <summary>
	/// Back first closes the account-settings subpanel if it is open. Only a later press saves the
	/// profile and settings through USER_PREFERENCES and closes the menu.
	/// </summary>
	public void SettingsMenuBackButtonPressed()
	{
		if(isAccountSettingOpen)
		{
			settingsMenu.GetComponent<Animator>().Play("CloseAccountSettings");
			Invoke("AccountSettingActivate", 0.2f);
			isAccountSettingOpen = false;
		}
		else
		{
			saveItem = new PreferenceSaveLoadClass();
			saveItem.profile = MonoSingleton<UltimateController>.Instance.playerProfileClass;
			saveItem.settings = MonoSingleton<UltimateController>.Instance.settingsClass;
			SaveLoad("Save", saveItem, false);
			settingsMenu.SetActive(false);
		}
	}

	/// <summary>
	/// Set by SettingsMenuAccountSettingsPressed and cleared by the back button.
	/// </summary>
	bool isAccountSettingOpen;

	void AccountSettingActivate()
	{
	}

	/// <summary>
	/// Each id flips one setting and its switch animation; an id of 2, or any id not listed,
	/// changes nothing. Changes are saved only when SettingsMenuBackButtonPressed closes the menu.
	/// </summary>
	public void SettingsMenuOpenClose(int id)
	{
		switch (id)
		{
			case 0:
				MonoSingleton<UltimateController>.Instance.settingsClass.sounds = !MonoSingleton<UltimateController>.Instance.settingsClass.sounds;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.sounds);
				break;
			case 1:
				MonoSingleton<UltimateController>.Instance.settingsClass.batterySaver = !MonoSingleton<UltimateController>.Instance.settingsClass.batterySaver;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.batterySaver);
				// Battery saver caps the frame rate at 40; otherwise it is 60.
				Application.targetFrameRate = MonoSingleton<UltimateController>.Instance.settingsClass.batterySaver == true ? 40 : 60;
				break;
			case 3:
				MonoSingleton<UltimateController>.Instance.settingsClass.friendRequest = !MonoSingleton<UltimateController>.Instance.settingsClass.friendRequest;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.friendRequest);
				break;
			case 4:
				MonoSingleton<UltimateController>.Instance.settingsClass.emoticons = !MonoSingleton<UltimateController>.Instance.settingsClass.emoticons;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.emoticons);
				break;
			case 5:
				MonoSingleton<UltimateController>.Instance.settingsClass.notifications = !MonoSingleton<UltimateController>.Instance.settingsClass.notifications;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.notifications);
				break;
			case 6:
				MonoSingleton<UltimateController>.Instance.settingsClass.friendNotifications = !MonoSingleton<UltimateController>.Instance.settingsClass.friendNotifications;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.friendNotifications);
				break;
			case 7:
				MonoSingleton<UltimateController>.Instance.settingsClass.challengeRequests = !MonoSingleton<UltimateController>.Instance.settingsClass.challengeRequests;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.challengeRequests);
				break;
			case 8:
				MonoSingleton<UltimateController>.Instance.settingsClass.vibration = !MonoSingleton<UltimateController>.Instance.settingsClass.vibration;
				allSettings[id].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.vibration);
				break;
		}
	}

	public void SettingsMenuAccountSettingsPressed()
	{
		isAccountSettingOpen = true;
		settingsMenu.GetComponent<Animator>().Play("OpenAccountSettings");
	}

	/// <summary>
	/// The overlay shows until 2 s after the login callback.
	/// </summary>
	public void SettingsMenuConnectFacebook()
	{
		smallLoading.SetActive(true);
		MonoSingleton<FBHelper>.Instance.FacebookLogin(OnSettingsFacebookLogin);
	}

	void OnSettingsFacebookLogin(bool success)
	{
		if(success)
		{
			MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = true;
			MonoSingleton<UltimateController>.Instance.isFacebookLogBefore = true;
			// A successful login reloads scene 2, the build index that GetMetaData checks for the
			// menu.
			SceneManager.LoadScene(2);
		}

		Invoke("HideSmallLoading", 2f);
	}

	/// <summary>
	/// Unity treats a destroyed object as null, so this check also covers an overlay that no longer
	/// exists.
	/// </summary>
	void HideSmallLoading()
	{
		if(smallLoading != null)
		{
			smallLoading.SetActive(false);
		}
	}

	public void SettingMenuLogoutButtonPressed()
	{
		smallLoading.SetActive(true);
		MonoSingleton<FBHelper>.Instance.FacebookLogout(OnFacebookLogOut);
	}

	/// <summary>
	/// After logout, both Facebook flags are cleared and scene 1 loads.
	/// </summary>
	void OnFacebookLogOut()
	{
		MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = false;
		MonoSingleton<UltimateController>.Instance.isFacebookLogBefore = false;
		smallLoading.SetActive(false);
		SceneManager.LoadScene(1);
	}

	/// <summary>
	/// The first opening fetches the inbox behind the overlay. A pending newInboxMessage calls
	/// GetInboxInfo once; otherwise the stored inbox is only activated.
	/// </summary>
	public void OpenInbox()
	{
		if(!isInboxCalled)
		{
			StartCoroutine(LoadingCoroutine());
			GetProfileInfoInbox();
			isInboxCalled = true;
		}
		else if(newInboxMessage)
		{
			inboxController.GetInboxInfo();
			newInboxMessage = false;
		}
		else
		{
			inboxController.ActivateInbox();
		}

		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Inbox"));
	}

	public void OpenSocialMenu()
	{
		if(!isSocialCalled)
		{
			StartCoroutine(LoadingCoroutine());
			LeaderboardMultiple(0, true, false);
			LeaderboardMultiple(1, true, false);
			isSocialCalled = true;
		}
		else
		{
			socialController.ActivateSocial(false);
		}

		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Leaderboard"));
	}

	/// <summary>
	/// bankBool chooses between BankController.OpenBank behind the overlay and ActivateBank.
	/// </summary>
	public void OpenBank()
	{
		if(bankBool)
		{
			StartCoroutine(LoadingCoroutine());
			bankController.OpenBank();
		}
		else
		{
			bankController.ActivateBank();
		}

		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Bank"));
	}

	/// <summary>
	/// ImageCoroutine takes the screenshot and opens the menu, and the title is reset to Bug
	/// Report.
	/// </summary>
	public void OpenHelp()
	{
		StartCoroutine(ImageCoroutine());

		bugTitleText.text = "Bug Report";
		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Help"));
	}

	/// <summary>
	/// ScreenShot runs first and the menu appears one frame later; the coroutine then waits until
	/// UltimateController.bug is not null before placing the sprite.
	/// </summary>
	IEnumerator ImageCoroutine()
	{
		MonoSingleton<UltimateController>.Instance.ScreenShot();
		yield return null;
		helpMenu.SetActive(true);
		yield return new WaitUntil(() => MonoSingleton<UltimateController>.Instance.bug != null);
		bugImage.sprite = MonoSingleton<UltimateController>.Instance.bug;
	}

	public void HelpMenuBackButtonPressed()
	{
		helpMenu.SetActive(false);
	}

	/// <summary>
	/// An id of 1 shows the bug-report tab and 2 shows the FAQ tab; other ids change nothing.
	/// </summary>
	public void HelpMenuButtonPressed(int id)
	{
		switch(id)
		{
			case 1:
				helpMenuBugReportContent.SetActive(true);
				helpMenuFAQContent.SetActive(false);
				break;
			case 2:
				helpMenuBugReportContent.SetActive(false);
				helpMenuFAQContent.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Sends SEND_USER_FEEDBACK with an empty uploadId and screenshotUrl, so this path attaches no
	/// screenshot; GetUploadMessage sends the same event with an uploadId.
	/// </summary>
	public void HelpConfirmButtonPressed()
	{
		Debug.Log("title: " + bugTitleText.text);
		string body = bugBodyText.text.Trim();
		Debug.Log("body: " + body);
		// The empty check reads the raw text, while the trimmed copy is what goes into the message
		// attribute.
		if(bugBodyText.text == null || bugBodyText.text == string.Empty)
		{
			feedBackPopUp.SetActive(true);
			feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Please fill body part before sending your feedback";
			feedBackPopUp.GetComponent<Animator>().Play("PopUpCome");
		}
		else
		{
	        List<EventAttribute> eventAttributeData = new List<EventAttribute>();

	        EventAttribute eventAttribute;
	        eventAttribute = new EventAttribute();
	        eventAttribute.key = "message";
	        eventAttribute.value = body;
	        eventAttributeData.Add(eventAttribute);

	        eventAttribute = new EventAttribute();
	        eventAttribute.key = "title";
	        eventAttribute.value = bugTitleText.text;
	        eventAttributeData.Add(eventAttribute);

	        eventAttribute = new EventAttribute();
	        eventAttribute.key = "uploadId";
	        eventAttribute.value = string.Empty;
	        eventAttributeData.Add(eventAttribute);

	        eventAttribute = new EventAttribute();
	        eventAttribute.key = "screenshotUrl";
	        eventAttribute.value = string.Empty;
	        eventAttributeData.Add(eventAttribute);

	        eventAttribute = new EventAttribute();
	        eventAttribute.key = "clientVersion";
	        eventAttribute.value = MonoSingleton<UltimateController>.Instance.currentVersion;
	        eventAttributeData.Add(eventAttribute);
			
	        RequestClass.GSRequest("SEND_USER_FEEDBACK", eventAttributeData, (LogEventResponse response) =>
	        {
	            if (response.HasErrors)
	            {
					feedBackPopUp.SetActive(true);
					
					feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "An error occured while sending feedback";
					feedBackPopUp.GetComponent<Animator>().Play("PopUpCome");

					smallLoadingBool = false;
	            }
	            else
	            {
					string json = response.ScriptData.JSON;
					FeedBack feedBack = FSerializer.FromJson<FeedBack>(json);

					if(feedBack.result == "CANNOT_SEND_FREQUENTLY")
					{
						// The wait time rounds up to whole minutes: 150,000 ms is 2.5 minutes,
						// shown as 03 minutes.
						float minutes = feedBack.sendInMillis / 60000.0f;
						minutes = Mathf.Ceil(minutes);

						string stringTime = string.Format("{0:00} minutes", (int)minutes);

						feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "You cannot send feedback this frequent.\n Try in " + stringTime;
					}
					else
					{
						feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Your feedback is successfully sent. Thank you!";
					}
					
					feedBackPopUp.SetActive(true);
					feedBackPopUp.GetComponent<Animator>().Play("PopUpCome");

					smallLoadingBool = false;
	            }
	        });
			
			// Started after the request is sent; LoadingCoroutine sets smallLoadingBool to true,
			// and both reply branches later set it to false.
			StartCoroutine(LoadingCoroutine());
		}
		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Help").SetEventLabel("SendFeedback"));
	}

	/// <summary>
	/// Waits for the end of the frame, resizes the screenshot texture to a width of 1024 at the
	/// screen's aspect ratio, and JPEG-encodes it at quality 70. It keeps a copy in
	/// persistentDataPath and posts the bytes as the form field file to uploadUrl; the reply is
	/// only logged.
	/// </summary>
	public IEnumerator UploadAFile(string uploadUrl)
    {
        yield return new WaitForEndOfFrame();
        // The cast expects bugImage's texture to be a Texture2D, and EncodeToJPG needs that
        // texture to be readable.
        Texture2D tex = (Texture2D)bugImage.mainTexture;
        // The height keeps the screen's ratio: a 1080 by 1920 portrait screen gives (int)(1920 /
        // 1080 * 1024) = 1820.
        TextureScale.Bilinear(tex, 1024, (int)((float)Screen.height / (float)Screen.width * 1024));
        byte[] bytes = tex.EncodeToJPG(70);
        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/aa.jpg", bytes);

        WWWForm form = new WWWForm();
        form.AddField("somefield", "somedata");
        form.AddBinaryData("file", bytes, "screenshot.png", "image/png");
        WWW w = new WWW(uploadUrl, form);
        yield return w;
        if (w.error != null)
        {
            Debug.Log(w.error);
        }
        else
        {
            Debug.Log(w.text);
        }
    }

	/// <summary>
	/// Copies the chosen dropdown option into the feedback title.
	/// </summary>
	public void HelpTitleChange()
	{
		bugTitleText.text = dropdown.options[dropdown.value].text;
	}

	/// <summary>
	/// Toggles FAQ entry id. Opening hides child 1, shows child 2 and sets the flag to true;
	/// closing does the reverse. RePositionHelpFAQ then shifts the layout by 236 units.
	/// </summary>
	public void HelpFAQPressed(int id)
	{
		if(helpFAQBools[id])
		{
			helpFAQs[id].transform.GetChild(1).gameObject.SetActive(true);
			helpFAQs[id].transform.GetChild(2).gameObject.SetActive(false);

			helpFAQBools[id] = false;

			RePositionHelpFAQ(id, false);
		}
		else
		{
			helpFAQs[id].transform.GetChild(1).gameObject.SetActive(false);
			helpFAQs[id].transform.GetChild(2).gameObject.SetActive(true);

			helpFAQBools[id] = true;

			RePositionHelpFAQ(id, true);
		}
	}

	/// <summary>
	/// Opening grows the scroll content by 236 units and moves the opened entry's inner content and
	/// every later entry down by 236 over ten frames; closing does the opposite. Entries are
	/// matched by child index, so the order of helpFAQs must match the children of
	/// helpMenuFAQContentInside.
	/// </summary>
	void RePositionHelpFAQ(int index, bool toBeOpened)
	{
		RectTransform rt = helpMenuFAQContentInside.GetComponent<RectTransform>();

		if(toBeOpened)
		{
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 236f);

			for (int i = 0; i < helpMenuFAQContentInside.transform.childCount; i++)
			{
				Transform entry = helpMenuFAQContentInside.transform.GetChild(i);
				if(i == index)
				{
					Transform entryContent = entry.GetChild(0).GetChild(0);
					StartCoroutine(MoveRotateFast(entryContent.gameObject, new Vector3(entryContent.localPosition.x, entryContent.localPosition.y - 236f, entryContent.localPosition.z)));
				}
				else if(i > index)
				{
					StartCoroutine(MoveRotateFastFAQ(entry.gameObject, new Vector3(entry.localPosition.x, entry.localPosition.y - 236f, entry.localPosition.z)));
				}
			}
		}
		else
		{
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y - 236f);

			for (int i = 0; i < helpMenuFAQContentInside.transform.childCount; i++)
			{
				Transform entry = helpMenuFAQContentInside.transform.GetChild(i);
				if(i == index)
				{
					Transform entryContent = entry.GetChild(0).GetChild(0);
					StartCoroutine(MoveRotateFast(entryContent.gameObject, new Vector3(entryContent.localPosition.x, entryContent.localPosition.y + 236f, entryContent.localPosition.z)));
				}
				if(i > index)
				{
					StartCoroutine(MoveRotateFastFAQ(entry.gameObject, new Vector3(entry.localPosition.x, entry.localPosition.y + 236f, entry.localPosition.z)));
				}
			}
		}
	}

	/// <summary>
	/// Handles a GameSparks upload-complete message. It fetches the uploaded record by uploadId,
	/// then sends feedback carrying that uploadId if the body text is not empty; the reply popups
	/// work as in HelpConfirmButtonPressed.
	/// </summary>
	public void GetUploadMessage(GSMessage message)
    {
        string uploadId = message.BaseData.GetString("uploadId");
		Debug.Log(message.JSONString);
        // The GetUploadedRequest response itself is not read; it only makes the feedback request
        // wait until that reply arrives.
        new GetUploadedRequest().SetUploadId(uploadId).Send((response) =>
        {
			if(bugBodyText.text != null && bugBodyText.text != string.Empty)
			{
				List<EventAttribute> eventAttributeData = new List<EventAttribute>();

				EventAttribute eventAttribute;
				eventAttribute = new EventAttribute();
				eventAttribute.key = "message";
				eventAttribute.value = bugBodyText.text;
				eventAttributeData.Add(eventAttribute);

				eventAttribute = new EventAttribute();
				eventAttribute.key = "title";
				eventAttribute.value = bugTitleText.text;
				eventAttributeData.Add(eventAttribute);

				eventAttribute = new EventAttribute();
				eventAttribute.key = "uploadId";
				eventAttribute.value = uploadId;
				eventAttributeData.Add(eventAttribute);

				eventAttribute = new EventAttribute();
				eventAttribute.key = "screenshotUrl";
				eventAttribute.value = string.Empty;
				eventAttributeData.Add(eventAttribute);

				eventAttribute = new EventAttribute();
				eventAttribute.key = "clientVersion";
				eventAttribute.value = MonoSingleton<UltimateController>.Instance.currentVersion;
				eventAttributeData.Add(eventAttribute);
				
				RequestClass.GSRequest("SEND_USER_FEEDBACK", eventAttributeData, (LogEventResponse response_server) =>
				{
					if (response_server.HasErrors)
					{
						feedBackPopUp.SetActive(true);
				
						feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "An error occured while sending feedback";
						feedBackPopUp.GetComponent<Animator>().Play("PopUpCome");

						smallLoadingBool = false;
					}
					else
					{
						string json = response_server.ScriptData.JSON;
						FeedBack feedBack = FSerializer.FromJson<FeedBack>(json);

						if(feedBack.result == "CANNOT_SEND_FREQUENTLY")
						{
							float minutes = feedBack.sendInMillis / 60000.0f;
							minutes = Mathf.Ceil(minutes);

							string stringTime = string.Format("{0:00} minutes", (int)minutes);

							feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "You cannot send feedback this frequent.\n Try in " + stringTime;
						}
						else
						{
							feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Your feedback is successfully sent. Thank you!";
						}
				
						feedBackPopUp.SetActive(true);
						feedBackPopUp.GetComponent<Animator>().Play("PopUpCome");

						smallLoadingBool = false;
					}
				});
			}
        });
    }

	/// <summary>
	/// Opens the create-room panel. An id of 5 opens room 0 with the leaderboard animation. An id
	/// of 4 is Play Now, which starts the preloaded game for new players and otherwise picks the
	/// best unlocked room. Any other id opens that room index.
	/// </summary>
	public void OpenCrateRoom(int id)
	{
		Debug.Log("id: " + id);
		bool toLeaderboard = false;
		// After the Play Now branch, id is set to -1 so the shared setup below is skipped.
		if(id == 5)
		{
			toLeaderboard = true;
			id = 0;
		}
		else if(id == 4)
		{
			Debug.Log("Play now");
			if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Play").SetEventAction("Facebook").SetEventLabel("PlayNow"));
			}
			else
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Play").SetEventAction("Device").SetEventLabel("PlayNow"));
			}

			// A new player skips the picker: newPlayerLock is set and the scene preloaded in Start
			// is activated.
			if(MonoSingleton<UltimateController>.Instance.isNewPlayer)
			{
				Debug.Log("new player play now");
				MonoSingleton<UltimateController>.Instance.newPlayerLock = true;
				StartScene();
			}
			else
			{

				createRoom.SetActive(true);

				// Worked case: rooms with maxBet 100, 1000 and 10000 that unlock at levels 1, 5
				// and 10, with a player at level 6, give bestRoom 1 and a maxBet of 1000. minBet,
				// the score options and the jackpot text still come from room 0.
				long minBet = MonoSingleton<UltimateController>.Instance.roomClass[0].minBet;
				long maxBet = 0;
				int bestRoom = 0;
				for (int i = 0; i < MonoSingleton<UltimateController>.Instance.roomClass.Count; i++)
				{
					// The comparison uses <=, so on a tie in maxBet the later room wins. If no
					// room is unlocked, maxBet stays 0 and the slider range collapses.
					if(MonoSingleton<UltimateController>.Instance.roomClass[i].unlockLevel <= MonoSingleton<UltimateController>.Instance.playerProfileClass.level && maxBet <= MonoSingleton<UltimateController>.Instance.roomClass[i].maxBet)
					{
						maxBet = MonoSingleton<UltimateController>.Instance.roomClass[i].maxBet;
						bestRoom = i;
						roomIndex = (short)i;
					}
				}

				InsertCreateRoomInfo();
				// Set again after InsertCreateRoomInfo; the loop above has already set it to the
				// same value.
				roomIndex = (short)bestRoom;

				createRoomItem.MinScore1.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[0].ToString();
				createRoomItem.MinScore2.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[0].ToString();
				createRoomItem.MaxScore1.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[1].ToString();
				createRoomItem.MaxScore2.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[1].ToString();
				score = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[0];

				// The starting bet is half of the best room's maxBet, so 1000 gives 500, and the
				// slider starts at the same value.
				MonoSingleton<UltimateController>.Instance.bet = (int)(maxBet / 2);

				Utilities.InsertGold(createRoomItem.CurrentBet.gameObject, MonoSingleton<UltimateController>.Instance.bet);
				Utilities.InsertGold(createRoomItem.MinBet.gameObject, minBet);
				Utilities.InsertGold(createRoomItem.MaxBet.gameObject, maxBet);

				createRoomItem.BetSlider.minValue = minBet;
				createRoomItem.BetSlider.maxValue = maxBet;
				createRoomItem.BetSlider.value = (int)(maxBet / 2);

				createRoomItem.MyName.text = MonoSingleton<UltimateController>.Instance.displayName;
				createRoomItem.OppoName.text = string.Empty;

				createRoomItem.ScoreOption1.SetActive(true);
				createRoomItem.ScoreOption2.SetActive(false);
				createRoomItem.GameTypeOption1.SetActive(true);
				createRoomItem.GameTypeOption2.SetActive(false);
				
				createRoomItem.JackpotText.text = MonoSingleton<UltimateController>.Instance.roomClass[0].jackpotPercent + "%";
				MonoSingleton<UltimateController>.Instance.gameType = "Knock&\nGin";

				if(toLeaderboard)
				{
					canvas.GetComponent<Animator>().Play("CreateRoomOpenLeaderboard");
				}
				else
				{
					canvas.GetComponent<Animator>().Play("CreateRoomOpen");
				}
				leavelobby = true;

				// InsertCreateRoomInfo left the button on the searching text; these lines set it
				// back to PLAY.
				createRoomItem.PlayButtonText.text = "PLAY";
				createRoomItem.PlayButtonText.fontSize = 65;
				createRoomItem.CancelButtonText.text = "BACK";
			}
			id = -1;
		}
		else
		{
			// The analytics label uses the room's roomId, not its index.
			if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Play").SetEventAction("Facebook").SetEventLabel("Table_" + MonoSingleton<UltimateController>.Instance.roomClass[id].roomId.ToString()));
			}
			else
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Play").SetEventAction("Device").SetEventLabel("Table_" + MonoSingleton<UltimateController>.Instance.roomClass[id].roomId.ToString()));
			}
		}

		// Shared setup for every id other than 4; the chosen room index supplies the scores, bet
		// limits and jackpot percentage.
		if(id != -1)
		{
			createRoom.SetActive(true);

			InsertCreateRoomInfo();

			roomIndex = (short)id;

			createRoomItem.MinScore1.text = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].scores[0].ToString();
			createRoomItem.MinScore2.text = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].scores[0].ToString();
			createRoomItem.MaxScore1.text = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].scores[1].ToString();
			createRoomItem.MaxScore2.text = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].scores[1].ToString();
			score = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].scores[0];

			// The starting bet is half of the room's maxBet, so 10000 gives 5000.
			MonoSingleton<UltimateController>.Instance.bet = (int)(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].maxBet / 2);

			Utilities.InsertGold(createRoomItem.CurrentBet.gameObject, MonoSingleton<UltimateController>.Instance.bet);
			Utilities.InsertGold(createRoomItem.MinBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].minBet);
			Utilities.InsertGold(createRoomItem.MaxBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].maxBet);

			createRoomItem.BetSlider.minValue = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].minBet;
			createRoomItem.BetSlider.maxValue = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].maxBet;
			createRoomItem.BetSlider.value = (int)(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].maxBet / 2);

			createRoomItem.MyName.text = MonoSingleton<UltimateController>.Instance.displayName;
			createRoomItem.OppoName.text = string.Empty;

			createRoomItem.ScoreOption1.SetActive(true);
			createRoomItem.ScoreOption2.SetActive(false);
			createRoomItem.GameTypeOption1.SetActive(true);
			createRoomItem.GameTypeOption2.SetActive(false);
			
			createRoomItem.JackpotText.text = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].jackpotPercent + "%";
			MonoSingleton<UltimateController>.Instance.gameType = "Knock&\nGin";

			if(toLeaderboard)
			{
				canvas.GetComponent<Animator>().Play("CreateRoomOpenLeaderboard");
			}
			else
			{
				canvas.GetComponent<Animator>().Play("CreateRoomOpen");
			}
			leavelobby = true;

			createRoomItem.PlayButtonText.text = "PLAY";
			createRoomItem.PlayButtonText.fontSize = 65;
			createRoomItem.CancelButtonText.text = "BACK";
		}
	}

	/// <summary>
	/// Resets the opponent slot to avatar_1 and frame_1 and fills in the player's own slot; a
	/// Facebook player's avatar comes from facebookProfilePicture. It leaves the button on the
	/// searching text, which every caller overwrites.
	/// </summary>
	void InsertCreateRoomInfo()
	{
		leaveButton.interactable = true;

		createRoomItem.OppoAvatar.gameObject.SetActive(false);
		createRoomItem.OppoTimeIcon.gameObject.SetActive(true);

		createRoomItem.OppoAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite));
		createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
		createRoomItem.OppoName.text = string.Empty;
		createRoomItem.OppoLevel.text = string.Empty;

		createRoomItem.MyFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
		createRoomItem.MyLevel.text = MonoSingleton<UltimateController>.Instance.playerProfileClass.level.ToString();

		// The icon's x grows 16 units for each extra header gold character, plus 10; Update moves
		// it again every frame by its own rule.
		createRoomItem.MyGoldIcon.transform.localPosition = new Vector3(((gold.text.Length - 1) * 16) + 10, createRoomItem.MyGoldIcon.transform.localPosition.y, createRoomItem.MyGoldIcon.transform.localPosition.z);

		if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
		{
			createRoomItem.MyAvatar.sprite = MonoSingleton<UltimateController>.Instance.facebookProfilePicture;
		}
		else
		{
			createRoomItem.MyAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.avatarId, typeof(Sprite));
		}

		createRoomItem.MyFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.frameId, typeof(Sprite));

		createRoomItem.PlayButtonText.text = "LOOKING FOR\nOPPONENTS";
		createRoomItem.PlayButtonText.fontSize = 35;
	}

	/// <summary>
	/// With no search running, this only plays the close animation. Otherwise it resets the panel
	/// to its idle look and cancels at the stage that PlayerFindingState records: states 0 and 1
	/// cancel matchmaking, states 1 to 3 disconnect the real-time session, and states 2 and 3 first
	/// send an empty packet. States 0 to 3 also send MATCH_CANCEL, and the listener coroutines stop
	/// last.
	/// </summary>
	public void CloseCreateRoom()
	{
		MonoSingleton<UltimateController>.Instance.popUpAvail = true;

		// Stops a new search that MatchLeave scheduled through FindMatch.
		reFindMatch = false;
		CancelInvoke("FindMatch");

		// close animation
		bool close = toBeDeactivated[0].activeSelf;

		// toBeDeactivated[0] is active only while no search runs, because OnFindMatchButton hides
		// it.
		if(close)
		{
			Debug.Log("close");

			// The close animation matches how the panel was opened, chosen by whether the social
			// menu is still showing.
			if(socialController.socialMenu.activeSelf)
			{
				canvas.GetComponent<Animator>().Play("CreateRoomCloseLeaderboard");
			}
			else
			{
				canvas.GetComponent<Animator>().Play("CreateRoomClose");
			}


			if(MonoSingleton<UltimateController>.Instance.noServerGame)
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("SinglePlayer").SetEventAction("MatchBack"));
			}
			else
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("MultiPlayer").SetEventAction("MatchBack"));
			}

			// noServerGame only chooses the analytics category and is then cleared.
			MonoSingleton<UltimateController>.Instance.noServerGame = false;
		}
		else
		{
			createRoomItem.OppoAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite));
			createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
			createRoomItem.OppoName.text = string.Empty;
			createRoomItem.OppoLevel.text = string.Empty;
			createRoomItem.OppoAvatar.gameObject.SetActive(false);
			createRoomItem.OppoTimeIcon.gameObject.SetActive(true);
			createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
			createRoomItem.PlayButtonText.GetComponent<Text>().text = "PLAY";
			createRoomItem.PlayButtonText.fontSize = 65;
			createButton.interactable = true;
			leaveButton.interactable = true;
			leavelobby = true;

			createRoomItem.OppoComeAnim.Play("OppoGo");

			for (int i = 0; i < toBeDeactivated.Length; i++)
			{
				toBeDeactivated[i].SetActive(true);
			}
			for (int i = 0; i < toBeActivated.Length; i++)
			{
				toBeActivated[i].SetActive(false);
			}

			if(MonoSingleton<UltimateController>.Instance.noServerGame)
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("SinglePlayer").SetEventAction("MatchCancel"));
			}
			else
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("MultiPlayer").SetEventAction("MatchCancel"));
			}

			MonoSingleton<UltimateController>.Instance.noServerGame = false;

			MonoSingleton<UltimateController>.Instance.leaveMatch = true;
			
			if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 0)
			{
				// before match found
				Debug.Log("before match found cancel");
				MonoSingleton<GSHelper>.Instance.CancelMatchmaking(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId, score, MonoSingleton<UltimateController>.Instance.bet, 0);

				List<EventAttribute> eventAttributeData = new List<EventAttribute>();
				RequestClass.GSRequest("MATCH_CANCEL", eventAttributeData, (LogEventResponse response) =>
				{
					if (response.HasErrors)
					{
					}
					else
					{
						string json = response.ScriptData.JSON;
						Debug.Log("MATCH_CANCEL resp: " + json);
					}
				});
			}
			else if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 1)
			{
				// after match found
				Debug.Log("after match found cancel");
				MonoSingleton<GSHelper>.Instance.CancelMatchmaking(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId, score, MonoSingleton<UltimateController>.Instance.bet, 0);

				List<EventAttribute> eventAttributeData = new List<EventAttribute>();
				RequestClass.GSRequest("MATCH_CANCEL", eventAttributeData, (LogEventResponse response) =>
				{
					if (response.HasErrors)
					{
					}
					else
					{
						string json = response.ScriptData.JSON;
						Debug.Log("MATCH_CANCEL resp: " + json);
					}
				});

				// State 1 also drops the real-time connection.
				MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
			}
			else if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 2)
			{
				// after rt session start
				Debug.Log("after rt sess cancel");
				// The RTData packet is disposed right after the empty reliable send to the stored
				// peerId.
				using (var evt = RTData.Get())
				{
					MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, evt, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
					Debug.Log("14 sent");
				}

				List<EventAttribute> eventAttributeData = new List<EventAttribute>();
				RequestClass.GSRequest("MATCH_CANCEL", eventAttributeData, (LogEventResponse response) =>
				{
					if (response.HasErrors)
					{
					}
					else
					{
						string json = response.ScriptData.JSON;
						Debug.Log("MATCH_CANCEL resp: " + json);
					}
				});

				MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
			}
			else if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 3)
			{
				Debug.Log("**************** MATCH STARTED BUT CANCEL IS CLICKED ****************");
				using (var evt = RTData.Get())
				{
					MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, evt, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
					Debug.Log("14 sent");
				}

				List<EventAttribute> eventAttributeData = new List<EventAttribute>();
				RequestClass.GSRequest("MATCH_CANCEL", eventAttributeData, (LogEventResponse response) =>
				{
					if (response.HasErrors)
					{
					}
					else
					{
						string json = response.ScriptData.JSON;
						Debug.Log("MATCH_CANCEL resp: " + json);
					}
				});

				MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
			}
		}

		// stop player receiving match found events
		Listener.Instance.StopPlayerCors();
	}

	/// <summary>
	/// Resets the create-room panel to its idle look while keeping both buttons disabled, stops the
	/// stored countdown and the listener coroutines, and sends a single-player CreateGame request
	/// 0.6 s later.
	/// </summary>
	public void CloseCreateRoomAfter101()
	{
		if(_countDown != null)
		{
			StopCoroutine(_countDown);
		}

		createRoomItem.OppoAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite));
		createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
		createRoomItem.OppoName.text = string.Empty;
		createRoomItem.OppoLevel.text = string.Empty;
		createRoomItem.OppoAvatar.gameObject.SetActive(false);
		createRoomItem.OppoTimeIcon.gameObject.SetActive(true);
		createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
		// The searching text stays here, unlike the PLAY text CloseCreateRoom sets.
		createRoomItem.PlayButtonText.GetComponent<Text>().text = "Looking for opponents";
		createRoomItem.PlayButtonText.fontSize = 65;
		createButton.interactable = false;
		leaveButton.interactable = false;
		leavelobby = true;

		createRoomItem.VsAnim.gameObject.SetActive(false);

		for (int i = 0; i < toBeDeactivated.Length; i++)
		{
			toBeDeactivated[i].SetActive(true);
		}
		for (int i = 0; i < toBeActivated.Length; i++)
		{
			toBeActivated[i].SetActive(false);
		}

		Listener.Instance.StopPlayerCors();

		Invoke("ArtificialNoServerMatchFound", 0.6f);
	}

	/// <summary>
	/// Runs on every AnimatorEvent.animFinish while the component is enabled.
	/// </summary>
	private void CloseCreateRoomHelper()
	{
		createRoomItem.VsAnim.gameObject.SetActive(false);
		createRoom.SetActive(false);

		for (int i = 0; i < toBeDeactivated.Length; i++)
		{
			toBeDeactivated[i].SetActive(true);
		}
		for (int i = 0; i < toBeActivated.Length; i++)
		{
			toBeActivated[i].SetActive(false);
		}

		createButton.interactable = true;
		createRoomItem.PlayButtonText.text = "LOOKING FOR\nOPPONENTS";
	}

	/// <summary>
	/// id packs a group in the tens digit and an option in the units digit: 11 and 12 choose
	/// scores[0] or scores[1], 21 and 22 choose Knock&amp;Gin or Gin, and any id in the 30s reads
	/// the bet slider.
	/// </summary>
	public void CreateRoomButton(int id)
	{
		int topId = id / 10;
		int bottomId = id % 10;

		switch(topId)
		{
			case 1:
				switch(bottomId)
				{
					case 1:
						score = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].scores[0];
						createRoomItem.ScoreOption1.SetActive(true);
						createRoomItem.ScoreOption2.SetActive(false);
						break;
					case 2:
						score = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].scores[1];
						createRoomItem.ScoreOption1.SetActive(false);
						createRoomItem.ScoreOption2.SetActive(true);
						break;
				}
				break;
			case 2:
				switch(bottomId)
				{
					case 1: // Knock & Gin
						MonoSingleton<UltimateController>.Instance.gameType = "Knock&\nGin";
						createRoomItem.GameTypeOption1.SetActive(true);
						createRoomItem.GameTypeOption2.SetActive(false);
						break;
					case 2: // Gin
						MonoSingleton<UltimateController>.Instance.gameType = "Gin";
						createRoomItem.GameTypeOption1.SetActive(false);
						createRoomItem.GameTypeOption2.SetActive(true);
						break;
				}
				break;
			case 3: // bet slider
				// The bet snaps down to a multiple of betStep through integer division: a slider
				// value of 1234 with a betStep of 100 gives 1200. Anything under one step becomes
				// 0 and is then forced to 10.
				MonoSingleton<UltimateController>.Instance.bet = (int)createRoomItem.BetSlider.value / MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].betStep * MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].betStep;
				if(MonoSingleton<UltimateController>.Instance.bet == 0)
				{
					MonoSingleton<UltimateController>.Instance.bet = 10;
				}
				Utilities.InsertGold(createRoomItem.CurrentBet, MonoSingleton<UltimateController>.Instance.bet);
				break;
		}
	}

	/// <summary>
	/// Refuses when gold is below the bet. Otherwise it resets the search flags, switches the panel
	/// to its searching look and picks roomIndex from the bet. It then stores the rematch values
	/// and starts either a delayed single-player request or GameSparks matchmaking.
	/// </summary>
	public void OnFindMatchButton()
	{
		// create lobby
		if(MonoSingleton<UltimateController>.Instance.playerProfileClass.gold < MonoSingleton<UltimateController>.Instance.bet)
		{
			noMoneyPopUp.SetActive(true);
			noMoneyPopUp.GetComponent<Animator>().Play("PopUpCome");
		}
		else
		{
			Debug.Log("find match button pressed");
			reFindMatch = true;
			// popUpAvail is false during a search; CloseCreateRoom sets it to true again.
			MonoSingleton<UltimateController>.Instance.popUpAvail = false;
			MonoSingleton<UltimateController>.Instance.leaveMatch = false;
			MonoSingleton<UltimateController>.Instance.GameEndOnlinePlay = false;
			MonoSingleton<UltimateController>.Instance.PlayerFindingState = 0;
			leaveNoServer = false;
			Listener.Instance.leave = false;

			createRoomItem.OppoComeAnim.Play("OppoCome");

			for (int i = 0; i < toBeDeactivated.Length; i++)
			{
				toBeDeactivated[i].SetActive(false);
			}
			for (int i = 0; i < toBeActivated.Length; i++)
			{
				toBeActivated[i].SetActive(true);
			}

			createButton.interactable = false;

			toBeActivated[0].GetComponent<Text>().text = score.ToString();
			Utilities.InsertGold(toBeActivated[2], MonoSingleton<UltimateController>.Instance.bet);
			toBeActivated[1].GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.gameType.ToString();

			// roomIndex follows the bet, not the room the panel opened with: 10 to 100 gives index
			// 0, 101 to 1000 index 1, and 1001 to 10000 index 2, so a bet of 500 gives 1. Bets
			// outside 10 to 10000 keep the current index.
			if (MonoSingleton<UltimateController>.Instance.bet <= 10000 && MonoSingleton<UltimateController>.Instance.bet > 1000)
			{
				roomIndex = 2;
			}
			else if (MonoSingleton<UltimateController>.Instance.bet <= 1000 && MonoSingleton<UltimateController>.Instance.bet > 100)
			{
				roomIndex = 1;
			}
			else if (MonoSingleton<UltimateController>.Instance.bet <= 100 && MonoSingleton<UltimateController>.Instance.bet >= 10)
			{
				roomIndex = 0;
			}

			MonoSingleton<UltimateController>.Instance.roomIndex_rematch = (short)MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId;
			MonoSingleton<UltimateController>.Instance.score_rematch = score;
			MonoSingleton<UltimateController>.Instance.gameEndScore = score;
			MonoSingleton<UltimateController>.Instance.bet_rematch = MonoSingleton<UltimateController>.Instance.bet;
			// The rematch jackpot is a tenth of the bet by integer division, so 500 gives 50.
			MonoSingleton<UltimateController>.Instance.jackpot_rematch = MonoSingleton<UltimateController>.Instance.bet / 10;
			// While isFirstGame is false, a single-player CreateGame request goes out after 0.6 s;
			// otherwise GSHelper.FindPlayers starts real matchmaking.
			if(!MonoSingleton<UltimateController>.Instance.isFirstGame)
			{
				Invoke("ArtificialNoServerMatchFound", 0.6f);
			}
			else
			{
				Debug.Log("roomClass[roomIndex].roomId: " + MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId + "  --  UltimateController.Instance.bet: " + MonoSingleton<UltimateController>.Instance.bet + "  --  score: " + score);
				MonoSingleton<GSHelper>.Instance.FindPlayers(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId, score, MonoSingleton<UltimateController>.Instance.bet);
			}			

			if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Find").SetEventAction("Facebook"));
			}
			else
			{
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Find").SetEventAction("Device"));
			}

			createRoomItem.PlayButtonText.GetComponent<Text>().text = "LOOKING FOR\n OPPONENTS";
			createRoomItem.PlayButtonText.fontSize = 35;
			createRoomItem.CancelButtonText.text = "CANCEL";
		}
	}

	void OnMatchNotFoundMessage(MatchNotFoundMessage message)
	{
		Debug.Log("match not found!!");
	}

	/// <summary>
	/// Adds each participant's name and peerId to participantData. The list is appended to, not
	/// cleared, and PeerId.Value throws if a participant has no peer id.
	/// </summary>
	void OnMatchFoundMessage(MatchFoundMessage message)
	{
		Debug.Log("match found!!");
		foreach(MatchFoundMessage._Participant foundParticipant in message.Participants)
		{
			ParticipantRealtime participant = new ParticipantRealtime();
			participant.displayName = foundParticipant.DisplayName;
			participant.peerId = foundParticipant.PeerId.Value;
			MonoSingleton<UltimateController>.Instance.participantData.Add(participant);
		}
	}

	/// <summary>
	/// Plays the close animation and sets the message back to the not-enough-gold text.
	/// </summary>
	public void NoMoneyPopUpOkayButtonPressed()
	{
		noMoneyPopUp.GetComponent<Animator>().Play("PopUpGo");
		noMoneyPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "You don't have enough gold";
	}

	public void NoMoneyPopUpGetMoreGoldButtonPressed()
	{
		noMoneyPopUp.GetComponent<Animator>().Play("PopUpGo");
		noMoneyPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "You don't have enough gold";
		OpenStoreMenu();
	}

	public void GiftSendOkayButtonPressed()
	{
		sendGiftPopUp.GetComponent<Animator>().Play("PopUpGo");
	}

	public void TransactionSendOkayButtonPressed()
	{
		transactionSentPopUp.GetComponent<Animator>().Play("PopUpGo");
	}

	public void GiftTransactionCameClaimButton()
	{
		// Collects only when the popup carries a gift; the popup closes in either case.
		if(MonoSingleton<UltimateController>.Instance.isGiftForPopUp)
		{
			CollectGift(MonoSingleton<UltimateController>.Instance.giftForPopUp.senderId);
		}
		giftTransactionCamePopUp.GetComponent<Animator>().Play("PopUpGo");
	}

	/// <summary>
	/// Answers the challenge with Accept and disables both buttons against a second answer. It also
	/// clears unlockTableId, so a pending unlock confirmation does nothing.
	/// </summary>
	public void AcceptChallengeButtonPressed()
	{
		LobbyRequest(MonoSingleton<UltimateController>.Instance.challengeForPopUp.roomId, MonoSingleton<UltimateController>.Instance.challengeForPopUp.score, (int)MonoSingleton<UltimateController>.Instance.challengeForPopUp.bet, MonoSingleton<UltimateController>.Instance.challengeForPopUp.ownerId, "Accept");
		challengeRequestPopUpRejectButton.GetComponent<Button>().interactable = false;
		challengeRequestPopUpAcceptButton.GetComponent<Button>().interactable = false;

		unlockTableId = -1;
	}

	public void RejectChallengeButtonPressed()
	{
		LobbyRequest(MonoSingleton<UltimateController>.Instance.challengeForPopUp.roomId, MonoSingleton<UltimateController>.Instance.challengeForPopUp.score, (int)MonoSingleton<UltimateController>.Instance.challengeForPopUp.bet, MonoSingleton<UltimateController>.Instance.challengeForPopUp.ownerId, "Decline");
		challengeRequestPopUp.GetComponent<Animator>().Play("PopUpGo");
	}

	/// <summary>
	/// An id of 0 records an incoming request: it raises newMessageCount and adds the request to
	/// the stored inbox only if the inbox was already loaded. An id of 1 accepts and any other id
	/// rejects; the popup closes in every case.
	/// </summary>
	public void AcceptRejectFriendRequest(int id)
	{
		if(id == 0)
		{
			// incoming message
			MonoSingleton<UltimateController>.Instance.newMessageCount++;
			if(isInboxCalled)
			{
				MonoSingleton<UltimateController>.Instance.inboxClass.friends.Add(MonoSingleton<UltimateController>.Instance.friendRequestForPopUp);
			}
			inboxController.IncomingMessage();
		}
		else if(id == 1)
		{
			this.FriendRequest(MonoSingleton<UltimateController>.Instance.friendRequestForPopUp.senderId, "Accept");
			//accept
		}
		else
		{
			this.FriendRequest(MonoSingleton<UltimateController>.Instance.friendRequestForPopUp.senderId, "Reject");
			// reject
		}
		friendRequestPopUp.GetComponent<Animator>().Play("PopUpGo");
	}

	/// <summary>
	/// Stores the room id for UnlockTableConfirm. If the price is above the player's gold, it shows
	/// the no-money popup and remembers the table; otherwise it asks for confirmation.
	/// </summary>
	public void UnlockTableButtonPressed(int tableId)
	{
		unlockTableId = MonoSingleton<UltimateController>.Instance.roomClass[tableId].roomId;
		Debug.Log("unlock table: " + tableId);
		if(MonoSingleton<UltimateController>.Instance.roomClass[tableId].unlockPrice > MonoSingleton<UltimateController>.Instance.playerProfileClass.gold)
		{
			noMoneyPopUp.SetActive(true);
			noMoneyPopUp.GetComponent<Animator>().Play("PopUpCome");

			openUnlockRoomAfterPurchase = 1;
			openUnlockRoomAfterPurchase_tableId = tableId;
		}
		else
		{
			// InsertGold first writes the formatted price into the text; the next line reads it
			// back and wraps it in the question.
			Utilities.InsertGold(unlockTablePopUp.transform.GetChild(1).GetChild(2).gameObject, MonoSingleton<UltimateController>.Instance.roomClass[tableId].unlockPrice);
			unlockTablePopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Are you sure to unlock this table for " + unlockTablePopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text + " gold?";
			unlockTablePopUp.SetActive(true);
			unlockTablePopUp.GetComponent<Animator>().Play("PopUpCome");
			openUnlockRoomAfterPurchase = 0;
		}
	}

	/// <summary>
	/// The argument is replaced by unlockTableId at once, so the table chosen in
	/// UnlockTableButtonPressed decides which room is unlocked; a value of -1 returns without
	/// sending a request.
	/// </summary>
	public void UnlockTableConfirm(int roomId)
	{
		roomId = unlockTableId;
		if(unlockTableId == -1)
		{
			return;
		}
		Debug.Log("UnlockTableConfirm: " + roomId);
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "roomId";
        eventAttribute.valueLong = roomId;
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("UNLOCK_ROOM", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				errorPopUp.SetActive(true);
				errorPopUp.GetComponent<Animator>().Play("PopUpCome");
            }
            else
            {
				string json = response.ScriptData.JSON;
				Debug.Log(json);
				RoomUnlock roomUnlock = new RoomUnlock();
				roomUnlock = FSerializer.FromJson<RoomUnlock>(json);
				if(roomUnlock.result)
				{
					// The unlock price is taken off locally once the server has unlocked the table.
					// This uses roomId - 1, so it assumes room ids start at 1 and match their sorted
					// index.
					MonoSingleton<UltimateController>.Instance.playerProfileClass.gold -= MonoSingleton<UltimateController>.Instance.roomClass[roomId - 1].unlockPrice;
					// Room ids 1, 2 and 3 map to table1, table2 and table3, and any other id falls
					// back to table2; the lock screen is then hidden.
					TableItem selectedTable = table2;
					if(roomId == 1)
					{
						selectedTable = table1;
					}
					else if(roomId == 2)
					{
						selectedTable = table2;
					}
					else if(roomId == 3)
					{
						selectedTable = table3;
					}
					LockTable(selectedTable, 0, false);
				}
            }
        });
	}

	/// <summary>
	/// Clears the pending level-up and replaces levelUpClass with a new LevelUp.
	/// </summary>
	public void CollectLevelUpBonus()
	{
		MonoSingleton<UltimateController>.Instance.showLevelUp = false;
		MonoSingleton<UltimateController>.Instance.levelUpClass = new LevelUp();
	}

	public void CloseTutor()
	{
		tutor.SetActive(false);
	}

	/// <summary>
	/// Shape of the UNLOCK_ROOM reply; only result is read.
	/// </summary>
	[Serializable]
	private class RoomUnlock
	{
		public bool result;
		public List<Room> rooms;
	}

	/// <summary>
	/// An id of 1 rates (it requests the bonus and opens the store page), 2 declines and 3
	/// postpones. Only 3 leaves showRateUs false, so the prompt can return.
	/// </summary>
	public void RateUs(int id)
	{
		switch(id)
		{
			case 1:
				MonoSingleton<UltimateController>.Instance.showRateUs = true;
				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Rate").SetEventAction("Yes"));
				rateUsPopUp.SetActive(false);

				SendBonusRequest();

				Application.OpenURL("market://details?id=com.quarevan.gin.rummy");

				break;
			case 2:
 				MonoSingleton<UltimateController>.Instance.showRateUs = true;
				rateUsPopUp.SetActive(false);

				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Rate").SetEventAction("No"));
				break;
			case 3:
				MonoSingleton<UltimateController>.Instance.showRateUs = false;
				rateUsPopUp.SetActive(false);

				googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Rate").SetEventAction("Later"));
				break;
		}
	}

	public void RateUsOpen()
	{
		rateUsPopUp.transform.GetChild(1).GetChild(5).GetComponent<Text>().text = "Would you like rate us in Google Play and win " + MonoSingleton<UltimateController>.Instance.rateBonus.ToString() + " chips?";
		rateUsPopUp.SetActive(true);
	}

	public void WatchEarnTutorClose()
	{
		WatchEarnTutor.SetActive(false);
	}

	#region  Reqs
	/// <summary>
	/// Requests up to 50 entries for each leaderboard. social 0 stores the all-time, weekly and
	/// daily lists, appending the player's own row for Facebook players and merging in a guest row
	/// otherwise. social 1 filters the all-time list down to friends and the player. For social 0,
	/// openMenu opens the social view once the daily data arrives; otherwise the top three daily
	/// entries fill the showcases.
	/// </summary>
	void LeaderboardMultiple(int social = 0, bool openDaily = true, bool openMenu = true)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();
		EventAttribute eventAttribute;
		eventAttribute = new EventAttribute();
		eventAttribute.key = "count";
        eventAttribute.valueLong = 50;
        eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "social";
        eventAttribute.valueLong = social;
        eventAttributeData.Add(eventAttribute);
		
		RequestClass.GSRequest("LB_GET_ENTRIES_MULTIPLE", eventAttributeData, (LogEventResponse response) =>
		{
			if (response.HasErrors)
			{
				errorPopUp.SetActive(true);
				errorPopUp.GetComponent<Animator>().Play("PopUpCome");
			}
			else
			{
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				LeaderboardDataHelper leaderboardMultipleDataClass = new LeaderboardDataHelper();
				leaderboardMultipleDataClass = FSerializer.FromJson<LeaderboardDataHelper>(json);
				if(leaderboardMultipleDataClass.entries_LB_ALLTIME_MOST_WEALTH != null && social == 0)
				{
					MonoSingleton<UltimateController>.Instance.leaderboardAllTime = leaderboardMultipleDataClass.entries_LB_ALLTIME_MOST_WEALTH;
					if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
					{
						if(leaderboardMultipleDataClass.me_LB_ALLTIME_MOST_WEALTH != null)
						{
							MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Add(leaderboardMultipleDataClass.me_LB_ALLTIME_MOST_WEALTH);
						}
					}
					else
					{
						if(leaderboardMultipleDataClass.guest_LB_ALLTIME_MOST_WEALTH != null)
						{
							InsertLeaderboardGuestEntry(leaderboardMultipleDataClass.guest_LB_ALLTIME_MOST_WEALTH, 0);
						}
					}
				}
				if(leaderboardMultipleDataClass.entries_LB_WEEKLY_MOST_EARNING != null && social == 0)
				{
					MonoSingleton<UltimateController>.Instance.leaderboardWeekly = leaderboardMultipleDataClass.entries_LB_WEEKLY_MOST_EARNING;
					if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
					{
						if(leaderboardMultipleDataClass.me_LB_WEEKLY_MOST_EARNING != null)
						{
							MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Add(leaderboardMultipleDataClass.me_LB_WEEKLY_MOST_EARNING);
						}
					}
					else
					{
						if(leaderboardMultipleDataClass.guest_LB_WEEKLY_MOST_EARNING != null)
						{
							InsertLeaderboardGuestEntry(leaderboardMultipleDataClass.guest_LB_WEEKLY_MOST_EARNING, 1);
						}
					}
				}
				if(leaderboardMultipleDataClass.entries_LB_ALLTIME_MOST_WEALTH != null && social == 1)
				{
					List<string> friendIds = new List<string>();
					// A local list, separate from the allFriends field.
					List<Friends> allFriends = new List<Friends>();
					allFriends.AddRange(MonoSingleton<UltimateController>.Instance.friendsClass.ingames);
					allFriends.AddRange(MonoSingleton<UltimateController>.Instance.friendsClass.socials);

					for (int i = 0; i < allFriends.Count; i++)
					{
						friendIds.Add(allFriends[i].playerId);
					}

					MonoSingleton<UltimateController>.Instance.leaderboardFriends = new List<LeaderboardData>();
					List<LeaderboardData> leaderboardTmp = new List<LeaderboardData>();
					
					// leaderboardTmp is the deserialized list itself, so adding the player's own
					// row changes that list too.
					leaderboardTmp = leaderboardMultipleDataClass.entries_LB_ALLTIME_MOST_WEALTH;

					if(leaderboardMultipleDataClass.me_LB_ALLTIME_MOST_WEALTH != null)
					{
						leaderboardTmp.Add(leaderboardMultipleDataClass.me_LB_ALLTIME_MOST_WEALTH);
					}
					for (int i = 0; i < leaderboardTmp.Count; i++)
					{
						if(friendIds.Contains(leaderboardTmp[i].playerId) || MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == leaderboardTmp[i].playerId)
						{
							MonoSingleton<UltimateController>.Instance.leaderboardFriends.Add(leaderboardTmp[i]);
						}
					}
					// Friend ranks are renumbered from 1 in server order; online is set to true
					// for the player and for friends marked online.
					for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardFriends.Count; i++)
					{
						MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].rank = i + 1;

						if(MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].playerId == MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId)
						{
							MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].online = true;
						}
						else
						{
							for (int j = 0; j < allFriends.Count; j++)
							{
								if(MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].playerId == allFriends[j].playerId)
								{
									if(allFriends[j].online)
									{
										MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].online = true;
									}
								}
							}
						}
					}

					if(!MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
					{
						if(leaderboardMultipleDataClass.guest_LB_ALLTIME_MOST_WEALTH != null)
						{
							InsertLeaderboardGuestEntry(leaderboardMultipleDataClass.guest_LB_ALLTIME_MOST_WEALTH, 2);
						}
					}
				}
				if(leaderboardMultipleDataClass.entries_LB_DAILY_MOST_EARNING != null && social == 0)
				{
					MonoSingleton<UltimateController>.Instance.leaderboardDaily = leaderboardMultipleDataClass.entries_LB_DAILY_MOST_EARNING;
					if(MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
					{
						if(leaderboardMultipleDataClass.me_LB_DAILY_MOST_EARNING != null)
						{
							MonoSingleton<UltimateController>.Instance.leaderboardDaily.Add(leaderboardMultipleDataClass.me_LB_DAILY_MOST_EARNING);
						}
					}
					else
					{
						if(leaderboardMultipleDataClass.guest_LB_DAILY_MOST_EARNING != null)
						{
							InsertLeaderboardGuestEntry(leaderboardMultipleDataClass.guest_LB_DAILY_MOST_EARNING, 3);
						}
					}

					// openDaily chooses InsertLeaderboardInfo over ActivateSocial(true); the
					// loading flag is cleared first in both cases.
					if(openMenu)
					{
						smallLoadingBool = false;
						if(openDaily)
						{
							socialController.InsertLeaderboardInfo();
						}
						else
						{
							socialController.ActivateSocial(true);
						}
					}
					else
					{
						// Fills up to three showcases, so a daily list of two entries fills two.
						for (int i = 0; i < 3; i++)
						{
							if(MonoSingleton<UltimateController>.Instance.leaderboardDaily.Count >= i + 1)
							{
								StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].imageUrl, showcases[i]));
								showcaseFrames[i].GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].frameId, typeof(Sprite));
							}
						}
					}
				}
			}
		});
	}

	/// <summary>
	/// Loads seven profile sections in one GET_PLAYER_INFO call and stores them on
	/// UltimateController. isBank false refreshes the inbox view, while true counts unseen
	/// transactions for the bank; fromButtonAction fills in the statistics texts. A successful load
	/// ends by requesting GetMetaData.
	/// </summary>
	void GetProfileInfo(bool isBank = false, bool fromButtonAction = true)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "infoKeys";
        eventAttribute.value = "inventory,status,settings,profile,inbox,statistics,rewardedVideo";
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("GET_PLAYER_INFO", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
                if(requestLimit <= 10)
				{
					// The retry asks with the same arguments, so a failed first load still counts
					// the bank's transactions instead of opening the inbox.
					StartCoroutine(RetryCoroutine(UnityEngine.Random.Range(0, 2), () => GetProfileInfo(isBank, fromButtonAction)));
				}
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				// A new profile is created only when there is none, so the peerId read on the next
				// line is the one this player holds.
				MonoSingleton<UltimateController>.Instance.playerProfileClass = MonoSingleton<UltimateController>.Instance.playerProfileClass ?? new PlayerProfile();

				int reconnectPeerId = MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId;

				InventoryHelper inventoryClass = new InventoryHelper();
				StatusHelper statusClass = new StatusHelper();
				SettingsHelper settingsClass = new SettingsHelper();
				PlayerProfileHelper playerProfileClass = new PlayerProfileHelper();
				InboxHelper inboxClass = new InboxHelper();
				StatisticsHelper statisticsClass = new StatisticsHelper();
				RewardedVideoClassF rewardedVideoClass = new RewardedVideoClassF();

				// The same JSON is parsed once for each helper type, and each helper takes its own
				// section.
				inventoryClass = FSerializer.FromJson<InventoryHelper>(json);
				statusClass = FSerializer.FromJson<StatusHelper>(json);
				settingsClass = FSerializer.FromJson<SettingsHelper>(json);
				playerProfileClass = FSerializer.FromJson<PlayerProfileHelper>(json);
				inboxClass = FSerializer.FromJson<InboxHelper>(json);
				statisticsClass = FSerializer.FromJson<StatisticsHelper>(json);
				rewardedVideoClass = FSerializer.FromJson<RewardedVideoClassF>(json);
				
				MonoSingleton<UltimateController>.Instance.inventoryClass = inventoryClass.inventory;
				MonoSingleton<UltimateController>.Instance.statusClass = statusClass.status;
				MonoSingleton<UltimateController>.Instance.settingsClass = settingsClass.settings;
				MonoSingleton<UltimateController>.Instance.playerProfileClass = playerProfileClass.profile;
				// The profile from the server replaces the old object, so the peerId saved above
				// is copied back.
				MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId = reconnectPeerId;
				MonoSingleton<UltimateController>.Instance.inboxClass = inboxClass.inbox;
				MonoSingleton<UltimateController>.Instance.statisticsClass = statisticsClass.statistics;

				// The rewarded-video quota from the server replaces the defaults that
				// WatchEarnButtonPressed reads.
				_nextVideoMs = rewardedVideoClass.rewardedVideo.availableInMs;
				_remainingVideoCount = rewardedVideoClass.rewardedVideo.remainingVideo;

				if(fromButtonAction)
				{
					int winPerc = 0;
					if(MonoSingleton<UltimateController>.Instance.statisticsClass.wins + MonoSingleton<UltimateController>.Instance.statisticsClass.loses != 0)
					{
						// The win percentage uses integer division: 7 wins and 3 losses give 700 /
						// 10 = 70, and a player with no games gets 0.
						winPerc = (MonoSingleton<UltimateController>.Instance.statisticsClass.wins * 100) / (MonoSingleton<UltimateController>.Instance.statisticsClass.wins + MonoSingleton<UltimateController>.Instance.statisticsClass.loses);
					}

					Utilities.InsertGold(profileSettingsGamesPlayedText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.gamesPlayed);
					profileSettingsWinsText.text = winPerc.ToString() + " %";
					Utilities.InsertGold(profileSettingsGinsText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.gins);
					Utilities.InsertGold(profileSettingsJackpotsText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.jackpots);
					Utilities.InsertGold(profileSettingsMaxJackPotsText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.maxJackpot);
					Utilities.InsertGold(profileSettingsCurrinStreakText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.currWinStreak);
					Utilities.InsertGold(profileSettingsGoldEarnedText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.goldEarned);
					Utilities.InsertGold(profileSettingsMaxWinStreakText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.maxWinStreak);

					smallLoadingBool = false;
				}

				// Each inbox list is reversed in place; a missing list stays null.
				if(MonoSingleton<UltimateController>.Instance.inboxClass.friends != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.friends.Reverse();
				}
				if(MonoSingleton<UltimateController>.Instance.inboxClass.matches != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.matches.Reverse();
				}
				if(MonoSingleton<UltimateController>.Instance.inboxClass.promotions != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.promotions.Reverse();
				}
				if(MonoSingleton<UltimateController>.Instance.inboxClass.transactions != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.transactions.Reverse();
				}
				if(!isBank)
				{
					inboxController.GetInboxInfo();
				}
				else
				{
					CheckTransactionElem(MonoSingleton<UltimateController>.Instance.transSaveData, MonoSingleton<UltimateController>.Instance.inboxClass.transactions);
					bankController.IncomingMessage();
				}

				InsertPlayerInfo();
				StartXpAnim();
				// With a two-player lobby, peerId is recomputed from the participant whose
				// playerId matches.
				if(MonoSingleton<UltimateController>.Instance.lobbyClass != null && MonoSingleton<UltimateController>.Instance.lobbyClass.participants != null &&
				   MonoSingleton<UltimateController>.Instance.lobbyClass.participants.Count == 2)
				{
					int peerId = 1;
					if(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].playerId == MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId)
					{
						peerId = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].peerId;
					}
					else
					{
						peerId = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].peerId;
					}

					MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId = peerId;
				}

				// With less than 10 gold and the rate-us button hidden, the watch-and-earn hint
				// opens.
				if(MonoSingleton<UltimateController>.Instance.playerProfileClass.gold < 10 && !rateUsButton.activeSelf)
				{
					WatchEarnTutor.SetActive(true);
				}

				// An open settings menu re-syncs its switches (here including index 2 but not
				// index 8) and the frame rate.
				if(settingsMenu.activeSelf)
				{
					allSettings[0].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.sounds);
					allSettings[1].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.batterySaver);
					allSettings[2].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.animations);
					allSettings[3].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.friendRequest);
					allSettings[4].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.emoticons);
					allSettings[5].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.notifications);
					allSettings[6].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.friendNotifications);
					allSettings[7].GetComponent<Animator>().SetBool("isOpen", MonoSingleton<UltimateController>.Instance.settingsClass.challengeRequests);

					Application.targetFrameRate = MonoSingleton<UltimateController>.Instance.settingsClass.batterySaver == true ? 40 : 60;
				}

				GetMetaData();
            }
        });
	}

	/// <summary>
	/// Fetches account details and only logs them; throttled and timeout errors are reported to
	/// analytics before a retry.
	/// </summary>
	void AccountDetailsRequest()
    {
        new AccountDetailsRequest().Send((response) =>
        {
            if (response.HasErrors)
            {
				Debug.LogWarning(response.Errors.JSON);

                if (response.Errors.JSON.Contains("Throttled"))
                {

                    googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("RequestLimit"));

                    Debug.Log("Request Limit");
                }
                else if (response.Errors.JSON.Contains("timeout"))
                {
                    googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("Timeout").SetEventLabel("AccountDetails"));
                }

				if(requestLimit <= 10)
				{
					// Random.Range with int bounds returns 0 or 1, so the retry waits 0 or 1 s;
					// retries stop once requestLimit passes 10.
					Invoke("AccountDetailsRequest", UnityEngine.Random.Range(0, 2));
				}
				requestLimit++;
            }
            else
            {
				requestLimit = 0;
				string json = response.ScriptData.JSON;
				Debug.Log(json);
            }
        });
    }

	/// <summary>
	/// Sends COLLECT_DAILY_BONUS, adding extraBonusName when one is given, and on success adds the
	/// matching amount to the local gold. The panel hides as soon as the request is sent.
	/// </summary>
	void DailyGiftCollect(string extraBonusName = "")
	{
		if(GS.Available)
		{
			List<EventAttribute> eventAttributeData = new List<EventAttribute>();

			// An empty name sends no attribute, which collects the day and level bonuses only.
			if(extraBonusName != string.Empty)
			{
				EventAttribute eventAttribute;
				eventAttribute = new EventAttribute();
				eventAttribute.key = "extraBonusName";
				eventAttribute.value = extraBonusName;
				eventAttributeData.Add(eventAttribute);
			}

			RequestClass.GSRequest("COLLECT_DAILY_BONUS", eventAttributeData, (LogEventResponse response) =>
			{
				if (response.HasErrors)
				{
					requestLimit++;
				}
				else
				{
					string json = response.ScriptData.JSON;
					requestLimit = 0;

					// With a day bonus of 100, level 50, friend 30 and like 20, ConnectSocial adds
					// 200, Ads adds 400, and no name adds 150. An error only raises requestLimit
					// and adds nothing.
					if(extraBonusName == "ConnectSocial")
					{
						MonoSingleton<UltimateController>.Instance.playerProfileClass.gold += MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.levelBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.friendBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.likeBonus;
						
					}
					else if(extraBonusName == "Ads")
					{
						MonoSingleton<UltimateController>.Instance.playerProfileClass.gold += (MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.levelBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.friendBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.likeBonus) * 2;
					}
					else
					{
						MonoSingleton<UltimateController>.Instance.playerProfileClass.gold += MonoSingleton<UltimateController>.Instance.dailyBonusClass.dayBonus + MonoSingleton<UltimateController>.Instance.dailyBonusClass.levelBonus;
					}

					Utilities.InsertGold(gold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
					Utilities.InsertGold(profileMenuGoldText.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
					Utilities.InsertGold(profileMenuGold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
				}
			});

			dailyBonus.SetActive(false);
		}
		else
		{
			// If GameSparks is not ready, this retries in 0.5 s with the same bonus name.
			StartCoroutine(RetryCoroutine(0.5f, () => DailyGiftCollect(extraBonusName)));
		}
	}

	/// <summary>
	/// Buys itemId. On success, the server's profile and inventory replace the local ones and
	/// ProfileMenuController is told the type and id that were bought. A result of gold opens the
	/// no-money popup, and other results change nothing.
	/// </summary>
	public void InventoryBuyItem(string itemId, int type, int id) // type 1:frames 2:charms 3:cardfonts 4:cardbacks 5:emoticons
	{
		Debug.Log("itemId: " + itemId);
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "itemId";
        eventAttribute.value = itemId;
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("BUY_ITEM", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;
				ItemBuyInfo itemBuyInfo = new ItemBuyInfo();
				itemBuyInfo = FSerializer.FromJson<ItemBuyInfo>(json);
				if(itemBuyInfo.result == "success")
				{
					Debug.Log("itemId: " + itemId);
					Debug.Log("type:   " + type);
					Debug.Log("id:     " + id);

					MonoSingleton<UltimateController>.Instance.playerProfileClass = itemBuyInfo.profile;
					MonoSingleton<UltimateController>.Instance.inventoryClass = itemBuyInfo.inventory;

					Utilities.InsertGold(gold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
					Utilities.InsertGold(profileMenuGoldText.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
					Utilities.InsertGold(profileMenuGold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);

					profileController.HandleAfterPurchase(itemId, type, id);
				}
				else if(itemBuyInfo.result == "gold")
				{
					Debug.Log("not enough gold");
					noMoneyPopUp.SetActive(true);
					noMoneyPopUp.GetComponent<Animator>().Play("PopUpCome");
				}
            }
        });
	}

	void StartXpAnim()
	{
		// The fraction is xp divided by xp plus the xp still needed, so 300 and 700 give 0.3.
		float maxXP = MonoSingleton<UltimateController>.Instance.playerProfileClass.xp + MonoSingleton<UltimateController>.Instance.playerProfileClass.xpForNextLevel;
		float xpFraction = MonoSingleton<UltimateController>.Instance.playerProfileClass.xp / maxXP;

		StartCoroutine(FillGradually(xpFill, xpFraction));
	}

	/// <summary>
	/// Fetches only the inbox section; the reversal and isBank split work as in GetProfileInfo.
	/// </summary>
	public void GetProfileInfoInbox(bool isBank = false)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "infoKeys";
        eventAttribute.value = "inbox";
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("GET_PLAYER_INFO", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				InboxHelper inboxClass = new InboxHelper();

				inboxClass = FSerializer.FromJson<InboxHelper>(json);
				
				MonoSingleton<UltimateController>.Instance.inboxClass = inboxClass.inbox;

				if(MonoSingleton<UltimateController>.Instance.inboxClass.friends != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.friends.Reverse();
				}
				if(MonoSingleton<UltimateController>.Instance.inboxClass.matches != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.matches.Reverse();
				}
				if(MonoSingleton<UltimateController>.Instance.inboxClass.promotions != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.promotions.Reverse();
				}
				if(MonoSingleton<UltimateController>.Instance.inboxClass.transactions != null)
				{
					MonoSingleton<UltimateController>.Instance.inboxClass.transactions.Reverse();
				}
				if(!isBank)
				{
					inboxController.GetInboxInfo();
				}
				else
				{
					CheckTransactionElem(MonoSingleton<UltimateController>.Instance.transSaveData, MonoSingleton<UltimateController>.Instance.inboxClass.transactions);
					bankController.IncomingMessage();
				}
            }
        });
	}

	/// <summary>
	/// Sends amount under the key gold; requestLimit is raised first and reset only on success.
	/// </summary>
	void UpdateGold(int amount)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "gold";
        eventAttribute.valueLong = amount;
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("UPDATE_PLAYER_GOLD", eventAttributeData, (LogEventResponse response) =>
        {
			requestLimit++;
            if (!response.HasErrors)
            {
				requestLimit = 0;
            }
        });
	}

	/// <summary>
	/// Fetches statistics only; OpenProfileMenu calls it once, and the overlay ends when
	/// fromButtonAction fills in the texts.
	/// </summary>
	void GetProfileInfoStatistics(bool fromButtonAction = true)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "infoKeys";
        eventAttribute.value = "statistics";
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("GET_PLAYER_INFO", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				StatisticsHelper statisticsClass = new StatisticsHelper();
				statisticsClass = FSerializer.FromJson<StatisticsHelper>(json);
				
				MonoSingleton<UltimateController>.Instance.statisticsClass = statisticsClass.statistics;

				if(fromButtonAction)
				{
					int winPerc = 0;
					if(MonoSingleton<UltimateController>.Instance.statisticsClass.wins + MonoSingleton<UltimateController>.Instance.statisticsClass.loses != 0)
					{
						winPerc = (MonoSingleton<UltimateController>.Instance.statisticsClass.wins * 100) / (MonoSingleton<UltimateController>.Instance.statisticsClass.wins + MonoSingleton<UltimateController>.Instance.statisticsClass.loses);
					}

					Utilities.InsertGold(profileSettingsGamesPlayedText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.gamesPlayed);
					profileSettingsWinsText.text = winPerc.ToString() + " %";
					Utilities.InsertGold(profileSettingsGinsText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.gins);
					Utilities.InsertGold(profileSettingsJackpotsText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.jackpots);
					Utilities.InsertGold(profileSettingsMaxJackPotsText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.maxJackpot);
					Utilities.InsertGold(profileSettingsCurrinStreakText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.currWinStreak);
					Utilities.InsertGold(profileSettingsGoldEarnedText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.goldEarned);
					Utilities.InsertGold(profileSettingsMaxWinStreakText.gameObject, MonoSingleton<UltimateController>.Instance.statisticsClass.maxWinStreak);

					smallLoadingBool = false;
				}
            }
        });
	}

	/// <summary>
	/// Fetches another player's statistics by targetPlayerId and passes them to SocialController
	/// when the reply contains them.
	/// </summary>
	public void GetProfileInfoStatisticsFriend(string playerId)
	{
		Debug.Log(playerId);
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "infoKeys";
        eventAttribute.value = "statistics";
        eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "targetPlayerId";
		eventAttribute.value = playerId;
		eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("GET_PLAYER_INFO", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				StatisticsHelper statisticsClass = new StatisticsHelper();
				statisticsClass = FSerializer.FromJson<StatisticsHelper>(json);
				
				friendStat = statisticsClass.statistics;
				
				if(friendStat != null)
				{
					socialController.InsertFriendStats(friendStat);
				}
            }
        });
	}

	/// <summary>
	/// Fetches the time section into timeClass, retrying after 0 or 1 s within the shared limit.
	/// </summary>
	void GetProfileInfoTime()
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "infoKeys";
        eventAttribute.value = "time";
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("GET_PLAYER_INFO", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;

				if(requestLimit <= 10)
				{
					Invoke("GetProfileInfoTime", UnityEngine.Random.Range(0, 2));
				}
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				TimeHelper timeClass = new TimeHelper();
				timeClass = FSerializer.FromJson<TimeHelper>(json);
				
				MonoSingleton<UltimateController>.Instance.timeClass = timeClass.time;
            }
        });
	}

	/// <summary>
	/// Replaces friendsClass with the server's list; FriendRequest and UpdateFriends call this
	/// again.
	/// </summary>
	void GetFriends()
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        RequestClass.GSRequest("GET_FRIENDS", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;

				if(requestLimit <= 10)
				{
					Invoke("GetFriends", UnityEngine.Random.Range(0, 2));
				}
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				FriendsInfo friendsClass = new FriendsInfo();
				friendsClass = FSerializer.FromJson<FriendsInfo>(json);
				
				MonoSingleton<UltimateController>.Instance.friendsClass = friendsClass;
            }
        });
	}

	/// <summary>
	/// Stores rooms and dialogs, sorts the items by itemId into six type lists, and sorts the rooms
	/// by roomId. In scene 2 it also fills and locks the three table widgets, and it ends the
	/// loading overlay.
	/// </summary>
	void GetMetaData()
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        RequestClass.GSRequest("GET_META_DATA", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;

				if(requestLimit <= 10)
				{
					// Retries at once, with no delay, until requestLimit passes 10.
					GetMetaData();
				}
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				MetaDataInfo metaDataClass = new MetaDataInfo();
				metaDataClass = FSerializer.FromJson<MetaDataInfo>(json);
				
				MonoSingleton<UltimateController>.Instance.roomClass = metaDataClass.rooms;
				MonoSingleton<UltimateController>.Instance.dialogs = metaDataClass.dialogs;

				// Items are sorted before they are split by type, so each type list is in itemId
				// order; types outside 1 to 6 are dropped.
				metaDataClass.items.Sort((Item p1, Item p2) => p1.itemId.CompareTo(p2.itemId));

				MonoSingleton<UltimateController>.Instance.allFrames = new List<Item>();
				MonoSingleton<UltimateController>.Instance.allCharms = new List<Item>();
				MonoSingleton<UltimateController>.Instance.allEmoticons = new List<Item>();
				MonoSingleton<UltimateController>.Instance.allCardFronts = new List<Item>();
				MonoSingleton<UltimateController>.Instance.allCardBacks = new List<Item>();
				MonoSingleton<UltimateController>.Instance.allBgs = new List<Item>();
				for (int i = 0; i < metaDataClass.items.Count; i++)
				{
					if(metaDataClass.items[i].type == 1)
					{
						MonoSingleton<UltimateController>.Instance.allFrames.Add(metaDataClass.items[i]);
					}
					else if(metaDataClass.items[i].type == 2)
					{
						MonoSingleton<UltimateController>.Instance.allCharms.Add(metaDataClass.items[i]);
					}
					else if(metaDataClass.items[i].type == 3)
					{
						MonoSingleton<UltimateController>.Instance.allCardFronts.Add(metaDataClass.items[i]);
					}
					else if(metaDataClass.items[i].type == 4)
					{
						MonoSingleton<UltimateController>.Instance.allCardBacks.Add(metaDataClass.items[i]);
					}
					else if(metaDataClass.items[i].type == 5)
					{
						MonoSingleton<UltimateController>.Instance.allEmoticons.Add(metaDataClass.items[i]);
					}
					else if(metaDataClass.items[i].type == 6)
					{
						MonoSingleton<UltimateController>.Instance.allBgs.Add(metaDataClass.items[i]);
					}
				}

				// Sorting by roomId makes roomClass[0..2] line up with table1..table3, and with
				// ids 1, 2 and 3 it also matches the roomClass[roomId - 1] that UnlockTableConfirm
				// uses.
				MonoSingleton<UltimateController>.Instance.roomClass.Sort((Room p1, Room p2) => p1.roomId.CompareTo(p2.roomId));

				if(SceneManager.GetActiveScene().buildIndex == 2) // MENU
				{
					Utilities.InsertGold(table1.MaxBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[0].maxBet);
					Utilities.InsertGold(table1.MinBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[0].minBet);
					table1.MaxBet.text = "- " + table1.MaxBet.text;

					Utilities.InsertGold(table2.MaxBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[1].maxBet);
					Utilities.InsertGold(table2.MinBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[1].minBet);
					table2.MaxBet.text = "- " + table2.MaxBet.text;

					Utilities.InsertGold(table3.MaxBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[2].maxBet);
					Utilities.InsertGold(table3.MinBet.gameObject, MonoSingleton<UltimateController>.Instance.roomClass[2].minBet);
					table3.MaxBet.text = "- " + table3.MaxBet.text;

					// A table locks when its unlock level is above the player's level and the
					// inventory does not hold the room id 1, 2 or 3, so a bought room stays open
					// below its level.
					if(MonoSingleton<UltimateController>.Instance.roomClass[0].unlockLevel > MonoSingleton<UltimateController>.Instance.playerProfileClass.level && !IsRoomContains(1))
					{
						LockTable(table1, MonoSingleton<UltimateController>.Instance.roomClass[0].unlockLevel, true, MonoSingleton<UltimateController>.Instance.roomClass[0].unlockPrice);
					}

					if(MonoSingleton<UltimateController>.Instance.roomClass[1].unlockLevel > MonoSingleton<UltimateController>.Instance.playerProfileClass.level && !IsRoomContains(2))
					{
						LockTable(table2, MonoSingleton<UltimateController>.Instance.roomClass[1].unlockLevel, true, MonoSingleton<UltimateController>.Instance.roomClass[1].unlockPrice);
					}

					if(MonoSingleton<UltimateController>.Instance.roomClass[2].unlockLevel > MonoSingleton<UltimateController>.Instance.playerProfileClass.level && !IsRoomContains(3))
					{
						LockTable(table3, MonoSingleton<UltimateController>.Instance.roomClass[2].unlockLevel, true,  MonoSingleton<UltimateController>.Instance.roomClass[2].unlockPrice);
					}
				}

				smallLoadingBool = false;
            }
        });
	}

	/// <summary>
	/// Linear search of inventoryClass.rooms for the room id.
	/// </summary>
	bool IsRoomContains(int id)
	{
		for (int i = 0; i < MonoSingleton<UltimateController>.Instance.inventoryClass.rooms.Count; i++)
		{
			if(MonoSingleton<UltimateController>.Instance.inventoryClass.rooms[i].roomId == id)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// When lockTable is true, this shows the lock screen with the level and price; when it is
	/// false, it only hides the lock screen.
	/// </summary>
	void LockTable(TableItem table, int unlockLevel, bool lockTable = true, long unlockPrice = 0)
	{
		if(lockTable)
		{
			table.UnlockText.text = "Unlock at Lvl " + unlockLevel.ToString();
			Utilities.InsertGold(table.LockPrice, unlockPrice);
			table.LockScreen.SetActive(true);
		}
		else
		{
			table.LockScreen.SetActive(false);
		}
	}

	/// <summary>
	/// Sends the action, with the preferences as JSON, under USER_PREFERENCES; the reply only
	/// updates requestLimit.
	/// </summary>
	public void SaveLoad(string action, PreferenceSaveLoadClass preference, bool isProfileMenu = false)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "action";
        eventAttribute.value = action;
        eventAttributeData.Add(eventAttribute);

        eventAttribute = new EventAttribute();
        eventAttribute.key = "preferences";
        eventAttribute.value = FSerializer.ToJson<PreferenceSaveLoadClass>(preference);
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("USER_PREFERENCES", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				requestLimit = 0;
            }
        });
	}

	/// <summary>
	/// Merges the guest's own row into one list without growing it, leaving the list unchanged if a
	/// row with that playerId is already present. Otherwise the guest takes the slot of the first
	/// entry it equals or beats (by wealth for type 0, goldEarned for types 1 to 3), that entry is
	/// removed, and ranks from that slot onward rise by one. If it beats none, it replaces the last
	/// entry, and an empty list simply receives it.
	/// </summary>
	void InsertLeaderboardGuestEntry(LeaderboardData lData, int type) // type: 0 alltime, 1 weekly, 2 friends, 3 daily
	{
		bool isInserted = false;
		if(type == 0)
		{
			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Count; i++)
			{
				if(lData.playerId == MonoSingleton<UltimateController>.Instance.leaderboardAllTime[i].playerId)
				{
					return;
				}
			}

			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Count; i++)
			{
				// Worked case: wealth values of 500, 300 and 100 with a guest at 350 put the guest
				// at index 1 and drop the 300 row.
				if(lData.wealth >= MonoSingleton<UltimateController>.Instance.leaderboardAllTime[i].wealth && !isInserted)
				{
					lData.rank = i + 1;
					LeaderboardData tmp = MonoSingleton<UltimateController>.Instance.leaderboardAllTime[i];
					MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Remove(tmp);
					MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Insert(i, lData);
					isInserted = true;
				}
				if(isInserted)
				{
					MonoSingleton<UltimateController>.Instance.leaderboardAllTime[i].rank = MonoSingleton<UltimateController>.Instance.leaderboardAllTime[i].rank + 1;
				}
			}
			if(!isInserted)
			{
				// When no entry is beaten, the last row is swapped out; with an empty list,
				// insertIndex becomes 0.
				int insertIndex = MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Count - 1;
				if(insertIndex == - 1)
				{
					insertIndex = 0;
				}
				else
				{
					MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Remove(MonoSingleton<UltimateController>.Instance.leaderboardAllTime[insertIndex]);
				}
				MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Insert(insertIndex, lData);
			}
		}
		else if(type == 1)
		{
			// Same steps as type 0 for the weekly list, compared by goldEarned.
			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Count; i++)
			{
				if(lData.playerId == MonoSingleton<UltimateController>.Instance.leaderboardWeekly[i].playerId)
				{
					return;
				}
			}

			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Count; i++)
			{
				if(lData.goldEarned >= MonoSingleton<UltimateController>.Instance.leaderboardWeekly[i].goldEarned && !isInserted)
				{
					lData.rank = i + 1;
					LeaderboardData tmp = MonoSingleton<UltimateController>.Instance.leaderboardWeekly[i];
					MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Remove(tmp);
					MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Insert(i, lData);
					isInserted = true;
				}
				if(isInserted)
				{
					MonoSingleton<UltimateController>.Instance.leaderboardWeekly[i].rank = MonoSingleton<UltimateController>.Instance.leaderboardWeekly[i].rank + 1;
				}
			}
			if(!isInserted)
			{
				int insertIndex = MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Count - 1;
				if(insertIndex == - 1)
				{
					insertIndex = 0;
				}
				else
				{
					MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Remove(MonoSingleton<UltimateController>.Instance.leaderboardWeekly[insertIndex]);
				}
				MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Insert(insertIndex, lData);
			}
		}
		else if(type == 2)
		{
			// Same steps for the friends list, compared by goldEarned.
			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardFriends.Count; i++)
			{
				if(lData.playerId == MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].playerId)
				{
					return;
				}
			}

			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardFriends.Count; i++)
			{
				if(lData.goldEarned >= MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].goldEarned && !isInserted)
				{
					lData.rank = i + 1;
					LeaderboardData tmp = MonoSingleton<UltimateController>.Instance.leaderboardFriends[i];
					MonoSingleton<UltimateController>.Instance.leaderboardFriends.Remove(tmp);
					MonoSingleton<UltimateController>.Instance.leaderboardFriends.Insert(i, lData);
					isInserted = true;
				}
				if(isInserted)
				{
					MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].rank = MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].rank + 1;
				}
			}
			if(!isInserted)
			{
				int insertIndex = MonoSingleton<UltimateController>.Instance.leaderboardFriends.Count - 1;
				if(insertIndex == - 1)
				{
					insertIndex = 0;
				}
				else
				{
					MonoSingleton<UltimateController>.Instance.leaderboardFriends.Remove(MonoSingleton<UltimateController>.Instance.leaderboardFriends[insertIndex]);
				}
				MonoSingleton<UltimateController>.Instance.leaderboardFriends.Insert(insertIndex, lData);
			}
		}
		else if(type == 3)
		{
			// Same steps for the daily list, compared by goldEarned.
			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardDaily.Count; i++)
			{
				if(lData.playerId == MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].playerId)
				{
					return;
				}
			}

			for (int i = 0; i < MonoSingleton<UltimateController>.Instance.leaderboardDaily.Count; i++)
			{
				if(lData.goldEarned >= MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].goldEarned && !isInserted)
				{
					lData.rank = i + 1;
					LeaderboardData tmp = MonoSingleton<UltimateController>.Instance.leaderboardDaily[i];
					MonoSingleton<UltimateController>.Instance.leaderboardDaily.Remove(tmp);
					MonoSingleton<UltimateController>.Instance.leaderboardDaily.Insert(i, lData);
					isInserted = true;
				}
				if(isInserted)
				{
					MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].rank = MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].rank + 1;
				}
			}
			if(!isInserted)
			{
				int insertIndex = MonoSingleton<UltimateController>.Instance.leaderboardDaily.Count - 1;
				if(insertIndex == - 1)
				{
					insertIndex = 0;
				}
				else
				{
					MonoSingleton<UltimateController>.Instance.leaderboardDaily.Remove(MonoSingleton<UltimateController>.Instance.leaderboardDaily[insertIndex]);
				}
				MonoSingleton<UltimateController>.Instance.leaderboardDaily.Insert(insertIndex, lData);
			}
		}
	}

	/// <summary>
	/// Transfers amount to userId. On success, the local gold drops by amount minus the returned
	/// fee (1000 with a fee of 100 takes off 900), and the bank slider is rebuilt from the new
	/// gold.
	/// </summary>
	public void TransferGold(long amount, string userId, GameObject go)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;

		eventAttribute = new EventAttribute();
		eventAttribute.key = "receiverId";
		eventAttribute.value = userId;
		eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "amount";
        eventAttribute.valueLong = amount;
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("TRANSFER_GOLD", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				TransactionInfo transactionClass = FSerializer.FromJson<TransactionInfo>(json);

				MonoSingleton<UltimateController>.Instance.playerProfileClass.gold = MonoSingleton<UltimateController>.Instance.playerProfileClass.gold - (amount - transactionClass.fee);

				InsertPlayerInfo();

				bankController.SliderMinVal.text = "500";
				// The slider runs from 500 to three quarters of the gold and starts midway between
				// 500 and the gold. For example, 10000 gold gives a max of 7500, a value of 5250,
				// and a final amount of 90 % of that value, 4725.
				bankController.SliderMaxVal.text = ((int)(MonoSingleton<UltimateController>.Instance.playerProfileClass.gold * 7.5f / 10)).ToString();
				bankController.Slider.minValue = 500;
				bankController.Slider.maxValue = (int)(MonoSingleton<UltimateController>.Instance.playerProfileClass.gold * 7.5f / 10);
				bankController.Slider.value = (int)((MonoSingleton<UltimateController>.Instance.playerProfileClass.gold - 500) / 2 + 500);
				Utilities.InsertGold(bankController.SliderMaxVal.gameObject, (int)bankController.Slider.maxValue * 10 / 10);
				Utilities.InsertGold(bankController.SliderCurrVal.gameObject, bankController.Slider.value);
				Utilities.InsertGold(bankController.FinalAmount.gameObject, (int)(bankController.Slider.value * 90f / 100f));
				transactionSentPopUp.SetActive(true);
				transactionSentPopUp.GetComponent<Animator>().Play("PopUpCome");
            }
        });
	}
		
	/// <summary>
	/// Sends a gift. A throttled error retries; any other error is read as a cooldown and shown in
	/// hours and minutes; success refreshes the remaining-time list.
	/// </summary>
	public void SendGift(string userId)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "receiverId";
        eventAttribute.value = userId;
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("SEND_GIFT", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				// A throttled error is retried after a random 0–1 s delay, as long as requestLimit
				// is at most 10, to the same receiver.
				if (response.Errors.JSON.Contains("Throttled") && requestLimit <= 10)
                {
                    googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("RequestLimit"));

                    Debug.Log("Request Limit");
					StartCoroutine(RetryCoroutine(UnityEngine.Random.Range(0, 2), () => SendGift(userId)));
					requestLimit++;
					return;
                }

				// Any other error is parsed as an Error, and its remainingTime is shown as the
				// cooldown.
				string errorMes = response.Errors.JSON;
				Debug.Log(errorMes);
				Error error = FSerializer.FromJson<Error>(errorMes);

				// A remainingTime of 5,400,000 ms is 90 minutes, or 1.5 hours; one whole hour is
				// taken off, leaving 30, shown as 01 hours 30 minutes.
				float minutes = error.remainingTime / 60000.0f;

				float hours = minutes / 60;

				minutes -= 60 * (int)hours;

				string stringTime = string.Format("{0:00} hours {1:00} minutes", (int)hours, (int)minutes);

				sendGiftPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Gift is already sent. Wait for " + stringTime + " to send another gift";
				sendGiftPopUp.SetActive(true);
				sendGiftPopUp.GetComponent<Animator>().Play("PopUpCome");
            }
            else
            {
				requestLimit = 0;
				
				sendGiftPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Gift is successuly sent";
				sendGiftPopUp.SetActive(true);
				sendGiftPopUp.GetComponent<Animator>().Play("PopUpCome");

				inboxController.sendGiftBool = true;
				GetRemainingTimes();
            }
        });
	}

	/// <summary>
	/// Error payload read from GameSparks errors: cause names the reason, and remainingTime is in
	/// milliseconds.
	/// </summary>
	[Serializable]
	public class Error
	{
		public string cause;
		public long remainingTime;
	}

	/// <summary>
	/// Claims a gift from userId and sets the gold to the server's newGold total rather than adding
	/// to it.
	/// </summary>
	public void CollectGift(string userId)
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "senderId";
        eventAttribute.value = userId;
        eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("COLLECT_GIFT", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;

				GiftReceive giftReceive = new GiftReceive();
				giftReceive = FSerializer.FromJson<GiftReceive>(json);

				MonoSingleton<UltimateController>.Instance.playerProfileClass.gold = giftReceive.newGold;
            }
        });
	}

	/// <summary>
	/// Fetches the gift cooldown list, storing null when the list is missing, then redraws the
	/// send-gift view.
	/// </summary>
	public void GetRemainingTimes()
	{
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        RequestClass.GSRequest("GIFT_REMAINING_TIME", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				if(requestLimit <= 10)
				{
					Invoke("GetRemainingTimes", UnityEngine.Random.Range(0, 2));
				}
				requestLimit++;
            }
            else
            {
				string json = response.ScriptData.JSON;
				requestLimit = 0;
				
				RemainingTimesGiftHelper remainingTimesGiftHelper = FSerializer.FromJson<RemainingTimesGiftHelper>(json);
				if(remainingTimesGiftHelper.remainingTimeList != null)
				{
					MonoSingleton<UltimateController>.Instance.remainingTimesGift = remainingTimesGiftHelper.remainingTimeList;
				}
				else
				{
					MonoSingleton<UltimateController>.Instance.remainingTimesGift = null;
				}

				inboxController.InsertSendGiftInfoHelper();
            }
        });
	}

	/// <summary>
	/// Sets the refresh flags for the gift, social and bank views before sending, and reloads the
	/// friend list after a successful reply.
	/// </summary>
	public void FriendRequest(string userId, string action)
	{
		inboxController.sendGiftBool = true;
		socialController.socialFriendBool = true;
		bankBool = true;

		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

        EventAttribute eventAttribute;
        eventAttribute = new EventAttribute();
        eventAttribute.key = "targetPlayerId";
        eventAttribute.value = userId;
        eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "requestAction";
		eventAttribute.value = action;
		eventAttributeData.Add(eventAttribute);

        RequestClass.GSRequest("FRIEND_REQUEST", eventAttributeData, (LogEventResponse response) =>
        {
            if (response.HasErrors)
            {
				requestLimit++;
            }
            else
            {
				requestLimit = 0;
				GetFriends();
            }
        });
	}

	/// <summary>
	/// Leaves the lobby with the current room, score and bet and the player's own id.
	/// </summary>
	void LeaveLobby()
	{
		LobbyRequest(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId, score, MonoSingleton<UltimateController>.Instance.bet, MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId, "Leave");
	}

	/// <summary>
	/// Resets the opponent slot now and again 0.2 s later, then, when a match id exists, sends
	/// MATCH_REQUEST with Leave. Either reply clears leaveMatch, leaveNoServer and
	/// leaveNoServerCheck, but only a successful one sets Listener.leave.
	/// </summary>
	void LeaveMatch()
	{
		UnityEngine.Debug.Log("main menu leave match");
		UpdateText();
		Invoke("UpdateText", 0.2f);

		if(MonoSingleton<UltimateController>.Instance.lobbyClass != null && MonoSingleton<UltimateController>.Instance.lobbyClass.matchId != null)
		{	
			List<EventAttribute> eventAttributeData = new List<EventAttribute>();

			EventAttribute eventAttribute;
			eventAttribute = new EventAttribute();
			eventAttribute.key = "requestAction";
			eventAttribute.value = "Leave";
			eventAttributeData.Add(eventAttribute);

			RequestClass.GSRequest("MATCH_REQUEST", eventAttributeData, (LogEventResponse response) =>
			{
				if (response.HasErrors)
				{
					MonoSingleton<UltimateController>.Instance.leaveMatch = false;
					leaveNoServer = false;
					leaveNoServerCheck = false;
				}
				else
				{
					string json = response.ScriptData.JSON;
					UnityEngine.Debug.Log(json);
					MonoSingleton<UltimateController>.Instance.leaveMatch = false;
					Listener.Instance.leave = true;
					leaveNoServer = false;
					leaveNoServerCheck = false;
				}
			});
		}
	}
	
	/// <summary>
	/// Sends a lobby action such as Accept, Decline or Leave, with the room, score, bet and target
	/// player. A PLAYER_OFFLINE error notifies SocialController. A successful reply starts its
	/// countdown from expiresInSecond, or else from startsInSecond, and starts none when both are
	/// -1.
	/// </summary>
	public void LobbyRequest(int roomId, int score, int bet, string playerId, string action)
	{
		Debug.Log("lobby request is called");
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

		EventAttribute eventAttribute;
		eventAttribute = new EventAttribute();
		eventAttribute.key = "roomId";
		eventAttribute.valueLong = roomId;
		eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "score";
		eventAttribute.valueLong = score;
		eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "bet";
		eventAttribute.valueLong = bet;
		eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "targetPlayerId";
		eventAttribute.value = playerId;
		eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "lobbyAction";
		eventAttribute.value = action;
		eventAttributeData.Add(eventAttribute);

		RequestClass.GSRequest("LOBBY_REQUEST", eventAttributeData, (LogEventResponse response) =>
		{
			if (response.HasErrors)
			{
				requestLimit++;
				string errorJson = response.Errors.JSON;
				Error error = new Error();
				error = FSerializer.FromJson<Error>(errorJson);

				if(error.cause == "PLAYER_OFFLINE")
				{
					socialController.SocialFriendOffline();
				}
			}
			else
			{
				string json = response.ScriptData.JSON;
				Expires expires = new Expires();
				expires = FSerializer.FromJson<Expires>(json);
				
				if(expires.expiresInSecond != -1)
				{
					socialController.StartCountdown(expires.expiresInSecond);
				}
				else if(expires.startsInSecond != -1)
				{
					socialController.StartCountdown(expires.startsInSecond);
				}
			}
		});
	}
	
	[Serializable]
	private class Expires
	{
		/// <summary>
		/// LobbyRequest treats -1 as a field the reply did not carry.
		/// </summary>
		public int expiresInSecond = -1;
		public int startsInSecond = -1;
	}

	[Serializable]
	private class FeedBack
	{
		/// <summary>
		/// Milliseconds until feedback may be sent again; result is compared with
		/// CANNOT_SEND_FREQUENTLY.
		/// </summary>
		public float sendInMillis;
		public string result;
	}

	/// <summary>
	/// Sends BONUS_REQUEST with a default ReqDataBonus, as RateUs uses it, and sets the gold to the
	/// server's newGold.
	/// </summary>
	void SendBonusRequest()
	{
		ReqDataBonus reqDataBonus = new ReqDataBonus();
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();
		EventAttribute eventAttribute;
		eventAttribute = new EventAttribute();
		eventAttribute.key = "requestData";
		eventAttribute.value = FSerializer.ToJson<ReqDataBonus>(reqDataBonus);
		eventAttributeData.Add(eventAttribute);

		RequestClass.GSRequest("BONUS_REQUEST", eventAttributeData, (LogEventResponse response) =>
		{
			if (response.HasErrors)
			{
				if(requestLimit <= 10)
				{
					Invoke("SendBonusRequest", UnityEngine.Random.Range(0, 2));
				}
				requestLimit++;
			}
			else
			{
				string json = response.ScriptData.JSON;
				requestLimit = 0;
				BonusResponse bonusResponse = FSerializer.FromJson<BonusResponse>(json);
				MonoSingleton<UltimateController>.Instance.playerProfileClass.gold = bonusResponse.result.newGold;
			}
		});
	}

	/// <summary>
	/// Requests the watch-and-earn bonus. On success it stores the remaining count and the new gold
	/// total and shows the bonus in a popup; the gold changes only when CollectRewardedAd runs. A
	/// non-empty error shows the wait time.
	/// </summary>
	public void SendWatchEarnRequest()
	{
		ReqDataBonus reqDataBonus = new ReqDataBonus();
		reqDataBonus.bonusType = "rewardedVideo";
		List<EventAttribute> eventAttributeData = new List<EventAttribute>();
		EventAttribute eventAttribute;
		eventAttribute = new EventAttribute();
		eventAttribute.key = "requestData";
		eventAttribute.value = FSerializer.ToJson<ReqDataBonus>(reqDataBonus);
		eventAttributeData.Add(eventAttribute);

		RequestClass.GSRequest("BONUS_REQUEST", eventAttributeData, (LogEventResponse response) =>
		{
			if (response.HasErrors)
			{
				if(requestLimit <= 10)
				{
					Invoke("SendWatchEarnRequest", UnityEngine.Random.Range(0, 2));
				}
				requestLimit++;
			}
			else
			{
				requestLimit = 0;
				string json = response.ScriptData.JSON;
				BonusResponse bonusResponse = FSerializer.FromJson<BonusResponse>(json);
				// Only an empty error string counts as success.
				if(bonusResponse.result.error == string.Empty)
				{
					_remainingVideoCount = bonusResponse.result.remainingVideo;
					_bonusGold = bonusResponse.result.newGold;
					GoldPopUp.SetActive(true);
					GoldPopUp.GetComponent<Animator>().Play("PopUpCome");
					GoldPopUp.transform.GetChild(1).GetChild(3).GetComponent<Text>().text = "You have received\n<size=55><color=#F8CF22>" + bonusResponse.result.bonus.ToString() + "</color></size> gold";
				}
				else
				{
					// Same hour and minute split as in WatchEarnButtonPressed; the value is stored
					// so the button can show it later without a request.
					_nextVideoMs = (int)bonusResponse.result.availableInMs;
					int seconds = (int)bonusResponse.result.availableInMs / 1000;
                    int minutes = seconds / 60;
                    int hours = minutes / 60;

					int minutesOnly = ((int)bonusResponse.result.availableInMs - (hours * 3600000)) / 60000;
					string stringTime;

					if(hours == 0)
					{
						stringTime = string.Format("{0:00} Minutes", minutesOnly);
					}
					else
					{
						stringTime = string.Format("{0:0} Hours and {1:00} Minutes", hours, minutesOnly);
					}

					WatchEarnError.SetActive(true);
					WatchEarnError.GetComponent<Animator>().Play("PopUpCome");
					WatchEarnError.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "You have reached maximum number ads that can be wathed. Plase wait " + stringTime + " to watch another";
				}
			}
		});
	}

	/// <summary>
	/// Sets the gold to the total stored by SendWatchEarnRequest rather than adding to it; before
	/// any successful bonus, that stored value is 0.
	/// </summary>
	public void CollectRewardedAd()
	{
		MonoSingleton<UltimateController>.Instance.playerProfileClass.gold = _bonusGold;
	}
	#endregion

	/// <summary>
	/// Only records a successful login; the daily-bonus panel is not rebuilt here.
	/// </summary>
	void OnFacebookLogin(bool success)
	{
		if(success)
		{
			MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = true;
			MonoSingleton<UltimateController>.Instance.isFacebookLogBefore = true;
		}
	}

	#region  Match Listener Start
	/// <summary>
	/// Cancels the still-running matchmaking, starts a countdown from startsInSeconds, and fills in
	/// my slot and the opponent's from the two lobby participants, matched by playerId. Avatars
	/// come from imageUrl when it is set and otherwise from Resources by avatarId. lobbyClass must
	/// hold two participants.
	/// </summary>
	void MatchFound(int startsInSeconds)
	{
		UnityEngine.Debug.Log("menu match found");
		leaveButton.interactable = false;
		MonoSingleton<GSHelper>.Instance.CancelMatchmaking(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId, score, MonoSingleton<UltimateController>.Instance.bet, 0);
		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("MultiPlayer").SetEventAction("MatchFound"));

		leavelobby = false;
		// CountDown updates the button once per real-time second.
		StartCoroutine(CountDown(startsInSeconds));

		createRoomItem.VsAnim.gameObject.SetActive(true);
		if(MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.playerId)
		{
			// me
			if(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.imageUrl != null && MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.imageUrl != string.Empty)
			{
				StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.imageUrl, createRoomItem.MyAvatar.gameObject));
			}
			else
			{
				createRoomItem.MyAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.avatarId, typeof(Sprite));
			}
			createRoomItem.MyName.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.displayName;
			createRoomItem.MyLevel.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.level.ToString();

			// oppo
			if(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.imageUrl != null && MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.imageUrl != string.Empty)
			{
				StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.imageUrl, createRoomItem.OppoAvatar.gameObject));
			}
			else
			{
				createRoomItem.OppoAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.avatarId, typeof(Sprite));
			}
			createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.frameId, typeof(Sprite));
			createRoomItem.OppoName.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.displayName;
			createRoomItem.OppoLevel.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.level.ToString();
		}
		else
		{
			// me
			if(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.imageUrl != null && MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.imageUrl != string.Empty)
			{
				StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.imageUrl, createRoomItem.MyAvatar.gameObject));
			}
			else
			{
				createRoomItem.MyAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.avatarId, typeof(Sprite));
			}
			createRoomItem.MyName.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.displayName;
			createRoomItem.MyLevel.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].profile.level.ToString();

			// oppo
			if(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.imageUrl != null && MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.imageUrl != string.Empty)
			{
				StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.imageUrl, createRoomItem.OppoAvatar.gameObject));
			}
			else
			{
				createRoomItem.OppoAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.avatarId, typeof(Sprite));
			}
			createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.frameId, typeof(Sprite));
			createRoomItem.OppoName.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.displayName;
			createRoomItem.OppoLevel.text = MonoSingleton<UltimateController>.Instance.lobbyClass.participants[0].profile.level.ToString();
		}
		
		createRoomItem.OppoAvatar.gameObject.SetActive(true);
		createRoomItem.OppoTimeIcon.gameObject.SetActive(false);

		if(MonoSingleton<UltimateController>.Instance.settingsClass.vibration)
		{
			Handheld.Vibrate();
		}
	}

	/// <summary>
	/// Single-player version of MatchFound: the opponent slot comes from singlePlayerClass.bot, and
	/// CountDownNoServer loads the game after three seconds.
	/// </summary>
	public void MatchFoundNoServer()
	{
		UnityEngine.Debug.Log("menu match found single");
		leaveButton.interactable = false;
		MonoSingleton<GSHelper>.Instance.CancelMatchmaking(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId, score, MonoSingleton<UltimateController>.Instance.bet, 0);
		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("SinglePlayer").SetEventAction("MatchFound"));

		Debug.Log("no server match found");
		leavelobby = false;
		// The stored enumerator is stopped first, and a new one started: a spent enumerator does
		// not run again.
		if(_countDownNoServer != null)
		{
			StopCoroutine(_countDownNoServer);
		}
		_countDownNoServer = CountDownNoServer();
		StartCoroutine(_countDownNoServer);

		createRoomItem.VsAnim.gameObject.SetActive(true);
		
		if(MonoSingleton<UltimateController>.Instance.singlePlayerClass.bot.imageUrl != null && MonoSingleton<UltimateController>.Instance.singlePlayerClass.bot.imageUrl != string.Empty)
		{
			StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.singlePlayerClass.bot.imageUrl, createRoomItem.OppoAvatar.gameObject));
		}
		else
		{
			createRoomItem.OppoAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.singlePlayerClass.bot.avatarId, typeof(Sprite));
		}
		createRoomItem.OppoName.text = MonoSingleton<UltimateController>.Instance.singlePlayerClass.bot.displayName;
		createRoomItem.OppoLevel.text = MonoSingleton<UltimateController>.Instance.singlePlayerClass.bot.level.ToString();
		createRoomItem.OppoAvatar.gameObject.SetActive(true);
		createRoomItem.OppoTimeIcon.gameObject.SetActive(false);

		if(MonoSingleton<UltimateController>.Instance.settingsClass.vibration)
		{
			Handheld.Vibrate();
		}
	}

	/// <summary>
	/// Acts only while the create-room panel is open: it resets the opponent slot and, 2.3 s later,
	/// searches again through FindMatch unless reFindMatch has been cleared.
	/// </summary>
	void MatchLeave()
	{
		if(createRoom.activeSelf)
		{
			UnityEngine.Debug.Log("match leave main menu from listener event");
			createRoomItem.VsAnim.gameObject.SetActive(false);
			createRoomItem.OppoAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite));
			createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
			createRoomItem.OppoName.text = string.Empty;
			createRoomItem.OppoLevel.text = string.Empty;
			createRoomItem.OppoAvatar.gameObject.SetActive(false);
			createRoomItem.OppoTimeIcon.gameObject.SetActive(true);
			UpdateText();
			Invoke("UpdateText", 0.2f);
			
			UnityEngine.Debug.Log("match leave");
			Invoke("FindMatch", 2.3f);

			MonoSingleton<UltimateController>.Instance.leaveMatch = false;
			leaveNoServer = false;
		}
	}

	/// <summary>
	/// Stores the current room, score and bet as the rematch values and runs matchmaking again;
	/// does nothing once CloseCreateRoom has cleared reFindMatch.
	/// </summary>
	void FindMatch()
	{
		if(reFindMatch)
		{
			UnityEngine.Debug.Log("find match again");
			MonoSingleton<UltimateController>.Instance.roomIndex_rematch = (short)MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId;
			MonoSingleton<UltimateController>.Instance.score_rematch = score;
			MonoSingleton<UltimateController>.Instance.gameEndScore = score;
			MonoSingleton<UltimateController>.Instance.bet_rematch = MonoSingleton<UltimateController>.Instance.bet;
			MonoSingleton<GSHelper>.Instance.FindPlayers(MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId, score, MonoSingleton<UltimateController>.Instance.bet);
		}
	}

	/// <summary>
	/// Shows the waiting icon in the opponent slot; callers run this twice, the second time 0.2 s
	/// later.
	/// </summary>
	void UpdateText()
	{
		Debug.Log("text updated");
		createRoomItem.OppoAvatar.gameObject.SetActive(false);
		createRoomItem.OppoTimeIcon.gameObject.SetActive(true);
		createRoomItem.OppoFrame.sprite = (Sprite)Resources.Load("Profile/Frames/frame_1", typeof(Sprite));
	}
	#endregion
	#region  Level Up
	/// <summary>
	/// Fills in the level and reward from levelUpClass and starts the level-up animation;
	/// CollectLevelUpBonus clears the flag.
	/// </summary>
	public void LevelUp()
	{
		levelUpLevelText.GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.levelUpClass.level.ToString();
		Utilities.InsertGold(levelUpRewardText, MonoSingleton<UltimateController>.Instance.levelUpClass.bonus);
		levelUpPopUp.SetActive(true);
		levelUpLevelText.transform.parent.GetComponent<LevelUpAnimation>().StartAnim();
	}
	#endregion
	#region  Error Popup
	public void ShowErrorMessage(string errMes)
	{
		errorPopUp.SetActive(true);
		errorPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = errMes;
		errorPopUp.GetComponent<Animator>().Play("PopUpCome");
	}
	#endregion
	/// <summary>
	/// Counts 3, 2, 1, 0 in real time, then loads scene 3 unless leaveNoServer is set. If
	/// leaveNoServerCheck is false, it skips both the load and the close and resets the check to
	/// true, so only this one finish is skipped.
	/// </summary>
	IEnumerator CountDownNoServer()
	{
		createRoomItem.PlayButtonText.text = "STARTS IN\n3";
		yield return new WaitForSecondsRealtime(1);
		createRoomItem.PlayButtonText.text = "STARTS IN\n2";
		yield return new WaitForSecondsRealtime(1);
		createRoomItem.PlayButtonText.text = "STARTS IN\n1";
		yield return new WaitForSecondsRealtime(1);
		createRoomItem.PlayButtonText.text = "STARTS IN\n0";

		if(leaveNoServerCheck)
		{
			if(!leaveNoServer)
			{
				Debug.Log("load scene");
				SceneManager.LoadScene(3);
			}
			else
			{
				leaveNoServer = false;
				Debug.Log("close create room called 1");
				CloseCreateRoom();
			}
		}
		else
		{
			leaveNoServerCheck = true;
			Debug.Log("close create room called 2");
		}
	}

	IEnumerator CountDown(int seconds)
	{
		Debug.Log("still countdown");
		// Each tick waits one real-time second and then shows the decremented value, so a start of
		// 3 shows 2, 1 and 0 but never the starting number; 0 or less returns at once.
		while(seconds > 0)
		{
			yield return new WaitForSecondsRealtime(1);
			seconds --;
			createRoomItem.PlayButtonText.text = "STARTS IN\n" + seconds.ToString();
		}
	}

	/// <summary>
	/// Invoked 1 s after ConnectNowButtonPressed found GameSparks unavailable. It ends the overlay
	/// and connects if GameSparks is now available, without scheduling another try.
	/// </summary>
	void Loading()
	{
		smallLoadingBool = false;
		if(GS.Available)
		{
			MonoSingleton<UltimateController>.Instance.ConnectMainMenu();
		}
	}

	/// <summary>
	/// Counts the transactions not already in saveData, where a saved entry matches by senderId and
	/// date; 5 transactions with 2 saved give 3.
	/// </summary>
	void CheckTransactionElem(List<TransactionSaveData> saveData, List<TransactionInfo> transactionData)
	{
		MonoSingleton<UltimateController>.Instance.transactionsCount = 0;
		for (int i = 0; i < transactionData.Count; i++)
		{
			MonoSingleton<UltimateController>.Instance.transactionsCount++;
			for (int j = 0; j < saveData.Count; j++)
			{
				if (transactionData[i].senderId == saveData[j].senderId &&
					transactionData[i].date == saveData[j].date)
				{
					MonoSingleton<UltimateController>.Instance.transactionsCount--;
				}
			}
		}
	}

	/// <summary>
	/// Shows the overlay until smallLoadingBool is false. Every running copy waits on the same
	/// flag, so a single false value ends all of them.
	/// </summary>
	public IEnumerator LoadingCoroutine()
	{
		smallLoadingBool = true;
		smallLoading.SetActive(true);
		yield return new WaitUntil(() => smallLoadingBool == false);
		smallLoading.SetActive(false);
		if(MonoSingleton<UltimateController>.Instance.showLevelUp)
		{
			this.LevelUp();
		}
	}

	/// <summary>
	/// Initializes Mobile Ads, registers the ad handlers and requests the first video; OnEnable
	/// runs this on each enable.
	/// </summary>
	public void HandleAdInit()
	{
		string appId = "ca-app-pub-0000000000000000~0000000000";

		MobileAds.Initialize(appId);

		// Get singleton reward based video ad reference.
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;

		// RewardBasedVideoAd is a singleton, so handlers should only be registered once.
		this.GetHandlers();

		// Request a rewarded video ad.
		this.RequestRewardBasedVideo();
	}

	/// <summary>
	/// Adds each handler to the singleton; OnDisable removes the same set, so each enable and
	/// disable pair balances.
	/// </summary>
	void GetHandlers()
	{
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;

		// RewardBasedVideoAd is a singleton, so handlers should only be registered once.
		this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
		this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
		this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
		this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoClicked;

		// On one load failure, both this handler and HandleRewardBasedVideoFailedToLoad run, and
		// each resets requestCount and calls RequestRewardBasedVideo.
		this.rewardBasedVideo.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
	}

	/// <summary>
	/// Loads only when no load is outstanding (requestCount is 0) and requestLockCount is 3 or
	/// less. Both counters rise on every call, so at most four loads start over the component's
	/// life.
	/// </summary>
	public void RequestRewardBasedVideo()
	{
		string adUnitId = "ca-app-pub-0000000000000000/0000000000";

        if (requestCount == 0 && requestLockCount <= 3)
        {
			AdRequest request = new AdRequest.Builder().Build();
			this.rewardBasedVideo.LoadAd(request, adUnitId);
        }

        requestCount += 1;
		requestLockCount += 1;
	}

    /// <summary>
    /// Shows a loaded ad, or otherwise asks for one; the button press is not replayed when the ad
    /// later loads.
    /// </summary>
    public void ShowAd()
    {
        if (this.rewardBasedVideo.IsLoaded())
		{
			Debug.Log("Ad is shown");
			this.rewardBasedVideo.Show();
		}
		else
		{
			Debug.Log("Ad is not loaded yet");
			RequestRewardBasedVideo();
		}
    }

	/// <summary>
	/// Enables both ad buttons again once an ad is ready.
	/// </summary>
	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		if(dailyBonusAdButton != null)
		{
			dailyBonusAdButton.interactable = true;
		}
		if(WatchEarnButton != null)
		{
			WatchEarnButton.interactable = true;
		}
	}

	/// <summary>
	/// Resets the outstanding-load gate and asks again, within the lock limit.
	/// </summary>
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		requestCount = 0;
		RequestRewardBasedVideo();
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
		requestCount = 0;
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
		requestCount = 0;
	}

	public void HandleRewardBasedVideoClicked(object sender, EventArgs args)
	{
		requestCount = 0;
	}
	
	/// <summary>
	/// Closing clears the outstanding-load gate and requests the next ad before the flags are
	/// checked; a watch-and-earn ad also disables its button.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		requestCount = 0;
		RequestRewardBasedVideo();

		if(dailyBonusAd)
		{
			// A daily-bonus ad closed before its reward collects with ConnectSocial. A rewarded
			// one has cleared dailyBonusAd and collects Ads through the reward flag.
			DailyGiftCollect("ConnectSocial");
		}

		if(WatchEarnAd)
		{
			WatchEarnButton.interactable = false;
		}
	}

	public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		requestCount = 0;
		RequestRewardBasedVideo();
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;

		RewardedVideoWatched(type, amount);
	}

	/// <summary>
	/// Chooses the flow by the flag that ShareButtonPressed or WatchEarnButtonPressed set; with
	/// neither flag set, the reward is dropped.
	/// </summary>
	void RewardedVideoWatched(string type, double amount)
    {
		Debug.Log("RewardedVideoWatched with dailyBonusAd: " + dailyBonusAd + " and WatchEarnAd: " + WatchEarnAd);	
        if(dailyBonusAd)
		{
			Debug.Log("dailyBonusAd2 true");

			// Ad callbacks can arrive off Unity's main thread, so this only sets a flag. Update
			// does the request on the next frame. dailyBonusAd is cleared so the close does not
			// collect the bonus a second time.
			dailyBonusAd2 = true;
			dailyBonusAd = false;
		}
		else if(WatchEarnAd)
		{
			Debug.Log("WatchEarnAd true");
			WatchEarnButton.interactable = false;

			WatchEarnAd2 = true;
		}
    }

	/// <summary>
	/// Starts a real-time session directly with the stored lobby.
	/// </summary>
	public void tmpMatch()
	{
		MonoSingleton<GSHelper>.Instance.StartNewRtSession(MonoSingleton<UltimateController>.Instance.lobbyClass);
	}

	#region FILL GRADUALLY
	/// <summary>
	/// Raises image.fillAmount by a sixtieth of the target at each fixed step until it is within
	/// 0.01 of the target. A target of 0.3 adds 0.005 per step, about 60 steps from 0. The image
	/// must start below the target.
	/// </summary>
	public IEnumerator FillGradually(Image image, float fillAmount)
    {
        float fillSlice = fillAmount / 60;
        
        while (true)
        {
			if(System.Math.Abs(fillAmount - image.fillAmount) < 0.01f)
			{
				break;
			}
			yield return new WaitForFixedUpdate();
			image.fillAmount += fillSlice;
		}
    }
	#endregion
	#region MOVEROTATE
	/// <summary>
	/// Moves go by a tenth of its starting offset at each step, reaching pos within 0.051 units
	/// after about ten steps. The 0.0001 s wait yields about once per frame, and isBank is not
	/// read.
	/// </summary>
	public IEnumerator MoveRotate(GameObject go, Vector3 pos, bool isBank = false)
    {
        float xDifPos = go.transform.localPosition.x - pos.x;
		float yDifPos = go.transform.localPosition.y - pos.y;
        
        while (true)
        {
			if(go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f &&
			   go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f)
			{
				break;
			}
			yield return new WaitForSeconds(.0001f);
			go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10f, go.transform.localPosition.y - yDifPos / 10f, go.transform.localPosition.z);
		}
    }

	/// <summary>
	/// The same ten-step move, one step per frame; RePositionHelpFAQ uses it for the toggled
	/// entry's inner content.
	/// </summary>
	IEnumerator MoveRotateFast(GameObject go, Vector3 pos)
    {
        float xDifPos = go.transform.localPosition.x - pos.x;
		float yDifPos = go.transform.localPosition.y - pos.y;
        
        while (true)
        {
			if(go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f &&
			   go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f)
			{
				break;
			}
			yield return null;
			go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10f, go.transform.localPosition.y - yDifPos / 10f, go.transform.localPosition.z);
		}
    }

	/// <summary>
	/// Identical to MoveRotateFast; used for the FAQ entries below the toggled one.
	/// </summary>
	IEnumerator MoveRotateFastFAQ(GameObject go, Vector3 pos)
    {
        float xDifPos = go.transform.localPosition.x - pos.x;
		float yDifPos = go.transform.localPosition.y - pos.y;
        
        while (true)
        {
			if(go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f &&
			   go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f)
			{
				break;
			}
			yield return null;
			go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10f, go.transform.localPosition.y - yDifPos / 10f, go.transform.localPosition.z);
		}
    }
	#endregion

	/// <summary>
	/// Runs every 180 s from Start: it flags the gift, social and bank views for refresh and
	/// fetches friends and both leaderboards again.
	/// </summary>
	void UpdateFriends()
	{
		inboxController.sendGiftBool = true;
		socialController.socialFriendBool = true;
		bankBool = true;

		GetFriends();
		UpdateLeaderboards();

		Debug.Log("Update Friends is called");
	}

	public void UpdateLeaderboards()
	{
		LeaderboardMultiple(0, true, false);
		LeaderboardMultiple(1, true, false);
	}

	/// <summary>
	/// True while the accept countdown runs; the invite countdown loop stops when it sees this
	/// flag.
	/// </summary>
	private bool loobyAcceptCountdown;

	/// <summary>
	/// Starts the invite countdown and keeps its enumerator for StopCountdownLobbyInvite.
	/// </summary>
	public void StartCountdownLobbyInvite(int sec)
	{
		countdownLobbyInvite = CountdownLobbyInvite(sec);
		StartCoroutine(countdownLobbyInvite);
	}
	public void StopCountdownLobbyInvite()
	{
		StopCoroutine(countdownLobbyInvite);
	}

	/// <summary>
	/// Shows ACCEPT (n) on the accept button once per second until n reaches 0 or the accept
	/// countdown starts.
	/// </summary>
	IEnumerator CountdownLobbyInvite(int sec)
	{
		Text text = challengeRequestPopUpAcceptButton.transform.GetChild(0).GetComponent<Text>();

		while (sec > 0)
		{
			if(loobyAcceptCountdown)
			{
				break;
			}
			text.text = "ACCEPT (" + sec + ")";

			yield return new WaitForSeconds(1f);
			sec --;
		}
	}

	public void StartCountdownLobbyAccept(int sec)
	{
		StartCoroutine(CountdownLobbyAccept(sec));
	}

	/// <summary>
	/// Sets the accept flag, which ends the invite loop at its next check, then shows STARTS IN n
	/// once per second and clears the flag at 0.
	/// </summary>
	IEnumerator CountdownLobbyAccept(int sec)
	{
		loobyAcceptCountdown = true;
		StopCoroutine("CountdownLobbyInvite");
		Text text = challengeRequestPopUpAcceptButton.transform.GetChild(0).GetComponent<Text>();

		while (sec > 0)
		{
			text.text = "STARTS IN " + sec + string.Empty;

			yield return new WaitForSeconds(1f);
			sec --;
		}
		loobyAcceptCountdown = false;
	}

	/// <summary>
	/// Reloads scene 1 to reconnect.
	/// </summary>
	public void ReConnect()
	{
		SceneManager.LoadScene(1);
	}

	/// <summary>
	/// Connects at once if GameSparks is available; otherwise it shows the overlay and tries once
	/// more after 1 s through Loading.
	/// </summary>
	public void ConnectNowButtonPressed()
	{
		if(GS.Available)
		{
			MonoSingleton<UltimateController>.Instance.ConnectMainMenu();
		}
		else
		{
			Debug.Log("GS still not available");
			StartCoroutine(LoadingCoroutine());
			Invoke("Loading", 1f);
		}
	}

	public void InviteFriendsButton()
	{
		MonoSingleton<FBHelper>.Instance.InviteFriends();
		googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("InviteFriends").SetEventLabel("MainMenu"));
	}

	/// <summary>
	/// Sends a single-player CreateGame request with the current bet, score and room id and a
	/// jackpot of 0; the reply only counts errors toward requestLimit.
	/// </summary>
	void ArtificialNoServerMatchFound()
	{
		UnityEngine.Debug.Log("new player");
		ReqData reqData = new ReqData();

		reqData.bet = MonoSingleton<UltimateController>.Instance.bet;
		reqData.score = score;
		reqData.roomId = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId;
		reqData.jackpot = 0;

		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

		EventAttribute eventAttribute;
		eventAttribute = new EventAttribute();
		eventAttribute.key = "requestAction";
		eventAttribute.value = "CreateGame";
		eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "requestData";
		eventAttribute.value = FSerializer.ToJson<ReqData>(reqData);
		eventAttributeData.Add(eventAttribute);

		RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttributeData, (LogEventResponse response) =>
		{
			if (response.HasErrors)
			{
				requestLimit++;
			}
		});
	}

	/// <summary>
	/// Request body serialized into requestData for SINGLE_PLAYER_REQUEST_2.
	/// </summary>
	[Serializable]
	public class ReqData
	{
		public int roomId;
		public long score;
		public long bet;
		public long jackpot;
	}

	/// <summary>
	/// Same request as ArtificialNoServerMatchFound; with startScene true, it also activates the
	/// preloaded scene right after sending, without waiting for the reply.
	/// </summary>
	void ArtificialNoServerMatchFoundWithParam(bool startScene = false)
	{
		Debug.Log("score: " + score);
		Debug.Log("roomId: " + roomIndex);
		Debug.Log("bet: " + MonoSingleton<UltimateController>.Instance.bet);
		ReqData reqData = new ReqData();

		reqData.bet = MonoSingleton<UltimateController>.Instance.bet;
		reqData.score = score;
		reqData.roomId = MonoSingleton<UltimateController>.Instance.roomClass[roomIndex].roomId;
		reqData.jackpot = 0;

		List<EventAttribute> eventAttributeData = new List<EventAttribute>();

		EventAttribute eventAttribute;
		eventAttribute = new EventAttribute();
		eventAttribute.key = "requestAction";
		eventAttribute.value = "CreateGame";
		eventAttributeData.Add(eventAttribute);

		eventAttribute = new EventAttribute();
		eventAttribute.key = "requestData";
		eventAttribute.value = FSerializer.ToJson<ReqData>(reqData);
		eventAttributeData.Add(eventAttribute);

		RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttributeData, (LogEventResponse response) =>
		{
			if (response.HasErrors)
			{
				requestLimit++;
			}
		});

		if(startScene)
		{
			StartScene();
		}
	}

	/// <summary>
	/// Scene load started by AsyncLoadScene and held until StartScene releases it.
	/// </summary>
	AsyncOperation async = null;

	public void AsyncLoadScene(int id)
	{
		Debug.Log("load AsyncLoadScene");
		async = SceneManager.LoadSceneAsync(id);
		// With activation held, Unity keeps the load at 0.9 progress until activation is allowed.
		async.allowSceneActivation = false;
	}

	/// <summary>
	/// Needs AsyncLoadScene to have run, as it does on a normal Start; otherwise async is null.
	/// </summary>
	public void StartScene()
	{
		StartCoroutine(LoadScene());
	}

	/// <summary>
	/// Allows activation once loading reaches 0.9, then yields every frame until the scene is done.
	/// </summary>
	private IEnumerator LoadScene()
    {
        while (!async.isDone)
        {
            if (async.progress >= 0.9f)
            {
                async.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}

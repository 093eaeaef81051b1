/*
 * Routes the game's GameSparks traffic. Script messages are parsed in DataAnalyze and dispatched
 * on their action string, while realtime packets reach OnPacketReceive and are dispatched on their
 * opcode. Both paths write results into the shared UltimateController.Instance state, then either
 * drive the current scene's controllers (found on the object named Controller) or raise the static
 * events that other screens subscribe to. MATCH_FOUND sets PlayerFindingState to 1,
 * START_RT_SESSION sets it to 2 and opcode 101 sets it to 3; two coroutine timers cancel the match
 * and request a single-player game if the next step is late. Helper requests cover inbox loading,
 * gift collection, leaving, lobby invites and sending hands back as CardInfo lists.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.RT;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Holds references to scene controllers. Most are looked up with GameObject.Find("Controller")
/// right before use because the controllers belong to whichever scene is loaded. The timers, flags
/// and error text below carry state between one message or packet and the next.
/// </summary>
public class Listener : MonoSingleton<Listener> {
    /// <summary>
    /// Used only to log analytics events: one for every opcode 100 packet and one for the -1 result
    /// of opcode 105.
    /// </summary>
    public GoogleAnalyticsV4 googleAnalytics;
    /// <summary>
    /// Turn length in whole seconds, set from millisecond fields of packets 101 and 110 by integer
    /// division, so 15500 becomes 15. It is then used as waitSec = TurnTimeSecond - 2 and as the
    /// in-game countdown TurnTimeSecond + 5.
    /// </summary>
    public float TurnTimeSecond;
    public SplashManager splash;
    public FullLoginScript login;
    public InGameController inGameController;
    public SoundManager soundManager;
    public InGameCountdown inGameCountdown;
    /// <summary>
    /// Cached scene components. Some handlers null-check and re-find inGameController or
    /// bankController, but _mainMenuController and socialController are read directly after
    /// DataAnalyze refreshes them.
    /// </summary>
    public MainMenuController _mainMenuController;
    public BankController bankController;
    public SocialController socialController;

    /// <summary>
    /// Set by LeaveMatch. The next OnRealtimeReady(true) sees it, clears it and raises matchLeave
    /// instead of sending the profile, so a session that becomes ready after leaving isn't joined.
    /// </summary>
    public bool leave;
    /// <summary>
    /// Gate for GIFT_RECEIVED, GOLD_TRANSFER and FRIEND_REQUEST_INVITE. Until OneSecPassedHelper
    /// sets it, those actions match no branch in DataAnalyze and are dropped. This class never sets
    /// it back to false.
    /// </summary>
    private bool oneSec = false;
    /// <summary>
    /// Time.time at which the latest START_RT_SESSION was handled.
    /// </summary>
    public float timeStamp = 0;

    #region Delegates
    /// <summary>
    /// These static events are always raised behind a null check, so raising one with no
    /// subscribers does nothing.
    /// </summary>
    public delegate void MinorUpdate();
    public static event MinorUpdate minorUpdate;

    public delegate void MajorUpdate();
    public static event MajorUpdate majorUpdate;

    public delegate void NewMessage();
    public static event NewMessage newMessage;

    /// <summary>
    /// isfirstGameMs receives packet 101 field 8 divided by 1000 with integer division, so 2999
    /// gives 2.
    /// </summary>
    public delegate void MatchFound(int isfirstGameMs);
    public static event MatchFound matchFound;

    /// <summary>
    /// Raised on SINGLE_PLAYER_FOUND outside a game scene. When nothing subscribes, the main menu's
    /// MatchFoundNoServer is called directly instead.
    /// </summary>
    public delegate void MatchFoundNoServer();
    public static event MatchFoundNoServer matchFoundNoServer;

    /// <summary>
    /// Raised with packet 101 field 8 divided by 1000 when the search was started from inside a
    /// game, and with the literal 3 from SINGLE_PLAYER_FOUND.
    /// </summary>
    public delegate void MatchFoundInGame(int isfirstGameMs);
    public static event MatchFoundInGame matchFoundInGame;

    /// <summary>
    /// Raised only after packet103 has been replaced by a freshly built result from opcode 105, 106
    /// or an ended-game snapshot in 110, so subscribers read the new result.
    /// </summary>
    public delegate void GameEnd();
    public static event GameEnd gameEnd;

    /// <summary>
    /// Raised on MATCH_LEAVE, inside LeaveMatch, and by OnRealtimeReady when the leave flag is set.
    /// </summary>
    public delegate void MatchLeave();
    public static event MatchLeave matchLeave;

    #endregion

    /// <summary>
    /// Handle of the eight-second AfterRTReadyCountdown started on START_RT_SESSION. It is stopped
    /// by opcode 101, by AfterProfileResponseCountdown, by a newer session start or by
    /// StopPlayerCors. Keeping the IEnumerator lets StopCoroutine target this exact run.
    /// </summary>
    IEnumerator _afterRTReadyCountdown = null;
    /// <summary>
    /// Handle of the four-second AfterProfileResponseCountdown, restarted each time the realtime
    /// session becomes ready. Opcode 115 and StopPlayerCors stop it.
    /// </summary>
    IEnumerator _afterProfileResponseCountdown = null;

    /// <summary>
    /// Lets Countdown101 apply its countdown setup only once; it clears the flag on first use.
    /// </summary>
    public bool realTimeReadyCheck = true;
    string logText = string.Empty;

    /// <summary>
    /// The last script message, parsed only far enough to read its action. Each DataAnalyze branch
    /// parses the same JSON again with its own content type.
    /// </summary>
    EventManager<DailyBonus> logEvent;

    /// <summary>
    /// Error text for ShowErrorMessagee, which runs 0.3 s later through Invoke, so the value can be
    /// assigned just after the Invoke call.
    /// </summary>
    string errMes;

    bool ignoreTableClosed;

    /// <summary>
    /// Serializable pair whose errorCode defaults to -1 and errorMessage to an empty string.
    /// </summary>
    [Serializable]
    private class InGameError {
        public int errorCode = -1;
        public string errorMessage = string.Empty;
    }

    /// <summary>
    /// Stops both matchmaking timers so neither can reach CancelMatch and
    /// ArtificialNoServerMatchFound. Each stop is skipped while its handle is still null.
    /// </summary>
    public void StopPlayerCors() {
        if (_afterRTReadyCountdown != null)
            StopCoroutine(_afterRTReadyCountdown);
        if (_afterProfileResponseCountdown != null)
            StopCoroutine(_afterProfileResponseCountdown);
    }

    #region Script Event

    /// <summary>
    /// Subscribes to the script-message callback and the four realtime callbacks while enabled.
    /// OnDisable removes the same five handlers, so the two lists must stay in step or a disabled
    /// Listener would keep receiving callbacks.
    /// </summary>
    void OnEnable() {
        ScriptMessage.Listener += ScripMessage;
        GSHelper.OnRealtimeReady += OnRealtimeReady;
        GSHelper.OnPacketReceive += OnPacketReceive;
        GSHelper.OnPlayerConnect += OnPlayerConnect;
        GSHelper.OnPlayerDisconnect += OnPlayerDisconnect;
    }

    void OnDisable() {
        ScriptMessage.Listener -= ScripMessage;
        GSHelper.OnRealtimeReady -= OnRealtimeReady;
        GSHelper.OnPacketReceive -= OnPacketReceive;
        GSHelper.OnPlayerConnect -= OnPlayerConnect;
        GSHelper.OnPlayerDisconnect -= OnPlayerDisconnect;
    }

    /// <summary>
    /// Entry point for every script message; the GSData payload goes straight to DataAnalyze.
    /// </summary>
    void ScripMessage(ScriptMessage message) {
        GSData data = message.Data;
        DataAnalyze(data);
    }

    /// <summary>
    /// Opens the oneSec gate 0.1 s later. Invoke finds the helper by its name string, so renaming
    /// OneSecPassedHelper means changing this string too.
    /// </summary>
    public void OneSecPassed() {
        Invoke("OneSecPassedHelper", 0.1f);
    }

    public void OneSecPassedHelper() {
        oneSec = true;
    }

    /// <summary>
    /// Dispatches a script message on its action string through a single else-if chain, so at most
    /// one branch runs. If a branch's extra condition fails (oneSec, isLobbyAccepted), the action
    /// falls through, no later branch matches it, and the message is ignored.
    /// </summary>
    void DataAnalyze(GSData data) {
        Debug.Log("script mes");

        // Parsed with DailyBonus content only to read action; the content from this parse isn't
        // used.
        logEvent = FSerializer.FromJson<EventManager<DailyBonus>>(data.JSON);
        // Refreshed on every message. The branches below that use _mainMenuController or
        // socialController without their own lookup depend on these two lines.
        _mainMenuController = GameObject.Find("Controller").GetComponent<MainMenuController>();
        socialController = GameObject.Find("Controller").GetComponent<SocialController>();

        if (logEvent.action == "CLIENT_UPDATE") {
            Debug.Log("CLIENT_UPDATE");
            Debug.Log("data " + data.JSON);

            // Both screens are looked up because the active scene, checked below, decides which of
            // them handles the update.
            splash = GameObject.Find("Controller").GetComponent<SplashManager>();
            login = GameObject.Find("Controller").GetComponent<FullLoginScript>();

            // These shared flags are set before the update type is known, so they apply to both
            // minor and major updates.
            UltimateController.Instance.LoginSafe = false;
            UltimateController.Instance.waitForScene = true;

            // The update content is stored on the shared controller before either screen is told
            // about it.
            EventManager<ClientUpdate> receiveUpdate = FSerializer.FromJson<EventManager<ClientUpdate>>(data.JSON);

            ClientUpdate myClientUpdate = receiveUpdate.content;
            UltimateController.Instance.clientUpdateClass = myClientUpdate;

            // updateRequired false means a minor update. Scene build index 0 routes it to the
            // splash screen and any other scene to the login screen; the major branch mirrors
            // this.
            if (myClientUpdate.updateRequired == false) {
                if (SceneManager.GetActiveScene().buildIndex == 0) {
                    splash.OnMinorUpdate();
                }
                else {
                    login.OnMinorUpdate();
                }
            }
            else {
                if (SceneManager.GetActiveScene().buildIndex == 0) {
                    splash.OnMajorUpdate();
                }
                else {
                    login.OnMajorUpdate();
                }
            }
        }
        else if (logEvent.action == "LEVEL_UP") {
            Debug.Log("LEVEL_UP");

            EventManager<LevelUp> message = FSerializer.FromJson<EventManager<LevelUp>>(data.JSON);
            LevelUp myClass = message.content;
            // The message's fields are copied one by one into the existing levelUpClass, and
            // oldLevel is derived as one below the new level. For example, a LEVEL_UP to 7 stores
            // level 7 and oldLevel 6.
            UltimateController.Instance.levelUpClass.level = myClass.level;
            UltimateController.Instance.levelUpClass.oldLevel = myClass.level - 1;
            UltimateController.Instance.levelUpClass.bonus = myClass.bonus;
            UltimateController.Instance.levelUpClass.playerId = myClass.playerId;

            // Scene 2 shows the level-up through the main menu. Scene 3 shows a notification and
            // sets showLevelUp. In any other scene only the stored data changes.
            if (SceneManager.GetActiveScene().buildIndex == 2) {
                _mainMenuController.LevelUp();
            }
            else if (SceneManager.GetActiveScene().buildIndex == 3) {
                if (inGameController == null)
                    inGameController = GameObject.Find("Controller").GetComponent<InGameController>();

                // The in-game notification pop-up takes its text on child 1 and plays Open. Gifts,
                // transfers, friend requests and invites below use the same pattern.
                inGameController.notifPopUp.transform.GetChild(1).GetComponent<Text>().text = "Level Up!";
                inGameController.notifPopUp.GetComponent<Animator>().Play("Open");
                UltimateController.Instance.showLevelUp = true;
            }

        }
        else if (logEvent.action == "DAILY_BONUS") {
            Debug.Log("DAILY_BONUS");

            // Re-parsed with DailyBonus content. giftTaken is reset so the daily bonus panel shown
            // next starts unclaimed.
            EventManager<DailyBonus> receive = FSerializer.FromJson<EventManager<DailyBonus>>(data.JSON);

            UltimateController.Instance.dailyBonusClass = receive.content;
            UltimateController.Instance.giftTaken = false;
            _mainMenuController.dailyBonus.SetActive(true);
        }
        else if (logEvent.action == "INCOMING_RESULTS") {
            Debug.Log("INCOMING_RESULTS");

            // The three counters are replaced with the server's totals rather than added to, then
            // newMessage is raised.
            UltimateController.Instance.background = false;
            
            EventManager<IncomingResults> receive = FSerializer.FromJson<EventManager<IncomingResults>>(data.JSON);
            IncomingResults incomingResult = receive.content;

            UltimateController.Instance.newMessageCount = incomingResult.inboxCount;
            UltimateController.Instance.newFriendRequestCount = incomingResult.friendRequestCount;
            UltimateController.Instance.transactionsCount = incomingResult.transactionsCount;

            if (newMessage != null) {
                newMessage.Invoke();
            }
        }
        else if (logEvent.action == "GIFT_RECEIVED" && oneSec) {
            Debug.Log("GIFT_RECEIVED");

            EventManager<GiftHelper> message = FSerializer.FromJson<EventManager<GiftHelper>>(data.JSON);
            GiftHelper myClass = message.content;
            // The shared gift/transaction pop-up gets a CLAIM label here. isGiftForPopUp true and
            // giftForPopUp record that the pop-up currently shows a gift rather than a bank
            // transfer.
            if (UltimateController.Instance.popUpAvail) {
                // Child paths are fixed: (1,2) is the message text and (1,3,0) the button label.
                // Reordering the pop-up's children would send these writes to the wrong objects.
                _mainMenuController.giftTransactionCamePopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = myClass.gift.senderName + " has sent you a gift of " + myClass.gift.amount.ToString() + " gold";
                _mainMenuController.giftTransactionCamePopUp.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Text>().text = "CLAIM";
                _mainMenuController.giftTransactionCamePopUp.SetActive(true);
                _mainMenuController.giftTransactionCamePopUp.GetComponent<Animator>().Play("PopUpCome");
                UltimateController.Instance.giftForPopUp = myClass.gift;
                UltimateController.Instance.isGiftForPopUp = true;
            }

            else if (!UltimateController.Instance.popUpAvail && SceneManager.GetActiveScene().buildIndex != 3) {
                UltimateController.Instance.newMessageCount++;
                _mainMenuController.newInboxMessage = true;
                
                // If the inbox hasn't been loaded yet, GetProfileInfoInbox fetches it from the
                // server. Once it has been loaded, the gift goes to the front of the cached list
                // instead.
                if (!_mainMenuController.isInboxCalled) {
                    GetProfileInfoInbox(null, null, myClass.gift);
                }
                else {
                    UltimateController.Instance.inboxClass.gifts.Insert(0, (myClass.gift));
                }
                
                if (newMessage != null)
                    newMessage.Invoke();
            }

            else if (SceneManager.GetActiveScene().buildIndex == 3) {
                if (inGameController == null)
                    inGameController = GameObject.Find("Controller").GetComponent<InGameController>();

                inGameController.notifPopUp.transform.GetChild(1).GetComponent<Text>().text = myClass.gift.senderName + " has sent you a gift";
                inGameController.notifPopUp.GetComponent<Animator>().Play("Open");
                UltimateController.Instance.newMessageCount++;

                if (newMessage != null)
                    newMessage.Invoke();
            }
        }
        else if (logEvent.action == "GOLD_TRANSFER" && oneSec) {
            Debug.Log("GOLD_TRANSFER");

            // Gold is credited and the transaction is put at the front of the inbox before any
            // display choice, so every accepted transfer updates both in every scene.
            // inboxClass.transactions must already be a list.
            EventManager<GoldTransferHelper> message = FSerializer.FromJson<EventManager<GoldTransferHelper>>(data.JSON);
            GoldTransferHelper myClass = message.content;
            UltimateController.Instance.playerProfileClass.gold += myClass.transaction.receiverGold;
            TransactionInfo transaction = myClass.transaction;
            transaction.extra = myClass.transaction.extra;
            UltimateController.Instance.inboxClass.transactions.Insert(0, transaction);

            if (UltimateController.Instance.popUpAvail) {
                GameObject popup = _mainMenuController.giftTransactionCamePopUp;
                popup.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = transaction.extra.senderName + " has sent you " + transaction.receiverGold.ToString() + " gold from bank";
                popup.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Text>().text = "OKAY";
                popup.SetActive(true);
                popup.GetComponent<Animator>().Play("PopUpCome");
                // isGiftForPopUp false marks the shared pop-up as a transfer, acknowledged with
                // OKAY rather than claimed. The bank screen is flagged so it shows the new
                // transaction.
                UltimateController.Instance.isGiftForPopUp = false;
                if (bankController == null)
                    bankController = GameObject.Find("Controller").GetComponent<BankController>();
                bankController.newTransaction = true;
            }

            else if (!UltimateController.Instance.popUpAvail && SceneManager.GetActiveScene().buildIndex != 3) {
                // Outside scene 3 with no free pop-up, the transfer only bumps the message counter
                // and flags the bank screen.
                UltimateController.Instance.newMessageCount++;
                if (bankController == null)
                    bankController = GameObject.Find("Controller").GetComponent<BankController>();
                bankController.newTransaction = true;
            }

            else if (SceneManager.GetActiveScene().buildIndex == 3) {
                if (inGameController == null)
                    inGameController = GameObject.Find("Controller").GetComponent<InGameController>();

                inGameController.notifPopUp.transform.GetChild(1).GetComponent<Text>().text = myClass.transaction.extra.senderName + " has sent you money from bank";
                inGameController.notifPopUp.GetComponent<Animator>().Play("Open");
            }
        }
        else if (logEvent.action == "FRIEND_REQUEST_INVITE" && oneSec) {
            Debug.Log("FRIEND_REQUEST_INVITE");

            // Friend requests are shown only when the player's settings allow them.
            if (UltimateController.Instance.settingsClass.friendRequest) {
                EventManager<FriendRequestHelper> message = FSerializer.FromJson<EventManager<FriendRequestHelper>>(data.JSON);
                FriendRequestHelper myClass = message.content;

                if (UltimateController.Instance.popUpAvail) {
                    _mainMenuController.friendRequestPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = myClass.friendRequestData.senderName + " has sent you a friend request";
                    _mainMenuController.friendRequestPopUp.SetActive(true);
                    _mainMenuController.friendRequestPopUp.GetComponent<Animator>().Play("PopUpCome");
                    UltimateController.Instance.friendRequestForPopUp = myClass.friendRequestData;
                }

                else if (!UltimateController.Instance.popUpAvail && SceneManager.GetActiveScene().buildIndex != 3) {
                    UltimateController.Instance.newMessageCount++;
                    _mainMenuController.newInboxMessage = true;
                    
                    if (!_mainMenuController.isInboxCalled) {
                        // Loads the inbox when it hasn't been fetched yet; otherwise the request
                        // goes to the front of the cached friends list.
                        GetProfileInfoInbox(null, myClass.friendRequestData, null);
                    }
                    else {
                        UltimateController.Instance.inboxClass.friends.Insert(0, myClass.friendRequestData);
                    }
                    
                    if (newMessage != null)
                        newMessage.Invoke();
                }

                else if (SceneManager.GetActiveScene().buildIndex == 3) {
                    if (inGameController == null)
                        inGameController = GameObject.Find("Controller").GetComponent<InGameController>();

                    inGameController.notifPopUp.transform.GetChild(1).GetComponent<Text>().text = myClass.friendRequestData.senderName + " has sent you a friend request";
                    inGameController.notifPopUp.GetComponent<Animator>().Play("Open");
                    // In a game, the friend-request counter is raised instead of newMessageCount.
                    UltimateController.Instance.newFriendRequestCount++;
                }
            }
            Debug.Log("friend request but closed in settings");
        }
        else if (logEvent.action == "MATCH_FOUND") {
            Debug.Log("MATCH_FOUND");

            // Matchmaking stops and the lobby is stored. Both no-server flags are cleared because
            // this match runs over a realtime session.
            UltimateController.Instance.matchMaking = false;

            EventManager<LobbyInfoHelper> message = FSerializer.FromJson<EventManager<LobbyInfoHelper>>(data.JSON);
            LobbyInfoHelper myClass = message.content;

            UltimateController.Instance.lobbyClass = myClass.lobbyInfo;
            UltimateController.Instance.noServerCountinue = false;
            UltimateController.Instance.noServerGame = false;

            // The lobby is taken to hold two participants. If the first is this player, its peerId
            // is used; otherwise the second's is used, without checking the second's playerId.
            if (UltimateController.Instance.lobbyClass.participants[0].playerId == UltimateController.Instance.playerProfileClass.playerId) {
                UltimateController.Instance.playerProfileClass.peerId = UltimateController.Instance.lobbyClass.participants[0].peerId;
            }
            else {
                UltimateController.Instance.playerProfileClass.peerId = UltimateController.Instance.lobbyClass.participants[1].peerId;
            }

            Debug.Log("inGameFindPlayer: " + UltimateController.Instance.inGameFindPlayer);
            Debug.Log("leaveMatch: " + UltimateController.Instance.leaveMatch);

            // A search started from inside a game also resets the previous result's gameCompleted.
            // With no leave pending, PlayerFindingState becomes 1. A pending leaveMatch is
            // consumed instead: the match is left and, for in-game searches, scene 2 is loaded.
            if (UltimateController.Instance.inGameFindPlayer) {
                if (UltimateController.Instance.packet103 != null)
                    UltimateController.Instance.packet103.gameCompleted = false;

                if (UltimateController.Instance.leaveMatch == false)
                    UltimateController.Instance.PlayerFindingState = 1;
                else {
                    UltimateController.Instance.leaveMatch = false;
                    LeaveMatch();

                    SceneManager.LoadScene(2);
                }
            }
            else {
                if (UltimateController.Instance.leaveMatch == false)
                    UltimateController.Instance.PlayerFindingState = 1;
                else {
                    UltimateController.Instance.leaveMatch = false;
                    LeaveMatch();
                }
            }
        }
        else if (logEvent.action == "START_RT_SESSION") {
            Debug.Log("START_RT_SESSION - leaveMatch: " + UltimateController.Instance.leaveMatch);
            Debug.Log("inGameFindPlayer: " + UltimateController.Instance.inGameFindPlayer);

            // A pending leave consumes this session start: the flag is cleared and nothing is
            // joined.
            if (UltimateController.Instance.leaveMatch == true) {
                UltimateController.Instance.leaveMatch = false;
                return;
            }
            // Both timers are stopped before the new session starts, so a timer from an earlier
            // attempt can't cancel this one.
            if (_afterProfileResponseCountdown != null) {
                StopCoroutine(_afterProfileResponseCountdown);
            }
            if (_afterRTReadyCountdown != null) {
                StopCoroutine(_afterRTReadyCountdown);
            }

            // Clearing isLobbyAccepted lets LOBBY_INVITE be handled again, and the invite count
            // restarts at zero.
            UltimateController.Instance.isLobbyAccepted = false;
            UltimateController.Instance.lobbyInviteCount = 0;

            GSHelper.Instance.StartNewRtSession(UltimateController.Instance.lobbyClass);

            if (_afterRTReadyCountdown != null) {
                StopCoroutine(_afterRTReadyCountdown);
            }
            // A fresh eight-second timer starts after the session request. If opcode 101 doesn't
            // arrive first, it cancels the match and falls back to ArtificialNoServerMatchFound.
            _afterRTReadyCountdown = AfterRTReadyCountdown();
            StartCoroutine(_afterRTReadyCountdown);
            // State 2 makes CancelMatch send opcode 214 and MATCH_CANCEL if the timer fires.
            UltimateController.Instance.PlayerFindingState = 2;

            timeStamp = Time.time;
        }
        else if (logEvent.action == "RESUME_GAME") {
            Debug.Log("RESUME_GAME");
            Debug.Log("data " + data.JSON);
            
            // The lobby is stored before it is checked, so an invalid lobby still replaces the
            // previous one.
            EventManager<LobbyInfoHelper> message = FSerializer.FromJson<EventManager<LobbyInfoHelper>>(data.JSON);
            LobbyInfoHelper receive = message.content;

            UltimateController.Instance.lobbyClass = receive.lobbyInfo;

            // With no lobby or fewer than two participants there is nothing to resume. The player
            // goes to scene 2, and the connection message appears 0.3 s later, after errMes has
            // been set.
            if (receive.lobbyInfo == null || receive.lobbyInfo.participants.Count < 2) {
                UltimateController.Instance.inGameCountDownCount = 0;
                UltimateController.Instance.isGameEnd = false;
                SceneManager.LoadScene(2);
                Invoke("ShowErrorMessagee", 0.3f);
                errMes = "Connection problem, check your connection.";
                return;
            }

            // isDisconnected stays true unless the scene-2 path below clears it.
            // resumeGameInitCame false lets OnRealtimeReady send its resume request once the
            // session is ready.
            UltimateController.Instance.UnnecessaryStartGameFlag = false;
            UltimateController.Instance.isDisconnected = true;
            UltimateController.Instance.noServerCountinue = false;
            UltimateController.Instance.resumeGameInitCame = false;

            UltimateController.Instance.noServerGame = false;

            List<EventAttribute> reqData = new List<EventAttribute>();
            EventAttribute attr = new EventAttribute();
            attr.key = "infoKeys";
            attr.value = "profile";

            reqData.Add(attr);

            // The profile is fetched again and peerId is recomputed from it in this callback,
            // which runs when the response arrives. An error response leaves the profile and
            // peerId as they are.
            RequestClass.GSRequest("GET_PLAYER_INFO", reqData, (LogEventResponse response) => {
                if (!response.HasErrors) {
                    string json = response.ScriptData.JSON;
                    PlayerProfileHelper profileHelper = FSerializer.FromJson<PlayerProfileHelper>(json);
                    UltimateController.Instance.playerProfileClass = profileHelper.profile;


                    // Starts at 1, but one of the two branches below always overwrites it.
                    int useMyPeerId = 1;

                    if (UltimateController.Instance.lobbyClass.participants[0].playerId == UltimateController.Instance.playerProfileClass.playerId) {
                        useMyPeerId = UltimateController.Instance.lobbyClass.participants[0].peerId;
                    }
                    else {
                        useMyPeerId = UltimateController.Instance.lobbyClass.participants[1].peerId;
                    }

                    Debug.Log("peerId: " + useMyPeerId);
                    UltimateController.Instance.playerProfileClass.peerId = useMyPeerId;
                }
            });

            reqData = new List<EventAttribute>();

            // Dialog texts come from a separate request; an error response leaves the current
            // dialogs in place.
            RequestClass.GSRequest("GET_META_DATA", reqData, (LogEventResponse response) => {
                if (!response.HasErrors) {
                    string json = response.ScriptData.JSON;
                    MetaDataInfo myDataClass = FSerializer.FromJson<MetaDataInfo>(json);
                    UltimateController.Instance.dialogs = myDataClass.dialogs;
                }
            });

            // Only when resuming from scene 2: peerId is chosen from the profile already in
            // memory, the realtime session restarts for the stored lobby and scene 3 is loaded. In
            // other scenes this message only refreshes state and sends the two requests.
            if (SceneManager.GetActiveScene().buildIndex == 2) {
                int useMyPeerId = 1;

                if (UltimateController.Instance.lobbyClass.participants[0].playerId == UltimateController.Instance.playerProfileClass.playerId) {
                    useMyPeerId = UltimateController.Instance.lobbyClass.participants[0].peerId;
                }
                else {
                    useMyPeerId = UltimateController.Instance.lobbyClass.participants[1].peerId;
                }
                UltimateController.Instance.resumeGameInitCame = false;
                UltimateController.Instance.playerProfileClass.peerId = useMyPeerId;
                UltimateController.Instance.isDisconnected = false;
                GSHelper.Instance.StartNewRtSession(UltimateController.Instance.lobbyClass);

                Debug.Log("starting new session after connection lose with peerId: " + useMyPeerId);
                SceneManager.LoadScene(3);
            }
        }
        else if (logEvent.action == "MATCH_LEAVE") {
            // The server's leave notice is forwarded to matchLeave subscribers; no state changes
            // here.
            Debug.Log("MATCH_LEAVE");
            if (matchLeave != null) {
                matchLeave.Invoke();
            }
        }
        else if (logEvent.action == "SINGLE_PLAYER_FOUND") {
            // A single-player match skips the realtime steps: state jumps straight to 2,
            // noServerGame becomes true and the player's profile is replaced by the one inside the
            // single-player info.
            UltimateController.Instance.matchMaking = false;
            UltimateController.Instance.PlayerFindingState = 2;

            Debug.Log("SINGLE_PLAYER_FOUND");

            EventManager<SinglePlayerHelper> message = FSerializer.FromJson<EventManager<SinglePlayerHelper>>(data.JSON);
            SinglePlayerHelper myClass = message.content;

            UltimateController.Instance.singlePlayerClass = myClass.singlePlayerInfo;
            UltimateController.Instance.playerProfileClass = UltimateController.Instance.singlePlayerClass.player;

            UltimateController.Instance.noServerCountinue = false;
            UltimateController.Instance.noServerGame = true;

            // Random.Range with int bounds excludes the upper bound, so whoStarts is 1 or 2.
            UltimateController.Instance.whoStarts = UnityEngine.Random.Range(1, 3);

            // In-game search path: the earlier result's gameCompleted is reset and
            // inGameFindPlayer is cleared. With no leave pending, matchFoundInGame is raised with
            // 3, or the main menu handles it when nobody subscribes. A pending leave is consumed
            // and scene 2 is loaded.
            if (UltimateController.Instance.inGameFindPlayer == true) {
                Debug.Log(1);
                if (UltimateController.Instance.packet103 != null)
                    UltimateController.Instance.packet103.gameCompleted = false;
                UltimateController.Instance.inGameFindPlayer = false;
                if (UltimateController.Instance.leaveMatch == false) {
                    Debug.Log(2);
                    if (matchFoundInGame != null) {
                        Debug.Log("2.1");
                        matchFoundInGame.Invoke(3);
                    }
                    else {
                        _mainMenuController.MatchFoundNoServer();
                    }
                }
                else {
                    Debug.Log(3);
                    UltimateController.Instance.leaveMatch = false;
                    LeaveMatch();

                    SceneManager.LoadScene(2);
                }
            }
            else {
                Debug.Log(4);
                // Outside an in-game search, scene 3 is checked first, so a pending leaveMatch
                // isn't consumed there. Otherwise matchFoundNoServer or the main-menu fallback
                // runs, or the pending leave is handled.
                if (SceneManager.GetActiveScene().buildIndex == 3) {
                    Debug.Log("4.0");
                    inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
                    inGameController.NoServerMatchFoundForNewUsers();
                }
                else if (UltimateController.Instance.leaveMatch == false) {
                    if (matchFoundNoServer != null) {
                        Debug.Log("4.1");
                        matchFoundNoServer.Invoke();
                    }
                    else {
                        Debug.Log("4.2");
                        _mainMenuController.MatchFoundNoServer();
                    }
                }
                else {
                    Debug.Log("4.3");
                    UltimateController.Instance.leaveMatch = false;
                    LeaveMatch();
                }
            }
        }
        else if (logEvent.action == "LOBBY_INVITE" && UltimateController.Instance.isLobbyAccepted == false) {
            Debug.Log("LOBBY_INVITE");
            if (UltimateController.Instance.settingsClass.challengeRequests) {
                Debug.Log("lobby invite");
                UltimateController.Instance.lobbyInviteCount++;

                EventManager<FriendChallange> message = FSerializer.FromJson<EventManager<FriendChallange>>(data.JSON);
                FriendChallange myClass = message.content;
                UltimateController.Instance.challengeForPopUp = myClass;
                if (UltimateController.Instance.lobbyInviteCount == 1) {
                    if (UltimateController.Instance.popUpAvail) {
                        Debug.Log("pop up avail");
                        _mainMenuController.challengeRequestPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = myClass.ownerProfile.displayName + " has sent you a match invite";
                        _mainMenuController.challengeRequestPopUp.SetActive(true);
                        _mainMenuController.challengeRequestPopUp.GetComponent<Animator>().Play("PopUpCome");
                        // The menu's invite countdown runs for the invite's expiresInSecond.
                        _mainMenuController.StartCountdownLobbyInvite(myClass.expiresInSecond);
                    }
                    else if (!UltimateController.Instance.popUpAvail && SceneManager.GetActiveScene().buildIndex != 3) {
                        Debug.Log("pop up not avail about to start a game");
                        UltimateController.Instance.newMessageCount++;
                        _mainMenuController.newInboxMessage = true;
                        
                        if (!_mainMenuController.isInboxCalled) {
                            GetProfileInfoInbox(myClass, null, null);
                        }
                        else {
                            UltimateController.Instance.inboxClass.matches.Insert(0, (myClass));
                        }
                        
                        if (newMessage != null)
                            newMessage.Invoke();
                    }
                    else if (SceneManager.GetActiveScene().buildIndex == 3) {
                        Debug.Log("in a game");
                        if (inGameController == null)
                            inGameController = GameObject.Find("Controller").GetComponent<InGameController>();

                        inGameController.notifPopUp.transform.GetChild(1).GetComponent<Text>().text = myClass.ownerProfile.displayName + " has sent you a match request";
                        inGameController.notifPopUp.GetComponent<Animator>().Play("Open");
                        UltimateController.Instance.newMessageCount++;
                    }
                }
            }
        }
        else if (logEvent.action == "LOBBY_ACCEPT") {
            Debug.Log("LOBBY_ACCEPT");

            // These flags are set first. isLobbyAccepted true blocks further LOBBY_INVITE handling
            // until the session starts.
            socialController.isCancelChallenge = true;


            UltimateController.Instance.isLobbyAccepted = true;

            EventManager<LobbyInfoHelper> message = FSerializer.FromJson<EventManager<LobbyInfoHelper>>(data.JSON);
            LobbyInfoHelper myClass = message.content;
            UltimateController.Instance.lobbyClass = myClass.lobbyInfo;

            // The lobby owner is notified through the social controller; every other player gets
            // the menu's start countdown. Both use startsInSecond.
            if (myClass.lobbyInfo.ownerId == UltimateController.Instance.playerProfileClass.playerId) {
                socialController.ChallengeAccepted(myClass.startsInSecond);
            }
            else {
                _mainMenuController.StartCountdownLobbyAccept(myClass.startsInSecond);
            }

            int useMyPeerId = 1;

            if (UltimateController.Instance.lobbyClass.participants[0].playerId == UltimateController.Instance.playerProfileClass.playerId) {
                useMyPeerId = UltimateController.Instance.lobbyClass.participants[0].peerId;
            }
            else {
                useMyPeerId = UltimateController.Instance.lobbyClass.participants[1].peerId;
            }

            Debug.Log("peerId: " + useMyPeerId);
            UltimateController.Instance.playerProfileClass.peerId = useMyPeerId;

            // The match score comes from the lobby's match data. The bet comes from this player's
            // own participant entry, found by comparing the peerId chosen just above; for example,
            // a peerId equal to participants[1].peerId takes participants[1]'s bet.
            UltimateController.Instance.gameEndScore = UltimateController.Instance.lobbyClass.matchData.score;
            if (UltimateController.Instance.playerProfileClass.peerId == UltimateController.Instance.lobbyClass.participants[0].peerId) {
                UltimateController.Instance.bet = UltimateController.Instance.lobbyClass.participants[0].participantData.bet;
            }
            else {
                UltimateController.Instance.bet = UltimateController.Instance.lobbyClass.participants[1].participantData.bet;
            }

            UltimateController.Instance.lobbyClass = myClass.lobbyInfo;

            UltimateController.Instance.noServerGame = false;
            Debug.Log("lobby accept");
        }
        else if (logEvent.action == "LOBBY_CLOSED") {
            Debug.Log("LOBBY_CLOSED");
            
            UltimateController.Instance.lobbyInviteCount = 0;
        }
        else if (logEvent.action == "LOBBY_LEAVE") {
            // LOBBY_CLOSED and LOBBY_LEAVE both reset the invite count so the next LOBBY_INVITE is
            // displayed. On leave, a visible invite pop-up is animated away and its countdown
            // stopped.
            Debug.Log("LOBBY_LEAVE");

            UltimateController.Instance.lobbyInviteCount = 0;
            if (_mainMenuController != null && _mainMenuController.challengeRequestPopUp.activeSelf) {
                _mainMenuController.challengeRequestPopUp.GetComponent<Animator>().Play("PopUpGo");
                _mainMenuController.StopCountdownLobbyInvite();
            }
        }
        else if (logEvent.action == "TABLE_CLOSED") {
            // Acted on only in scene 3: the player is moved to scene 2 and told the opponent left.
            // In other scenes the message is ignored.
            Debug.Log("TABLE_CLOSED");
            if (SceneManager.GetActiveScene().buildIndex == 3) {
                SceneManager.LoadScene(2);
                Invoke("ShowErrorMessagee", 0.3f);
                errMes = "Opponent has left the game";
            }
        }
    }
    #endregion

    /// <summary>
    /// Asks the server to collect the gift from gift.senderId. On success, gold is replaced by the
    /// server's newGold total rather than incremented. When no pop-up is free, the gift is appended
    /// to the end of the cached gifts list and newMessage is raised. An error response changes
    /// nothing.
    /// </summary>
    public void CollectGift(Gifts gift) {
        List<EventAttribute> reqData = new List<EventAttribute>();
        EventAttribute attr = new EventAttribute();

        attr.key = "senderId";
        attr.value = gift.senderId;

        reqData.Add(attr);

        RequestClass.GSRequest("COLLECT_GIFT", reqData, (LogEventResponse response) => {
            if (!response.HasErrors) {
                string data = response.ScriptData.JSON;
                Debug.Log(data);

                GiftReceive giftReceive = FSerializer.FromJson<GiftReceive>(data);
                UltimateController.Instance.playerProfileClass.gold = giftReceive.newGold;

                if (!UltimateController.Instance.popUpAvail) {
                    UltimateController.Instance.newMessageCount++;
                    UltimateController.Instance.inboxClass.gifts.Add(gift);
                    
                    if (newMessage != null)
                        newMessage.Invoke();
                }
            }
        });
    }

    /// <summary>
    /// Sets leave so the next ready realtime session isn't joined, notifies matchLeave, then sends
    /// MATCH_REQUEST Leave with the stored lobby's matchId and an empty response callback.
    /// lobbyClass is read without a null check, so it must be set.
    /// </summary>
    void LeaveMatch() {
        leave = true;
        if (matchLeave != null) {
            matchLeave.Invoke();
        }

        List<EventAttribute> reqData = new List<EventAttribute>();
        EventAttribute attr = new EventAttribute();
        attr.key = "matchId";

        attr.value = UltimateController.Instance.lobbyClass.matchId;

        reqData.Add(attr);

        attr = new EventAttribute();
        attr.key = "requestAction";
        attr.value = "Leave";

        reqData.Add(attr);

        RequestClass.GSRequest("MATCH_REQUEST", reqData, (LogEventResponse response) => {
            
        });
    }

    /// <summary>
    /// Any peer other than this player's own counts as the opponent. A connect clears
    /// isOpponentLeft and OnPlayerDisconnect sets it.
    /// </summary>
    private void OnPlayerConnect(int peerId) {
        Debug.Log("|| New Player Connected (peedID: " + peerId + ")");
        if (peerId != UltimateController.Instance.playerProfileClass.peerId) {
            UltimateController.Instance.isOpponentLeft = false;
        }
    }
    private void OnPlayerDisconnect(int peerId) {
        Debug.Log("|| New Player Disconnected (peedID: " + peerId + ")");
        if (peerId != UltimateController.Instance.playerProfileClass.peerId) {
            UltimateController.Instance.isOpponentLeft = true;
        }
    }
    /// <summary>
    /// Runs when the realtime session reports readiness; false is ignored. When ready with no leave
    /// pending, it may request resume data, sends this player's profile and starts the four-second
    /// profile-response timer. When a leave is pending, it clears the flag and raises matchLeave
    /// instead.
    /// </summary>
    private void OnRealtimeReady(bool isReady) {
        Debug.Log("|| Realtime Ready (isReady: " + isReady + ")");
        if (isReady) {
            if (!leave) {
                Debug.Log("list resumeGameInitCame: " + UltimateController.Instance.resumeGameInitCame + "  -  list resumeFromGameEnd: " + UltimateController.Instance.resumeFromGameEnd + "  -  noServerCountinue: " + UltimateController.Instance.noServerCountinue + "  -  isDisconnected: " + UltimateController.Instance.isDisconnected + "  -  UnnecessaryStartGameFlag: " + UltimateController.Instance.UnnecessaryStartGameFlag + "  -  connectionError: " + UltimateController.Instance.connectionError);
                // Sends opcode 207 with an empty payload at most once per attempt:
                // resumeGameInitCame is set here and cleared again by RESUME_GAME. No-server games
                // and returns from a game end skip the request.
                if (!UltimateController.Instance.resumeGameInitCame && !UltimateController.Instance.noServerGame && !UltimateController.Instance.resumeFromGameEnd) {
                    UltimateController.Instance.resumeGameInitCame = true;

                    using (RTData data = RTData.Get()) {
                        GSHelper.Instance.GameSparksRt.SendData(207, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                        Debug.Log("requesting resume game info from server");
                    }
                }
                // resumeFromGameEnd ends up false on both paths, so it suppresses the resume
                // request for this single ready event only.
                if (UltimateController.Instance.resumeFromGameEnd) {
                    UltimateController.Instance.resumeFromGameEnd = false;
                }
                else {

                    UltimateController.Instance.resumeFromGameEnd = false;
                }
                // The shared list of discard objects starts empty for the new session.
                UltimateController.Instance.discards = new List<GameObject>();
                Debug.Log("Realtime peerID: " + UltimateController.Instance.playerProfileClass.peerId);

                RealTimePlayerInfo player = new RealTimePlayerInfo();
                player.playerId = UltimateController.Instance.playerProfileClass.playerId;
                player.peerId = UltimateController.Instance.playerProfileClass.peerId;
                player.fbId = UltimateController.Instance.playerProfileClass.fbid;
                player.displayName = UltimateController.Instance.playerProfileClass.displayName;
                // Gold is sent with the bet already subtracted; for example, 5000 gold and a 500
                // bet are sent as 4500.
                player.gold = UltimateController.Instance.playerProfileClass.gold - UltimateController.Instance.bet;
                player.level = UltimateController.Instance.playerProfileClass.level;
                player.charmId = UltimateController.Instance.playerProfileClass.charmId;
                player.frameId = UltimateController.Instance.playerProfileClass.frameId;
                player.imageUrl = UltimateController.Instance.playerProfileClass.imageUrl;
                player.gamesPlayed = UltimateController.Instance.statisticsClass.gamesPlayed;
                player.wins = UltimateController.Instance.statisticsClass.wins;
                player.loses = UltimateController.Instance.statisticsClass.loses;
                player.gins = UltimateController.Instance.statisticsClass.gins;
                player.jackpots = UltimateController.Instance.statisticsClass.jackpots;
                player.currWinStreak = UltimateController.Instance.statisticsClass.currWinStreak;
                player.bet = UltimateController.Instance.bet;
                player.score = UltimateController.Instance.gameEndScore;

                // A jackpot left in packet103 is reused. When it is 0, the jackpot is a tenth of
                // the bet, e.g. 50 for a bet of 500. packet103 is read without a null check, so it
                // must already exist.
                if (UltimateController.Instance.packet103.me.jackpot != 0)
                    player.jackpot = UltimateController.Instance.packet103.me.jackpot;
                else
                    player.jackpot = UltimateController.Instance.bet / 10;

                string json = FSerializer.ToJson<RealTimePlayerInfo>(player);
                // The profile JSON travels in string field 1 of opcode 201, addressed with only
                // this player's own peerId.
                using (RTData data = RTData.Get()) {
                    data.SetString(1, json);
                    GSHelper.Instance.GameSparksRt.SendData(201, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                    Debug.Log("profile info is sent");
                }
                // Restarting the timer replaces any earlier run. If opcode 115 doesn't stop it
                // within four seconds, it cancels the match and falls back.
                if (_afterProfileResponseCountdown != null) {
                    StopCoroutine(_afterProfileResponseCountdown);
                }
                _afterProfileResponseCountdown = AfterProfileResponseCountdown();
                StartCoroutine(_afterProfileResponseCountdown);


                // noServerGame is cleared only after the resume check above has read it.
                UltimateController.Instance.noServerGame = false;
            }
            else {
                leave = false;
                if (matchLeave != null) {
                    matchLeave.Invoke();
                }
            }
        }
    }


    /// <summary>
    /// Finds the game scene's controllers. Only while realTimeReadyCheck is still true, it clears
    /// the flag, counts the countdown in inGameCountDownCount, sets is101 and gives the in-game
    /// countdown a 3-second wait.
    /// </summary>
    void Countdown101() {
        Debug.Log("Countdown101");
        inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
        inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
        if (inGameCountdown != null && realTimeReadyCheck) {
            realTimeReadyCheck = false;
            UltimateController.Instance.inGameCountDownCount++;
            inGameCountdown.is101 = true;
            inGameCountdown.waitSec = 3;
            Debug.Log("inGameCountdown: 3");
        }
    }

    #region RT
    /// <summary>
    /// Handles every realtime packet by opcode. Opcode 100 is tested on its own; 101 starts the
    /// else-if chain for the rest. Opcodes 102, 103, 104 and 107 return early while
    /// resumeGameInitCame is false, so those packets are dropped until the start or resume sequence
    /// sets it.
    /// </summary>
    void OnPacketReceive(RTPacket packet) {
        var opCode = packet.OpCode;

        Debug.Log("opCode: " + opCode + ", my peer: " + UltimateController.Instance.playerProfileClass.peerId);

        if (opCode == 100) {
            Debug.Log(packet.ToString());
            // Field 1 is the move type. For moves, field 2 is the opponent's hand, field 3 the
            // discard and field 4 the peer whose turn it is.
            string type = packet.Data.GetString(1);

            if (type == "PASS" || type == "DRAW" || type == "DISCARD" || type == "KNOCK") {
                int turn = (int)packet.Data.GetInt(4);
                List<CardInfo> opponentHand = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(2));
                CardInfo discadedCard = FSerializer.FromJson<CardInfo>(packet.Data.GetString(3));

                string myHand = string.Empty;

                // Builds a readable list of this player's hand for the log only.
                for (int i = 0; i < UltimateController.Instance.myCards.Count; i++) {
                    Cards card = UltimateController.Instance.myCards[i].GetComponent<Cards>();
                    myHand += "rank: " + card.value2.ToString() + " suit: " + card.suit + "  --/--  ";
                }

                Debug.Log(myHand);
                // A lookup happens only in the null case, so a controller already cached from the
                // current scene is reused.
                if (inGameController == null) {
                    inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
                    inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
                }
                inGameController.GameSynch(opponentHand, discadedCard);

                // On this player's turn, PASS gives gameState 1, and DRAW, DISCARD or KNOCK give 2
                // with 10 cards in hand or 3 with 11; other hand sizes leave it unchanged. On the
                // opponent's turn, the final check sets 4, overriding the 0 a PASS gets first.
                if (type == "PASS" && turn == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 1;
                }

                if (type == "PASS" && turn != UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 0;
                }
                else if (type == "DRAW" && UltimateController.Instance.myCards.Count == 10 && turn == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 2;
                }
                else if (type == "DRAW" && UltimateController.Instance.myCards.Count == 11 && turn == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 3;
                }
                else if (type == "DISCARD" && UltimateController.Instance.myCards.Count == 11 && turn == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 3;
                }
                else if (type == "DISCARD" && UltimateController.Instance.myCards.Count == 10 && turn == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 2;
                }
                else if (type == "KNOCK" && UltimateController.Instance.myCards.Count == 11 && turn == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 3;
                }
                else if (type == "KNOCK" && UltimateController.Instance.myCards.Count == 10 && turn == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 2;
                }

                if (turn != UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.gameState = 4;
                }
            }
            else if (type == "ERROR") {
                using (RTData data = RTData.Get()) {
                    GSHelper.Instance.GameSparksRt.SendData(206, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                    Debug.Log("leave game is sent");
                }
                GSHelper.Instance.GameSparksRt.Disconnect();
                SceneManager.LoadScene(2);
                errMes = "A problem occured in game. Your money is loading back to your account.";
                Invoke("ShowErrorMessagee", 0.3f);
            }


            // Every opcode 100 packet, whatever its type, is also logged as an analytics event
            // labelled with the packet text.
            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Error")
                .SetEventAction("100")
                .SetEventLabel(packet.ToString()));
        }

        // Starts the match. A pending leave consumes the packet and nothing else runs, not even
        // the 213 reply. Otherwise the session timer is stopped because the match has arrived.
        if (opCode == 101) {
            Debug.Log("inGameFindPlayer: " + UltimateController.Instance.inGameFindPlayer + "  --  leaveMatch: " + UltimateController.Instance.leaveMatch);
            if (UltimateController.Instance.leaveMatch == true) {
                UltimateController.Instance.leaveMatch = false;
                return;
            }

            if (_afterRTReadyCountdown != null) {
                StopCoroutine(_afterRTReadyCountdown);
            }

            // Field 7 set to 1 raises matchFound or matchFoundInGame. The 213 reply at the end is
            // sent whatever field 7 holds.
            int showCards = (int)packet.Data.GetInt(7);

            UltimateController.Instance.PlayerFindingState = 3;
            UltimateController.Instance.noServerGame = false;
            int turn = (int)packet.Data.GetInt(1);
            // Fields: 1 turn, 2 hand, 3 discard, 4 opponent profile, 5 turn time in ms, 6 start
            // info. With 15000 ms, TurnTimeSecond is 15 and waitSec becomes 13.
            TurnTimeSecond = (int)packet.Data.GetInt(5) / 1000;
            UltimateController.Instance.rtPacket1001.turn = turn;
            UltimateController.Instance.rtPacket1001.handCards = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(2));
            UltimateController.Instance.rtPacket1001.discard = FSerializer.FromJson<CardInfo>(packet.Data.GetString(3));
            UltimateController.Instance.rtPacket1001.otherProfile = FSerializer.FromJson<RealTimePlayerInfo>(packet.Data.GetString(4));
            UltimateController.Instance.rtPacket1001.startInfo = FSerializer.FromJson<MyStartInfo>(packet.Data.GetString(6));

            UltimateController.Instance.waitSec = TurnTimeSecond - 2;

            if (UltimateController.Instance.inGameFindPlayer == true) {
                if (showCards == 1) //if true, show the cards
                {
                    int isFirstGame = (int)packet.Data.GetInt(8) / 1000;
                    if (matchFoundInGame != null) {
                        matchFoundInGame.Invoke(isFirstGame);
                    }
                }
            }
            else {
                // Outside an in-game search, the menu's leave button is disabled when a menu
                // controller is cached.
                if (_mainMenuController != null) {
                    _mainMenuController.leaveButton.interactable = false;
                }

                if (showCards == 1) //if true, show the cards
                {
                    int isFirstGame = (int)packet.Data.GetInt(8) / 1000;

                    if (matchFound != null) {
                        matchFound.Invoke(isFirstGame);
                    }
                }
            }

            using (RTData data = RTData.Get()) {
                GSHelper.Instance.GameSparksRt.SendData(213, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("ready after 101 is sent");
            }
        }
        else if (opCode == 102) {

            
            // noServerGame and inGameBugflag are set even when the resume check below drops the
            // packet.
            UltimateController.Instance.noServerGame = false;

            UltimateController.Instance.inGameBugflag = true;

            if (UltimateController.Instance.resumeGameInitCame == false) {
                return;
            }

            if (inGameController == null) {
                inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
                inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
            }

            // Field 1 is the peer that passed; field 2 tells whether more passes remain.
            int _peerId = (int)packet.Data.GetInt(1);
            int _hasMorePasses = (int)packet.Data.GetInt(2);


            // This player passed: the hand and discard from fields 3 and 4 are synced, gameState
            // becomes 4 and the opponent-side wait countdown restarts.
            if (_peerId == UltimateController.Instance.playerProfileClass.peerId) {
                List<CardInfo> opp = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(3));
                CardInfo disc = FSerializer.FromJson<CardInfo>(packet.Data.GetString(4));
                Debug.Log("ben pass dedim rakibi bekliyorum");

                UltimateController.Instance.waitSec = TurnTimeSecond - 2;
                UltimateController.Instance.gameState = 4;


                UltimateController.Instance.StopCountDown();
                UltimateController.Instance.StopCountDownEnemy();
                UltimateController.Instance.WaitServerCountDownEnemy(0);
                inGameController.oldState = 4;
                inGameController.GameSynch(opp, disc);

            }
            else {
                UltimateController.Instance.waitSec = TurnTimeSecond - 2;

                UltimateController.Instance.StopCountDown();
                UltimateController.Instance.StopCountDownEnemy();
                UltimateController.Instance.WaitServerCountDown(0);

                inGameController.NoMoreWaitServer(false);

                // The opponent passed. With no passes left (0), this player must draw, so
                // gameState is 2. Otherwise gameState is 1 and the pass button is enabled.
                if (_hasMorePasses == 0) {
                    Debug.Log("rakip pass dedi, daha önce ben de demiştim, kart çekmem lazım");
                    inGameController.oldState = 2;
                    //player's turn
                    UltimateController.Instance.gameState = 2;
                }
                else {
                    Debug.Log("rakip pass dedi");
                    inGameController.oldState = 1;
                    //player's turn
                    UltimateController.Instance.gameState = 1;
                    inGameController.EnablePass();
                }
                UltimateController.Instance.hasOpponentPassed = true;
            }

            // Every handled 102 resets the in-game countdown to the turn length plus five seconds,
            // e.g. 20 for a 15-second turn.
            inGameCountdown.waitSec = (int)TurnTimeSecond + 5;
        }
        else if (opCode == 103) {
            if (UltimateController.Instance.resumeGameInitCame == false) {
                return;
            }

            UltimateController.Instance.noServerGame = false;
            // Field 2 is the peer that drew and field 3 where the card came from, compared against
            // cardPlace values.
            int peerId = (int)packet.Data.GetInt(2);
            int _fromWhere = (int)packet.Data.GetInt(3);
            if (peerId == UltimateController.Instance.playerProfileClass.peerId) {
                CardInfo card = FSerializer.FromJson<CardInfo>(packet.Data.GetString(4));
                List<CardInfo> opp = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(5));
                CardInfo lastDiscard = FSerializer.FromJson<CardInfo>(packet.Data.GetString(6));


                Debug.Log("ben " + (cardPlace)_fromWhere + "'tan kart cektim, atma sırası hala bende: " + card.suit + " - " + card.rank + " cardCount: " + UltimateController.Instance.myCards.Count + " handcardCount: " + opp.Count);
                // The card is animated in only while the hand holds 10 cards, so a hand that
                // already has its eleventh isn't drawn into twice. Any source other than discard
                // is drawn as deck. The server's hands are synced in every case.
                if (_fromWhere == (int)cardPlace.discard) {
                    if (UltimateController.Instance.myCards.Count == 10) {
                        inGameController.DrawCard(card, _fromWhere);
                    }
                }
                else {
                    if (UltimateController.Instance.myCards.Count == 10) {
                        inGameController.DrawCard(card, (int)cardPlace.deck);
                    }
                }

                inGameController.GameSynch(opp, lastDiscard);
            }
            else {
                Debug.Log("rakip " + (cardPlace)_fromWhere + "'tan kart cekti, atmasını bekliyorum");
                inGameController.EnemyDrawCard(_fromWhere);
            }
            inGameCountdown.waitSec = (int)TurnTimeSecond + 5;
        }

        else if (opCode == 104) {
            if (UltimateController.Instance.resumeGameInitCame == false) {
                return;
            }

            UltimateController.Instance.noServerGame = false;
            int peerId = (int)packet.Data.GetInt(1);
            int _whoDiscarded = (int)packet.Data.GetInt(2);
            CardInfo discardedCard = FSerializer.FromJson<CardInfo>(packet.Data.GetString(3));

            // After a timeout (flagged by opcode 107), DiscardCoroutine applies the discard one
            // second later. The hand and last discard are parsed only when this player discarded.
            // The method returns here, so the coroutine sets the countdown itself.
            if (UltimateController.Instance.isTimeout) {
                Debug.Log("timeout is true " + discardedCard.suit + " - " + discardedCard.rank + " cardCount: " + UltimateController.Instance.myCards.Count);
                UltimateController.Instance.isTimeout = false;

                List<CardInfo> handCards = null;
                CardInfo lastDiscard = null;
                if (UltimateController.Instance.playerProfileClass.peerId == _whoDiscarded) {
                    lastDiscard = FSerializer.FromJson<CardInfo>(packet.Data.GetString(5));
                    handCards = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(4));
                }

                StartCoroutine(DiscardCoroutine(peerId, _whoDiscarded, discardedCard, handCards, lastDiscard));
                return;
            }
            else {
                // This player discarded: the server's hands are synced, lastPlayed is cleared and
                // the resulting hand is sent back as opcode 209 in CardInfo form.
                if (UltimateController.Instance.playerProfileClass.peerId == _whoDiscarded) {
                    List<CardInfo> handCards = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(4));
                    CardInfo lastDiscard = FSerializer.FromJson<CardInfo>(packet.Data.GetString(5));
                    Debug.Log("ben kart attım, rakibi bekliyorum " + discardedCard.suit + " - " + discardedCard.rank + " cardCount: " + UltimateController.Instance.myCards.Count + " handcardCount: " + handCards.Count);
                    UltimateController.Instance.waitSec = TurnTimeSecond - 2;
                    UltimateController.Instance.StopCountDownEnemy();
                    UltimateController.Instance.StopCountDown();
                    UltimateController.Instance.WaitServerCountDownEnemy(0);
                    inGameController.GameSynch(handCards, lastDiscard);
                    UltimateController.Instance.lastPlayed = null;
                    List<CardInfo> GSCards = ClientCardsToServerCardsList(UltimateController.Instance.myCards);
                    using (RTData data = RTData.Get()) {
                        data.SetString(1, FSerializer.ToJson(GSCards));
                        GSHelper.Instance.GameSparksRt.SendData(209, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                    }
                }
                else {
                    // The opponent discarded: this player's wait countdown starts and the
                    // opponent's discard is shown.
                    Debug.Log("rakip kart attı, kart çekmem lazım " + discardedCard.suit + " - " + discardedCard.rank);
                    UltimateController.Instance.waitSec = TurnTimeSecond - 2;
                    UltimateController.Instance.StopCountDown();
                    UltimateController.Instance.StopCountDownEnemy();
                    UltimateController.Instance.WaitServerCountDown(0);
                    inGameController.EnemyDiscardCard(discardedCard);
                }
            }
            inGameCountdown.waitSec = (int)TurnTimeSecond + 5;
        }
        else if (opCode == 105) {
            if (inGameController == null) {
                inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
                inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
            }
            // Field 1: 1 is a valid game end, 0 a rejected knock (only logged), -1 an error sent
            // to analytics. Any other value does nothing.
            int isValid = (int)packet.Data.GetInt(1);
            if (isValid == 1) {
                // A fresh result is filled from three JSON fields: 2 the end-game packet, 3 the
                // rounds, 4 the payouts.
                PacketManager103 packetManager = new PacketManager103();

                PacketManager103 endGamePacket = FSerializer.FromJson<PacketManager103>(packet.Data.GetString(2));
                List<Rounds> incRounds = FSerializer.FromJson<List<Rounds>>(packet.Data.GetString(3));
                EndGame4 incEndGamef = FSerializer.FromJson<EndGame4>(packet.Data.GetString(4));

                //gameEND info
                packetManager.autoPlayMillis = endGamePacket.autoPlayMillis;
                packetManager.discard = endGamePacket.discard;
                packetManager.winner = endGamePacket.winner;
                packetManager.errorCode = endGamePacket.errorCode;
                packetManager.endResult = endGamePacket.endResult;
                // gameCompleted comes from the payout data in field 4, not from the end-game
                // packet.
                packetManager.gameCompleted = incEndGamef.isCompleted;

                packetManager.rounds = incRounds;

                //hand detail
                if (endGamePacket.knocker.peerId == UltimateController.Instance.playerProfileClass.peerId) {
                    packetManager.me.handBeforeLayoff = endGamePacket.knocker.handBeforeLayoff;
                    packetManager.me.handAfterLayoff = endGamePacket.knocker.handAfterLayoff;
                    packetManager.opponent.handBeforeLayoff = endGamePacket.other.handBeforeLayoff;
                    packetManager.opponent.handAfterLayoff = endGamePacket.other.handAfterLayoff;
                }
                else {
                    packetManager.me.handBeforeLayoff = endGamePacket.other.handBeforeLayoff;
                    packetManager.me.handAfterLayoff = endGamePacket.other.handAfterLayoff;
                    packetManager.opponent.handBeforeLayoff = endGamePacket.knocker.handBeforeLayoff;
                    packetManager.opponent.handAfterLayoff = endGamePacket.knocker.handAfterLayoff;

                }
                //image, etc
                packetManager.me.profile.displayName = UltimateController.Instance.playerProfileClass.displayName;
                packetManager.me.profile.level = UltimateController.Instance.playerProfileClass.level;
                packetManager.me.profile.avatarId = UltimateController.Instance.playerProfileClass.avatarId;
                packetManager.me.profile.charmId = UltimateController.Instance.playerProfileClass.charmId;
                packetManager.me.profile.frameId = UltimateController.Instance.playerProfileClass.frameId;
                packetManager.me.profile.imageUrl = UltimateController.Instance.playerProfileClass.imageUrl;
                packetManager.me.profile.peerId = UltimateController.Instance.playerProfileClass.peerId;
                packetManager.me.profile.gold = UltimateController.Instance.playerProfileClass.gold;

                packetManager.opponent.profile.displayName = UltimateController.Instance.rtPacket1001.otherProfile.displayName;
                packetManager.opponent.profile.level = UltimateController.Instance.rtPacket1001.otherProfile.level;
                packetManager.opponent.profile.avatarId = UltimateController.Instance.rtPacket1001.otherProfile.avatarId;
                packetManager.opponent.profile.charmId = UltimateController.Instance.rtPacket1001.otherProfile.charmId;
                packetManager.opponent.profile.frameId = UltimateController.Instance.rtPacket1001.otherProfile.frameId;
                packetManager.opponent.profile.imageUrl = UltimateController.Instance.rtPacket1001.otherProfile.imageUrl;
                packetManager.opponent.profile.peerId = UltimateController.Instance.rtPacket1001.otherProfile.peerId;
                packetManager.opponent.profile.gold = UltimateController.Instance.rtPacket1001.otherProfile.gold;

                // A gameWinner of -1 keeps the gold copied from the profiles and leaves jackpot
                // and xp at their defaults. Otherwise winner and loser payouts go to me or
                // opponent; only the winner receives jackpotBonus.
                if (incEndGamef.gameWinner != -1) {
                    if (incEndGamef.gameWinner == UltimateController.Instance.playerProfileClass.peerId) {
                        packetManager.me.jackpot = incEndGamef.winnerJackpot;
                        packetManager.me.jackpotBonus = incEndGamef.winnerJackpotBonus;
                        packetManager.me.xpGains = incEndGamef.winnerXp;
                        packetManager.me.profile.gold = incEndGamef.winnerGold;

                        packetManager.opponent.jackpot = incEndGamef.loserJackpot;
                        packetManager.opponent.xpGains = incEndGamef.loserXp;
                        packetManager.opponent.profile.gold = incEndGamef.loserGold;
                    }
                    else {
                        packetManager.opponent.jackpot = incEndGamef.winnerJackpot;
                        packetManager.opponent.jackpotBonus = incEndGamef.winnerJackpotBonus;
                        packetManager.opponent.xpGains = incEndGamef.winnerXp;
                        packetManager.opponent.profile.gold = incEndGamef.winnerGold;

                        packetManager.me.jackpot = incEndGamef.loserJackpot;
                        packetManager.me.xpGains = incEndGamef.loserXp;
                        packetManager.me.profile.gold = incEndGamef.loserGold;
                    }
                }

                // packet103 is replaced before gameEnd is raised, so subscribers read the new
                // result.
                UltimateController.Instance.packet103 = packetManager;

                if (gameEnd != null) {
                    gameEnd.Invoke();
                }
            }
            else if (isValid == 0) {
                Debug.Log("cannot knock - myCardsCount: " + UltimateController.Instance.myCards.Count);

                for (int i = 0; i < UltimateController.Instance.myCards.Count; i++) {
                    Debug.Log(i + ": " + UltimateController.Instance.myCards[i].GetComponent<Cards>().value2 + " " + UltimateController.Instance.myCards[i].GetComponent<Cards>().suit);
                }
            }
            else if (isValid == -1) {
                Debug.Log("105 error");

                googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("Error")
                    .SetEventAction("InvalidGameEnd")
                    .SetEventLabel("105 error"));
            }
        }
        else if (opCode == 106) {
            if (inGameController == null) {
                inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
                inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
            }

            // Builds a tie result with no payouts. This player's current hand and the opponent's
            // hand from field 1 are both recorded as deadwood, field 3 becomes autoPlayMillis and
            // gameCompleted is false.
            PacketManager103 packetManager = new PacketManager103();

            List<CardInfo> incOppoHand = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(1));
            List<Rounds> incRounds = FSerializer.FromJson<List<Rounds>>(packet.Data.GetString(2));
            int incTimeout = (int)packet.Data.GetInt(3);

            packetManager.autoPlayMillis = incTimeout;
            packetManager.endResult = gameEnds.Tie;
            packetManager.gameCompleted = false;
            packetManager.rounds = incRounds;

            //hand detail
            packetManager.me.handBeforeLayoff = new PlayerHand();
            packetManager.me.handBeforeLayoff.deadwoods = ClientCardsToServerCardsList(UltimateController.Instance.myCards);
            packetManager.opponent.handBeforeLayoff = new PlayerHand();
            packetManager.opponent.handBeforeLayoff.deadwoods = incOppoHand;


            //image, etc
            packetManager.me.profile.displayName = UltimateController.Instance.playerProfileClass.displayName;
            packetManager.me.profile.level = UltimateController.Instance.playerProfileClass.level;
            packetManager.me.profile.avatarId = UltimateController.Instance.playerProfileClass.avatarId;
            packetManager.me.profile.charmId = UltimateController.Instance.playerProfileClass.charmId;
            packetManager.me.profile.frameId = UltimateController.Instance.playerProfileClass.frameId;
            packetManager.me.profile.imageUrl = UltimateController.Instance.playerProfileClass.imageUrl;
            packetManager.me.profile.peerId = UltimateController.Instance.playerProfileClass.peerId;
            packetManager.me.profile.gold = UltimateController.Instance.playerProfileClass.gold;

            packetManager.opponent.profile.displayName = UltimateController.Instance.rtPacket1001.otherProfile.displayName;
            packetManager.opponent.profile.level = UltimateController.Instance.rtPacket1001.otherProfile.level;
            packetManager.opponent.profile.avatarId = UltimateController.Instance.rtPacket1001.otherProfile.avatarId;
            packetManager.opponent.profile.charmId = UltimateController.Instance.rtPacket1001.otherProfile.charmId;
            packetManager.opponent.profile.frameId = UltimateController.Instance.rtPacket1001.otherProfile.frameId;
            packetManager.opponent.profile.imageUrl = UltimateController.Instance.rtPacket1001.otherProfile.imageUrl;
            packetManager.opponent.profile.peerId = UltimateController.Instance.rtPacket1001.otherProfile.peerId;
            packetManager.opponent.profile.gold = UltimateController.Instance.rtPacket1001.otherProfile.gold;

            UltimateController.Instance.packet103 = packetManager;

            if (gameEnd != null) {
                gameEnd.Invoke();
            }
        }
        else if (opCode == 107) {

            // Timeout notice: both countdowns stop, and isTimeout sends the next 104 through
            // DiscardCoroutine. The middle button animation is chosen in the order pass, knock,
            // gin, and only the first active button plays.
            if (UltimateController.Instance.resumeGameInitCame == false) {
                return;
            }

            UltimateController.Instance.StopCountDown();
            UltimateController.Instance.StopCountDownEnemy();

            UltimateController.Instance.isTimeout = true;

            if (inGameController != null) {
                if (inGameController.passButton.activeSelf) {
                    inGameController.MiddleButtonAnim.Play("PassGo");
                }
                else if (inGameController.knockButton.activeSelf) {
                    inGameController.MiddleButtonAnim.Play("KnockGo");
                }
                else if (inGameController.ginButton.activeSelf) {
                    inGameController.MiddleButtonAnim.Play("GinGo");
                }
            }

            // inGameCountdown is used without a null check here, so an earlier packet must already
            // have found it.
            inGameCountdown.waitSec = (int)TurnTimeSecond + 5;
        }
        else if (opCode == 108) {
            // Resends this player's profile as opcode 201. Unlike the copy in OnRealtimeReady,
            // gold is sent without subtracting the bet.
            RealTimePlayerInfo player = new RealTimePlayerInfo();
            player.playerId = UltimateController.Instance.playerProfileClass.playerId;
            player.peerId = UltimateController.Instance.playerProfileClass.peerId;
            player.fbId = UltimateController.Instance.playerProfileClass.fbid;
            player.displayName = UltimateController.Instance.playerProfileClass.displayName;
            player.gold = UltimateController.Instance.playerProfileClass.gold;
            player.level = UltimateController.Instance.playerProfileClass.level;
            player.charmId = UltimateController.Instance.playerProfileClass.charmId;
            player.frameId = UltimateController.Instance.playerProfileClass.frameId;
            player.imageUrl = UltimateController.Instance.playerProfileClass.imageUrl;
            player.gamesPlayed = UltimateController.Instance.statisticsClass.gamesPlayed;
            player.wins = UltimateController.Instance.statisticsClass.wins;
            player.loses = UltimateController.Instance.statisticsClass.loses;
            player.gins = UltimateController.Instance.statisticsClass.gins;
            player.jackpots = UltimateController.Instance.statisticsClass.jackpots;
            player.currWinStreak = UltimateController.Instance.statisticsClass.currWinStreak;
            player.bet = UltimateController.Instance.bet;
            player.score = UltimateController.Instance.gameEndScore;

            if (UltimateController.Instance.packet103.me.jackpot != 0)
                player.jackpot = UltimateController.Instance.packet103.me.jackpot;
            else
                player.jackpot = UltimateController.Instance.bet / 10;

            string json = FSerializer.ToJson<RealTimePlayerInfo>(player);

            using (RTData data = RTData.Get()) {
                data.SetString(1, json);
                GSHelper.Instance.GameSparksRt.SendData(201, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("profile info is sent");
            }
        }
        else if (opCode == 109) {
            // Cancels matchmaking with the rematch room and score, the bet, a literal 10 and
            // false, then asks the game scene to search again. inGameController must already be
            // cached.
            GSHelper.Instance.CancelMatchmaking(UltimateController.Instance.roomIndex_rematch, UltimateController.Instance.score_rematch, UltimateController.Instance.bet, 10, false);

            inGameController.FindPlayersAgain();
        }
        else if (opCode == 110) {
            Debug.Log(packet.ToString());
            // Resume snapshot fields: 1 peer id, 2 idle time in ms, 3 hand, 4 discard, 5 cards
            // left, 6 opponent profile, 7 whose turn, 8 draw source, 9 turn time in ms, 10 own
            // profile, 11 rounds, 12 game state. Fields 13 to 16 are read only when the game state
            // is 3.
            int useMyPeerId = (int)packet.Data.GetInt(1);

            long m_Time_IdleTimer = (long)packet.Data.GetLong(2);

            List<CardInfo> useHandCards = FSerializer.FromJson<List<CardInfo>>(packet.Data.GetString(3));
            CardInfo discard = new CardInfo();

            discard = FSerializer.FromJson<CardInfo>(packet.Data.GetString(4));

            int useCardLeftNumber = (int)packet.Data.GetInt(5);

            RealTimePlayerInfo incOtherPlayerProfile = FSerializer.FromJson<RealTimePlayerInfo>(packet.Data.GetString(6));
            int _whoseTurn = (int)packet.Data.GetInt(7);
            int _fromWhere = (int)packet.Data.GetInt(8);
            TurnTimeSecond = (int)packet.Data.GetInt(9) / 1000;

            RealTimePlayerInfo myPlayerProfile = FSerializer.FromJson<RealTimePlayerInfo>(packet.Data.GetString(10));
            List<Rounds> incRounds = FSerializer.FromJson<List<Rounds>>(packet.Data.GetString(11));
            int incGameState = (int)packet.Data.GetInt(12);

            UltimateController.Instance.ResumeGameState = incGameState;

            // The opponent profile is replaced first so the end-game rebuild below already uses
            // it.
            UltimateController.Instance.rtPacket1001.otherProfile = incOtherPlayerProfile;

            // Game state 3 first rebuilds the end-game result the same way opcode 105 does, and
            // also logs both sides' sets. The table state below is restored afterwards in every
            // case.
            if (incGameState == 3) //Game end:Knock,Gin,Big GIN -
            {
                Debug.Log("end game -- end game screen is activated in server game");
                if (inGameController == null) {
                    inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
                    inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
                }
                int isValid = (int)packet.Data.GetInt(13);
                if (isValid == 1) {
                    PacketManager103 packetManager = new PacketManager103();

                    PacketManager103 endGamePacket = FSerializer.FromJson<PacketManager103>(packet.Data.GetString(14));
                    List<Rounds> endRounds = FSerializer.FromJson<List<Rounds>>(packet.Data.GetString(15));
                    EndGame4 incEndGamef = FSerializer.FromJson<EndGame4>(packet.Data.GetString(16));

                    //gameEND info
                    packetManager.autoPlayMillis = endGamePacket.autoPlayMillis;
                    packetManager.discard = endGamePacket.discard;
                    packetManager.winner = endGamePacket.winner;
                    packetManager.errorCode = endGamePacket.errorCode;
                    packetManager.endResult = endGamePacket.endResult;
                    packetManager.gameCompleted = incEndGamef.isCompleted;

                    packetManager.rounds = endRounds;
                    //hand detail
                    if (endGamePacket.knocker.peerId == UltimateController.Instance.playerProfileClass.peerId) {
                        packetManager.me.handBeforeLayoff = endGamePacket.knocker.handBeforeLayoff;
                        packetManager.me.handAfterLayoff = endGamePacket.knocker.handAfterLayoff;
                        packetManager.opponent.handBeforeLayoff = endGamePacket.other.handBeforeLayoff;
                        packetManager.opponent.handAfterLayoff = endGamePacket.other.handAfterLayoff;

                    }
                    else {
                        packetManager.me.handBeforeLayoff = endGamePacket.other.handBeforeLayoff;
                        packetManager.me.handAfterLayoff = endGamePacket.other.handAfterLayoff;
                        packetManager.opponent.handBeforeLayoff = endGamePacket.knocker.handBeforeLayoff;
                        packetManager.opponent.handAfterLayoff = endGamePacket.knocker.handAfterLayoff;
                    }
                    PrintSetList(packetManager.me.handAfterLayoff.sets);
                    PrintSetList(packetManager.opponent.handAfterLayoff.sets);

                    //image, etc
                    packetManager.me.profile.displayName = UltimateController.Instance.playerProfileClass.displayName;
                    packetManager.me.profile.level = UltimateController.Instance.playerProfileClass.level;
                    packetManager.me.profile.avatarId = UltimateController.Instance.playerProfileClass.avatarId;
                    packetManager.me.profile.charmId = UltimateController.Instance.playerProfileClass.charmId;
                    packetManager.me.profile.frameId = UltimateController.Instance.playerProfileClass.frameId;
                    packetManager.me.profile.imageUrl = UltimateController.Instance.playerProfileClass.imageUrl;
                    packetManager.me.profile.peerId = UltimateController.Instance.playerProfileClass.peerId;
                    packetManager.me.profile.gold = UltimateController.Instance.playerProfileClass.gold;

                    packetManager.opponent.profile.displayName = UltimateController.Instance.rtPacket1001.otherProfile.displayName;
                    packetManager.opponent.profile.level = UltimateController.Instance.rtPacket1001.otherProfile.level;
                    packetManager.opponent.profile.avatarId = UltimateController.Instance.rtPacket1001.otherProfile.avatarId;
                    packetManager.opponent.profile.charmId = UltimateController.Instance.rtPacket1001.otherProfile.charmId;
                    packetManager.opponent.profile.frameId = UltimateController.Instance.rtPacket1001.otherProfile.frameId;
                    packetManager.opponent.profile.imageUrl = UltimateController.Instance.rtPacket1001.otherProfile.imageUrl;
                    packetManager.opponent.profile.peerId = UltimateController.Instance.rtPacket1001.otherProfile.peerId;
                    packetManager.opponent.profile.gold = UltimateController.Instance.rtPacket1001.otherProfile.gold;

                    if (incEndGamef.gameWinner != -1) {
                        if (incEndGamef.gameWinner == UltimateController.Instance.playerProfileClass.peerId) {
                            packetManager.me.jackpot = incEndGamef.winnerJackpot;
                            packetManager.me.jackpotBonus = incEndGamef.winnerJackpotBonus;
                            packetManager.me.xpGains = incEndGamef.winnerXp;
                            packetManager.me.profile.gold = incEndGamef.winnerGold;

                            packetManager.opponent.jackpot = incEndGamef.loserJackpot;
                            packetManager.opponent.xpGains = incEndGamef.loserXp;
                            packetManager.opponent.profile.gold = incEndGamef.loserGold;
                        }
                        else {
                            packetManager.opponent.jackpot = incEndGamef.winnerJackpot;
                            packetManager.opponent.jackpotBonus = incEndGamef.winnerJackpotBonus;
                            packetManager.opponent.xpGains = incEndGamef.winnerXp;
                            packetManager.opponent.profile.gold = incEndGamef.winnerGold;

                            packetManager.me.jackpot = incEndGamef.loserJackpot;
                            packetManager.me.xpGains = incEndGamef.loserXp;
                            packetManager.me.profile.gold = incEndGamef.loserGold;
                        }
                    }

                    UltimateController.Instance.packet103 = packetManager;

                    if (gameEnd != null) {
                        gameEnd.Invoke();
                    }
                }
                else if (isValid == 0) {
                    Debug.Log("cannot knock");
                }
            }

            // Looked up again unconditionally, so a scene loaded since the last packet is used.
            inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
            inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();

            UltimateController.Instance.holdingCard = false;

            // On this player's turn, a draw source above 0 gives gameState 0 and clears
            // passCalled; otherwise 10 cards give 2 and any other count gives 3. On the opponent's
            // turn gameState is 4, and passCalled is cleared when the source is 2.
            if (_whoseTurn == UltimateController.Instance.playerProfileClass.peerId) {
                if (_fromWhere > 0) {
                    UltimateController.Instance.passCalled = false;
                    //player's turn
                    UltimateController.Instance.gameState = 0;
                }
                else {
                    if (useHandCards.Count == 10)
                        UltimateController.Instance.gameState = 2;
                    else
                        UltimateController.Instance.gameState = 3;
                }
            }
            else {
                UltimateController.Instance.gameState = 4;
                if (_fromWhere == 2) {
                    UltimateController.Instance.passCalled = false;
                }
            }

            UltimateController.Instance.rtPacket1001.handCards = useHandCards;
            // A null discard or a suit of -1 means there is no face-up discard, which is stored as
            // null.
            if (discard == null || discard.suit == -1) {
                UltimateController.Instance.rtPacket1001.discard = null;
            }
            else
                UltimateController.Instance.rtPacket1001.discard = discard;

            //ScoreBoard ve Kalan Cart Güncelleme

            UltimateController.Instance.waitSec = TurnTimeSecond - 2;
            // Score, jackpot and bet are all read from the opponent profile in field 6. packet103
            // must exist for the jackpot write.
            UltimateController.Instance.gameEndScore = (int)incOtherPlayerProfile.score;

            UltimateController.Instance.packet103.me.jackpot = incOtherPlayerProfile.jackpot;

            UltimateController.Instance.bet = (int)incOtherPlayerProfile.bet;
            UltimateController.Instance.cardLeftNumber = useCardLeftNumber;
            // The cards-left counter is shown through a TextMesh on cardLeftText.
            inGameController.cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();

            // The idle time is divided as a long before becoming a float, so 12750 ms gives 12,
            // not 12.75.
            float waitSecFloat = m_Time_IdleTimer / 1000;

            // The in-game countdown is set to a fixed 25, whatever the turn time.
            inGameCountdown.waitSec = 25;

            UltimateController.Instance.inGameBugflag = true;
            // From here on, resumeGameInitCame true lets opcodes 102, 103, 104 and 107 through.
            UltimateController.Instance.resumeGameInitCame = true;
            UltimateController.Instance.myEndScore = 0;
            UltimateController.Instance.oppoEndScore = 0;

            // Totals are rebuilt from zero: each round's score goes to this player if they won it,
            // otherwise to the opponent. For example, rounds won by me for 20, the opponent for 15
            // and me for 10 give 30 and 15. Rounds are appended to packet103.rounds, after
            // whatever it already holds.
            for (int i = 0; i < incRounds.Count; i++) {
                if (incRounds[i].winner == UltimateController.Instance.playerProfileClass.peerId) {
                    UltimateController.Instance.myEndScore += incRounds[i].score;
                }
                else {
                    UltimateController.Instance.oppoEndScore += incRounds[i].score;
                }

                UltimateController.Instance.packet103.rounds.Add(incRounds[i]);
            }


            // InitializeAfterResume gets the idle seconds, with the flag true only when field 7
            // equals 2.
            if (_whoseTurn == 2) {
                inGameController.InitializeAfterResume(waitSecFloat, true);
            }
            else {
                inGameController.InitializeAfterResume(waitSecFloat, false);
            }
        }
        else if (opCode == 111) {
            // Emoji from another peer, displayed for 3000 ms: field 1 is the sender, 2 the pack
            // id, 3 the index. inGameController must already be cached.
            EmoticonManager emoManager = new EmoticonManager();
            emoManager.displayMs = 3000;
            emoManager.senderId = (int)packet.Data.GetInt(1);
            emoManager.emojiPackId = packet.Data.GetString(2);
            emoManager.emojiIndex = (int)packet.Data.GetInt(3);

            inGameController.ShowEmoji(emoManager, false, null);
        }
        else if (opCode == 112) {
            Debug.Log("skip round message");

            // Field 1 is who skipped and field 2 the skip state. This player's own skip dims child
            // 2 and shows child 3 of the button; the opponent's dims child 0 and shows child 1.
            // State 2 completes the skip.
            int skipperPeerId = (int)packet.Data.GetInt(1);
            int skipState = (int)packet.Data.GetInt(2);

            inGameController.skipButton.GetComponent<Animator>().Play("SkipNotif");
            if (skipperPeerId == UltimateController.Instance.playerProfileClass.peerId) {
                inGameController.skipButton.transform.GetChild(0).GetChild(2).GetComponent<CanvasGroup>().alpha = 0.6f;
                inGameController.skipButton.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
            }
            else {
                inGameController.skipButton.transform.GetChild(0).GetChild(0).GetComponent<CanvasGroup>().alpha = 0.6f;
                inGameController.skipButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            }

            if (skipState == 2) {
                inGameController.SkipCompleted();
            }
        }
        else if (opCode == 113) {
            // When the other player knocked, this player's hand is sent back as opcode 211; the
            // knocker sends nothing.
            int knockerPeerId = (int)packet.Data.GetInt(1);
            if (UltimateController.Instance.playerProfileClass.peerId != knockerPeerId) {
                List<CardInfo> GSCards = ClientCardsToServerCardsList(UltimateController.Instance.myCards);
                using (RTData data = RTData.Get()) {
                    data.SetString(1, FSerializer.ToJson(GSCards));
                    GSHelper.Instance.GameSparksRt.SendData(211, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                }
                Debug.Log("hand info for knocker is sent");
            }

        }
        else if (opCode == 114) {
            // Same as opcode 111 but for a text dialog: field 2 is the dialog type and field 3 its
            // index, shown through the text path of ShowEmoji.
            EmoticonManagerText emoManager = new EmoticonManagerText();
            emoManager.displayMs = 3000;
            emoManager.senderId = (int)packet.Data.GetInt(1);
            emoManager.dialogType = (int)packet.Data.GetInt(2);
            emoManager.dialogIndex = (int)packet.Data.GetInt(3);

            inGameController.ShowEmoji(null, true, emoManager);

        }
        else if (opCode == 115) {
            // Stops the profile-response timer, which would otherwise cancel the match four
            // seconds after the session became ready. The controller lookup happens only when in a
            // game.
            if (_afterProfileResponseCountdown != null) {
                StopCoroutine(_afterProfileResponseCountdown);
            }
            if (UltimateController.Instance.inGameFindPlayer || SceneManager.GetActiveScene().buildIndex == 3) {
                if (inGameController == null) {
                    inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
                }
            }
        }

        else if (opCode == 116) {
            // Outside a game, scene 3 is loaded first. The table is then reset if an
            // InGameController is found; otherwise OneOneSix retries the same reset one second
            // later.
            if (UltimateController.Instance.inGameFindPlayer || SceneManager.GetActiveScene().buildIndex == 3) {

            }
            else {
                SceneManager.LoadScene(3);
            }
            inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
            inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
            if (inGameController != null) {
                UltimateController.Instance.resumeGameInitCame = true;
                UltimateController.Instance.inGameBugflag = true;
                inGameController.StopGameEndCoroutines();
                inGameController.RemoveCards();
                inGameController.InitializePlayers();
                inGameController.InsertCountdowns();
                inGameCountdown.waitSec = 25;
            }
            else {
                Invoke("OneOneSix", 1f);
            }
        }
        else if (opCode == 117) {
            // Disconnects the realtime session. From the menu, the create-room screen is closed;
            // from an in-game search, a single-player game is requested instead.
            GSHelper.Instance.GameSparksRt.Disconnect();
            if (!UltimateController.Instance.inGameFindPlayer) {
                if (_mainMenuController != null) {
                    _mainMenuController.CloseCreateRoomAfter101();
                }
            }
            else if (UltimateController.Instance.inGameFindPlayer == true) {
                ArtificialNoServerMatchFound();
            }
        }
    }

    /// <summary>
    /// Delayed copy of the opcode 116 reset, run by Invoke through its name. If the controller
    /// still isn't there it does nothing and isn't retried.
    /// </summary>
    void OneOneSix() {
        inGameController = GameObject.Find("Controller").GetComponent<InGameController>();
        inGameCountdown = GameObject.Find("Controller").GetComponent<InGameCountdown>();
        if (inGameController != null) {
            UltimateController.Instance.resumeGameInitCame = true;
            UltimateController.Instance.inGameBugflag = true;
            inGameController.StopGameEndCoroutines();
            inGameController.RemoveCards();
            inGameController.InitializePlayers();
            inGameController.InsertCountdowns();
            inGameCountdown.waitSec = 25;
        }
    }

    /// <summary>
    /// Applies a timed-out discard one second after opcode 104. If this player discarded, an
    /// 11-card hand has the server's card discarded, any other count calls NoMoreWaitServer(true),
    /// and the passed hand and discard are synced. If the opponent discarded, their discard is
    /// shown.
    /// </summary>
    IEnumerator DiscardCoroutine(int turn, int discardPeerId, CardInfo serverCard, List<CardInfo> handCards = null, CardInfo lastDiscard = null) {
        yield return new WaitForSeconds(1);

        if (UltimateController.Instance.playerProfileClass.peerId == discardPeerId) {
            Debug.Log("ben kart attım, rakibi bekliyorum " + serverCard.suit + " - " + serverCard.rank + " cardCount: " + UltimateController.Instance.myCards.Count);
            UltimateController.Instance.waitSec = TurnTimeSecond - 2;
            UltimateController.Instance.StopCountDownEnemy();
            UltimateController.Instance.StopCountDown();
            UltimateController.Instance.WaitServerCountDownEnemy(0);

            if (UltimateController.Instance.myCards.Count == 11) {
                inGameController.DiscardCard(serverCard);
            }
            else {
                inGameController.NoMoreWaitServer(true);
            }

            UltimateController.Instance.lastPlayed = null;

            inGameController.GameSynch(handCards, lastDiscard);
        }
        else {
            Debug.Log("rakip kart attı, kart çekmem lazım");
            UltimateController.Instance.waitSec = TurnTimeSecond - 2;
            UltimateController.Instance.StopCountDown();
            UltimateController.Instance.StopCountDownEnemy();
            UltimateController.Instance.WaitServerCountDown(0);
            inGameController.EnemyDiscardCard(serverCard);
        }
        inGameCountdown.waitSec = (int)TurnTimeSecond + 5;
    }

    /// <summary>
    /// Shows errMes through the current scene's main menu controller. It is invoked 0.3 s after
    /// scene changes so the lookup runs against the newly loaded scene.
    /// </summary>
    void ShowErrorMessagee() {
        _mainMenuController = GameObject.Find("Controller").GetComponent<MainMenuController>();
        if (_mainMenuController != null) {
            _mainMenuController.ShowErrorMessage(errMes);
        }
    }
    #endregion

    /// <summary>
    /// Loads the full inbox with GET_PLAYER_INFO and replaces the cached one. Friends, matches,
    /// promotions and transactions are reversed in place when present; gifts keep response order. A
    /// challenge passed as ch then goes to the front of matches, and isInboxCalled is set so later
    /// events insert into the cache instead of reloading.
    /// </summary>
    public void GetProfileInfoInbox(FriendChallange ch = null, FriendRequest fr = null, Gifts g = null) {
        List<EventAttribute> reqData = new List<EventAttribute>();
        EventAttribute attr = new EventAttribute();

        attr.key = "infoKeys";
        attr.value = "inbox";

        reqData.Add(attr);

        RequestClass.GSRequest("GET_PLAYER_INFO", reqData, (LogEventResponse response) => {
            if (!response.HasErrors) {
                string data = response.ScriptData.JSON;
                Debug.Log(data);

                InboxHelper inbx = FSerializer.FromJson<InboxHelper>(data);
                UltimateController.Instance.inboxClass = inbx.inbox;

                if (UltimateController.Instance.inboxClass.friends != null) {
                    UltimateController.Instance.inboxClass.friends.Reverse();
                }
                if (UltimateController.Instance.inboxClass.matches != null) {
                    UltimateController.Instance.inboxClass.matches.Reverse();
                }
                if (UltimateController.Instance.inboxClass.promotions != null) {
                    UltimateController.Instance.inboxClass.promotions.Reverse();
                }
                if (UltimateController.Instance.inboxClass.transactions != null) {
                    UltimateController.Instance.inboxClass.transactions.Reverse();
                }


                if (ch != null) {
                    UltimateController.Instance.inboxClass.matches.Insert(0, (ch));
                }

                _mainMenuController.isInboxCalled = true;
            }
        });
    }

    /// <summary>
    /// Logs the rank and suit of every card on a single line.
    /// </summary>
    void PrintCardList(List<CardInfo> cards) {
        string line = "myCards:\t";
        for (int i = 0; i < cards.Count; i++) {
            line = line + "rank: " + cards[i].rank + "  suit: " + cards[i].suit + "   ";
        }
        Debug.Log(line);
    }

    bool noDoubleCardsFlag = true;

    void NoDoubleCardsFlagFunc() {
        noDoubleCardsFlag = true;
    }

    /// <summary>
    /// Returns the lower of the two deadwood scores, taking the sequence-first score on a tie; for
    /// example, sequence 19 and repeat 25 give 19. Both helpers overwrite the shared oppoDeadwoods
    /// and oppoSets fields.
    /// </summary>
    int CalculateOpponentScore(List<CardInfo> hand) {
        int repScore = CalculateScoreRep(hand);
        int seqScore = CalculateScoreSeq(hand);
        if (seqScore > repScore) {
            CalculateScoreRep(hand);
            return repScore;
        }
        else {
            return seqScore;
        }
    }

    /// <summary>
    /// Filled by the two score helpers: the leftover cards and the melds found in the most recent
    /// call.
    /// </summary>
    List<CardInfo> oppoDeadwoods;
    List<List<CardInfo>> oppoSets;

    /// <summary>
    /// Scores a hand's deadwood after taking out melds, finding runs first. It works on a copy and
    /// relies on list order. A run is three or more neighbouring cards of one suit with ranks
    /// rising by one. A group is three or more neighbouring equal ranks that share neither first
    /// nor last card with a meld already found. Example: hearts 3, 4, 5, spade 9 and club 13 score
    /// 9 + 10 = 19.
    /// </summary>
    int CalculateScoreSeq(List<CardInfo> hand) {
        List<CardInfo> tempCards = new List<CardInfo>();
        oppoDeadwoods = new List<CardInfo>();
        oppoSets = new List<List<CardInfo>>();
        for (int i = 0; i < hand.Count; i++) {
            tempCards.Add(hand[i]);
        }
        int tempLength = tempCards.Count;
        for (int i = 0; i < tempLength; i++) {
            int n = i;
            // n walks forward while the next card continues the run, and n - i >= 2 means at least
            // three cards. Setting i to n - 1 makes the loop resume at the run's last card.
            while (n < tempLength - 1) {
                if (tempCards[n].rank + 1 == tempCards[n + 1].rank && tempCards[n].suit == tempCards[n + 1].suit) {
                    n++;
                }
                else {
                    break;
                }
            }
            if (n - i >= 2) {
                List<CardInfo> tempList = new List<CardInfo>();
                // The run is stored highest-first because k counts down from n to i.
                for (int k = n; k >= i; k--) {
                    tempList.Add(tempCards[k]);
                }
                oppoSets.Add(tempList);
                i = n - 1;
            }
        }
        tempLength = tempCards.Count;
        for (int i = 0; i < tempLength; i++) {
            int n = i;
            // n starts at i, so the first comparison always matches. n - i is the size of the
            // equal-rank block, and 3 or more makes a group.
            while (n < tempLength) {
                if (tempCards[i].rank == tempCards[n].rank) {
                    n++;
                }
                else {
                    break;
                }
            }
            if (n - i >= 3) {
                bool isDisjoint = true;
                for (int j = 0; j < oppoSets.Count; j++) {
                    if (oppoSets[j].Contains(tempCards[i]) || oppoSets[j].Contains(tempCards[n - 1])) {
                        isDisjoint = false;
                    }
                }
                if (isDisjoint) {
                    List<CardInfo> tempList = new List<CardInfo>();
                    for (int k = n - 1; k >= i; k--) {
                        tempList.Add(tempCards[k]);
                    }
                    oppoSets.Add(tempList);
                    i = n - 1;
                }
            }
        }
        // Removing each meld card from the copy leaves the deadwood; each Remove call drops the
        // first equal entry.
        for (int i = 0; i < oppoSets.Count; i++) {
            for (int j = 0; j < oppoSets[i].Count; j++) {
                tempCards.Remove(oppoSets[i][j]);
            }
        }
        oppoDeadwoods.AddRange(tempCards);
        int score = 0;
        for (int i = 0; i < oppoDeadwoods.Count; i++) {
            // Ranks above 10 count as 10, so rank 12 adds 10 and rank 7 adds 7.
            score += oppoDeadwoods[i].rank > 10 ? 10 : oppoDeadwoods[i].rank;
        }
        return score;
    }

    /// <summary>
    /// Same scoring and deadwood sum as CalculateScoreSeq with the order changed: equal-rank groups
    /// of three or more adjacent cards are taken first. The second pass again collects blocks of
    /// three or more equal adjacent ranks that share neither their first nor last card with a meld
    /// already found.
    /// </summary>
    int CalculateScoreRep(List<CardInfo> hand) {
        List<CardInfo> tempCards = new List<CardInfo>();
        oppoDeadwoods = new List<CardInfo>();
        oppoSets = new List<List<CardInfo>>();
        for (int i = 0; i < hand.Count; i++) {
            tempCards.Add(hand[i]);
        }
        int tempLength = tempCards.Count;
        for (int i = 0; i < tempLength; i++) {
            int n = i;
            while (n < tempLength) {
                if (tempCards[i].rank == tempCards[n].rank) {
                    n++;
                }
                else {
                    break;
                }
            }
            if (n - i >= 3) {
                bool isDisjoint = true;
                for (int j = 0; j < oppoSets.Count; j++) {
                    if (oppoSets[j].Contains(tempCards[i]) || oppoSets[j].Contains(tempCards[n - 1])) {
                        isDisjoint = false;
                    }
                }
                if (isDisjoint) {
                    List<CardInfo> tempList = new List<CardInfo>();
                    for (int k = n - 1; k >= i; k--) {
                        tempList.Add(tempCards[k]);
                    }
                    oppoSets.Add(tempList);
                    i = n - 1;
                }
            }
        }
        tempLength = tempCards.Count;
        for (int i = 0; i < tempLength; i++) {
            int n = i;
            while (n < tempLength - 1) {
                if (tempCards[n].rank == tempCards[n + 1].rank && tempCards[n].rank == tempCards[n + 1].rank) {
                    n++;
                }
                else {
                    break;
                }
            }
            if (n - i >= 2) {
                bool isDisjoint = true;
                for (int j = 0; j < oppoSets.Count; j++) {
                    if (oppoSets[j].Contains(tempCards[i]) || oppoSets[j].Contains(tempCards[n])) {
                        isDisjoint = false;
                    }
                }
                if (isDisjoint) {
                    List<CardInfo> tempList = new List<CardInfo>();
                    for (int k = n; k >= i; k--) {
                        tempList.Add(tempCards[k]);
                    }
                    oppoSets.Add(tempList);
                    i = n - 1;
                }
            }
        }
        for (int i = 0; i < oppoSets.Count; i++) {
            for (int j = 0; j < oppoSets[i].Count; j++) {
                tempCards.Remove(oppoSets[i][j]);
            }
        }
        oppoDeadwoods.AddRange(tempCards);
        int score = 0;
        for (int i = 0; i < oppoDeadwoods.Count; i++) {
            score += oppoDeadwoods[i].rank > 10 ? 10 : oppoDeadwoods[i].rank;
        }
        return score;
    }

    /// <summary>
    /// Sums the value field of every card in the shared deadwoods list; an empty list scores 0.
    /// </summary>
    int CalculateMyScore() {
        int score = 0;
        for (int i = 0; i < UltimateController.Instance.deadwoods.Count; i++) {
            score += UltimateController.Instance.deadwoods[i].GetComponent<Cards>().value;
        }
        return score;
    }

    /// <summary>
    /// Converts card objects into CardInfo in hand order. cardId and rank (from value2) are copied,
    /// and the suit name maps to 1 to 4 as written below; a suit string matching none of the four
    /// leaves suit at CardInfo's default. Hands sent in opcodes 209 and 211 and the tie result of
    /// 106 use this.
    /// </summary>
    public List<CardInfo> ClientCardsToServerCardsList(List<GameObject> hand) {

        List<CardInfo> cardList = new List<CardInfo>();

        for (int i = 0; i < hand.Count; i++) {
            var serverCard = new CardInfo();

            serverCard.cardId = hand[i].GetComponent<Cards>().cardId;
            if (hand[i].GetComponent<Cards>().suit == "karo")
                serverCard.suit = 2;
            else if (hand[i].GetComponent<Cards>().suit == "maça")
                serverCard.suit = 4;
            else if (hand[i].GetComponent<Cards>().suit == "kupa")
                serverCard.suit = 3;
            else if (hand[i].GetComponent<Cards>().suit == "sinek")
                serverCard.suit = 1;
            serverCard.rank = hand[i].GetComponent<Cards>().value2;
            cardList.Add(serverCard);
        }

        return cardList;
    }

    /// <summary>
    /// Same conversion applied to each set, keeping the outer order and producing one CardInfo list
    /// per set.
    /// </summary>
    public List<List<CardInfo>> ClientCardsToServerCardsListSets(List<List<GameObject>> hand) {

        List<List<CardInfo>> outerList = new List<List<CardInfo>>();
        for (int j = 0; j < hand.Count; j++) {

            List<CardInfo> cardList = new List<CardInfo>();

            for (int i = 0; i < hand[j].Count; i++) {
                var serverCard = new CardInfo();

                serverCard.cardId = hand[j][i].GetComponent<Cards>().cardId;
                if (hand[j][i].GetComponent<Cards>().suit == "karo")
                    serverCard.suit = 2;
                else if (hand[j][i].GetComponent<Cards>().suit == "maça")
                    serverCard.suit = 4;
                else if (hand[j][i].GetComponent<Cards>().suit == "kupa")
                    serverCard.suit = 3;
                else if (hand[j][i].GetComponent<Cards>().suit == "sinek")
                    serverCard.suit = 1;
                serverCard.rank = hand[j][i].GetComponent<Cards>().value2;
                cardList.Add(serverCard);
            }
            outerList.Add(cardList);
        }

        return outerList;
    }

    /// <summary>
    /// Lays off deadwood onto the other side's melds in packet103: first the other player's
    /// deadwood onto the knocker's sets, then the knocker's onto the other's. A set whose first two
    /// cards share a rank is a group and takes a card of that rank in a different suit from its
    /// first card. Any other set is a run and takes a same-suit card one above its last card
    /// (appended) or one below its first (inserted at the front), e.g. 8 or 4 of hearts onto hearts
    /// 5-6-7.
    /// </summary>
    void ArrangeAfterLayouts() {
        for (int i = 0; i < UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods.Count; i++) {
            for (int j = 0; j < UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets.Count; j++) {
                // The match is tested against the handBeforeLayoff set, but the card goes into the
                // handAfterLayoff set at the same index, so both lists must hold the sets in the
                // same order. The break lets each deadwood card join at most one set.
                if (UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][0].rank == UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][1].rank)
                {
                    if (UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][0].suit != UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i].suit
                        && UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][0].rank == UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i].rank) {
                        CardInfo attachedCard = UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i];
                        UltimateController.Instance.packet103.knocker.handAfterLayoff.sets[j].Add(attachedCard);
                        UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods.Remove(attachedCard);
                        break;
                    }
                }
                else {
                    int Count = UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j].Count;
                    if (UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][Count - 1].suit == UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i].suit
                       && UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][Count - 1].rank == UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i].rank - 1)
                    {
                        CardInfo attachedCard = UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i];
                        UltimateController.Instance.packet103.knocker.handAfterLayoff.sets[j].Add(attachedCard);
                        UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods.Remove(attachedCard);
                        break;
                    }
                    else if (UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][0].suit == UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i].suit
                       && UltimateController.Instance.packet103.knocker.handBeforeLayoff.sets[j][0].rank == UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i].rank + 1)
                    {
                        CardInfo attachedCard = UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods[i];
                        UltimateController.Instance.packet103.knocker.handAfterLayoff.sets[j].Insert(0, attachedCard);
                        UltimateController.Instance.packet103.other.handBeforeLayoff.deadwoods.Remove(attachedCard);
                        break;
                    }
                }
            }
        }
        for (int i = 0; i < UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods.Count; i++) {
            for (int j = 0; j < UltimateController.Instance.packet103.other.handBeforeLayoff.sets.Count; j++) {
                if (UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][0].rank == UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][1].rank)
                {
                    if (UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][0].suit != UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i].suit
                        && UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][0].rank == UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i].rank) {
                        CardInfo attachedCard = UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i];
                        UltimateController.Instance.packet103.other.handAfterLayoff.sets[j].Add(attachedCard);
                        UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods.Remove(attachedCard);
                        break;
                    }
                }
                else {
                    int Count = UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j].Count;
                    if (UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][Count - 1].suit == UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i].suit
                       && UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][Count - 1].rank == UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i].rank - 1)
                    {
                        CardInfo attachedCard = UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i];
                        UltimateController.Instance.packet103.other.handAfterLayoff.sets[j].Add(attachedCard);
                        UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods.Remove(attachedCard);
                        break;
                    }
                    else if (UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][0].suit == UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i].suit
                       && UltimateController.Instance.packet103.other.handBeforeLayoff.sets[j][0].rank == UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i].rank + 1)
                    {
                        CardInfo attachedCard = UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods[i];
                        UltimateController.Instance.packet103.other.handAfterLayoff.sets[j].Insert(0, attachedCard);
                        UltimateController.Instance.packet103.knocker.handBeforeLayoff.deadwoods.Remove(attachedCard);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Logs each card of each set on its own line, with an empty line after every set and star
    /// lines around the whole list.
    /// </summary>
    void PrintSetList(List<List<CardInfo>> sets) {
        Debug.Log("************");
        for (int i = 0; i < sets.Count; i++) {
            for (int j = 0; j < sets[i].Count; j++) {
                Debug.Log(sets[i][j].suit + " - " + sets[i][j].rank);
            }
            Debug.Log("");
        }
        Debug.Log("************");
    }

    /// <summary>
    /// Eight one-second waits, then the match is cancelled according to PlayerFindingState and a
    /// single-player game is requested. Opcode 101, the profile timer, a newer session start or
    /// StopPlayerCors stops it before then.
    /// </summary>
    IEnumerator AfterRTReadyCountdown() {
        Debug.Log("AfterRTReadyCountdown start");
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);

        Debug.Log("AfterRTReadyCountdown end");

        CancelMatch();
        ArtificialNoServerMatchFound();
    }

    /// <summary>
    /// Four one-second waits. If opcode 115 hasn't stopped it, it first stops the session timer so
    /// the fallback can't also fire from there, then cancels and requests a single-player game.
    /// </summary>
    IEnumerator AfterProfileResponseCountdown() {
        Debug.Log("AfterProfileResponseCountdown start");
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);

        if (_afterRTReadyCountdown != null) {
            StopCoroutine(_afterRTReadyCountdown);
        }

        Debug.Log("AfterProfileResponseCountdown end");

        CancelMatch();
        ArtificialNoServerMatchFound();
    }

    /// <summary>
    /// Undoes whatever matchmaking has reached, chosen by PlayerFindingState; each branch ends by
    /// disconnecting the realtime session. States 0 and 1 also cancel matchmaking through GSHelper,
    /// passing jackpot_rematch minus a tenth of bet_rematch, e.g. 1000 and 500 give 950. Any other
    /// state does nothing.
    /// </summary>
    void CancelMatch() {
        if (UltimateController.Instance.PlayerFindingState == 0) //before match found
        {
            Debug.Log("before match found cancel");

            // State 0 also leaves the table through TABLE_REQUEST Leave and sends MATCH_CANCEL;
            // neither response changes any state.
            GSHelper.Instance.CancelMatchmaking(UltimateController.Instance.roomIndex_rematch, UltimateController.Instance.score_rematch, UltimateController.Instance.bet, UltimateController.Instance.jackpot_rematch - UltimateController.Instance.bet_rematch / 10, true);

            List<EventAttribute> tableReqData = new List<EventAttribute>();
            EventAttribute tableAttr = new EventAttribute();
            tableAttr.key = "tableAction";
            tableAttr.value = "Leave";

            tableReqData.Add(tableAttr);

            RequestClass.GSRequest("TABLE_REQUEST", tableReqData, (LogEventResponse response) => {
            });


            List<EventAttribute> reqData = new List<EventAttribute>();
            RequestClass.GSRequest("MATCH_CANCEL", reqData, (LogEventResponse response) => {

                if (!response.HasErrors) {
                    string data = response.ScriptData.JSON;
                    Debug.Log("MATCH_CANCEL resp: " + data);
                }
            });

            GSHelper.Instance.GameSparksRt.Disconnect();

        }
        else if (UltimateController.Instance.PlayerFindingState == 1) //after match found
        {
            Debug.Log("after match found cancel");

            GSHelper.Instance.CancelMatchmaking(UltimateController.Instance.roomIndex_rematch, UltimateController.Instance.score_rematch, UltimateController.Instance.bet, UltimateController.Instance.jackpot_rematch - UltimateController.Instance.bet_rematch / 10, true);
            // States 1 to 3 send opcode 214 with an empty payload to the realtime server before
            // MATCH_CANCEL.
            using (RTData data = RTData.Get()) {
                GSHelper.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("match cancel message is sent");
            }

            List<EventAttribute> reqData = new List<EventAttribute>();
            RequestClass.GSRequest("MATCH_CANCEL", reqData, (LogEventResponse response) => {

                if (!response.HasErrors) {
                    string data = response.ScriptData.JSON;
                    Debug.Log("MATCH_CANCEL resp: " + data);
                }
            });

            GSHelper.Instance.GameSparksRt.Disconnect();

        }
        else if (UltimateController.Instance.PlayerFindingState == 2) //after game is found but before rt session started
        {
            Debug.Log("after rt sess cancel");

            using (RTData data = RTData.Get()) {
                GSHelper.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("match cancel message is sent");
            }

            List<EventAttribute> reqData = new List<EventAttribute>();
            RequestClass.GSRequest("MATCH_CANCEL", reqData, (LogEventResponse response) => {

                if (!response.HasErrors) {
                    string data = response.ScriptData.JSON;
                    Debug.Log("MATCH_CANCEL resp: " + data);
                }
            });

            GSHelper.Instance.GameSparksRt.Disconnect();

        }
        else if (UltimateController.Instance.PlayerFindingState == 3) //match started but cancel is clicked. SHOULD NOT HAPPEN
        {
            Debug.Log("**************** MATCH STARTED BUT CANCEL IS CLICKED ****************");
            using (RTData data = RTData.Get()) {
                GSHelper.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("match cancel message is sent");
            }

            List<EventAttribute> reqData = new List<EventAttribute>();
            RequestClass.GSRequest("MATCH_CANCEL", reqData, (LogEventResponse response) => {

                if (!response.HasErrors) {
                    string data = response.ScriptData.JSON;
                    Debug.Log("MATCH_CANCEL resp: " + data);
                }
            });

            GSHelper.Instance.GameSparksRt.Disconnect();
        }
    }

    /// <summary>
    /// Payload of the single-player request, serialized to JSON into the requestData attribute.
    /// </summary>
    [Serializable]
    public class ReqData {
        public int roomId;
        public long score;
        public long bet;
        public long jackpot;
    }

    /// <summary>
    /// Requests a single-player game through SINGLE_PLAYER_REQUEST_2 with action CreateGame, using
    /// the current bet and the rematch score and room; the response callback is empty.
    /// </summary>
    private void ArtificialNoServerMatchFound(bool gameEnd = false) {
        Debug.Log("match with new way");
        ReqData reqData = new ReqData();
        reqData.bet = UltimateController.Instance.bet;
        reqData.score = UltimateController.Instance.score_rematch;
        reqData.roomId = UltimateController.Instance.roomIndex_rematch;
        // jackpot is jackpot_rematch minus a tenth of score_rematch, e.g. 1000 and 200 give 980.
        reqData.jackpot = UltimateController.Instance.jackpot_rematch - UltimateController.Instance.score_rematch / 10;

        List<EventAttribute> eventAttributes = new List<EventAttribute>();

        EventAttribute attr = new EventAttribute();
        attr.key = "requestAction";
        attr.value = "CreateGame";

        eventAttributes.Add(attr);

        attr = new EventAttribute();
        attr.key = "requestData";
        attr.value = FSerializer.ToJson<ReqData>(reqData);

        eventAttributes.Add(attr);

        RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttributes, (LogEventResponse response) => {
        });
    }

    /// <summary>
    /// Sends the same MATCH_REQUEST Leave as LeaveMatch for the stored matchId, but without setting
    /// leave or raising matchLeave.
    /// </summary>
    private void MatchLeaveNew() {
        Debug.Log("MatchLeaveNew");
        List<EventAttribute> reqData = new List<EventAttribute>();
        EventAttribute attr = new EventAttribute();
        attr.key = "matchId";

        attr.value = UltimateController.Instance.lobbyClass.matchId;

        reqData.Add(attr);

        attr = new EventAttribute();
        attr.key = "requestAction";
        attr.value = "Leave";

        reqData.Add(attr);

        RequestClass.GSRequest("MATCH_REQUEST", reqData, (LogEventResponse response) => {
        });
    }

    /// <summary>
    /// Sends LOBBY_REQUEST with roomId, score and bet as long values and the target player and
    /// lobby action as strings; the response callback is empty.
    /// </summary>
    public void LobbyRequest(int roomId, int score, int bet, string playerId, string action) {

        Debug.Log("lobby request is called");
        List<EventAttribute> reqData = new List<EventAttribute>();

        EventAttribute attr = new EventAttribute();
        attr.key = "roomId";
        attr.valueLong = roomId;

        reqData.Add(attr);

        attr = new EventAttribute();
        attr.key = "score";
        attr.valueLong = score;

        reqData.Add(attr);

        attr = new EventAttribute();
        attr.key = "bet";
        attr.valueLong = bet;

        reqData.Add(attr);

        attr = new EventAttribute();
        attr.key = "targetPlayerId";
        attr.value = playerId;

        reqData.Add(attr);

        attr = new EventAttribute();
        attr.key = "lobbyAction";
        attr.value = action;

        reqData.Add(attr);

        RequestClass.GSRequest("LOBBY_REQUEST", reqData, (LogEventResponse response) => {
        });
    }
}

/*
 * Wraps the game's use of the GameSparks backend: device login with resume of a recently saved
 * single-player game, matchmaking and its cancellation, real-time session setup, push registration
 * and loading of shop metadata. Init subscribes to availability and session-terminated messages
 * and starts a repeating internet check, and OnDisable removes both. If the backend becomes
 * unavailable, or three internet checks fail in a row, the player is sent to scene build index 1
 * unless the active scene is index 0 or 1. Results go into the shared UltimateController
 * singleton. Real-time callbacks are re-raised as static events, so listeners need no reference to
 * the GameSparksRTUnity component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Holds one GameSparksRTUnity component, added in Init. StartNewRtSession configures and connects
/// it, and OnAvailable and OnApplicationPause disconnect it.
/// </summary>
public class GSHelper : MonoSingleton<GSHelper>
{
    public GoogleAnalyticsV4 googleAnalytics;

    /// <summary>
    /// Push id sent after device login. While it is still empty, login waits three seconds through
    /// InvokePushNot, which then sends whatever value the field holds at that time.
    /// </summary>
    public string token = string.Empty;
    /// <summary>
    /// Reset to false at the start of each check and set to true by whichever of the ping or the
    /// countdown finishes first. CheckConnectionCor waits on it.
    /// </summary>
    private bool _internetResponse;
    private bool _isConnected;
    /// <summary>
    /// Count of consecutive failed internet checks, reset to zero by any success.
    /// </summary>
    private int _timeoutCount;

    public GameSparksRTUnity GameSparksRt;
    public RTSessionInfo RtSessionInfo;

    /// <summary>
    /// Each subscription here is paired with a removal in OnDisable. Registering twice without a
    /// removal would run each handler twice per message.
    /// </summary>
    public override void Init()
    {
        GS.GameSparksAvailable += OnAvailable;
        SessionTerminatedMessage.Listener += OnSessionTerminated;

        GameSparksRt = gameObject.AddComponent<GameSparksRTUnity>();

        var gameSparksAuthtoken = PlayerPrefs.GetString("gamesparks.authtoken");

        // The first check runs after 1 second and then every 10 seconds. The method is looked up
        // by its string name, so renaming CheckConnection silently stops the checks.
        InvokeRepeating("CheckConnection", 1f, 10f);
        _internetResponse = false;
        _isConnected = false;
        _timeoutCount = 0;
    }

    private void OnDisable()
    {
        GS.GameSparksAvailable -= OnAvailable;
        SessionTerminatedMessage.Listener -= OnSessionTerminated;

        // Stops the repeating connection check, along with any pending InvokePushNot call
        // scheduled on this component.
        CancelInvoke();
    }

    /// <summary>
    /// Handles the backend becoming available or unavailable. Only the unavailable case acts: it
    /// stops a game in progress and sends the player back to scene 1.
    /// </summary>
    private void OnAvailable(bool available)
    {
        if (available)
        {
            Debug.Log("GSHelper| GameSparks is available...");
        }
        else
        {
            Debug.Log("GSHelper| GameSparks is unavailable...error!");
            // During scene build index 3, a no-server game is stopped, flagged with LoadGame and
            // saved locally. A server game instead disconnects the real-time session and is
            // stopped and flagged without saving.
            if (SceneManager.GetActiveScene().buildIndex == 3  && MonoSingleton<UltimateController>.Instance.noServerGame)
            {
                Debug.Log("ns saving in gs helper");
                MonoSingleton<UltimateController>.Instance.StopAllCor();
                MonoSingleton<UltimateController>.Instance.LoadGame = true;
                MonoSingleton<UltimateController>.Instance.Save();
            }
            else if (SceneManager.GetActiveScene().buildIndex == 3  && !MonoSingleton<UltimateController>.Instance.noServerGame)
            {
                Debug.Log("server gane saving in gs helper");
                GameSparksRt.Disconnect();
                MonoSingleton<UltimateController>.Instance.StopAllCor();
                MonoSingleton<UltimateController>.Instance.LoadGame = true;
            }
            // Only a scene other than 0 and 1 loads scene 1 and logs the analytics event, so
            // losing the backend while already in scene 0 or 1 changes nothing.
            if (SceneManager.GetActiveScene().buildIndex != 0)
            {
                if (SceneManager.GetActiveScene().buildIndex != 1)
                {
                    Debug.Log("gs helper gs unavail");
                    SceneManager.LoadScene(1);
                    googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Error")
                        .SetEventAction("GS Unavailable"));
                }
            }
        }
    }

    /// <summary>
    /// Races a ping coroutine against a 7-second countdown. Whichever ends first stops the other
    /// and records the result, and a third coroutine waits for that result.
    /// </summary>
    private void CheckConnection()
    {
        _internetResponse = false;

        Coroutine countdownCor = null;

        // The ping coroutine yields on WaitForEndOfFrame before it can call back, so countdownCor
        // is already assigned when this callback stops it.
        Coroutine connectionCor = StartCoroutine(CheckInternetConnectionCoroutine((isConnected) =>
        {
            StopCoroutine(countdownCor);
            _isConnected = isConnected;
            _internetResponse = true;
        }));

        // Timeout path: the check is counted as disconnected and logged as No Internet, even if
        // the ping might still have succeeded later.
        countdownCor = StartCoroutine(CountdownCoroutine(() =>
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Error")
                .SetEventAction("No Internet"));
            Debug.Log("gs helper countdownCor TIMEOUT");
            StopCoroutine(connectionCor);
            _isConnected = false;
            _internetResponse = true;
        }));

        // Waits on the shared flag rather than on either coroutine, because only one of the two
        // reports a result.
        StartCoroutine(CheckConnectionCor());
    }

    IEnumerator CheckConnectionCor()
    {
        // Resumes only after one of the two racing coroutines has set the flag.
        yield return new WaitUntil(() => { return _internetResponse == true; });
        if (!_isConnected)
        {
            _timeoutCount += 1;
        }
        else
        {
            _timeoutCount = 0;
        }

        // For example, if checks fail at 1 s, 11 s and 21 s, the count reaches 3 on the third
        // failure and scene 1 loads. A success at 11 s would reset the count to 0, and counting
        // would start again.
        if (_timeoutCount >= 3 && !_isConnected)
        {
            if (SceneManager.GetActiveScene().buildIndex != 0)
            {
                if (SceneManager.GetActiveScene().buildIndex != 1)
                {
                    SceneManager.LoadScene(1);
                    googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Error")
                        .SetEventAction("No Internet"));
                }
            }
        }
    }

    /// <summary>
    /// Reports through action exactly once. Any non-null WWW error, including an HTTP failure,
    /// counts as no connection.
    /// </summary>
    IEnumerator CheckInternetConnectionCoroutine(Action<bool> action)
    {
        // wait till og end of frame for any  UI
        // changes to render to player first
        yield return new WaitForEndOfFrame();

        // try and ping google
        WWW www = new WWW("http://google.com");
        // Yielding the WWW object suspends the coroutine until the request finishes or fails.
        yield return www;

        // check for errors
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            // no errors found, we have connected
            action(true);
        }
    }

    /// <summary>
    /// Calls action after 7 seconds of scaled game time, because WaitForSeconds follows
    /// Time.timeScale.
    /// </summary>
    private static IEnumerator CountdownCoroutine(Action action)
    {
        yield return new WaitForSeconds(7.0f);
        action();
    }

    /// <summary>
    /// Logs the terminated session and logs in again by the same route used before: device login
    /// unless the social login flag is set. The login flags are set at once, before the new login
    /// has completed.
    /// </summary>
    private void OnSessionTerminated(SessionTerminatedMessage message)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Error")
            .SetEventAction("SessionTerminated"));

        if (!MonoSingleton<UltimateController>.Instance.isFacebookLogBefore)
        {
            DeviceLogin(DeviceLoginCall);
            MonoSingleton<UltimateController>.Instance.isDeviceLoggedIn = true;
            MonoSingleton<UltimateController>.Instance.isDeviceLogBefore = true;
        }
        else
        {
            MonoSingleton<FBHelper>.Instance.FacebookLogin(FBLoginCall);
            MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = true;
            MonoSingleton<UltimateController>.Instance.isFacebookLogBefore = true;
        }
    }

    /// <summary>
    /// Empty callback, because a re-login after a terminated session needs no follow-up here.
    /// </summary>
    private void DeviceLoginCall()
    {
    }

    /// <summary>
    /// Empty callback for the social re-login; its success value is ignored.
    /// </summary>
    private void FBLoginCall(bool success)
    {
    }

    public delegate void DeviceLoginCallBack();

    /// <summary>
    /// Sends a device authentication request carrying the app version as script data. The response
    /// handler copies the player identity into UltimateController and may restore a saved
    /// single-player game. It then calls onLogin and registers for push, but only when the response
    /// has no errors.
    /// </summary>
    public void DeviceLogin(DeviceLoginCallBack onLogin)
    {
        Debug.Log("Attempting Device Authentication...");

        var data = new GSRequestData();
        data.AddString("clientVersion", Application.version);

        new DeviceAuthenticationRequest()
            .SetScriptData(data)
            .Send((auth_response) =>
            {
                // Script data is parsed only to read appRateBonus. When it is missing, the handler
                // logs a Login Error event and still continues.
                if (auth_response != null && auth_response.ScriptData != null)
                {
                    //Seriliazing the json
                    LoginResponse responseData = FSerializer.FromJson<LoginResponse>(auth_response.ScriptData.JSON);
                    MonoSingleton<UltimateController>.Instance.rateBonus = responseData.extra.appRateBonus;
                }
                else
                {
                    googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Error")
                        .SetEventAction("Login Error"));
                }

                // Identity is copied before the error check, and UserId is stored as both userId
                // and guestPlayerId.
                MonoSingleton<UltimateController>.Instance.displayName = auth_response.DisplayName;
                MonoSingleton<UltimateController>.Instance.userId = auth_response.UserId;
                MonoSingleton<UltimateController>.Instance.guestPlayerId = auth_response.UserId;

                if (!auth_response.HasErrors)
                {
                    MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = false;

                    //Single Player Resume Game
                    if (MonoSingleton<UltimateController>.Instance.singlePlayerResumeGame)
                    {
                        Debug.Log("singlePlayerResumeGame");
                        DateTime dataTime = MonoSingleton<UltimateController>.Instance.dataTime;
                        MonoSingleton<UltimateController>.Instance.checkTime = dataTime; //set laod datetime in ultimate controller for compare
                        // Seconds elapsed since the saved checkTime. For example, a save made 12
                        // seconds ago gives 12.
                        MonoSingleton<UltimateController>.Instance.resumeGameTimeLeft = (int) ((DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds);
                        MonoSingleton<UltimateController>.Instance.bet = FSerializer.FromJson<NoServerSaveData>(MonoSingleton<UltimateController>.Instance.dataNoServerDataString).bet;

                        MonoSingleton<UltimateController>.Instance.noServerGame = true;

                        // A saved game is continued only if it is at most 20 seconds old. At 15
                        // seconds, noServerCountinue becomes true and the saved state reloads with
                        // resumeTimePassed set to 15. At 25 seconds, noServerCountinue becomes
                        // false, though noServerGame has already been set to true.
                        if ((DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds <= 20)
                        {
                            MonoSingleton<UltimateController>.Instance.checkTimeSec = (int) ((DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds);
                            MonoSingleton<UltimateController>.Instance.noServerDataLoad = new NoServerSaveData();
                            // The object created on the previous line is replaced here by the
                            // deserialized save.
                            MonoSingleton<UltimateController>.Instance.noServerDataLoad = FSerializer.FromJson<NoServerSaveData>(MonoSingleton<UltimateController>.Instance.dataNoServerDataString);
                            MonoSingleton<UltimateController>.Instance.noServerDataLoad.resumeTimePassed = (int) ((DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds);
                            MonoSingleton<UltimateController>.Instance.noServerCountinue = true;

                            Debug.Log("dataNoServerDataString: " + MonoSingleton<UltimateController>.Instance.dataNoServerDataString);
                            Debug.Log("noServerDataLoad.gameState: " + MonoSingleton<UltimateController>.Instance.noServerDataLoad.gameState);
                            Debug.Log("single player back");

                            List<EventAttribute> evAttList = new List<EventAttribute>();
                            EventAttribute evAtt = new EventAttribute();
                            evAtt.key = "infoKeys";
                            evAtt.value = "profile";
                            evAttList.Add(evAtt);
                            
                            //fetching profile data!
                            RequestClass.GSRequest("GET_PLAYER_INFO", evAttList, (response =>
                            {
                                if (!response.HasErrors)
                                {
                                    var jsonString = response.ScriptData.JSON;
                                    
                                    PlayerProfileHelper tmpProfileHelper = FSerializer.FromJson<PlayerProfileHelper>(jsonString);
                                    MonoSingleton<UltimateController>.Instance.playerProfileClass = tmpProfileHelper.profile;
                                    MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId = 1; //This is for single player.
                                }
                            }));
                            // Metadata loads only on this resume path within this method.
                            GetMetaData();
                        }
                        else
                        {
                            MonoSingleton<UltimateController>.Instance.noServerCountinue = false;
                        }
                        // Cleared whether or not the game was continued, so a later login does not
                        // try to resume the same save again.
                        MonoSingleton<UltimateController>.Instance.singlePlayerResumeGame = false;
                    }
                    else
                    {
                        MonoSingleton<UltimateController>.Instance.noServerGame = false;
                    }

                    // Called only on a successful login, after any resume state has been set.
                    onLogin();

                    if (token == string.Empty)
                    {
                        Invoke("InvokePushNot", 3f);
                    }
                    else
                    {
                        PushNot(token);
                    }
                }
                else
                {
                    // On a failed login, neither onLogin nor push registration runs.
                    Debug.LogWarning("Device Login: " + auth_response.Errors.JSON);
                }
            });
    }

    public delegate void IntDelegate(int i);

    public delegate void BoolDelegate(bool b);

    public delegate void PacketDelegate(RTPacket p);

    /// <summary>
    /// Static, so subscribers attach without holding this instance. The private relay methods below
    /// raise these events from the GameSparksRTUnity callbacks.
    /// </summary>
    public static event IntDelegate OnPlayerConnect, OnPlayerDisconnect;
    public static event BoolDelegate OnRealtimeReady;
    public static event PacketDelegate OnPacketReceive;

    /// <summary>
    /// Starts matchmaking with skill fixed at 1 and a match group made from roomId and score. For
    /// example, roomId 2 and score 500 give the group "2_500". A successful response does nothing
    /// here, and errors are only classified for analytics.
    /// </summary>
    public void FindPlayers(int roomId, int score, int bet, long jackpot = 0, bool isTest = false)
    {
        const string shortCode = "SEARCH_RT_MATCH_2";

        // Set before the request is sent, whether or not the request later fails.
        MonoSingleton<Listener>.Instance.realTimeReadyCheck = true;

        GSRequestData matchData = new GSRequestData();
        matchData.AddNumber("roomId", roomId);
        matchData.AddNumber("score", score);

        GSRequestData participantData = new GSRequestData();
        participantData.AddNumber("bet", bet);
        participantData.AddNumber("jackpot", jackpot);

        Debug.Log("GSM| Attempting Matchmaking...");

        new MatchmakingRequest()
            .SetMatchShortCode(shortCode)
            .SetSkill(1)
            .SetMatchGroup(roomId + "_" + score)
            .SetMatchData(matchData)
            .SetParticipantData(participantData)
            .Send(response =>
            {
                if (response.HasErrors)
                {
                    Debug.LogError("GSM| MatchMaking Error \n" + response.Errors.JSON);
                    // Errors are sorted by substring in this order: Throttled, then timeout, then
                    // NOTAUTH. An error matching none of them is only logged.
                    if (response.Errors.JSON.Contains("Throttled"))
                    {
                        googleAnalytics.LogEvent(new EventHitBuilder()
                            .SetEventCategory("Error")
                            .SetEventAction("RequestLimit"));
                        Debug.Log("Request Limit");
                    }

                    else if (response.Errors.JSON.Contains("timeout"))
                    {
                        googleAnalytics
                            .LogEvent(new EventHitBuilder()
                                .SetEventCategory("Error")
                                .SetEventAction("Timeout")
                                .SetEventLabel("MatchMaking"));
                    }
                    else if (response.Errors.JSON.Contains("NOTAUTH"))
                    {
                        googleAnalytics
                            .LogEvent(new EventHitBuilder()
                                .SetEventCategory("Error")
                                .SetEventAction("Authentication")
                                .SetEventLabel("MatchMaking"));
                    }
                }
            });
    }

    /// <summary>
    /// Rebuilds the same short code, match group and data as FindPlayers from the same arguments,
    /// and sends them with the cancel action.
    /// </summary>
    public void CancelMatchmaking(int roomId, int score, int bet, float jackpot = 0, bool isTest = false)
    {
        const string shortCode = "SEARCH_RT_MATCH_2";

        GSRequestData matchData = new GSRequestData();
        matchData.AddNumber("roomId", roomId);
        matchData.AddNumber("score", score);

        GSRequestData participantData = new GSRequestData();
        participantData.AddNumber("bet", bet);
        participantData.AddNumber("jackpot", jackpot);

        new MatchmakingRequest()
            .SetAction("cancel")
            .SetMatchShortCode(shortCode)
            .SetSkill(1)
            .SetMatchGroup(roomId + "_" + score)
            .SetMatchData(matchData)
            .SetParticipantData(participantData)
            .Send(response =>
            {
                if (response.HasErrors)
                {
                    Debug.LogError("GSM| MatchMaking Error \n" + response.Errors.JSON);
                    if (response.Errors.JSON.Contains("Throttled"))
                    {
                        googleAnalytics.LogEvent(new EventHitBuilder()
                            .SetEventCategory("Error")
                            .SetEventAction("RequestLimit"));
                        Debug.Log("Request Limit");
                    }

                    else if (response.Errors.JSON.Contains("timeout"))
                    {
                        googleAnalytics
                            .LogEvent(new EventHitBuilder()
                                .SetEventCategory("Error")
                                .SetEventAction("Timeout")
                                .SetEventLabel("CancelMatchmaking"));
                    }
                    else if (response.Errors.JSON.Contains("NOTAUTH"))
                    {
                        googleAnalytics
                            .LogEvent(new EventHitBuilder()
                                .SetEventCategory("Error")
                                .SetEventAction("Authentication")
                                .SetEventLabel("CancelMatchmaking"));
                    }
                }
                else
                {
                    Debug.Log("match making is cancelled");
                }
            });
    }

    /// <summary>
    /// Connects a real-time session with this player's access token. The participant index is
    /// chosen from UltimateController.lobbyClass but applied to sessionInfo.participants, so both
    /// lists need the same order.
    /// </summary>
    public void StartNewRtSession(LobbyInfos sessionInfo)
    {
        int index = 0; //this is guest

        if (MonoSingleton<UltimateController>.Instance.lobbyClass.participants[1].playerId == MonoSingleton<UltimateController>.Instance.userId) //this is host
        {
            index = 1;
        }

        GSRequestData message = new GSRequestData()
            .AddNumber("port", sessionInfo.port)
            .AddString("host", sessionInfo.host)
            .AddString("accessToken", sessionInfo.participants[index].accessToken);

        // Wraps the hand-built port, host and token data in a FindMatchResponse, the form
        // Configure takes.
        FindMatchResponse response = new FindMatchResponse(message);

        GameSparksRt.Configure(
            response,
            PlayerConnected,
            PlayerDisconnected,
            RealtimeReady,
            PacketReceived
        );

        // Connect is called only after Configure has registered all four callbacks.
        GameSparksRt.Connect();
    }

    /// <summary>
    /// Each relay checks for null because a static event with no subscribers is null.
    /// </summary>
    private void PlayerConnected(int peerId)
    {
        if (OnPlayerConnect != null)
        {
            OnPlayerConnect(peerId);
        }
    }

    private void PlayerDisconnected(int peerId)
    {
        if (OnPlayerDisconnect != null)
        {
            OnPlayerDisconnect(peerId);
        }
    }

    private void RealtimeReady(bool isReady)
    {
        if (OnRealtimeReady != null)
        {
            OnRealtimeReady(isReady);
        }
    }

    private void PacketReceived(RTPacket packet)
    {
        if (OnPacketReceive != null)
        {
            OnPacketReceive(packet);
        }
    }

    /// <summary>
    /// Target of the delayed Invoke in DeviceLogin. It sends token as it stands when the delay
    /// ends, even if it is still empty.
    /// </summary>
    public void InvokePushNot()
    {
        PushNot(token);
    }

    /// <summary>
    /// Registers the given push id with the backend, using FCM as the device OS.
    /// </summary>
    public void PushNot(string pushId)
    {
        new PushRegistrationRequest()
            .SetPushId(pushId)
            .SetDeviceOS("FCM")
            .Send((response) =>
            {
                string RegistrationId = response.RegistrationId;
                GSData scriptData = response.ScriptData;
            });
    }

    /// <summary>
    /// Loads rooms, dialogs and items, then splits the items into per-type lists in
    /// UltimateController.
    /// </summary>
    void GetMetaData()
    {
        List<EventAttribute> evAttList = new List<EventAttribute>();

        RequestClass.GSRequest("GET_META_DATA", evAttList, (response =>
        {
            if (!response.HasErrors)
            {
                var jsonString = response.ScriptData.JSON;

                MetaDataInfo tmpMetaData = FSerializer.FromJson<MetaDataInfo>(jsonString);
                
                MonoSingleton<UltimateController>.Instance.roomClass = tmpMetaData.rooms;
                MonoSingleton<UltimateController>.Instance.dialogs = tmpMetaData.dialogs;

                // Sorted by itemId first, so each per-type list comes out in ascending id order.
                // For example, ids 7, 3 and 5 end as 3, 5, 7.
                tmpMetaData.items.Sort((p1, p2) => p1.itemId.CompareTo(p2.itemId)); //Sorting!

                // The lists are recreated on every call, so a repeated load replaces the earlier
                // items instead of adding to them.
                MonoSingleton<UltimateController>.Instance.allFrames = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allCharms = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allEmoticons = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allCardFronts = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allCardBacks = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allBgs = new List<Item>();

                for (int i = 0; i < tmpMetaData.items.Count; i++)
                {
                    // Types 1 to 6 go to frames, charms, card fronts, card backs, emoticons and
                    // backgrounds, in that order. Any other type is dropped.
                    if (tmpMetaData.items[i].type == 1)
                        MonoSingleton<UltimateController>.Instance.allFrames.Add(tmpMetaData.items[i]);
                    else if(tmpMetaData.items[i].type == 2)
                        MonoSingleton<UltimateController>.Instance.allCharms.Add(tmpMetaData.items[i]);
                    else if(tmpMetaData.items[i].type == 3)
                        MonoSingleton<UltimateController>.Instance.allCardFronts.Add(tmpMetaData.items[i]);
                    else if(tmpMetaData.items[i].type == 4)
                        MonoSingleton<UltimateController>.Instance.allCardBacks.Add(tmpMetaData.items[i]);
                    else if(tmpMetaData.items[i].type == 5)
                        MonoSingleton<UltimateController>.Instance.allEmoticons.Add(tmpMetaData.items[i]);
                    else if(tmpMetaData.items[i].type == 6)
                        MonoSingleton<UltimateController>.Instance.allBgs.Add(tmpMetaData.items[i]);
                }
            }
        }));
    }

    /// <summary>
    /// Disconnects the real-time session on the pause message. The null check covers a call made
    /// before Init has added the component.
    /// </summary>
    private void OnApplicationPause()
    {
        if (GameSparksRt != null)
        {
            GameSparksRt.Disconnect();
        }
    }
}

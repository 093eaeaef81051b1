/*
 * Handles the in-game panels and the end-of-round screen, reading and writing shared match state
 * on the UltimateController singleton. The cancel handler picks its network steps from
 * PlayerFindingState, sends the needed cancel messages and disconnects, then stops the Listener
 * coroutines and reloads the scene. GameEnd waits 0.1 s and then calls GameEndHelper.
 * GameEndHelper totals the round scores from packet103, fills both profile panels, starts the
 * auto-play countdown coroutines, and logs analytics for a round or a whole game. The
 * opponent-profile toggle and SettingsClosed lock three buttons and call EnableOppoProfileButton
 * 0.25 s later to unlock them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.RT;
using UnityEngine.Purchasing;

public partial class InGameController : MonoBehaviour 
{
    /// <summary>
    /// Logs the leave event and sets UnnecessaryStartGameFlag on every path, including the early
    /// return. PlayerFindingState picks the cancel steps: 0 and 1 also call CancelMatchmaking, 0
    /// also sends a table Leave, and 1 to 3 send op code 214. A state outside 0–3 skips all network
    /// steps. Every path that passes the GSHelper check ends by stopping the Listener's player
    /// coroutines and starting LoadScene.
    /// </summary>
    public void FindingPlayersCancelButton()
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
                            .SetEventCategory("EndGame")
                            .SetEventAction("Leave_GameFinished"));

        MonoSingleton<UltimateController>.Instance.UnnecessaryStartGameFlag = true;

        Debug.Log("find player cancel 1");

        // With no GSHelper there is nothing to send through, so only the scene reload starts.
        // noServerGame and leaveMatch are left unchanged on this path.
        if(MonoSingleton<GSHelper>.Instance == null)
        {
            Debug.Log("find player cancel 2");
            StartCoroutine(LoadScene());

            return;
        }

        // The game kind is read before the flag is cleared, so a game against the computer
        // cancels with its own room and score below.
        bool noServerGame = MonoSingleton<UltimateController>.Instance.noServerGame;
        MonoSingleton<UltimateController>.Instance.noServerGame = false;
        // leaveMatch is set before the state branches, so it holds whichever cancel path runs.
        MonoSingleton<UltimateController>.Instance.leaveMatch = true;

        if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 0)
        {
            // before match found
            Debug.Log("before match found cancel in game");

            if(noServerGame)
            {
                // Room id and score are stored as strings for games against the computer, so
                // int.Parse throws if either is not numeric. The last argument is jackpot_rematch
                // minus a tenth of bet_rematch, for example 5000 and 1000 give 4900.
                MonoSingleton<GSHelper>.Instance.CancelMatchmaking(int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.roomId), int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.score), MonoSingleton<UltimateController>.Instance.bet, MonoSingleton<UltimateController>.Instance.jackpot_rematch - (MonoSingleton<UltimateController>.Instance.bet_rematch / 10), false);
            }
            else
            {
                MonoSingleton<GSHelper>.Instance.CancelMatchmaking(MonoSingleton<UltimateController>.Instance.roomIndex_rematch, MonoSingleton<UltimateController>.Instance.score_rematch, MonoSingleton<UltimateController>.Instance.bet, MonoSingleton<UltimateController>.Instance.jackpot_rematch - (MonoSingleton<UltimateController>.Instance.bet_rematch / 10), false);
            }

            // Only this pre-match state sends the table Leave action; its reply is ignored.
            var data = new List<EventAttribute>();
            EventAttribute a;
            a = new EventAttribute();
            a.key = "tableAction";
            a.value = "Leave";
            data.Add(a);
            
            RequestClass.GSRequest
            (
                "TABLE_REQUEST",
                data,
                (response) =>
                {
                    return;
                }
            );

            // MATCH_CANCEL carries no attributes; its reply is only logged when it has no errors.
            data = new List<EventAttribute>();
            RequestClass.GSRequest
            (
                "MATCH_CANCEL",
                data,
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        string resp = response.ScriptData.JSON;
                        Debug.Log("MATCH_CANCEL resp: " + resp);
                    }
                    return;
                }
            );
            
            // Disconnect is called right after the requests are sent, not from their callbacks.
            MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
        }
        else if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 1)
        {
            // match found but rt sess not built
            Debug.Log("after match found cancel in game");

            if(noServerGame)
            {
                MonoSingleton<GSHelper>.Instance.CancelMatchmaking(int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.roomId), int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.score), MonoSingleton<UltimateController>.Instance.bet, MonoSingleton<UltimateController>.Instance.jackpot_rematch - (MonoSingleton<UltimateController>.Instance.bet_rematch / 10), false);
            }
            else
            {
                MonoSingleton<GSHelper>.Instance.CancelMatchmaking(MonoSingleton<UltimateController>.Instance.roomIndex_rematch, MonoSingleton<UltimateController>.Instance.score_rematch, MonoSingleton<UltimateController>.Instance.bet, MonoSingleton<UltimateController>.Instance.jackpot_rematch - (MonoSingleton<UltimateController>.Instance.bet_rematch / 10), false);
            }

            // Unlike state 0, a found match also gets an empty op-code 214 packet, sent reliably
            // to playerProfileClass.peerId; the using block disposes the RTData after the send.
            using(RTData data = RTData.Get())
            {
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, data, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
                Debug.Log("match cancel message is sent");
            }

            var cancelData = new List<EventAttribute>();
            RequestClass.GSRequest
            (
                "MATCH_CANCEL",
                cancelData,
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        string resp = response.ScriptData.JSON;
                        Debug.Log("MATCH_CANCEL resp: " + resp);
                    }
                    return;
                }
            );
            
            MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
        }
        else if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 2)
        {
            Debug.Log("after rt sess cancel");

            // From state 2 on, CancelMatchmaking is no longer called; only the 214 packet,
            // MATCH_CANCEL and the disconnect remain.
            using(RTData data = RTData.Get())
            {
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, data, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
                Debug.Log("match cancel message is sent");
            }

            var cancelData = new List<EventAttribute>();
            RequestClass.GSRequest
            (
                "MATCH_CANCEL",
                cancelData,
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        string resp = response.ScriptData.JSON;
                        Debug.Log("MATCH_CANCEL resp: " + resp);
                    }
                    return;
                }
            );

            MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
        }
        else if(MonoSingleton<UltimateController>.Instance.PlayerFindingState == 3)
        {
            // match already started
            Debug.Log("**************** MATCH STARTED BUT CANCEL IS CLICKED ****************");

            using(RTData data = RTData.Get())
            {
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(214, GameSparksRT.DeliveryIntent.RELIABLE, data, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
                Debug.Log("match cancel message is sent");
            }

            var cancelData = new List<EventAttribute>();
            RequestClass.GSRequest
            (
                "MATCH_CANCEL",
                cancelData,
                (response) =>
                {
                    if (!response.HasErrors)
                    {
                        string resp = response.ScriptData.JSON;
                        Debug.Log("MATCH_CANCEL resp: " + resp);
                    }
                    return;
                }
            );

            MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
        }

        // Player coroutines are stopped before the scene load starts, so none of them keeps
        // running into the reload.
        MonoSingleton<Listener>.Instance.StopPlayerCors();
        StartCoroutine(LoadScene());
    }

    /// <summary>
    /// isOn is not read; each call flips settingsClass.sounds, so repeated calls alternate.
    /// </summary>
    public void SoundOnOff(bool isOn)
    {
        MonoSingleton<UltimateController>.Instance.settingsClass.sounds = !MonoSingleton<UltimateController>.Instance.settingsClass.sounds;
    }

    /// <summary>
    /// isOn is not read; each call flips settingsClass.vibration, which GameEndHelper checks before
    /// calling Handheld.Vibrate.
    /// </summary>
    public void MusicOnOff(bool isOn)
    {
        MonoSingleton<UltimateController>.Instance.settingsClass.vibration = !MonoSingleton<UltimateController>.Instance.settingsClass.vibration;
    }

    /// <summary>
    /// The setting and both emoji buttons are each inverted rather than set from a value. The
    /// buttons therefore stay in step with emoticons only if all three started in step.
    /// </summary>
    public void EmojiOnOff(bool isOn)
    {
        MonoSingleton<UltimateController>.Instance.settingsClass.emoticons = !MonoSingleton<UltimateController>.Instance.settingsClass.emoticons;
        
        emojiButton.GetComponent<Button>().interactable = !emojiButton.GetComponent<Button>().interactable;
        endScreenemojiButton.GetComponent<Button>().interactable = !endScreenemojiButton.GetComponent<Button>().interactable;
    }

    /// <summary>
    /// The bonus is shortened by the largest fitting unit: 1e9 or more gives B, 1e6 or more gives
    /// M, 1000 or more gives K. For example, 1500 takes the K branch and 999 prints as is. The
    /// "##.###" format shows at most three decimals and drops trailing zeros.
    /// </summary>
    public void LevelUp()
    {
        levelUpLevelText.GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.levelUpClass.level.ToString();

        if(MonoSingleton<UltimateController>.Instance.levelUpClass.bonus >= 1000000000)
            levelUpRewardText.GetComponent<Text>().text = (MonoSingleton<UltimateController>.Instance.levelUpClass.bonus / 1000000000).ToString("##.###") + "B";
        else if(MonoSingleton<UltimateController>.Instance.levelUpClass.bonus >= 1000000)
            levelUpRewardText.GetComponent<Text>().text = (MonoSingleton<UltimateController>.Instance.levelUpClass.bonus / 1000000).ToString("##.###") + "M";
        else if (MonoSingleton<UltimateController>.Instance.levelUpClass.bonus >= 1000)
            levelUpRewardText.GetComponent<Text>().text = (MonoSingleton<UltimateController>.Instance.levelUpClass.bonus / 1000).ToString("##.###") + "K";
        else
            levelUpRewardText.GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.levelUpClass.bonus.ToString();

        levelUpPopUp.SetActive(true);
    }

    /// <summary>
    /// When muted, the MuteOff object is shown and MuteOn hidden. OpoProfileButtonPressed uses the
    /// same mapping, so a reopened panel shows the current state.
    /// </summary>
    public void MuteButtonPressed()
    {

        isMuted = !isMuted;
        if (isMuted)
        {
            oppoStatsMuteOn.gameObject.SetActive(false);
            oppoStatsMuteOff.gameObject.SetActive(true);
        }
        else
        {
            oppoStatsMuteOn.gameObject.SetActive(true);
            oppoStatsMuteOff.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The button is disabled first, so the request cannot be sent twice. The target id comes from
    /// rtPacket1001's opponent profile. The notice is shown at once, because FriendRequest ignores
    /// the server reply.
    /// </summary>
    public void AddFriendButtonPressed()
    {
        oppoStatsAddFriend.GetComponent<Button>().interactable = false;
        FriendRequest(MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.playerId, "Invite");
        // The notice text sits in child index 1 of notifPopUp, so reordering that object's
        // children changes what gets written.
        notifPopUp.transform.GetChild(1).GetComponent<Text>().text = "Friend Request is Sent";
        notifPopUp.GetComponent<Animator>().Play("Open");
    }

    public void RemoveFriendButtonPressed()
    {
        // Same flow as adding a friend, with the "Remove" action.
        oppoStatsRemoveFriend.GetComponent<Button>().interactable = false;
        FriendRequest(MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.playerId, "Remove");
        notifPopUp.transform.GetChild(1).GetComponent<Text>().text = "Friend is Removed";
        notifPopUp.GetComponent<Animator>().Play("Open");
    }

    public void ReportButtonPressed()
    {
        
    }

    /// <summary>
    /// id is only logged. All three opponent buttons are locked for 0.25 s, so a quick second tap
    /// cannot flip the panel back during that time. oppoProfileClicked tracks whether the panel is
    /// open: opening plays OppoStatCome, sets holdingCard and logs analytics; closing plays
    /// OppoStatGo and clears holdingCard.
    /// </summary>
    public void OpoProfileButtonPressed(int id)
    {
        Debug.Log("OppoProfileButton pressed: " + id);

        oppoStatsBg.interactable = false;
        oppoProfileButton.interactable = false;
        oppoProfileButton2.interactable = false;

        Invoke("EnableOppoProfileButton", 0.25f);

        if (!oppoProfileClicked)
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
                                .SetEventCategory("InGame")
                                .SetEventAction("OtherProfile"));

            oppoProfileClicked = true;
            canvasScreenSpace.GetComponent<Animator>().Play("OppoStatCome");

            // The mute icons are refreshed on every opening, so they match isMuted even if it
            // changed while the panel was closed.
            if (isMuted)
            {
                oppoStatsMuteOn.gameObject.SetActive(false);
                oppoStatsMuteOff.gameObject.SetActive(true);
            }
            else
            {
                oppoStatsMuteOn.gameObject.SetActive(true);
                oppoStatsMuteOff.gameObject.SetActive(false);
            }
            MonoSingleton<UltimateController>.Instance.holdingCard = true;
        }
        else
        {
            oppoProfileClicked = false;
            canvasScreenSpace.GetComponent<Animator>().Play("OppoStatGo");
            MonoSingleton<UltimateController>.Instance.holdingCard = false;
        }

    }

    /// <summary>
    /// Called by name through Invoke, so renaming this method breaks both delayed calls without a
    /// compile error.
    /// </summary>
    void EnableOppoProfileButton()
    {
        oppoStatsBg.interactable = true;
        oppoProfileButton.interactable = true;
        oppoProfileButton2.interactable = true;
    }

    /// <summary>
    /// Bundles the current profile and settings objects, serializes them to JSON with FSerializer,
    /// and sends them as the "preferences" attribute with action Save. The reply is ignored.
    /// </summary>
    public void InGameSave()
    {
        var preferenceSaveLoad = new PreferenceSaveLoadClass();
        preferenceSaveLoad.profile = MonoSingleton<UltimateController>.Instance.playerProfileClass;
        preferenceSaveLoad.settings = MonoSingleton<UltimateController>.Instance.settingsClass;

        var data = new List<EventAttribute>();
        EventAttribute a;
        a = new EventAttribute();
        a.key = "action";
        a.value = "Save";
        data.Add(a);

        a = new EventAttribute();
        a.key = "preferences";
        a.value = FSerializer.ToJson<PreferenceSaveLoadClass>(preferenceSaveLoad);
        data.Add(a);

        RequestClass.GSRequest
        (
            "USER_PREFERENCES",
            data,
            (response) =>
            {
                return;
            }
        );
    }

    public void SettingsOpen()
    {
        MonoSingleton<UltimateController>.Instance.holdingCard = true;
    }

    /// <summary>
    /// Clears holdingCard and applies the same 0.25 s lock on the opponent buttons as the profile
    /// toggle.
    /// </summary>
    public void SettingsClosed()
    {
        MonoSingleton<UltimateController>.Instance.holdingCard = false;

        oppoStatsBg.interactable = false;
        oppoProfileButton.interactable = false;
        oppoProfileButton2.interactable = false;

        Invoke("EnableOppoProfileButton", 0.25f);
    }

    /// <summary>
    /// Writes a one-line snapshot of button, collider and hand state, then asks each card to log
    /// itself with its hand index. On a timeout the per-card logs are skipped. The top discard, the
    /// last list element, logs with index 99, and an empty discard list is skipped.
    /// </summary>
    public void HandleUserReportLogs(bool timeout=false)
    {
        Debug.Log("DebugVers: " + MonoSingleton<UltimateController>.Instance.DebugVersion + " - Knock: " + knockButton.activeSelf + " - Gin: " + ginButton.activeSelf + " - Pass: " + passButton.activeSelf + " - GameState: " + MonoSingleton<UltimateController>.Instance.gameState + " - CardCount: " + MonoSingleton<UltimateController>.Instance.myCards.Count + " - DeckCollider: " + deckCollider.enabled + " - PileNewCardFlag: " + PileNewCard.flag + " - DiscardPileCollider: " + discardCollider.enabled + " - HoldingCard: " + MonoSingleton<UltimateController>.Instance.holdingCard);

        if(!timeout)
        {
            for(int i = 0; i < MonoSingleton<UltimateController>.Instance.myCards.Count; i++)
                MonoSingleton<UltimateController>.Instance.myCards[i].GetComponent<Cards>().HandleUserReportLogs(i);
        }

        if(MonoSingleton<UltimateController>.Instance.discards.Count > 0)
        {
            MonoSingleton<UltimateController>.Instance.discards[MonoSingleton<UltimateController>.Instance.discards.Count - 1].GetComponent<Cards>().HandleUserReportLogs(99);
        }
    }

    /// <summary>
    /// Sends targetPlayerId and requestAction as FRIEND_REQUEST attributes; the reply is not
    /// examined.
    /// </summary>
    void FriendRequest(string userId, string action)
    {
        var data = new List<EventAttribute>();
        EventAttribute a;
        a = new EventAttribute();
        a.key = "targetPlayerId";
        a.value = userId;
        data.Add(a);

        a = new EventAttribute();
        a.key = "requestAction";
        a.value = action;
        data.Add(a);

        RequestClass.GSRequest
        (
            "FRIEND_REQUEST",
            data,
            (response) =>
            {
                return;
            }
        );
    }

    /// <summary>
    /// Every card tagged "Moving" is released: its collider is disabled, its touch state cleared,
    /// and holdingCard reset. Its sorting order becomes j*3+3, so slot 0 gets 3 and slot 4 gets 15.
    /// It is then moved back over 0.1 s to slot j. The slot comes from the 10-card layout when the
    /// hand has exactly 10 cards, and from the 11-card layout for any other count.
    /// </summary>
    void CheckHoldingCard()
    {
        for (int j = 0; j < MonoSingleton<UltimateController>.Instance.myCards.Count; j++)
        {
            if (MonoSingleton<UltimateController>.Instance.myCards[j].tag == "Moving")
            {
                MonoSingleton<UltimateController>.Instance.myCards[j].GetComponent<BoxCollider2D>().enabled = false;
                MonoSingleton<UltimateController>.Instance.myCards[j].GetComponent<Cards>().touchedObject = null;
                MonoSingleton<UltimateController>.Instance.myCards[j].GetComponent<Cards>()._isTouched = false;
                MonoSingleton<UltimateController>.Instance.holdingCard = false;
                MonoSingleton<UltimateController>.Instance.myCards[j].GetComponent<Cards>().IncreasesortingOrder(j * 3 + 3);
                if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10)
                    StartCoroutine(MoveRotateNoLock(MonoSingleton<UltimateController>.Instance.myCards[j], cardPositions[j], cardRotations[j], "OnHand", false, 0.1f));
                else
                    StartCoroutine(MoveRotateNoLock(MonoSingleton<UltimateController>.Instance.myCards[j], cardPositions11[j], cardRotations11[j], "OnHand", false, 0.1f));
            }
        }
    }

    /// <summary>
    /// GameEndHelper runs 0.1 s later through Invoke by name, so renaming it stops the end screen
    /// from appearing.
    /// </summary>
    private void GameEnd()
    {
        Invoke("GameEndHelper", 0.1f);
    }

    /// <summary>
    /// Resetting PlayerFindingState to 0 means a cancel pressed from the end screen takes the
    /// before-match-found path of FindingPlayersCancelButton.
    /// </summary>
    void GameEndHelper()
    {
        MonoSingleton<UltimateController>.Instance.PlayerFindingState = 0;
        MonoSingleton<UltimateController>.Instance.GameEndForJackpot = true;
        MonoSingleton<UltimateController>.Instance.GinKnockTimeoutFlag = false;

        _isFirstRound = false;
        inGameCountDown.waitSec = 30;

        Debug.Log("game end helper");
        if (MonoSingleton<UltimateController>.Instance.settingsClass.vibration)
            Handheld.Vibrate();

        MonoSingleton<UltimateController>.Instance.isGameEnd = true;
        // holdingCard stays set while the end screen is up, the same flag the profile panel and
        // settings raise.
        MonoSingleton<UltimateController>.Instance.holdingCard = true;

        BugReportButton.SetActive(false);

        endScreenRounds.GetComponent<Animator>().Play("New State");
        
        oppoProfileButton.gameObject.SetActive(false);
        oppoProfileButton2.gameObject.SetActive(false);

        // The screen-space canvas is raised to sorting order 5000 so it draws above the other
        // canvases while the end screen shows.
        canvasScreenSpace.GetComponent<Canvas>().sortingOrder = 5000;

        EndGameScreen.SetActive(true);

        endScreenCanvas2.SetActive(true);

        endScreenCanvas2.GetComponent<Animator>().Play("Idle");

        endScreenScoresText.SetActive(true);

        emojiAnimEndGame.Play("New State");

        emojiEnemyEndGame.GetComponent<Animator>().Play("New State");

        emojiEnemyEndGame2.GetComponent<Animator>().Play("New State");

        emojiPlayerEndGame2.GetComponent<Animator>().Play("New State");

        emojiPlayerEndGame.GetComponent<Animator>().Play("New State");

        emojiOpenEndGame = false;

        // The local gold is replaced with the server's value from packet103 before the panels are
        // filled.
        MonoSingleton<UltimateController>.Instance.playerProfileClass.gold = MonoSingleton<UltimateController>.Instance.packet103.me.profile.gold;
        
        int roundCount = MonoSingleton<UltimateController>.Instance.packet103.rounds.Count;
        int r = 0;
        int myEndScore = 0;
        int oppoEndScore = 0;

        // Each round's score goes to whoever won it. Any winner value other than my peerId counts
        // for the opponent. Rounds (me 20, opponent 15, me 10) give 30 and 15.
        for(; r < roundCount; ++r)
        {
            if(MonoSingleton<UltimateController>.Instance.packet103.rounds[r].winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
            {
                myEndScore += MonoSingleton<UltimateController>.Instance.packet103.rounds[r].score;
            }
            else
            {
                oppoEndScore += MonoSingleton<UltimateController>.Instance.packet103.rounds[r].score;
            }
        }

        MonoSingleton<UltimateController>.Instance.myEndScore = myEndScore;
        MonoSingleton<UltimateController>.Instance.oppoEndScore = oppoEndScore;

        // Both players show the same target score after " / ": singlePlayerClass.score in a game
        // against the computer, gameEndScore otherwise.
        if (MonoSingleton<UltimateController>.Instance.noServerGame)
        {
            endScreenPlayerScoreText2.text = " / " + MonoSingleton<UltimateController>.Instance.singlePlayerClass.score;
            endScreenEnemyScoreText2.text = " / " + MonoSingleton<UltimateController>.Instance.singlePlayerClass.score;
        }
        else
        {
            endScreenPlayerScoreText2.text = " / " + MonoSingleton<UltimateController>.Instance.gameEndScore;
            endScreenEnemyScoreText2.text = " / " + MonoSingleton<UltimateController>.Instance.gameEndScore;
        }

        InsertPlayerInfoEndGame();

        // The cast applies before the division, so milliseconds are truncated to whole seconds.
        // For example, 15500 gives a 14-second countdown and a 15-second end coroutine. Both are
        // held in fields as well as started.
        countdown = CountDown((int)MonoSingleton<UltimateController>.Instance.packet103.autoPlayMillis / 1000 - 1);
        endCoroutine = EndCoroutine((int)MonoSingleton<UltimateController>.Instance.packet103.autoPlayMillis / 1000);
        StartCoroutine(endCoroutine);
        StartCoroutine(countdown);
        
        // The detailed score breakdown is scheduled 2.2 s later for every result except a tie.
        if(MonoSingleton<UltimateController>.Instance.packet103.endResult != gameEnds.Tie)
        {
            Invoke("DetailedScore", 2.2f);
        }

        // Winner effects are hidden here on both end-game profiles.
        MyProfileEndGame.WinnerEffect.SetActive(false);
        EnemyProfileEndGame.WinnerEffect.SetActive(false);

        // A completed game shows the leave button and a green "Next GAME" label, and counts the
        // game. It also moves dailyWin by the bet: plus bet for a win, minus bet otherwise. A
        // round that does not end the game hides the leave button and shows an amber "Next ROUND"
        // label instead.
        if (MonoSingleton<UltimateController>.Instance.packet103.gameCompleted)
        {
            MonoSingleton<UltimateController>.Instance.isNewPlayer = false;
            MonoSingleton<UltimateController>.Instance.GameCount++;
            LeaveGameButton.SetActive(true);
            nextRoundText.text = "    <size=25>Next</size>\n GAME\n<size=30>STARTS IN:</size>";
            nextRoundText.color = new Color(0.6117647f, 0.99215686f, 0.6784314f);

            if (MonoSingleton<UltimateController>.Instance.noServerGame)
            {
                MonoSingleton<UltimateController>.Instance.singlePlayerClass.gameCounter++;
            }

            gameStartEvent = true;

            if (!MonoSingleton<UltimateController>.Instance.noServerGame)
            {
                googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("MultiPlayer")
                                    .SetEventAction("GameEnd"));

                googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("MultiPlayer")
                                    .SetEventAction("RoundEnd"));
            }
            else
            {
                // Games against the computer tag both events Win or Lose by comparing the game
                // winner with the local peerId.
                if (MonoSingleton<UltimateController>.Instance.packet103.winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
                {
                    googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("SinglePlayer")
                                    .SetEventAction("GameEnd")
                                    .SetEventLabel("Win"));

                    googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("SinglePlayer")
                                    .SetEventAction("RoundEnd")
                                    .SetEventLabel("Win"));
                }
                else
                {
                    googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("SinglePlayer")
                                    .SetEventAction("GameEnd")
                                    .SetEventLabel("Lose"));

                    googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("SinglePlayer")
                                    .SetEventAction("RoundEnd")
                                    .SetEventLabel("Lose"));
                }
            }

            if (MonoSingleton<UltimateController>.Instance.packet103.winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
                MonoSingleton<UltimateController>.Instance.dailyWin += MonoSingleton<UltimateController>.Instance.bet;
            else
                MonoSingleton<UltimateController>.Instance.dailyWin -= MonoSingleton<UltimateController>.Instance.bet;
        }
        else //if round ends but game is not completed
        {
            LeaveGameButton.SetActive(false);
            nextRoundText.text = "    <size=25>Next</size>\nROUND\n<size=30>STARTS IN:</size>";
            nextRoundText.color = new Color(0.98039216f, 0.7607843f, 0.12941177f);

            if (!MonoSingleton<UltimateController>.Instance.noServerGame)
            {
                googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("MultiPlayer")
                                    .SetEventAction("RoundEnd"));
            }
            else
            {
                // A mid-game round is labelled from the running totals above; equal totals, such
                // as 20 and 20, count as Lose.
                if (MonoSingleton<UltimateController>.Instance.myEndScore > MonoSingleton<UltimateController>.Instance.oppoEndScore)
                {
                    googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("SinglePlayer")
                                    .SetEventAction("RoundEnd")
                                    .SetEventLabel("Win"));
                }
                else
                {
                    googleAnalytics.LogEvent(new EventHitBuilder()
                                    .SetEventCategory("SinglePlayer")
                                    .SetEventAction("RoundEnd")
                                    .SetEventLabel("Lose"));
                }
            }
            gameStartEvent = false;
        }

        // The Gin animation plays only when the result is Gin and the local player won.
        if(MonoSingleton<UltimateController>.Instance.packet103.endResult == gameEnds.Gin && MonoSingleton<UltimateController>.Instance.packet103.winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
        {
            ginAnim.gameObject.SetActive(true);
            ginAnim.Play("Gin");
            Debug.Log("GinAnim Played");
        }

        MiddleButtonAnim.Play("Idle");
    }

    /// <summary>
    /// Fills both the game-end and round-end panel pairs from packet103. The jackpot shows
    /// packet103.me.jackpot when it is non-zero, and otherwise a tenth of the bet, so a bet of 1000
    /// shows 100.
    /// </summary>
    void InsertPlayerInfoEndGame()
    {
        Debug.Log("insert player info end game ns");

        InsertPlayerInfoEndGameHelper(MyProfileEndGame, EnemyProfileEndGame);
        InsertPlayerInfoEndGameHelper(MyProfileEndGameRound, EnemyProfileEndGameRound);
        
        if(MonoSingleton<UltimateController>.Instance.packet103.me.jackpot != 0)
        {
            Utilities.InsertGold(jackpotText.gameObject, MonoSingleton<UltimateController>.Instance.packet103.me.jackpot);
        }
        else
        {
            Utilities.InsertGold(jackpotText.gameObject, MonoSingleton<UltimateController>.Instance.bet / 10);
        }
    }

    /// <summary>
    /// Fills the local and opponent panels in the same way. Level and name come from packet103. The
    /// avatar is loaded from imageUrl when it is non-empty, and otherwise from the Resources sprite
    /// named by avatarId. Frame and charm are always loaded from Resources by id. Resources.Load
    /// returns null for a missing path, so an unknown id leaves that image with no sprite.
    /// </summary>
    void InsertPlayerInfoEndGameHelper(ProfileItem myProfile, ProfileItem enemyProfile)
    {
        myProfile.LevelText.text = MonoSingleton<UltimateController>.Instance.packet103.me.profile.level.ToString();

        if(MonoSingleton<UltimateController>.Instance.packet103.me.profile.imageUrl != null && MonoSingleton<UltimateController>.Instance.packet103.me.profile.imageUrl != string.Empty)
        {
            // The image load runs as a coroutine on this component, so the avatar changes only
            // after the download completes.
            StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.packet103.me.profile.imageUrl, myProfile.Avatar.gameObject));
        }
        else
        {
            myProfile.Avatar.sprite = Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.packet103.me.profile.avatarId, typeof(Sprite)) as Sprite;
        }
        
        myProfile.Frame.sprite = Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.packet103.me.profile.frameId, typeof(Sprite)) as Sprite;
        myProfile.Charm.sprite = Resources.Load("Profile/Charms/" + MonoSingleton<UltimateController>.Instance.packet103.me.profile.charmId, typeof(Sprite)) as Sprite;

        Utilities.InsertName(MonoSingleton<UltimateController>.Instance.packet103.me.profile.displayName, myProfile.NameText.gameObject);
        Utilities.InsertGold(myProfile.GoldText.gameObject, MonoSingleton<UltimateController>.Instance.packet103.me.profile.gold);

        enemyProfile.LevelText.text = MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.level.ToString();

        if (MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.imageUrl != null && MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.imageUrl != string.Empty)
        {
            StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.imageUrl, enemyProfile.Avatar.gameObject));
        }
        else
        {
            enemyProfile.Avatar.sprite = Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.avatarId, typeof(Sprite)) as Sprite;
        }
        
        enemyProfile.Frame.sprite = Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.frameId, typeof(Sprite)) as Sprite;
        enemyProfile.Charm.sprite = Resources.Load("Profile/Charms/" + MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.charmId, typeof(Sprite)) as Sprite;

        Utilities.InsertName(MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.displayName, enemyProfile.NameText.gameObject);
        Utilities.InsertGold(enemyProfile.GoldText.gameObject, MonoSingleton<UltimateController>.Instance.packet103.opponent.profile.gold);
    }
}

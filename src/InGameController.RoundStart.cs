/*
 * Prepares the table for each multiplayer game or round of the card game. InitializePlayers is the
 * entry point. It clears card objects left from the last round and logs an analytics event. It
 * then calls InitHelper to reset shared state on the UltimateController singleton and hide
 * end-of-round UI, and InsertPlayerInfo to fill both players' names, gold, levels, avatars and
 * opponent stats from rtPacket1001. Finally it spawns the opening discard and ten hand cards from
 * CardArray, which LoadCardFronts must have filled beforehand, and animates the deal.
 * InsertCountdowns and its resume variant start the turn timer for the side named by rtPacket1001
 * or by the saved gameState, and the gameStartEvent flag separates a new game from a later round
 * for scores, gold and analytics.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.RT;
using UnityEngine.UI;
using DG.Tweening;
using GameSparks.Core;
using GameSparks.Api.Requests;
using UnityEngine.Purchasing;
using Facebook.Unity;

public partial class InGameController : MonoBehaviour
{
     /// <summary>
     /// Fills CardArray[0..51] with card-front prefabs from the Resources folder
     /// cards_&lt;version&gt;, in four blocks of 13, one per name prefix in the order sinek, karo,
     /// kupa, maca. Within a block the offset is Ace 0, the numbers 2 to 10 at offsets 1 to 9, then
     /// Joker 10, Queen 11 and King 12, so karo7 lands at 13 + 6 = 19. A missing prefab leaves a
     /// null slot because the as cast yields null, and CardArray must already have 52 slots.
     /// </summary>
     void LoadCardFronts(string version)
    {
        CardArray[0] = Resources.Load("cards_" + version + "/sinekAce_" + version, typeof(GameObject)) as GameObject;
        CardArray[1] = Resources.Load("cards_" + version + "/sinek2_" + version, typeof(GameObject)) as GameObject;
        CardArray[2] = Resources.Load("cards_" + version + "/sinek3_" + version, typeof(GameObject)) as GameObject;
        CardArray[3] = Resources.Load("cards_" + version + "/sinek4_" + version, typeof(GameObject)) as GameObject;
        CardArray[4] = Resources.Load("cards_" + version + "/sinek5_" + version, typeof(GameObject)) as GameObject;
        CardArray[5] = Resources.Load("cards_" + version + "/sinek6_" + version, typeof(GameObject)) as GameObject;
        CardArray[6] = Resources.Load("cards_" + version + "/sinek7_" + version, typeof(GameObject)) as GameObject;
        CardArray[7] = Resources.Load("cards_" + version + "/sinek8_" + version, typeof(GameObject)) as GameObject;
        CardArray[8] = Resources.Load("cards_" + version + "/sinek9_" + version, typeof(GameObject)) as GameObject;
        CardArray[9] = Resources.Load("cards_" + version + "/sinek10_" + version, typeof(GameObject)) as GameObject;
        CardArray[10] = Resources.Load("cards_" + version + "/sinekJoker_" + version, typeof(GameObject)) as GameObject;
        CardArray[11] = Resources.Load("cards_" + version + "/sinekQueen_" + version, typeof(GameObject)) as GameObject;
        CardArray[12] = Resources.Load("cards_" + version + "/sinekKing_" + version, typeof(GameObject)) as GameObject;

        CardArray[13] = Resources.Load("cards_" + version + "/karoAce_" + version, typeof(GameObject)) as GameObject;
        CardArray[14] = Resources.Load("cards_" + version + "/karo2_" + version, typeof(GameObject)) as GameObject;
        CardArray[15] = Resources.Load("cards_" + version + "/karo3_" + version, typeof(GameObject)) as GameObject;
        CardArray[16] = Resources.Load("cards_" + version + "/karo4_" + version, typeof(GameObject)) as GameObject;
        CardArray[17] = Resources.Load("cards_" + version + "/karo5_" + version, typeof(GameObject)) as GameObject;
        CardArray[18] = Resources.Load("cards_" + version + "/karo6_" + version, typeof(GameObject)) as GameObject;
        CardArray[19] = Resources.Load("cards_" + version + "/karo7_" + version, typeof(GameObject)) as GameObject;
        CardArray[20] = Resources.Load("cards_" + version + "/karo8_" + version, typeof(GameObject)) as GameObject;
        CardArray[21] = Resources.Load("cards_" + version + "/karo9_" + version, typeof(GameObject)) as GameObject;
        CardArray[22] = Resources.Load("cards_" + version + "/karo10_" + version, typeof(GameObject)) as GameObject;
        CardArray[23] = Resources.Load("cards_" + version + "/karoJoker_" + version, typeof(GameObject)) as GameObject;
        CardArray[24] = Resources.Load("cards_" + version + "/karoQueen_" + version, typeof(GameObject)) as GameObject;
        CardArray[25] = Resources.Load("cards_" + version + "/karoKing_" + version, typeof(GameObject)) as GameObject;

        CardArray[26] = Resources.Load("cards_" + version + "/kupaAce_" + version, typeof(GameObject)) as GameObject;
        CardArray[27] = Resources.Load("cards_" + version + "/kupa2_" + version, typeof(GameObject)) as GameObject;
        CardArray[28] = Resources.Load("cards_" + version + "/kupa3_" + version, typeof(GameObject)) as GameObject;
        CardArray[29] = Resources.Load("cards_" + version + "/kupa4_" + version, typeof(GameObject)) as GameObject;
        CardArray[30] = Resources.Load("cards_" + version + "/kupa5_" + version, typeof(GameObject)) as GameObject;
        CardArray[31] = Resources.Load("cards_" + version + "/kupa6_" + version, typeof(GameObject)) as GameObject;
        CardArray[32] = Resources.Load("cards_" + version + "/kupa7_" + version, typeof(GameObject)) as GameObject;
        CardArray[33] = Resources.Load("cards_" + version + "/kupa8_" + version, typeof(GameObject)) as GameObject;
        CardArray[34] = Resources.Load("cards_" + version + "/kupa9_" + version, typeof(GameObject)) as GameObject;
        CardArray[35] = Resources.Load("cards_" + version + "/kupa10_" + version, typeof(GameObject)) as GameObject;
        CardArray[36] = Resources.Load("cards_" + version + "/kupaJoker_" + version, typeof(GameObject)) as GameObject;
        CardArray[37] = Resources.Load("cards_" + version + "/kupaQueen_" + version, typeof(GameObject)) as GameObject;
        CardArray[38] = Resources.Load("cards_" + version + "/kupaKing_" + version, typeof(GameObject)) as GameObject;

        CardArray[39] = Resources.Load("cards_" + version + "/macaAce_" + version, typeof(GameObject)) as GameObject;
        CardArray[40] = Resources.Load("cards_" + version + "/maca2_" + version, typeof(GameObject)) as GameObject;
        CardArray[41] = Resources.Load("cards_" + version + "/maca3_" + version, typeof(GameObject)) as GameObject;
        CardArray[42] = Resources.Load("cards_" + version + "/maca4_" + version, typeof(GameObject)) as GameObject;
        CardArray[43] = Resources.Load("cards_" + version + "/maca5_" + version, typeof(GameObject)) as GameObject;
        CardArray[44] = Resources.Load("cards_" + version + "/maca6_" + version, typeof(GameObject)) as GameObject;
        CardArray[45] = Resources.Load("cards_" + version + "/maca7_" + version, typeof(GameObject)) as GameObject;
        CardArray[46] = Resources.Load("cards_" + version + "/maca8_" + version, typeof(GameObject)) as GameObject;
        CardArray[47] = Resources.Load("cards_" + version + "/maca9_" + version, typeof(GameObject)) as GameObject;
        CardArray[48] = Resources.Load("cards_" + version + "/maca10_" + version, typeof(GameObject)) as GameObject;
        CardArray[49] = Resources.Load("cards_" + version + "/macaJoker_" + version, typeof(GameObject)) as GameObject;
        CardArray[50] = Resources.Load("cards_" + version + "/macaQueen_" + version, typeof(GameObject)) as GameObject;
        CardArray[51] = Resources.Load("cards_" + version + "/macaKing_" + version, typeof(GameObject)) as GameObject;
    }
    /// <summary>
    /// Resets per-round state before a deal, most of it on the UltimateController singleton, so
    /// anything else reading those flags or lists sees the reset at once. All four countdowns, own
    /// and opponent in both the server and no-server variants, are stopped before any other state
    /// is touched.
    /// </summary>
    void InitHelper()
    {

        // packet103 may be unset, hence the null check; only its gameCompleted flag is cleared
        // here.
        if (UltimateController.Instance.packet103 != null)
        {
            UltimateController.Instance.packet103.gameCompleted = false;
        }
        UltimateController.Instance.StopNoServerGameCountDown();
        UltimateController.Instance.StopNoServerGameCountDownenemy();

        UltimateController.Instance.StopCountDown();
        UltimateController.Instance.StopCountDownEnemy();
        PileNewCard.flag = true;
        UltimateController.Instance.waitForAnim = false;
        UltimateController.Instance.isGameEnd = false;
        UltimateController.Instance.GinKnockTimeoutFlag = false;

        LineMe.SetActive(false);
        LineEnemy.SetActive(false);
        jackpotAnim.gameObject.SetActive(false);


        // The skip button's first child holds four children: 0 and 2 are made fully opaque and 1
        // and 3 are hidden, restoring the state that goes with skipCount 0 and the "0/2" label set
        // below.
        skipButton.transform.GetChild(0).GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
        skipButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        skipButton.transform.GetChild(0).GetChild(2).GetComponent<CanvasGroup>().alpha = 1f;
        skipButton.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);

        UltimateController.Instance.inGameBugflag = true;


        UltimateController.Instance.isFirstGame = true;
        skipCount = 0;
        skipButton.SetActive(false);
        skipButtonText.text = "0/2";
        skipButton.transform.GetChild(0).GetComponent<Button>().interactable = true;

        UltimateController.Instance.hasOpponentDrewCard = false;
        UltimateController.Instance.hasOpponentPassed = false;
        // The turn timer length goes back to 20 before any countdown is started for the round.
        inGameCountDown.waitSec = 20;
        // Score label source: in a no-server game a new player sees a fixed "50" and other players
        // the stored single-player score string; otherwise the numeric gameEndScore is shown.
        if (UltimateController.Instance.noServerGame)
        {
            if (UltimateController.Instance.isNewPlayer)
            {
                scoreText2.text = "50";
            }
            else
            {
                scoreText2.text = UltimateController.Instance.singlePlayerClass.score;
            }
        }
        else
        {
            scoreText2.text = UltimateController.Instance.gameEndScore.ToString();
        }
        onePass = true;

        noServerTie = true;

        // Records the round start in Unity game time, seconds since the app started.
        timeOffset = Time.time;

        // The four card lists are replaced rather than cleared, so code still holding an old list
        // keeps its old contents; InitializePlayers destroys the old card objects before this
        // runs.
        UltimateController.Instance.enemyCard = new List<GameObject>();
        UltimateController.Instance.myCards = new List<GameObject>();
        UltimateController.Instance.discards = new List<GameObject>();
        UltimateController.Instance.enemyDeadwoods = new List<GameObject>();

        UltimateController.Instance.holdingCard = false;

        UltimateController.Instance.cardSortingOrder = 3;

        enemySets = new List<List<GameObject>>();

        enemyScore = 0;

        timeoutCount = 0;

        Destroy(scoreInstantiated);

        endScreenRounds.SetActive(false);

        enemyDetailedScores.gameObject.SetActive(false);
        playerDetailedScores.gameObject.SetActive(false);
        specialDetailedScoreInfo.gameObject.SetActive(false);


        specialDetailedScoreValue.gameObject.SetActive(false);

        endScreenCanvas2.SetActive(false);

        endScreenCanvasWinner.SetActive(false);

        // The screen-space canvas gets sorting order 5000, well above the card orders this file
        // assigns, which run from 3 to 30.
        canvasScreenSpace.GetComponent<Canvas>().sortingOrder = 5000;

        oppoProfileButton.gameObject.SetActive(true);
        oppoProfileButton2.gameObject.SetActive(true);

        EndGameScreen.SetActive(false);

        endScreenCountDownText.gameObject.SetActive(false);

        endScreenScoresText.SetActive(false);
        BugReportButton.SetActive(true);
        // Runs last, after both opponent profile buttons above were re-enabled.
        CheckOppoFriendship();
    }
    /// <summary>
    /// Reads the local player from playerProfileClass and the opponent from
    /// rtPacket1001.otherProfile, so rtPacket1001 must be set before the call.
    /// </summary>
    void InsertPlayerInfo()
    {
        
        Utilities.InsertName(UltimateController.Instance.playerProfileClass.displayName, PlayerNameText);
        Utilities.InsertName(UltimateController.Instance.rtPacket1001.otherProfile.displayName, EnemyNameText);
        
        // On a new game both scores start at "0"; on a later round the running totals myEndScore
        // and oppoEndScore carry over.
        if (!gameStartEvent)
        {
            scorePlayer.GetComponent<Text>().text = UltimateController.Instance.myEndScore.ToString();
            scoreEnemy.GetComponent<Text>().text = UltimateController.Instance.oppoEndScore.ToString();
        }
        else
        {
            scorePlayer.GetComponent<Text>().text = "0";
            scoreEnemy.GetComponent<Text>().text = "0";
        }
        // The bet is taken from the local gold total only when gameStartEvent is true, and before
        // the gold label is drawn, so the label shows the balance after the stake.
        // InitializePlayers calls this every round, so gameStartEvent must be true only for the
        // first round or the bet is taken again.
        if (gameStartEvent)
        {
            UltimateController.Instance.playerProfileClass.gold -= UltimateController.Instance.bet;
        }
        
        Utilities.InsertGold(PlayerGoldText, UltimateController.Instance.playerProfileClass.gold);
        Utilities.InsertGold(EnemyGoldText, UltimateController.Instance.rtPacket1001.otherProfile.gold);
        PlayerLevelText.text = UltimateController.Instance.playerProfileClass.level.ToString();
        EnemyLevelText.text = UltimateController.Instance.rtPacket1001.otherProfile.level.ToString();

        // A non-empty imageUrl loads the picture through a coroutine into both avatar slots, so
        // the sprite appears later. Otherwise a built-in avatar is loaded by avatarId. Frame and
        // charm always come from Resources by id.
        if (UltimateController.Instance.playerProfileClass.imageUrl != null && UltimateController.Instance.playerProfileClass.imageUrl != string.Empty)
        {
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.playerProfileClass.imageUrl, PlayerAvatar.gameObject));
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.playerProfileClass.imageUrl, ReadyButtonMyAvatar.gameObject));

        }
        else
        {
            PlayerAvatar.sprite = Resources.Load("Profile/Avatars/" + UltimateController.Instance.playerProfileClass.avatarId, typeof(Sprite)) as Sprite;
            ReadyButtonMyAvatar.sprite = Resources.Load("Profile/Avatars/" + UltimateController.Instance.playerProfileClass.avatarId, typeof(Sprite)) as Sprite;
        }
        PlayerFrame.sprite = Resources.Load("Profile/Frames/" + UltimateController.Instance.playerProfileClass.frameId, typeof(Sprite)) as Sprite;
        ReadyButtonMyFrame.sprite = Resources.Load("Profile/Frames/" + UltimateController.Instance.playerProfileClass.frameId, typeof(Sprite)) as Sprite;

        PlayerCharm.sprite = Resources.Load("Profile/Charms/" + UltimateController.Instance.playerProfileClass.charmId, typeof(Sprite)) as Sprite;

        // Unlike the local player, an opponent without an imageUrl gets the fixed avatar_1 sprite,
        // not one chosen by their avatarId.
        if (UltimateController.Instance.rtPacket1001.otherProfile.imageUrl != null && UltimateController.Instance.rtPacket1001.otherProfile.imageUrl != string.Empty)
        {
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.rtPacket1001.otherProfile.imageUrl, EnemyAvatar.gameObject));
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.rtPacket1001.otherProfile.imageUrl, ReadyButtonEnemyAvatar.gameObject));
        }
        else
        {
            EnemyAvatar.sprite = Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite)) as Sprite;
            ReadyButtonEnemyAvatar.sprite = Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite)) as Sprite;
        }
        EnemyFrame.sprite = Resources.Load("Profile/Frames/" + UltimateController.Instance.rtPacket1001.otherProfile.frameId, typeof(Sprite)) as Sprite;
        ReadyButtonEnemyFrame.sprite = Resources.Load("Profile/Frames/" + UltimateController.Instance.rtPacket1001.otherProfile.frameId, typeof(Sprite)) as Sprite;

        EnemyCharm.sprite = Resources.Load("Profile/Charms/" + UltimateController.Instance.rtPacket1001.otherProfile.charmId, typeof(Sprite)) as Sprite;

        infoJackpotText.text = UltimateController.Instance.rtPacket1001.startInfo.jackpot.ToString();
        infoBetText.text = UltimateController.Instance.bet.ToString();

        // Win ratio is a truncated integer percentage of wins over wins plus loses: 7 wins and 3
        // loses give 700 / 10 = 70, shown as "70 %"; 2 wins and 1 lose give 200 / 3 = 66. With no
        // games it stays 0, which also avoids dividing by zero.
        int winratio = 0;

        int playerTotalGames = UltimateController.Instance.rtPacket1001.otherProfile.wins + UltimateController.Instance.rtPacket1001.otherProfile.loses;
        if (playerTotalGames != 0)
        {
            winratio = UltimateController.Instance.rtPacket1001.otherProfile.wins * 100 / playerTotalGames;
        }

        // InsertGold formats plain counts here as well as gold. Slot 0 shows the profile's
        // gamesPlayed, a separate field from the wins and loses the ratio uses.
        Utilities.InsertGold(oppoStats[0].gameObject, UltimateController.Instance.rtPacket1001.otherProfile.gamesPlayed);

        oppoStats[1].text = winratio.ToString() + " %";
        Utilities.InsertGold(oppoStats[2].gameObject, UltimateController.Instance.rtPacket1001.otherProfile.loses);
        Utilities.InsertGold(oppoStats[3].gameObject, UltimateController.Instance.rtPacket1001.otherProfile.gins);
        Utilities.InsertGold(oppoStats[4].gameObject, UltimateController.Instance.rtPacket1001.otherProfile.jackpots);
        Utilities.InsertGold(oppoStats[5].gameObject, UltimateController.Instance.rtPacket1001.otherProfile.currWinStreak);
        Utilities.InsertGold(oppoStatsGold, UltimateController.Instance.rtPacket1001.otherProfile.gold);
        oppoStatsName.GetComponent<Text>().text = UltimateController.Instance.rtPacket1001.otherProfile.displayName;
        oppoStatsLevel.GetComponent<Text>().text = UltimateController.Instance.rtPacket1001.otherProfile.level.ToString();

        if (UltimateController.Instance.rtPacket1001.otherProfile.imageUrl != null && UltimateController.Instance.rtPacket1001.otherProfile.imageUrl != string.Empty)
        {
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.rtPacket1001.otherProfile.imageUrl, oppoStatsAvatar));
        }
        else
        {
            oppoStatsAvatar.GetComponent<Image>().sprite = Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite)) as Sprite;
        }
        oppoStatsFrame.GetComponent<Image>().sprite = Resources.Load("Profile/Frames/" + UltimateController.Instance.rtPacket1001.otherProfile.frameId, typeof(Sprite)) as Sprite;
        oppoStatsCharm.GetComponent<Image>().sprite = Resources.Load("Profile/Charms/" + UltimateController.Instance.rtPacket1001.otherProfile.charmId, typeof(Sprite)) as Sprite;

    }
    /// <summary>
    /// Chooses who moves first from rtPacket1001.turn. When it equals the local peerId, gameState
    /// becomes 0, the middle button plays "PassCome" and the local countdown starts. Otherwise
    /// gameState becomes 4, the button goes to "Idle" and the opponent countdown starts. Both
    /// timers get 0.0f here, whereas the resume path passes the remaining time.
    /// </summary>
    public void InsertCountdowns()
    {
        if (UltimateController.Instance.rtPacket1001.turn == UltimateController.Instance.playerProfileClass.peerId)
        {
            Debug.Log("ben başlıyorum");
            UltimateController.Instance.gameState = 0;
            MiddleButtonAnim.Play("PassCome");
            UltimateController.Instance.WaitServerCountDown(0.0f);
        }
        else
        {
            Debug.Log("rakip başlıyor");
            UltimateController.Instance.gameState = 4;
            MiddleButtonAnim.Play("Idle");
            UltimateController.Instance.WaitServerCountDownEnemy(0.0f);
        }
    }
    /// <summary>
    /// Picks the side from gameState instead of the packet: only state 4 counts as the opponent's
    /// turn, and every other value resumes the local countdown. gameState must therefore still hold
    /// its value from before the pause; resumeTimeLeft is passed through unchanged.
    /// </summary>
    public void InsertCountdownsAfterResume(float resumeTimeLeft)
    {
        if (UltimateController.Instance.gameState != 4)
        {
            Debug.Log("ben devam ediyorum");
            UltimateController.Instance.WaitServerCountDown(resumeTimeLeft);
        }
        else
        {
            Debug.Log("rakip devam ediyor");
            UltimateController.Instance.WaitServerCountDownEnemy(resumeTimeLeft);
        }
    }
    /// <summary>
    /// Starts a game or round, and the order of steps matters. Old card objects are destroyed
    /// before InitHelper replaces the lists that reference them, otherwise they would stay in the
    /// scene with no list pointing at them. GetCardPosInfo runs before the deal loop reads
    /// cardPositions and cardRotations. rtPacket1001 must hold the discard, ten hand cards, the
    /// turn and the opponent profile.
    /// </summary>
    public void InitializePlayers()
    {
        Debug.Log("initialize player");
        HandleEndGameCards(true);
        // The null checks cover the case where no list exists yet. Entries are checked one by one
        // because a card object may already be destroyed.
        if (UltimateController.Instance.enemyCard != null)
        {
            for (int i = 0; i < UltimateController.Instance.enemyCard.Count; i++)
            {
                if (UltimateController.Instance.enemyCard[i] != null)
                {
                    Destroy(UltimateController.Instance.enemyCard[i]);
                }
            }
            UltimateController.Instance.enemyCard = new List<GameObject>();
        }
        if (UltimateController.Instance.myCards != null)
        {
            for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
            {
                if (UltimateController.Instance.myCards[i] != null)
                {
                    Destroy(UltimateController.Instance.myCards[i]);
                }
            }
            UltimateController.Instance.myCards = new List<GameObject>();
        }
        // gameStartEvent also picks the analytics action: "GameStart" for a new game, "RoundStart"
        // for a later round.
        if (gameStartEvent)
        {
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("MultiPlayer").SetEventAction("GameStart"));
        }
        else
        {
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("MultiPlayer").SetEventAction("RoundStart"));
        }

        GetCardPosInfo();
        InitHelper();
        InsertPlayerInfo();

        // These counters are set again after InitHelper. Sorting order restarts at 3, and the
        // remaining-card count 31 is written to the deck label.
        UltimateController.Instance.cardSortingOrder = 3;
        UltimateController.Instance.cardLeftNumber = 31;

        UltimateController.Instance.discards = new List<GameObject>();
        UltimateController.Instance.myCards = new List<GameObject>();

        cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();

        // Opening discard: ServerCardToIndex maps the server card to a CardArray index, and the
        // server cardId is copied onto the Cards component. The "FirstCard" tag sets it apart from
        // other cards.
        GameObject tempDiscard = Instantiate(CardArray[ServerCardToIndex(UltimateController.Instance.rtPacket1001.discard)]);
        tempDiscard.GetComponent<Cards>().cardId = UltimateController.Instance.rtPacket1001.discard.cardId;
        tempDiscard.tag = "FirstCard";

        // Position and tilt are stored again as basePos and baseRotation, giving the card a home
        // pose of (4.65, 1.31) turned -24 degrees. It takes sorting order 3, and the shared
        // counter then moves to 6.
        tempDiscard.transform.localPosition = new Vector3(4.65f, 1.31f, 0f);
        tempDiscard.transform.localEulerAngles = new Vector3(0f, 0f, -24f);

        tempDiscard.GetComponent<Cards>().basePos = new Vector3(4.65f, 1.31f, 0f);
        tempDiscard.GetComponent<Cards>().baseRotation = new Vector3(0f, 0f, -24f);

        tempDiscard.GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
        UltimateController.Instance.cardSortingOrder += 3;
        UltimateController.Instance.discards.Add(tempDiscard);


        // Deals exactly ten hand cards, so handCards must hold at least ten entries. Each card
        // spawns at the discard point (4.65, 1.31), and MoveRotate animates it to its slot with
        // its base pose already stored.
        for (int i = 0; i < 10; i++)
        {

            // The test reads the hand size before this card is added. The other branch places the
            // card with the cardPositions11 and cardRotations11 layouts instead.
            if (UltimateController.Instance.myCards.Count <= 10)
            {
                GameObject tempHandCard = Instantiate(CardArray[ServerCardToIndex(UltimateController.Instance.rtPacket1001.handCards[i])], new Vector3(4.65f, 1.31f, 0f), Quaternion.identity);
                
                tempHandCard.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                tempHandCard.GetComponent<Cards>().cardId = UltimateController.Instance.rtPacket1001.handCards[i].cardId;
                // Depth steps by 0.1 per card, -0.1 for the first and -1.0 for the tenth, so each
                // later card has a lower z than the one before.
                tempHandCard.transform.localPosition = new Vector3(tempHandCard.transform.localPosition.x, tempHandCard.transform.localPosition.y, -(i + 1) * 0.1f);


                // Sorting order is 3i + 3, which gives 3 for the first card and 30 for the tenth
                // and leaves two unused orders between neighbours. The first card shares order 3
                // with the discard.
                tempHandCard.GetComponent<Cards>().IncreasesortingOrder(3 * i + 3);
                tempHandCard.GetComponent<Cards>().basePos = cardPositions[i];
                tempHandCard.GetComponent<Cards>().baseRotation = cardRotations[i];
                UltimateController.Instance.myCards.Add(tempHandCard);

                // The start delay is (i - 1) × 3.5/60 seconds, so each card leaves about 0.058 s
                // after the previous one: i = 1 starts at 0 and i = 9 at about 0.467 s.
                StartCoroutine(MoveRotate(tempHandCard, cardPositions[i], cardRotations[i], "OnHand", false, true, (i * 3.5f / 60f) - (3.5f / 60f), false));
            }
            else
            {
                GameObject tempHandCard = Instantiate(CardArray[ServerCardToIndex(UltimateController.Instance.rtPacket1001.handCards[i])], new Vector3(4.65f, 1.31f, 0f), Quaternion.identity);
                tempHandCard.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                tempHandCard.GetComponent<Cards>().cardId = UltimateController.Instance.rtPacket1001.handCards[i].cardId;
                tempHandCard.transform.localPosition = new Vector3(tempHandCard.transform.localPosition.x, tempHandCard.transform.localPosition.y, -(i + 1) * 0.1f);

                tempHandCard.GetComponent<Cards>().IncreasesortingOrder(3 * i + 3);
                tempHandCard.GetComponent<Cards>().basePos = cardPositions11[i];
                tempHandCard.GetComponent<Cards>().baseRotation = cardRotations11[i];
                UltimateController.Instance.myCards.Add(tempHandCard);
                StartCoroutine(MoveRotate(tempHandCard, cardPositions11[i], cardRotations11[i], "OnHand", false, true, (i * 3.5f / 60f) - (3.5f / 60f), false));
            }
        }
        // The deal sound plays once, as soon as all ten coroutines are started. The loading screen
        // is then hidden while the cards are still moving.
        soundManager.Play(audioSources.distribute);

        loadingScreen.SetActive(false);
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.RT;

public partial class InGameController : MonoBehaviour
{
    /// <summary>
    /// Named game states. A knock ends the hand in state 5, as the computer's knock does.
    /// </summary>
    static class GameStates
    {
        public const int EndGame = 5;
    }

    /// <summary>
    /// The backend's answer to the end of a game against the computer.
    /// </summary>
    [Serializable]
    public class PacketManagerNoServer
    {
        public PacketManager103 endState;
        public bool gameCompleted;
        public SinglePlayer singlePlayerInfo;
    }

    #region Card identity

    /// <summary>
    /// Server suits are 1 sinek, 2 karo, 3 kupa, 4 maça; any other name gives 0, as the converters
    /// leave it.
    /// </summary>
    static int SuitNumber(string suit)
    {
        if (suit == "sinek")
            return 1;
        if (suit == "karo")
            return 2;
        if (suit == "kupa")
            return 3;
        if (suit == "maça")
            return 4;
        return 0;
    }

    /// <summary>
    /// CardArray index of a server card, in the order LoadCardFronts fills it: blocks of 13 per
    /// suit, Ace first. For example karo 3 (suit 2, rank 3) is 13 + 2 = 15.
    /// </summary>
    public int ServerCardToIndex(CardInfo card)
    {
        return (card.suit - 1) * 13 + card.rank - 1;
    }

    /// <summary>
    /// CardArray index of a card kept in the save of a game against the computer.
    /// </summary>
    int FindIndexNoServer(CardSaveInfo card)
    {
        return (SuitNumber(card.suit) - 1) * 13 + card.value2 - 1;
    }

    public CardInfo ClientCardToServerCard(Cards card)
    {
        CardInfo serverCard = new CardInfo();
        serverCard.cardId = card.cardId;
        serverCard.suit = SuitNumber(card.suit);
        serverCard.rank = card.value2;
        return serverCard;
    }

    /// <summary>
    /// The discard sent with a tie. The tie code passes a blank object when the computer has no
    /// deadwood; that gives an empty card.
    /// </summary>
    CardInfoNoServer ToNoServerCard(GameObject card)
    {
        CardInfoNoServer cardInfo = new CardInfoNoServer();
        Cards cards = card.GetComponent<Cards>();
        if (cards != null)
        {
            cardInfo.cardId = cards.cardId;
            cardInfo.suit = SuitNumber(cards.suit);
            cardInfo.rank = cards.value2;
        }
        return cardInfo;
    }

    /// <summary>
    /// Index in deadwoods of the card a knock or gin throws away: the highest one, which the score
    /// leaves out (the later one on a tie, as CalculateDeadwoodScore takes it).
    /// </summary>
    int FindDiscardCard()
    {
        int index = 0;
        int highest = 0;
        for (int i = 0; i < UltimateController.Instance.deadwoods.Count; i++)
        {
            if (UltimateController.Instance.deadwoods[i].GetComponent<Cards>().value >= highest)
            {
                highest = UltimateController.Instance.deadwoods[i].GetComponent<Cards>().value;
                index = i;
            }
        }
        return index;
    }

    #endregion

    #region Table

    /// <summary>
    /// Takes the hand's slots from the CardPositionChecker on the table, so the hand is laid out
    /// where that script keeps it. Without one the slots stay as they are.
    /// </summary>
    void GetCardPosInfo()
    {
        CardPositionChecker checker = FindObjectOfType<CardPositionChecker>();
        if (checker == null)
            return;
        List<Vector3>[] layouts = checker.GetLayouts();
        cardPositions = new List<Vector3>(layouts[0]);
        cardRotations = new List<Vector3>(layouts[1]);
        cardPositions11 = new List<Vector3>(layouts[2]);
        cardRotations11 = new List<Vector3>(layouts[3]);
    }

    /// <summary>
    /// Destroys the cards on the table that no card list holds any more, such as those of a round
    /// whose lists were already replaced. The CardArray originals are kept.
    /// </summary>
    public void RemoveCards()
    {
        Cards[] cards = FindObjectsOfType<Cards>();
        for (int i = 0; i < cards.Length; i++)
        {
            GameObject card = cards[i].gameObject;
            if (!CardArray.Contains(card) && !UltimateController.Instance.myCards.Contains(card) && !UltimateController.Instance.discards.Contains(card) && !UltimateController.Instance.enemyCard.Contains(card))
                Destroy(card);
        }
    }

    void LockCards()
    {
        for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
            UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = false;
    }

    /// <summary>
    /// Lays the hand out again after Cards moved a card to another slot or out of the hand.
    /// </summary>
    public void HandChanged()
    {
        GoCardPlaces();
    }

    /// <summary>
    /// Update calls this while the hand does not have the size the state asks for: eleven cards to
    /// discard, ten to draw. Cards past the eleventh go, as on the end-game error path, and the
    /// state follows the hand.
    /// </summary>
    void FixCardCountProblem(bool elevenCards)
    {
        int count = UltimateController.Instance.myCards.Count;
        if (count < 10)
            return;
        Debug.Log("fix card count - gameState: " + UltimateController.Instance.gameState + " cardCount: " + count + " eleven expected: " + elevenCards);
        for (int y = count - 1; y > 10; y--)
        {
            Destroy(UltimateController.Instance.myCards[y]);
            UltimateController.Instance.myCards.RemoveAt(y);
        }
        if (UltimateController.Instance.myCards.Count == 11)
        {
            UltimateController.Instance.gameState = 3;
            CheckScore();
        }
        else
        {
            UltimateController.Instance.gameState = 2;
        }
    }

    /// <summary>
    /// The form of MoveRotate the server draws use: network turns the collider back on when the
    /// card lands (a draw the player made); a draw made for him while BEKLE is set stays
    /// untouchable. Every caller moves to a slot, not to the pointer, so toMouse is false.
    /// </summary>
    IEnumerator MoveRotate(GameObject go, Vector3 pos, Vector3 angle, string newTag, bool network, bool toMouse)
    {
        return MoveRotate(go, pos, angle, newTag, network, false, .1f, false);
    }

    #endregion

    #region No server game

    /// <summary>
    /// Deals a fresh game against the computer: the deck is shuffled, each side gets ten cards, one
    /// card lies face up on the pile and the other 31 stay in the deck. whoStarts has the first say
    /// on the face-up card. InitializePlayersNoServerSave is the resumed twin.
    /// </summary>
    public void InitializePlayersNoServer()
    {
        Debug.Log("initialize ns");
        // A new player reaches the table before the backend has sent the game (no score to play to
        // yet); NewUserInitHelper deals once it has.
        if (UltimateController.Instance.singlePlayerClass == null || string.IsNullOrEmpty(UltimateController.Instance.singlePlayerClass.score))
        {
            Debug.Log("initialize ns -- no game yet");
            return;
        }
        HandleEndGameCards(true);
        GetCardPosInfo();
        InitHelper();

        _roundCount = 0;
        cheatPossibility = UltimateController.Instance.singlePlayerClass.bot.cheatPercent;
        InsertPlayerInfoNoServer();

        CardArrayShuffle = new List<GameObject>(CardArray);
        for (int i = CardArrayShuffle.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            GameObject swap = CardArrayShuffle[i];
            CardArrayShuffle[i] = CardArrayShuffle[j];
            CardArrayShuffle[j] = swap;
        }
        UltimateController.Instance.cardArrayIndex = 0;
        UltimateController.Instance.cardSortingOrder = 3;

        // The player's cards fly from the deck to their slots one after another, as in
        // InitializePlayers.
        for (int i = 0; i < 10; i++)
        {
            GameObject temp = Instantiate(CardArrayShuffle[UltimateController.Instance.cardArrayIndex], new Vector3(-4.65f, 0.7f, 0f), Quaternion.identity);
            UltimateController.Instance.cardArrayIndex++;
            temp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            temp.transform.localPosition = new Vector3(temp.transform.localPosition.x, temp.transform.localPosition.y, -(i + 1) * 0.1f);
            temp.GetComponent<Cards>().IncreasesortingOrder(3 * i + 3);
            temp.GetComponent<Cards>().basePos = cardPositions[i];
            temp.GetComponent<Cards>().baseRotation = cardRotations[i];
            UltimateController.Instance.myCards.Add(temp);
            StartCoroutine(MoveRotate(temp, cardPositions[i], cardRotations[i], "OnHand", false, true, (i * 3.5f / 60f) - (3.5f / 60f), false));
        }

        for (int i = 0; i < 10; i++)
        {
            GameObject temp = Instantiate(CardArrayShuffle[UltimateController.Instance.cardArrayIndex], new Vector3(0f, 7f, 0f), Quaternion.identity);
            UltimateController.Instance.cardArrayIndex++;
            temp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            temp.tag = "OnEnemy";
            UltimateController.Instance.enemyCard.Add(temp);
        }

        GameObject pileCard = Instantiate(CardArrayShuffle[UltimateController.Instance.cardArrayIndex]);
        UltimateController.Instance.cardArrayIndex++;
        pileCard.tag = "OnPile";
        pileCard.transform.localPosition = new Vector3(4.65f, 1.31f, 0f);
        pileCard.transform.localEulerAngles = new Vector3(0f, 0f, -24f);
        pileCard.GetComponent<Cards>().basePos = new Vector3(4.65f, 1.31f, 0f);
        pileCard.GetComponent<Cards>().baseRotation = new Vector3(0f, 0f, -24f);
        pileCard.GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
        UltimateController.Instance.cardSortingOrder += 3;
        UltimateController.Instance.discards.Add(pileCard);
        UltimateController.Instance.DiscardPlace();

        // 31 equals 52 - 10 - 10 - 1.
        UltimateController.Instance.cardLeftNumber = 31;
        cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();

        soundManager.Play(audioSources.distribute);
        loadingScreen.SetActive(false);

        // The starter takes the face-up card or passes (state 0); otherwise the computer decides
        // first and the player gets state 1 if it passes.
        if (UltimateController.Instance.whoStarts == UltimateController.Instance.playerProfileClass.peerId)
        {
            UltimateController.Instance.gameState = 0;
            MiddleButtonAnim.Play("PassCome");
            UltimateController.Instance.WaitCountDown(20, false);
        }
        else
        {
            UltimateController.Instance.gameState = 4;
            MiddleButtonAnim.Play("Idle");
            UltimateController.Instance.WaitCountDownEnemy(20, false);
            MakeEnemyMovePass();
        }
    }

    /// <summary>
    /// Starts the game the backend has just made for a player already at the table: the search
    /// pop-up closes and the cards are dealt (Start has told the backend the game started).
    /// </summary>
    void NewUserInitHelper()
    {
        Debug.Log("new user init helper");
        findingPlayersPopUp.SetActive(false);
        UltimateController.Instance.noServerGame = true;
        UltimateController.Instance.noServerCountinue = false;
        InitializePlayersNoServer();
        UltimateController.Instance.inGameBugflag = true;
    }

    /// <summary>
    /// Finishes, on the restored table, a turn that was half played when the game was left.
    /// State 4 is the computer's turn (a saved 10, the player's timeout, is stored as 4): the
    /// player's owed discard is made for him, or the computer draws. A computer holding eleven
    /// cards discards after the table shows (MakeMeMoveAfterResume). The player's own turn goes on
    /// with the resumed countdown.
    /// </summary>
    void NoServerSaveMoves()
    {
        if (UltimateController.Instance.gameState == 4)
        {
            if (UltimateController.Instance.myCards.Count == 11)
                MakeForcedMove();
            else if (UltimateController.Instance.enemyCard.Count == 10)
                MakeEnemyDraw(false, false);
        }
        else if (UltimateController.Instance.gameState == 2 && UltimateController.Instance.myCards.Count == 11)
        {
            UltimateController.Instance.gameState = 3;
        }
        else if (UltimateController.Instance.gameState == 3 && UltimateController.Instance.myCards.Count == 10)
        {
            UltimateController.Instance.gameState = 2;
        }
    }

    /// <summary>
    /// In a game against the computer a text reaction goes to no server: a moment later the
    /// computer answers with a line of the same dialog set (the same line with repeat).
    /// </summary>
    IEnumerator NoServerTextEmojiSend(int dialogIndex, bool repeat)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3f));
        EmoticonManagerText answer = new EmoticonManagerText();
        answer.displayMs = 3000;
        answer.senderId = UltimateController.Instance.singlePlayerClass.bot.peerId;
        answer.dialogType = UltimateController.Instance.dialogs[0].dialogType;
        answer.dialogIndex = repeat ? dialogIndex : UnityEngine.Random.Range(0, UltimateController.Instance.dialogs[0].dialogList.Count);
        ShowEmoji(null, true, answer);
    }

    /// <summary>
    /// The computer's half of the skip: a moment after the skip button shows, it skips too.
    /// </summary>
    IEnumerator NoServerSkip()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
        // A round that started meanwhile has hidden the button.
        if (!skipButton.activeSelf)
            yield break;
        skipButton.GetComponent<Animator>().Play("SkipNotif");
        skipButton.transform.GetChild(0).GetChild(0).GetComponent<CanvasGroup>().alpha = 0.6f;
        skipButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
        AddSkip();
    }

    /// <summary>
    /// The end screen's skip button. Online the server is told and answers for both (Listener,
    /// 112); against the computer the player's half is counted here.
    /// </summary>
    public void SkipButtonPressed()
    {
        skipButton.transform.GetChild(0).GetComponent<Button>().interactable = false;
        if (UltimateController.Instance.noServerGame)
        {
            skipButton.transform.GetChild(0).GetChild(2).GetComponent<CanvasGroup>().alpha = 0.6f;
            skipButton.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
            AddSkip();
        }
        else
        {
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, UltimateController.Instance.playerProfileClass.peerId);
                GSHelper.Instance.GameSparksRt.SendData(210, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("skip message is sent");
            }
        }
    }

    /// <summary>
    /// Counts one side's skip on the button ("1/2"); the second one skips the screen.
    /// </summary>
    void AddSkip()
    {
        skipCount++;
        skipButtonText.text = skipCount + "/2";
        if (skipCount >= 2)
            SkipCompleted();
    }

    /// <summary>
    /// Both sides skipped the end screen: it stops and the next round or game starts at once, as
    /// when its countdown runs out.
    /// </summary>
    public void SkipCompleted()
    {
        Debug.Log("skip completed");
        StopGameEndCoroutines();
        skipButton.SetActive(false);
        HandleEndGameCards(false);
    }

    /// <summary>
    /// The backend refused the end of a game it already holds as completed. The wait and the
    /// turn timers stop and the pop-up offers the way back; knockerPeerId says whose knock it was.
    /// </summary>
    void GameEndError(int knockerPeerId)
    {
        Debug.LogError("ns game end error - knocker: " + knockerPeerId + " - me: " + UltimateController.Instance.singlePlayerClass.player.peerId);
        NoMoreWaitServer(true);
        UltimateController.Instance.StopNoServerGameCountDown();
        UltimateController.Instance.StopNoServerGameCountDownenemy();
        UltimateController.Instance.gameState = -1;
        UltimateController.Instance.packet103.gameCompleted = true;
        GameEndErrorPopUp.SetActive(true);
        GameEndErrorPopUp.GetComponent<Animator>().Play("PopUpCome");
    }

    #endregion

    #region Matchmaking and waits

    /// <summary>
    /// Opens the search pop-up and asks for a new game at the same table: a game against the
    /// computer from the backend (SINGLE_PLAYER_FOUND), or realtime matchmaking. MatchFound goes on.
    /// </summary>
    IEnumerator FindPlayersAgainCoroutine()
    {
        UltimateController.Instance.inGameFindPlayer = true;
        UltimateController.Instance.PlayerFindingState = 0;
        UltimateController.Instance.leaveMatch = false;
        findingPlayersPopUp.SetActive(true);
        findingPlayersCancelButton.SetActive(true);
        // The end screen closes before the request goes out.
        yield return new WaitForSeconds(1f);

        if (UltimateController.Instance.noServerGame)
        {
            MainMenuController.ReqData reqData = new MainMenuController.ReqData();
            reqData.bet = UltimateController.Instance.singlePlayerClass.bet;
            reqData.score = int.Parse(UltimateController.Instance.singlePlayerClass.score);
            reqData.roomId = int.Parse(UltimateController.Instance.singlePlayerClass.roomId);
            reqData.jackpot = UltimateController.Instance.jackpot_rematch;

            List<EventAttribute> requestAttributes = new List<EventAttribute>();
            EventAttribute eventAttribute = new EventAttribute();
            eventAttribute.key = "requestAction";
            eventAttribute.value = "CreateGame";
            requestAttributes.Add(eventAttribute);
            eventAttribute = new EventAttribute();
            eventAttribute.key = "requestData";
            eventAttribute.value = FSerializer.ToJson<MainMenuController.ReqData>(reqData);
            requestAttributes.Add(eventAttribute);
            RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", requestAttributes, (response) =>
            {
            });
        }
        else
        {
            MonoSingleton<GSHelper>.Instance.FindPlayers(UltimateController.Instance.roomIndex_rematch, UltimateController.Instance.score_rematch, UltimateController.Instance.bet, UltimateController.Instance.jackpot_rematch);
        }
    }

    /// <summary>
    /// Listener.matchFoundInGame: the search started at the table found a game. One against the
    /// computer (Listener passes 3) is dealt at once; a realtime one when its start packet comes.
    /// </summary>
    void MatchFound(int isFirstGameMs)
    {
        Debug.Log("in game match found - noServerGame: " + UltimateController.Instance.noServerGame + " - starts in: " + isFirstGameMs);
        leaveLobby = false;
        UltimateController.Instance.inGameFindPlayer = false;
        findingPlayersPopUp.SetActive(false);
        if (UltimateController.Instance.noServerGame)
        {
            NoServerMatchFoundForNewUsers();
        }
        else
        {
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("MultiPlayer").SetEventAction("MatchFound"));
            MonoSingleton<GSHelper>.Instance.CancelMatchmaking(UltimateController.Instance.roomIndex_rematch, UltimateController.Instance.score_rematch, UltimateController.Instance.bet, 0);
            if (UltimateController.Instance.settingsClass.vibration)
                Handheld.Vibrate();
        }
    }

    /// <summary>
    /// UltimateController.waitServer: the player's time ran out in a realtime game. Until the server
    /// plays the turn for him, the buttons and the hand are locked and a dragged card goes back;
    /// NoMoreWaitServer ends it.
    /// </summary>
    private void WaitServer()
    {
        Debug.Log("wait server");
        HandleUserReportLogs(true);
        knockButton.GetComponent<Button>().interactable = false;
        ginButton.GetComponent<Button>().interactable = false;
        sortButton.GetComponent<Button>().interactable = false;
        passButton.GetComponent<Button>().enabled = false;
        CheckHoldingCard();

        oldState = UltimateController.Instance.gameState;
        UltimateController.Instance.oldState = UltimateController.Instance.gameState;
        UltimateController.Instance.BEKLE = true;

        for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
            UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = false;
        deckCollider.enabled = false;
        if (UltimateController.Instance.discards.Count != 0)
            UltimateController.Instance.discards[UltimateController.Instance.discards.Count - 1].GetComponent<BoxCollider2D>().enabled = false;
    }

    /// <summary>
    /// Ends a wait that WaitServer or WaitNoServerGame began: the buttons work again and, with
    /// unlockCards, the hand cards can be picked again.
    /// </summary>
    public void NoMoreWaitServer(bool unlockCards)
    {
        UltimateController.Instance.BEKLE = false;
        knockButton.GetComponent<Button>().interactable = true;
        ginButton.GetComponent<Button>().interactable = true;
        sortButton.GetComponent<Button>().interactable = true;
        passButton.GetComponent<Button>().enabled = true;
        if (!unlockCards)
            return;
        for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
        {
            if (UltimateController.Instance.myCards[i].tag == "OnHand" && !UltimateController.Instance.myCards[i].GetComponent<Cards>().notTouchable)
                UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    /// <summary>
    /// Stops the end screen: its card show, its countdown and the score animations still to run.
    /// </summary>
    public void StopGameEndCoroutines()
    {
        if (endCoroutine != null)
            StopCoroutine(endCoroutine);
        if (countdown != null)
            StopCoroutine(countdown);
        CancelInvoke("GameEndHelper");
        CancelInvoke("DetailedScore");
        CancelInvoke("InitiateScores");
        CancelInvoke("GinAnim");
        CancelInvoke("GinAnimHelper");
        CancelInvoke("AddScores");
        CancelInvoke("AnimStart");
    }

    #endregion
}

/*
 * Rebuilds the card table after the app resumes, either from the server's resume packet or from a
 * locally saved snapshot. Both paths first destroy the card GameObjects held in
 * UltimateController's shared lists and give those lists fresh instances. They then rebuild the
 * top discard and the player's hand from the saved data and restart countdowns. The server path
 * reads rtPacket1001 and shows the score. The snapshot path copies noServerDataLoad back into
 * UltimateController and also rebuilds the deck order and bot hand. It then replays pending moves
 * and, by gameState, either starts a wait countdown or schedules a bot move.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Facebook.Unity;


public partial class InGameController : MonoBehaviour
{
    /// <summary>
    /// Restores the table from the server packet; resumeTimeLeft is handed to
    /// InsertCountdownsAfterResume, and lockCards makes the method call LockCards as its last card
    /// step.
    /// </summary>
    public void InitializeAfterResume(float resumeTimeLeft, bool lockCards)
    {
        Debug.Log("initialize player after resume");


        // HandleEndGameCards runs before the shared card lists are emptied below.
        HandleEndGameCards(true);
        // Each list's non-null card objects are destroyed, then the list is swapped for an empty
        // one so no stale references remain; a null list is left as it is here.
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
        if (UltimateController.Instance.discards != null)
        {
            for (int i = 0; i < UltimateController.Instance.discards.Count; i++)
            {
                if (UltimateController.Instance.discards[i] != null)
                {
                    Destroy(UltimateController.Instance.discards[i]);
                }
            }
            UltimateController.Instance.discards = new List<GameObject>();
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
        // GetCardPosInfo runs before the hand loop below, which reads cardPositions, cardRotations
        // and their eleven-card counterparts.
        RemoveCards();
        GetCardPosInfo();
        InitHelper();
        InsertPlayerInfo();
        // Resume state 4 sends the player to scene 2 and resets the flag to 0. Unity loads the
        // scene on a later frame, so the steps after this branch (hiding the loading screen,
        // locking cards, the pop-up) still run.
        if (UltimateController.Instance.ResumeGameState == 4)
        {
            Debug.Log("end game -- end game screen time is over");
            UltimateController.Instance.ResumeGameState = 0;

            SceneManager.LoadScene(2);
        }
        else
        {
            // In gameState 2, any visible knock or gin button plays its exit animation and is
            // hidden.
            if (UltimateController.Instance.gameState == 2)
            {
                if (knockButton.activeSelf)
                {
                    MiddleButtonAnim.Play("KnockGo");
                    knockButton.SetActive(false);
                }
                if (ginButton.activeSelf)
                {
                    MiddleButtonAnim.Play("GinGo");
                    ginButton.SetActive(false);
                }
            }

            scorePlayer.GetComponent<Text>().text = UltimateController.Instance.myEndScore.ToString();

            scoreEnemy.GetComponent<Text>().text = UltimateController.Instance.oppoEndScore.ToString();

            // The sorting counter restarts at 3. The discard pile card takes 3 and moves the
            // counter to 6. These two list resets also cover lists that were null above.
            UltimateController.Instance.cardSortingOrder = 3;
            UltimateController.Instance.discards = new List<GameObject>();
            UltimateController.Instance.myCards = new List<GameObject>();
            UltimateController.Instance.passCalled = false;
            cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();
            // A discard is drawn only when the packet has one and its suit is not -1; otherwise
            // the pile stays empty.
            if (UltimateController.Instance.rtPacket1001.discard != null
                && UltimateController.Instance.rtPacket1001.discard.suit != -1)
            {
                // ServerCardToIndex turns the packet card into an index into CardArray. The pile
                // card sits at a fixed spot tilted -24 degrees, and basePos and baseRotation
                // record that same pose on the card.
                GameObject pileCard = Instantiate(CardArray[ServerCardToIndex(UltimateController.Instance.rtPacket1001.discard)]);
                pileCard.GetComponent<Cards>().cardId = UltimateController.Instance.rtPacket1001.discard.cardId;
                pileCard.tag = "FirstCard";
                pileCard.transform.localPosition = new Vector3(4.65f, 1.31f, 0f);
                pileCard.transform.localEulerAngles = new Vector3(0, 0, -24);
                pileCard.GetComponent<Cards>().basePos = new Vector3(4.65f, 1.31f, 0f);
                pileCard.GetComponent<Cards>().baseRotation = new Vector3(0, 0, -24);
                // The pile card gets the current order and the counter advances by 3, keeping the
                // next card drawn above it.
                pileCard.GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
                UltimateController.Instance.cardSortingOrder += 3;
                UltimateController.Instance.discards.Add(pileCard);
            }

            //Print cards in hands
            for (int i = 1; i <= UltimateController.Instance.rtPacket1001.handCards.Count; i++)
            {
                // The layout follows the packet's hand size: a hand of up to ten cards uses the
                // ten-card layout, an eleven-card hand uses cardPositions11 for every card.
                if (UltimateController.Instance.rtPacket1001.handCards.Count <= 10)
                {
                    // The loop runs 1-based, so every array is read at i - 1. Each card is placed
                    // at its slot, scaled to 0.7 and given the server cardId.
                    GameObject temp = Instantiate(CardArray[ServerCardToIndex(UltimateController.Instance.rtPacket1001.handCards[i - 1])], new Vector3(cardPositions[i - 1].x, cardPositions[i - 1].y, cardPositions[i - 1].z), Quaternion.identity);
                    temp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    temp.GetComponent<Cards>().cardId = UltimateController.Instance.rtPacket1001.handCards[i - 1].cardId;
                    // Each hand card is drawn above the previous one: orders 3, 6, 9 … up to 30
                    // for the tenth card (33 for an eleventh, below).
                    temp.GetComponent<Cards>().IncreasesortingOrder((3 * (i - 1)) + 3);
                    // The slot position and rotation are also stored on the card as its base pose.
                    temp.GetComponent<Cards>().basePos = cardPositions[i - 1];
                    temp.GetComponent<Cards>().baseRotation = cardRotations[i - 1];
                    temp.transform.eulerAngles = new Vector3(cardRotations[i - 1].x, cardRotations[i - 1].y, cardRotations[i - 1].z);
                    temp.tag = "OnHand";
                    UltimateController.Instance.myCards.Add(temp);
                }
                else
                {
                    // Eleven-card layout: slots 0 to 10 of cardPositions11 and cardRotations11 are
                    // used.
                    GameObject temp = Instantiate(CardArray[ServerCardToIndex(UltimateController.Instance.rtPacket1001.handCards[i - 1])], new Vector3(cardPositions11[i - 1].x, cardPositions11[i - 1].y, cardPositions11[i - 1].z), Quaternion.identity);
                    temp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    temp.GetComponent<Cards>().cardId = UltimateController.Instance.rtPacket1001.handCards[i - 1].cardId;
                    temp.GetComponent<Cards>().IncreasesortingOrder((3 * (i - 1)) + 3);
                    temp.GetComponent<Cards>().basePos = cardPositions11[i - 1];
                    temp.GetComponent<Cards>().baseRotation = cardRotations11[i - 1];
                    temp.transform.eulerAngles = new Vector3(cardRotations11[i - 1].x, cardRotations11[i - 1].y, cardRotations11[i - 1].z);
                    temp.tag = "OnHand";
                    UltimateController.Instance.myCards.Add(temp);
                }
            }

            // The deal sound plays once after the whole hand is placed.
            soundManager.Play(audioSources.distribute);

            // Timers restart from the time left that the caller passed in.
            InsertCountdownsAfterResume(resumeTimeLeft);

            // Bet, the player's jackpot from packet103 and the target score fill the info texts.
            infoBetText.text = UltimateController.Instance.bet.ToString();
            infoJackpotText.text = UltimateController.Instance.packet103.me.jackpot.ToString();
            scoreText2.text = UltimateController.Instance.gameEndScore.ToString();

        }

        
        // Runs after both branches, including the scene-change branch.
        loadingScreen.SetActive(false);
        if (lockCards)
        {
            // Done after the hand exists, so LockCards sees the rebuilt cards.
            LockCards();
        }

        disconnectPopUp.GetComponent<Animator>().Play("PopUpDarkGo");
    }

    /// <summary>
    /// Restores a game saved on the device, with no server involved. Only enemyCard and myCards are
    /// emptied here. The discard list keeps its contents, and the restored top discard is added to
    /// it.
    /// </summary>
    public void InitializePlayersNoServerSave()
    {
        Debug.Log("initialize ns save");
        // As in the server path, HandleEndGameCards runs before the lists are cleared.
        HandleEndGameCards(true);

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
        Debug.Log("UltimateController.Instance.noServerDataLoad.gameState: " + UltimateController.Instance.noServerDataLoad.gameState);
        //1 -------------------------- end game if game is over
        if (UltimateController.Instance.noServerDataLoad.gameState == GameStates.EndGame
        || UltimateController.Instance.noServerDataLoad.gameState == 6)
        {

            // An ended game older than 10 seconds goes straight to scene 2. Otherwise the end
            // screen is shown again by GameEnd. For example, 12.5 seconds loads the scene, while
            // exactly 10.0 still shows the end screen because the test is strict.
            if (UltimateController.Instance.noServerDataLoad.resumeTimePassed > 10.0f)
            {
                Debug.Log("end game -- end game screen time is over");
                SceneManager.LoadScene(2);
            }
            else
            {
                Debug.Log("end game -- end game screen is activated with time: " + UltimateController.Instance.noServerDataLoad.resumeTimePassed);
                GameEnd();
            }
        }
        else
        {
            //2 -------------------------- initilize initial cardsd & gameState from the time stored when player closes the app
            UltimateController.Instance.gameState = UltimateController.Instance.noServerDataLoad.gameState;
            // The snapshot's counters and match data are copied into UltimateController first,
            // because everything after this reads them from there.
            UltimateController.Instance.cardArrayIndex = UltimateController.Instance.noServerDataLoad.cardArrayIndex;
            UltimateController.Instance.singlePlayerClass = UltimateController.Instance.noServerDataLoad.singlePlayerClass;
            UltimateController.Instance.cardLeftNumber = UltimateController.Instance.noServerDataLoad.cardLeftNumber;
            UltimateController.Instance.cardSortingOrder = UltimateController.Instance.noServerDataLoad.cardSortingOrder;

            // Reads the bot's cheat percent only after singlePlayerClass has been restored on the
            // line above.
            cheatPossibility = UltimateController.Instance.singlePlayerClass.bot.cheatPercent;

            InitHelper();
            // Profile texts and images come from the restored singlePlayerClass.
            InsertPlayerInfoNoServer();

            cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();

            // The deck starts as a copy of CardArray. Each saved entry then overwrites its slot
            // with the matching prefab found by FindIndexNoServer. A saved order shorter than
            // CardArray leaves the remaining slots in CardArray order.
            CardArrayShuffle = new List<GameObject>();
            for (int i = 0; i < CardArray.Count; i++)
            {
                CardArrayShuffle.Add(CardArray[i]);
            }

            for (int i = 0; i < UltimateController.Instance.noServerDataLoad.CardArrayShuffle.Count; i++)
            {
                int cardIndex = FindIndexNoServer(UltimateController.Instance.noServerDataLoad.CardArrayShuffle[i]);
                CardArrayShuffle[i] = CardArray[cardIndex];
            }

            // index is reused as a scratch card index by the discard, hand and enemy loops.
            int index = 0;
            if (UltimateController.Instance.noServerDataLoad.discards.Count - 1 < 0)
            {
                index = 0;
            }
            else
            {
                // Only the last saved discard, the top of the pile, is instantiated. An empty
                // saved pile draws nothing.
                index = FindIndexNoServer(UltimateController.Instance.noServerDataLoad.discards[UltimateController.Instance.noServerDataLoad.discards.Count - 1]);
                GameObject pileCard = Instantiate(CardArray[index]);
                pileCard.tag = "OnPile";
                pileCard.transform.localPosition = new Vector3(4.65f, 1.31f, 0f);
                pileCard.GetComponent<Cards>().basePos = new Vector3(4.65f, 1.31f, 0f);
                pileCard.GetComponent<Cards>().baseRotation = new Vector3(0, 0, -24);
                // The pile card continues from the restored sorting counter instead of restarting
                // at 3, and then advances it by 3.
                pileCard.GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
                UltimateController.Instance.cardSortingOrder += 3;
                UltimateController.Instance.discards.Add(pileCard);
            }

            //print myCards
            for (int i = 1; i <= UltimateController.Instance.noServerDataLoad.myCards.Count; i++)
            {
                // Unlike the server path, only a hand of exactly ten uses the ten-card layout; any
                // other count uses the eleven-card slots.
                if (UltimateController.Instance.noServerDataLoad.myCards.Count == 10)
                {
                    if (UltimateController.Instance.noServerDataLoad.myCards.Count - 1 < 0)
                    {
                        index = 0;
                    }
                    else
                    {
                        // The saved card at position i - 1 is mapped to its CardArray prefab;
                        // sorting orders follow the same 3, 6, 9 … pattern as the server path.
                        index = FindIndexNoServer(UltimateController.Instance.noServerDataLoad.myCards[i - 1]);
                    }
                    GameObject temp = Instantiate(CardArray[index], cardPositions[i - 1], Quaternion.identity);
                    temp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    temp.GetComponent<Cards>().IncreasesortingOrder((3 * (i - 1)) + 3);
                    temp.GetComponent<Cards>().basePos = cardPositions[i - 1];
                    temp.GetComponent<Cards>().baseRotation = cardRotations[i - 1];
                    temp.transform.eulerAngles = new Vector3(cardRotations[i - 1].x, cardRotations[i - 1].y, cardRotations[i - 1].z);
                    temp.tag = "OnHand";
                    UltimateController.Instance.myCards.Add(temp);
                }
                else
                {
                    if (UltimateController.Instance.noServerDataLoad.myCards.Count - 1 < 0)
                    {
                        index = 0;
                    }
                    else
                    {
                        // Same mapping for the eleven-card layout; slot i - 1 of cardPositions11
                        // is used.
                        index = FindIndexNoServer(UltimateController.Instance.noServerDataLoad.myCards[i - 1]);
                    }
                    GameObject temp = Instantiate(CardArray[index], cardPositions11[i - 1], Quaternion.identity);
                    temp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    temp.GetComponent<Cards>().IncreasesortingOrder((3 * (i - 1)) + 3);
                    temp.GetComponent<Cards>().basePos = cardPositions11[i - 1];
                    temp.GetComponent<Cards>().baseRotation = cardRotations11[i - 1];
                    temp.transform.eulerAngles = new Vector3(cardRotations11[i - 1].x, cardRotations11[i - 1].y, cardRotations11[i - 1].z);
                    temp.tag = "OnHand";
                    UltimateController.Instance.myCards.Add(temp);
                }
            }

            //print enemyCards
            for (int z = 0; z < UltimateController.Instance.noServerDataLoad.enemyCard.Count; z++)
            {
                // Bot cards are created at (0, 7, 0) at 0.7 scale and tagged OnEnemy. No sorting
                // order or slot pose is set for them.
                index = FindIndexNoServer(UltimateController.Instance.noServerDataLoad.enemyCard[z]);
                GameObject enemyHandCard = Instantiate(CardArray[index], new Vector3(0f, 7f, 0), Quaternion.identity);
                enemyHandCard.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                enemyHandCard.tag = "OnEnemy";
                UltimateController.Instance.enemyCard.Add(enemyHandCard);
            }

            // The deck counter is refreshed once more before the pending moves run.
            cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();
            //3 -------------------------- then make the next moves

            Debug.Log("gameState before making moves: " + UltimateController.Instance.gameState);
            // Applies the moves that were still due when the snapshot was taken; gameState, hands
            // and counters can change here, as the log that follows shows.
            NoServerSaveMoves();
            Debug.Log("gameState after making moves: " + UltimateController.Instance.gameState +
            "\n my card count after making moves: " + UltimateController.Instance.myCards.Count +
            "\n enemy card count after making moves: " + UltimateController.Instance.enemyCard.Count +
            "\n cardArrayIndex: " + UltimateController.Instance.cardArrayIndex +
            "\n cardLeftNumber: " + UltimateController.Instance.cardLeftNumber +
            "\n cardSortingOrder: " + UltimateController.Instance.cardSortingOrder +
            "\n singlePlayerClass: " + UltimateController.Instance.singlePlayerClass);

            loadingScreen.SetActive(false);
            // Each resume adds resumeWaitSec to the time already passed. For example, 4 seconds
            // passed with a 3-second wait gives 7, and that total drives the countdown below.
            UltimateController.Instance.noServerDataLoad.resumeTimePassed += UltimateController.Instance.noServerDataLoad.resumeWaitSec;
            //4 -------------------------- show resume count down
            if (UltimateController.Instance.gameState == 0
                || UltimateController.Instance.gameState == 1
                || UltimateController.Instance.gameState == 2
                || UltimateController.Instance.gameState == 3)
            {
                Debug.Log("initialize ns save gamestate is NOT 4");
                // States 0 to 3 stop both running no-server countdowns, then start the wait
                // countdown. The float is cast to int, so 7.6 seconds becomes 7.
                UltimateController.Instance.StopNoServerGameCountDown();
                UltimateController.Instance.StopNoServerGameCountDownenemy();
                UltimateController.Instance.WaitCountDown((int)UltimateController.Instance.noServerDataLoad.resumeTimePassed, true);
            }
            else if (UltimateController.Instance.gameState == 4)
            {
                Debug.Log("initialize ns save gamestate is 4");
                // In state 4 a move is scheduled only while the bot holds 11 cards. Invoke finds
                // MakeMeMoveAfterResume by name after 1.5 seconds, so a rename must change this
                // string too. States above 4 start no countdown here.
                if (UltimateController.Instance.enemyCard.Count == 11)
                {
                    Invoke("MakeMeMoveAfterResume", 1.5f);
                }
            }
            // Played only on the restore branch; the end-game branch above leaves the pop-up and
            // loading screen as they are.
            disconnectPopUp.GetComponent<Animator>().Play("PopUpDarkGo");
        }
    }

    /// <summary>
    /// Runs 1.5 seconds after the resume, so it rechecks the bot's hand. If the bot still holds 11
    /// cards it discards. Otherwise, unless the game is already in state 2, a 20-second wait
    /// countdown starts, the state becomes 2 and the bot's countdown is stopped.
    /// </summary>
    void MakeMeMoveAfterResume()
    {
        if (UltimateController.Instance.enemyCard.Count == 11)
        {
            MakeEnemyDiscard(false);
        }
        else if (UltimateController.Instance.gameState != 2)
        {
            UltimateController.Instance.WaitCountDown(20, false);
            UltimateController.Instance.gameState = 2;
            UltimateController.Instance.StopNoServerGameCountDownenemy();
        }
    }

    /// <summary>
    /// Fills the player and bot profile panels and the opponent stats sheet from the restored
    /// singlePlayerClass. The player's shown gold also updates playerProfileClass.
    /// </summary>
    void InsertPlayerInfoNoServer()
    {
        Debug.Log("insert player info ns");
        Utilities.InsertName(UltimateController.Instance.playerProfileClass.displayName, PlayerNameText);
        Utilities.InsertName(UltimateController.Instance.singlePlayerClass.bot.displayName, EnemyNameText);

        // A score is shown only while it is below the match target parsed from
        // singlePlayerClass.score; otherwise "0" is shown. For example, with target "100", a score
        // of 120 shows "0". int.Parse throws if that text is not a whole number.
        if (UltimateController.Instance.myEndScore < int.Parse(UltimateController.Instance.singlePlayerClass.score))
        {
            scorePlayer.GetComponent<Text>().text = UltimateController.Instance.myEndScore.ToString();
        }
        else
        {
            scorePlayer.GetComponent<Text>().text = "0";
        }

        UltimateController.Instance.playerProfileClass.gold = UltimateController.Instance.singlePlayerClass.player.gold;
        PlayerLevelText.text = UltimateController.Instance.singlePlayerClass.player.level.ToString();
        Utilities.InsertGold(PlayerGoldText, UltimateController.Instance.singlePlayerClass.player.gold);
        // A non-empty image URL is loaded by coroutine into both the table avatar and the
        // ready-button avatar. Otherwise both use the bundled avatar sprite for avatarId.
        if (UltimateController.Instance.singlePlayerClass.player.imageUrl != null && UltimateController.Instance.singlePlayerClass.player.imageUrl != string.Empty)
        {
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.singlePlayerClass.player.imageUrl, PlayerAvatar.gameObject));
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.singlePlayerClass.player.imageUrl, ReadyButtonMyAvatar.gameObject));
        }
        else
        {
            PlayerAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + UltimateController.Instance.singlePlayerClass.player.avatarId, typeof(Sprite));
            ReadyButtonMyAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + UltimateController.Instance.singlePlayerClass.player.avatarId, typeof(Sprite));
        }
        // Frames and charms always come from Resources; Resources.Load returns null when no asset
        // has that id, leaving the sprite empty.
        PlayerFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.singlePlayerClass.player.frameId, typeof(Sprite));
        ReadyButtonMyFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.singlePlayerClass.player.frameId, typeof(Sprite));
        PlayerCharm.sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.singlePlayerClass.player.charmId, typeof(Sprite));

        // Same target rule as the player's score, applied to the opponent's score.
        if (UltimateController.Instance.oppoEndScore < int.Parse(UltimateController.Instance.singlePlayerClass.score))
        {
            scoreEnemy.GetComponent<Text>().text = UltimateController.Instance.oppoEndScore.ToString();
        }
        else
        {
            scoreEnemy.GetComponent<Text>().text = "0";
        }

        EnemyLevelText.text = UltimateController.Instance.singlePlayerClass.bot.level.ToString();
        Utilities.InsertGold(EnemyGoldText, UltimateController.Instance.singlePlayerClass.bot.gold);
        // Same URL-or-bundled-avatar choice as for the player, applied to the bot's two avatar
        // images.
        if (UltimateController.Instance.singlePlayerClass.bot.imageUrl != null && UltimateController.Instance.singlePlayerClass.bot.imageUrl != string.Empty)
        {
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.singlePlayerClass.bot.imageUrl, EnemyAvatar.gameObject));
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.singlePlayerClass.bot.imageUrl, ReadyButtonEnemyAvatar.gameObject));
        }
        else
        {
            EnemyAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + UltimateController.Instance.singlePlayerClass.bot.avatarId, typeof(Sprite));
            ReadyButtonEnemyAvatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + UltimateController.Instance.singlePlayerClass.bot.avatarId, typeof(Sprite));
        }
        EnemyFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.singlePlayerClass.bot.frameId, typeof(Sprite));
        ReadyButtonEnemyFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.singlePlayerClass.bot.frameId, typeof(Sprite));
        EnemyCharm.sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.singlePlayerClass.bot.charmId, typeof(Sprite));

        // The jackpot shown is the match's initial jackpot from the snapshot, not a live value.
        infoJackpotText.text = UltimateController.Instance.singlePlayerClass.initialJackpot.ToString();

        infoBetText.text = UltimateController.Instance.singlePlayerClass.bet.ToString();

        int totalGames = 0;

        // The win rate uses wins plus losses, not gamesPlayed, and integer division truncates. For
        // example, 7 wins and 3 losses give 700 / 10 = 70, and 2 wins and 1 loss give 66. With no
        // wins or losses it stays 0.
        totalGames = UltimateController.Instance.singlePlayerClass.bot.statistics.wins + UltimateController.Instance.singlePlayerClass.bot.statistics.loses;

        int winRate = 0;
        if (totalGames != 0)
        {
            winRate = (UltimateController.Instance.singlePlayerClass.bot.statistics.wins * 100) / (totalGames);
        }

        // oppoStats must hold at least six texts, filled in this fixed order: games, win rate,
        // losses, gins, jackpots, current win streak.
        oppoStats[0].text = UltimateController.Instance.singlePlayerClass.bot.statistics.gamesPlayed.ToString();
        oppoStats[1].text = winRate.ToString() + " %";
        oppoStats[2].text = UltimateController.Instance.singlePlayerClass.bot.statistics.loses.ToString();
        oppoStats[3].text = UltimateController.Instance.singlePlayerClass.bot.statistics.gins.ToString();
        oppoStats[4].text = UltimateController.Instance.singlePlayerClass.bot.statistics.jackpots.ToString();
        oppoStats[5].text = UltimateController.Instance.singlePlayerClass.bot.statistics.currWinStreak.ToString();

        Utilities.InsertGold(oppoStatsGold, UltimateController.Instance.singlePlayerClass.bot.gold);
        oppoStatsName.GetComponent<Text>().text = UltimateController.Instance.singlePlayerClass.bot.displayName;

        oppoStatsLevel.GetComponent<Text>().text = UltimateController.Instance.singlePlayerClass.bot.level.ToString();

        // The stats sheet avatar follows the same URL-or-bundled rule, loading into the
        // oppoStatsAvatar object itself.
        if (UltimateController.Instance.singlePlayerClass.bot.imageUrl != null && UltimateController.Instance.singlePlayerClass.bot.imageUrl != string.Empty)
        {
            StartCoroutine(Utilities.LoadImage(UltimateController.Instance.singlePlayerClass.bot.imageUrl, oppoStatsAvatar));
        }
        else
        {
            oppoStatsAvatar.GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Avatars/" + UltimateController.Instance.singlePlayerClass.bot.avatarId, typeof(Sprite));
        }
        oppoStatsFrame.GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.singlePlayerClass.bot.frameId, typeof(Sprite));
        oppoStatsCharm.GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.singlePlayerClass.bot.charmId, typeof(Sprite));
    }
}

/*
 * Runs the end-of-round screen for a card game, then clears the table. ArrangeTextPositions shows
 * the meld and deadwood labels and divider lines for both hands and starts ActivateLines, which
 * fades them in. CountDown ticks an on-screen timer once per real second. At one chosen tick it
 * swaps to either the match-winner panel or the round panel, and the round panel gets a new score
 * row. When the count reaches zero it calls HandleEndGameCards, which destroys the card objects
 * held here and on the UltimateController singleton. On the end-of-round path it also resets
 * shared state and chooses between dealing again, looking for players via FindPlayersAgain, or
 * reloading the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.RT;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO.Compression;

/// <summary>
/// This script contains the code for main gameplay. Here we sync players, handle turns, sync discards and draw,
/// evaluate what the player has in his hand, keep a track of the score and much more. This is the core script for the game
/// </summary>

public partial class InGameController : MonoBehaviour
{
    /// <summary>
    /// Places the labels for my hand and the opponent's hand from how many deadwood cards and melds
    /// each shows. Only the x of each label's local position changes; y and z are kept. Both halves
    /// use the same table, so a layout change has to be made twice. A deadwood count outside 0 to
    /// 10 matches no branch and leaves the labels where they last were, still active.
    /// </summary>
    void ArrangeTextPositions()
    {
        // All six objects are switched on first, so each branch below only has to hide what its
        // layout does not use.
        setText.SetActive(true);
        deadwoodText.SetActive(true);
        setTextEnemy.SetActive(true);
        deadwoodTextEnemy.SetActive(true);
        LineMe.SetActive(true);
        LineEnemy.SetActive(true);

        // StartCoroutine runs ActivateLines at once up to its first yield, so the labels and lines
        // are already fully transparent before they are moved or hidden below. Hiding some of them
        // later does not stop the fade, because the coroutine runs on this component.
        StartCoroutine(ActivateLines());

        // myMeldCount is the number of my melds. It only decides between 1, 2 and "anything else".
        // So zero melds or three or more melds get the same x as the final else of each branch.
        var myMeldCount = mySets.Count;
        // Example: 2 deadwoods and 1 meld put the set label at x = -350 and the deadwood label at
        // x = 120. 2 deadwoods with any other meld count use -210 and 320.
        if (myDeadwoods.Count == 0)
        {
            if (myMeldCount == 1)
            {
                setText.transform.localPosition = new Vector3(-70, setText.transform.localPosition.y, setText.transform.localPosition.z);
            }
            else if (myMeldCount == 2)
            {
                setText.transform.localPosition = new Vector3(-170, setText.transform.localPosition.y, setText.transform.localPosition.z);
            }
            else
            {
                setText.transform.localPosition = new Vector3(-70, setText.transform.localPosition.y, setText.transform.localPosition.z);
            }
            // With no deadwood, the line and the deadwood label are hidden again right after being
            // shown above.
            LineMe.SetActive(false);
            deadwoodText.SetActive(false);
        }
        else if (myDeadwoods.Count == 1)
        {
            if (myMeldCount == 1)
            {
                setText.transform.localPosition = new Vector3(-320, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(190, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
            else if (myMeldCount == 2)
            {
                setText.transform.localPosition = new Vector3(-170, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(320, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
            else
            {
                setText.transform.localPosition = new Vector3(-70, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(500, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
        }
        else if (myDeadwoods.Count == 2)
        {
            if (myMeldCount == 1)
            {
                setText.transform.localPosition = new Vector3(-350, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(120, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
            else
            {
                setText.transform.localPosition = new Vector3(-210, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(320, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
        }
        else if (myDeadwoods.Count == 3)
        {
            if (myMeldCount == 1)
            {
                setText.transform.localPosition = new Vector3(-360, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(90, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
            else
            {
                setText.transform.localPosition = new Vector3(-250, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(290, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
        }
        else if (myDeadwoods.Count == 4)
        {
            if (myMeldCount == 1)
            {
                setText.transform.localPosition = new Vector3(-410, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(60, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
            else
            {
                setText.transform.localPosition = new Vector3(-325, setText.transform.localPosition.y, setText.transform.localPosition.z);
                deadwoodText.transform.localPosition = new Vector3(250, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
            }
        }
        else if (myDeadwoods.Count == 5 || myDeadwoods.Count == 6)
        {
            setText.transform.localPosition = new Vector3(-450, setText.transform.localPosition.y, setText.transform.localPosition.z);
            deadwoodText.transform.localPosition = new Vector3(30, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
        }
        else if (myDeadwoods.Count == 7)
        {
            setText.transform.localPosition = new Vector3(-510, setText.transform.localPosition.y, setText.transform.localPosition.z);
            deadwoodText.transform.localPosition = new Vector3(-35, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
        }
        else if (myDeadwoods.Count == 8 || myDeadwoods.Count == 9 || myDeadwoods.Count == 10)
        {
            // From 8 to 10 deadwoods, the set label and my line are hidden and only the deadwood
            // label stays, moved left to x = -300.
            LineMe.SetActive(false);
            setText.SetActive(false);
            deadwoodText.transform.localPosition = new Vector3(-300, deadwoodText.transform.localPosition.y, deadwoodText.transform.localPosition.z);
        }




        // The opponent half uses the same x table as mine, but reads the end-of-round lists
        // enemySetsEnd and enemyDeadwoodsEnd instead of mySets and myDeadwoods.
        var enemyMeldCount = enemySetsEnd.Count;
        if (enemyDeadwoodsEnd.Count == 0)
        {
            if (enemyMeldCount == 1)
            {
                setTextEnemy.transform.localPosition = new Vector3(-70, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
            }
            else if (enemyMeldCount == 2)
            {
                setTextEnemy.transform.localPosition = new Vector3(-170, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
            }
            else
            {
                setTextEnemy.transform.localPosition = new Vector3(-70, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
            }
            LineEnemy.SetActive(false);
            deadwoodTextEnemy.SetActive(false);
        }
        else if (enemyDeadwoodsEnd.Count == 1)
        {
            if (enemyMeldCount == 1)
            {
                setTextEnemy.transform.localPosition = new Vector3(-320, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(190, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
            else if (enemyMeldCount == 2)
            {
                setTextEnemy.transform.localPosition = new Vector3(-170, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(320, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
            else
            {
                setTextEnemy.transform.localPosition = new Vector3(-70, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(500, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
        }
        else if (enemyDeadwoodsEnd.Count == 2)
        {
            if (enemyMeldCount == 1)
            {
                setTextEnemy.transform.localPosition = new Vector3(-350, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(120, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
            else
            {
                setTextEnemy.transform.localPosition = new Vector3(-210, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(320, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
        }
        else if (enemyDeadwoodsEnd.Count == 3)
        {
            if (enemyMeldCount == 1)
            {
                setTextEnemy.transform.localPosition = new Vector3(-360, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(90, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
            else
            {
                setTextEnemy.transform.localPosition = new Vector3(-250, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(290, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
        }
        else if (enemyDeadwoodsEnd.Count == 4)
        {
            if (enemyMeldCount == 1)
            {
                setTextEnemy.transform.localPosition = new Vector3(-410, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(60, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
            else
            {
                setTextEnemy.transform.localPosition = new Vector3(-325, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
                deadwoodTextEnemy.transform.localPosition = new Vector3(250, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
            }
        }
        else if (enemyDeadwoodsEnd.Count == 5 || enemyDeadwoodsEnd.Count == 6)
        {
            setTextEnemy.transform.localPosition = new Vector3(-450, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
            deadwoodTextEnemy.transform.localPosition = new Vector3(30, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
        }
        else if (enemyDeadwoodsEnd.Count == 7)
        {
            setTextEnemy.transform.localPosition = new Vector3(-510, setTextEnemy.transform.localPosition.y, setTextEnemy.transform.localPosition.z);
            deadwoodTextEnemy.transform.localPosition = new Vector3(-35, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
        }
        else if (enemyDeadwoodsEnd.Count == 8 || enemyDeadwoodsEnd.Count == 9 || enemyDeadwoodsEnd.Count == 10)
        {
            LineEnemy.SetActive(false);
            setTextEnemy.SetActive(false);
            deadwoodTextEnemy.transform.localPosition = new Vector3(-300, deadwoodTextEnemy.transform.localPosition.y, deadwoodTextEnemy.transform.localPosition.z);
        }
    }
    /// <summary>
    /// Fades the two lines and four labels in together. After a 0.3 second pause, each step raises
    /// alpha by 0.1 every 0.1 seconds. The loop tests LineEnemy's current alpha, so from 0 it takes
    /// ten steps before alpha passes 0.98, about 1.3 seconds in all.
    /// </summary>
    IEnumerator ActivateLines()
    {
        endScreenCanvas2TextsMe.SetActive(true);
        endScreenCanvas2TextsEnemy.SetActive(true);
        // The RGB used comes from LineEnemy for both lines and from setText for all four labels,
        // so the other three labels end up with setText's colour whatever colour they had in the
        // scene.
        Color lineColor = LineEnemy.GetComponent<SpriteRenderer>().color;
        Color textColor = setText.GetComponent<Text>().color;
        lineColor.a = 0;
        LineEnemy.GetComponent<SpriteRenderer>().color = lineColor;
        LineMe.GetComponent<SpriteRenderer>().color = lineColor;
        textColor.a = 0;
        setText.GetComponent<Text>().color = textColor;
        deadwoodText.GetComponent<Text>().color = textColor;
        deadwoodTextEnemy.GetComponent<Text>().color = textColor;
        setTextEnemy.GetComponent<Text>().color = textColor;
        yield return new WaitForSeconds(0.3f);
        while (LineEnemy.GetComponent<SpriteRenderer>().color.a <= 0.98f)
        {
            lineColor.a += 0.1f;
            LineEnemy.GetComponent<SpriteRenderer>().color = lineColor;
            LineMe.GetComponent<SpriteRenderer>().color = lineColor;
            textColor.a += 0.1f;
            setText.GetComponent<Text>().color = textColor;
            deadwoodText.GetComponent<Text>().color = textColor;
            deadwoodTextEnemy.GetComponent<Text>().color = textColor;
            setTextEnemy.GetComponent<Text>().color = textColor;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Counts down sec seconds on the end screen, then cleans up the table. sec should not be
    /// negative, because the loop ends only when it equals zero; a start of zero goes straight to
    /// HandleEndGameCards. WaitForSecondsRealtime keeps each tick at one real second even if
    /// Time.timeScale is changed.
    /// </summary>
    IEnumerator CountDown(int sec)
    {
        soundManager.Play(audioSources.endRound);
        endScreenCountDownText.gameObject.SetActive(true);
        // Cleared here and set back to true in HandleEndGameCards when it is called with false, so
        // other code can tell the end screen is still counting.
        countdownFinished = false;
        // panelSwitchSec is the remaining-second count at which the panels switch. It is 7 by
        // default and 5 for a gin that does not end the match. For example, with sec = 10 the text
        // shows 10, 9 and 8, and the switch happens right after 8 is shown. If sec starts at or
        // below panelSwitchSec, the switch never happens.
        panelSwitchSec = 7;
        if (!MonoSingleton<UltimateController>.Instance.packet103.gameCompleted && MonoSingleton<UltimateController>.Instance.packet103.endResult == gameEnds.Gin)
        {
            panelSwitchSec = 5;
        }

        while (sec != 0)
        {
            endScreenTimeText.text = (sec).ToString();
            sec = sec - 1;
            // This block runs once, on the tick where the remaining count equals panelSwitchSec.
            if (sec == panelSwitchSec)
            {
                var playerGold = MonoSingleton<UltimateController>.Instance.playerProfileClass.gold;

                // The skip button appears in every case except an online game where the player's
                // gold is at most the bet. Offline games always get it.
                if (!MonoSingleton<UltimateController>.Instance.noServerGame && playerGold <= MonoSingleton<UltimateController>.Instance.singlePlayerClass.bet)
                {
                }
                else
                {
                    skipButton.SetActive(true);
                    skipButton.GetComponent<Animator>().Play("SkipCome");
                }
                // In an offline game that has not ended, NoServerSkip is started as well as
                // showing the button.
                if (MonoSingleton<UltimateController>.Instance.noServerGame && !MonoSingleton<UltimateController>.Instance.packet103.gameCompleted)
                {
                    StartCoroutine(NoServerSkip());
                }
                // Sorting order 7000 draws this canvas above canvases with a lower order. The
                // fading labels and lines from ArrangeTextPositions are then hidden so the panels
                // replace them.
                canvasScreenSpace.GetComponent<Canvas>().sortingOrder = 7000;
                endScreenCanvas2TextsMe.SetActive(false);
                endScreenCanvas2TextsEnemy.SetActive(false);
                LineEnemy.SetActive(false);
                LineMe.SetActive(false);
                endScreenRounds.SetActive(true);
                if (MonoSingleton<UltimateController>.Instance.packet103.gameCompleted)
                {
                    Debug.Log("game is completed");
                    // This is the match-finished branch. The jackpot from packet103 is copied to
                    // jackpot_rematch before the panel is filled in.
                    MonoSingleton<UltimateController>.Instance.jackpot_rematch = MonoSingleton<UltimateController>.Instance.packet103.me.jackpot;
                    endScreenRounds.GetComponent<Animator>().Play("WinnerPanel");
                    endScreenCanvas2.GetComponent<Animator>().Play("FadeAway");

                    winnerExpTitle.text = "+" + MonoSingleton<UltimateController>.Instance.packet103.me.xpGains;
                    EndGameLevelText.text = MonoSingleton<UltimateController>.Instance.playerProfileClass.level.ToString();

                    // The jackpot animation plays only when the packet reports a nonzero bonus and
                    // the winner's peer id is mine; otherwise the label shows "0".
                    if (MonoSingleton<UltimateController>.Instance.packet103.me.jackpotBonus != 0 && MonoSingleton<UltimateController>.Instance.packet103.winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
                    {
                        jackpotAnim.gameObject.SetActive(true);
                        jackpotAnim.Play("Jackpot");
                        if(MonoSingleton<UltimateController>.Instance.noServerGame)
                        {
                            winnerJackpot.text = "+" + MonoSingleton<UltimateController>.Instance.singlePlayerClass.initialJackpot.ToString();
                            // Offline, the amount shown is initialJackpot, which is set to 0 once
                            // it has been written to the label.
                            MonoSingleton<UltimateController>.Instance.singlePlayerClass.initialJackpot = 0;
                        }
                        else
                        {
                            winnerJackpot.text = "+" + MonoSingleton<UltimateController>.Instance.packet103.me.jackpotBonus.ToString();
                        }
                    }
                    else
                    {
                        winnerJackpot.text = "0";
                    }
                    if (MonoSingleton<UltimateController>.Instance.packet103.winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)//mine
                    {
                        Debug.Log("I won");

                        MyProfileEndGame.WinnerEffect.SetActive(true);
                        MyProfileEndGameRound.WinnerEffect.SetActive(true);
                        EnemyProfileEndGame.WinnerEffect.SetActive(false);
                        EnemyProfileEndGameRound.WinnerEffect.SetActive(false);

                        // InsertName writes the name into winnerTitle's text, and the suffix is
                        // appended to whatever it wrote. The reward line works the same way with
                        // InsertGold and a "+" prefix. For example, a bet of 50 passes 100 to
                        // InsertGold.
                        Utilities.InsertName(MonoSingleton<UltimateController>.Instance.playerProfileClass.displayName,winnerTitle.gameObject);
                        winnerTitle.text = winnerTitle.text + " Has Won";
                        Utilities.InsertGold(winnerRewardTitle.gameObject,MonoSingleton<UltimateController>.Instance.bet * 2);
                        winnerRewardTitle.text = "+" + winnerRewardTitle.text;
                    }
                    else //Oppo's
                    {
                        Debug.Log("Oppo won");

                        EnemyProfileEndGame.WinnerEffect.SetActive(true);
                        EnemyProfileEndGameRound.WinnerEffect.SetActive(true);
                        MyProfileEndGame.WinnerEffect.SetActive(false);
                        MyProfileEndGameRound.WinnerEffect.SetActive(false);

                        // The opponent's name comes from the bot profile offline and from
                        // rtPacket1001.otherProfile online.
                        if (MonoSingleton<UltimateController>.Instance.noServerGame)
                        {
                            Utilities.InsertName(MonoSingleton<UltimateController>.Instance.singlePlayerClass.bot.displayName, winnerTitle.gameObject);
                            winnerTitle.text = winnerTitle.text + " Has Won";
                        }
                        else
                        {
                            //Actual player
                            Utilities.InsertName(MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.displayName, winnerTitle.gameObject);
                            winnerTitle.text = winnerTitle.text + " Has Won";
                        }

                        winnerRewardTitle.text = "0";
                    }

                    RoundMiddleText.text = "VS";
                    if (MonoSingleton<UltimateController>.Instance.noServerGame)
                    {
                        RoundMyText.text = MonoSingleton<UltimateController>.Instance.myEndScore.ToString();
                        RoundEnemyText.text = MonoSingleton<UltimateController>.Instance.oppoEndScore.ToString();
                    }
                    else
                    {
                        RoundMyText.text = MonoSingleton<UltimateController>.Instance.myEndScore.ToString();
                        RoundEnemyText.text = MonoSingleton<UltimateController>.Instance.oppoEndScore.ToString();
                    }

                    // The totals are zeroed on the singleton only after the labels have taken
                    // their text. The score labels are then reset to "0" and roundInfo starts as
                    // an empty list.
                    MonoSingleton<UltimateController>.Instance.myEndScore = 0;
                    MonoSingleton<UltimateController>.Instance.oppoEndScore = 0;
                    endScreenPlayerScoreText.text = "0";
                    endScreenEnemyScoreText.text = "0";
                    roundInfo = new List<Rounds>();
                }
                else
                {
                    Debug.Log("game is not completed yet");

                    // This is the match-continues branch. All four winner effects are switched off
                    // and the round panel animation plays.
                    endScreenRounds.GetComponent<Animator>().Play("RoundPanel");
                    MyProfileEndGame.WinnerEffect.SetActive(false);
                    MyProfileEndGameRound.WinnerEffect.SetActive(false);
                    EnemyProfileEndGame.WinnerEffect.SetActive(false);
                    EnemyProfileEndGameRound.WinnerEffect.SetActive(false);
                    // This is the number of rounds played so far. packet103.rounds must hold at
                    // least one entry, because the last one is read at index rounds - 1.
                    var rounds = MonoSingleton<UltimateController>.Instance.packet103.rounds.Count;
                    RoundMiddleText.text = "ROUND";
                    if (MonoSingleton<UltimateController>.Instance.noServerGame)
                    {
                        // Shows each total against the target score: offline from
                        // singlePlayerClass.score, online from gameEndScore, for example "45 /
                        // 100".
                        RoundMyText.text = MonoSingleton<UltimateController>.Instance.myEndScore.ToString() + " / " + MonoSingleton<UltimateController>.Instance.singlePlayerClass.score.ToString();
                        RoundEnemyText.text = MonoSingleton<UltimateController>.Instance.oppoEndScore.ToString() + " / " + MonoSingleton<UltimateController>.Instance.singlePlayerClass.score.ToString();
                    }
                    else
                    {
                        RoundMyText.text = MonoSingleton<UltimateController>.Instance.myEndScore.ToString() + " / " + MonoSingleton<UltimateController>.Instance.gameEndScore.ToString();
                        RoundEnemyText.text = MonoSingleton<UltimateController>.Instance.oppoEndScore.ToString() + " / " + MonoSingleton<UltimateController>.Instance.gameEndScore.ToString();
                    }

                    // The new score row is cloned from roundBase. Child 1 holds my points, child 2
                    // the round number and child 3 the opponent's points. Only the round winner's
                    // side gets the round score; the other side shows "0".
                    GameObject round = Instantiate(roundBase);

                    if (MonoSingleton<UltimateController>.Instance.packet103.rounds[rounds-1].winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
                    {
                        round.transform.GetChild(1).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.packet103.rounds[rounds - 1].score.ToString();
                        round.transform.GetChild(2).GetComponent<Text>().text = (rounds).ToString();
                        round.transform.GetChild(3).GetComponent<Text>().text = "0";
                    }
                    else
                    {
                        round.transform.GetChild(1).GetComponent<Text>().text = "0";
                        round.transform.GetChild(2).GetComponent<Text>().text = (rounds).ToString();
                        round.transform.GetChild(3).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.packet103.rounds[rounds - 1].score.ToString();
                    }

                    round.SetActive(true);
                    round.transform.SetParent(roundScrollContent.transform);
                    // Each row sits 130 pixels of a 1080-high reference screen below the one
                    // before, scaled to the real screen height. Example: the third round on a
                    // 2160-pixel-high screen is placed 2 * 130 * 2 = 520 units below roundBase.
                    // World position is set after parenting, so the new parent does not shift it.
                    round.transform.position = new Vector3(roundBase.transform.position.x, roundBase.transform.position.y - ((rounds - 1) * 130 * (float)Screen.height / 1080), roundBase.transform.position.z);
                    // SetParent keeps the world scale by default, which can change localScale
                    // under the content's scale; resetting it to 1 gives the row the template's
                    // own size.
                    round.transform.localScale = new Vector3(1f, 1f, 1f);
                    RectTransform rt = roundScrollContent.GetComponent<RectTransform>();
                    // The scroll content grows 115 units taller for each added row, so the scroll
                    // area lengthens as rounds are played.
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 115);

                    endScreenCanvas2.GetComponent<Animator>().Play("FadeAway");
                }
            }
            yield return new WaitForSecondsRealtime(1f);
        }

        // After the last tick, cleanup runs with false, so it also resets round state and chooses
        // what follows.
        HandleEndGameCards(false);
    }

    /// <summary>
    /// After the game ends or when user needs to find players again, the game scene will be reloaded hence the cards on screen
    /// should be destroyed to remove any error / exception
    /// </summary>
    public void HandleEndGameCards(bool GameStartsDestroyOldCards = false)
    {
        if (MonoSingleton<UltimateController>.Instance.isGameEnd || GameStartsDestroyOldCards)
        {
            //enemyCard
            if (MonoSingleton<UltimateController>.Instance.enemyCard != null)
            {
                for (int i = 0; i < MonoSingleton<UltimateController>.Instance.enemyCard.Count; i++)
                {
                    // Unity's overloaded null test also treats already destroyed objects as null,
                    // so entries destroyed elsewhere are skipped.
                    if (MonoSingleton<UltimateController>.Instance.enemyCard[i] != null)
                    {
                        Destroy((MonoSingleton<UltimateController>.Instance.enemyCard[i]));
                    }
                }
                // Destroy takes effect at the end of the frame, but the list is replaced now, so
                // code running later in this frame already sees no cards.
                MonoSingleton<UltimateController>.Instance.enemyCard = new List<GameObject>();
            }


            //myCards
            if (MonoSingleton<UltimateController>.Instance.myCards != null)
            {
                for (int i = 0; i < MonoSingleton<UltimateController>.Instance.myCards.Count; i++)
                {
                    if (MonoSingleton<UltimateController>.Instance.myCards[i] != null)
                    {
                        Destroy((MonoSingleton<UltimateController>.Instance.myCards[i]));
                    }
                }
                MonoSingleton<UltimateController>.Instance.myCards = new List<GameObject>();
            }


            //discards
            if (MonoSingleton<UltimateController>.Instance.discards != null)
            {
                for (int i = 0; i < MonoSingleton<UltimateController>.Instance.discards.Count; i++)
                {
                    if (MonoSingleton<UltimateController>.Instance.discards[i] != null)
                    {
                        Destroy((MonoSingleton<UltimateController>.Instance.discards[i].gameObject));
                    }
                }
                MonoSingleton<UltimateController>.Instance.discards = new List<GameObject>();
            }


            //enemyDeadwoods
            if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods != null)
            {
                for (int i = 0; i < MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count; i++)
                {
                    if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i] != null)
                    {
                        Destroy((MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].gameObject));
                    }
                }
                MonoSingleton<UltimateController>.Instance.enemyDeadwoods = new List<GameObject>();
            }



            //myDeadwoods
            if (myDeadwoods != null)
            {
                for (int i = 0; i < myDeadwoods.Count; i++)
                {
                    if (myDeadwoods[i] != null)
                    {
                        Destroy((myDeadwoods[i].gameObject));
                    }
                }
                myDeadwoods = new List<GameObject>();
            }



            //enemyDeadwoodsEnd
            if (enemyDeadwoodsEnd != null)
            {
                for (int i = 0; i < enemyDeadwoodsEnd.Count; i++)
                {
                    if (enemyDeadwoodsEnd[i] != null)
                    {
                        Destroy((enemyDeadwoodsEnd[i].gameObject));
                    }
                }
                enemyDeadwoodsEnd = new List<GameObject>();
            }



            //mySets
            if (mySets != null)
            {
                // Melds are lists of lists. Each inner list's cards are destroyed and that list
                // emptied before the outer list is replaced.
                for (int i = 0; i < mySets.Count; i++)
                {
                    for (int j = 0; j < mySets[i].Count; j++)
                    {
                        if (mySets[i][j] != null)
                        {
                            Destroy((mySets[i][j].gameObject));
                        }
                    }
                    mySets[i] = new List<GameObject>();
                }
                mySets = new List<List<GameObject>>();
            }



            //enemySetsEnd
            if (enemySetsEnd != null)
            {
                for (int i = 0; i < enemySetsEnd.Count; i++)
                {
                    for (int j = 0; j < enemySetsEnd[i].Count; j++)
                    {
                        if (enemySetsEnd[i][j] != null)
                        {
                            Destroy((enemySetsEnd[i][j].gameObject));
                        }
                    }
                    enemySetsEnd[i] = new List<GameObject>();
                }
                enemySetsEnd = new List<List<GameObject>>();
            }

            

            // This block runs only on the end-of-round path, not when a new game clears old cards.
            // It resets gameState and lastPlayed, removes the FirstCard object, stops all four
            // turn countdowns and marks the countdown as finished.
            if (!GameStartsDestroyOldCards)
            {
                MonoSingleton<UltimateController>.Instance.gameState = -1;
                MonoSingleton<UltimateController>.Instance.lastPlayed = null;

                Destroy(GameObject.FindWithTag("FirstCard"));
                NoMoreWaitServer(true);
                MonoSingleton<UltimateController>.Instance.StopCountDown();
                MonoSingleton<UltimateController>.Instance.StopCountDownEnemy();
                MonoSingleton<UltimateController>.Instance.StopNoServerGameCountDown();
                MonoSingleton<UltimateController>.Instance.StopNoServerGameCountDownenemy();
                countdownFinished = true;

                // Offline only. An unfinished match deals a new round with
                // InitializePlayersNoServer. A finished match looks for a new game when gold is
                // above the bet, after subtracting levelUpClass.level if a level-up is pending;
                // otherwise it reloads the scene. Example: gold 500, pending level 4, bet 500
                // gives 496, which is not above 500, so LoadScene runs.
                if (MonoSingleton<UltimateController>.Instance.noServerGame)
                {
                    if (!MonoSingleton<UltimateController>.Instance.packet103.gameCompleted && MonoSingleton<UltimateController>.Instance.noServerGame)
                    {
                        InitializePlayersNoServer();
                    }
                    else if (MonoSingleton<UltimateController>.Instance.noServerGame && MonoSingleton<UltimateController>.Instance.packet103.gameCompleted)
                    {
                        long playerGold;
                        playerGold = MonoSingleton<UltimateController>.Instance.playerProfileClass.gold;
                        if (MonoSingleton<UltimateController>.Instance.showLevelUp)
                            playerGold = playerGold - MonoSingleton<UltimateController>.Instance.levelUpClass.level;
                        if (playerGold > MonoSingleton<UltimateController>.Instance.singlePlayerClass.bet)
                        {
                            FindPlayersAgain();
                        }
                        else
                        {
                            StartCoroutine(LoadScene());
                        }
                    }
                    else
                    {
                        StartCoroutine(LoadScene());
                    }
                }


                // When the match is over, every active row in the round list is destroyed unless
                // its child 1 text is "-11". Destroy is deferred to the end of the frame, so the
                // children stay in place while the loop walks them. RemoveCards runs afterwards.
                if (MonoSingleton<UltimateController>.Instance.packet103.gameCompleted)
                {
                    foreach (Transform bigChild in roundScrollContent.transform)
                    {
                        if (bigChild.GetChild(1).GetComponent<Text>().text != "-11" && bigChild.gameObject.activeSelf)
                        {
                            Destroy(bigChild.gameObject);
                        }
                    }

                    RemoveCards();
                }
            }
        }
    }

    /// <summary>
    /// Online, a player whose gold is at most singlePlayerClass.bet is sent to LoadScene and the
    /// method returns. Otherwise it sets the wait countdown to 15 seconds. Online, it also sends an
    /// empty packet with code 206 reliably to the player's own peer id and disconnects from the
    /// real-time session. Then it starts the search coroutine.
    /// </summary>
    public void FindPlayersAgain()
    {
        Debug.Log("finding players again");
        if (!MonoSingleton<UltimateController>.Instance.noServerGame)
        {
            var playerGold = MonoSingleton<UltimateController>.Instance.playerProfileClass.gold;
            if (playerGold <= MonoSingleton<UltimateController>.Instance.singlePlayerClass.bet)
            {
                StartCoroutine(LoadScene());
                return;
            }
        }
        inGameCountDown.waitSec = 15;
        if (!MonoSingleton<UltimateController>.Instance.noServerGame)
        {
            // The using block disposes the empty RTData once SendData has returned.
            using (RTData data = RTData.Get())
            {
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(206, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId });
                Debug.Log("leave game is sent");
            }
            MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
        }
        // leaveLobby is set on both the online and offline paths before FindPlayersAgainCoroutine
        // starts.
        leaveLobby = true;
        StartCoroutine(FindPlayersAgainCoroutine());
    }


}

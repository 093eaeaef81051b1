/*
 * Part of InGameController: data classes for the NoServer requests, plus the opponent reaction
 * popups. ShowEmoji shows an emoji sprite or a dialog line on the in-game popup or both end-game
 * popups. It then schedules the matching Close method after the display time, first cancelling any
 * pending close. LoadScene activates an async load once it reaches 90%.
 * NoServerMatchFoundForNewUsers cancels matchmaking and calls NewUserInitHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.RT;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using UnityEngine.UI;
using DG.Tweening;

public partial class InGameController : MonoBehaviour
{
    [Serializable]
    public class NoServerRequestDataTieGame
    {
        public List<NoServerPlayer> players;
        public int knockerPeerId;
        public CardInfoNoServer discard;
    }

    [Serializable]
    public class NoServerRequestDataEndGame
    {
        public List<NoServerPlayer> players;
        public int knockerPeerId;
        public int gameCounter;
    }

    [Serializable]
    public class NoServerPlayer
    {
        public int peerId;
        public string playerId;
        public List<CardInfoNoServer> handCards;     //this player cards
    }

    public class CardList
    {
        public List<CardInfoNoServer> cards;
    }
    public class NoServerEndGameError
    {
        public string cause;
        public string authentication;
        public string error;
    }

    // showing emoji as popup
    public void ShowEmoji(EmoticonManager emoji, bool textFlag = false, EmoticonManagerText emojiText = null)
    {
        // While isMuted is set, nothing is shown and no state changes, not even endGameEnemyemoji.
        if (isMuted)
        {
            return;
        }

        // This is stored before the text case replaces emoji. For a text reaction it holds the
        // argument that was passed, which is null when the default is used, so the Close methods
        // fall back to the first pack.
        endGameEnemyemoji = emoji;

        // A text reaction carries no EmoticonManager, so a blank one is built to carry the sender
        // id and display time through the checks below. emojiText must be non-null when textFlag
        // is true.
        if (textFlag)
        {
            emoji = new EmoticonManager();
            emoji.senderId = emojiText.senderId;
            emoji.displayMs = emojiText.displayMs;
        }

        // Reactions show only while the emoticons setting is on, and only when the sender is not
        // the local player's peer id.
        if (MonoSingleton<UltimateController>.Instance.settingsClass.emoticons)
        {
            // With the end-game screen active, the reaction goes to both end-game popups;
            // otherwise it goes to the in-game popup.
            if (EndGameScreen.activeSelf)
            {
                if (emoji.senderId != MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
                {
                    if (textFlag)
                    {
                        CancelInvoke("CloseTextEmojiEnemyEnd");
                        isText = true;
                        // dialogIndex picks the line from the first dialog set.
                        textEmojiEnemyEndGame.transform.GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.dialogs[0].dialogList[emojiText.dialogIndex];
                        textEmojiEnemyEndGame.GetComponent<Animator>().Play("EmojiTextFadee");

                        textEmojiEnemyEndGame2.transform.GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.dialogs[0].dialogList[emojiText.dialogIndex];
                        textEmojiEnemyEndGame2.GetComponent<Animator>().Play("EmojiTextFadee");

                        // The close is scheduled 0.5 s before displayMs runs out, so 3000 ms
                        // closes after 2.5 s. The CancelInvoke above drops an earlier pending
                        // close, so a new reaction restarts the timer.
                        Invoke("CloseTextEmojiEnemyEnd", (emoji.displayMs / 1000) - .5f);
                    }
                    else
                    {
                        CancelInvoke("CloseEmojiEnemyEnd");
                        isNoText = true;
                        // The sprite path is built from the pack id and emoji index, and the
                        // fade-in state name ends with the pack id, so each pack has its own
                        // state.
                        emojiEnemyEndGame.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Emojis/" + emoji.emojiPackId + "/emoji_" + emoji.emojiIndex, typeof(Sprite));
                        emojiEnemyEndGame.GetComponent<Animator>().Play("EmojiFade+_" + emoji.emojiPackId);

                        emojiEnemyEndGame2.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Emojis/" + emoji.emojiPackId + "/emoji_" + emoji.emojiIndex, typeof(Sprite));
                        emojiEnemyEndGame2.GetComponent<Animator>().Play("EmojiFade+_" + emoji.emojiPackId); 

                        Invoke("CloseEmojiEnemyEnd", (emoji.displayMs / 1000) - .5f);
                    }
                }
            }
            else
            {
                if (emoji.senderId != MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
                {
                    if (textFlag)
                    {
                        CancelInvoke("CloseTextEmojiEnemy");
                        isText = true;
                        textEmojiEnemy.transform.GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.dialogs[0].dialogList[emojiText.dialogIndex];
                        textEmojiEnemy.GetComponent<Animator>().Play("EmojiTextFadee");
                        Invoke("CloseTextEmojiEnemy", (emoji.displayMs / 1000) - .5f);
                    }
                    else
                    {
                        CancelInvoke("CloseEmojiEnemy");
                        isNoText = true;
                        emojiEnemy.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Emojis/" + emoji.emojiPackId + "/emoji_" + emoji.emojiIndex, typeof(Sprite));
                        emojiEnemy.GetComponent<Animator>().Play("EmojiFade+_" + emoji.emojiPackId);
                        Invoke("CloseEmojiEnemy", (emoji.displayMs / 1000) - .5f);   
                    }
                }
            }            
        }
    }

    private void CloseEmojiEnemyEnd()
    {
        if (endGameEnemyemoji != null)
        {
            // An empty pack id is replaced with the local player's pack before the fade-out state
            // name is built. This writes into the stored emoji object.
            if (endGameEnemyemoji.emojiPackId == string.Empty)
                endGameEnemyemoji.emojiPackId = MonoSingleton<UltimateController>.Instance.playerProfileClass.emoticonPackId;
            emojiEnemyEndGame.GetComponent<Animator>().Play("EmojiFade-_" + endGameEnemyemoji.emojiPackId);
            emojiEnemyEndGame2.GetComponent<Animator>().Play("EmojiFade-_" + endGameEnemyemoji.emojiPackId);
        }
        else
        {
            // With no stored emoji, as after a text reaction, the first pack's fade-out is played.
            emojiEnemyEndGame.GetComponent<Animator>().Play("EmojiFade-_emoticon_pack_1");
            emojiEnemyEndGame2.GetComponent<Animator>().Play("EmojiFade-_emoticon_pack_1");
        }
    }

    private void CloseTextEmojiEnemyEnd()
    {
        textEmojiEnemyEndGame.GetComponent<Animator>().Play("EmojiTextFade-");

        textEmojiEnemyEndGame2.GetComponent<Animator>().Play("EmojiTextFade-");
    }

    private void CloseEmojiEnemy()
    {
        if (endGameEnemyemoji != null)
        {
            if (endGameEnemyemoji.emojiPackId == string.Empty)
                endGameEnemyemoji.emojiPackId = MonoSingleton<UltimateController>.Instance.playerProfileClass.emoticonPackId;
            emojiEnemy.GetComponent<Animator>().Play("EmojiFade-_" + endGameEnemyemoji.emojiPackId);
        }
        else
        {
            emojiEnemy.GetComponent<Animator>().Play("EmojiFade-_emoticon_pack_1");
        }
    }

    private void CloseTextEmojiEnemy()
    {
        textEmojiEnemy.GetComponent<Animator>().Play("EmojiTextFade-");

        // Only this in-game text close resets isText. isNoText and the end-game closes leave their
        // flags set.
        isText = false;
    }

    // async scene loading
    IEnumerator LoadScene()
    {
        // Unity holds a load at 0.9 progress while activation is off. Setting allowSceneActivation
        // there lets it finish, and the coroutine yields each frame until isDone.
        while (!async.isDone)
        {
            if (async.progress >= .9f)
            {
                async.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    //when playing with empty table, the player found match for the first time
    public void NoServerMatchFoundForNewUsers()
    {
        googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("SinglePlayer").SetEventAction("MatchFound"));
        // roomId and score are strings read with int.Parse, which throws on non-numeric text
        // before matchmaking is cancelled.
        MonoSingleton<GSHelper>.Instance.CancelMatchmaking(int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.roomId), int.Parse(MonoSingleton<UltimateController>.Instance.singlePlayerClass.score), MonoSingleton<UltimateController>.Instance.bet, 10f, false);
        Debug.Log("match found in game for new users");

        NewUserInitHelper();

        // Vibrates only while the vibration setting is on.
        if (MonoSingleton<UltimateController>.Instance.settingsClass.vibration)
            Handheld.Vibrate();
    }
}

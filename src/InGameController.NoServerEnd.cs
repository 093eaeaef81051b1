/*
 * Ends a single-player game without a match server. NoServerGameEnd reads the outcome in
 * noServerEndResult, converts both hands into CardInfoNoServer lists, and fills the shared
 * requestDataEnd or requestDataTie object. It then hands that object to EndNoServerGameEnd or
 * EndNoServerGameTie. Each of those serializes the request as JSON, sends it as the requestData
 * attribute of a SINGLE_PLAYER_REQUEST_2 event, and handles the reply in a callback. On success
 * the reply is reshaped into UltimateController.Instance.packet103 and the player profile before
 * GameEnd runs. On error the callback tries to restore a playable turn and logs the card state to
 * Google Analytics.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using DG.Tweening;
using Facebook.Unity;

public partial class InGameController : MonoBehaviour
{
    /// <summary>
    /// Builds and sends the end-of-game request for the outcome in noServerEndResult. knocker
    /// chooses whose peer id is sent as knocker: 0 for the player, 1 for the bot. Any other value,
    /// including the default -1, leaves requestDataEnd.knockerPeerId as it was from earlier use.
    /// Outcomes other than Knock, Gin and Tie send nothing at all.
    /// </summary>
    void NoServerGameEnd(int knocker = -1)
    {
        // Knock and Gin both go through requestDataEnd and the EndGame action; nothing in this
        // method treats them differently.
        if (noServerEndResult == gameEnds.Knock || noServerEndResult == gameEnds.Gin)
        {
            // requestDataEnd is a field kept between calls, so the players list is recreated here;
            // otherwise players from an earlier send would stay in the list.
            requestDataEnd.players = new List<NoServerPlayer>();

            List<CardInfoNoServer> myCardsConverted = new List<CardInfoNoServer>();
            List<CardInfoNoServer> oppoCardsConverted = new List<CardInfoNoServer>();
            ConvertMyHand(myCardsConverted);
            // ConvertEnemyHand runs after ConvertMyHand and may first draw a card into the bot's
            // hand. So the bot can be sent with 10 cards even though it held 9 when this method
            // started.
            ConvertEnemyHand(oppoCardsConverted);

            NoServerPlayer player = new NoServerPlayer();
            NoServerPlayer bot = new NoServerPlayer();

            player.handCards = myCardsConverted;
            player.peerId = UltimateController.Instance.singlePlayerClass.player.peerId;
            player.playerId = UltimateController.Instance.singlePlayerClass.player.playerId;

            bot.handCards = oppoCardsConverted;
            bot.peerId = UltimateController.Instance.singlePlayerClass.bot.peerId;
            bot.playerId = UltimateController.Instance.singlePlayerClass.bot.playerId;

            // Order matters: index 0 is the player and index 1 is the bot, and the log below reads
            // them back by those indexes.
            requestDataEnd.players.Add(player);
            requestDataEnd.players.Add(bot);

            requestDataEnd.gameCounter = UltimateController.Instance.singlePlayerClass.gameCounter;

            if (knocker == 0)
            {
                requestDataEnd.knockerPeerId = UltimateController.Instance.singlePlayerClass.player.peerId;
            }
            else if (knocker == 1)
            {
                requestDataEnd.knockerPeerId = UltimateController.Instance.singlePlayerClass.bot.peerId;
            }

            Debug.Log
            (
            "end game myCards len: "+
            myCardsConverted.Count+
            "  --  end game oppoCards len: "+
            oppoCardsConverted.Count+
            "  --  botPeer:" +
            requestDataEnd.players[1].peerId +
            "  --  playerPeer:" +
            requestDataEnd.players[0].peerId +
            "  --  knockerPeerId:" +
            requestDataEnd.knockerPeerId
            );

            // Logs an error when the knocker's converted hand has 10 or fewer cards, but the
            // request is still sent. For example, a player knock (knocker 0) with 10 cards logs
            // the message and then reaches EndNoServerGameEnd all the same.
            if(knocker == 0 && myCardsConverted.Count <= 10)
                Debug.LogError("NS Mycards len is " + myCardsConverted.Count.ToString());
            else if (knocker == 1 && oppoCardsConverted.Count <= 10)
                Debug.LogError("NS OppoCards len is " + oppoCardsConverted.Count.ToString());

            // Uses the action string EndGame; the reply is handled in EndNoServerGameEnd's
            // callback.
            EndNoServerGameEnd("EndGame", requestDataEnd);
        }
        else if (noServerEndResult == gameEnds.Tie)
        {
            // Same reset as for requestDataEnd, applied to the separate tie request object so that
            // each tie send carries exactly two players.
            requestDataTie.players = new List<NoServerPlayer>();

            List<CardInfoNoServer> myCardsConverted = new List<CardInfoNoServer>();
            List<CardInfoNoServer> oppoCardsConverted = new List<CardInfoNoServer>();
            ConvertMyHand(myCardsConverted);
            ConvertEnemyHand(oppoCardsConverted);

            NoServerPlayer player = new NoServerPlayer();
            NoServerPlayer bot = new NoServerPlayer();

            player.handCards = myCardsConverted;
            player.peerId = UltimateController.Instance.singlePlayerClass.player.peerId;
            player.playerId = UltimateController.Instance.singlePlayerClass.player.playerId;

            bot.handCards = oppoCardsConverted;
            bot.peerId = UltimateController.Instance.singlePlayerClass.bot.peerId;
            bot.playerId = UltimateController.Instance.singlePlayerClass.bot.playerId;

            requestDataTie.players.Add(player);
            requestDataTie.players.Add(bot);
            // A tie always names the bot as knocker, whatever value the knocker argument has.
            requestDataTie.knockerPeerId = UltimateController.Instance.singlePlayerClass.bot.peerId;

            // The pending discard held in cardToBeDiscarded goes out with the tie request.
            requestDataTie.discard = cardToBeDiscarded;
            // Uses the action string TieGame; the reply is handled in EndNoServerGameTie's
            // callback.
            EndNoServerGameTie("TieGame", requestDataTie);
        }
    }

    /// <summary>
    /// Appends one CardInfoNoServer per object in UltimateController.Instance.myCards, in hand
    /// order, to the given list without clearing it first. cardId comes from the Cards component
    /// and rank from its value2. Suit strings map to numbers, for example karo to 2 and sinek to 1.
    /// A suit string that matches none of the four branches is given no suit by this method, and
    /// the card is still added.
    /// </summary>
    void ConvertMyHand(List<CardInfoNoServer> cards)
    {
        for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
        {
            CardInfoNoServer card = new CardInfoNoServer();
            card.cardId = UltimateController.Instance.myCards[i].GetComponent<Cards>().cardId;
            card.rank = UltimateController.Instance.myCards[i].GetComponent<Cards>().value2;
            if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "karo")
            {
                card.suit = 2;
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "maça")
            {
                card.suit = 4;
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "kupa")
            {
                card.suit = 3;
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "sinek")
            {
                card.suit = 1;
            }
            cards.Add(card);
        }
    }

    /// <summary>
    /// Converts the opponent's hand into request cards. Unlike ConvertMyHand, it can change the
    /// game state before converting.
    /// </summary>
    void ConvertEnemyHand(List<CardInfoNoServer> cards)
    {
        // Only a bot hand of exactly 9 cards triggers a draw; hands of 10 or 11 cards are
        // converted as they are.
        if(UltimateController.Instance.enemyCard.Count == 9)
        {
            // Takes the prefab at cardArrayIndex in the shuffled array and spawns it at (0, 7, 0).
            // The index is incremented right after, so the next draw does not reuse the same card.
            GameObject newCard = Instantiate<GameObject>(CardArrayShuffle[UltimateController.Instance.cardArrayIndex], new Vector3(0, 7, 0), Quaternion.identity);
            UltimateController.Instance.cardArrayIndex++;
            // The card is tagged OnEnemy and added to both enemyCard and enemyDeadwoods, so the
            // bot's hand list and deadwood list both hold it.
            newCard.tag = "OnEnemy";
            UltimateController.Instance.enemyCard.Add(newCard);
            UltimateController.Instance.enemyDeadwoods.Add(newCard);
        }
        // Uses the same suit mapping as ConvertMyHand. For example, a 9-card hand yields 10
        // entries because of the draw above.
        for (int i = 0; i < UltimateController.Instance.enemyCard.Count; i++)
        {
            CardInfoNoServer card = new CardInfoNoServer();
            card.cardId = UltimateController.Instance.enemyCard[i].GetComponent<Cards>().cardId;
            card.rank = UltimateController.Instance.enemyCard[i].GetComponent<Cards>().value2;
            if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "karo")
            {
                card.suit = 2;
            }
            else if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "maça")
            {
                card.suit = 4;
            }
            else if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "kupa")
            {
                card.suit = 3;
            }
            else if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "sinek")
            {
                card.suit = 1;
            }
            cards.Add(card);
        }
    }

    /// <summary>
    /// Same conversion as ConvertMyHand, but for any list of card objects. An empty list adds
    /// nothing.
    /// </summary>
    void ConvertCards(List<CardInfoNoServer> cards, List<GameObject> convert)
    {
        for (int i = 0; i < convert.Count; i++)
        {
            CardInfoNoServer card = new CardInfoNoServer();
            card.cardId = convert[i].GetComponent<Cards>().cardId;
            card.rank = convert[i].GetComponent<Cards>().value2;
            if (convert[i].GetComponent<Cards>().suit == "karo")
            {
                card.suit = 2;
            }
            else if (convert[i].GetComponent<Cards>().suit == "maça")
            {
                card.suit = 4;
            }
            else if (convert[i].GetComponent<Cards>().suit == "kupa")
            {
                card.suit = 3;
            }
            else if (convert[i].GetComponent<Cards>().suit == "sinek")
            {
                card.suit = 1;
            }
            cards.Add(card);
        }
    }

    /// <summary>
    /// Flattens a list of card groups into one list, group by group and in order within each group,
    /// using the same suit mapping as ConvertCards. For example, groups of 3 and 4 cards append 7
    /// entries. Empty groups and an empty outer list add nothing.
    /// </summary>
    void ConvertSets(List<CardInfoNoServer> cards, List<List<GameObject>> convert)
    {
        for (int j = 0; j < convert.Count; j++)
        {
            for (int i = 0; i < convert[j].Count; i++)
            {
                CardInfoNoServer card = new CardInfoNoServer();
                card.cardId = convert[j][i].GetComponent<Cards>().cardId;
                card.rank = convert[j][i].GetComponent<Cards>().value2;
                if (convert[j][i].GetComponent<Cards>().suit == "karo")
                {
                    card.suit = 2;
                }
                else if (convert[j][i].GetComponent<Cards>().suit == "maça")
                {
                    card.suit = 4;
                }
                else if (convert[j][i].GetComponent<Cards>().suit == "kupa")
                {
                    card.suit = 3;
                }
                else if (convert[j][i].GetComponent<Cards>().suit == "sinek")
                {
                    card.suit = 1;
                }
                cards.Add(card);
            }
        }
    }



    /// <summary>
    /// Sends the tie request and applies the reply. The request carries two string attributes on
    /// the SINGLE_PLAYER_REQUEST_2 event: requestAction and requestData, the latter holding the
    /// JSON of requestData. In the callback, every error case ends with an InvalidGameEnd analytics
    /// event. A successful reply builds packet103 from the local round history plus a tie round,
    /// then calls GameEnd.
    /// </summary>
    void EndNoServerGameTie(string requestAction, NoServerRequestDataTieGame requestData)
    {
        // The round counter is reset before sending, so it is already zero whether the request
        // later succeeds or fails.
        _roundCount = 0;
        // The same JSON string is sent and is also put into both analytics labels below.
        string requestJson = FSerializer.ToJson(requestData);
        Debug.Log("endGame tie json: " + requestJson);

        List<EventAttribute> requestList = new List<EventAttribute>();
        EventAttribute attribute;

        attribute = new EventAttribute();
        attribute.key = "requestAction";
        attribute.value = requestAction;
        requestList.Add(attribute);

        attribute = new EventAttribute();
        attribute.key = "requestData";
        attribute.value = requestJson;
        requestList.Add(attribute);

        // The delegate receives the LogEventResponse, and HasErrors chooses between the error path
        // and the success path.
        RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", requestList, delegate (LogEventResponse response)
        {
            if (response.HasErrors == true)
            {
                string errJson = response.Errors.JSON;
                Debug.Log("endGame tie err: " + errJson);
                // The error JSON is parsed into NoServerEndGameError so that its authentication
                // and error fields can be checked.
                NoServerEndGameError errorClass = FSerializer.FromJson<NoServerEndGameError>(errJson);

                // An authorization failure only logs here. It still reaches the analytics event
                // that follows this chain.
                if (errorClass.authentication == "NOTAUTHORIZED")
                {
                    Debug.LogError("NOTAUTHORIZED error");
                }
                else if (errorClass.error == "timeout")
                {

                    Debug.LogError("timeout error");
                    
                    // Stops both the player's and the enemy's countdowns, then gives the turn to
                    // whoever holds 11 cards. The player's forced move is checked first, then the
                    // bot's discard. With neither at 11, nothing further happens.
                    UltimateController.Instance.StopNoServerGameCountDown();
                    UltimateController.Instance.StopNoServerGameCountDownenemy();

                    if (UltimateController.Instance.myCards.Count == 11)
                    {
                        MakeForcedMove();
                    }
                    else if (UltimateController.Instance.enemyCard.Count == 11)
                    {
                        MakeEnemyDiscard(false);
                    }
                }
                else
                {
                    // Removes cards from the end while the index is above 10, so at most 11 cards
                    // remain. For example, 14 cards become 11, and the player's owed discard is
                    // then forced below.
                    int cardCount = UltimateController.Instance.myCards.Count;
                    for (int y = cardCount - 1; y > 10; y--)
                    {
                        Destroy(UltimateController.Instance.myCards[y]);
                        UltimateController.Instance.myCards.RemoveAt(y);
                    }

                    // Recounts after trimming. The player check comes first, then the bot's
                    // 11-card discard, then a 9-card bot draws. Example: the player with 10 cards
                    // and the bot with 9 leads to MakeEnemyDraw.
                    cardCount = UltimateController.Instance.myCards.Count;
                    if (cardCount == 11)
                    {
                        MakeForcedMove();
                    }
                    else if (UltimateController.Instance.enemyCard.Count == 11)
                    {
                        MakeEnemyDiscard(false);
                    }
                    else if (UltimateController.Instance.enemyCard.Count == 9)
                    {
                        MakeEnemyDraw(false, false);
                    }
                }
                // Snapshots deadwoods, sets and both hands into CardList objects for the analytics
                // label. This runs for every error kind, including authorization failures and
                // timeouts.
                CardList deadwoods = new CardList();
                CardList sets = new CardList();
                CardList myCards = new CardList();
                CardList enemyCards = new CardList();

                deadwoods.cards = new List<CardInfoNoServer>();
                sets.cards = new List<CardInfoNoServer>();
                myCards.cards = new List<CardInfoNoServer>();
                enemyCards.cards = new List<CardInfoNoServer>();

                List<CardInfoNoServer> deadwoodsConvert = new List<CardInfoNoServer>();
                List<CardInfoNoServer> setsConvert = new List<CardInfoNoServer>();
                List<CardInfoNoServer> myCardsConvert = new List<CardInfoNoServer>();
                List<CardInfoNoServer> enemyCardsConvert = new List<CardInfoNoServer>();

                // The conversions read the lists after the trimming above, so the logged hands
                // show the card counts left after any removal.
                ConvertCards(deadwoodsConvert, UltimateController.Instance.deadwoods);
                ConvertCards(myCardsConvert, UltimateController.Instance.myCards);
                ConvertCards(enemyCardsConvert, UltimateController.Instance.enemyCard);
                ConvertSets(setsConvert, UltimateController.Instance.sets);

                deadwoods.cards = deadwoodsConvert;
                sets.cards = setsConvert;
                myCards.cards = myCardsConvert;
                enemyCards.cards = enemyCardsConvert;

                // The label joins the sent JSON, knocker, own peer id, error JSON, the JsonUtility
                // form of each snapshot, score, the completion flag, app version, GameSparks
                // availability and authentication, and the local time.
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("InvalidGameEnd").SetEventLabel(" SentData Tie: " + requestJson +
                    " Knocker: " + requestData.knockerPeerId + " MyPeerId: " + UltimateController.Instance.playerProfileClass.peerId +
                    " RequestAction: " + requestAction + " Error: " + errJson + " Deadwoods: " + JsonUtility.ToJson(deadwoods) +
                    " Sets: " + JsonUtility.ToJson(sets) + " MyCards: " + JsonUtility.ToJson(myCards) + " EnemyCards: " +
                    JsonUtility.ToJson(enemyCards) + " Score: " + UltimateController.Instance.score +
                    " GameCompleted: " + UltimateController.Instance.packet103.gameCompleted +
                    " App Version" + UltimateController.Instance.DebugVersion + " GSAvailable: "
                    + GS.Available + " GSAuthenticated: " + GS.Authenticated + " Time: " + System.DateTime.Now));
            }
            else
            {
                string json = response.ScriptData.JSON;
                Debug.Log("tie: " + json);
                NoMoreWaitServer(true);

                UltimateController.Instance.StopNoServerGameCountDown();

                // The reply's ScriptData JSON is parsed into PacketManagerNoServer. Its endState
                // is reshaped below and then stored as packet103.
                PacketManagerNoServer helper = FSerializer.FromJson<PacketManagerNoServer>(json);

                helper.endState.rounds = new List<Rounds>();


                // The tie reply's own rounds are not used. Round history comes from the current
                // packet103, or an empty list when that is null. Assigning a List copies only the
                // reference, so the tie round added below also appears in the old packet103's
                // list.
                if (UltimateController.Instance.packet103.rounds != null)
                {
                    helper.endState.rounds = UltimateController.Instance.packet103.rounds;
                }
                else
                {
                    helper.endState.rounds = new List<Rounds>();   
                }

                // Example: with two rounds already in packet103, endState.rounds ends with three
                // entries, the last being this round with score 0 and winner 1.
                Rounds tieRound = new Rounds();
                tieRound.endResult = gameEnds.Tie;
                tieRound.score = 0;
                tieRound.winner = 1;
                helper.endState.rounds.Add(tieRound);


                helper.endState.autoPlayMillis = helper.singlePlayerInfo.autoPlayMillis;
                helper.endState.gameCompleted = helper.gameCompleted;
                // Peer ids are overwritten with 1 for the player and 2 for the bot before the
                // profiles are copied. As a result, me.profile.peerId below becomes 1 and the
                // opponent's becomes 2.
                helper.singlePlayerInfo.player.peerId = 1;
                helper.singlePlayerInfo.bot.peerId = 2;

                // New profiles replace whatever the reply held. The player's fields come from
                // singlePlayerInfo.player, plus xp and xpForNextLevel from singlePlayerInfo; the
                // bot's fields come from singlePlayerInfo.bot.
                helper.endState.me.profile = new PlayerProfile();
                helper.endState.opponent.profile = new PlayerProfile();

                helper.endState.me.profile.displayName = helper.singlePlayerInfo.player.displayName;
                helper.endState.me.profile.gold = helper.singlePlayerInfo.player.gold;
                helper.endState.me.profile.level = helper.singlePlayerInfo.player.level;
                helper.endState.me.profile.avatarId = helper.singlePlayerInfo.player.avatarId;
                helper.endState.me.profile.charmId = helper.singlePlayerInfo.player.charmId;
                helper.endState.me.profile.frameId = helper.singlePlayerInfo.player.frameId;
                helper.endState.me.profile.imageUrl = helper.singlePlayerInfo.player.imageUrl;
                helper.endState.me.profile.xp = helper.singlePlayerInfo.xp;
                helper.endState.me.profile.xpForNextLevel = helper.singlePlayerInfo.xpForNextLevel;
                helper.endState.me.profile.peerId = helper.singlePlayerInfo.player.peerId;

                helper.endState.me.xpGains = helper.singlePlayerInfo.xpGains;
                helper.endState.me.jackpot = helper.singlePlayerInfo.jackpot;

                helper.endState.opponent.profile.displayName = helper.singlePlayerInfo.bot.displayName;
                helper.endState.opponent.profile.peerId = helper.singlePlayerInfo.bot.peerId;
                helper.endState.opponent.profile.gold = helper.singlePlayerInfo.bot.gold;
                helper.endState.opponent.profile.level = helper.singlePlayerInfo.bot.level;
                helper.endState.opponent.profile.avatarId = helper.singlePlayerInfo.bot.avatarId;
                helper.endState.opponent.profile.charmId = helper.singlePlayerInfo.bot.charmId;
                helper.endState.opponent.profile.frameId = helper.singlePlayerInfo.bot.frameId;
                helper.endState.opponent.profile.imageUrl = helper.singlePlayerInfo.bot.imageUrl;

                // The comparison uses playerProfileClass as it was before this reply, since it is
                // replaced only below. Example: if that peer id equals knocker.peerId, the
                // knocker's hands before and after layoff go to me and the other side's go to
                // opponent. Otherwise the two are swapped.
                if (UltimateController.Instance.playerProfileClass.peerId == helper.endState.knocker.peerId)
                {
                    helper.endState.me.handBeforeLayoff = helper.endState.knocker.handBeforeLayoff;
                    helper.endState.me.handAfterLayoff = helper.endState.knocker.handAfterLayoff;
                    helper.endState.opponent.handBeforeLayoff = helper.endState.other.handBeforeLayoff;
                    helper.endState.opponent.handAfterLayoff = helper.endState.other.handAfterLayoff;
                }
                else
                {
                    helper.endState.opponent.handBeforeLayoff = helper.endState.knocker.handBeforeLayoff;
                    helper.endState.opponent.handAfterLayoff = helper.endState.knocker.handAfterLayoff;
                    helper.endState.me.handBeforeLayoff = helper.endState.other.handBeforeLayoff;
                    helper.endState.me.handAfterLayoff = helper.endState.other.handAfterLayoff;
                }

                // packet103 and playerProfileClass are set before the success event, so its label
                // reads the new winner, completion flag and peer id.
                UltimateController.Instance.packet103 = helper.endState;
                UltimateController.Instance.playerProfileClass = helper.singlePlayerInfo.player;
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Success").SetEventAction("GameEnd").SetEventLabel(" SentData: " + requestJson +
                    " Knocker: " + requestData.knockerPeerId + " MyPeerId: " + UltimateController.Instance.playerProfileClass.peerId +
                    " Winner: " + UltimateController.Instance.packet103.winner + " GameCompleted: " +
                    UltimateController.Instance.packet103.gameCompleted + " App Version" + UltimateController.Instance.DebugVersion +
                    " Time: " + System.DateTime.Now));

                // GameEnd runs last and only on success, after all of the shared state above has
                // been updated.
                GameEnd();
            }
        });
    }

    /// <summary>
    /// Sends the knock or gin request and applies the reply, using the same request shape, event
    /// name and success reshaping as EndNoServerGameTie. It differs in two ways. An error whose
    /// JSON contains SinglePlayer gameCompleted 2 logs the card state, calls GameEndError with the
    /// knocker's peer id, and returns. A success copies its rounds from the reply's
    /// singlePlayerInfo instead of the local history.
    /// </summary>
    void EndNoServerGameEnd(string requestAction, NoServerRequestDataEndGame requestData)
    {
        _roundCount = 0;
        string requestJson = FSerializer.ToJson(requestData);
        Debug.Log("endGame json: " + requestJson);

        List<EventAttribute> requestList = new List<EventAttribute>();
        EventAttribute attribute;

        attribute = new EventAttribute();
        attribute.key = "requestAction";
        attribute.value = requestAction;
        requestList.Add(attribute);

        attribute = new EventAttribute();
        attribute.key = "requestData";
        attribute.value = requestJson;
        requestList.Add(attribute);

        RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", requestList, delegate (LogEventResponse response)
        {
            if (response.HasErrors == true)
            {
                string errJson = response.Errors.JSON;
                Debug.Log("endGame err: " + errJson);
                NoServerEndGameError errorClass = FSerializer.FromJson<NoServerEndGameError>(errJson);

                // As in the tie path, an authorization error only logs, then falls through to the
                // InvalidGameEnd event at the end of this error block.
                if (errorClass.authentication == "NOTAUTHORIZED")
                {
                    Debug.LogError("NOTAUTHORIZED error");
                }
                else if (errorClass.error == "timeout")
                {

                    Debug.LogError("timeout error");

                    // Timeout handling matches the tie path: both countdowns stop, and whichever
                    // side holds 11 cards is moved, the player first.
                    UltimateController.Instance.StopNoServerGameCountDown();
                    UltimateController.Instance.StopNoServerGameCountDownenemy();

                    if (UltimateController.Instance.myCards.Count == 11)
                    {
                        MakeForcedMove();
                    }
                    else if (UltimateController.Instance.enemyCard.Count == 11)
                    {
                        MakeEnemyDiscard(false);
                    }
                }

                else
                {
                    // Matches a substring of the raw error JSON rather than a parsed field. When
                    // it matches, the game ends through GameEndError, and the return skips both
                    // the turn recovery and the second analytics event below.
                    if (errJson.Contains("SinglePlayer gameCompleted 2"))
                    {
                        CardList deadwoods = new CardList();
                        CardList sets = new CardList();
                        CardList myCards = new CardList();
                        CardList enemyCards = new CardList();

                        deadwoods.cards = new List<CardInfoNoServer>();
                        sets.cards = new List<CardInfoNoServer>();
                        myCards.cards = new List<CardInfoNoServer>();
                        enemyCards.cards = new List<CardInfoNoServer>();

                        List<CardInfoNoServer> deadwoodsConvert = new List<CardInfoNoServer>();
                        List<CardInfoNoServer> setsConvert = new List<CardInfoNoServer>();
                        List<CardInfoNoServer> myCardsConvert = new List<CardInfoNoServer>();
                        List<CardInfoNoServer> enemyCardsConvert = new List<CardInfoNoServer>();

                        ConvertCards(deadwoodsConvert, UltimateController.Instance.deadwoods);
                        ConvertCards(myCardsConvert, UltimateController.Instance.myCards);
                        ConvertCards(enemyCardsConvert, UltimateController.Instance.enemyCard);
                        ConvertSets(setsConvert, UltimateController.Instance.sets);

                        deadwoods.cards = deadwoodsConvert;
                        sets.cards = setsConvert;
                        myCards.cards = myCardsConvert;
                        enemyCards.cards = enemyCardsConvert;

                        googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("InvalidGameEnd").SetEventLabel(" SentData: " + requestJson +
                            " Knocker: " + requestData.knockerPeerId + " MyPeerId: " + UltimateController.Instance.playerProfileClass.peerId +
                            " RequestAction: " + requestAction + " Error: " + errJson + " Deadwoods: " + JsonUtility.ToJson(deadwoods) +
                            " Sets: " + JsonUtility.ToJson(sets) + " MyCards: " + JsonUtility.ToJson(myCards) + " EnemyCards: " +
                            JsonUtility.ToJson(enemyCards) + " Score: " + UltimateController.Instance.score +
                            " GameCompleted: " + UltimateController.Instance.packet103.gameCompleted +
                            " App Version" + UltimateController.Instance.DebugVersion + " Time: " + System.DateTime.Now));

                        // GameEndError receives the knocker peer id that was sent, not one taken
                        // from the reply.
                        GameEndError(requestData.knockerPeerId);
                        
                        return;
                    }

                    // Same trimming and turn recovery as in the tie path, with the same 11-card
                    // upper bound.
                    int cardCount = UltimateController.Instance.myCards.Count;
                    for (int y = cardCount - 1; y > 10; y--)
                    {
                        Destroy(UltimateController.Instance.myCards[y]);
                        UltimateController.Instance.myCards.RemoveAt(y);
                    }

                    cardCount = UltimateController.Instance.myCards.Count;
                    // Example: if the player still has 11 cards after trimming, the forced move is
                    // made even when the bot also holds 11.
                    if (cardCount == 11)
                    {
                        MakeForcedMove();
                    }
                    else if (UltimateController.Instance.enemyCard.Count == 11)
                    {
                        MakeEnemyDiscard(false);
                    }
                    else if (UltimateController.Instance.enemyCard.Count == 9)
                    {
                        MakeEnemyDraw(false, false);
                    }
                }
                // Reached for authorization errors, timeouts and the trimming path, but not for
                // the gameCompleted case that returned above. The snapshot is taken after any
                // trimming.
                CardList deadwoods2 = new CardList();
                CardList sets2 = new CardList();
                CardList myCards2 = new CardList();
                CardList enemyCards2 = new CardList();

                deadwoods2.cards = new List<CardInfoNoServer>();
                sets2.cards = new List<CardInfoNoServer>();
                myCards2.cards = new List<CardInfoNoServer>();
                enemyCards2.cards = new List<CardInfoNoServer>();

                List<CardInfoNoServer> deadwoodsConvert2 = new List<CardInfoNoServer>();
                List<CardInfoNoServer> setsConvert2 = new List<CardInfoNoServer>();
                List<CardInfoNoServer> myCardsConvert2 = new List<CardInfoNoServer>();
                List<CardInfoNoServer> enemyCardsConvert2 = new List<CardInfoNoServer>();

                ConvertCards(deadwoodsConvert2, UltimateController.Instance.deadwoods);
                ConvertCards(myCardsConvert2, UltimateController.Instance.myCards);
                ConvertCards(enemyCardsConvert2, UltimateController.Instance.enemyCard);
                ConvertSets(setsConvert2, UltimateController.Instance.sets);




                deadwoods2.cards = deadwoodsConvert2;
                sets2.cards = setsConvert2;
                myCards2.cards = myCardsConvert2;
                enemyCards2.cards = enemyCardsConvert2;

                // Same fields as the tie path's error event; only the SentData prefix differs,
                // with no Tie marker.
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("InvalidGameEnd").SetEventLabel(" SentData: " + requestJson +
                    " Knocker: " + requestData.knockerPeerId + " MyPeerId: " + UltimateController.Instance.playerProfileClass.peerId +
                    " RequestAction: " + requestAction + " Error: " + errJson + " Deadwoods: " + JsonUtility.ToJson(deadwoods2) +
                    " Sets: " + JsonUtility.ToJson(sets2) + " MyCards: " + JsonUtility.ToJson(myCards2) + " EnemyCards: " +
                    JsonUtility.ToJson(enemyCards2) + " Score: " + UltimateController.Instance.score +
                    " GameCompleted: " + UltimateController.Instance.packet103.gameCompleted +
                    " App Version" + UltimateController.Instance.DebugVersion + " GSAvailable: "
                    + GS.Available + " GSAuthenticated: " + GS.Authenticated + " Time: " + System.DateTime.Now));
            }
            else
            {
                string json = response.ScriptData.JSON;
                // Unlike the tie path, the reply JSON is not written to the debug log before
                // parsing.
                NoMoreWaitServer(true);
                UltimateController.Instance.StopNoServerGameCountDown();

                PacketManagerNoServer helper = FSerializer.FromJson<PacketManagerNoServer>(json);

                // Rounds are copied one by one from singlePlayerInfo.rounds into a new list.
                // endState and singlePlayerInfo therefore hold separate lists that contain the
                // same Rounds entries.
                helper.endState.rounds = new List<Rounds>();
                for (int i = 0; i < helper.singlePlayerInfo.rounds.Count; i++)
                {
                    helper.endState.rounds.Add(helper.singlePlayerInfo.rounds[i]);
                }
                helper.endState.autoPlayMillis = helper.singlePlayerInfo.autoPlayMillis;
                helper.endState.gameCompleted = helper.gameCompleted;
                // Same fixed peer ids as the tie path, 1 and 2. They are set before the profile
                // copies, so me gets 1 and opponent gets 2.
                helper.singlePlayerInfo.player.peerId = 1;
                helper.singlePlayerInfo.bot.peerId = 2;

                helper.endState.me.profile = new PlayerProfile();
                helper.endState.opponent.profile = new PlayerProfile();

                helper.endState.me.profile.displayName = helper.singlePlayerInfo.player.displayName;
                helper.endState.me.profile.gold = helper.singlePlayerInfo.player.gold;
                helper.endState.me.profile.level = helper.singlePlayerInfo.player.level;
                helper.endState.me.profile.avatarId = helper.singlePlayerInfo.player.avatarId;
                helper.endState.me.profile.charmId = helper.singlePlayerInfo.player.charmId;
                helper.endState.me.profile.frameId = helper.singlePlayerInfo.player.frameId;
                helper.endState.me.profile.imageUrl = helper.singlePlayerInfo.player.imageUrl;
                // Besides the fields the tie path copies, jackpotBonus is filled here from
                // jackpotBroken.
                helper.endState.me.jackpot = helper.singlePlayerInfo.jackpot;
                helper.endState.me.jackpotBonus = helper.singlePlayerInfo.jackpotBroken;
                helper.endState.me.profile.xp = helper.singlePlayerInfo.xp;
                helper.endState.me.profile.xpForNextLevel = helper.singlePlayerInfo.xpForNextLevel;
                helper.endState.me.profile.peerId = helper.singlePlayerInfo.player.peerId;
                helper.endState.me.xpGains = helper.singlePlayerInfo.xpGains;

                helper.endState.opponent.profile.displayName = helper.singlePlayerInfo.bot.displayName;
                helper.endState.opponent.profile.gold = helper.singlePlayerInfo.bot.gold;
                helper.endState.opponent.profile.level = helper.singlePlayerInfo.bot.level;
                helper.endState.opponent.profile.avatarId = helper.singlePlayerInfo.bot.avatarId;
                helper.endState.opponent.profile.charmId = helper.singlePlayerInfo.bot.charmId;
                helper.endState.opponent.profile.frameId = helper.singlePlayerInfo.bot.frameId;
                helper.endState.opponent.profile.imageUrl = helper.singlePlayerInfo.bot.imageUrl;
                helper.endState.opponent.profile.peerId = helper.singlePlayerInfo.bot.peerId;

                // Same knocker-to-side mapping as the tie path, again compared against the profile
                // from before this reply.
                if (UltimateController.Instance.playerProfileClass.peerId == helper.endState.knocker.peerId)
                {
                    helper.endState.me.handBeforeLayoff = helper.endState.knocker.handBeforeLayoff;
                    helper.endState.me.handAfterLayoff = helper.endState.knocker.handAfterLayoff;
                    helper.endState.opponent.handBeforeLayoff = helper.endState.other.handBeforeLayoff;
                    helper.endState.opponent.handAfterLayoff = helper.endState.other.handAfterLayoff;
                }
                else
                {
                    helper.endState.opponent.handBeforeLayoff = helper.endState.knocker.handBeforeLayoff;
                    helper.endState.opponent.handAfterLayoff = helper.endState.knocker.handAfterLayoff;
                    helper.endState.me.handBeforeLayoff = helper.endState.other.handBeforeLayoff;
                    helper.endState.me.handAfterLayoff = helper.endState.other.handAfterLayoff;
                }

                // Shared state is replaced in the same order as the tie path: packet103 first,
                // then the player profile, then the success event and GameEnd.
                UltimateController.Instance.packet103 = helper.endState;
                UltimateController.Instance.playerProfileClass = helper.singlePlayerInfo.player;
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Success").SetEventAction("GameEnd").SetEventLabel(" SentData: " + requestJson +
                    " Knocker: " + requestData.knockerPeerId + " MyPeerId: " + UltimateController.Instance.playerProfileClass.peerId +
                    " Winner: " + UltimateController.Instance.packet103.winner + " GameCompleted: " + UltimateController.Instance.packet103.gameCompleted +
                    " App Version" + UltimateController.Instance.DebugVersion + " Time: " + System.DateTime.Now));

                GameEnd();
            }
        });
    }


    /// <summary>
    /// Only starts the PassCome animation state on MiddleButtonAnim; it changes no card or request
    /// state.
    /// </summary>
    public void EnablePass()
    {
        MiddleButtonAnim.Play("PassCome");
    }
}

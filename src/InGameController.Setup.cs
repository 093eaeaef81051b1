/*
 * Sets up the in-game scene: it fills the hand-layout tables, switches event subscriptions and
 * background art on enable and disable, and in Start resets the per-match state kept on the
 * UltimateController singleton. Start runs HandleCardTypes to build the deck visuals from the
 * profile's card front and back ids, then CheckPause to sync the settings toggles and emoji menus.
 * For a game with no server it either resumes a saved game or starts a new one and sends a start
 * request. It ends by loading scene 2 in the background without switching to it.
 */
using GameSparks.Api.Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class InGameController : MonoBehaviour
{
    /// <summary>
    /// Fills two fan layouts for a hand, one with ten slots and one with eleven; each position list
    /// is paired by index with the rotation list of the same size.
    /// </summary>
    private void InitializeMoveRotate()
    {
        // Ten slots from left to right; z drops by 0.1 per slot, so every slot has its own depth.
        cardPositions = new List<Vector3>()
            {
                new Vector3(-5.21f,-3.9f,-0.2f),
                new Vector3(-4.09f,-3.35f,-0.3f),
                new Vector3(-2.89f,-2.92f,-0.4f),
                new Vector3(-1.67f,-2.62f,-0.5f),
                new Vector3(-0.42f,-2.37f,-0.6f),
                new Vector3(0.8f,-2.32f,-0.7f),
                new Vector3(2.06f,-2.53f,-0.8f),
                new Vector3(3.22f,-2.88f,-0.9f),
                new Vector3(4.42f,-3.23f,-1),
                new Vector3(5.57f,-3.78f,-1.1f)
            };

        // Z angles for the ten slots, indexed like cardPositions, tilting from positive on the
        // left to negative on the right.
        cardRotations = new List<Vector3>()
            {
                new Vector3(0f,0f,21f),
                new Vector3(0f,0f,16f),
                new Vector3(0f,0f,11.2f),
                new Vector3(0f,0f,7.5f),
                new Vector3(0f,0f,3.3f),
                new Vector3(0f,0f,-3.34f),
                new Vector3(0f,0f,-8f),
                new Vector3(0f,0f,-12.3f),
                new Vector3(0f,0f,-15f),
                new Vector3(0f,0f,-20f)
            };

        // Eleven-slot layout; x is near-symmetric around the middle slot at 0, and z again drops
        // 0.1 per slot, from -0.1 to -1.1.
        cardPositions11 = new List<Vector3>()
            {
                new Vector3(-5.50f, -4.1f, -0.1f),
                new Vector3(-4.50f, -3.6f, -0.2f),
                new Vector3(-3.10f, -3.1f, -0.3f),
                new Vector3(-2.00f, -2.7f, -0.4f),
                new Vector3(-1.00f, -2.4f, -0.5f),
                new Vector3(0.00f, -2.25f, -0.6f),
                new Vector3(1.00f, -2.4f, -0.7f),
                new Vector3(2.00f, -2.7f, -0.8f),
                new Vector3(3.10f, -3.1f, -0.9f),
                new Vector3(4.50f, -3.6f, -1f),
                new Vector3(5.50f, -4.1f, -1.1f)
            };

        // Eleven z angles paired with cardPositions11; the middle slot (index 5) is upright at 0.
        cardRotations11 = new List<Vector3>()
            {
                new Vector3(0f,0f,24f),
                new Vector3(0f,0f,20f),
                new Vector3(0f,0f,16f),
                new Vector3(0f,0f,12f),
                new Vector3(0f,0f,4f),
                new Vector3(0f,0f,0f),
                new Vector3(0f,0f,-4f),
                new Vector3(0f,0f,-12f),
                new Vector3(0f,0f,-16f),
                new Vector3(0f,0f,-20),
                new Vector3(0f,0f,-24f)
            };
    }

    void HandleTheme()
    {
       
    }

    /// <summary>
    /// Turns on hooks for the scene each time it is enabled; OnDisable reverses each subscription,
    /// so the two methods must change together.
    /// </summary>
    void OnEnable()
    {
        // Without the controller nothing is subscribed and no background is loaded; the later
        // reads of Instance depend on this guard.
        if (MonoSingleton<UltimateController>.Instance == null)
            return;
        if (MonoSingleton<UltimateController>.Instance != null)
            MonoSingleton<UltimateController>.Instance.popUpAvail = false;
        if (MonoSingleton<Listener>.Instance != null)
        {
            // These events are static, so a handler left attached after this object is destroyed
            // would still be called; OnDisable removes them under the same Listener check.
            Listener.gameEnd += GameEnd;
            Listener.matchFoundInGame += MatchFound;
        }
        if (MonoSingleton<UltimateController>.Instance != null)
        {
            UltimateController.waitServer += WaitServer;
            UltimateController.waitNoServerGame += WaitNoServerGame;
        }
        // Subscribed with no guard, and removed with no guard in OnDisable.
        Cards.makeEnemyMove += MakeEnemyDraw;
        PileNewCard.drawCardNoServer += DrawCardNoServer;

        MonoSingleton<UltimateController>.Instance.lobbyInviteCount = 0;

        // A null or empty background id falls back to "bg_1" and is written back to the profile,
        // so later reads also see it.
        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.bgId == null || MonoSingleton<UltimateController>.Instance.playerProfileClass.bgId == string.Empty)
            MonoSingleton<UltimateController>.Instance.playerProfileClass.bgId = "bg_1";

        // The same id picks both the in-game sprite and the end-game sprite from a sub-folder;
        // Resources.Load gives null if the asset is missing, and the 'as Sprite' cast then leaves
        // the sprite null.
        Bg.sprite = Resources.Load("Backgrounds/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.bgId, typeof(Sprite)) as Sprite;
        EndGameBg.sprite = Resources.Load("Backgrounds/_EndGame/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.bgId, typeof(Sprite)) as Sprite;

        HandleTheme();

    }

    /// <summary>
    /// Allows pop-ups again and removes every handler that OnEnable added.
    /// </summary>
    void OnDisable()
    {
        if (MonoSingleton<UltimateController>.Instance != null)
            MonoSingleton<UltimateController>.Instance.popUpAvail = true;
        if (MonoSingleton<Listener>.Instance != null)
        {
            Listener.gameEnd -= GameEnd;
            Listener.matchFoundInGame -= MatchFound;
        }
        if (MonoSingleton<UltimateController>.Instance != null)
        {
            UltimateController.waitServer -= WaitServer;
            UltimateController.waitNoServerGame -= WaitNoServerGame;
            // Stops coroutines on the controller as well as on this object, because the controller
            // outlives the scene.
            MonoSingleton<UltimateController>.Instance.StopAllCor();
        }
        Cards.makeEnemyMove -= MakeEnemyDraw;
        PileNewCard.drawCardNoServer -= DrawCardNoServer;

        // Cancels Invoke calls and coroutines still pending on this object, so none run after it
        // is disabled.
        CancelInvoke();
        StopAllCoroutines();
    }

    /// <summary>
    /// Resets the per-match state on the controller before play; it assumes the controller already
    /// exists and does not check it for null.
    /// </summary>
    void Start()
    {
        Debug.Log("in game start  -  noServerGame: " + MonoSingleton<UltimateController>.Instance.noServerGame + "  -  noServerCountinue: " + MonoSingleton<UltimateController>.Instance.noServerCountinue + "  -  GameEndOnlinePlay: " + MonoSingleton<UltimateController>.Instance.GameEndOnlinePlay);
        // Saves the starting positions of the special score texts so they can later be put back
        // after being moved.
        specialScoreValueInitPos = specialDetailedScoreValue.transform.position;
        specialScoreInfoInitPos = specialDetailedScoreInfo.transform.position;
        roundInfo = new List<Rounds>();

        HandleCardTypes();

        // Clears the timeout counter and the disconnected flag left from an earlier match.
        timeoutCount = 0;
        MonoSingleton<UltimateController>.Instance.isDisconnected = false;
        
        noServerTie = true;
        // Gives the controller this scene's timer objects and hides both until a turn starts them.
        MonoSingleton<UltimateController>.Instance.timerEnemy = EnemyTimer;
        MonoSingleton<UltimateController>.Instance.timerPlayer = MyTimer;
        MonoSingleton<UltimateController>.Instance.timerEnemy.SetActive(false);
        MonoSingleton<UltimateController>.Instance.timerPlayer.SetActive(false);

        MonoSingleton<UltimateController>.Instance.myEndScore = 0;
        MonoSingleton<UltimateController>.Instance.oppoEndScore = 0;

        // Clears the rounds of a match packet left from an earlier game, if one exists.
        if (MonoSingleton<UltimateController>.Instance.packet103 != null)
            MonoSingleton<UltimateController>.Instance.packet103.rounds = new List<Rounds>();
        if (MonoSingleton<UltimateController>.Instance.noServerGame == true)
        {
            Debug.Log("no server game");
            // The continue flag is consumed here, so a saved no-server game is resumed only once;
            // the next Start begins a new game.
            if (MonoSingleton<UltimateController>.Instance.noServerCountinue)
            {
                MonoSingleton<UltimateController>.Instance.noServerCountinue = false;
                InitializePlayersNoServerSave();
                MonoSingleton<UltimateController>.Instance.inGameBugflag = true;
            }
            else
            {
                // A new game with no server also sends a StartGame action with empty data; the
                // response callback ignores the reply.
                InitializePlayersNoServer();
                MonoSingleton<UltimateController>.Instance.inGameBugflag = true;

                List<EventAttribute> eventAttributes = new List<EventAttribute>();
                EventAttribute eventAttribute;
                eventAttribute = new EventAttribute();
                eventAttribute.key = "requestAction";
                eventAttribute.value = "StartGame";
                eventAttributes.Add(eventAttribute);
                eventAttribute = new EventAttribute();
                eventAttribute.key = "requestData";
                eventAttribute.value = string.Empty;
                eventAttributes.Add(eventAttribute);
                RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttributes, (response) =>
                {
                });
            }

            List<Friends> friendsList = new List<Friends>();
            friendsList.AddRange(MonoSingleton<UltimateController>.Instance.friendsClass.ingames);
            friendsList.AddRange(MonoSingleton<UltimateController>.Instance.friendsClass.socials);

            // With no server, the add-friend button is shown but disabled, like the early returns
            // in CheckOppoFriendship.
            oppoStatsAddFriend.SetActive(true);
            oppoStatsRemoveFriend.SetActive(false);
            oppoStatsAddFriend.GetComponent<Button>().interactable = false;
        }

        // Syncs the settings UI before timeOffset is taken from Time.time, so later time sums
        // count from the scene start.
        CheckPause();
        timeOffset = Time.time;

        // Scene 2 loads in the background but stays inactive until allowSceneActivation is set
        // true; until then Unity holds its progress at 0.9.
        async = SceneManager.LoadSceneAsync(2);
        async.allowSceneActivation = false;
    }

    /// <summary>
    /// settingObjects is read as three on/off pairs: 0/1 sounds, 2/3 emoticons, 4/5 vibration. In
    /// each pair exactly one object is active, so the list needs at least six entries.
    /// </summary>
    void CheckPause()
    {
        if (MonoSingleton<UltimateController>.Instance.settingsClass.sounds == true)
        {
            settingObjects[0].SetActive(true); settingObjects[1].SetActive(false);
        }
        else
        {
            settingObjects[0].SetActive(false); settingObjects[1].SetActive(true);
        }

        // The emoticons setting also enables or disables both emoji buttons, in play and on the
        // end screen.
        if (MonoSingleton<UltimateController>.Instance.settingsClass.emoticons == true)
        {
            settingObjects[2].SetActive(true); settingObjects[3].SetActive(false);
            emojiButton.GetComponent<Button>().interactable = true;
            endScreenemojiButton.GetComponent<Button>().interactable = true;
        }
        else
        {
            settingObjects[2].SetActive(false); settingObjects[3].SetActive(true);
            emojiButton.GetComponent<Button>().interactable = false;
            endScreenemojiButton.GetComponent<Button>().interactable = false;
        }

        if (MonoSingleton<UltimateController>.Instance.settingsClass.vibration == true)
        {
            settingObjects[4].SetActive(true); settingObjects[5].SetActive(false);
        }
        else
        {
            settingObjects[4].SetActive(false); settingObjects[5].SetActive(true);
        }

        // Emoji files are numbered from 1, so slot a loads "emoji_" + (a + 1); with pack id P,
        // slot 0 loads Profile/Emojis/P/emoji_1.
        for (int a = 0; a < emojisInMenu.Count; a++)
        {
            emojisInMenu[a].sprite = Resources.Load("Profile/Emojis/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.emoticonPackId + "/emoji_" + (a + 1), typeof(Sprite)) as Sprite;
        }
        for (int a = 0; a < emojisInMenuEnd.Count; a++)
        {
            emojisInMenuEnd[a].sprite = Resources.Load("Profile/Emojis/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.emoticonPackId + "/emoji_" + (a + 1), typeof(Sprite)) as Sprite;
        }

        // Captions come only from the first dialog set; its dialogList must have at least as many
        // entries as each caption list, or the indexing throws.
        if (MonoSingleton<UltimateController>.Instance.dialogs != null)
        {
            if (MonoSingleton<UltimateController>.Instance.dialogs.Count > 0)
            {
                for (int a = 0; a < emojiTextsInMenu.Count; a++)
                {
                    emojiTextsInMenu[a].text = MonoSingleton<UltimateController>.Instance.dialogs[0].dialogList[a];
                }
                for (int a = 0; a < emojiTextsMenuEnd.Count; a++)
                {
                    emojiTextsMenuEnd[a].text = MonoSingleton<UltimateController>.Instance.dialogs[0].dialogList[a];
                }
            }
        }
    }

    /// <summary>
    /// Picks which friend button the opponent panel shows. It starts from "add" visible and
    /// "remove" hidden, then returns early with "add" disabled when any guard fails.
    /// </summary>
    void CheckOppoFriendship()
    {
        oppoStatsAddFriend.SetActive(true);
        oppoStatsRemoveFriend.SetActive(false);

        // The guards run in order: Facebook login, a game with a server, an opponent Facebook id,
        // and the player's friend-request setting.
        if (!MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
        {
            oppoStatsAddFriend.GetComponent<Button>().interactable = false;
            return;
        }

        if (MonoSingleton<UltimateController>.Instance.noServerGame)
        {
            oppoStatsAddFriend.GetComponent<Button>().interactable = false;
            return;
        }

        if (MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.fbId == null || MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.fbId == string.Empty)
        {
            oppoStatsAddFriend.GetComponent<Button>().interactable = false;
            return;
        }

        if (!MonoSingleton<UltimateController>.Instance.settingsClass.friendRequest)
        {
            oppoStatsAddFriend.GetComponent<Button>().interactable = false;
            return;
        }
        
        // If the opponent's playerId matches an in-game friend, the panel swaps to the remove
        // button.
        List<Friends> ingameFriends = new List<Friends>();
        ingameFriends.AddRange(MonoSingleton<UltimateController>.Instance.friendsClass.ingames);
        for (int a = 0; a < ingameFriends.Count; a++)
        {
            if (ingameFriends[a].playerId == MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.playerId)
            {
                oppoStatsRemoveFriend.SetActive(true);
                oppoStatsAddFriend.SetActive(false);
                break;
            }
        }

        // A match among social friends also swaps to the remove button; the inner loop scans the
        // same socials list, so it finds the same entry and disables removal for that friend.
        List<Friends> socialFriends = new List<Friends>();
        socialFriends.AddRange(MonoSingleton<UltimateController>.Instance.friendsClass.socials);
        for (int a = 0; a < socialFriends.Count; a++)
        {
            if (socialFriends[a].playerId == MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.playerId)
            {
                oppoStatsRemoveFriend.SetActive(true);
                oppoStatsAddFriend.SetActive(false);
                for (int b = 0; b < MonoSingleton<UltimateController>.Instance.friendsClass.socials.Count; b++)
                {
                    if (MonoSingleton<UltimateController>.Instance.friendsClass.socials[b].playerId == MonoSingleton<UltimateController>.Instance.rtPacket1001.otherProfile.playerId)
                    {
                        oppoStatsRemoveFriend.GetComponent<Button>().interactable = false;
                        break;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Loads card fronts for ids "card_front_1" to "card_front_5" as "v1" to "v5"; any other id
    /// loads nothing. It then builds three card-back copies on top of the deck.
    /// </summary>
    void HandleCardTypes()
    {
        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardFrontId == "card_front_1")
        {
            LoadCardFronts("v1");
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardFrontId == "card_front_2")
        {
            LoadCardFronts("v2");
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardFrontId == "card_front_3")
        {
            LoadCardFronts("v3");
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardFrontId == "card_front_4")
        {
            LoadCardFronts("v4");
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardFrontId == "card_front_5")
        {
            LoadCardFronts("v5");
        }

        GameObject newCardBack = null;
        // Card backs go under the last child of deckBase, so deckBase must have at least one child
        // or GetChild(-1) throws.
        Transform deckItem = deckBase.transform.GetChild(deckBase.transform.childCount - 1);

        // Each branch creates three copies of one prefab at the positions of CardBack1, CardBack2
        // and CardBack3. It names them "CardBack", "CardBack1" and "CardBack2", one behind the
        // placeholder numbers. An unmatched id creates none and leaves cardBack unchanged.
        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardBackId == "card_back_1")
        {
            newCardBack = Instantiate(Resources.Load("CardBack1", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack";
            // Each position is set while the copy has no parent; SetParent keeps world position by
            // default, so the copy stays over its placeholder.
            newCardBack.transform.position = CardBack1.transform.position;
            // Only this back is scaled. The scale is set before parenting, so 0.46 is kept as the
            // world scale and its local scale changes to match.
            newCardBack.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
            // The sorting order is copied from the placeholder onto the copy's first child, the
            // one that draws the sprite, so the stack keeps the placeholders' draw order.
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack1.GetComponent<SpriteRenderer>().sortingOrder;
            // The sprite is tinted by dividing each channel by 255 to get the 0 to 1 range Color
            // expects.
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(243 / 255f, 255 / 255f, 227 / 255f); // 243, 255, 227

            newCardBack.transform.SetParent(deckItem);
            // Set after parenting, so the small z tilt is relative to the deck item and not to the
            // world.
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack1", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack1";
            newCardBack.transform.position = CardBack2.transform.position;
            newCardBack.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack2.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(243 / 255f, 255 / 255f, 227 / 255f); // 243, 255, 227
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack1", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack2";
            newCardBack.transform.position = CardBack3.transform.position;
            newCardBack.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack3.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(243 / 255f, 255 / 255f, 227 / 255f); // 243, 255, 227
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            // cardBack keeps the loaded prefab asset, not one of the copies, so later cards can be
            // made from it.
            cardBack = Resources.Load("CardBack1", typeof(GameObject)) as GameObject;
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardBackId == "card_back_2")
        {
            // The other backs keep their prefab's own scale and tint; apart from this, each branch
            // repeats the card_back_1 steps with its own prefab.
            newCardBack = Instantiate(Resources.Load("CardBack2", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack";
            newCardBack.transform.position = CardBack1.transform.position;
            // Copying sorting order from each placeholder gives the three copies the same draw
            // order as the slots they cover.
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack1.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack2", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack1";
            newCardBack.transform.position = CardBack2.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack2.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack2", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack2";
            newCardBack.transform.position = CardBack3.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack3.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            // As in every branch, the prefab itself is stored for later use.
            cardBack = Resources.Load("CardBack2", typeof(GameObject)) as GameObject;
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardBackId == "card_back_3")
        {
            // Same three copies, names and tilt as above, using CardBack3.
            newCardBack = Instantiate(Resources.Load("CardBack3", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack";
            newCardBack.transform.position = CardBack1.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack1.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack3", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack1";
            newCardBack.transform.position = CardBack2.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack2.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack3", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack2";
            newCardBack.transform.position = CardBack3.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack3.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            cardBack = Resources.Load("CardBack3", typeof(GameObject)) as GameObject;
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardBackId == "card_back_4")
        {
            // Same steps with the CardBack4 prefab.
            newCardBack = Instantiate(Resources.Load("CardBack4", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack";
            newCardBack.transform.position = CardBack1.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack1.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack4", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack1";
            newCardBack.transform.position = CardBack2.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack2.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack4", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack2";
            newCardBack.transform.position = CardBack3.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack3.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            cardBack = Resources.Load("CardBack4", typeof(GameObject)) as GameObject;
        }
        else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.cardBackId == "card_back_5")
        {
            // Same steps with the CardBack5 prefab; any id not listed leaves the deck item without
            // copies.
            newCardBack = Instantiate(Resources.Load("CardBack5", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack";
            newCardBack.transform.position = CardBack1.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack1.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack5", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack1";
            newCardBack.transform.position = CardBack2.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack2.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            newCardBack = Instantiate(Resources.Load("CardBack5", typeof(GameObject))) as GameObject;
            newCardBack.name = "CardBack2";
            newCardBack.transform.position = CardBack3.transform.position;
            newCardBack.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = CardBack3.GetComponent<SpriteRenderer>().sortingOrder;
            newCardBack.transform.SetParent(deckItem);
            newCardBack.transform.localEulerAngles = new Vector3(0f, 0f, 1f);

            cardBack = Resources.Load("CardBack5", typeof(GameObject)) as GameObject;
        }
    }
}

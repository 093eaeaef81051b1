/*
 * Holds the scene references, card layout tables and match state for an in-game card table screen.
 * On Awake it decides whether to show the disconnect popup and whether to start a single-player
 * game for a new player. Most fields are public so Unity can assign them from the Inspector; the
 * Header and Space attributes only group and spread them out there. Awake reads and writes flags
 * on the MonoSingleton<UltimateController> instance, so it does nothing when that instance is
 * missing. For a flagged new player it switches the session to a no-server game and sends a
 * CreateGame request through RequestClass.GSRequest, ignoring the response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Security.Cryptography;
using DG.Tweening;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Facebook.Unity;
using GameSparks.Api.Requests;
using UnityEngine.SceneManagement;

public partial class InGameController : MonoBehaviour
{
    public GoogleAnalyticsV4 googleAnalytics;
    public SoundManager soundManager;
    public InGameCountdown inGameCountDown;
    
    #region PUBLIC_FIELDS
    
    #region GLOBAL_VARIABLES
    
    /// <summary>
    /// Being public, these are serialized, so values saved on the scene object replace these
    /// initializers at load time.
    /// </summary>
    public float speed = 7.5f, speedRotate = 7.5f, timeOffset = 0.1f;

    /// <summary>
    /// All four lists start empty here and can be filled from the Inspector.
    /// </summary>
    public List<GameObject> CardArray = new List<GameObject>();
    public List<GameObject> CardArray_v2 = new List<GameObject>();
    public List<GameObject> CardArray_v3 = new List<GameObject>();
    public List<GameObject> CardArrayShuffle = new List<GameObject>();

    /// <summary>
    /// Ten layout slots, left to right. x rises from -5.21 to 5.57, and y peaks at slot 5 (-2.32),
    /// so the cards form an arc. z drops by 0.1 per slot, from -0.2 to -1.1, so every slot has its
    /// own depth.
    /// </summary>
    List<Vector3> cardPositions = new List<Vector3>
    {
        new Vector3 (-5.21f, -3.9f, -0.2f), 
        new Vector3 (-4.09f, -3.35f, -0.3f), 
        new Vector3 (-2.89f, -2.92f, -0.4f), 
        new Vector3 (-1.67f, -2.62f, -0.5f), 
        new Vector3 (-0.42f, -2.37f, -0.6f), 
        new Vector3 (0.8f, -2.32f, -0.7f), 
        new Vector3 (2.06f, -2.53f, -0.8f), 
        new Vector3 (3.22f, -2.88f, -0.9f), 
        new Vector3 (4.42f, -3.23f, -1f), 
        new Vector3 (5.57f, -3.78f, -1.1f)
    };

    /// <summary>
    /// Ten z-axis angles, the same count as cardPositions. They tilt from 21 degrees on the left to
    /// -20 on the right, so a row placed on the arc fans out.
    /// </summary>
    List<Vector3> cardRotations = new List<Vector3>
    {
        new Vector3 (0, 0, 21.0f), 
        new Vector3 (0, 0, 16.0f), 
        new Vector3 (0, 0, 11.2f), 
        new Vector3 (0, 0, 7.5f), 
        new Vector3 (0, 0, 3.3f), 
        new Vector3 (0, 0, -3.34f), 
        new Vector3 (0, 0, -8.0f), 
        new Vector3 (0, 0, -12.3f), 
        new Vector3 (0, 0, -15), 
        new Vector3 (0, 0, -20)
    };

    /// <summary>
    /// Eleven-slot version of the arc, mirrored about x = 0 (slot 0 at -5.34 and slot 10 at 5.34,
    /// slot 5 at 0). z steps by -0.1 from -0.1 to -1.1.
    /// </summary>
    List<Vector3> cardPositions11 = new List<Vector3>
    {
        new Vector3(-5.34f, -4f, -0.1f),
        new Vector3(-4.37f, -3.45f, -0.2f),
        new Vector3(-3.3f, -3.05f, -0.3f),
        new Vector3(-2.2f, -2.7f, -0.4f),
        new Vector3(-1.1f, -2.45f, -0.5f),
        new Vector3(0f, -2.35f, -0.6f),
        new Vector3(1.1f, -2.45f, -0.7f),
        new Vector3(2.2f, -2.7f, -0.8f),
        new Vector3(3.3f, -3.05f, -0.9f),
        new Vector3(4.37f, -3.45f, -1f),
        new Vector3(5.34f, -4f, -1.1f)
    };

    /// <summary>
    /// Eleven angles in even 5-degree steps from 25 down to -25, with 0 at slot 5. That is the same
    /// index as the x = 0 slot in cardPositions11.
    /// </summary>
    List<Vector3> cardRotations11 = new List<Vector3>
    {
        new Vector3 (0, 0, 25.0f), 
        new Vector3 (0, 0, 20.0f), 
        new Vector3 (0, 0, 15.0f), 
        new Vector3 (0, 0, 10.0f), 
        new Vector3 (0, 0, 5.0f), 
        new Vector3 (0, 0, 0.0f), 
        new Vector3 (0, 0, -5.0f), 
        new Vector3 (0, 0, -10.0f), 
        new Vector3 (0, 0, -15), 
        new Vector3 (0, 0, -20), 
        new Vector3 (0, 0, -25)
    };

    #endregion
    
    #region NEW_SERVER_GAME
    
    [Header("\t\tNew Server Game")]
    [Space(10)]
    public List<Rounds> roundInfo;

    #endregion
    
    #region ANIMATORS
    
    [Space(30)]
    [Header("\t\tAnimators")]
    [Space(10)]
    public Animator emojiAnim;
    public Animator emojiAnimEndGame;

    #endregion

    #region CANVAS_IN_GAME_ELEMENTS
    
    [Space(30)]
    [Header("\t\tCanvas In Game Elements")]
    [Space(10)]
    public GameObject canvasScreenSpace;

    public GameObject EndGameScreen;
    public Image EndGameBg;

    [Space(10)]
    [Header("\tTo Be Closed")]
    [Space(10)]
    public GameObject scorePlayer;
    public GameObject scoreEnemy, knockButton, ginButton, sortButton, emojiButton, geriSay, passButton;
    public Animator MiddleButtonAnim;

    [Space(10)]
    [Header("\tMy Profile")]
    [Space(10)]
    public Text PlayerLevelText;
    public GameObject PlayerGoldIcon;
    public GameObject MyTimer;
    public GameObject PlayerNameText, PlayerGoldText;
    public Image PlayerAvatar, PlayerCharm, PlayerFrame;

    [Space(10)]
    [Header("\tEnemy Profile")]
    [Space(10)]
    public Text EnemyLevelText;
    public GameObject EnemyGoldIcon;
    public GameObject EnemyTimer;
    public GameObject EnemyNameText, EnemyGoldText;
    public Image EnemyAvatar, EnemyCharm, EnemyFrame;

    [Space(10)]
    [Header("\tEmoji Stuff")]
    [Space(10)]
    public GameObject emojiPlayer;
    public GameObject emojiPlayerEndGame;
    public GameObject emojiPlayerEndGame2;
    public GameObject emojiEnemyEndGame2;
    public GameObject textEmojiPlayer;
    public GameObject emojiEnemy;
    public GameObject emojiEnemyEndGame;
    public GameObject textEmojiEnemy;
    public GameObject textEmojiPlayerEndGame;
    public GameObject textEmojiPlayerEndGame2;
    public GameObject textEmojiEnemyEndGame;
    public GameObject textEmojiEnemyEndGame2;
    public List<Image> emojisInMenu;
    public List<Image> emojisInMenuEnd;
    public List<Text> emojiTextsInMenu;
    public List<Text> emojiTextsMenuEnd;

    [Space(10)]
    [Header("\tPopup Stuff")]
    [Space(10)]
    public GameObject gameIsSynching;
    public GameObject findingPlayersPopUp, findingPlayersCancelButton, findingPlayersFindButton;
    public GameObject levelUpPopUp, levelUpLevelText, levelUpRewardText;
    public GameObject loadingScreen;
    public Text timeText, infoBetText, infoJackpotText;
    public Text scoreText2;
    public List<GameObject> settingObjects;
    public Animator ConnectionProblemAnim;
    public GameObject disconnectPopUp;

    #endregion
    
    #region CANVAS_END_GAME_ELEMENTS
    
    [Space(30)]
    [Header("\t\tCanvas End Game Elements")]
    [Space(10)]
    public GameObject canvasEnd;

    public GameObject notifPopUp;
    public GameObject skipButton;
    public Text skipButtonText;

    [Space(10)]
    [Header("\tBg Stuff")]
    [Space(10)]
    public GameObject endScreenCanvas2;
    public GameObject endScreenCanvas2TextsMe;
    public GameObject endScreenCanvas2TextsEnemy;
    public GameObject endScreenemojiButton;
    public GameObject endScreenCountDownText;
    public GameObject endScreenScoresText;
    public GameObject setText, setTextEnemy;
    public GameObject deadwoodText, deadwoodTextEnemy;
    public GameObject LeaveGameButton;
    public Image ReadyButtonMyAvatar, ReadyButtonMyFrame, ReadyButtonEnemyAvatar, ReadyButtonEnemyFrame;
    public ProfileItem EnemyProfileEndGame, MyProfileEndGame;
    public Text endScreenTimeText, endScreenEnemyScoreText, endScreenEnemyScoreText2, endScreenPlayerScoreText, endScreenPlayerScoreText2, nextRoundText, jackpotText;

    [Space(10)]
    [Header("\tWinner")]
    [Space(10)]
    public GameObject endScreenCanvasWinner;
    public GameObject winnerExpBar;
    public Text winnerTitle,
                winnerExpTitle,
                winnerRewardTitle,
                winnerJackpot,
                EndGameLevelText,
                WinnerPlayerScore,
                WinnerOppoScore;
    [Space(10)]
    [Header("\tDetailed Scores")]
    [Space(10)]
    public GameObject playerDetailedScores;
    public GameObject enemyDetailedScores;
    public GameObject specialDetailedScoreInfo;
    public GameObject specialDetailedScoreValue;
    public Animator ginAnim, jackpotAnim;
    [Space(10)]
    [Header("\tRounds")]
    [Space(10)]
    public GameObject endScreenRounds;
    public GameObject roundBase;
    public GameObject roundScrollContent;
    public Text RoundMyText;
    public Text RoundMiddleText;
    public Text RoundEnemyText;
    public ProfileItem EnemyProfileEndGameRound, MyProfileEndGameRound;
    [Space(10)]
    [Header("\tPopUps")]
    [Space(10)]
    public GameObject GameEndErrorPopUp;

    #endregion

    #region OPPO_STATS

    [Space(30)]
    [Header("\t\tOppo Stats")]
    [Space(10)]
    public Text[] oppoStats;
    public Button oppoProfileButton, oppoProfileButton2, oppoStatsBg;
    public GameObject oppoStatsGold, oppoStatsName, oppoStatsLevel, oppoStatsCharm, oppoStatsAvatar, oppoStatsAvatarMask, oppoStatsFrame, oppoStatsAddFriend, oppoStatsRemoveFriend;
    public Image oppoStatsMuteOn, oppoStatsMuteOff;
    public bool isMuted = false;

    #endregion
    
    #region TABLE_ELEMENTS

    [Space(30)]
    [Header("\t\tTable Elements")]
    [Space(10)]
    public BoxCollider2D deckCollider;
    public BoxCollider2D discardCollider;
    public SpriteRenderer Bg;
    public GameObject deckBase, TurnIndicatorPile, TurnIndicatorDeck, LineMe, LineEnemy, cardBack, cardLeftText, CardBack1, CardBack2, CardBack3;

    #endregion

    #region ENEMY

    [Space(30)]
    [Header("\t\tEnemy")]
    [Space(10)]
    public GameObject enemy;
    List<List<GameObject>> enemySets = new List<List<GameObject>>();
    public int enemyScore;
    
    #endregion

    #region NO_SERVER

    [Space(30)]
    [Header("\t\tNoServer")]
    [Space(10)]
    public NoServerRequestDataTieGame requestDataTie = new NoServerRequestDataTieGame();
    public NoServerRequestDataEndGame requestDataEnd = new NoServerRequestDataEndGame();

    private gameEnds noServerEndResult = new gameEnds();
    private int noServerWinner = -1;
    private int winnerScore = 0;
    CardInfoNoServer cardToBeDiscarded = new CardInfoNoServer();

    public bool noServerTie = true;
    public int cheatPossibility = -1;

    private string _emojiPackId = string.Empty;

    #endregion

    #region ENDGAME_STUFF
    [Space(30)]
    [Header("\t\tEndGame Stuff")]
    [Space(10)]
    private Vector3 midPoint = new Vector3(0.0F, 0.0F, 0.0F), specialScoreValueInitPos, specialScoreInfoInitPos, dest;
    private int deadwoodScores = 0;
    #endregion
    
    #region OTHERS

    [Space(30)]
    [Header("\t\tOther")]
    [Space(10)]
    public bool drawFlag;
    public bool oppoProfileClicked = false;
    public bool gameStartEvent = true;
    public int oldState = -1;
    public int timeoutCount = 0;

    #endregion

    #region GAMEOBJECTS

    public GameObject scoreInstantiated;

    #endregion

    bool _isFirstRound = true;
    int _roundCount = 0;
    #endregion

    #region PRIVATE_FIELDS
    
    List<GameObject> seqEnemyCards = new List<GameObject>();
    List<GameObject> repMEnemyCards = new List<GameObject>();
    public GameObject endGameAnimObj;
    public GameObject emojiCardBlocker;
    bool isSynchInProcess = false;
    public GameObject BugReportButton;
    public GameObject ExitPopUp;

    bool emojiOpen = false, emojiOpenEndGame = false, isText = false, isNoText = false;

    int _endGameAuthLock = 0;
    GameObject tempGO;

    int _ginCount = 0;

    List<GameObject> seqMyCards = new List<GameObject>();
    List<GameObject> repMyCards = new List<GameObject>();
    List<GameObject> myDeadwoods = new List<GameObject>(), enemyDeadwoodsEnd = new List<GameObject>();

    List<List<GameObject>> mySets = new List<List<GameObject>>(),
                           enemySetsEnd = new List<List<GameObject>>();

    /// <summary>
    /// Both start null, since reference fields default to null.
    /// </summary>
    IEnumerator countdown;
    IEnumerator endCoroutine;

    /// <summary>
    /// panelSwitchSec starts at 7.
    /// </summary>
    int skipCount = 0, panelSwitchSec = 7;
    bool countdownFinished = false, onePass = true, leaveLobby = true;
    
    public PileNewCard PileNewCard;

    EmoticonManager endGameEnemyemoji;

    AsyncOperation async;
    #endregion

    /// <summary>
    /// Unity calls Awake once when this component's script instance loads, before Start.
    /// </summary>
    private void Awake()
    {
        // Every later step dereferences the singleton. Without an instance, Awake leaves the bug
        // report button, popups and flags as they were set in the scene.
        if (MonoSingleton<UltimateController>.Instance == null) return;

        // Cleared on every entry to this scene while the singleton exists.
        MonoSingleton<UltimateController>.Instance.leaveMatch = false;

        BugReportButton.SetActive(true);
        
        if (MonoSingleton<UltimateController>.Instance == null) return;
        
        Debug.Log("ingame awake  -  noServerCountinue: " + MonoSingleton<UltimateController>.Instance.noServerCountinue + "  -  noServerGame: " + MonoSingleton<UltimateController>.Instance.noServerGame + "  -  isDisconnected: " + MonoSingleton<UltimateController>.Instance.isDisconnected + "  -  isNewPlayer: " + MonoSingleton<UltimateController>.Instance.isNewPlayer + "  -  newPlayerLock: " + MonoSingleton<UltimateController>.Instance.newPlayerLock);
        
        // The popup opens unless this load resumes from game end, and then only when a no-server
        // game is being continued or a server game is disconnected. Example: resumeFromGameEnd
        // false, noServerGame false, isDisconnected true opens it. The same values with
        // resumeFromGameEnd true take the else branch instead.
        if (!MonoSingleton<UltimateController>.Instance.resumeFromGameEnd && (MonoSingleton<UltimateController>.Instance.noServerCountinue || (!MonoSingleton<UltimateController>.Instance.noServerGame && MonoSingleton<UltimateController>.Instance.isDisconnected)))
        {
            // The loading screen is turned off before the popup is shown.
            loadingScreen.SetActive(false);
            disconnectPopUp.SetActive(true);
            // Animator.Play switches straight to the PopUpDark state instead of waiting for a
            // transition.
            disconnectPopUp.GetComponent<Animator>().Play("PopUpDark");
        }
        else
        {
            disconnectPopUp.SetActive(false);
            // Clearing the flag here means a true resumeFromGameEnd lets one Awake skip the popup
            // check. The next Awake evaluates the condition normally.
            MonoSingleton<UltimateController>.Instance.resumeFromGameEnd = false;
        }

        // Both isNewPlayer and newPlayerLock must be true. Neither is cleared here, so this
        // request is sent on every Awake while both stay set.
        if (MonoSingleton<UltimateController>.Instance.isNewPlayer && MonoSingleton<UltimateController>.Instance.newPlayerLock)
        {
            // Forces a no-server game with a fixed bet of 10, overwriting whatever bet was chosen
            // before.
            MonoSingleton<UltimateController>.Instance.noServerGame = true;
            MonoSingleton<UltimateController>.Instance.bet = 10;

            // ReqData carries the bet just set, a score of 50, the first room's id and a jackpot
            // of 0.
            MainMenuController.ReqData reqData = new MainMenuController.ReqData();
            reqData.bet = MonoSingleton<UltimateController>.Instance.bet;
            reqData.score = 50;
            // Reads the first entry of roomClass. If roomClass is empty, this throws before any
            // request is built or sent.
            reqData.roomId = MonoSingleton<UltimateController>.Instance.roomClass[0].roomId;
            reqData.jackpot = 0;

            // The request sends two attributes: requestAction names the action, and requestData
            // carries ReqData serialized to JSON by FSerializer.
            List<EventAttribute> requestAttributes = new List<EventAttribute>();
            EventAttribute eventAttribute = new EventAttribute();
            
            eventAttribute.key = "requestAction";
            eventAttribute.value = "CreateGame";
            requestAttributes.Add(eventAttribute);
            
            // A fresh EventAttribute is created rather than editing the first one. That keeps the
            // entry already in the list with its own key and value.
            eventAttribute = new EventAttribute();
            
            eventAttribute.key = "requestData";
            eventAttribute.value = FSerializer.ToJson<MainMenuController.ReqData>(reqData);
            requestAttributes.Add(eventAttribute);
            
            // The callback is empty, so the response, success or error, is ignored. Awake also
            // returns without waiting for it.
            RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", requestAttributes, delegate (LogEventResponse response) { }
            );
        }
    }
}

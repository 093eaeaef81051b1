using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SocialController : MonoBehaviour
{
    /// <summary>
    /// Receives one Buttons/Leaderboard event for every call of SocialMenuButtonPressed with an id
    /// from 1 to 4, internal calls included, and one Buttons/InviteFriends event from
    /// InviteFriends.
    /// </summary>
    public GoogleAnalyticsV4 googleAnalytics;
    /// <summary>
    /// Supplies the empty-friends text, the main canvas animator, the challenge request popup
    /// buttons and the lobby, friend, profile and leaderboard requests that this controller
    /// triggers.
    /// </summary>
    public MainMenuController mainMenuController;
    /// <summary>
    /// Rebuild flag for the daily list. The daily branch of SocialMenuButtonPressed recreates its
    /// rows only while this is true and clears it afterwards, so later visits to the tab reuse the
    /// rows already built.
    /// </summary>
    public bool socialDailyBool = true;
    /// <summary>
    /// Rebuild flag for the weekly list, read and cleared by the weekly branch in the same way as
    /// the daily flag.
    /// </summary>
    public bool socialWeeklyBool = true;
    /// <summary>
    /// Rebuild flag for the all-time list, read and cleared by the all-time branch in the same way
    /// as the daily flag.
    /// </summary>
    public bool socialAllTimeBool = true;
    /// <summary>
    /// Rebuild flag for the friends list. It keeps its value while the player is not logged in,
    /// because that branch shows the login screen instead of reaching the rebuild.
    /// </summary>
    public bool socialFriendBool = true;

    /// <summary>
    /// Read by Countdown after each one-second wait. When it is set, the countdown stops early,
    /// resets it to false and skips the Leave request.
    /// </summary>
    public bool isCancelChallenge;

    /// <summary>
    /// Root of the whole leaderboard menu. It is shown only after a tab has been prepared, and it
    /// is hidden by the back button.
    /// </summary>
    public GameObject socialMenu;
    /// <summary>
    /// Animated by SocialMenuSearcButtonPressed through its SearchOpen and SearchClose states.
    /// </summary>
    public GameObject socialMenuSearchButton;

    /// <summary>
    /// Daily tab objects. The content object keeps the row template as child 0 and the cloned rows
    /// after it, and its height grows by 105 per added row.
    /// </summary>
    [Header("Daily")]
    [Space(10)]
    public GameObject socialMenuDailyContent;
    /// <summary>
    /// Scroll view of the daily tab. Its child 1 is the viewport rectangle used for every
    /// visibility test, and it is resized when the own row joins the list or docks.
    /// </summary>
    public GameObject socialMenuDailyScroll;
    /// <summary>
    /// Top-three slots. ManageTops decides which of them are shown, and SocialMenuButtonPressed
    /// fills them from entries 0 to 2.
    /// </summary>
    public GameObject socialDailyTop1;
    public GameObject socialDailyTop2;
    public GameObject socialDailyTop3;
    /// <summary>
    /// Shown once the list has entries beyond the top three. When daily was the last tab opened,
    /// this is also the title that OnDailyScroll docks the own row beneath.
    /// </summary>
    public GameObject socialDailyTitle;
    /// <summary>
    /// Row template cloned for every daily entry from index 3 on. Its local y is the base that all
    /// row positions are measured from.
    /// </summary>
    public GameObject socialDailyListBase;
    /// <summary>
    /// Parent that the own daily row moves back to whenever it docks outside the list.
    /// </summary>
    public GameObject daily;
    /// <summary>
    /// The player's own daily row. It is kept apart from the cloned rows so that it can be pinned,
    /// or moved into the list at its rank.
    /// </summary>
    public LeaderboardItem socialDailyMe;
    /// <summary>
    /// Own daily rank, read from the entry when it is found past the top three, or set to 3 when
    /// the player is in the top three. The starting 1000 is above the 50 limit, so scroll tracking
    /// stays off until a rank is assigned.
    /// </summary>
    private int rankDaily = 1000;
    /// <summary>
    /// True when the own entry was found past the top three with a rank under 50. It gates
    /// OnDailyScroll and LeaderboardFirstPage for the daily tab.
    /// </summary>
    private bool isMeThereDaily;
    /// <summary>
    /// True once the own entry was found past the top three at any rank. It makes the centring step
    /// subtract two from the count instead of one.
    /// </summary>
    private bool isMeListedDaily;

    /// <summary>
    /// Weekly tab objects, with the same roles as their daily counterparts above.
    /// </summary>
    [Space(30)]
    [Header("Weekly")]
    [Space(10)]
    public GameObject socialMenuWeeklyContent;
    public GameObject socialMenuWeeklyScroll;
    public GameObject socialWeeklyTop1;
    public GameObject socialWeeklyTop2;
    public GameObject socialWeeklyTop3;
    public GameObject socialWeeklyTitle;
    public GameObject socialWeeklyListBase;
    /// <summary>
    /// Parent that the own weekly row returns to when it docks outside the list.
    /// </summary>
    public GameObject weekly;
    public LeaderboardItem socialWeeklyMe;
    /// <summary>
    /// Starts at 1000. The weekly branch sets it only to 3, when the player is among the first
    /// three entries, and does not read the rank of a later own entry.
    /// </summary>
    private int rankWeekly = 1000;
    /// <summary>
    /// True when the own weekly entry was found past the top three while rankWeekly was under 50.
    /// </summary>
    private bool isMeThereWeekly;
    /// <summary>
    /// True once the own weekly entry was found past the top three; it changes the centring count
    /// from minus one to minus two.
    /// </summary>
    private bool isMeListedWeekly;

    /// <summary>
    /// All-time tab objects, with the same roles as their daily counterparts. All-time rows show
    /// wealth rather than goldEarned in the GoldEarned field.
    /// </summary>
    [Space(30)]
    [Header("All Time")]
    [Space(10)]
    public GameObject socialMenuAllTimeContent;
    public GameObject socialMenuAllTimeScroll;
    public GameObject socialAllTimeTop1;
    public GameObject socialAllTimeTop2;
    public GameObject socialAllTimeTop3;
    public GameObject socialAllTimeTitle;
    public GameObject socialAllTimeListBase;
    /// <summary>
    /// Parent that the own all-time row returns to when it docks outside the list.
    /// </summary>
    public GameObject allTime;
    public LeaderboardItem socialAllTimeMe;
    /// <summary>
    /// Starts at 1000. The all-time branch sets it only to 3, when the player is among the first
    /// three entries, and does not read the rank of a later own entry.
    /// </summary>
    private int rankAlltime = 1000;
    /// <summary>
    /// True when the own all-time entry was found past the top three while rankAlltime was under
    /// 50.
    /// </summary>
    private bool isMeThereAlltime;
    /// <summary>
    /// True once the own all-time entry was found past the top three; it changes the centring count
    /// from minus one to minus two.
    /// </summary>
    private bool isMeListedAlltime;

    /// <summary>
    /// Friends tab objects. Rows here carry click listeners that open the friend's stats panel and
    /// challenge room.
    /// </summary>
    [Space(30)]
    [Header("Friends")]
    [Space(10)]
    public GameObject socialMenuFriendsTopContent;
    public GameObject socialMenuFriendsTopScroll;
    public GameObject socialMenuFriendStatsMenu;
    /// <summary>
    /// Parent that the own friends row returns to when it docks outside the list.
    /// </summary>
    public GameObject friends;
    public GameObject socialFriendTop1;
    public GameObject socialFriendTop2;
    public GameObject socialFriendTop3;
    public GameObject socialFriendTitle;
    public GameObject socialFriendListBase;
    /// <summary>
    /// Shown by the friends branch in place of the list when the player is not logged in with
    /// Facebook; every other tab hides it.
    /// </summary>
    public GameObject loginScreen;
    /// <summary>
    /// Shown on the friends tab when a logged-in player has no in-game or social friends, or when
    /// the friends leaderboard is empty at rebuild.
    /// </summary>
    public GameObject fbInviteScreen;
    /// <summary>
    /// Avatar, level and frame of the friend panel, filled by SocialFriendButtonPressed from the
    /// tapped entry.
    /// </summary>
    public GameObject statsAvatar;
    public LeaderboardItem socialFriendsMe;
    public Text statsLevel;
    public Image statsFrame;
    /// <summary>
    /// Made interactable every time a friend's panel opens.
    /// </summary>
    public Button challangeButton;
    /// <summary>
    /// Plays Come when a friend's panel opens and Go when it is closed.
    /// </summary>
    public Animator StatsMenu;
    /// <summary>
    /// Friend panel labels: 0 name, 1 gold, then 2 to 7 for games played, win rate, gins, highest
    /// jackpot, jackpots and current win streak, so at least eight entries are needed.
    /// </summary>
    public List<Text> socialMenuFriendsTopStats;
    /// <summary>
    /// Own friends rank, taken from the entry's rank when it is found past the top three, or 3 when
    /// the player is among the first three.
    /// </summary>
    private int rankFriends = 1000;
    private bool isMeThereFriends;
    private bool isMeListedFriends;
    public List<Friends> allFriends;
    /// <summary>
    /// Index into the friends leaderboard of the friend whose panel was opened last. Challenge,
    /// cancel and remove all read the friend through this index.
    /// </summary>
    public int challengeFriendIndex;

    /// <summary>
    /// Search button state, toggled on each press.
    /// </summary>
    private bool isSearchOpen;


    /// <summary>
    /// Working copy of the current tab's mode. True runs the bottom-dock branch of OnDailyScroll
    /// and false runs the top-dock branch. OnDailyScroll loads it from the per-tab field, and
    /// is_rectTransformsOverlap rewrites it when a tested row lies wholly above or below the
    /// viewport.
    /// </summary>
    private bool firstCase = true;
    /// <summary>
    /// Per-tab mode flags behind firstCase, so each tab keeps its own mode while the other tabs are
    /// scrolled.
    /// </summary>
    private bool firstCaseDay = true;
    private bool firstCaseWeek = true;
    private bool firstCaseAll = true;
    private bool firstCaseFriend = true;
    /// <summary>
    /// World position of the own row while it is docked at the bottom. It is saved just before the
    /// row moves into the list and restored when the row docks back; one value is shared by all
    /// tabs.
    /// </summary>
    private Vector3 initPos = new Vector3(0,0,0);
    private Vector3 upPos = new Vector3(0,0,0);

    /// <summary>
    /// Working copies for the tab handled by OnDailyScroll. bottomDocked and bottomInList track the
    /// bottom dock, topInList and topDocked the top dock, and each pair is changed together.
    /// </summary>
    private bool bottomDocked = true;
    private bool bottomInList = true;
    private bool topInList = true;
    private bool topDocked = true;

    /// <summary>
    /// Per-tab copies of the four dock flags. OnDailyScroll and LeaderboardFirstPage write every
    /// change here as well as to the working copies.
    /// </summary>
    private bool bottomDockedDay = true;
    private bool bottomInListDay = true;
    private bool topInListDay = true;
    private bool topDockedDay = true;
    
    private bool bottomDockedWeek = true;
    private bool bottomInListWeek = true;
    private bool topInListWeek = true;
    private bool topDockedWeek = true;
    
    private bool bottomDockedAll = true;
    private bool bottomInListAll = true;
    private bool topInListAll = true;
    private bool topDockedAll = true;
    
    private bool bottomDockedFriend = true;
    private bool bottomInListFriend = true;
    private bool topInListFriend = true;
    private bool topDockedFriend = true;

    /// <summary>
    /// Set once the challenge room has been prefilled. Until then, slider events (group 3) in
    /// SocialFriendChallengeButtonPressed are ignored.
    /// </summary>
    private bool challengeRoomReady;


    private Vector3 selectedOriginalPosSocialFriend;
    
    /// <summary>
    /// Room tier chosen from the bet in SocialFriendChallenge. It is sent again with the Leave
    /// request on cancel.
    /// </summary>
    private int roomId;


    /// <summary>
    /// Challenge room objects shared by the friends tab.
    /// </summary>
    [Space(30)]
    [Header("Create Room Friend Challenge")]
    [Space(10)]
    public GameObject createRoomChallenge;
    /// <summary>
    /// Holds the challenge room's labels, slider, avatars and option markers, filled by
    /// InsertCreateRoomInfoChallenge.
    /// </summary>
    public CreateRoomItem createRoomItem;
    public short roomIndexChallenge;
    /// <summary>
    /// Game end score of the challenge. It is the first score of roomClass[0] by default, and 50 or
    /// 100 after an option button.
    /// </summary>
    public int scoreChallenge;
    /// <summary>
    /// Swapped by SocialFriendChallenge and swapped back by SocialFriendChallengeCancel. Entries 0,
    /// 1 and 2 of toBeActivatedChallenge receive the score, bet and game type text, so that array
    /// needs at least three.
    /// </summary>
    public GameObject[] toBeDeactivatedChallenge;
    public GameObject[] toBeActivatedChallenge;
    public Button createButtonChallenge;
    /// <summary>
    /// Disabled while an invite is pending and enabled again by the offline popup's OK button.
    /// </summary>
    public Button leaveButton;

    /// <summary>
    /// Item 3 is selected here when ActivateSocial opens the friends tab.
    /// </summary>
    public SideMenu SideMenu;

    /// <summary>
    /// Popup shown by SocialFriendOffline and sent away with PopUpGo by its OK button.
    /// </summary>
    public GameObject friendOfflinePopup;

    /// <summary>
    /// Title of the tab most recently opened in SocialMenuButtonPressed. OnDailyScroll docks the
    /// own row below this object whatever type it is called with.
    /// </summary>
    private GameObject title;
    private GameObject placeHolder;

    // Use this for initialization
    public void Start()
    {
        // The login state picks the prompt shown on each of the four own rows. The arrows start
        // hidden and are turned on later by InsertLeaderboardItemInfo or ActivateMe once an own
        // entry is listed.
        if (!MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
        {
            socialAllTimeMe.TextExplanation.text = "You must login with facebook to enter leaderboard";
            socialAllTimeMe.TextButton.text = "LOGIN NOW";
            socialWeeklyMe.TextExplanation.text = "You must login with facebook to enter leaderboard";
            socialWeeklyMe.TextButton.text = "LOGIN NOW";
            socialDailyMe.TextExplanation.text = "You must login with facebook to enter leaderboard";
            socialDailyMe.TextButton.text = "LOGIN NOW";
            socialFriendsMe.TextExplanation.text = "You must login with facebook to enter leaderboard";
            socialFriendsMe.TextButton.text = "LOGIN NOW";
        }
        else
        {
            socialAllTimeMe.TextExplanation.text = "Play a game to enter the leaderboard";
            socialAllTimeMe.TextButton.text = "PLAY NOW";
            socialWeeklyMe.TextExplanation.text = "Play a game to enter the leaderboard";
            socialWeeklyMe.TextButton.text = "PLAY NOW";
            socialDailyMe.TextExplanation.text = "Play a game to enter the leaderboard";
            socialDailyMe.TextButton.text = "PLAY NOW";
            socialFriendsMe.TextExplanation.text = "Play a game to enter the leaderboard";
            socialFriendsMe.TextButton.text = "PLAY NOW";
        }
        socialAllTimeMe.Arrow.gameObject.SetActive(false);
        socialWeeklyMe.Arrow.gameObject.SetActive(false);
        socialDailyMe.Arrow.gameObject.SetActive(false);
        socialFriendsMe.Arrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the image loads and countdowns started on this component. A Countdown stopped this way
    /// never reaches its Leave request.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// Opens the menu on the daily tab (id 4). The menu is shown only after the tab's rows have
    /// been set up.
    /// </summary>
    public void InsertLeaderboardInfo()
    {
        mainMenuController.socialEmptyText.SetActive(false);
        SocialMenuButtonPressed(4);
        socialMenu.SetActive(true);
    }

    /// <summary>
    /// openFriends true opens the friends tab and highlights side menu item 3. Otherwise the daily
    /// tab opens.
    /// </summary>
    public void ActivateSocial(bool openFriends = false)
    {
        // The empty-friends message is cleared first, and only the friends branch may turn it back
        // on.
        mainMenuController.socialEmptyText.SetActive(false);
        if (openFriends)
        {
            // The delay gives the menu time to become active before the side menu is selected.
            // Invoke finds the method by name, so renaming SelectFriendsSideMenuItem breaks this call
            // without a compile error.
            Invoke("SelectFriendsSideMenuItem", 0.2f);
        }
        if (openFriends)
        {
            SocialMenuButtonPressed(3);
        }
        else
        {
            SocialMenuButtonPressed(4);
        }
        socialMenu.SetActive(true);
    }

    /// <summary>
    /// Target of the delayed Invoke in ActivateSocial.
    /// </summary>
    private void SelectFriendsSideMenuItem()
    {
        SideMenu.SelectItem(3);
    }

    public void SocialMenuSearcButtonPressed()
    {
        // The animation is chosen from the state before the toggle, so each press plays the
        // opposite of the last one.
        if (isSearchOpen)
        {
            socialMenuSearchButton.GetComponent<Animator>().Play("SearchClose");
        }
        else
        {
            socialMenuSearchButton.GetComponent<Animator>().Play("SearchOpen");
        }
        isSearchOpen = !isSearchOpen;
    }
    /// <summary>
    /// Shows one leaderboard tab: 1 all-time, 2 weekly, 3 friends, 4 daily; any other id does
    /// nothing. Each tab logs an analytics event, hides the overlays that do not apply, points
    /// title at its own title, lets ManageTops show its slots, and turns its scroll on and the
    /// others off. While the tab's rebuild flag is set, it then destroys the old rows and refills
    /// the top three and the list from the matching UltimateController leaderboard.
    /// </summary>
    public void SocialMenuButtonPressed(int id)
    {
        LeaderboardItem leaderboardTop1, leaderboardTop2, leaderboardTop3;

        switch (id)
        {
            case 1://AllTime

                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Buttons")
                .SetEventAction("Leaderboard")
                .SetEventLabel("AllTime"));

                // Overlays that belong only to the friends tab are hidden.
                mainMenuController.socialEmptyText.SetActive(false);

                loginScreen.SetActive(false);
                fbInviteScreen.SetActive(false);
                // The LeaderboardItem views of the three slots are filled below.
                leaderboardTop1 = socialAllTimeTop1.GetComponent<LeaderboardItem>();
                leaderboardTop2 = socialAllTimeTop2.GetComponent<LeaderboardItem>();
                leaderboardTop3 = socialAllTimeTop3.GetComponent<LeaderboardItem>();
                // title is shared, so this makes the all-time title the docking anchor for later
                // OnDailyScroll calls.
                title = socialAllTimeTitle;
                // ManageTops runs before the rebuild check, so slot visibility follows the current
                // list size even when the rows are reused.
                ManageTops(id);

                // Only the all-time scroll stays active.
                socialMenuAllTimeScroll.SetActive(true);
                socialMenuWeeklyScroll.SetActive(false);
                socialMenuFriendsTopScroll.SetActive(false);
                socialMenuDailyScroll.SetActive(false);

                if (socialAllTimeBool)
                {
                    Debug.Log("alltime");
                    RectTransform rt = socialMenuAllTimeContent.GetComponent<RectTransform>();
                    // Child 0 is kept as the row template; everything after it is destroyed, and
                    // the content height goes back to one row (105). Destroy takes effect at the
                    // end of the frame, so childCount within this call still counts the old rows.
                    for (int i = 1; i < socialMenuAllTimeContent.transform.childCount; i++) { Destroy(socialMenuAllTimeContent.transform.GetChild(i).gameObject); } rt.sizeDelta = new Vector2(rt.sizeDelta.x, 105f); int leaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Count;

                    // With fewer than three entries, only the available top slots are filled and
                    // no list rows are built.
                    if (leaderboardCount >= 3)
                    {
                        // When the player is among the first three, ManageTops keeps the own row
                        // hidden, the viewport (scroll child 1) grows by one row height and
                        // rankAlltime becomes 3.
                        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardAllTime[0].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardAllTime[1].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardAllTime[2].playerId)
                        {
                            RectTransform rtC = socialMenuAllTimeScroll.transform.GetChild(1).GetComponent<RectTransform>();
                            rtC.sizeDelta = new Vector2(rtC.sizeDelta.x, rtC.sizeDelta.y + 105f);
                            rankAlltime = 3;
                        }

                        // All-time slots pass useWealth true, so their GoldEarned field shows
                        // wealth; the weekly and daily slots show goldEarned.
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, 0, false, false, 0, false, true);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, 1, false, false, 0, false, true);
                        InsertLeaderboardItemInfo(leaderboardTop3, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, 2, false, false, 0, false, true);

                        // Rows start at index 3, because entries 0 to 2 are already in the top
                        // slots.
                        if (leaderboardCount > 3)
                        {
                            //list
                            int rowShift = 0;
                            int j = 0;
                            // rowShift turns to 1 once the player's own entry is passed, so each
                            // later row moves up one slot to close the gap. j keeps the first added
                            // row from growing the content, since the initial 105 already covers it.
                            // Example: with 5 other rows, the height is 105*5 = 525.
                            for (int i = 3; i < leaderboardCount; i++)
                            {
                                title.SetActive(true);
                                // The own entry is not created as a list row. A throwaway row is
                                // placed at its slot just to test whether that slot is already
                                // visible. If it is and the row is tracked, LeaderboardFirstPage
                                // inserts the pinned row right away, and the probe is destroyed.
                                if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardAllTime[i].playerId)
                                {
                                    // Fills the pinned own row with its rank text and arrow
                                    // (isListMe) instead of creating a list row. rowShift has no
                                    // effect when isList is false.
                                    InsertLeaderboardItemInfo(socialAllTimeMe, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, i, true, false, rowShift, false, true);
                                    // rankAlltime is not read from this entry, so the test sees
                                    // the 1000 default or the 3 set by the top-three check above.
                                    if (rankAlltime < 50)
                                    {
                                        isMeThereAlltime = true;
                                    }
                                    isMeListedAlltime = true;
                                    rowShift = 1;
                                    GameObject listItem = Instantiate(socialAllTimeListBase.gameObject);
                                    listItem.transform.SetParent(socialMenuAllTimeContent.transform, false);
                                    // rowShift is already 1 here, so the probe sits at base -
                                    // 105*(i-4). For i = 7 that is base - 315.
                                    listItem.transform.localPosition = new Vector3(listItem.transform.localPosition.x, listItem.transform.localPosition.y - 105 * (i - 3 - rowShift), 0) ;
                                    // Passing type 2 also lets the test update the all-time mode
                                    // flags when the probe lies wholly above or below the
                                    // viewport.
                                    if (is_rectTransformsOverlap(Camera.main, listItem.GetComponent<RectTransform>(), socialMenuAllTimeScroll.transform.GetChild(1).GetComponent<RectTransform>(), 2)) { LeaderboardFirstPage(2); }
                                    Destroy(listItem);
                                    // Gives the pinned row its listed look, or the login prompt
                                    // when the player is not logged in.
                                    ActivateMe(socialAllTimeMe);
                                }
                                else
                                {
                                    // Creates a cloned row. socialAllTimeMe is only a placeholder
                                    // argument here, because isList replaces it with the clone
                                    // before any field is set.
                                    InsertLeaderboardItemInfo(socialAllTimeMe, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, i, false, true, rowShift, false, true, socialAllTimeListBase, socialMenuAllTimeContent);
                                    if (j == 1)
                                    {
                                        rt = socialMenuAllTimeContent.GetComponent<RectTransform>();
                                        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);
                                    } 
                                    else
                                    {
                                        j++;
                                    }
                                }
                            }
                        }

                        // The count is reduced to the number of cloned rows plus two, so the shift
                        // below is half of the height added beyond the first 105. Example: 10
                        // entries without the player give 9, and each child moves up (9-3)*52.5 =
                        // 315, half of the 630 added for rows 2 to 7.
                        if (!isMeListedAlltime)
                        {
                            leaderboardCount--;
                        }
                        else
                        {
                            leaderboardCount -= 2;
                        }

                        // Every child of the content moves, the template at index 0 included.
                        for (int i = 0; i < socialMenuAllTimeContent.transform.childCount; i++)
                        {
                            Transform child = socialMenuAllTimeContent.transform.GetChild(i);
                            child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + (leaderboardCount-3) * 105f / 2f, child.transform.localPosition.z);
                        }
                    }
                    else if (leaderboardCount >= 2)
                    {
                        // Two entries fill two slots; ManageTops has already hidden the third slot
                        // and the own row.
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, 0, false, false, 0, false, true);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, 1, false, false, 0, false, true);
                    }
                    else if (leaderboardCount >= 1)
                    {
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardAllTime, 0, false, false, 0, false, true);
                    }

                    // Cleared even for short lists, so the tab is not rebuilt on later visits
                    // until the flag is set again.
                    socialAllTimeBool = false;
                }


                break;
            case 2://weekly

                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Buttons")
                .SetEventAction("Leaderboard")
                .SetEventLabel("Weekly"));

                mainMenuController.socialEmptyText.SetActive(false);

                loginScreen.SetActive(false);
                fbInviteScreen.SetActive(false);
                leaderboardTop1 = socialWeeklyTop1.GetComponent<LeaderboardItem>();
                leaderboardTop2 = socialWeeklyTop2.GetComponent<LeaderboardItem>();
                leaderboardTop3 = socialWeeklyTop3.GetComponent<LeaderboardItem>();
                // Makes the weekly title the docking anchor for later OnDailyScroll calls.
                title = socialWeeklyTitle;
                ManageTops(id);

                socialMenuAllTimeScroll.SetActive(false);
                socialMenuWeeklyScroll.SetActive(true);
                socialMenuFriendsTopScroll.SetActive(false);
                socialMenuDailyScroll.SetActive(false);

                // Same rebuild sequence as the all-time tab, with goldEarned shown in place of
                // wealth.
                if (socialWeeklyBool)
                {
                    Debug.Log("weekly");
                    RectTransform rt = socialMenuWeeklyContent.GetComponent<RectTransform>();
                    // Template at child 0 kept, old rows destroyed at the end of the frame, height
                    // reset to one row.
                    for (int i = 1; i < socialMenuWeeklyContent.transform.childCount; i++) { Destroy(socialMenuWeeklyContent.transform.GetChild(i).gameObject); } rt.sizeDelta = new Vector2(rt.sizeDelta.x, 105f); int leaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Count;

                    if (leaderboardCount >= 3)
                    {
                        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardWeekly[0].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardWeekly[1].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardWeekly[2].playerId)
                        {
                            RectTransform rtC = socialMenuWeeklyScroll.transform.GetChild(1).GetComponent<RectTransform>();
                            rtC.sizeDelta = new Vector2(rtC.sizeDelta.x, rtC.sizeDelta.y + 105f);
                            // The viewport gains the row height that the hidden own row would use.
                            rankWeekly = 3;
                        }

                        // The default arguments leave useWealth false, so these slots show
                        // goldEarned.
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, 0);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, 1);
                        InsertLeaderboardItemInfo(leaderboardTop3, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, 2);

                        if (leaderboardCount > 3)
                        {
                            //list
                            int j = 0;
                            int rowShift = 0;
                            for (int i = 3; i < leaderboardCount; i++)
                            {
                                title.SetActive(true);
                                if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardWeekly[i].playerId)
                                {
                                    // Own weekly row. rankWeekly is not read from the entry, so
                                    // the < 50 test below depends on the value it already holds.
                                    InsertLeaderboardItemInfo(socialWeeklyMe, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, i, true, false, rowShift);
                                    if (rankWeekly < 50)
                                    {
                                        isMeThereWeekly = true;
                                    }
                                    isMeListedWeekly = true;
                                    rowShift = 1;
                                    GameObject listItem = Instantiate(socialWeeklyListBase.gameObject);
                                    listItem.transform.SetParent(socialMenuWeeklyContent.transform, false);
                                    // Same probe position as the all-time tab: base - 105*(i-4)
                                    // once rowShift is 1.
                                    listItem.transform.localPosition = new Vector3(listItem.transform.localPosition.x, listItem.transform.localPosition.y - 105 * (i - 3 - rowShift), 0) ;
                                    // Type 1 lets the test update the weekly mode flags.
                                    if (is_rectTransformsOverlap(Camera.main, listItem.GetComponent<RectTransform>(), socialMenuWeeklyScroll.transform.GetChild(1).GetComponent<RectTransform>(), 1)) { LeaderboardFirstPage(1); }
                                    Destroy(listItem);
                                    ActivateMe(socialWeeklyMe);
                                }
                                else
                                {
                                    // Creates a cloned row below the previous ones, shifted up one
                                    // slot once the own entry has been passed.
                                    InsertLeaderboardItemInfo(socialWeeklyMe, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, i, false, true, rowShift, false, false, socialWeeklyListBase, socialMenuWeeklyContent);
                                    if (j == 1)
                                    {
                                        rt = socialMenuWeeklyContent.GetComponent<RectTransform>();
                                        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);
                                    }
                                    else
                                    {
                                        j++;
                                    }
                                }
                            }

                            // The count adjustment stays inside the branch for more than three
                            // entries here, so exactly three entries give a shift of (3-3)*52.5 =
                            // 0.
                            if (!isMeListedWeekly)
                            {
                                leaderboardCount--;
                            }
                            else
                            {
                                leaderboardCount -= 2;
                            }
                        }
                        // Moves every child up by half of the added height, as in the all-time
                        // tab.
                        for (int i = 0; i < socialMenuWeeklyContent.transform.childCount; i++)
                        {
                            Transform child = socialMenuWeeklyContent.transform.GetChild(i);
                            child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + (leaderboardCount - 3) * 105f / 2f, child.transform.localPosition.z);
                        }
                    }
                    else if (leaderboardCount >= 2)
                    {
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, 0);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, 1);
                    }
                    else if (leaderboardCount >= 1)
                    {
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardWeekly, 0);
                    }

                    socialWeeklyBool = false;
                }


                break;
            case 3://friends
                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Buttons")
                .SetEventAction("Leaderboard")
                .SetEventLabel("Friends"));

                loginScreen.SetActive(false);
                // With no in-game or social friends, a logged-out player gets the empty text and a
                // logged-in player gets the invite screen.
                if ((MonoSingleton<UltimateController>.Instance.friendsClass.ingames.Count + MonoSingleton<UltimateController>.Instance.friendsClass.socials.Count == 0) && !MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
                {
                    mainMenuController.socialEmptyText.SetActive(true);
                    fbInviteScreen.SetActive(false);
                }

                if ((MonoSingleton<UltimateController>.Instance.friendsClass.ingames.Count + MonoSingleton<UltimateController>.Instance.friendsClass.socials.Count == 0) && MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
                {
                    fbInviteScreen.SetActive(true);
                    mainMenuController.socialEmptyText.SetActive(false);
                }

                leaderboardTop1 = socialFriendTop1.GetComponent<LeaderboardItem>();
                leaderboardTop2 = socialFriendTop2.GetComponent<LeaderboardItem>();
                leaderboardTop3 = socialFriendTop3.GetComponent<LeaderboardItem>();
                // Makes the friends title the docking anchor for later OnDailyScroll calls.
                title = socialFriendTitle;

                socialMenuAllTimeScroll.SetActive(false);
                socialMenuWeeklyScroll.SetActive(false);
                socialMenuFriendsTopScroll.SetActive(true);
                socialMenuDailyScroll.SetActive(false);

                int leaderboardCountFriends = MonoSingleton<UltimateController>.Instance.leaderboardFriends.Count;
                // For the friends tab, ManageTops shows slots only when the player is logged in.
                ManageTops(3);

                // A logged-out player gets the login screen; the rows are not rebuilt and
                // socialFriendBool keeps its value.
                if (!MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
                {
                    mainMenuController.socialEmptyText.SetActive(false);
                    loginScreen.SetActive(true);
                }
                else if (socialFriendBool)
                {
                    Debug.Log("friends");
                    RectTransform rt = socialMenuFriendsTopContent.GetComponent<RectTransform>();
                    // Same reset as the other tabs: template kept, old rows destroyed at the end
                    // of the frame, height back to one row.
                    for (int i = 1; i < socialMenuFriendsTopContent.transform.childCount; i++) { Destroy(socialMenuFriendsTopContent.transform.GetChild(i).gameObject); } rt.sizeDelta = new Vector2(rt.sizeDelta.x, 105f); int leaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardFriends.Count;

                    // A rebuild replaces the top entries' listeners, so a tap opens the panel once.
                    leaderboardTop1.GetComponent<Button>().onClick.RemoveAllListeners();
                    leaderboardTop2.GetComponent<Button>().onClick.RemoveAllListeners();
                    leaderboardTop3.GetComponent<Button>().onClick.RemoveAllListeners();
                    if (leaderboardCount >= 3)
                    {
                        // Being in the top three sets rankFriends to 3 and grows the viewport by
                        // the hidden own row's height.
                        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardFriends[0].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardFriends[1].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardFriends[2].playerId)
                        {
                            RectTransform rtC = socialMenuFriendsTopScroll.transform.GetChild(1).GetComponent<RectTransform>();
                            rtC.sizeDelta = new Vector2(rtC.sizeDelta.x, rtC.sizeDelta.y + 105f);
                            rankFriends = 3;
                        }
                        // Each slot opens the panel for entry 0, 1 or 2. The lambdas capture the
                        // slot locals of this call.
                        leaderboardTop1.GetComponent<Button>().onClick.AddListener(() => 
                        {SocialFriendButtonPressed(0, leaderboardTop1.gameObject); });
                        leaderboardTop2.GetComponent<Button>().onClick.AddListener(() => 
                        {SocialFriendButtonPressed(1, leaderboardTop2.gameObject); });
                        leaderboardTop3.GetComponent<Button>().onClick.AddListener(() => 
                        {SocialFriendButtonPressed(2, leaderboardTop3.gameObject); });
                        
                        // Friends slots show wealth. isFriend has no effect on slots, because
                        // listeners are added only to cloned rows inside
                        // InsertLeaderboardItemInfo.
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardFriends, 0, false, false, 0, true, true);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardFriends, 1, false, false, 0, true, true);
                        InsertLeaderboardItemInfo(leaderboardTop3, MonoSingleton<UltimateController>.Instance.leaderboardFriends, 2, false, false, 0, true, true);

                        if (leaderboardCount > 3)
                        {
                            //list
                            int rowShift = 0;
                            int j = 0;
                            for (int i = 3; i < leaderboardCount; i++)
                            {

                                // title is turned on inside both branches here, so it appears as
                                // soon as a fourth entry exists.
                                if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].playerId)
                                {
                                    title.SetActive(true);
                                    InsertLeaderboardItemInfo(socialFriendsMe, MonoSingleton<UltimateController>.Instance.leaderboardFriends, i, true, false, rowShift, true, true);
                                    // Unlike the weekly and all-time tabs, the own friends rank is
                                    // read from the entry before the < 50 test.
                                    rankFriends = MonoSingleton<UltimateController>.Instance.leaderboardFriends[i].rank;
                                    if (rankFriends < 50)
                                    {
                                        isMeThereFriends = true;
                                    }
                                    isMeListedFriends = true;
                                    rowShift = 1;
                                    GameObject listItem = Instantiate(socialFriendListBase.gameObject);
                                    listItem.transform.SetParent(socialMenuFriendsTopContent.transform, false);
                                    // The friends and daily probes use base - 105*(i-2); for i = 5
                                    // that is base - 315.
                                    listItem.transform.localPosition = new Vector3(listItem.transform.localPosition.x, listItem.transform.localPosition.y - 105 * (i - 2), 0) ;
                                    // Type 3 lets the test update the friends mode flags.
                                    if (is_rectTransformsOverlap(Camera.main, listItem.GetComponent<RectTransform>(), socialMenuFriendsTopScroll.transform.GetChild(1).GetComponent<RectTransform>(), 3)) { LeaderboardFirstPage(3); }
                                    Destroy(listItem);
                                    ActivateMe(socialFriendsMe);
                                }
                                else
                                {
                                    title.SetActive(true);
                                    // isFriend makes the clone call SocialFriendButtonPressed with
                                    // its own entry index when tapped.
                                    InsertLeaderboardItemInfo(socialFriendsMe, MonoSingleton<UltimateController>.Instance.leaderboardFriends, i, false, true, rowShift, true, true, socialFriendListBase, socialMenuFriendsTopContent);
                                    if (j == 1)
                                    {
                                        rt = socialMenuFriendsTopContent.GetComponent<RectTransform>();
                                        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);
                                    }
                                    else
                                    {
                                        j++;
                                    }
                                }
                            }
                            if (!isMeListedFriends)
                            {
                                if (rankFriends != 3)
                                {
                                    Debug.Log("Play buton must be activated here friends"); ;
                                }
                                // Not listed: the count drops by one, giving cloned rows plus two
                                // as in the other tabs.
                                leaderboardCount--;
                            }
                            else
                            {
                                leaderboardCount -= 2;
                            }
                        }
                        // Centres the rows by half of the added height, as in the other tabs.
                        for (int i = 0; i < socialMenuFriendsTopContent.transform.childCount; i++)
                        {
                            Transform child = socialMenuFriendsTopContent.transform.GetChild(i);
                            child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + (leaderboardCount - 3) * 105f / 2f, child.transform.localPosition.z);
                        }
                    }
                    else if (leaderboardCount >= 2)
                    {
                        // Two entries: only the first two slots get listeners.
                        leaderboardTop1.GetComponent<Button>().onClick.AddListener(() => 
                        {SocialFriendButtonPressed(0, leaderboardTop1.gameObject); });
                        leaderboardTop2.GetComponent<Button>().onClick.AddListener(() => 
                        {SocialFriendButtonPressed(1, leaderboardTop2.gameObject); });
                        
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardFriends, 0, false, false, 0, true, true);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardFriends, 1, false, false, 0, true, true);
                    }
                    else if (leaderboardCount >= 1)
                    {
                        leaderboardTop1.GetComponent<Button>().onClick.AddListener(() => 
                        {SocialFriendButtonPressed(0, leaderboardTop1.gameObject); });
                        
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardFriends, 0, false, false, 0, true, true);
                    }
                    else
                    {
                        fbInviteScreen.SetActive(true);
                    }

                    // Cleared after any logged-in rebuild, empty lists included.
                    socialFriendBool = false;
                }
                break;
            case 4://daily

                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Buttons")
                .SetEventAction("Leaderboard")
                .SetEventLabel("Daily"));

                mainMenuController.socialEmptyText.SetActive(false);

                loginScreen.SetActive(false);
                fbInviteScreen.SetActive(false);
                leaderboardTop1 = socialDailyTop1.GetComponent<LeaderboardItem>();
                leaderboardTop2 = socialDailyTop2.GetComponent<LeaderboardItem>();
                leaderboardTop3 = socialDailyTop3.GetComponent<LeaderboardItem>();
                // Makes the daily title the docking anchor for later OnDailyScroll calls.
                title = socialDailyTitle;
                ManageTops(id);

                socialMenuAllTimeScroll.SetActive(false);
                socialMenuWeeklyScroll.SetActive(false);
                socialMenuFriendsTopScroll.SetActive(false);
                socialMenuDailyScroll.SetActive(true);

                if (socialDailyBool)
                {
                    Debug.Log("daily");
                    RectTransform rt = socialMenuDailyContent.GetComponent<RectTransform>();
                    // Same reset as the other tabs: template kept, old rows destroyed at the end
                    // of the frame, height back to one row.
                    for (int i = 1; i < socialMenuDailyContent.transform.childCount; i++) { Destroy(socialMenuDailyContent.transform.GetChild(i).gameObject); } rt.sizeDelta = new Vector2(rt.sizeDelta.x, 105f); int leaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardDaily.Count;

                    if (leaderboardCount >= 3)
                    {
                        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardDaily[0].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardDaily[1].playerId ||
                            MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardDaily[2].playerId)
                        {
                            RectTransform rtC = socialMenuDailyScroll.transform.GetChild(1).GetComponent<RectTransform>();
                            rtC.sizeDelta = new Vector2(rtC.sizeDelta.x, rtC.sizeDelta.y + 105f);
                            // The viewport gains the row height that the hidden own row would use.
                            rankDaily = 3;
                        }

                        // The default arguments leave useWealth false, so these slots show
                        // goldEarned.
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardDaily, 0);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardDaily, 1);
                        InsertLeaderboardItemInfo(leaderboardTop3, MonoSingleton<UltimateController>.Instance.leaderboardDaily, 2);

                        if (leaderboardCount > 3)
                        {
                            //list
                            int rowShift = 0;
                            int j = 0;
                            for (int i = 3; i < leaderboardCount; i++)
                            {
                                title.SetActive(true);
                                if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId == MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].playerId)
                                {
                                    // Fills the pinned own daily row with rank text and arrow
                                    // instead of creating a list row.
                                    InsertLeaderboardItemInfo(socialDailyMe, MonoSingleton<UltimateController>.Instance.leaderboardDaily, i,true,false, rowShift);
                                    // The daily and friends tabs take the rank from the data here.
                                    // The scroll logic then uses it as a child index.
                                    rankDaily = MonoSingleton<UltimateController>.Instance.leaderboardDaily[i].rank;
                                    if (rankDaily < 50)
                                    {
                                        isMeThereDaily = true;
                                    }
                                    isMeListedDaily = true;
                                    rowShift = 1;
                                    GameObject listItem = Instantiate(socialDailyListBase.gameObject);
                                    listItem.transform.SetParent(socialMenuDailyContent.transform, false);
                                    // Probe at base - 105*(i-2); for i = 8 that is base - 630.
                                    listItem.transform.localPosition = new Vector3(listItem.transform.localPosition.x, listItem.transform.localPosition.y - 105 * (i - 2), 0) ;
                                    // Type 0 lets the test update the daily mode flags.
                                    if (is_rectTransformsOverlap(Camera.main, listItem.GetComponent<RectTransform>(), socialMenuDailyScroll.transform.GetChild(1).GetComponent<RectTransform>(), 0)) { LeaderboardFirstPage(0); }
                                    Destroy(listItem);
                                    ActivateMe(socialDailyMe);
                                }
                                else
                                {
                                    // Creates a cloned row below the previous ones, shifted up one
                                    // slot once the own entry has been passed.
                                    InsertLeaderboardItemInfo(socialDailyMe, MonoSingleton<UltimateController>.Instance.leaderboardDaily, i, false, true, rowShift, false, false, socialDailyListBase, socialMenuDailyContent);
                                    if (j == 1)
                                    {
                                        rt = socialMenuDailyContent.GetComponent<RectTransform>();
                                        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);
                                    }
                                    else
                                    {
                                        j++;
                                    }
                                }
                            }

                            // Cloned rows plus two remain after this adjustment, as in the other
                            // tabs.
                            if (!isMeListedDaily)
                            {
                                leaderboardCount--;
                            }
                            else
                            {
                                leaderboardCount -= 2;
                            }
                        }
                        for (int i = 0; i < socialMenuDailyContent.transform.childCount; i++)
                        {
                            Transform child = socialMenuDailyContent.transform.GetChild(i);
                            // 105 / 2f is float division, so each step is 52.5 as in the other
                            // tabs.
                            child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + (leaderboardCount - 3) * 105 / 2f, child.transform.localPosition.z);
                        }
                    }
                    else if (leaderboardCount >= 2)
                    {
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardDaily, 0);
                        InsertLeaderboardItemInfo(leaderboardTop2, MonoSingleton<UltimateController>.Instance.leaderboardDaily, 1);
                    }
                    else if (leaderboardCount >= 1)
                    {
                        InsertLeaderboardItemInfo(leaderboardTop1, MonoSingleton<UltimateController>.Instance.leaderboardDaily, 0);
                    }

                    socialDailyBool = false;
                }
                break;
        }
    }

    /// <summary>
    /// Fills one leaderboard row. When isList is true, a new row is cloned from listBase under
    /// parent and filled in place of item, and listBase and parent must then be non-null. Its y is
    /// base - 105*(index-3-rowShift). Example: index 6 with rowShift = 1 gives base - 210. isListMe
    /// marks the player's own pinned row. useWealth shows wealth instead of goldEarned in the
    /// GoldEarned field. The arrow colour always follows goldEarned: 0 or more is green, below 0 is
    /// red and turned 180 degrees.
    /// </summary>
    private void InsertLeaderboardItemInfo(LeaderboardItem item,List<LeaderboardData> leaderboard, int index, bool isListMe = false, bool isList = false, int rowShift = 0, bool isFriend = false, bool useWealth = false ,GameObject listBase = null, GameObject parent = null)
    {
        // With isList, a new row is built under parent; without it, the given item is filled in
        // place.
        if (isList)
        {
            GameObject go = Instantiate(listBase);
            // SetParent with false keeps the template's local position, which the next line
            // offsets.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y - 105 * (index - 3 - rowShift), 0) ;
            go.SetActive(true);
            // From here on the clone is filled, and the caller's item is left untouched.
            item = go.GetComponent<LeaderboardItem>();
            // List rows get their rank text here; top slots keep whatever their Rank already
            // shows.
            item.Rank.GetComponent<Text>().text = "#" + leaderboard[index].rank;
            if (isFriend)
            {
                // The lambda captures index and go, so each row opens the panel for its own entry.
                go.GetComponent<Button>().onClick.AddListener(() => {SocialFriendButtonPressed(index, go); });
            }
        }
        // Charms are loaded only for top slots, from Resources under Profile/Charms by charmId; a
        // missing sprite gives null.
        if (!isList && !isListMe)
        { 
            item.Charm.sprite = Resources.Load("Profile/Charms/" + leaderboard[index].charmId, typeof(Sprite)) as Sprite;
        }
        Utilities.InsertName(leaderboard[index].displayName, item.Name);
        Utilities.InsertGold(item.Gold, leaderboard[index].gold);
        // The avatar loads in a coroutine on this component, so OnDisable stops any loads still
        // running.
        StartCoroutine(Utilities.LoadImage(leaderboard[index].imageUrl, item.Avatar));
        // Frames load from Profile/Frames by frameId for every kind of row.
        item.Frame.sprite = Resources.Load("Profile/Frames/" + leaderboard[index].frameId, typeof(Sprite)) as Sprite;
        item.Level.GetComponent<Text>().text = leaderboard[index].level.ToString();
        if (useWealth)
        {
            Utilities.InsertGold(item.GoldEarned, leaderboard[index].wealth);
        }
        else
        {
            Utilities.InsertGold(item.GoldEarned, leaderboard[index].goldEarned);
        }
        // The own pinned row shows its rank in both RankMe and Rank and turns its arrow on.
        if (isListMe)
        {
            Debug.Log("isListME");
            item.RankMe.gameObject.SetActive(true);
            item.RankMe.text = "#" + leaderboard[index].rank;
            item.Rank.GetComponent<Text>().text = "#" + leaderboard[index].rank;
            item.Rank.SetActive(true);
            item.Arrow.gameObject.SetActive(true);
        }
        if (leaderboard[index].goldEarned >= 0)
        {
            item.Arrow.color = Color.green;
        }
        else
        {
            item.Arrow.color = Color.red;
            item.Arrow.transform.eulerAngles = new Vector3(0, 0, 180);
        }

        // Activation comes last, so the row appears already filled.
        item.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides all sixteen slot and own-row objects of the four tabs, then shows the slots for id:
    /// three with three or more entries, two or one for smaller lists, none when empty. The own row
    /// is shown only with three or more entries and the player outside the first three. For id 3
    /// nothing is shown unless the player is logged in, and ids outside 1 to 4 leave everything
    /// hidden.
    /// </summary>
    private void ManageTops(int id)
    {
        socialDailyTop1.SetActive(false);
        socialDailyTop2.SetActive(false);
        socialDailyTop3.SetActive(false);
        socialDailyMe.gameObject.SetActive(false);

        socialFriendTop1.SetActive(false);
        socialFriendTop2.SetActive(false);
        socialFriendTop3.SetActive(false);
        socialFriendsMe.gameObject.SetActive(false);

        socialAllTimeTop1.SetActive(false);
        socialAllTimeTop2.SetActive(false);
        socialAllTimeTop3.SetActive(false);
        socialAllTimeMe.gameObject.SetActive(false);

        socialWeeklyTop1.SetActive(false);
        socialWeeklyTop2.SetActive(false);
        socialWeeklyTop3.SetActive(false);
        socialWeeklyMe.gameObject.SetActive(false);
        if (id == 1)
        {
            int socialAllTimeLeaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardAllTime.Count;
            socialAllTimeMe.gameObject.SetActive(false);
            if (socialAllTimeLeaderboardCount >= 3)
            {
                socialAllTimeTop1.SetActive(true);
                socialAllTimeTop2.SetActive(true);
                socialAllTimeTop3.SetActive(true);

                // The own row is pinned only while the player is outside the first three, since a
                // top-three player already appears in a slot.
                if ((MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardAllTime[0].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardAllTime[1].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardAllTime[2].playerId))
                {
                    socialAllTimeMe.gameObject.SetActive(true);
                }
            }
            else if (socialAllTimeLeaderboardCount == 2)
            {
                socialAllTimeTop1.SetActive(true);
                socialAllTimeTop2.SetActive(true);
            }
            else if (socialAllTimeLeaderboardCount == 1)
            {
                socialAllTimeTop1.SetActive(true);
            }
        }
        else if (id == 2)
        {
            int socialWeeklyLeaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardWeekly.Count;
            socialWeeklyMe.gameObject.SetActive(false);
            if (socialWeeklyLeaderboardCount >= 3)
            {
                socialWeeklyTop1.SetActive(true);
                socialWeeklyTop2.SetActive(true);
                socialWeeklyTop3.SetActive(true);

                if ((MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardWeekly[0].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardWeekly[1].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardWeekly[2].playerId))
                {
                    socialWeeklyMe.gameObject.SetActive(true);
                }
            }
            else if (socialWeeklyLeaderboardCount == 2)
            {
                socialWeeklyTop1.SetActive(true);
                socialWeeklyTop2.SetActive(true);
            }
            else if (socialWeeklyLeaderboardCount == 1)
            {
                socialWeeklyTop1.SetActive(true);
            }
        }
        else if (id == 3)
        {
            // A logged-out player keeps every friends slot hidden; the login screen is shown by
            // the caller instead.
            if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
            {
                int socialFriendsLeaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardFriends.Count;
                socialFriendsMe.gameObject.SetActive(false);
                if (socialFriendsLeaderboardCount >= 3)
                {
                    socialFriendTop1.SetActive(true);
                    socialFriendTop2.SetActive(true);
                    socialFriendTop3.SetActive(true);

                    if ((MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardFriends[0].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardFriends[1].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardFriends[2].playerId))
                    {
                        socialFriendsMe.gameObject.SetActive(true);
                    }
                }
                else if (socialFriendsLeaderboardCount == 2)
                {
                    socialFriendTop1.SetActive(true);
                    socialFriendTop2.SetActive(true);
                }
                else if (socialFriendsLeaderboardCount == 1)
                {
                    socialFriendTop1.SetActive(true);
                }
            }
        }
        else if (id == 4)
        {
            int socialDailyLeaderboardCount = MonoSingleton<UltimateController>.Instance.leaderboardDaily.Count;
            socialDailyMe.gameObject.SetActive(false);
            if (socialDailyLeaderboardCount >= 3)
            {
                socialDailyTop1.SetActive(true);
                socialDailyTop2.SetActive(true);
                socialDailyTop3.SetActive(true);

                if ((MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardDaily[0].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardDaily[1].playerId) &&
                    (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardDaily[2].playerId))
                {
                    socialDailyMe.gameObject.SetActive(true);
                }
            }
            else if (socialDailyLeaderboardCount == 2)
            {
                socialDailyTop1.SetActive(true);
                socialDailyTop2.SetActive(true);
            }
            else if (socialDailyLeaderboardCount == 1)
            {
                socialDailyTop1.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the whole menu. The built rows and the rebuild flags stay as they are.
    /// </summary>
    public void SocialMenuBackButtonPressed()
    {
        socialMenu.SetActive(false);
    }

    /// <summary>
    /// Ignores taps on the player's own entry. For any other friend, it requests the friend's
    /// statistics, fills the panel's name, gold, frame, level and avatar, locks the list's
    /// scrolling, slides the panel in and prefills the challenge room for this friend.
    /// </summary>
    public void SocialFriendButtonPressed(int index, GameObject go)
    {
        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.playerId != MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].playerId)
        {
            mainMenuController.GetProfileInfoStatisticsFriend(MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].playerId);

            challangeButton.interactable = true;

            Utilities.InsertName(MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].displayName, socialMenuFriendsTopStats[0].gameObject);
            Utilities.InsertGold(socialMenuFriendsTopStats[1].gameObject, MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].gold);
            statsFrame.sprite = Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].frameId, typeof(Sprite)) as Sprite;
            statsFrame.sprite = Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].frameId, typeof(Sprite)) as Sprite;
            statsLevel.text = MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].level.ToString();
            StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.leaderboardFriends[index].imageUrl, statsAvatar));

            // Stored before the room is prefilled, because InsertCreateRoomInfoChallenge reads the
            // friend through this index.
            challengeFriendIndex = index;
            // Scrolling of the friends list is disabled while the panel is shown.
            socialMenuFriendsTopScroll.GetComponent<ScrollRect>().enabled = false;
            StatsMenu.Play("Come");

            InsertCreateRoomInfoChallenge();
        }
    }

    /// <summary>
    /// Prefills the challenge room from the selected friend's entry and the player's profile. It
    /// picks a bet range from the lower of the two levels and sets the default bet to half of that
    /// range's maximum. It ends by setting challengeRoomReady, which lets the bet slider write the
    /// bet.
    /// </summary>
    private void InsertCreateRoomInfoChallenge()
    {
        createRoomItem.OppoFrame.sprite = Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].frameId, typeof(Sprite)) as Sprite;
        StartCoroutine(Utilities.LoadImage(MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].imageUrl, createRoomItem.OppoAvatar.gameObject));
        createRoomItem.OppoLevel.text = MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].level.ToString();

        createRoomItem.MyLevel.text = MonoSingleton<UltimateController>.Instance.playerProfileClass.level.ToString();
        // Logged-in players show their Facebook picture; others load the avatar sprite by
        // avatarId.
        if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
        {
            createRoomItem.MyAvatar.sprite = MonoSingleton<UltimateController>.Instance.facebookProfilePicture;
        }
        else
        {
            createRoomItem.MyAvatar.sprite = Resources.Load("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.avatarId, typeof(Sprite)) as Sprite;
        }
        createRoomItem.MyFrame.sprite = Resources.Load("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.frameId, typeof(Sprite)) as Sprite;

        // The option labels come from roomClass[0].scores, index 0 for the min labels and index 1
        // for the max labels; scoreChallenge starts at index 0's value.
        createRoomItem.MinScore1.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[0].ToString();
        createRoomItem.MinScore2.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[0].ToString();
        createRoomItem.MaxScore1.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[1].ToString();
        createRoomItem.MaxScore2.text = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[1].ToString();
        scoreChallenge = MonoSingleton<UltimateController>.Instance.roomClass[0].scores[0];

        int step;
        long minBetChallenge, maxBetChallenge;

        // The friend's level is used only when it is strictly below the player's; on a tie, or a
        // higher friend level, the player's own level chooses the room. Levels above 25 map to
        // roomClass[2], above 5 to roomClass[1], others to roomClass[0]. Example: player 30 and
        // friend 12 give 12 > 5, so roomClass[1].
        if (MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].level < MonoSingleton<UltimateController>.Instance.playerProfileClass.level)
        {
            int index = 0;
            if (MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].level > 25)
            {
                index = 2;
            }
            else if (MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].level > 5)
            {
                index = 1;
            }
            minBetChallenge = MonoSingleton<UltimateController>.Instance.roomClass[index].minBet;
            maxBetChallenge = MonoSingleton<UltimateController>.Instance.roomClass[index].maxBet;
            step = MonoSingleton<UltimateController>.Instance.roomClass[index].betStep;
            // (int) applies to maxBetChallenge before the division, so the bet is half the maximum
            // rounded down; a maximum of 5001 gives 2500.
            MonoSingleton<UltimateController>.Instance.bet = (int)maxBetChallenge / 2;

        }
        else
        {
            int index = 0;
            if (MonoSingleton<UltimateController>.Instance.playerProfileClass.level > 25)
            {
                index = 2;
            }
            else if (MonoSingleton<UltimateController>.Instance.playerProfileClass.level > 5)
            {
                index = 1;
            }
            minBetChallenge = MonoSingleton<UltimateController>.Instance.roomClass[index].minBet;
            maxBetChallenge = MonoSingleton<UltimateController>.Instance.roomClass[index].maxBet;
            step = MonoSingleton<UltimateController>.Instance.roomClass[index].betStep;
            MonoSingleton<UltimateController>.Instance.bet = (int)maxBetChallenge / 2;
        }

        // The slider clamps its value to its current range, so the value is set again after the
        // new bounds below.
        createRoomItem.BetSlider.value = MonoSingleton<UltimateController>.Instance.bet;

        // Both bounds are rounded down to a multiple of betStep; a minimum of 150 with step 100
        // becomes 100. A betStep of 0 throws DivideByZeroException.
        minBetChallenge = ((int)minBetChallenge / step) * step;
        maxBetChallenge = ((int)maxBetChallenge / step) * step;

        Utilities.InsertGold(createRoomItem.CurrentBet.gameObject, MonoSingleton<UltimateController>.Instance.bet);
        Utilities.InsertGold(createRoomItem.MinBet.gameObject, minBetChallenge);
        Utilities.InsertGold(createRoomItem.MaxBet.gameObject, maxBetChallenge);
        Utilities.InsertGold(createRoomItem.MyGoldText, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
        // The gold icon moves left 6 units for each character after the first in the formatted
        // gold text; a 5-character text puts it at x = -24.
        createRoomItem.MyGoldIcon.transform.localPosition = new Vector3(-(createRoomItem.MyGoldText.GetComponent<Text>().text.Length - 1) * 6, createRoomItem.MyGoldIcon.transform.localPosition.y, createRoomItem.MyGoldIcon.transform.localPosition.z);
        createRoomItem.BetSlider.minValue = minBetChallenge;
        createRoomItem.BetSlider.maxValue = maxBetChallenge;
        Utilities.InsertName(MonoSingleton<UltimateController>.Instance.displayName, createRoomItem.MyName.gameObject);
        Utilities.InsertName(MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].displayName, createRoomItem.OppoName.gameObject);

        // Defaults: first score option, first game type, and the versus animation hidden until
        // CountdownAccepted shows it.
        createRoomItem.ScoreOption1.SetActive(true);
        createRoomItem.ScoreOption2.SetActive(false);

        createRoomItem.GameTypeOption1.SetActive(true);
        createRoomItem.GameTypeOption2.SetActive(false);

        createRoomItem.VsAnim.gameObject.SetActive(false);

        challengeRoomReady = true;
        // The bet is applied again now that minValue and maxValue hold the new range.
        createRoomItem.BetSlider.value = MonoSingleton<UltimateController>.Instance.bet;

    }

    /// <summary>
    /// Fills panel stats 2 to 7 from a Statistics value. Index 3 shows the win rate as a whole
    /// percentage followed by " %".
    /// </summary>
    public void InsertFriendStats(Statistics friendStat)
    {

        int winRateF = 0;

        // The win rate is wins*100 divided by games won or lost, rounded down, and 0 when there
        // are none. Example: 2 wins and 1 loss give 200/3 = 66.
        if (friendStat.wins + friendStat.loses != 0)
        {
            winRateF = (friendStat.wins * 100) / (friendStat.wins + friendStat.loses);
        }

        socialMenuFriendsTopStats[2].text = friendStat.gamesPlayed.ToString();
        socialMenuFriendsTopStats[3].text = winRateF.ToString() + " %";
        socialMenuFriendsTopStats[4].text = friendStat.gins.ToString();
        socialMenuFriendsTopStats[5].text = friendStat.maxJackpot.ToString();
        socialMenuFriendsTopStats[6].text = friendStat.jackpots.ToString();
        socialMenuFriendsTopStats[7].text = friendStat.currWinStreak.ToString();
    }
    /// <summary>
    /// Slides the friend panel out with the Go state.
    /// </summary>
    public void SocialFriendChallengeBackButtonPressed()
    {
        StatsMenu.Play("Go");
    }

    /// <summary>
    /// Resets the game type to the first option's value and the play label, then opens the
    /// challenge room through the main canvas animator. The rest of the room was prefilled when the
    /// friend was selected.
    /// </summary>
    public void SocialFriendChallengePopUp()
    {
        MonoSingleton<UltimateController>.Instance.gameType = "Knock&\nGin";
        createRoomItem.PlayButtonText.text = "PLAY";
        mainMenuController.canvas.GetComponent<Animator>().Play("CreateRoomOpenChallenge");
    }


    /// <summary>
    /// id packs two digits: tens is the setting group, units the option. 11 and 12 set score 50 and
    /// 100. 21 and 22 set the game type. Any 3x reads the bet slider. Example: 12 gives group 1
    /// and option 2, so score 100. Unknown options are ignored.
    /// </summary>
    public void SocialFriendChallengeButtonPressed(int id)
    {
        // Ids below 10 give group 0, which matches no case and changes nothing.
        int group = id / 10;
        int option = id % 10;
        switch (group)
        {
            case 1:
                switch (option)
                {
                    case 1:
                        scoreChallenge = 50;
                        createRoomItem.ScoreOption1.SetActive(true);
                        createRoomItem.ScoreOption2.SetActive(false);
                        break;
                    case 2:
                        scoreChallenge = 100;
                        createRoomItem.ScoreOption1.SetActive(false);
                        createRoomItem.ScoreOption2.SetActive(true);
                        break;
                    default:
                        break;
                }
                break;
            case 2:
                switch (option)
                {
                    case 1:
                        MonoSingleton<UltimateController>.Instance.gameType = "Knock&\nGin";
                        createRoomItem.GameTypeOption1.SetActive(true);
                        createRoomItem.GameTypeOption2.SetActive(false);
                        break;
                    case 2:
                        MonoSingleton<UltimateController>.Instance.gameType = "Gin";
                        createRoomItem.GameTypeOption1.SetActive(false);
                        createRoomItem.GameTypeOption2.SetActive(true);
                        break;
                    default:
                        break;
                }
                break;
            case 3:
                if (challengeRoomReady)
                {
                    // The snap step follows the bet held before this event: under 1000 it is 10,
                    // under 10000 it is 50, otherwise 1000. The slider value is then rounded down
                    // to that step. Example: a bet of 800 and a slider at 1234.7 give step 10 and
                    // a new bet of 1230.
                    int snapStep;
                    if (MonoSingleton<UltimateController>.Instance.bet < 1000)
                    {
                        snapStep = 10;
                    }
                    else if (MonoSingleton<UltimateController>.Instance.bet < 10000)
                    {
                        snapStep = 50;

                    }
                    else
                    {
                        snapStep = 1000;

                    }
                    if (MonoSingleton<UltimateController>.Instance.bet == 0)
                    {
                        MonoSingleton<UltimateController>.Instance.bet = 10;
                    }

                    MonoSingleton<UltimateController>.Instance.bet = ((int)createRoomItem.BetSlider.value / snapStep) * snapStep;
                    // The current bet label shows the snapped value, not the raw slider value.
                    Utilities.InsertGold(createRoomItem.CurrentBet.gameObject, MonoSingleton<UltimateController>.Instance.bet);
                }
                break;
        }
    }

    /// <summary>
    /// Sends the challenge invite. It shows the waiting labels with score, bet and game type, swaps
    /// the room objects, disables the leave button, picks the room tier from the bet and calls
    /// LobbyRequest with Invite for the selected friend. The same values are stored as rematch
    /// settings on UltimateController.
    /// </summary>
    public void SocialFriendChallenge()
    {
        toBeActivatedChallenge[0].GetComponent<Text>().text = scoreChallenge.ToString();
        Utilities.InsertGold(toBeActivatedChallenge[1], MonoSingleton<UltimateController>.Instance.bet);
        toBeActivatedChallenge[2].GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.gameType;

        for (int i = 0; i < toBeActivatedChallenge.Length; i++)
        {
            toBeActivatedChallenge[i].SetActive(true);
        }
        for (int i = 0; i < toBeDeactivatedChallenge.Length; i++)
        {
            toBeDeactivatedChallenge[i].SetActive(false);
        }
        // Leaving is blocked while the invite is pending; the offline popup's OK button enables it
        // again.
        leaveButton.interactable = false;

        // Tiers: 10000 or more is room 3, 1000 or more room 2, anything lower room 1; a bet of
        // 2500 gives room 2. These thresholds match those of the slider snap steps.
        if (MonoSingleton<UltimateController>.Instance.bet >= 10000)
        {
            roomId = 3;
        }
        else if (MonoSingleton<UltimateController>.Instance.bet >= 1000)
        {
            roomId = 2;
        }
        else
        {
            roomId = 1;
        }

        // The friend is addressed by the playerId stored at challengeFriendIndex.
        mainMenuController.LobbyRequest(roomId, scoreChallenge, MonoSingleton<UltimateController>.Instance.bet, MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].playerId, "Invite");

        mainMenuController.unlockTableId = -1;

        UltimateController.Instance.roomIndex_rematch = (short)roomId;
        UltimateController.Instance.score_rematch = scoreChallenge;
        UltimateController.Instance.gameEndScore = scoreChallenge;
        UltimateController.Instance.bet_rematch = UltimateController.Instance.bet;
        // jackpot_rematch is a tenth of the bet, rounded down by integer division; 2500 gives 250.
        UltimateController.Instance.jackpot_rematch = UltimateController.Instance.bet / 10;

        Debug.Log("roomId: " + roomId);
        Debug.Log("score: " + scoreChallenge);
        Debug.Log("bet: " + UltimateController.Instance.bet);
        Debug.Log("gameType: " + UltimateController.Instance.gameType);
        Debug.Log("playerId: " + MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].playerId);
    }

    /// <summary>
    /// Reverses the swap made by SocialFriendChallenge, closes the room and sends a Leave request
    /// with the stored room, score, bet and friend. Countdown calls it when the wait runs out.
    /// </summary>
    public void SocialFriendChallengeCancel()
    {
        for (int i = 0; i < toBeActivatedChallenge.Length; i++)
        {
            toBeActivatedChallenge[i].SetActive(false);
        }
        for (int i = 0; i < toBeDeactivatedChallenge.Length; i++)
        {
            toBeDeactivatedChallenge[i].SetActive(true);
        }

        mainMenuController.canvas.GetComponent<Animator>().Play("CreateRoomCloseChallenge");
        mainMenuController.LobbyRequest(roomId, scoreChallenge, MonoSingleton<UltimateController>.Instance.bet, MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].playerId, "Leave");
    }

    /// <summary>
    /// Sends a Remove friend request for the friend whose panel was opened last.
    /// </summary>
    public void SocialFriendRemoveFriend()
    {
        Debug.Log(MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].playerId);
        mainMenuController.FriendRequest(MonoSingleton<UltimateController>.Instance.leaderboardFriends[challengeFriendIndex].playerId, "Remove");
    }

    public void SocialFriendMute()
    {

    }

    /// <summary>
    /// Shows the offline popup and sets the play label to WAITING. The leave button stays disabled
    /// until the popup's OK button is pressed.
    /// </summary>
    public void SocialFriendOffline()
    {
        createRoomItem.PlayButtonText.text = "WAITING";
        friendOfflinePopup.SetActive(true);
        friendOfflinePopup.GetComponent<Animator>().Play("PopUpCome");
    }

    /// <summary>
    /// Enables leaving again and resets the play label before the popup slides away.
    /// </summary>
    public void SocialFriendOfflineOkButtonPressed()
    {
        leaveButton.interactable = true;
        createRoomItem.PlayButtonText.text = "Play";
        friendOfflinePopup.GetComponent<Animator>().Play("PopUpGo");
    }

    /// <summary>
    /// Asks the main menu to update the leaderboards, then opens the friends tab. With
    /// socialFriendBool false, that call shows the tab but skips the rebuild block.
    /// </summary>
    public void SocialFriendRefresh()
    {
        mainMenuController.UpdateLeaderboards();
        socialFriendBool = false;
        SocialMenuButtonPressed(3);
    }

    /// <summary>
    /// Runs the invite wait on this component, so disabling it stops the countdown.
    /// </summary>
    public void StartCountdown(int sec)
    {
        StartCoroutine(Countdown(sec));
    }

    /// <summary>
    /// Counts down on the play label once per second; with sec 3 it shows WAITING (3), (2) and (1),
    /// then finishes after three seconds. A sec of 0 or less skips the loop and goes straight to
    /// the end steps.
    /// </summary>
    IEnumerator Countdown(int sec)
    {
        Text countdownText = createRoomItem.PlayButtonText;

        while (sec > 0)
        {
            countdownText.text = "WAITING (" + sec.ToString() + ")";

            yield return new WaitForSeconds(1f);
            sec--;

            // The cancel flag is checked only after a wait, so a cancel takes effect at the next
            // whole second.
            if (isCancelChallenge)
            {
                break;
            }
        }
        // A flagged cancel consumes the flag and sends nothing; a timeout sends the Leave request
        // through SocialFriendChallengeCancel.
        if (isCancelChallenge)
        {
            isCancelChallenge = false;
        }
        else
        {
            SocialFriendChallengeCancel();
        }
        // In both cases, the accept and reject buttons of the main menu's challenge request popup
        // are disabled.
        mainMenuController.challengeRequestPopUpRejectButton.GetComponent<Button>().interactable = false;
        mainMenuController.challengeRequestPopUpAcceptButton.GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Starts the start countdown for an accepted challenge on this component.
    /// </summary>
    public void ChallengeAccepted(int sec)
    {
        StartCoroutine(CountdownAccepted(sec));
        Debug.Log("challenge accepted");
    }

    /// <summary>
    /// Shows the versus animation and counts STARTS IN n once per second; with sec 3 it shows 3, 2
    /// and 1. The label keeps STARTS IN 1 when the loop ends, since nothing follows it.
    /// </summary>
    IEnumerator CountdownAccepted(int sec)
    {
        createRoomItem.VsAnim.gameObject.SetActive(true);

        Text countdownText = createRoomItem.PlayButtonText;
        

        while (sec > 0)
        {
            countdownText.text = "STARTS IN " + sec.ToString() + "";

            yield return new WaitForSeconds(1f);
            sec--;
        }
    }

    /// <summary>
    /// Keeps the player's own row ("me") pinned while its real place in the list is off screen.
    /// When that place scrolls into view, the row is moved into the list. type: 0 daily, 1 weekly,
    /// 2 all-time, 3 friends. The per-tab fields are first copied into the shared firstCase,
    /// bottomDocked, bottomInList, topInList and topDocked fields. Every change is then written back
    /// to both the shared field and the per-tab field, so each tab keeps its own state between calls. The child index arithmetic (ranks-2, ranks-3,
    /// ranks-4, ranks-5, ranks-1) assumes content children sit in rank order. It also assumes that
    /// child 0 of the content is the template row, so the row for rank r is child r-3 once the own
    /// row is inserted. Example: rank 10 puts "me" at sibling index 7, and rows from index 8 onward
    /// move down 105.
    /// </summary>
    public void OnDailyScroll(int type)//types: 0 day, 1 week, 2 alltime, 3 friend
    {
        // Returns without change when the UltimateController instance is null.
        if (MonoSingleton<UltimateController>.Instance == null)
        {
            return;
        }

        // These stay null and tracked stays false unless one of the tab blocks below matches.
        GameObject me = null;
        GameObject parent = null;
        GameObject parentScroll = null;
        GameObject listBase = null;
        GameObject dockHolder = null;
        int ranks = 0;
        bool tracked = false;
        GameObject tabTitle = null;



        // Each block applies only when the own row was found in that tab's list with rank below
        // 50. Otherwise tracked stays false and the whole update below is skipped.
        if (isMeThereDaily && type == 0)
        {
            me = socialDailyMe.gameObject;
            parent = socialMenuDailyContent;
            parentScroll = socialMenuDailyScroll;
            listBase = socialDailyListBase;
            dockHolder = daily;
            ranks = rankDaily;
            tracked = true;

            // tabTitle is the shared title field, set by whichever tab SocialMenuButtonPressed
            // opened last.
            tabTitle = title;

            // The tab's stored flags become the working copies used below.
            firstCase = firstCaseDay;
            bottomDocked = bottomDockedDay;
            bottomInList = bottomInListDay;
            topInList = topInListDay;
            topDocked = topDockedDay;

        }

        if (isMeThereWeekly && type == 1)
        {
            me = socialWeeklyMe.gameObject;
            parent = socialMenuWeeklyContent;
            parentScroll = socialMenuWeeklyScroll;
            listBase = socialWeeklyListBase;
            dockHolder = weekly;
            ranks = rankWeekly;
            tracked = true;

            tabTitle = title;

            firstCase = firstCaseWeek;
            bottomDocked = bottomDockedWeek;
            bottomInList = bottomInListWeek;
            topInList = topInListWeek;
            topDocked = topDockedWeek;
        }

        if (isMeThereAlltime && type == 2)
        {
            me = socialAllTimeMe.gameObject;
            parent = socialMenuAllTimeContent;
            parentScroll = socialMenuAllTimeScroll;
            listBase = socialAllTimeListBase;
            dockHolder = allTime;
            ranks = rankAlltime;
            tracked = true;

            tabTitle = title;

            firstCase = firstCaseAll;
            bottomDocked = bottomDockedAll;
            bottomInList = bottomInListAll;
            topInList = topInListAll;
            topDocked = topDockedAll;
        }

        if (isMeThereFriends && type == 3)
        {
            me = socialFriendsMe.gameObject;
            parent = socialMenuFriendsTopContent;
            parentScroll = socialMenuFriendsTopScroll;
            listBase = socialFriendListBase;
            dockHolder = friends;
            ranks = rankFriends;
            tracked = true;

            tabTitle = title;


            firstCase = firstCaseFriend;
            bottomDocked = bottomDockedFriend;
            bottomInList = bottomInListFriend;
            topInList = topInListFriend;
            topDocked = topDockedFriend;
        }

        // Tracking also needs a Facebook login, and the rank is checked against the 50 limit once
        // more.
        if (tracked && ranks < 50 && MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
        {
            // The return values of these two tests are discarded; they run for their effect on
            // firstCase. The row after the slot (ranks-2) is tested unless the content is its
            // parent's last child, and the row before it (ranks-4) unless the content is the first
            // child.
            if (parent.transform.GetSiblingIndex() != parent.transform.parent.childCount - 1)
            {
                is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 2).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type);
            }
            if (parent.transform.GetSiblingIndex() != 0)
            {
                is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 4).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type);
            }

            // First branch: the own row is docked at the bottom of the scroll view. bottomDocked =
            // true means the row is outside the list. bottomInList = true means it has been inserted
            // into the list.
            if(firstCase)
            {

                // The bottom branch hands over to the top branch once the row is in the list and
                // child ranks-5, two places above the own row, has left the viewport. Example:
                // rank 10 tests child 5.
                if (bottomInList && !bottomDocked && 
                !is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 5).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type))
                {
                    firstCase = false;
                    if (type == 0)
                    {
                        firstCaseDay = false;
                    }
                    else if(type == 1)
                    {
                        firstCaseWeek = false;
                    }
                    else if (type == 2)
                    {
                        firstCaseAll = false;
                    }
                    else if (type == 3)
                    {
                        firstCaseFriend = false;
                    }
                }
                // When the slot child ranks-3 comes into view while the row is docked at the
                // bottom, the row moves into the list at that index. Example: rank 10 gives local
                // y = base - 105*6 = base - 630.
                if (is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 3).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type) && bottomDocked)
                {
                    // initPos keeps the docked position for the trip back to the dock.
                    initPos = me.transform.position;
                    Debug.Log("11");
                    // false keeps local values, so the anchors and local position are reset next.
                    me.transform.SetParent(parent.transform, false);
                    me.transform.SetSiblingIndex(ranks - 3);
                    me.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    me.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    me.transform.localPosition = new Vector3(listBase.transform.localPosition.x, listBase.transform.localPosition.y - 105 * (ranks - 4), 0) ;
                    // Rows after the inserted one move down by one row to open its slot.
                    for (int i = (ranks - 2); i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y - 105f, child.transform.localPosition.z);
                    }
                    RectTransform rt = parent.GetComponent<RectTransform>();
                    rt = parent.GetComponent<RectTransform>();
                    // The content grows by one row, and every child then moves up 52.5, half of
                    // the added height, the same half-height rule the build uses.
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);

                    for (int i = 0; i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + 52.5f, child.transform.localPosition.z);
                    }
                    rt = parentScroll.transform.GetChild(1).GetComponent<RectTransform>();
                    // The viewport grows by one row height while the row sits in the list, and
                    // shrinks again when it docks back.
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);
                    bottomInList = true;
                    bottomDocked = false;

                    if (type == 0)
                    {
                        bottomDockedDay = false;
                        bottomInListDay = true;
                    }
                    else if (type == 1)
                    {
                        bottomDockedWeek = false;
                        bottomInListWeek = true;
                    }
                    else if (type == 2)
                    {
                        bottomDockedAll = false;
                        bottomInListAll = true;
                    }
                    else if (type == 3)
                    {
                        bottomDockedFriend = false;
                        bottomInListFriend = true;
                    }
                }

                // When the row after it (ranks-2) leaves the viewport while the own row is in the
                // list, the row returns to the bottom dock, reparented to the dock holder with
                // bottom-right anchors at initPos.
                if (!is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 2).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type) && bottomInList && !bottomDocked)
                {
                    Debug.Log("12");
                    me.transform.SetParent(dockHolder.transform, false);
                    me.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                    me.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                    me.transform.position = initPos;
                    // Once the own row has left, index ranks-3 holds the row that followed it, so
                    // the loop starts there and closes the gap.
                    for (int i = (ranks - 3); i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + 105f, child.transform.localPosition.z);
                    }
                    RectTransform rt = parent.GetComponent<RectTransform>();
                    rt = parent.GetComponent<RectTransform>();
                    // Content and viewport each lose one row height, and every child moves down
                    // 52.5, undoing the insertion steps.
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y - 105f);

                    for (int i = 0; i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y - 52.5f, child.transform.localPosition.z);
                    }
                    rt = parentScroll.transform.GetChild(1).GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y - 105f);
                    
                    bottomInList = false;
                    bottomDocked = true;

                    if (type == 0)
                    {
                        bottomDockedDay = true;
                        bottomInListDay = false;
                    }
                    else if (type == 1)
                    {
                        bottomDockedWeek = true;
                        bottomInListWeek = false;
                    }
                    else if (type == 2)
                    {
                        bottomDockedAll = true;
                        bottomInListAll = false;
                    }
                    else if (type == 3)
                    {
                        bottomDockedFriend = true;
                        bottomInListFriend = false;
                    }
                }
            }
            else
            {
                // Second branch: the row docks under the title at the top. topInList = true means
                // the row is in the list, and topDocked = true means it is docked at the top. If the
                // row below the slot is not visible, control goes back to the first branch.
                if (topInList && !topDocked && 
                !is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 1).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type)
                )
                {
                    firstCase = true;
                    if (type == 0)
                    {
                        firstCaseDay = true;
                    }
                    else if(type == 1)
                    {
                        firstCaseWeek = true;
                    }
                    else if (type == 2)
                    {
                        firstCaseAll = true;
                    }
                    else if (type == 3)
                    {
                        firstCaseFriend = true;
                    }
                }
                // When the row above the slot (ranks-4) leaves the view while the own row is in
                // the list, the row docks under the title.
                if (!is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 4).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type) && topInList)
                {
                    Debug.Log("21");
                    // The offset below the title scales 100 units by Screen.height/1080 in integer
                    // arithmetic; a 1920-pixel-high screen gives 192000/1080 = 177.
                    var newpos = tabTitle.transform.position - new Vector3(0, 100 * Screen.height / 1080, 0);
                    me.transform.SetParent(dockHolder.transform, false);
                    me.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.5f);
                    me.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.5f);
                    me.transform.position = newpos;
                    // As with the bottom dock, the rows after the vacated slot move up 105 and the
                    // content shrinks by one row.
                    for (int i = (ranks - 3); i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + 105f, child.transform.localPosition.z);
                    }

                    var rt = parent.GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y - 105f);

                    for (int i = 0; i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y - 52.5f, child.transform.localPosition.z);
                    }

                    rt = parentScroll.transform.GetChild(1).GetComponent<RectTransform>();
                    // The viewport loses the same scaled row height and moves down by it; a
                    // 1920-pixel screen gives 201600/1080 = 186.
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y - 105 * Screen.height / 1080);
                    rt.position = new Vector3(rt.position.x, rt.position.y - 105 * Screen.height / 1080, rt.position.z);

                    topInList = false;
                    topDocked = true;

                    if (type == 0)
                    {
                        topInListDay = false;
                        topDockedDay = true;
                    }
                    else if (type == 1)
                    {
                        topInListWeek = false;
                        topDockedWeek = true;
                    }
                    else if (type == 2)
                    {
                        topInListAll = false;
                        topDockedAll = true;
                    }
                    else if (type == 3)
                    {
                        topInListFriend = false;
                        topDockedFriend = true;
                    }
                }
                // When the row above the slot comes back into view while the row is docked at the
                // top, the row goes back into the list, and the viewport regains its height and
                // position by the same scaled amount.
                if (is_rectTransformsOverlap(Camera.main, parent.transform.GetChild(ranks - 4).GetComponent<RectTransform>(), parentScroll.transform.GetChild(1).GetComponent<RectTransform>(), type) && topDocked && !topInList)
                {

                    me.transform.SetParent(parent.transform, false);
                    me.transform.SetSiblingIndex(ranks - 3);
                    me.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    me.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    // Same position formula as the bottom insertion: base - 105*(ranks-4).
                    me.transform.localPosition = new Vector3(listBase.transform.localPosition.x, listBase.transform.localPosition.y - 105 * (ranks - 4), 0) ;
                    for (int i = (ranks - 2); i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y - 105f, child.transform.localPosition.z);
                    }

                    RectTransform rt = parent.GetComponent<RectTransform>();
                    rt = parent.GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);

                    for (int i = 0; i < parent.transform.childCount; i++)
                    {
                        Transform child = parent.transform.GetChild(i);
                        child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + 52.5f, child.transform.localPosition.z);
                    }

                    rt = parentScroll.transform.GetChild(1).GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105 * Screen.height / 1080);
                    rt.position = new Vector3(rt.position.x, rt.position.y + 105 * Screen.height / 1080, rt.position.z);

                    topDocked = false;
                    topInList = true;

                    if (type == 0)
                    {
                        topInListDay = true;
                        topDockedDay = false;
                    }
                    else if (type == 1)
                    {
                        topInListWeek = true;
                        topDockedWeek = false;
                    }
                    else if (type == 2)
                    {
                        topInListAll = true;
                        topDockedAll = false;
                    }
                    else if (type == 3)
                    {
                        topInListFriend = true;
                        topDockedFriend = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the own row into the list straight away for a tab whose slot is already visible while
    /// the rows are being built. The steps match the bottom insertion in OnDailyScroll, except that
    /// x is set to 0, y gets an extra 52.5, and firstCase is not changed here.
    /// </summary>
    private void LeaderboardFirstPage(int type)//types: 0 day, 1 week, 2 alltime, 3 friend
    {

        GameObject me = null;
        GameObject parent = null;
        GameObject parentScroll = null;
        GameObject listBase = null;
        GameObject dockHolder = null;
        int ranks = 0;

        // Only the tab matching type, with a tracked own row, sets these locals; the others leave
        // me null.
        if (isMeThereDaily && type == 0)
        {
            me = socialDailyMe.gameObject;
            parent = socialMenuDailyContent;
            parentScroll = socialMenuDailyScroll;
            listBase = socialDailyListBase;
            dockHolder = daily;
            ranks = rankDaily;
        }

        if (isMeThereWeekly && type == 1)
        {
            me = socialWeeklyMe.gameObject;
            parent = socialMenuWeeklyContent;
            parentScroll = socialMenuWeeklyScroll;
            listBase = socialWeeklyListBase;
            dockHolder = weekly;
            ranks = rankWeekly;
        }

        if (isMeThereAlltime && type == 2)
        {
            me = socialAllTimeMe.gameObject;
            parent = socialMenuAllTimeContent;
            parentScroll = socialMenuAllTimeScroll;
            listBase = socialAllTimeListBase;
            dockHolder = allTime;
            ranks = rankAlltime;
        }

        if (isMeThereFriends && type == 3)
        {
            me = socialFriendsMe.gameObject;
            parent = socialMenuFriendsTopContent;
            parentScroll = socialMenuFriendsTopScroll;
            listBase = socialFriendListBase;
            dockHolder = friends;
            ranks = rankFriends;
        }

        // An own row that is not tracked on this tab is not put into the list.
        if (me == null)
            return;

        // Saved so that a later bottom dock in OnDailyScroll can put the row back where it was
        // pinned.
        initPos = me.transform.position;
        me.transform.SetParent(parent.transform, false);
        me.transform.SetSiblingIndex(ranks - 3);
        me.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        me.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        // Rank 10 gives base - 630 + 52.5 = base - 577.5, before the loop below lifts every child,
        // this row included, another 52.5.
        me.transform.localPosition = new Vector3(0, listBase.transform.localPosition.y - 105 * (ranks - 4) + 52.5f, 0) ;
        // Rows after the inserted one move down by one row to open its slot.
        for (int i = (ranks - 2); i < parent.transform.childCount; i++)
        {
            Transform child = parent.transform.GetChild(i);
            child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y - 105f, child.transform.localPosition.z);
        }
        RectTransform rt = parent.GetComponent<RectTransform>();
        rt = parent.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);

        for (int i = 0; i < parent.transform.childCount; i++)
        {
            Transform child = parent.transform.GetChild(i);
            child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y + 52.5f, child.transform.localPosition.z);
        }

        rt = parentScroll.transform.GetChild(1).GetComponent<RectTransform>();
        // The viewport grows by one row height while the own row is in the list.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 105f);

        // Both the shared and the per-tab bottom flags record the row as being in the list.
        bottomInList = true;
        bottomDocked = false;

        if (type == 0)
        {
            bottomDockedDay = false;
            bottomInListDay = true;
        }
        else if (type == 1)
        {
            bottomDockedWeek = false;
            bottomInListWeek = true;
        }
        else if (type == 2)
        {
            bottomDockedAll = false;
            bottomInListAll = true;
        }
        else if (type == 3)
        {
            bottomDockedFriend = false;
            bottomInListFriend = true;
        }
    }

    /// <summary>
    /// Tests whether elem's screen rectangle touches the viewport's, shrunk by one pixel on each
    /// side; with no viewport, the full screen is used. An element wholly above sets firstCase and
    /// the type's flag to false, one wholly below sets them to true, and one wholly left or right
    /// changes nothing; all return false. The checks run in the order right, above, left, below, so
    /// the first that applies decides. Type -1, or any other unmatched type, changes only the
    /// shared firstCase.
    /// </summary>
    public bool is_rectTransformsOverlap(Camera cam, RectTransform elem, RectTransform viewport = null, int type = -1)
    {
        Vector2 viewportMinPos = Vector2.zero;
        Vector2 viewportMaxPos = Vector2.zero;

        if (viewport != null)
        {
            Vector3[] viewportCorners = new Vector3[4];
            viewport.GetWorldCorners(viewportCorners);

            // Corners 0 and 2 of GetWorldCorners are bottom-left and top-right, projected to
            // screen points with cam.
            viewportMinPos = cam.WorldToScreenPoint(viewportCorners[0]);
            viewportMaxPos = cam.WorldToScreenPoint(viewportCorners[2]);
        }
        else
        {
            viewportMinPos = new Vector2(0, 0);
            viewportMaxPos = new Vector2(Screen.width, Screen.height);
        }

        // Example: a viewport from (100, 200) to (900, 1000) is tested as (101, 201) to (899,
        // 999).
        viewportMinPos += Vector2.one;
        viewportMaxPos -= Vector2.one;

        Vector3[] elemCorners = new Vector3[4];
        elem.GetWorldCorners(elemCorners);
        // Get the 2D world positions of the min and max corners of the element in viewport space
        Vector2 elemMinPos = cam.WorldToScreenPoint(elemCorners[0]); // Viewport space => world space => world 2D space
        Vector2 elemMaxPos = cam.WorldToScreenPoint(elemCorners[2]); // Viewport space => world space => world 2D space




        if (elemMinPos.x > viewportMaxPos.x)
        {
            return false;
        }
        else if (elemMinPos.y > viewportMaxPos.y)
        {
            firstCase = false;
            if (type == 0)
            {
                firstCaseDay = false;
            }
            else if(type == 1)
            {
                firstCaseWeek = false;
            }
            else if (type == 2)
            {
                firstCaseAll = false;
            }
            else if (type == 3)
            {
                firstCaseFriend = false;
            }
            return false;
        }
        else if (elemMaxPos.x < viewportMinPos.x)
        {
            return false;
        }
        else if (elemMaxPos.y < viewportMinPos.y)
        {
            firstCase = true;
            if (type == 0)
            {
                firstCaseDay = true;
            }
            else if (type == 1)
            {
                firstCaseWeek = true;
            }
            else if (type == 2)
            {
                firstCaseAll = true;
            }
            else if (type == 3)
            {
                firstCaseFriend = true;
            }
            return false;
        }

        // Partial and full overlap both return true.
        Vector2 elemOffsetFromViewport = viewportMinPos - elemMinPos;
        Vector2 elemOffsetFromViewport2 = viewportMaxPos - elemMaxPos;

            if (elemOffsetFromViewport.x < 0 && elemOffsetFromViewport.y < 0 &&
            elemOffsetFromViewport2.x > 0 && elemOffsetFromViewport2.y > 0)
            {
                return true;//completely inside
            }
        return true;
    }


    /// <summary>
    /// Switches a pinned own row to its listed look when the player is logged in: rank, arrow and
    /// list objects shown, not-in-list objects hidden. Without a login, it keeps the rank shown,
    /// hides RankMe and sets the login prompt.
    /// </summary>
    private void ActivateMe(LeaderboardItem go)
    {
        if (go.transform.parent != null)
        {
            Debug.Log("activate me " + go.transform.parent.name);
        }

        if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn)
        {
            go.Rank.SetActive(true);
            go.Arrow.gameObject.SetActive(true);
            go.ListObjs.SetActive(true);
            go.NotInListObjs.SetActive(false);
        }
        else
        {
            go.Rank.SetActive(true);
            go.RankMe.gameObject.SetActive(false);
            go.TextExplanation.text = "You must login with facebook to enter leaderboard";
            go.TextButton.text = "LOGIN NOW";
        }
    }

    /// <summary>
    /// Logged-in players go to the create-room screen through OpenCrateRoom; others are sent to
    /// mainMenuController.SettingsMenuConnectFacebook.
    /// </summary>
    public void LeadeboardPlayButtonPressed()
    {
        if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn == true)
        {
            mainMenuController.createRoom.SetActive(true);
            mainMenuController.OpenCrateRoom(5);
        }
        else
        {
            mainMenuController.SettingsMenuConnectFacebook();
        }
    }
	
	/// <summary>
	/// Starts the Facebook invite through FBHelper and logs a Buttons/InviteFriends event labelled
	/// LeaderboardMenu.
	/// </summary>
	public void InviteFriends()
	{
        MonoSingleton<FBHelper>.Instance.InviteFriends();
		googleAnalytics.LogEvent(new EventHitBuilder()
			.SetEventCategory("Buttons")
			.SetEventAction("InviteFriends")
			.SetEventLabel("LeaderboardMenu") );
	}
}

/*
 * Drives the profile screen. It switches between six panels and fills each panel's slots from the
 * catalog lists on UltimateController.Instance, so the player can equip owned items or start
 * buying unlocked ones. Each rebuild in ProfileMenuButtonPressed wires the slot buttons to
 * ProfileMenuSelect with a slot index, an action (use or buy) and a type code. Using an item
 * writes its itemId into playerProfileClass and relabels the slots through SetActiveElement.
 * Buying first saves, then, if gold suffices, shows the confirm popup and keeps the pending item
 * in buyitemId, buytype and buyid until ProfileMenuUnlockYesPressed passes them to
 * mainMenuController.InventoryBuyItem; HandleAfterPurchase takes the same triple and turns the
 * bought slot into the equipped one. ProfileMenuSaveButtonPressed pushes the equipped frame and
 * charm sprites to both menus and stores the profile and settings through
 * mainMenuController.SaveLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSparks.Api.Messages;
using UnityEngine.SceneManagement;


/// <summary>
/// Slot lists match the catalog lists by index: slot i always shows catalog entry i, so the slot
/// order set in the Inspector must follow the catalog order.
/// </summary>
public class ProfileMenuController : MonoBehaviour
{
    /// <summary>
    /// Receives one event each time a slot tab is opened and one per completed purchase, each built
    /// from a category, an action and a label.
    /// </summary>
    public GoogleAnalyticsV4 googleAnalytics;
    /// <summary>
    /// Provides the unlock and no-money popups, the main menu frame, charm and account frame
    /// images, and the SaveLoad and InventoryBuyItem calls this class relies on.
    /// </summary>
    public MainMenuController mainMenuController;

    /// <summary>
    /// The charm and frame images in this section preview the player's choice on the profile
    /// screen. They change as soon as a frame or charm is used or bought, and
    /// ProfileMenuSaveButtonPressed reloads them from the ids in playerProfileClass.
    /// </summary>
    [Header("		Profile Menu")]
    [Space(10)]
    public Image profileMenuCharm;

    public Image profileMenuFrame;
    /// <summary>
    /// Written through Utilities.InsertGold by InsertOverviewInfo and again after every purchase,
    /// always from playerProfileClass.gold.
    /// </summary>
    public Text profileMenuBalance;

    /// <summary>
    /// Panel for tab 1 of ProfileMenuButtonPressed; unlike the other panels it is only shown, and
    /// no slots are rebuilt for it.
    /// </summary>
    [Space(10)]
    [Header("	Stats")]
    [Space(10)]
    public GameObject profilMenuStats;

    [Space(10)]
    [Header("	Frames")]
    [Space(10)]
    public GameObject profileMenuFrames;

    /// <summary>
    /// Frame slots, matched by index to allFrames, with type code 0. Slots past the catalog's count
    /// are shown locked with a disabled button. InsertOverviewInfo also puts the player's avatar
    /// into every frame slot.
    /// </summary>
    public List<ProfileMenuItem> Frames;

    [Space(10)]
    [Header("	Charms")]
    [Space(10)]

    public GameObject profileMenuCharms;
    /// <summary>
    /// Charm slots, matched by index to allCharms; type code 1 in ProfileMenuSelect and
    /// HandleAfterPurchase.
    /// </summary>
    public List<ProfileMenuItem> Charms;

    [Space(10)]
    [Header("	Cards")]
    [Space(10)]

    public GameObject profileMenuCards;
    /// <summary>
    /// Card front slots, matched to allCardFronts and rebuilt together with CardBacks when tab 5
    /// opens; type code 3.
    /// </summary>
    public List<ProfileMenuItem> CardFronts;

    /// <summary>
    /// Card back slots, matched to allCardBacks; type code 4.
    /// </summary>
    public List<ProfileMenuItem> CardBacks;

    [Space(10)]
    [Header("	Emojis")]
    [Space(10)]

    public GameObject profileMenuEmojis;
    /// <summary>
    /// Emoji pack slots, matched to allEmoticons; type code 2.
    /// </summary>
    public List<ProfileMenuItem> Emojis;

    [Space(10)]
    [Header("	Backgrounds")]
    [Space(10)]

    public GameObject profileMenuBgs;
    /// <summary>
    /// Background slots, matched to allBgs; type code 6. Their sprites load from a Backgrounds
    /// folder that sits outside Profile.
    /// </summary>
    public List<ProfileMenuItem> Bakcgrounds;


    /// <summary>
    /// Replaced by a new PreferenceSaveLoadClass on every save, so nothing assigned here in the
    /// Inspector survives the first save.
    /// </summary>
    [Space(10)]
    [Header("	Others")]
    [Space(10)]
    public PreferenceSaveLoadClass saveItem;

    /// <summary>
    /// Shared by emoji and card previews: child 1 holds the emoji images and child 2 holds the card
    /// images, and PreviewButtonPressed shows one group and hides the other.
    /// </summary>
    public GameObject PreviewPopup;

    /// <summary>
    /// Filled with sprites emoji_1 to emoji_4 of the chosen emoticon pack.
    /// </summary>
    public Image PreviewEmojiItem1, PreviewEmojiItem2, PreviewEmojiItem3, PreviewEmojiItem4;
    /// <summary>
    /// Filled with cards 1 to 4 of the chosen card front pack.
    /// </summary>
    public Image PreviewCardItem1, PreviewCardItem2, PreviewCardItem3, PreviewCardItem4;

    /// <summary>
    /// BlueButtonImage marks a slot the player owns but is not using. NoImage is set on the in-use
    /// slot, whose button image is also hidden.
    /// </summary>
    public Sprite BlueButtonImage, GreenButtonImage, NoImage;

    /// <summary>
    /// Pending purchase, set by ProfileMenuSelect when the player can afford an item and read by
    /// ProfileMenuUnlockYesPressed. Each affordable buy click overwrites these fields and nothing
    /// resets them, so a yes press acts on the last item offered.
    /// </summary>
    private string buyitemId;
    private int buytype, buyid;


    /// <summary>
    /// Writes the gold balance, then sets the avatar of every frame slot, including slots past the
    /// catalog's count. The avatar is the Facebook picture when the player is logged in, otherwise
    /// the sprite loaded from Profile/Avatars by the player's avatarId.
    /// </summary>
    public void InsertOverviewInfo()
    {
        Debug.Log("InsertOverviewInfo");
        Utilities.InsertGold(profileMenuBalance.gameObject, UltimateController.Instance.playerProfileClass.gold);


        for (int i = 0; i < Frames.Count; i++)
        {
            if (UltimateController.Instance.isFacebookLoggedIn)
            {
                Frames[i].Avatar.sprite = UltimateController.Instance.facebookProfilePicture;
            }
            else
            {
                Frames[i].Avatar.sprite = (Sprite)Resources.Load("Profile/Avatars/" + UltimateController.Instance.playerProfileClass.avatarId, typeof(Sprite));
            }


        }
    }

    /// <summary>
    /// Opens tab 1 to 6. Every case activates its own panel and deactivates the other five, so only
    /// one panel shows, and any other id changes nothing. Tabs 2 to 6 rebuild their slots on each
    /// opening, which keeps them in step with the inventory, the player's level and the equipped
    /// id. Tab ids differ from the type codes given to ProfileMenuSelect: tab 2 is frames (0), tab
    /// 3 is charms (1), tab 4 is emojis (2), tab 5 is card fronts and backs (3 and 4), and tab 6 is
    /// backgrounds (6).
    /// </summary>
    public void ProfileMenuButtonPressed(int id)
    {
        switch (id)
        {
            case 1:
                profilMenuStats.SetActive(true);
                profileMenuFrames.SetActive(false);
                profileMenuCharms.SetActive(false);
                profileMenuEmojis.SetActive(false);
                profileMenuCards.SetActive(false);
                profileMenuBgs.SetActive(false);



                // One analytics event per tab opening, labelled with the tab name.
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Profile").SetEventLabel("Overview"));

                break;

            case 2:
                profilMenuStats.SetActive(false);
                profileMenuFrames.SetActive(true);
                profileMenuCharms.SetActive(false);
                profileMenuEmojis.SetActive(false);
                profileMenuCards.SetActive(false);
                profileMenuBgs.SetActive(false);

                // i is declared outside the loop because the later cases reuse it after resetting
                // it to 0. Its value when the loop ends is also where the locking loop below
                // starts.
                int i = 0;
                // Frames must have at least as many slots as allFrames has entries, or Frames[i]
                // throws once i passes the slot count.
                for (; i < UltimateController.Instance.allFrames.Count; i++)
                {   // go over all the allFrames

                    // j is a fresh copy on each pass, and the listeners below capture it.
                    // Capturing the shared i instead would give every listener the value i holds
                    // after the loops end, for example allFrames.Count.
                    int j = i;
                    Frames[i].Image.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.allFrames[i].itemId, typeof(Sprite));
                    // Clears listeners left from earlier openings of this tab, so one click never
                    // calls ProfileMenuSelect twice or with an outdated action.
                    Frames[i].Button.onClick.RemoveAllListeners();
                    // Ownership is decided by an itemId match against the inventory, not by object
                    // identity.
                    if (ContainItem(UltimateController.Instance.inventoryClass.items, UltimateController.Instance.allFrames[i]))
                    {
                        Frames[i].Button.enabled = true;
                        Frames[i].Gold.SetActive(false);
                        Frames[i].StatusText.gameObject.SetActive(true);
                        // Owned slot: action 0 equips the frame when the slot is clicked.
                        Frames[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,0,0,Frames,UltimateController.Instance.allFrames); });

                        // Set active one is in use right now
                        if (UltimateController.Instance.playerProfileClass.frameId == UltimateController.Instance.allFrames[i].itemId)
                        {
                            // The equipped slot hides its button image, so only slots that are
                            // owned but unused show the blue button.
                            Frames[i].StatusText.text = "IN USE";
                            Frames[i].ButtonImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            Frames[i].StatusText.text = "USE";
                            Frames[i].ButtonImage.gameObject.SetActive(true);
                            Frames[i].ButtonImage.sprite = BlueButtonImage;
                        }
                    }
                    else
                    {
                        // Unowned item: the slot locks only when levelUnlock is strictly above the
                        // player's level, so an item with levelUnlock 5 can be bought at level 5.
                        // Locked slots still show their price, but their button is disabled.
                        if (UltimateController.Instance.allFrames[i].levelUnlock > UltimateController.Instance.playerProfileClass.level)
                        {
                            Frames[i].Button.enabled = false;
                            Frames[i].Gold.SetActive(true);
                            Utilities.InsertGold(Frames[i].GoldText.gameObject, UltimateController.Instance.allFrames[i].price);
                            Frames[i].LevelLock.SetActive(true);
                            Frames[i].LevelUnlockText.text = "Unlocks at Level " + UltimateController.Instance.allFrames[i].levelUnlock.ToString();
                        }
                        else
                        {
                            Frames[i].Button.enabled = true;
                            // Unlocked but not owned: action 1 starts the buy flow in
                            // ProfileMenuSelect.
                            Frames[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,1,0,Frames,UltimateController.Instance.allFrames); });
                            Frames[i].LevelLock.SetActive(false);
                            Frames[i].Gold.SetActive(true);
                            Utilities.InsertGold(Frames[i].GoldText.gameObject, UltimateController.Instance.allFrames[i].price);
                        }

                    }

                }

                // Picks up where the catalog ends: with 10 slots and 7 frames, slots 7 to 9 get a
                // disabled button and the Lock overlay.
                for (; i < Frames.Count; i++)
                {
                    Frames[i].Button.enabled = false;
                    Frames[i].Lock.SetActive(true);
                }
                // Logged after the slots are built, labelled Frames.
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Profile").SetEventLabel("Frames"));
                break;

            case 3:
                profilMenuStats.SetActive(false);
                profileMenuFrames.SetActive(false);
                profileMenuCharms.SetActive(true);
                profileMenuEmojis.SetActive(false);
                profileMenuCards.SetActive(false);
                profileMenuBgs.SetActive(false);

                // Charms follow the frames pattern with type code 1, and the in-use check compares
                // against charmId.
                i = 0;
                for (; i < UltimateController.Instance.allCharms.Count; i++)
                {

                    int j = i;
                    Charms[i].Image.sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.allCharms[i].itemId, typeof(Sprite));
                    Charms[i].Button.onClick.RemoveAllListeners();
                    if (ContainItem(UltimateController.Instance.inventoryClass.items, UltimateController.Instance.allCharms[i]))
                    {
                        Charms[i].Button.enabled = true;
                        Charms[i].Gold.SetActive(false);
                        Charms[i].StatusText.gameObject.SetActive(true);
                        Charms[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,0,1,Charms,UltimateController.Instance.allCharms); });

                        // Set active one is in use right now
                        if (UltimateController.Instance.playerProfileClass.charmId == UltimateController.Instance.allCharms[i].itemId)
                        {
                            Charms[i].StatusText.text = "IN USE";
                            Charms[i].ButtonImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            Charms[i].StatusText.text = "USE";
                            Charms[i].ButtonImage.gameObject.SetActive(true);
                            Charms[i].ButtonImage.sprite = BlueButtonImage;
                        }
                    }
                    else
                    {
                        // Same strict level rule as frames: the slot locks only when levelUnlock
                        // is greater than the player's level.
                        if (UltimateController.Instance.allCharms[i].levelUnlock > UltimateController.Instance.playerProfileClass.level)
                        {
                            Charms[i].Button.enabled = false;
                            Charms[i].Gold.SetActive(true);
                            Utilities.InsertGold(Charms[i].GoldText.gameObject, UltimateController.Instance.allCharms[i].price);
                            Charms[i].LevelLock.SetActive(true);
                            Charms[i].LevelUnlockText.text = "Unlocks at Level " + UltimateController.Instance.allCharms[i].levelUnlock.ToString();
                        }
                        else
                        {
                            Charms[i].Button.enabled = true;
                            Charms[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,1,1,Charms,UltimateController.Instance.allCharms); });
                            Charms[i].LevelLock.SetActive(false);
                            Charms[i].Gold.SetActive(true);
                            Utilities.InsertGold(Charms[i].GoldText.gameObject, UltimateController.Instance.allCharms[i].price);
                        }
                    }

                }

                // Charm slots past allCharms.Count are locked and their buttons disabled.
                for (; i < Charms.Count; i++)
                {
                    Charms[i].Button.enabled = false;
                    Charms[i].Lock.SetActive(true);
                }
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Profile").SetEventLabel("Charms"));


                break;

            case 4:
                profilMenuStats.SetActive(false);
                profileMenuFrames.SetActive(false);
                profileMenuCharms.SetActive(false);
                profileMenuEmojis.SetActive(true);
                profileMenuCards.SetActive(false);
                profileMenuBgs.SetActive(false);

                // Emoji packs use type code 2, and the in-use check compares against
                // emoticonPackId.
                i = 0;

                for (; i < UltimateController.Instance.allEmoticons.Count; i++)
                {

                    int j = i;
                    Emojis[i].Image.sprite = (Sprite)Resources.Load("Profile/Emojis/" + UltimateController.Instance.allEmoticons[i].itemId, typeof(Sprite));
                    Emojis[i].Button.onClick.RemoveAllListeners();
                    if (ContainItem(UltimateController.Instance.inventoryClass.items, UltimateController.Instance.allEmoticons[i]))
                    {
                        Emojis[i].Button.enabled = true;
                        Emojis[i].Gold.SetActive(false);
                        Emojis[i].StatusText.gameObject.SetActive(true);
                        Emojis[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,0,2,Emojis,UltimateController.Instance.allEmoticons); });

                        // Set active one is in use right now
                        if (UltimateController.Instance.playerProfileClass.emoticonPackId == UltimateController.Instance.allEmoticons[i].itemId)
                        {
                            Emojis[i].StatusText.text = "IN USE";
                            Emojis[i].ButtonImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            Emojis[i].StatusText.text = "USE";
                            Emojis[i].ButtonImage.gameObject.SetActive(true);
                            Emojis[i].ButtonImage.sprite = BlueButtonImage;
                        }
                    }
                    else
                    {
                        if (UltimateController.Instance.allEmoticons[i].levelUnlock > UltimateController.Instance.playerProfileClass.level)
                        {
                            Emojis[i].Button.enabled = false;
                            Emojis[i].Gold.SetActive(true);
                            Utilities.InsertGold(Emojis[i].GoldText.gameObject, UltimateController.Instance.allEmoticons[i].price);
                            Emojis[i].LevelLock.SetActive(true);
                            Emojis[i].LevelUnlockText.text = "Unlocks at Level " + UltimateController.Instance.allEmoticons[i].levelUnlock.ToString();
                        }
                        else
                        {
                            Emojis[i].Button.enabled = true;
                            Emojis[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,1,2,Emojis,UltimateController.Instance.allEmoticons); });
                            Emojis[i].LevelLock.SetActive(false);
                            Emojis[i].Gold.SetActive(true);
                            Utilities.InsertGold(Emojis[i].GoldText.gameObject, UltimateController.Instance.allEmoticons[i].price);
                        }
                    }
                }

                // Emoji slots past allEmoticons.Count are locked.
                for (; i < Emojis.Count; i++)
                {
                    Emojis[i].Button.enabled = false;
                    Emojis[i].Lock.SetActive(true);
                }

                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Profile").SetEventLabel("Emojis"));


                break;
            case 5:
                profilMenuStats.SetActive(false);
                profileMenuFrames.SetActive(false);
                profileMenuCharms.SetActive(false);
                profileMenuEmojis.SetActive(false);
                profileMenuCards.SetActive(true);
                profileMenuBgs.SetActive(false);

                // Card fronts and backs share one tab, so both lists are rebuilt here: fronts with
                // type code 3, backs with type code 4.
                i = 0;
                for (; i < UltimateController.Instance.allCardFronts.Count; i++)
                {
                    int j = i;
                    CardFronts[i].Image.sprite = (Sprite)Resources.Load("Profile/CardFronts/" + UltimateController.Instance.allCardFronts[i].itemId, typeof(Sprite));
                    CardFronts[i].Button.onClick.RemoveAllListeners();
                    if (ContainItem(UltimateController.Instance.inventoryClass.items, UltimateController.Instance.allCardFronts[i]))
                    {
                        CardFronts[i].Button.enabled = true;
                        CardFronts[i].Gold.SetActive(false);
                        CardFronts[i].StatusText.gameObject.SetActive(true);
                        CardFronts[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j, 0, 3, CardFronts, UltimateController.Instance.allCardFronts); });

                        // Set active one is in use right now
                        if (UltimateController.Instance.playerProfileClass.cardFrontId == UltimateController.Instance.allCardFronts[i].itemId)
                        {
                            CardFronts[i].StatusText.text = "IN USE";
                            CardFronts[i].ButtonImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            CardFronts[i].StatusText.text = "USE";
                            CardFronts[i].ButtonImage.gameObject.SetActive(true);
                            CardFronts[i].ButtonImage.sprite = BlueButtonImage;
                        }
                    }
                    else
                    {
                        if (UltimateController.Instance.allCardFronts[i].levelUnlock > UltimateController.Instance.playerProfileClass.level)
                        {
                            CardFronts[i].Button.enabled = false;
                            CardFronts[i].Gold.SetActive(true);
                            Utilities.InsertGold(CardFronts[i].GoldText.gameObject, UltimateController.Instance.allCardFronts[i].price);
                            CardFronts[i].LevelLock.SetActive(true);
                            CardFronts[i].LevelUnlockText.text = "Unlocks at Level " + UltimateController.Instance.allCardFronts[i].levelUnlock.ToString();
                        }
                        else
                        {
                            CardFronts[i].Button.enabled = true;
                            CardFronts[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,1,3,CardFronts,UltimateController.Instance.allCardFronts); });
                            CardFronts[i].LevelLock.SetActive(false);
                            CardFronts[i].Gold.SetActive(true);
                            Utilities.InsertGold(CardFronts[i].GoldText.gameObject, UltimateController.Instance.allCardFronts[i].price);
                        }
                    }
                }

                for (; i < CardFronts.Count; i++)
                {
                    CardFronts[i].Button.enabled = false;
                    CardFronts[i].Lock.SetActive(true);
                }
                // Reset for the second list, because the card front loops have already used up i.
                i = 0;
                for (; i < UltimateController.Instance.allCardBacks.Count; i++)
                {
                    int j = i;
                    CardBacks[i].Image.sprite = (Sprite)Resources.Load("Profile/CardBacks/" + UltimateController.Instance.allCardBacks[i].itemId, typeof(Sprite));
                    CardBacks[i].Button.onClick.RemoveAllListeners();
                    if (ContainItem(UltimateController.Instance.inventoryClass.items, UltimateController.Instance.allCardBacks[i]))
                    {
                        CardBacks[i].Button.enabled = true;
                        CardBacks[i].Gold.SetActive(false);
                        CardBacks[i].StatusText.gameObject.SetActive(true);
                        CardBacks[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j, 0, 4, CardBacks, UltimateController.Instance.allCardBacks); });

                        // Set active one is in use right now
                        if (UltimateController.Instance.playerProfileClass.cardBackId == UltimateController.Instance.allCardBacks[i].itemId)
                        {
                            CardBacks[i].StatusText.text = "IN USE";
                            CardBacks[i].ButtonImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            CardBacks[i].StatusText.text = "USE";
                            CardBacks[i].ButtonImage.gameObject.SetActive(true);
                            CardBacks[i].ButtonImage.sprite = BlueButtonImage;
                        }
                    }
                    else
                    {
                        if (UltimateController.Instance.allCardBacks[i].levelUnlock > UltimateController.Instance.playerProfileClass.level)
                        {
                            CardBacks[i].Button.enabled = false;
                            CardBacks[i].Gold.SetActive(true);
                            Utilities.InsertGold(CardBacks[i].GoldText.gameObject, UltimateController.Instance.allCardBacks[i].price);
                            CardBacks[i].LevelLock.SetActive(true);
                            CardBacks[i].LevelUnlockText.text = "Unlocks at Level " + UltimateController.Instance.allCardBacks[i].levelUnlock.ToString();
                        }
                        else
                        {
                            CardBacks[i].Button.enabled = true;
                            CardBacks[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,1,4,CardBacks,UltimateController.Instance.allCardBacks); });
                            CardBacks[i].LevelLock.SetActive(false);
                            CardBacks[i].Gold.SetActive(true);
                            Utilities.InsertGold(CardBacks[i].GoldText.gameObject, UltimateController.Instance.allCardBacks[i].price);
                        }
                    }
                }

                for (; i < CardBacks.Count; i++)
                {
                    CardBacks[i].Button.enabled = false;
                    CardBacks[i].Lock.SetActive(true);
                }
                // One event covers both card lists.
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Profile").SetEventLabel("Cards"));

                break;

            case 6:
                profilMenuStats.SetActive(false);
                profileMenuFrames.SetActive(false);
                profileMenuCharms.SetActive(false);
                profileMenuEmojis.SetActive(false);
                profileMenuCards.SetActive(false);
                profileMenuBgs.SetActive(true);

                // Backgrounds use type code 6; nothing in this class passes type code 5.
                i = 0;
                for (; i < UltimateController.Instance.allBgs.Count; i++)
                {

                    int j = i;
                    // Backgrounds load from the Backgrounds folder rather than a Profile
                    // subfolder, and the sprite is set through GetComponent<Image>() on the slot's
                    // Image.
                    Bakcgrounds[i].Image.GetComponent<Image>().sprite = (Sprite)Resources.Load("Backgrounds/" + UltimateController.Instance.allBgs[i].itemId, typeof(Sprite));
                    Bakcgrounds[i].Button.onClick.RemoveAllListeners();
                    if (ContainItem(UltimateController.Instance.inventoryClass.items, UltimateController.Instance.allBgs[i]))
                    {
                        Bakcgrounds[i].Button.enabled = true;
                        Bakcgrounds[i].Gold.SetActive(false);
                        Bakcgrounds[i].StatusText.gameObject.SetActive(true);
                        Bakcgrounds[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,0,6,Bakcgrounds,UltimateController.Instance.allBgs); });

                        // Set active one is in use right now
                        if (UltimateController.Instance.playerProfileClass.bgId == UltimateController.Instance.allBgs[i].itemId)
                        {
                            Bakcgrounds[i].StatusText.text = "IN USE";
                            Bakcgrounds[i].ButtonImage.gameObject.SetActive(false);
                        }
                        else
                        {
                            Bakcgrounds[i].StatusText.text = "USE";
                            Bakcgrounds[i].ButtonImage.gameObject.SetActive(true);
                            Bakcgrounds[i].ButtonImage.sprite = BlueButtonImage;
                        }
                    }
                    else
                    {
                        if (UltimateController.Instance.allBgs[i].levelUnlock > UltimateController.Instance.playerProfileClass.level)
                        {
                            Bakcgrounds[i].Button.enabled = false;
                            Bakcgrounds[i].Gold.SetActive(true);
                            Utilities.InsertGold(Bakcgrounds[i].GoldText.gameObject, UltimateController.Instance.allBgs[i].price);
                            Bakcgrounds[i].LevelLock.SetActive(true);
                            Bakcgrounds[i].LevelUnlockText.text = "Unlocks at Level " + UltimateController.Instance.allBgs[i].levelUnlock.ToString();
                        }
                        else
                        {
                            Bakcgrounds[i].Button.enabled = true;
                            Bakcgrounds[i].Button.onClick.AddListener(() => { ProfileMenuSelect(j,1,6,Bakcgrounds,UltimateController.Instance.allBgs); });
                            Bakcgrounds[i].LevelLock.SetActive(false);
                            Bakcgrounds[i].Gold.SetActive(true);
                            Utilities.InsertGold(Bakcgrounds[i].GoldText.gameObject, UltimateController.Instance.allBgs[i].price);
                        }
                    }

                }

                // Background slots past allBgs.Count are locked.
                for (; i < Bakcgrounds.Count; i++)
                {
                    Bakcgrounds[i].Button.enabled = false;
                    Bakcgrounds[i].Lock.SetActive(true);
                }

                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Buttons").SetEventAction("Profile").SetEventLabel("Backgrounds"));
                break;
            default:
                break;
        }



    }

    /// <summary>
    /// Relabels a slot list after one of its items becomes the equipped one. Slot id gets "IN USE"
    /// and its price hidden, and its button image is hidden and set to NoImage. Any other slot
    /// whose status text is showing "IN USE" drops back to "USE" with the blue button. The
    /// displayed text is therefore the only record of which slot was equipped, and slots with
    /// hidden status text are left alone. An id outside the list marks nothing new and only clears
    /// the old "IN USE" slot.
    /// </summary>
    void SetActiveElement(List<ProfileMenuItem> children, int id)
    {   // Set active one is in use right now
        for (int i = 0; i < children.Count; i++)
        {

            if (i == id)
            {
                children[i].Gold.SetActive(false);
                children[i].StatusText.gameObject.SetActive(true);
                children[i].ButtonImage.gameObject.SetActive(false);
                children[i].StatusText.text = "IN USE";
                children[i].ButtonImage.sprite = NoImage;

            }
            else
            {

                if (children[i].StatusText.gameObject.activeSelf && children[i].StatusText.text == "IN USE")
                {
                    children[i].StatusText.text = "USE";
                    children[i].ButtonImage.gameObject.SetActive(true);
                    children[i].ButtonImage.sprite = BlueButtonImage;
                }
            }
        }
    }

    /// <summary>
    /// Linear search by itemId that returns true at the first entry with the same id and false for
    /// an empty list. A null list throws at list.Count, and duplicate entries make no difference.
    /// </summary>
    public bool ContainItem(List<Item> list, Item elem)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].itemId == elem.itemId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handles a slot click. Action 0 equips catalog entry id of the given type by writing its
    /// itemId into playerProfileClass; only frames (0) and charms (1) also swap the profile screen
    /// preview. A type code with no branch changes no id but still relabels the slots. Any action
    /// other than 0 takes the buy branch. id indexes both the catalog list and children, so both
    /// must hold that index.
    /// </summary>
    public void ProfileMenuSelect(int id, int action/* 0 if use 1 if buy */,int type/* 0 frame 1 charm 2 emoji 3 cardfront 4 cardback 6 background*/,List<ProfileMenuItem> children, List<Item> items)
    {
        if (action == 0)
        {
            if (type == 0) { 

            profileMenuFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.allFrames[id].itemId, typeof(Sprite));
            UltimateController.Instance.playerProfileClass.frameId = UltimateController.Instance.allFrames[id].itemId;
            UltimateController.Instance.playerProfileClass.frameId = UltimateController.Instance.allFrames[id].itemId;

            }else if(type == 1){

                profileMenuCharm.sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.allCharms[id].itemId, typeof(Sprite));
                UltimateController.Instance.playerProfileClass.charmId = UltimateController.Instance.allCharms[id].itemId;
            }else if(type == 2)
            {
                UltimateController.Instance.playerProfileClass.emoticonPackId = UltimateController.Instance.allEmoticons[id].itemId;

            }else if(type == 4)
            {
                UltimateController.Instance.playerProfileClass.cardBackId = UltimateController.Instance.allCardBacks[id].itemId;

            }
            else if(type == 3)
            {
                UltimateController.Instance.playerProfileClass.cardFrontId = UltimateController.Instance.allCardFronts[id].itemId;

            }else if(type == 6)
            {
                UltimateController.Instance.playerProfileClass.bgId = UltimateController.Instance.allBgs[id].itemId;

            }

            // Runs after the id is written, for every type code, including one with no branch
            // above.
            SetActiveElement(children, id);
        }
        else // Buying the item
        {
            // Saves the current selections before any purchase popup shows, whether or not the
            // player can afford the item.
            ProfileMenuSaveButtonPressed();

            // Equal gold is enough: with gold 500 and price 500 the confirm popup opens.
            if (UltimateController.Instance.playerProfileClass.gold >= items[id].price)
            {
                // Shortens the price for the popup. A value of at least 1000 is divided by the
                // largest of 10^12, 10^9, 10^6 or 10^3 that it reaches and gets T, B, M or K, with
                // up to three decimals from the "##.###" format. So 2500 becomes "2.5 K", 1500000
                // becomes "1.5 M" and 12345 becomes "12.345 K".
                float n = items[id].price;

                string priceText;
                if (n >= 1000000000000)
                {
                    priceText = (n/1000000000000f).ToString("##.###") + " T";
                }
                else if (n >= 1000000000)
                {
                    priceText = (n/1000000000f).ToString("##.###") + " B";
                }
                else if (n >= 1000000)
                {
                    priceText = (n/1000000f).ToString("##.###") + " M";
                }else if(n>=1000){
                    priceText = (n/1000f).ToString("##.###") + " K";

                }
                else
                {
                    // Below 1000 the number is written whole with N0, so 750 stays "750".
                    priceText = n.ToString("N0");
                }

                // The message text is found by position, as child 2 of child 1 of the popup, so
                // reordering that popup's children breaks this lookup.
                mainMenuController.unlockItemPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Do you want to buy this item to " + priceText + " gold";
                mainMenuController.unlockItemPopUp.SetActive(true);
                mainMenuController.unlockItemPopUp.GetComponent<Animator>().Play("PopUpCome");
                // Stores the pending purchase for ProfileMenuUnlockYesPressed; nothing is bought
                // or charged here.
                buyitemId = items[id].itemId;
                buytype = type;
                buyid = id;

            }
            else
            {
                // Not enough gold: only the no-money popup appears, and the pending purchase
                // fields keep their earlier values.
                Debug.Log("not enough gold");
                mainMenuController.noMoneyPopUp.SetActive(true);
                mainMenuController.noMoneyPopUp.GetComponent<Animator>().Play("PopUpCome");
            }
        }
    }

    // PreviewButtonPressed
    public void PreviewButtonPressed(int id)
    {
        // id packs two choices into two digits: the tens digit picks the kind and the ones digit
        // picks the pack. So 13 previews emoticon pack 3 and 24 previews card front Pack4. Only a
        // tens digit of 1 or 2 loads sprites, and any other id opens the popup with whatever it
        // showed last. The single ones digit limits packs to 0 through 9.
        int tens = id / 10;
        int pack = id % 10;
        if (tens == 1)
        {
            // Each emoji pack folder must hold sprites named emoji_1 to emoji_4.
            PreviewEmojiItem1.sprite = (Sprite)Resources.Load("Profile/Emojis/emoticon_pack_" + pack + "/emoji_1", typeof(Sprite));
            PreviewEmojiItem2.sprite = (Sprite)Resources.Load("Profile/Emojis/emoticon_pack_" + pack + "/emoji_2", typeof(Sprite));
            PreviewEmojiItem3.sprite = (Sprite)Resources.Load("Profile/Emojis/emoticon_pack_" + pack + "/emoji_3", typeof(Sprite));
            PreviewEmojiItem4.sprite = (Sprite)Resources.Load("Profile/Emojis/emoticon_pack_" + pack + "/emoji_4", typeof(Sprite));
            // Shows the emoji group and hides the card group, which relies on the popup's child
            // order staying as it is.
            PreviewPopup.transform.GetChild(1).gameObject.SetActive(true);
            PreviewPopup.transform.GetChild(2).gameObject.SetActive(false);
        }
        else if (tens == 2)
        {
            // Card front packs load sprites 1 to 4 from a folder named Pack followed by the digit.
            PreviewCardItem1.sprite = (Sprite)Resources.Load("Profile/CardFronts/Pack" + pack + "/1", typeof(Sprite));
            PreviewCardItem2.sprite = (Sprite)Resources.Load("Profile/CardFronts/Pack" + pack + "/2", typeof(Sprite));
            PreviewCardItem3.sprite = (Sprite)Resources.Load("Profile/CardFronts/Pack" + pack + "/3", typeof(Sprite));
            PreviewCardItem4.sprite = (Sprite)Resources.Load("Profile/CardFronts/Pack" + pack + "/4", typeof(Sprite));
            PreviewPopup.transform.GetChild(1).gameObject.SetActive(false);
            PreviewPopup.transform.GetChild(2).gameObject.SetActive(true);
        }

        // The popup is activated and animated in for every id, matched or not.
        PreviewPopup.SetActive(true);
        PreviewPopup.GetComponent<Animator>().Play("PopUpCome");

    }

    /// <summary>
    /// Only plays the closing animation; this method does not deactivate the popup itself.
    /// </summary>
    public void PreviewBackPressed()
    {
        PreviewPopup.GetComponent<Animator>().Play("PopUpGo");
    }

    /// <summary>
    /// Leaving the profile menu goes through the same save path as the save button.
    /// </summary>
    public void ProfileMenuBackButtonPressed()
    {
        ProfileMenuSaveButtonPressed();
    }

    /// <summary>
    /// Applies the equipped frame and charm ids to the main menu, the profile screen and the
    /// account setting frame, then saves. Sprites are reloaded from the ids, so the ids in
    /// playerProfileClass are the source of truth. Emoji, card and background ids are not applied
    /// to any image here, but they are saved with the profile.
    /// </summary>
    public void ProfileMenuSaveButtonPressed()
    {
        Debug.Log("save called");
        mainMenuController.frame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.playerProfileClass.frameId, typeof(Sprite));
        mainMenuController.charm.sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.playerProfileClass.charmId, typeof(Sprite));

        profileMenuFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.playerProfileClass.frameId, typeof(Sprite));
        profileMenuCharm.sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.playerProfileClass.charmId, typeof(Sprite));

        mainMenuController.accountSettingFrame.GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.playerProfileClass.frameId, typeof(Sprite));


        // A fresh PreferenceSaveLoadClass wraps the current profile and settings objects and is
        // passed to SaveLoad with the "Save" mode and true.
        saveItem = new PreferenceSaveLoadClass();
        saveItem.profile = UltimateController.Instance.playerProfileClass;
        saveItem.settings = UltimateController.Instance.settingsClass;
        mainMenuController.SaveLoad("Save", saveItem, true);


    }

    /// <summary>
    /// Passes the pending purchase stored by ProfileMenuSelect to InventoryBuyItem. If no
    /// affordable buy click has happened yet, the fields still hold their defaults: a null item id
    /// and zeros.
    /// </summary>
    public void ProfileMenuUnlockYesPressed()
    {
        Debug.Log(buyitemId);
        Debug.Log(buytype);
        Debug.Log(buyid);
        mainMenuController.InventoryBuyItem(buyitemId, buytype, buyid);
    }

    /// <summary>
    /// Turns slot id of the given type into an owned, equipped slot after a purchase. The button is
    /// enabled and rewired to action 0, both lock overlays are hidden, and SetActiveElement marks
    /// the slot "IN USE". Then the balance text is refreshed, the item's id is written into
    /// playerProfileClass, and a purchase event labelled with the catalog itemId is logged. Types 0
    /// and 1 also update the profile screen preview. Nothing is saved here.
    /// </summary>
    public void HandleAfterPurchase(string itemId, int type, int id)
    {
        Debug.Log("Handle after purchase");
        if (type == 0)
        {
            profileMenuFrame.sprite = (Sprite)Resources.Load("Profile/Frames/" + UltimateController.Instance.allFrames[id].itemId, typeof(Sprite));
            Frames[id].Button.enabled = true;
            Frames[id].Button.onClick.RemoveAllListeners();
            // The listener captures the parameter id, which this method never changes, so no
            // per-pass copy is needed as in ProfileMenuButtonPressed.
            Frames[id].Button.onClick.AddListener(() => { ProfileMenuSelect(id, 0, 0, Frames, UltimateController.Instance.allFrames); });
            Frames[id].Lock.SetActive(false);
            Frames[id].LevelLock.SetActive(false);

            SetActiveElement(Frames, id);
            // Shows gold as it stands in the profile when this runs; no gold is deducted in this
            // method.
            Utilities.InsertGold(profileMenuBalance.gameObject, UltimateController.Instance.playerProfileClass.gold);

            // Written after the slots are relabelled, whereas ProfileMenuSelect writes the id
            // first; both orders end in the same state.
            UltimateController.Instance.playerProfileClass.frameId = UltimateController.Instance.allFrames[id].itemId;

            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Purchase").SetEventAction("Inventory").SetEventLabel(UltimateController.Instance.allFrames[id].itemId));


        }
        else if (type == 1)
        {
            profileMenuCharm.sprite = (Sprite)Resources.Load("Profile/Charms/" + UltimateController.Instance.allCharms[id].itemId, typeof(Sprite));
            Charms[id].Button.enabled = true;
            Charms[id].Button.onClick.RemoveAllListeners();
            Charms[id].Button.onClick.AddListener(() => { ProfileMenuSelect(id, 0, 1, Charms, UltimateController.Instance.allCharms); });
            Charms[id].Lock.SetActive(false);
            Charms[id].LevelLock.SetActive(false);

            SetActiveElement(Charms, id);
            Utilities.InsertGold(profileMenuBalance.gameObject, UltimateController.Instance.playerProfileClass.gold);

            UltimateController.Instance.playerProfileClass.charmId = UltimateController.Instance.allCharms[id].itemId;
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Purchase").SetEventAction("Inventory").SetEventLabel(UltimateController.Instance.allCharms[id].itemId));
        }
        else if (type == 2)
        {
            // Emoji packs, card fronts, card backs and backgrounds have no preview image on the
            // profile screen, so only the slot, the balance text and the profile id change.
            Emojis[id].Button.enabled = true;
            Emojis[id].Button.onClick.RemoveAllListeners();
            Emojis[id].Button.onClick.AddListener(() => { ProfileMenuSelect(id, 0, 2, Emojis, UltimateController.Instance.allEmoticons); });
            Emojis[id].Lock.SetActive(false);
            Emojis[id].LevelLock.SetActive(false);

            SetActiveElement(Emojis, id);
            Utilities.InsertGold(profileMenuBalance.gameObject, UltimateController.Instance.playerProfileClass.gold);

            UltimateController.Instance.playerProfileClass.emoticonPackId = UltimateController.Instance.allEmoticons[id].itemId;

            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Purchase").SetEventAction("Inventory").SetEventLabel(UltimateController.Instance.allEmoticons[id].itemId));

        }
        else if (type == 3)
        {
            CardFronts[id].Button.enabled = true;
            CardFronts[id].Button.onClick.RemoveAllListeners();
            CardFronts[id].Button.onClick.AddListener(() => { ProfileMenuSelect(id, 0, 3, CardFronts, UltimateController.Instance.allCardFronts); });
            CardFronts[id].Lock.SetActive(false);
            CardFronts[id].LevelLock.SetActive(false);

            SetActiveElement(CardFronts, id);
            Utilities.InsertGold(profileMenuBalance.gameObject, UltimateController.Instance.playerProfileClass.gold);

            UltimateController.Instance.playerProfileClass.cardFrontId = UltimateController.Instance.allCardFronts[id].itemId;
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Purchase").SetEventAction("Inventory").SetEventLabel(UltimateController.Instance.allCardFronts[id].itemId));
        }
        else if (type == 4)
        {
            CardBacks[id].Button.enabled = true;
            CardBacks[id].Button.onClick.RemoveAllListeners();
            CardBacks[id].Button.onClick.AddListener(() => { ProfileMenuSelect(id, 0, 4, CardBacks, UltimateController.Instance.allCardBacks); });
            CardBacks[id].Lock.SetActive(false);
            CardBacks[id].LevelLock.SetActive(false);

            SetActiveElement(CardBacks, id);
            Utilities.InsertGold(profileMenuBalance.gameObject, UltimateController.Instance.playerProfileClass.gold);

            UltimateController.Instance.playerProfileClass.cardBackId = UltimateController.Instance.allCardBacks[id].itemId;
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Purchase").SetEventAction("Inventory").SetEventLabel(UltimateController.Instance.allCardBacks[id].itemId));

        }
        else if (type == 6)
        {
            // Background slots follow the same steps with type code 6, and the bought background
            // becomes bgId.
            Bakcgrounds[id].Button.enabled = true;
            Bakcgrounds[id].Button.onClick.RemoveAllListeners();
            Bakcgrounds[id].Button.onClick.AddListener(() => { ProfileMenuSelect(id, 0, 6, Bakcgrounds, UltimateController.Instance.allBgs); });
            Bakcgrounds[id].Lock.SetActive(false);
            Bakcgrounds[id].LevelLock.SetActive(false);

            SetActiveElement(Bakcgrounds, id);
            Utilities.InsertGold(profileMenuBalance.gameObject, UltimateController.Instance.playerProfileClass.gold);

            UltimateController.Instance.playerProfileClass.bgId = UltimateController.Instance.allBgs[id].itemId;
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Purchase").SetEventAction("Inventory").SetEventLabel(UltimateController.Instance.allBgs[id].itemId));
        }
    }
}

/*
 * Holds serializable save data. PlayerData keeps session flags, level-up values, counters and a
 * snapshot of an offline game. NoServerSaveData is that snapshot: each card group, the game state,
 * the bet and resume timing. CardSaveInfo describes one card. The Serializable attribute lets
 * serializers that honour it write these classes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
class PlayerData {
    
    public string currentVersion = "1.0.0";
    public DateTime time;
    public DateTime bigTime;

    public string noServerDataString;

    public string LevelUpClassJson;

    public bool isFacebookLogBefore;
    public bool isDeviceLogBefore;
    public bool giftTaken;
    public bool resumeGame;
    public bool showLevelUp;

    public bool matchMaking;

    public bool isFirstSession;

    public bool isPrivacyShowed;

    public bool isFirstGame;

    public bool showRateUs;

    public bool isGameEnd;
    
    public NoServerSaveData noServerSaveData;

    public string transSaveData;

    public long levelUpBonus;

    public int levelUpNewLevel;

    public int oldLevel;

    public int sessionCount;
}

[System.Serializable]
public class NoServerSaveData
{
    public int cardArrayIndex = 21;

    public int gameState = -1;
    /// <summary>
    /// Each card group is kept twice, as a string and as a CardSaveInfo list, and nothing in this
    /// class keeps the two in step.
    /// </summary>
    public string enemyCardString;
    public string cardArrayShuffleString;
    public string myCardsString;
    public string discardsString;
    
    public List<CardSaveInfo> enemyCard;
    public List<CardSaveInfo> CardArrayShuffle;
    public List<CardSaveInfo> myCards;
    public List<CardSaveInfo> discards;
    public int cardLeftNumber = 31;

    public SinglePlayer singlePlayerClass;

    public int cardSortingOrder;

    public int bet;
    
    public float resumeTimePassed;
    public float resumeWaitSec;
    
    public PacketManager103 packet103;
}

[System.Serializable]
public class CardSaveInfo
{
    public int value;
    public int cardId;
    public int sortValue;
    public int value2;
    public string suit;

    /// <summary>
    /// Arguments come in the order value, cardId, sortValue, value2, suit, so callers must match
    /// it; the four ints would still compile if two were swapped.
    /// </summary>
    public CardSaveInfo(int _value, int _cardId, int _sortValue, int _value2, string _suit)
    {
        value = _value;
        value2 = _value2;
        sortValue = _sortValue;
        cardId = _cardId;
        suit = _suit;
    }
}

using System;

/// <summary>
/// Shape of the ScriptData returned by GIFT_REMAINING_TIME.
/// </summary>
[Serializable]
public class RemainingTimesGiftHelper
{
	public RemainingTimesGift[] remainingTimeList;
}

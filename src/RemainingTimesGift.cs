using System;

/// <summary>
/// One entry of the gift cool-down list; the scripts only store the list.
/// </summary>
[Serializable]
public class RemainingTimesGift
{
}

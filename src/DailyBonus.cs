/*
 * Holds, as serializable data, a day count and four long bonus amounts.
 */
using System;

[Serializable]
public class DailyBonus
{
    public int dayCount;
    public long dayBonus;
    public long levelBonus;
    public long likeBonus;
    public long friendBonus;
}

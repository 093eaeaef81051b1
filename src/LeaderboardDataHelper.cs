/*
 * Holds three boards, named all-time most wealth, weekly most earning and daily most earning, as
 * serializable data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LeaderboardDataHelper
{
    public List<LeaderboardData> entries_LB_ALLTIME_MOST_WEALTH;
    public List<LeaderboardData> entries_LB_WEEKLY_MOST_EARNING;
    public List<LeaderboardData> entries_LB_DAILY_MOST_EARNING;
    /// <summary>
    /// Each board has a list of entries but only a single LeaderboardData row for me and for guest.
    /// </summary>
    public LeaderboardData me_LB_ALLTIME_MOST_WEALTH;
    public LeaderboardData me_LB_WEEKLY_MOST_EARNING;
    public LeaderboardData me_LB_DAILY_MOST_EARNING;
    public LeaderboardData guest_LB_ALLTIME_MOST_WEALTH;
    public LeaderboardData guest_LB_WEEKLY_MOST_EARNING;
    public LeaderboardData guest_LB_DAILY_MOST_EARNING;
}

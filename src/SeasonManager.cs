using System;
using System.Collections.Generic;
using System.Globalization;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;

public static class DateTimeExtensions
{
    public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
    {
        int diff = dt.DayOfWeek - startOfWeek;
        if (diff < 0)
        {
            diff += 7;
        }

        return dt.AddDays(-1 * diff).Date;
    }
}


public class SeasonManager: ManagerBase<SeasonManager> 
{
    [Packet("season")]
    public class Season : BasePacket
    {
        public long battleCount;
        public int  score;
        public int  rank;
    }

    private SeasonDO m_season;

    SeasonManager()
    {
        Context.Instance().RegisterManagerReset(loadFromCtx);        

        loadFromCtx();
        ManagerBase<PacketManager>.Instance().RegisterPacketListener("season", OnSeasonUpdated);
    }

    public SeasonDO GetCurrentSeason()
    {
        return m_season;
    }
    
    public DateTime GetNextSeasonReset()
    {        
        DateTime startOfWeek = DateTime.Now.StartOfWeek(System.DayOfWeek.Monday);
        startOfWeek = startOfWeek.AddDays(7);

        return startOfWeek;
    }

    private void OnSeasonUpdated(BasePacket i_packet)
    {
        Season p = (Season) i_packet;

        bool upward = (p.rank < m_season.m_rank) || (p.rank == m_season.m_rank && p.score > m_season.m_score);
        int oldRank = m_season.m_rank;
        int oldScore = m_season.m_score;

        m_season.m_battleCount = p.battleCount;

        int diff = 0;
        while (m_season.m_rank != p.rank || m_season.m_score != p.score)
        {
            int offset = upward ? 1 : -1;
            m_season.m_score += offset;

            int maxScore = DataManager.GetMaxScoreForRank(m_season.m_rank);
            if (m_season.m_score > maxScore)
            {
                m_season.m_rank--;
                m_season.m_score = 0;
            }
            else if (m_season.m_score < 0)
            {
                m_season.m_rank++;
                m_season.m_score = DataManager.GetMaxScoreForRank(m_season.m_rank);
            }
            diff += offset;

        }
        
        updateCtx();
        
        RankRewardPanel.Instance.Show(oldRank, oldScore, diff);

#if UNITY_EDITOR
#else
        Dictionary<string, object> paramMap = new Dictionary<string, object>();
        paramMap.Add("diff", diff);
        Analytics.sendEvent("ranked.update", paramMap);
#endif
    }

    private string getCurrentSeasonId()
    {
        //// Construct seasonId using the week of year and the year
        DateTime startOfWeek = DateTime.Now.StartOfWeek(System.DayOfWeek.Monday);

        DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
        Calendar cal = dfi.Calendar;

        return cal.GetWeekOfYear(startOfWeek, dfi.CalendarWeekRule, dfi.FirstDayOfWeek) + "_" + cal.GetYear(startOfWeek);
    }

    private string getLastSeasonId()    
    {
        //// Construct the season of the week before the current week for season decay
        DateTime startOfWeek = DateTime.Now.StartOfWeek(System.DayOfWeek.Monday);
        startOfWeek = startOfWeek.AddDays(-7);

        DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
        Calendar cal = dfi.Calendar;

        return cal.GetWeekOfYear(startOfWeek, dfi.CalendarWeekRule, dfi.FirstDayOfWeek) + "_" + cal.GetYear(startOfWeek);
    }

    private void loadFromCtx()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        string seasonId = getCurrentSeasonId();
        if (user.m_ranking.m_seasonMap.ContainsKey(seasonId))
        {
            m_season = user.m_ranking.m_seasonMap[seasonId];
        }
        else
        {
            m_season = initSeason(user);
        }

    }

    private SeasonDO getLastSeason(UserDO i_user)
    {
        string seasonId = getLastSeasonId();
        if (i_user.m_ranking.m_seasonMap.ContainsKey(seasonId))
        {
            return i_user.m_ranking.m_seasonMap[seasonId];
        }
        return null;
    }

    private SeasonDO initSeason(UserDO i_user)
    {
        SeasonDO newSeason = new SeasonDO();

        // initialize to the decayed rank of last season.
        SeasonDO lastSeason = getLastSeason(i_user);
        if (lastSeason != null)
        {
            newSeason.m_rank = decayLastSeason(lastSeason);
        }
        else
        {
            newSeason.m_rank = RankDescPanel.LOWEST_RANK;
        }
        
        newSeason.m_battleCount = 0;
        newSeason.m_score = 0;

        return newSeason;
    }

    private int decayLastSeason(SeasonDO i_lastSeason)
    {
        int ret = i_lastSeason.m_rank;

        ret =  Math.Min((int)Math.Floor(1 + 2 * Math.Sqrt(ret * 7)), RankDescPanel.LOWEST_RANK);
        return ret;
    }

    private void updateCtx()
    {
        UserDO user = Context.Instance().Get<UserDO>(Context.USERDATA);
        user.m_ranking.m_seasonMap[getCurrentSeasonId()] = m_season;
        Context.Instance().Set<UserDO>(Context.USERDATA, user);
    }

}

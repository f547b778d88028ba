/*
 * Serializable holder for a player's PvP level, points, rank icon id, name and win-rate text.
 */
using UnityEngine;

[System.Serializable]
public class PlayerProfile {

    public int m_pvp_level;
    public int m_pvp_point;
    public string m_rank_icon_id;
    public string m_pvp_name;
    public string m_win_rate_string;

    public int UpPvPLevelByPvPPoint(int pvpPoint) {
        return 0;
    }
}

/*
 * Tax data for one chest level; GetPopText shows current population over the next level's
 * need_pop, or a localized max text at the last level.
 */
using System;

[Serializable]
public class TaxInfo
{
    public int chest_lvl;
    public int need_pop;
    public GameRes income;
    public GameRes dop_income;
    public int time;
    
    public TaxInfo()
    {
    }
    
    public static string GetPopText(Player player, GameData data) => 
        data.chest_levels.Count > player.cur_chest_lvl + 1
            ? player.population + "/" + data.chest_levels[player.cur_chest_lvl + 1].need_pop
            : GJL.L("CBOOK_MAXPOP");
}

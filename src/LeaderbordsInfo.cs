/*
 * Holds leaderboard reward tiers and one player's leaderboard state, and converts each to and from
 * a keyed dictionary (the table constructor and ToEncode) and a compact delimited string (ToGJCode
 * and FromGJCode). LeadreBordRew is either a place range or a score threshold: score_count equal
 * to -1 selects the range form. Its reward is resolved by id through MainGame.game_data.
 * PlayerLeaderbordsInfo keeps parallel order and order-time lists plus the ids of rewards
 * received. Its timing methods read leaderbord_info, which neither constructor sets, so it must be
 * assigned before they are called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorteNia.Utilities;

[Serializable]
public class LeadreBordRew
{
    public LeaderRew rew;
    /// <summary>
    /// -1 marks the field as unset, and a score_count of -1 makes both encoders use the start_place
    /// and end_place range.
    /// </summary>
    public int start_place=-1;
    public int end_place=-1;
    public int score_count=-1;

    public LeadreBordRew()
    {

    }

    /// <summary>
    /// A missing key keeps the -1 default, and rew stays null when "rid" is absent.
    /// </summary>
    public LeadreBordRew(Dictionary<string, object> table)
    {
        this.start_place = table.GetInt("sp",start_place);
        this.end_place = table.GetInt("ep",end_place);
        this.score_count = table.GetInt("sc", score_count);
        int rew_id = table.GetInt("rid", -1);
        if (rew_id != -1)
            this.rew = MainGame.game_data.GetLeaderRew(rew_id);
    }

    /// <summary>
    /// Accepts "start:end,id" or "score,id". For example, "1:10,5" gives places 1 to 10 with reward
    /// 5, and "500,3" gives score_count 500 with reward 3. It returns null for a comma count other
    /// than one, an unknown reward id, or more than two colon parts, while int.Parse throws on
    /// non-numeric pieces.
    /// </summary>
    public static LeadreBordRew ParceRewFromStr(string s)
    {
        LeadreBordRew rew = new LeadreBordRew();
        var subs = s.Split(","[0]);
        if (subs.Length != 2)
            return null;

        int idx = int.Parse(subs[1]);
        // Linear scan with no break, so if several entries share the id, the last one wins.
        for (int i = 0; i < MainGame.game_data.leader_rew.Count; i++)
            if (MainGame.game_data.leader_rew[i].id == idx)
                rew.rew = MainGame.game_data.leader_rew[i];
        if (rew.rew == null)
            return null;

        var arr = subs[0].Split(":"[0]);
        if (arr.Length == 1)
            rew.score_count = int.Parse(arr[0]);
        else if (arr.Length == 2)
        {
            rew.start_place = int.Parse(arr[0]);
            rew.end_place = int.Parse(arr[1]);
        }
        else
            return null;
        return rew;
    }

    private static string Replace(string str)
    {
        return str;
    }

    /// <summary>
    /// Replace returns its input unchanged, so this behaves exactly like ParceRewFromStr.
    /// </summary>
    public static LeadreBordRew FromGJCode(string s)
    {
        s = Replace(s);
        return ParceRewFromStr(s);
    }

    public virtual Dictionary<string, object> ToEncode()
    {
        var table = new Dictionary<string, object>();

        // Only one form is written, matching the range-or-score choice that ParceRewFromStr makes.
        if (score_count == -1)
        {
            table.Add("sp", start_place);
            table.Add("ep", end_place);
        }
        else
            table.Add("sc", score_count);
        if (rew != null)
            table.Add("rid", rew.id);
        
        return table;
    }

    public virtual string ToGJCode()
    {
        StringBuilder code = new StringBuilder();
        if (score_count == -1)
        {
            code.Append(start_place.ToString());
            code.Append(":");
            code.Append(end_place.ToString());
        }
        else
            code.Append(score_count.ToString());

        code.Append(",");
        // rew must be set before calling, because its id is read without a null check.
        code.Append(rew.id.ToString());
        return code.ToString();
    }
}

[Serializable]
public class PlayerLeaderbordsInfo
{
    public int leader_id;

    public LeaderBoardInfo leaderbord_info;


    /// <summary>
    /// Parallel lists: index i in cur_orders and cur_order_time describes the same order.
    /// </summary>
    public List<int> cur_orders;
    public List<int> cur_order_time;
	
	public List<int> revard_you_get;

    public int global_refresh_time;

    public string nick_name;
    public int score;
    public int position;

    public bool is_curent = false;

    public PlayerLeaderbordsInfo()
    {
        cur_orders = new System.Collections.Generic.List<int>();
        cur_order_time = new System.Collections.Generic.List<int>();
		revard_you_get = new System.Collections.Generic.List<int>();
    }

    public PlayerLeaderbordsInfo(Dictionary<string, object> table)
    {
        cur_orders = new System.Collections.Generic.List<int>();
        cur_order_time = new System.Collections.Generic.List<int>();
		revard_you_get = new System.Collections.Generic.List<int>();

        leader_id = table.GetInt("id");
        foreach (int i in table.GetArray("ors"))
            cur_orders.Add(i);

        foreach (int i in table.GetArray("ot"))
            cur_order_time.Add(i);
        
        global_refresh_time = table.GetInt("grt", global_refresh_time);
        nick_name = table.GetString("nn");
        this.score = table.GetInt("sc", score);
        // is_curent is true only when "ic" equals 1, and ToEncode writes "ic" only when the flag
        // is true.
        this.is_curent = table.GetInt("ic") == 1;

        foreach (int i in table.GetArray("ryg"))
            revard_you_get.Add(i);
    }

    public virtual bool IsAbleToFreeRefresh()
    {
        // free_refresh_period is multiplied by 3600, so with timestamps in seconds it counts
        // hours. For example, a period of 24 allows a free refresh once more than 86400 seconds
        // have passed since global_refresh_time.
        return GJCommon.current_timestamp - global_refresh_time > leaderbord_info.free_refresh_period * 60 * 60;
    }

    public virtual int GetLeftTimeForOrder(int i)
    {
        // Seconds left for order i, which goes negative after expiry. For example, with a period
        // of 2 and an order stamped 1000 seconds ago: 7200 - 1000 = 6200.
        return leaderbord_info.free_refresh_period * 60 * 60 - (GJCommon.current_timestamp - cur_order_time[i]);
    }

    public virtual Dictionary<string, object> ToEncode()
    {
        var table = new Dictionary<string, object>();

        table.Add("id", leader_id);

        // Zero values and empty lists are left out, so the table constructor falls back to its
        // defaults for them.
        if (global_refresh_time != 0)
            table.Add("grt", global_refresh_time);
        
        table.Add("nn", nick_name);

        if (score != 0)
            table.Add("sc", score);

        if (cur_orders.Count > 0)
            table.Add("ors", cur_orders);
        if (cur_order_time.Count > 0)
            table.Add("ot", cur_order_time);
        if (revard_you_get.Count > 0)
            table.Add("ryg", revard_you_get);
        if(is_curent)
            table.Add("ic", 1);
        
        return table;
    }

    /// <summary>
    /// Joins fields with "|" in this order: id, orders, order times, refresh time, nickname, score,
    /// current flag, received rewards. List items are joined with "^". For example, id 3 with
    /// orders [7,8] and times [100,200] begins "3|7^8|100^200|".
    /// </summary>
    public virtual string ToGJCode()
    {
        StringBuilder table = new StringBuilder();

        table.Append(leader_id.ToString());
        table.Append("|");
        
        for (int i = 0; i < cur_orders.Count; i++)
        {
            if (i != 0)
                table.Append("^");
            
            table.Append(cur_orders[i].ToString());
        }
        table.Append("|");

        for (int i = 0; i < cur_order_time.Count; i++)
        {
            if (i != 0)
                table.Append("^");
            
            table.Append(cur_order_time[i].ToString());
        }
        table.Append("|");

        table.Append(global_refresh_time.ToString());
        table.Append("|");

        // FromGJCode splits on every "|", so the nickname must not contain that character.
        table.Append(nick_name);
        table.Append("|");

        table.Append(score.ToString());
        table.Append("|");
        
        table.Append(!is_curent ? "0" : "1");
        table.Append("|");
        for (int i = 0; i < revard_you_get.Count; i++)
        {
            if (i != 0)
                table.Append("^");
            
            table.Append(revard_you_get[i].ToString());
        }
        return table.ToString();
    }

    /// <summary>
    /// Appends to the existing lists rather than clearing them. Order times are read by the same
    /// index as orders, so the time segment needs at least as many entries as the order segment.
    /// </summary>
    public virtual void FromGJCode(string s)
    {
        var subs = s.Split("|"[0]);
        leader_id = int.Parse(subs[0]);

        string[] on=subs[1].Split("^"[0]);
        string[] ot=subs[2].Split("^"[0]);

        for(int i=0;i<on.Length;i++)
        {
            // An empty segment splits to one empty string, which is skipped so that no orders are
            // added.
            if(on[i]==string.Empty)continue;
            cur_orders.Add(int.Parse(on[i]));
            cur_order_time.Add(int.Parse(ot[i]));
        }
        
        global_refresh_time = int.Parse(subs[3]);
        this.nick_name = subs[4];
        this.score = int.Parse(subs[5]);
        this.is_curent = subs[6] == "1";

        // The reward segment is optional, so strings with only seven fields still parse.
        if(subs.Length>7)
        {
            string[] ryg=subs[7].Split("^"[0]);
            for(int i=0;i<ryg.Length;i++)
            {
                if(ryg[i]==string.Empty)continue;
                revard_you_get.Add(int.Parse(ryg[i]));
            }
        }
    }

    public virtual string ToServerJSon()
    {
        // Always returns an empty string.
        return string.Empty;
    }
}

using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using NorteNia.Utilities;

[Serializable]
public class LeaderBoardInfo
{
  [NonSerialized]
  static public string T_ITEM = "item";

  public int id;

  public string type;
  public int targe_id;
  public int min_version;
  public bool server_up_to_date;
  public bool show_ofline;

  public Dictionary<string, string> locale_strings;

  public List<LeadreBordRew> rewards;
  public List<int> orders;
  public List<int> pay_groups;
  /// <summary>
  /// Both dates are compared against GJCommon.current_timestamp in IsLive, IsFinished and
  /// GetSecondsLeft, so they must use the same units as that timestamp; they stay 0 when no source
  /// supplies them.
  /// </summary>
  public int start_date, end_date;
  public List<LeaderBoardScore> top100;
  public List<LeaderBoardScore> local_score;
  public int refresh_price;
  public int free_refresh_period;

  private bool he;

  /// <summary>
  /// A stored price of 0 means "use the shared default", so Leaderboards.REFRESH_ORDERS_CRI_PRICE
  /// is returned; any other value, such as the constructor default of 5, is returned as is.
  /// </summary>
  public virtual int GetRefreshPrice()
  {
    return refresh_price == 0 ? Leaderboards.REFRESH_ORDERS_CRI_PRICE : refresh_price;
  }

  /// <summary>
  /// Both bounds are strict: with start 100 and end 200, timestamps 100 and 200 are not live.
  /// Inside the window, either connectivity flag or show_ofline is enough.
  /// </summary>
  public virtual bool IsLive()
  {
    var s_time = GJCommon.current_timestamp;
    var limits_ok = (end_date > s_time) && (s_time > start_date);
    return limits_ok && (RefFactory.internet_connevtion_ok || GJPing.internet_available || show_ofline);
  }

  /// <summary>
  /// Finished starts exactly at end_date and ignores start date and connectivity, so before
  /// start_date a board is neither live nor finished.
  /// </summary>
  public virtual bool IsFinished()
  {
    var s_time = GJCommon.current_timestamp;
    return (end_date <= s_time);
  }

  /// <summary>
  /// An empty pay_groups list makes every payment flag fail this check.
  /// </summary>
  public virtual bool PayGroupIsOk()
  {
    return pay_groups.Contains(PaymentFlag.GetCurentFlag());
  }

  /// <summary>
  /// Sets sentinel ids of -1, empty collections, a refresh price of 5 and a free refresh period of
  /// 10, which the parsers later overwrite or append to.
  /// </summary>
  public LeaderBoardInfo()
  {
    if (he)
      return;
    id = -1;
    type = string.Empty;
    targe_id = -1;
    locale_strings = new Dictionary<string, string>();
    rewards = new List<LeadreBordRew>();
    orders = new List<int>();
    pay_groups = new List<int>();
    top100 = new List<LeaderBoardScore>();
    local_score = new List<LeaderBoardScore>();
    refresh_price = 5;
    free_refresh_period = 10;
    he = true;
  }

  public LeaderBoardInfo(Dictionary<string, object> table)
  {
    if (!he)
    {
      id = -1;
      type = string.Empty;
      targe_id = -1;
      locale_strings = new Dictionary<string, string>();
      rewards = new List<LeadreBordRew>();
      orders = new List<int>();
      pay_groups = new List<int>();
      top100 = new List<LeaderBoardScore>();
      local_score = new List<LeaderBoardScore>();
      refresh_price = 5;
      free_refresh_period = 10;
      he = true;
    }

    // Each scalar read passes the current value as its fallback, so a key missing from the table
    // keeps the default set above.
    id = table.GetInt("id", id);

    type = table.GetString("t", type);
    targe_id = table.GetInt("tid", targe_id);
    refresh_price = table.GetInt("rp", refresh_price);
    free_refresh_period = table.GetInt("frp", free_refresh_period);

    start_date = table.GetInt("sd", start_date);
    end_date = table.GetInt("ed", end_date);

    // Only a stored value of exactly 1 enables offline display, which matches ToEncode writing
    // "so" only when the flag is true.
    show_ofline = table.GetInt("so") == 1;

    // Convert.ToInt32 accepts any convertible numeric element the decoder produced, such as long
    // or double. Entries are appended, not replacing existing ones.
    if (table.ContainsKey("ors"))
      foreach (object e in table.GetArray("ors"))
        orders.Add(Convert.ToInt32(e));

    if (table.ContainsKey("pgs"))
      foreach (object e in table.GetArray("pgs"))
        pay_groups.Add(Convert.ToInt32(e));

    // Each "rws" element is cast to a nested dictionary by the foreach, so any other element type
    // throws.
    if (table.ContainsKey("rws"))
      foreach (Dictionary<string, object> node in table.GetArray("rws"))
        rewards.Add(new LeadreBordRew(node));
  }

  /// <summary>
  /// Reads the pipe-separated text that ToGJCode writes. Fields 0 to 6 are required. Index 7 and 8
  /// are read only when at least nine fields exist, index 9 holds pay groups and index 10 the
  /// offline flag. For example, "3|item|7|100|200|1^2|...|5|10" gives orders [1,2], price 5 and
  /// period 10. Lists are appended to, so parsing twice into one instance accumulates entries.
  /// </summary>
  public virtual void FromGJCode(string s)
  {
    var param = s.Split("|"[0]);

    id = int.Parse(param[0]);
    type = param[1];
    targe_id = int.Parse(param[2]);

    start_date = int.Parse(param[3]);
    end_date = int.Parse(param[4]);

    var params_ors = param[5].Split("^"[0]);
    for (var i = 0; i < params_ors.Length; i++)
    {
      // Skipping empty pieces lets an empty orders field add nothing instead of failing in
      // int.Parse.
      if (params_ors[i] == string.Empty)
        continue;
      orders.Add(int.Parse(params_ors[i]));
    }

    var params_rews = param[6].Split("^"[0]);
    for (var i = 0; i < params_rews.Length; i++)
    {
      var r = LeadreBordRew.FromGJCode(params_rews[i]);
      if (r != null)
        rewards.Add(r);
    }

    if (param.Length > 8)
    {
      refresh_price = int.Parse(param[7]);
      free_refresh_period = int.Parse(param[8]);
    }

    if (param.Length > 9)
    {
      // Pay groups are separated by '@', not the '^' used for orders and rewards.
      var pgs = param[9].Split("@"[0]);

      for(int i = 0; i < pgs.Length; i ++)
      {
        if (pgs[i] == string.Empty)
          continue;
        pay_groups.Add(int.Parse(pgs[i]));
      }
    }

    if (param.Length > 10)
    {
      show_ofline = (param[10] == "1");
    }
  }

  /// <summary>
  /// Keys match those the table constructor reads. "rws" is omitted when there are no rewards, and
  /// the orders and pay_groups lists are stored by reference.
  /// </summary>
  public virtual Dictionary<string, object> ToEncode()
  {
    var res = new Dictionary<string, object>();
    res.Add("id", id);
    res.Add("t", type);
    res.Add("tid", targe_id);
    res.Add("sd", start_date);
    res.Add("ed", end_date);

    res.Add("rp", refresh_price);
    res.Add("frp", free_refresh_period);

    if(show_ofline)
      res.Add("so", 1);


    res.Add("ors", orders);

    if (rewards.Count > 0)
    {
      var list = new List<object>();
      foreach (LeadreBordRew r in rewards)
        list.Add(r.ToEncode());
      res.Add("rws", list);
    }

    res.Add("pgs", pay_groups);

    return res;
  }

  /// <summary>
  /// Always writes all eleven fields in parse order. With id 3, orders [1,2], no rewards, pay
  /// groups [4,6] and offline off, the tail reads "1^2||5|10|4@6|0". Reward codes must avoid '|'
  /// and '^' or the fields will not split back correctly.
  /// </summary>
  public virtual string ToGJCode()
  {
    var sb = new StringBuilder();
    sb.Append(id.ToString());
    sb.Append("|");
    sb.Append(type);
    sb.Append("|");
    sb.Append(targe_id.ToString());
    sb.Append("|");
    sb.Append(start_date.ToString());
    sb.Append("|");
    sb.Append(end_date.ToString());
    sb.Append("|");

    for (var i = 0; i < orders.Count; i++)
    {
      if (i != 0)
        sb.Append("^");
      sb.Append(orders[i].ToString());
    }

    sb.Append("|");

    for (var i = 0; i < rewards.Count; i++)
    {
      if (i != 0)
        sb.Append("^");

      sb.Append(rewards[i].ToGJCode());
    }

    sb.Append("|");
    sb.Append(refresh_price.ToString());
    sb.Append("|");
    sb.Append(free_refresh_period.ToString());
    sb.Append("|");

    for(int i = 0; i < pay_groups.Count; i ++)
    {
      if (i != 0)
        sb.Append("@");
      sb.Append(pay_groups[i] + string.Empty);
    }

    sb.Append("|");
    sb.Append(show_ofline ? "1" : "0");

    return sb.ToString();
  }

  public virtual string ToServerJSon()
  {
    return string.Empty;
  }

  /// <summary>
  /// Clamps to zero after the end, e.g. end 200 and timestamp 250 gives 0.
  /// </summary>
  public virtual int GetSecondsLeft()
  {
    var t = end_date - GJCommon.current_timestamp;
    return t < 0 ? 0 : t;
  }
}

[Serializable]
public class LeaderBoardScore
{
  public string name;
  public int position;
  public int score;
  /// <summary>
  /// Compared with the player's unique_id in IsMe.
  /// </summary>
  public string id;
  public string country;

  public LeaderBoardScore()
  {
    country = "no country";
  }

  [NonSerialized]
  static public string[] f_list = new[]
  {
    "AE", "AL", "AM", "AR","AU","AZ",
    "BA", "BG", "BR", "BS", "BY",
    "CA", "CI", "CL", "CN", "CO", "CR", "CY",
    "DE", "DO",
    "EE", "ES",
    "FI", "FR",
    "GB", "GR", "GT",
    "HK", "HR", "HU",
    "IE", "IL", "IN", "IS",
    "JM",
    "KW", "KZ",
    "LB", "LK", "LU", "LV",
    "MA", "MT", "MU", "MX",
    "NG",
    "PA", "PG", "PR", "PT",
    "QA",
    "RO", "RS", "RU",
    "SA", "SI", "SK", "SV",
    "TH", "TJ", "TR", "TT", "TW",
    "UA", "US", "UY",
    "VN"
  };

  /// <summary>
  /// Linear search with exact, case-sensitive string equality; null or unlisted codes return false.
  /// </summary>
  static public bool HasFlag(string flag)
  {
    for (var i = 0; i < f_list.Length; i ++)
      if (flag == f_list[i])
        return true;
    return false;
  }

  /// <summary>
  /// A matching id still returns false unless the player has a leaderboard object with a current
  /// board set.
  /// </summary>
  public virtual bool IsMe()
  {
    if (MainGame.player.leaderbords != null && MainGame.player.leaderbords.cur_leaderbord != null)
    {
      return id == MainGame.player.unique_id;
    }
    return false;
  }
}

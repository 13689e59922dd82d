/*
 * Wraps a list of FBRequest and converts it to and from two forms. ToEncode and ToDecode use a
 * list of dictionaries. ToGJCode and FromGJCode use text in which '|' separates requests and '~'
 * separates fields.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using System.Text;

using UnityEngine;

[Serializable]
public class FBRequestsList
{
	public List<FBRequest> list;

	public FBRequestsList()
	{
		list = new List<FBRequest>();
	
	}

	/// <summary>
	/// Appends to the existing entries without clearing them; a null argument adds nothing.
	/// </summary>
	public void ToDecode(ArrayList list)
	{
		if(list != null)
		foreach(Dictionary<String, object> dict in list) 
		{
			this.list.Add(new FBRequest(  dict ));
		}
	}

	public List<object> ToEncode()
	{
		List<object> res = new List<object>();
		
		foreach(FBRequest co in list.ToArray())
			res.Add(co.ToEncode());		
		
		return res;
	}

	public bool NeedSave()
	{
		return (list.Count > 0);
	}

	
	/// <summary>
	/// Fields are written as data, date, request_id, receiver_id, sender_id, req_time, the order
	/// FromGJCode reads them. Two requests come out as "d~1~r~v~s~0|d2~2~r2~v2~s2~0".
	/// </summary>
	public String ToGJCode()
	{
		Debug.Log("Save Request " + list.Count);

		StringBuilder sb = new StringBuilder();
		int i = -1;

		foreach(var r in list.ToArray())
		{
			i++;

			if(i > 0) 
				sb.Append("|");

			sb.Append(r.data);
			sb.Append("~");
			sb.Append(r.date+"");
			sb.Append("~");
			sb.Append(r.request_id);
			sb.Append("~");
			sb.Append(r.receiver_id);
			sb.Append("~");
			sb.Append(r.sender_id);
			sb.Append("~");
			sb.Append(r.req_time);

		}

		Debug.Log(sb.ToString());
		return sb.ToString();
	}

	/// <summary>
	/// A linear scan that logs each entry it compares.
	/// </summary>
	public bool HasRequestWithId(String str_id)
	{ 
		foreach(var r in list.ToArray())
		
		{
			
			Debug.Log("HasRequestWithId " + r.request_id + " = " + str_id);

			if(r.request_id == str_id)
			return true;
		}
		
		return false;
	}

	
	/// <summary>
	/// Entries with fewer than six fields are logged and skipped. int.Parse throws on a non-numeric
	/// date or req_time. An entry is dropped when its req_time is more than REQUEST_LIFETIME
	/// seconds before current_timestamp: req_time 0 against a current time of 300000 gives 300000,
	/// which exceeds 259200, so it is dropped.
	/// </summary>
	public void FromGJCode(String s)
	{
		Debug.Log("Load Request " + s);
		list.Clear();

		if(s == String.Empty)	
			return;

		
		String[] split = s.Split('|');
		
		
		foreach(String company in split)
		{
			String[] company_parameters =company.Split('~');
			
			

			FBRequest r = new FBRequest();

			if(company_parameters.Length < 6)
			{
				Debug.LogError("Error parsing FB requests list! " + s);
				continue;	
			}

			r.data = company_parameters[0];
			r.date = int.Parse(company_parameters[1]);
			r.request_id = company_parameters[2];
			r.receiver_id = company_parameters[3];
			r.sender_id = company_parameters[4];
			r.req_time = int.Parse(company_parameters[5]);

			if(GJCommon.current_timestamp - r.req_time >  FBRequest.REQUEST_LIFETIME )
				 continue;



			list.Add(r);
		}
	}


}

/*
 * Holds two lists of social ids, friends and requests, and converts them to and from two forms.
 * The first is a text form where each list is joined with '%' and a '?' separates the two lists;
 * both ToObjGJCode overloads write it and FromObjGJCode reads it. The second is a dictionary with
 * optional "f" and "r" entries, written by ToEncode and read by ToDecode. For friends a and b and
 * request c, both text writers produce "a%b?c". ToDecode appends to the existing lists rather than
 * clearing them, so decoding into a filled instance keeps the old entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

using NorteNia.Utilities;

[Serializable]
public class BuildByFriendState
{	
	public List<String> friends_id;
	public List<String> requests_id;

	public BuildByFriendState()
	{
		friends_id = new List<String>();
		requests_id = new List<String>();

	}
	
	/// <summary>
	/// Counts friends only; requests_id entries are not included.
	/// </summary>
	public virtual int count {
		get { return friends_id.Count; }
	}	

	/// <summary>
	/// Returns true when the id was appended. An id already in the list is rejected, except
	/// "maskot", which is added again each time it is passed.
	/// </summary>
	public bool AddFriend(String str)
	{
		Debug.Log("AddFriend = "+ str + " friends_id count = "  + friends_id.Count);

		if(!friends_id.Contains(str) || str == "maskot" )
		{
			friends_id.Add(str);

			Debug.Log( " friends_id count = "  + friends_id.Count);
			return true;
		} 
		else
		{
			Debug.Log( " friends_id count = "  + friends_id.Count);
			return false;
		}
	}

	public String ToObjGJCode()
	{
		String tmp = String.Empty;

		if(friends_id.Count > 0)
			Debug.Log("friends_id = " + friends_id.Count);

		foreach( String str in friends_id.ToArray() )
		{
			if(tmp != String.Empty)
				tmp += "%";

			tmp += str;
		}
		
		// The separator is written even when both lists are empty, so an empty state becomes "?"
		// rather than an empty string.
		tmp += "?";

		String tmp_req = String.Empty;
		foreach( String str in requests_id.ToArray() )
		{
			if(tmp_req != String.Empty)
				tmp_req += "%";
			
			tmp_req += str;
		}

		tmp += tmp_req;

		if(tmp.Length > 2)
			Debug.Log ("FRIED state save = " + tmp);

		return tmp;
	}

	public void ToDecode(Dictionary<String,System.Object> table)
	{
		if(table != null)
		{
			if(table.ContainsKey("f")) 
			{
				foreach( String str in table.GetArray("f") )
				{
					friends_id.Add( str );
				}		
			}
			
			if(table.ContainsKey("r")) 
			{
				foreach( String str in table.GetArray("r") )
				{
					requests_id.Add( str );
				}
			}
		}
	}

	public Dictionary<String,System.Object> ToEncode()
	{
		Dictionary<String,System.Object> res = new Dictionary<String,System.Object>();
		
		
		List<String> fData = new List<string>();
		
		foreach( String str in friends_id.ToArray() )
			fData.Add(str);		
		
		// A key is left out when its list is empty, and ToDecode skips missing keys, so an empty
		// list round-trips as absent.
		if(fData.Count > 0)
		res.Add("f", fData);

		List<String> fData_r = new List<string>();
		
		foreach( String str in requests_id.ToArray() )
			fData_r.Add(str);

		if(fData_r.Count > 0)
		res.Add("r", fData_r);

		return res;
	}

	public void ToObjGJCode(StringBuilder sb)
	{
		bool first = true;		

		if(friends_id.Count > 0)
			Debug.Log("friends_id = " + friends_id.Count);

		foreach( String str in friends_id.ToArray() )
		{
			if(!first)
				sb.Append("%");
			
			sb.Append(str);

			first = false;
		}
		
		sb.Append("?");
		
		first = true;		

		foreach( String str in requests_id.ToArray() )
		{
			if(!first)
				sb.Append("%");
			
			sb.Append(str);

			first = false;
		}


	}

	/// <summary>
	/// Clears both lists first, so this replaces the state instead of merging into it. Empty pieces
	/// are dropped, so "?" and "a%%b?" load cleanly. Returns true for an empty string or a string
	/// with no '?', and false once the request part has been read.
	/// </summary>
	public bool FromObjGJCode(String s)
	{
		if(s.Length > 2)
		Debug.Log ("FRIED state load = " + s);

		friends_id.Clear();
		requests_id.Clear();

		
		if(s == String.Empty)	
			return true;
		
		String[] split_companies =  s.Split('?');
		
		String[] company_friends =split_companies[0].Split('%');
		for(int i = 0; i < company_friends.Length; i++)
			if(company_friends[i].Length > 0)
				friends_id.Add(company_friends[i]);
		
		if(split_companies.Length < 2)
			return true;	

		String[] company_requests =split_companies[1].Split('%');
		for(int i = 0; i < company_requests.Length; i++)
			if(company_requests[i].Length > 0)
				requests_id.Add(company_requests[i]);



		if(s.Length > 2)
		Debug.Log ("FRIED state load end = " + friends_id.Count);


		return false;
	}

	/// <summary>
	/// True when either list has at least one entry.
	/// </summary>
	public bool IsNeedSave()
	{
		bool res = (friends_id.Count > 0) ;
		if(!res)	
		{
		res = (requests_id.Count > 0);
		}

		return res;
	}
}

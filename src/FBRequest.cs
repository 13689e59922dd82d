/*
 * Represents a social friend request and keeps the process-wide incoming, outgoing and accepted
 * queues in static lists. ParseRequest fills a list from fetched items and skips ids that are
 * already accepted or already queued as incoming. ProcessIncomingRequests shows queued requests
 * one at a time. Accept or Decline removes the shown request; Accept also moves it to
 * accepted_requests, saves the player and notifies the server. ParseRequestFromServer builds
 * entries from server data and then runs ProcessOutgoingRequests, which attaches each receiver as
 * a friend of the city object named by the request id.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using System.Text;

using UnityEngine;

using Facebook;
using Facebook.MiniJSON;

using NorteNia.Utilities;

[Serializable]
public class FBRequest
{
	[NonSerialized]
	private static String fb_url = String.Empty;

	[NonSerialized]
    public static FBRequestsList incoming_request =new  FBRequestsList();

	[NonSerialized]
    public static FBRequestsList outgoing_request = new  FBRequestsList();

	[NonSerialized]
    public static FBRequestsList accepted_requests = new  FBRequestsList();

	[NonSerialized]
    public static List<String>   banned_request = new  List<string>();

	/// <summary>
	/// This is 259200 seconds. FBRequestsList.FromGJCode drops loaded requests whose req_time is
	/// older than this.
	/// </summary>
	[NonSerialized]
	public static int REQUEST_LIFETIME = (3 * 24 * 60 * 60);//live for 3 days
	
	public String request_id;
	public String     receiver_id;
	public String     sender_id;

	public String data;
	public int date;
	
	public int req_time;//время эктивации запроса

		
	public FBRequest()
	{
		date = GJCommon.GetNowTimestamp();
	}

	/// <summary>
	/// Reads the same keys ToEncode writes. The date from the table replaces the current timestamp
	/// that was assigned just before.
	/// </summary>
	public FBRequest(Dictionary<String,System.Object> table)
	{
		date = GJCommon.GetNowTimestamp();

		data = table.GetString("data");
		date = table.GetInt("date");

		request_id = table.GetString("rqid");
		receiver_id = table.GetString("rvid");
		sender_id = table.GetString("sdid");

		req_time = table.GetInt("rtm");
	}

	public Dictionary<String,System.Object> ToEncode()
	{
		Dictionary<String,System.Object> res = new Dictionary<String,System.Object>();
		res.Add("data", data);
		res.Add("date", date);
		res.Add("rqid", request_id);
		res.Add("rvid", receiver_id);
		res.Add("sdid", sender_id);
		res.Add("rtm", req_time);

		return res;
	}

	/// <summary>
	/// Only stores and logs the URL; no parsing happens here.
	/// </summary>
	public static void ProcessFacebookStartURL(String url)
	{
		fb_url = url;
		
		Debug.Log("ProcessFacebookStartURL: " + url);
	}

	private static void ReallyProcessFacebookStartURL()
    {
        	
		if(fb_url == String.Empty)
		{
		Debug.Log ("FB url is empty");
		return;
		}
	
		String[] split = fb_url.Split('&');
		
		String ref_id = String.Empty;
		String type = String.Empty;
		String ids = String.Empty;
		
		for(int i = 0; i < split.Length; i++)
		{
			// Decodes the escaped '=' so that a piece such as "ref%3Dx" splits into the key "ref"
			// and the value "x".
			split[i] = split[i].Replace("%3D", "=");
			
			String[] parameter = split[i].Split('=');
			
			if(parameter.Length < 2) continue;
			
			Debug.Log ("FB Request parameter: " + parameter[0] + " = "+ parameter[1]);			
			String key = parameter[0];
			if(key == "app_request_type") 
				type = parameter[1];
			else 
				if(key == "ref")  
				ref_id = parameter[1];
			else 
				if(key == "request_ids") 
					ids = parameter[1];
		}
		
		
	}

	/// <summary>
	/// Each item must be a dictionary with "id" and "data". "to" and "from" are optional, but if
	/// either is present it must hold an "id", or the item is skipped. Ids already in
	/// accepted_requests or incoming_request are skipped, so fetching again does not queue a
	/// request twice; target_list itself is not checked.
	/// </summary>
	public static void ParseRequest(List<object> items, List<FBRequest> target_list)
	{
		foreach(var obj in items.ToArray() )
		{
			FBRequest r = new FBRequest();	
			
			// A null item becomes null here and is skipped. An item of any other non-dictionary
			// type makes the cast throw.
			Dictionary<string, object> dict = (Dictionary<string, object>) obj;
			if(dict == null) continue;
			
			if (!dict.ContainsKey("id")) 
				continue;
			
			

			r.request_id = (String)dict["id"];

			Debug.Log("accepted_requests " + accepted_requests.list.Count);

			if(FBRequest.accepted_requests.HasRequestWithId( r.request_id ))
			continue;	

			if(FBRequest.incoming_request.HasRequestWithId( r.request_id ))
			continue;	
			
			
			if (!dict.ContainsKey("data"))
			continue;
			
			
			r.data = (String)dict["data"];
			
			
			Dictionary<string, object> to_d = null;
			
			

			if (dict.ContainsKey("to")) 
			{
				to_d = (Dictionary<string, object>)dict["to"];
				
				if (!to_d.ContainsKey("id")) 
					continue;
				
				r.receiver_id = (String)to_d["id"];
			}
			
			if (dict.ContainsKey("from")) 
			{
				to_d = (Dictionary<string, object>)dict["from"];
				
				if (!to_d.ContainsKey("id")) 
					continue;
				
				r.sender_id = (String)to_d["id"];
			}


			target_list.Add(r);

			Debug.Log("Added request: " + r.request_id);
		}
		
		
	}

	/// <summary>
	/// Each payload entry has a request "id" and an "accepted" array. One FBRequest is created per
	/// accepted entry, sharing that id and taking the entry's "socialId" as receiver. Entries
	/// without "accepted" are skipped. ProcessOutgoingRequests then works on outgoing_request, so
	/// the new entries are handled there only when target_list is that list.
	/// </summary>
	public static void ParseRequestFromServer(ArrayList payload, List<FBRequest> target_list)
	{
		if(payload == null)
		{
			Debug.Log("payload is null");
			return;
		}

		
		foreach(Dictionary<String, object> dict in payload)
		{
		
			String id = dict.GetString("id");
			
			ArrayList q = dict.GetArray("accepted");
			
			if(q == null) continue;
			
			foreach(Dictionary<String, object> q_dict in q)
			{
				FBRequest r = new FBRequest();
				
				r.request_id = id;
				
							
				r.receiver_id = q_dict.GetString("socialId");
				
				target_list.Add(r);
				
			}
			
		}


		Debug.Log("target_list = " + target_list.Count);

		ProcessOutgoingRequests();
	}

	/// <summary>
	/// Empties outgoing_request. Every branch removes index i and deletes the request through
	/// GJSocial and RefFactory, which is why i never advances. The part of request_id before the
	/// first '_' names the city object, e.g. "12_abc" looks up "12".
	/// </summary>
	public static void ProcessOutgoingRequests()
	{
		int i = 0;
		while(i < outgoing_request.list.Count)
		{
			FBRequest r = outgoing_request.list[i];
			
			String[] split_data = r.request_id.Split( '_' );

			String c_ex_id = split_data[0];

			CityObject co = MainGame.player.GetCurrentMap().GetRequestCo(  c_ex_id );

			if(co == null)
			{
				Debug.LogWarning( "no co for request id = " + c_ex_id );

				outgoing_request.list.RemoveAt(i);

				GJSocial.DeleteFriendsRequest(r.request_id);
				RefFactory.DeletSocialRequestFB(r.request_id, r.receiver_id);

				continue;
			}

			// A receiver already used as a friend is dropped instead of being attached a second
			// time.
			if( MainGame.player.using_friends.Contains( r.receiver_id ) )
			{
				Debug.LogWarning( "friend already used social_id = " + r.receiver_id );
				
				outgoing_request.list.RemoveAt(i);
				
				GJSocial.DeleteFriendsRequest(r.request_id);
				RefFactory.DeletSocialRequestFB(r.request_id, r.receiver_id);
				
				continue;
			}

		

		
			// AddFriend returns false for a duplicate; in that case the player's using list and
			// the object's dirty flag are left unchanged.
			if(co.approved_friends.AddFriend( r.receiver_id ))
			{
				MainGame.player.AddUsingFriend(r.receiver_id);
				co.SetObjectTypeCollectionDirty();

			}
			
			
			outgoing_request.list.RemoveAt(i);
			
			GJSocial.DeleteFriendsRequest(r.request_id);
			RefFactory.DeletSocialRequestFB(r.request_id, r.receiver_id);
		}
		
		
	}

	/// <summary>
	/// Offers the next incoming request (not banned) in its confirm dialog, one at a time; the
	/// dialog calls this again when it closes.
	/// </summary>
	public static void ProcessIncomingRequests()
	{
		if (FriendsRequestConfirmDialog.me != null)
			return;
		foreach (FBRequest r in incoming_request.list.ToArray())
		{
			if (banned_request.Contains(r.request_id))
			{
				incoming_request.list.Remove(r);
				continue;
			}
			new FriendsRequestConfirmDialog(r);
			return;
		}
	}

	/// <summary>
	/// The request leaves incoming_request and joins accepted_requests before saving, so the saved
	/// state includes it. ParseRequest also skips this id on later fetches.
	/// </summary>
	public  void Accept()
	{
		FBRequest.incoming_request.list.Remove(this);

		req_time = GJCommon.current_timestamp;//тоесть стартуем отсчет с этого момента

		FBRequest.accepted_requests.list.Add(this);

		Debug.Log("accepted_requests.Count = "+ FBRequest.accepted_requests.list.Count);

		MainGame.player.SerializeAndSave(false);		
		
		RefFactory.AcceptSocialRequestFB(request_id, sender_id);

	}


	/// <summary>
	/// Unlike Accept, nothing is saved and the request is not added to accepted_requests. It is
	/// only removed locally and deleted through GJSocial.
	/// </summary>
	public  void Decline()
	{
		FBRequest.incoming_request.list.Remove(this);
		
		GJSocial.DeleteFriendsRequest(request_id);
		
		
	}
}

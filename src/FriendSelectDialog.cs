/*
 * Shows a scrollable dialog of friends, either to send a gift (sending mode, when the gift id is
 * not -1) or to collect gifts received from them. The constructor trims and prepares the shared
 * friend list, draws the scene and sets the scroll range. ShowDone then builds one cloned item per
 * eligible friend through RedrawItems and DrawItemToPos. Mouse handlers and the static Update
 * drive the GJInertia offset, which ScrollPane turns into item positions. Static me, visible,
 * fb_friends and free_gift are shared, so a second dialog cannot open while me is still set.
 */
using UnityEngine;
using System.Collections.Generic;
using static GJCommons;


[System.Serializable]
public partial class FriendSelectDialog : BigDialog
{
	/// <summary>
	/// Set by the constructor and cleared in CloseDone; while it is set, any new construction
	/// returns before doing anything.
	/// </summary>
	public  static FriendSelectDialog me;
	private SOLRADORElement           back;

	public static bool visible;

	private List<SOLRADORScene>    items   = new List<SOLRADORScene>();

	private static SOLRADORScene    item_prefab;

	public  List<Gift>          gifts_list = new List<Gift>();

	public static int ITEMS_X = 15;
	public static int ITEMS_Y = 90;
	public static int ITEMS_INTERVAL = 140;

	/// <summary>
	/// The limit that free_gift is counted against: the constructor uses MAX_GIFTS_GET minus
	/// free_gift as the number of gifts still collectable.
	/// </summary>
	public static int MAX_GIFTS_GET = 30;

	public static int free_gift;
	public static int MAX_GIFTS;

	private bool was_dragged;

	private Rect items_area;
	private Rect click_area;
	private SOLRADORScenesGroup all_items = new SOLRADORScenesGroup();


	private bool      mouse_down;
	private bool      mouse_down_items = false;

	private bool closing = false;

	private Vector2   mouse_down_pos;
	/// <summary>
	/// Scroll offset in pixels: OnMouseMove writes it directly while dragging, and Update advances
	/// it by inertia otherwise.
	/// </summary>
	GJInertia pos = new GJInertia(2);

	public static FacebookFriends fb_friends;

	public int gift_id = -1;

	public List<string> friend_to_send = new List<string>();
	public bool sending_mod = true;

	private List<Material> materials = new List<Material>();
	private Material mmat;


	public FriendSelectDialog(int g_id, FacebookFriends fr)
	{
		if (me != null)
			return;

		me       = this;
		gift_id = g_id;

		sending_mod =!(gift_id == -1);

		fb_friends  = fr;
		Debug.Log("FRIENDS Count: "+fb_friends.friends.Count);

		for(int i=0;i<fb_friends.friends.Count;i++)
		{
			Debug.Log("Name: " + fb_friends.friends[i].name);
			Debug.Log("Ingame id: " + fb_friends.friends[i].ingame_id.Length);
			Debug.Log("Ingame id: " + fb_friends.friends[i].ingame_id);
			Debug.Log("Gift id: " + fb_friends.friends[i].gift_id);
			Debug.Log("Gift count: " + fb_friends.friends[i].gift_count);
		}

		// For example, with free_gift 28 only 2 gifts remain, so in collect mode the list is cut
		// to its first 2 friends; at 30 or more the dialog closes at once.
		int del_count = MAX_GIFTS_GET - free_gift;


		if (!sending_mod 
		    && del_count <= 0)
		{
			// CloseDone runs before any scene is drawn and resets me, so a later dialog can still
			// open.
			CloseDone();
			return;
		}


	
		if (!sending_mod 
		    && fb_friends.friends.Count > del_count)
		{
			  fb_friends.friends.RemoveRange(del_count, fb_friends.friends.Count - del_count);
		}


		DrawScene("friendselection", false);
		
		back = scene.GetElementByName("back");

		if (item_prefab==null)
			item_prefab = SOLRADOREngine.GetSceneByName("gift_friend");

		click_area = new Rect(back.x, back.y + ITEMS_Y, back.width, back.height - ITEMS_Y);

		if (sending_mod)
		{
			// With no friends, marking the list ready still lets RedrawItems draw the invite entry
			// added next.
			if (fb_friends.friends.Count == 0)
				fb_friends.ready_for_gifts = true;

			AddInviteFriendScroll();
		} 

		if (sending_mod)
			scene.GetElementByName("txt_header").SetText(GJL.L("SELECT_FRIEND_HDR"));
		else
			scene.GetElementByName("txt_header").SetText(GJL.L("GET_GIFT_HDR"));

		scene.SetElementVisible("mid_text", false);

		all_items.SetClipRect(new Rect(0,0,1,1));

		OnWindowMoved();
		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));


		StartAppearAnimation();

		visible       = true;

		int c = GetShowCount();
		Debug.Log("Showing friends, cn = " + c);

		pos.SetQuant(ITEMS_INTERVAL,5);

		// GetShowCount counts the invite entry too, since its ingame_id has 4 characters. For
		// fewer than 4 rows the range is pinned to one value, so the list cannot scroll: c=1 gives
		// -(4)/2*140 = -280, and c=2 or c=3 give -140 after integer division.
		if (c < 4)
		{
			float shift = -(5-c)/2*ITEMS_INTERVAL;

			pos.SetRangeAndPos(shift, shift, shift);
		}
		else
			pos.SetRangeAndPos(-ITEMS_INTERVAL,ITEMS_INTERVAL*(c-4), 0); 
	}

	/// <summary>
	/// Replaces the playing friends with the first two test entries, each with gift_id 1, and marks
	/// the list ready for gifts.
	/// </summary>
	public static void TestFriendFill()
	{
		string[] friend_name = {
			"Test Friend A",
			"Test Friend B",
			"Test Friend C",
			"Test Friend D",
			"Test Friend E",
			"Test Friend F",
			"Test Friend G"
		};


		string[] avatar = {
			"https://avatars.example/test_friend_a.jpg",
			"https://avatars.example/test_friend_b.jpg",
			"https://avatars.example/test_friend_c.jpg",
			"https://avatars.example/test_friend_d.jpg",
			"https://avatars.example/test_friend_e.jpg",
			"https://avatars.example/test_friend_f.jpg",
			"https://avatars.example/test_friend_g.jpg"
		};


		GJSocial.fb_playing_friends.friends.Clear();

		for(int i=0;i<2;i++)
		{
			FacebookFriend f = new FacebookFriend();

			f.id       = i+string.Empty;
			f.name     = friend_name[i];
			f.pic_url  = avatar[i];

			f.ingame_id = i+"0000000000";

			f.gift_id = 1;

			Debug.Log (PlayerIncome.frieends_with_gift.friends.Count);

			GJSocial.fb_playing_friends.friends.Add(f);

			GJSocial.fb_playing_friends.ready_for_gifts = true;
		}
	}

	public static void ShowFriendSelectDialog(int g_id,object obj)
	{
		Debug.Log("ShowFriendSelectDialog");

		FacebookFriends fr = obj as FacebookFriends;
		
		// определяем изначальное количество подарков
		free_gift = MainGame.player.unistorage.GetIntValueOrDefault("free_gift",0);

		Debug.Log("FREE GIFT = " + free_gift);

		new FriendSelectDialog(g_id,fr);
	}

	/// <summary>
	/// Puts an invite entry at index 0 of the shared list; Close removes index 0 again in sending
	/// mode, so the entry is not added once more on each opening.
	/// </summary>
	public static void AddInviteFriendScroll()
	{
		FacebookFriend f = new FacebookFriend();

		f.id   = "fake";
		f.ingame_id = "fake";
		f.name = GJL.L("INVITE_MORE_FRIEND");

		fb_friends.friends.Insert(0,f);
	}


	/// <summary>
	/// Header shows "0" followed by the daily gift limit.
	/// </summary>
	public virtual void UpdateCount()
	{
		scene.GetElementByName("txt_header").SetText(GJL.L("TXT_GIFT_COUNT",
		                                                   "0",
		                                                   GiftSystem.GIFT_PER_DAY.ToString()));
	}

	/// <summary>
	/// Applies the same filter as RedrawItems, so the scroll range set in the constructor matches
	/// the number of items drawn.
	/// </summary>
	public virtual int GetShowCount()
	{
		int cn = 0;
		
		foreach(FacebookFriend fr in fb_friends.friends)
		{
			Debug.Log(fr.name + "   " + fr.gift_count + " " + fr.ingame_id);

			// Skips friends who already got a gift and entries whose ingame_id is shorter than 3
			// characters.
			if (fr.gift_count >= 1 || fr.ingame_id.Length < 3)
			{
				continue;
			}
			else
			{
				cn++;
			}
		}

		return cn;
	}

	public virtual void RedrawItems()
	{
		Debug.Log("FriendSelectDialog dialog RedrawItems ");
		Debug.Log("Ready to gift " + fb_friends.ready_for_gifts);

		// Nothing is drawn until the list is marked ready; the constructor sets this only for an
		// empty list in sending mode.
		if (!fb_friends.ready_for_gifts)
			return;

		items.Clear();

		int pos = 0;

		foreach(FacebookFriend fr in fb_friends.friends)
		{
			if (fr.gift_count >= 1 || fr.ingame_id.Length < 3)
			{
				continue;
			}

			DrawItemToPos(pos, fr);
			pos++;
		}
	}

	/// <summary>
	/// Clones the item prefab into slot n, placed n*ITEMS_INTERVAL below the first row, links it to
	/// the dialog scene and adds it to the clipping group. The invite entry keeps its icon hidden.
	/// Other entries start an avatar download and show the icon only after it loads.
	/// </summary>
	public virtual void DrawItemToPos(int n,FacebookFriend p)
	{
		SOLRADORScene item  = item_prefab.Clone();
	
		items.Insert(n, item);

		SOLRADORScene 	scrolled = SOLRADOREngine.DrawScene(
		                             item, 
		                        back.x + ITEMS_X, 
		                        back.y + ITEMS_Y + n * ITEMS_INTERVAL, 0.5f);

		if (!sending_mod)
			scrolled.temp_id = p.gift_id;

		scene.LinkScene(item);

		FillItem(n, p);


		// ДОБАВИТЬ К КЛИПИНГУ ВСЕХ
		all_items.Add(item);

		SOLRADORElement ft = item.GetElementByName("icon");
		// сразу запоминаем какие сейчас клип реги
		//Do not Change it
		Vector4 r = ft.spr.gameObject.GetComponent<Renderer>().material.GetVector("_ClipRect");
		if (p.id=="fake")
		{
			ft.visible = false;
			return;
		}

		// аватарка 
		WWWIconLoader l = WWWIconLoader.Create(p.pic_url, ft,new CallableAction(UpdateLoadingCirclePos), 0);
		SOLRADORElement spinner = l.GetGUIElement();
		ft.visible = false;



		// Copies the texture shown by the loader's element onto the icon's own material, and
		// re-registers the spinner sprite with the clipping group.
		l.on_loaded = new CallableAction(delegate()
		{
			ft.visible=true;
			Material m = spinner.spr.gameObject.GetComponent<Renderer>().material; //Do not Change it

			Texture t1 = m.mainTexture;
			
			all_items.RemoveSpriteFromClipping(spinner.spr);
			all_items.AddSpriteToClipping(spinner.spr);
			
			ft.spr.gameObject.name = "LOADED icon";
			
			Material gm = ft.spr.gameObject.GetComponent<Renderer>().material as Material; // Do not Change it
			gm.mainTexture = t1;
		});

	}
	
	 
	


	private void UpdateLoadingCirclePos()
	{
	}
	
	/// <summary>
	/// n indexes items, not the friend list. Raising gift_count makes the friend fail the filter,
	/// so the next redraw leaves it out. The button is replaced by the done mark. The invite entry
	/// closes the dialog and opens the invite flow; any other entry queues the gift and plays its
	/// reward with a popup at the button centre.
	/// </summary>
	public virtual void CheckItem(int n, string id, string rnd)
	{
		SOLRADORScene scrolled = items[n];

		FacebookFriend fr = fb_friends.FindFriendFromListByIngameID(id);

		if (fr != null)
		{
			Debug.Log("Ingame id: " + fr.name);
			Debug.Log("Ingame id: " + fr.ingame_id);
			Debug.Log("Gift id: " + fr.gift_id);
			Debug.Log("Gift count: " + fr.gift_count);
		}
		Debug.Log ("fr: "+fr);

		if (fr != null)
			fr.gift_count = fr.gift_count + 1;

		SOLRADORElement b = scrolled.GetElementByName("btn_donate");
		
		scrolled.SetElementVisible("txt_donate", false);
		scrolled.SetElementVisible("btn_donate", false);
		scrolled.SetElementVisible("done", true);


		Gift g = new Gift();
		g.ingame_id = id;
		g.gift_id   = gift_id;
			
			if (fr != null && fr.id == "fake")
			{
				Close();
                GJSocial.InviteFriends();
			}
			else
			{
					RefFactory.AddGiftToSend(g);
					
					GiftData rd = MainGame.game_data.GetGiftData(gift_id);
					
					rd.rew.ProcessDrop();
					Vector2 v = b.GetCenterPoint();
					
					rd.rew.ShowPopUpTextWithPlus((int)v.x, (int)v.y);
			}
	}

	/// <summary>
	/// Grants the received item without a popup and removes the friend from the shared list. It
	/// then adds one to free_gift, stores the new count as a string under "free_gift" and accepts
	/// the income linked to that friend.
	/// </summary>
	public virtual void CheckItemGet(int n, string id, string rnd)
	{
		SOLRADORScene scrolled = items[n];
		
		FacebookFriend fr = fb_friends.FindFriendFromListByIncomeID(id);

		scrolled.SetElementVisible("txt_donate", false);
		scrolled.SetElementVisible("btn_donate", false);
		scrolled.SetElementVisible("done", true);
		
		GiftData rd = MainGame.game_data.GetGiftData(fr.gift_id);

        var _tmp = new GameRes(rd.item_id, rd.item_count);
        _tmp.ProcessDropInvisible();


		fb_friends.friends.Remove(fr);
		free_gift++;
		MainGame.player.unistorage.SetValue("free_gift", (free_gift).ToString());

		RefFactory.IcomeGiftAccept(fr.linked_income.id);
	}



	public virtual void OnMouseDown()
	{
		if (closing)
			return;
		
		Vector2    p = SOLRADOREngine.MousePos();
		
		if (click_area.Contains(p))
		{
			mouse_down = mouse_down_items= true;
			// Storing the press point minus the current offset makes delt.y in OnMouseMove the new
			// absolute offset: offset 140 and press at y 500 store 360, so moving to 450 gives 90.
			mouse_down_pos= new Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y - pos.pos);
		}
	}
	
	public virtual void OnMouseUp()
	{
		mouse_down_items = mouse_down = false;
		was_dragged      = false;

		pos.MouseUp();
	}
	
	public virtual void OnMouseMove(float x, float y)
	{
		if (closing)
			return;
		
		Vector2 p = new Vector2(x,y);
		
		Vector2 delt = p - mouse_down_pos;
		
		if (mouse_down_items)
		{
			// Until the pointer has moved MOVE_TRESHOLD from the press point, nothing scrolls, so
			// a plain tap leaves the list in place.
			if (delt.magnitude >= GJMouseInput.MOVE_TRESHOLD)
				was_dragged = true;

			if (!was_dragged)
				return;

			ScrollPane((int)delt.y);
			pos.pos  = delt.y;
		}
	}

	/// <summary>
	/// Static per-frame step; while the finger holds the list, inertia is ignored so it does not
	/// fight the drag.
	/// </summary>
	public static void Update()
	{
		if (!visible || me == null)
			return;

		if (!me.mouse_down_items && me.pos.Update())
			me.ScrollPane((int)me.pos.pos);
	}

	private void OnWindowMoved()
	{
		// Clip region spans the full screen width centred on x 0, starts ITEMS_Y above the back
		// element and is three rows plus 10*retina_factor tall.
		items_area = new Rect(-GlobalPrefs.screen_width / 2, back.go.transform.position.y - ITEMS_Y, GlobalPrefs.screen_width, 3 * ITEMS_INTERVAL + 10 * GlobalPrefs.retina_factor);
		all_items.ChangeClipRect(items_area);
	}

	/// <summary>
	/// Item n is drawn at back.y + ITEMS_Y - yy + n*140; with yy 140, item 0 sits at back.y - 50
	/// and item 1 at back.y + 90.
	/// </summary>
	private void ScrollPane(int yy)
	{
		int n = 0;

		foreach(SOLRADORScene item  in items)
		{
			item.draw_offset_y = (int)( back.y + ITEMS_Y - yy + n * ITEMS_INTERVAL);
			
			n++;
			item.UpdatePosition();
		}

		scene.UpdatePosition();
	}

	public virtual void DoClose()
	{
		Close();
	}

	/// <summary>
	/// Besides closing, this removes the invite entry and hides all tutorial arrows; CloseKeepArrow
	/// does neither.
	/// </summary>
	public override void Close()
	{
		if (sending_mod && fb_friends.friends.Count > 0 )
			fb_friends.friends.RemoveAt(0);

		closing = true;

		base.Close();

		visible = false;
		
		GameGUI.HideAllTutorialArrows();
	}

	public virtual void CloseKeepArrow()
	{
		closing = true;
		
		base.Close();

		visible = false;
	}

	protected override void CloseDone()
	{
		base.CloseDone();

		// Clearing me here, not in Close, keeps a new dialog from opening until the close
		// animation has finished.
		me = null;

		visible       = false;

		all_items.Destroy();

		GameScriptEngine.TextIDEvent("FriendSelectDialog");
		
	}
	
	/// <summary>
	/// Items are built only after the appear animation ends, then placed at the offset chosen in
	/// the constructor.
	/// </summary>
	protected override void ShowDone()
	{
		GameScriptEngine.TextIDEvent("FriendSelectDialog");

		base.ShowDone();
		
		RedrawItems();
		
		ScrollPane((int)((float)pos.pos));
	}
	
	// правильно ставим маску для существующих иконочках
	protected override void OnEveryFrameDuringAnimation()
	{
		// Does nothing until mmat is set; after that, each frame of the animation copies mmat's
		// clip rectangle into every material in the list.
		if (mmat == null)
			return;

		Vector4 r = mmat.GetVector("_ClipRect");
		
		for (int i = 0; i < materials.Count; i++)
			materials[i].SetVector("_ClipRect",r);
	}
}

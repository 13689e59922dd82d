/*
 * Holds the game's balance tables as a Unity ScriptableObject asset: buildings, quests, levels,
 * items, offers, presets, rewards and editor switches. ReadSpecialOffers, ReadGamePresets and
 * ReadRefTypes merge server payloads, given as nested string-keyed dictionaries, into these lists.
 * Each returns at once when GJCommonJS reports the device unsupported. Lookup methods scan the
 * lists in order through CollectionViews.GetArray and match on an id field, returning null, a
 * default or a new empty object when nothing matches. ReadGamePresets must fill presets before it
 * picks banners from them. The static offer queries and the banner lookups read through
 * MainGame.game_data rather than the instance they are called on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using NorteNia.Utilities;

/// <summary>
/// Being a ScriptableObject, the public fields below are stored in an asset; RESOURCE_NAME is
/// static, so it is not part of that asset.
/// </summary>
[Serializable]
public class GameData : ScriptableObject
{
	//public
	/*
	 * SMARTBUILD vvvvvv
	 */
	
	public List<CityObjectData> obj_data = new List<CityObjectData>();
	/// <summary>
	/// Searched by GetQuest, which returns the first entry whose id matches.
	/// </summary>
	public List<QuestDescription> quest_description = new List<QuestDescription>();
	/// <summary>
	/// Uses the same QuestDescription type as quests but is searched separately by GetAch.
	/// </summary>
	public List<QuestDescription> achievments_desc = new List<QuestDescription>();
	public bool clear_player_on_run;
	
	/// <summary>
	/// Searched by GetWalkingChar, which logs a warning and returns null on a miss.
	/// </summary>
	public List<WalkingCharData> walking_chars = new List<WalkingCharData>();
	
	/// <summary>
	/// GetLevelFromXP counts entries up to the first threshold above the given xp, so list order
	/// decides the level.
	/// </summary>
	public List<PlayerLevel> levels = new List<PlayerLevel>();
	
	public List<StorageLevel> storage_levels = new List<StorageLevel>();
	
	/// <summary>
	/// An entry with expansion_id -1 acts as the fallback in GetExpansionPrice; InitExpansions
	/// calls InitSizeOneList on each entry.
	/// </summary>
	public List<CityExpansionData> expansion_data=new List<CityExpansionData>();
	
	/// <summary>
	/// Templates that InitAllTriggersFromData clones into the player's trigger list when the player
	/// lacks them.
	/// </summary>
	public List<GameTrigger> all_triggers = new List<GameTrigger>();

	/*
	 * SMARTBUILD ^^^^^
	 */

	[NonSerialized]
	public static string RESOURCE_NAME="GameBalanceData";
	
	//GAME RESOURCES
	public GameRes start_res;

	//ITEMS
	public List<GameItem> items = new List<GameItem>();
	public List <int> road_id=new List<int>();
	public List<GameScript> scripts=new List<GameScript>();
	public List<int> script_ids = new List<int>();
	
	public List<TaxInfo> chest_levels=new List<TaxInfo>();
	/// <summary>
	/// GetCOD routes ids from 10000 to 11000 here instead of obj_data, and GetAtomResPrice reads
	/// prices from these entries.
	/// </summary>
	public List<CityObjectData> res_pack=new List<CityObjectData>();
	
	/// <summary>
	/// ReadSpecialOffers updates matching entries in place and appends new ones; the static
	/// availability queries read this list.
	/// </summary>
	public List<SpecialOffer> offers=new List<SpecialOffer>();
	/// <summary>
	/// ReadGamePresets appends to this list without clearing it, and the preset lookups below
	/// filter it by type and live state.
	/// </summary>
	public List<GamePresets> presets=new List<GamePresets>();
	
	/// <summary>
	/// ReadRefTypes merges entries by id, and GetRefType looks them up.
	/// </summary>
	public List<RefData> ref_types=new List<RefData>();
	
	/// <summary>
	/// InitAllCollections flags each listed item id as collectable; GetCollectionByOneItemId finds
	/// the first collection holding an id.
	/// </summary>
	public List<ItemsCollection> collections=new List<ItemsCollection>();
	
	public DailyBonusData daily_bonuses=new DailyBonusData();
	
	public List<MarketOrderPrice> market_orders = new List<MarketOrderPrice>();
	public List<MarketOrderRew> market_rew = new List<MarketOrderRew>();
	public List<FriendsReward> friends_rew = new List<FriendsReward>();
	public VersionRewardData versions_rewards=new VersionRewardData();
	
	//GLOBAL DATA
	public List<LeaderOrder> leader_order=new List<LeaderOrder>();
	public List<LeaderRew> leader_rew=new List<LeaderRew>();
	public List<GiftData> gifts=new List<GiftData>();
	
	public GameRes fb_con_rew;
	public GameRes tw_con_rew;
	
	public int fortune_price=1;
	
	public List<FortuneWheelVariantData> fortune_wheels=new List<FortuneWheelVariantData>();
	public List<int> fortune_prize_line=new List<int>();
	public List<int> fortune_spin_prices = new List<int>();

	//EDITOR VARS
	public bool editor_ignore_tutorial;
	public bool editor_emulate_retina;
	public bool editor_emulate_ipad_1;
	public bool editor_emulate_iphone;
	public bool editor_emulate_fullhd;
	public bool editor_emulate_fullhd_android_pad;
	public bool editor_emulate_etc;
	
	public bool editor_ignore_fog;
	
	public bool editor_override_device_id;
	public string editor_override_device_id_id=String.Empty;
	public string override_locale=String.Empty;
	
	public bool editor_ignore_bundles;
	
	public int editor_force_platform=PlatformSpecific_Common.MARKET_ANDROID;
	public int junk_generation_max_phases;
	
	public ShopOrder shop_order=new ShopOrder();
	public DayReward day_reward=new DayReward();

	public int parse_time;

	/// <summary>
	/// Reads the "exclusives" array into offers. Each entry is matched by id against existing
	/// offers. A miss yields a fresh offer with id 0, which marks it as new. The entry's type and
	/// pay groups are reset, then overwritten from its attributes.
	/// </summary>
	public virtual void ReadSpecialOffers(Dictionary<string,object> payload) {
		// On an unsupported device nothing is parsed, and neither the video-offer trigger check
		// nor RemoveExpiredOffer runs.
		if (!GJCommonJS.IsDeviceSupported()) return;
		Debug.Log(("cur offer count = "+offers.Count));
		
		if (payload.ContainsKey("exclusives"))
		{
			// Each element is cast to a dictionary by foreach, so a non-dictionary element throws
			// InvalidCastException.
			foreach (Dictionary<string,object> newOffer in DictionaryExtensions.GetArray(payload,"exclusives"))
			{
				//parse new offer
				SpecialOffer of=new SpecialOffer();
				bool is_new=false;
				
				// A found offer is the instance already in offers, so every assignment below edits
				// it in place.
				of=GetSpecialOfferByID(DictionaryExtensions.GetInt(newOffer,"id"));
				of.type=SpecialOffer.SIMPLE_OFFER;
				of.pay_groups.Clear();
				of.pay_groups.InsertRange(0,PaymentFlag.ALL_FLAGS);
				
				// Id 0 comes from GetSpecialOfferByID's empty fallback. A found offer has its
				// products cleared so the payload's list replaces them rather than adding to them.
				if (of.id == 0) {
					is_new=true;
					of.id = DictionaryExtensions.GetInt(newOffer,"id");
				} else {
					
					of.products.Clear();					
				}
				Dictionary<string,object> offAttribs=DictionaryExtensions.GetDict(newOffer,"attributes");
				
				
				// Skips entries that need a newer build than AssetsVer.BUILD_VERSION, comparing
				// both as floats through MainGame.VersionToFloat; an empty value means no limit.
				if (offAttribs.ContainsKey("minVersion")) {
					string ver=DictionaryExtensions.GetString(offAttribs,"minVersion");
					if (!string.IsNullOrEmpty(ver) && AssetsVer.BUILD_VERSION < MainGame.VersionToFloat(ver)) {
						continue;
					}
				}
				
				// Mirror check: entries whose maxVersion is below the running build are skipped.
				if (offAttribs.ContainsKey("maxVersion")) {
					string ver=DictionaryExtensions.GetString(offAttribs,"maxVersion");
					if (!string.IsNullOrEmpty(ver) && AssetsVer.BUILD_VERSION > MainGame.VersionToFloat(ver)) {
						continue;
					}
				}
				
				// A comma-separated list of ints replaces the all-flags default. For example,
				// "1,,3" gives [1, 3], because empty pieces are skipped. A non-numeric piece makes
				// int.Parse throw.
				string payGr=DictionaryExtensions.GetString(offAttribs,"payGroup");
				if (!string.IsNullOrEmpty(payGr)) {
					of.pay_groups.Clear();
					string [] prays=payGr.Split(new char[] {','});
					for (int j=0;j<prays.Length;j++) {
						if (prays[j]==string.Empty) { 
							continue;
						}
						of.pay_groups.Add(int.Parse(prays[j]));
					}
				}
				// Screens with retina_factor below 2 read "icon"; all others read "iconRetina".
				of.icon=DictionaryExtensions.GetString(offAttribs,GlobalPrefs.retina_factor<2?"icon":"iconRetina");
				
				
				// The type string is '@'-separated: kind@priority@triggers@lifetime. For example,
				// "bank@5@a;b@3600" gives BANK_OFFR, priority 5, two triggers built from "a" and
				// "b", and a lifetime of 3600. Unknown kinds keep the SIMPLE_OFFER set above.
				string offType=DictionaryExtensions.GetString(offAttribs,"type");
				if (!string.IsNullOrEmpty(offType)) {
					string [] parseType=offType.Split(new char[] {'@'});
					string sType=parseType[0];
					if (sType == "side") {
						of.type=SpecialOffer.SIMPLE_OFFER;
						// "side" also marks the offer for appending and icon loading, even when
						// the id lookup found it.
						is_new=true;
					}
					else if (sType == "bank") of.type=SpecialOffer.BANK_OFFR;
					else if (sType == "both") of.type=SpecialOffer.BOTH_OFFER;
					
					
					// Int32.Parse throws if the priority segment is not numeric.
					if (parseType.Length > 1) of.priotity = Int32.Parse(parseType[1]);
					if (parseType.Length > 2) {
						// If the trigger segment contains '|', use_or_trigers is set and only the
						// text after the last '|' is split on ';'. For example, "x|a;b" keeps
						// triggers "a" and "b".
						string [] parse_or=parseType[2].Split(new char[] {'|'});
						if (parse_or.Length > 1) of.use_or_trigers = true;
						string [] parseTriggers=parse_or[parse_or.Length - 1].Split(new char[] {';'});
						
						
						for (int i = 0; i < parseTriggers.Length; i++) {
							GameTrigger tr = new GameTrigger(parseTriggers[i]);
							of.start_triggers.Add(tr);
						}
					}
					
					// A fourth segment sets a lifetime and zeroes both dates, which skips the
					// server-timed dates below.
					if (parseType.Length>3) {
						SpecialOfferSavedData saved=of.GetOfferSavedData(of.id);
						of.lifetime_sec=Convert.ToInt32(parseType[3]);
						of.start_date=0;
						of.end_date=0;
						
					}
					
				}
				
				// Only offers with no lifetime take their window from the server. Millisecond
				// fields become seconds by integer division before the int cast.
				if (of.lifetime_sec==0) { 
					// Example: with current_timestamp 1,000,000, sinceStartedMillis 60,000 and
					// durationMillis 3,600,000, start is 999,940 and end is 1,003,540.
					of.start_date=(int)(GJCommon.current_timestamp-DictionaryExtensions.GetLong(newOffer,"sinceStartedMillis")/1000);
					of.end_date=(int)(of.start_date+DictionaryExtensions.GetLong(newOffer,"durationMillis")/1000);
				}
				
				ArrayList item_arr=DictionaryExtensions.GetArray(newOffer,"offers");
				
				// Without an "offers" array, the offer gets no products and a new offer is never
				// appended, because the append sits in the else branch.
				if (item_arr==null){
					
				} else {
					
					foreach (Dictionary<string,object> item in item_arr) {
						
						
						SpecialOfferItem soItem=new SpecialOfferItem();
						// The numeric id is stored as a string; GetSpecialOfferItemByOfferID and
						// GetSpecialOfferByOfferItemID compare against this string.
						soItem.id=DictionaryExtensions.GetInt(item,"id").ToString();
						soItem.total_count=DictionaryExtensions.GetInt(item,"totalCount");
						soItem.use_count=DictionaryExtensions.GetInt(item,"useCount");
						Dictionary<string,object> locStr=DictionaryExtensions.GetDict(item,"localizedStrings");

						soItem.name=DictionaryExtensions.GetString(locStr,"title");
						soItem.description=DictionaryExtensions.GetString(locStr,"description");
					
						
						Dictionary<string,object> itemAttribs=DictionaryExtensions.GetDict(item,"attributes");
						
						
						soItem.ParseDrop(DictionaryExtensions.GetString(itemAttribs,"itemId"));
						soItem.android_id=DictionaryExtensions.GetString(itemAttribs,"androidID");
						soItem.apple_id=DictionaryExtensions.GetString(itemAttribs,"appleID");
						// The product icon always uses the retina key.
						soItem.icon=DictionaryExtensions.GetString(itemAttribs,"iconRetina");
						// The sale icon uses the non-retina key only when the retina factor is
						// below 2 and the device is not a retina phone.
						soItem.sale_icon=DictionaryExtensions.GetString(itemAttribs,(GlobalPrefs.retina_factor<2 && !GlobalPrefs.retina_phone)?"saleIcon":"saleIconRetina");
						soItem.ga_event_id=DictionaryExtensions.GetString(itemAttribs,"gaEventId");
						
						//parse sale item
						
						Debug.Log("Added offer "+soItem.id+" with offerId "+soItem.offer_id);
						// "cri" and "coin" choose a custom price type and "deposit" sets
						// is_deposit; any other value leaves the defaults.
						string cusType=DictionaryExtensions.GetString(itemAttribs,"type");
						if (cusType=="cri") {
							soItem.custom_type=SpecialOfferItem.CUST_TYPE_CRI_PRICE;
						}  else if (cusType=="coin") {
							soItem.custom_type=SpecialOfferItem.CUST_TYPE_COIN_PRICE;
						} else if (cusType=="deposit") {
							soItem.is_deposit=true;
						}
						
						
						
						// Two comma-separated numbers fill the deposit, so "300,10" sets dep.total
						// 300 and dep.per_day 10. A single number sets price, so "99" gives 99.
						// Only the single-number parse is guarded: on failure it logs and leaves
						// price unchanged, while a bad deposit pair throws.
						string priceText=DictionaryExtensions.GetString(itemAttribs,"price");
						if (!string.IsNullOrEmpty(priceText)) {
							
							
							String [] tt=priceText.Split(new char[] {','});
							if (tt.Length>1) {
								soItem.dep.total=int.Parse(tt[0]);
								soItem.dep.per_day=int.Parse(tt[1]);
							} else {
								try{
									soItem.price=int.Parse(priceText);
								}
								catch(Exception e)
								{
										Debug.Log(priceText+"------PARSEEXC----"+soItem.price);
								}
							}
						}
						
						of.products.Add(soItem);
					}
					
					// After the payload products, a sponsor video item is appended when the
					// factory returns one. Its count is the daily maximum minus the player's
					// stored "shown_vo" count (default 0). For example, a maximum of 5 with 2
					// shown gives 3.
					SpecialOfferItem cvo=SpecialOfferItem.CreateSponsorpaySpecialOfferItem();
					if (cvo!=null) {
						// The static flag is set whenever the item exists, but the item is added
						// only to SIMPLE_OFFER offers.
						SpecialOfferItem.add_video_offer=true;
						cvo.total_count=VideoOffers.MAX_DAILY_VIDEO_OFFERS-MainGame.player.unistorage.GetIntValueOrDefault("shown_vo",0);
						Debug.Log("Setting coffer.total_count = "+cvo.total_count);
						if (of.type==SpecialOffer.SIMPLE_OFFER) of.products.Add(cvo);
					}
					
					// Only new offers are appended and have their icons loaded here; found ones
					// were already updated in place.
					if (is_new) { 
						offers.Add(of);
						of.LoadAllIcons();
					}
				}
			}			
		}
		
		
		// Runs after parsing, also when the payload had no "exclusives".
		MainGame.player.triggers.CheckGameTrigger(GameTrigger.TR_VIDEO_OFFER);
		
		RemoveExpiredOffer();
	}
	
	/// <summary>
	/// The base body does nothing; being virtual, a derived class can supply the removal.
	/// </summary>
	public virtual void RemoveExpiredOffer() {
	}
	
	/// <summary>
	/// Appends live-window presets from the payload, then fills the static banner lists from
	/// presets and schedules quest and rate-window checks. The banner selection reads
	/// MainGame.game_data, so it sees these presets only when that is this instance.
	/// </summary>
	public virtual void ReadGamePresets(Dictionary<string,object> payload) {
		if (!GJCommonJS.IsDeviceSupported()) return;
		if (payload==null) return;
		ArrayList presets_arr=DictionaryExtensions.GetArray(payload,"presets");
		foreach (Dictionary<string,object> vmItem in presets_arr) {
			Dictionary<string,object> itemAttribs=DictionaryExtensions.GetDict(vmItem,"attributes");
			string version;
			// Same minVersion/maxVersion window as special offers; entries outside it are skipped.
			if (itemAttribs.ContainsKey("minVersion")) {
				version = DictionaryExtensions.GetString(itemAttribs,"minVersion");
				if (!string.IsNullOrEmpty(version) && AssetsVer.BUILD_VERSION < MainGame.VersionToFloat(version)) {
					continue;
				}
			}
			
			if (itemAttribs.ContainsKey("maxVersion")) {
				version = DictionaryExtensions.GetString(itemAttribs,"maxVersion");
				if (!string.IsNullOrEmpty(version) && AssetsVer.BUILD_VERSION > MainGame.VersionToFloat(version)) {
					continue;
				}
			}
			
			GamePresets preset=new GamePresets();
			preset.id=DictionaryExtensions.GetInt(vmItem,"id");
			// Start is now minus the elapsed seconds. Integer division truncates toward zero, so
			// durationMillis of -1000 gives -1 and an endless preset, while -500 gives 0 and end
			// equal to start.
			preset.start_date=GJCommon.current_timestamp-DictionaryExtensions.GetLong(vmItem,"sinceStartedMillis")/1000;
			int duration=(int)(DictionaryExtensions.GetLong(vmItem,"durationMillis")/1000);
			if (duration<0) {
				preset.preset_endless=true;
				preset.end_date=preset.start_date;
			} else preset.end_date=preset.start_date+duration;
			// The modifier is set only when the attribute exists; otherwise the preset keeps its
			// default.
			if (itemAttribs.ContainsKey("modifier")) preset.modifier=DictionaryExtensions.GetString(itemAttribs,"modifier");
				
			presets.Add(preset);
			
		}
		if (presets.Count>0 && presets[0]!=null) Debug.LogWarning(presets[0].ToString());
		// BANNERS
		GamePresets qset=null;
		// The quest banner is added only when its locale matches and its banner quest is active
		// for the player.
		qset=MainGame.game_data.GetLivePresetOfType(GamePresets.PRESET_TYPE_QUEST_BANNER);
		if (qset!=null) {
			if (qset.IsTargetLocaleOk() && MainGame.player.quests.IsQuestActive(qset.banner_quest_id)) GamePresets.banners.Add(qset);
		}
		// Each call appends every live, locale-matching preset of that type, so these calls fix
		// the order of entries in GamePresets.banners.
		TryGetBanner(GamePresets.PRESET_TYPE_BANNER_BANK);
		TryGetBanner(GamePresets.PRESET_TYPE_BANNER);
		TryGetBanner(GamePresets.PRESET_TYPE_URLBANNER);
		TryGetBanner(GamePresets.PRESET_TYPE_SPBANNER);
		TryGetBanner(GamePresets.PRESET_TYPE_IDLEBANNER);
		TryGetBanner(GamePresets.PRESET_TYPE_IDLEOFFER);
		
		
		Debug.Log("Banner count "+GamePresets.banners.Count);
		// Iterates through CollectionViews.GetArray and skips null entries while loading each
		// banner's icons.
		foreach (GamePresets preset in CollectionViews.GetArray(GamePresets.banners)) {
			if (preset==null) continue;
			Debug.Log("Start banner with type "+preset.type);
			preset.LoadBannerIcons();
		}
		
		
		// The newest live exit banner, or null with a logged warning when none is live.
		GamePresets.exitbanner=MainGame.game_data.GetLivePresetOfType(GamePresets.PRESET_TYPE_EXITBANNER);
		if (GamePresets.exitbanner!=null) {
			Debug.Log("Start exitbanner with type "+GamePresets.exitbanner.type);
			GamePresets.exitbanner.LoadBannerIcons();
		}
		
		
		
		// Quest and notification attempts run once now, and TryGiveQuest runs again from the timer
		// below.
		GamePresets.TryGiveDateQuest();
		GamePresets.TryGiveQuest();
		GamePresets.TryAddPresetNotification();
		
		// The rate window check is delayed by 20 and the second quest attempt by 10, in
		// GJTimer.AddTimer's units.
		GJTimer.AddTimer(20,new CallableAction(GamePresets.TryShowPresetRateWindow));
		GJTimer.AddTimer(10,new CallableAction(GamePresets.TryGiveQuest));
		
	}

	/// <summary>
	/// Adds all live presets of the given type to GamePresets.banners, skipping null entries and
	/// those whose target locale check fails.
	/// </summary>
	public virtual void TryGetBanner(int type) {
		List<GamePresets> bank_pr=MainGame.game_data.GetAllLivePresetOfType(type);
		foreach (GamePresets banner in CollectionViews.GetArray(bank_pr)) {
			if (banner==null) continue;
			if (!banner.IsTargetLocaleOk()) continue;
			GamePresets.banners.Add(banner);
		}
		
	}

	/// <summary>
	/// Among live presets of the type, keeps the one with the latest start_date; with equal dates
	/// the earlier one in the list wins, because the comparison is strict. Logs a warning and
	/// returns null when none match.
	/// </summary>
	public virtual GamePresets GetLivePresetOfType(int type) {
		GamePresets newest_pr=null;
		
		foreach (GamePresets pr in CollectionViews.GetArray(presets)) {
			if (pr.type==type && pr.is_live) {
				if (newest_pr==null) {
					newest_pr=pr;
				} else {
					if (pr.start_date>newest_pr.start_date) newest_pr=pr;
				}
			} 
		}
		
		if (newest_pr==null) Debug.LogWarning("Preset of type "+type+" not found");
		return newest_pr;
	}

	/// <summary>
	/// Returns every live preset of the type in list order; the list is empty when none match.
	/// </summary>
	public virtual List<GamePresets> GetAllLivePresetOfType(int type) {
		List<GamePresets> rr=new List<GamePresets>();
		foreach (GamePresets pr in CollectionViews.GetArray(presets)) {
			if (pr.type==type && pr.is_live) {
				rr.Add(pr);
			} 
		}
		
		
		return rr;
	}

	/// <summary>
	/// Same as GetAllLivePresetOfType but ignores is_live, so past and future presets are included.
	/// </summary>
	public virtual List<GamePresets> GetPresetOfType(int type) {
		List<GamePresets> rr=new List<GamePresets>();
		foreach (GamePresets pr in CollectionViews.GetArray(presets)) {
			if (pr.type==type) {
				rr.Add(pr);
				
			} 
		}
		
		
		return rr;
	}

	/// <summary>
	/// Considers only presets that have not started yet and returns the one starting soonest, or
	/// null. For example, starts 10 s and 50 s ahead of now return the 10 s one.
	/// </summary>
	public virtual GamePresets GetNearestPresetOfType(int type) {
		GamePresets newest_pr=null;
		
		foreach (GamePresets pr in CollectionViews.GetArray(presets)) {
			if (pr.type==type && GJCommon.current_timestamp<pr.start_date) {
				if (newest_pr==null) {
					newest_pr=pr;
				} else {
					if (pr.start_date<newest_pr.start_date) newest_pr=pr;
				}
			} 
		}
		
		return newest_pr;
	}

	/// <summary>
	/// Same rule as GetNearestPresetOfType, applied to offers of any type.
	/// </summary>
	public virtual SpecialOffer GetNearestSpecialOffer() {
		SpecialOffer newest_pr=null;
		
		foreach (SpecialOffer pr in CollectionViews.GetArray(offers)) {
			if (GJCommon.current_timestamp<pr.start_date) {
				if (newest_pr==null) {
					newest_pr=pr;
				} else {
					if (pr.start_date<newest_pr.start_date) newest_pr=pr;
				}
			} 
		}
		
		return newest_pr;
	}



	/// <summary>
	/// Merges the "reftypes" array into ref_types by id. Unknown ids get an empty ref type with
	/// titles from localizedStrings, when present. Known ids keep their titles, but both reward
	/// sets are rebuilt from attributes on every call.
	/// </summary>
	public virtual void ReadRefTypes(Dictionary<string,object> payload) {
		if (!GJCommonJS.IsDeviceSupported()) return;
		Dictionary<string,RefData> data=new Dictionary<string, RefData>();
		
		foreach (RefData rf_t in ref_types) {
			// Dictionary.Add throws ArgumentException if ref_types already holds two entries with
			// the same id.
			data.Add(rf_t.id,rf_t);
			
		}
		
		if (payload.ContainsKey("reftypes")) {
			ArrayList reftypes_arr=DictionaryExtensions.GetArray(payload,"reftypes");
			foreach (Dictionary<string,object> vmItem in reftypes_arr) {
				RefData d=null;
				string reftype_id=DictionaryExtensions.GetString(vmItem,"id");
				Dictionary<string,object> itemAttribs=DictionaryExtensions.GetDict(vmItem,"attributes");
				if (data.ContainsKey(reftype_id)) d=data[reftype_id];
				else {
					
					d=RefData.GetEmptyRefTypes();
					d.id=reftype_id;
					data.Add(reftype_id,d);
					ref_types.Add(d);
					Dictionary<string,object> locStr=DictionaryExtensions.GetDict(vmItem,"localizedStrings");
					if (locStr!=null) {
						d.txt_title=DictionaryExtensions.GetString(locStr,"title");
						d.txt_description=DictionaryExtensions.GetString(locStr,"description");
					}
				}
				
				
				// GameRes arguments are filled in the order coins, wood, food, mineral, stone,
				// crystals; missing keys come from GetInt.
				d.owner_rew=new GameRes(
					DictionaryExtensions.GetInt(itemAttribs,"ownerDropCoins"),
					DictionaryExtensions.GetInt(itemAttribs,"ownerDropWood"),
					DictionaryExtensions.GetInt(itemAttribs,"ownerDropFood"),
					DictionaryExtensions.GetInt(itemAttribs,"ownerDropMineral"),
					DictionaryExtensions.GetInt(itemAttribs,"ownerDropStone"),
					DictionaryExtensions.GetInt(itemAttribs,"ownerDropCrystals"));
				
				d.use_rew=new GameRes(
					DictionaryExtensions.GetInt(itemAttribs,"visitorDropCoins"),
					DictionaryExtensions.GetInt(itemAttribs,"visitorDropWood"),
					DictionaryExtensions.GetInt(itemAttribs,"visitorDropFood"),
					DictionaryExtensions.GetInt(itemAttribs,"visitorDropMineral"),
					DictionaryExtensions.GetInt(itemAttribs,"visitorDropStone"),
					DictionaryExtensions.GetInt(itemAttribs,"visitorDropCrystals"));
				
				// An item-drop string is parsed on top of the resource amounts and marks the
				// reward as not free.
				if (itemAttribs.ContainsKey("ownerDropItems")) {
					d.owner_rew.ParseItemsDropFromString(DictionaryExtensions.GetString(itemAttribs,"ownerDropItems"));
					d.owner_rew.is_free=false;
				}
				
				if (itemAttribs.ContainsKey("visitorDropItems")) {
					d.use_rew.ParseItemsDropFromString(DictionaryExtensions.GetString(itemAttribs,"visitorDropItems"));
					d.use_rew.is_free=false;
					
				}
				
			}
		}
		
		Debug.Log("Ref type count after parse = "+ref_types.Count);
	}

	/// <summary>
	/// Price per unit is the entry's cri price divided by its income of its own resource type. For
	/// example, 10 cri for 50 units gives 0.2. An income of 0 gives float infinity, or NaN when the
	/// price is also 0. Ids not in res_pack return 0.2.
	/// </summary>
	public virtual float GetAtomResPrice(int id) {
		foreach (CityObjectData b in CollectionViews.GetArray(res_pack)) {
			if (b.all_id==id) {
				float cost=(float)b.res_price.cri/(float)b.res_income.GetValueOfType(b.all_id);
				return cost;
			}
		}
		return 0.2f;
	}

	/// <summary>
	/// Returns the first reward with the id, or null without logging.
	/// </summary>
	public virtual MarketOrderRew GetMarketReward(int id) {
		foreach (MarketOrderRew k in CollectionViews.GetArray(market_rew)) {
			if (k.id==id) return k;
		}
		return null;
	}

	public virtual GiftData GetGiftData(int id) {
		foreach (GiftData k in CollectionViews.GetArray(gifts)) {
			if (k.id==id) return k;
		}
		return null;
	}

	/// <summary>
	/// Unlike GetMarketReward, a miss is logged as a warning before returning null.
	/// </summary>
	public virtual MarketOrderPrice GetMarketOrder(int id) {
		foreach (MarketOrderPrice k in CollectionViews.GetArray(market_orders)) {
			if (k.id==id) return k;
		}
		
		Debug.LogWarning("no market order id = "+id);
		return null;
	}

	public virtual LeaderRew GetLeaderRew(int id) {
		foreach (LeaderRew k in CollectionViews.GetArray(leader_rew)) {
			if (k.id==id) return k;
		}
		
		Debug.LogWarning("no leader rew id = "+id);
		return null;
	}

	/// <summary>
	/// Returns all orders of the group in list order, or an empty list.
	/// </summary>
	public virtual List<LeaderOrder> GetLeaderOrder(int group_id) {
		List<LeaderOrder> lord=new List<LeaderOrder>();
		foreach (LeaderOrder l in CollectionViews.GetArray(leader_order)) {
			if (l.group_id==group_id) { 
				lord.Add(l);
				
			}
		}
		return lord;
	}

	/// <summary>
	/// Locked orders are skipped first; of the rest, only those ready to start are returned.
	/// </summary>
	public virtual List<MarketOrderPrice> GetAvalMarketOrder() {
		List <MarketOrderPrice> new_orders=new List<MarketOrderPrice>();
		foreach (MarketOrderPrice market in CollectionViews.GetArray(market_orders)) {
			if (market.unlock_data.IsLocked(MainGame.player)) continue;
			if (market.is_ready_to_start) { 
				new_orders.Add(market);
			}
		}
		return new_orders;
		
	}

	/// <summary>
	/// Collects the ids it passed so the error message can list them. A miss returns
	/// RefData.GetEmptyRefTypes() instead of null.
	/// </summary>
	public virtual RefData GetRefType(string id) {
		String all_names=String.Empty;
		foreach (RefData tt in CollectionViews.GetArray(ref_types)) {
			if (tt.id==id) return tt;
			
			all_names+=", "+tt.id;
		}
		Debug.LogError("No Ref_type with id = "+id+", types count = "+ref_types.Count+", allnames: "+all_names);
		return RefData.GetEmptyRefTypes();
	}

	/// <summary>
	/// Returns the 1-based position of the first level whose xp threshold exceeds the given xp.
	/// With thresholds [100, 300], xp 50 gives 1, xp 150 gives 2, and xp 300 gives 99999999,
	/// because 300 &lt; 300 fails.
	/// </summary>
	public virtual int GetLevelFromXP(int xp) {
		
		
		int i=0;
		foreach (PlayerLevel levs in CollectionViews.GetArray(levels)) {
			i++;
			if (xp<levs.xp) return i;
		}
		return 99999999;
		
	}
	//find item by id
	public virtual bool IsItemPresent(int id) {
		foreach (GameItem item in CollectionViews.GetArray(items)) {
			if (item.id == id) return true;
		}
		
		return false;
	}

	/// <summary>
	/// Ids at or above ID_CITY_OBJECT always yield a new GameItem, with buy_res assigned from the
	/// matching list entry if there is one. Lower ids return the list entry itself, or null with a
	/// logged error.
	/// </summary>
	public virtual GameItem GetItem(int id) {
		if (id>=GameItem.ID_CITY_OBJECT) {
			GameItem rt=new GameItem(id);
			//find real price
			foreach (GameItem item in CollectionViews.GetArray(items)) {
				if (item.id == id) { 
					rt.buy_res=item.buy_res;
					break;
				}
			}
			return rt;
			
		}
		GameItem rtv=_GetItem_ItemAnyway(id);
		if (rtv==null) Debug.LogError("Item #"+id+" not found in game data!");
		return rtv;
	}

	/// <summary>
	/// Same lookup as the low-id branch of GetItem, but without logging a miss.
	/// </summary>
	public virtual GameItem _GetItem_ItemAnyway(int id) {
		foreach (GameItem item in CollectionViews.GetArray(items)) {
			if (item.id == id) return item;
		}
		return null;
	}

	public virtual ItemsCollection GetCollectionByOneItemId(int id) {
		foreach (ItemsCollection coll in CollectionViews.GetArray(collections)) {
			foreach (int it in CollectionViews.GetArray(coll.items)) {
				if (it==id) return coll;
			}
		}
		Debug.LogError("GetCollectionByOneItemId #"+id+" not found in game data!");
		return null;
	}

	/// <summary>
	/// An exact id match returns at once. With no match, the last entry with expansion_id -1 is
	/// returned, or null if there is none. Requesting -1 returns the first such entry.
	/// </summary>
	public virtual CityExpansionData GetExpansionPrice(int id) {
		CityExpansionData def = null;
		foreach (CityExpansionData it in CollectionViews.GetArray(expansion_data)) {
			if(it.expansion_id == -1) {
				def = it;
			}
			if (it.expansion_id == id) return it;
		}
		return def;
	}

	public virtual QuestDescription GetQuest(int id) {
		foreach (QuestDescription quest in CollectionViews.GetArray(quest_description)) {
			if (quest.id == id) return quest;
		}
		return null;
	}
	
	public virtual QuestDescription GetAch(int id) {
		foreach (QuestDescription quest in CollectionViews.GetArray(achievments_desc)) {
			if (quest.id == id) return quest;
		}
		return null;
	}

	public virtual WalkingCharData GetWalkingChar(int id) {
		foreach (WalkingCharData temp in CollectionViews.GetArray(walking_chars)) {
			if (temp.id == id) return temp;
		}
		Debug.LogWarning("Couldn't find walking char id = "+id);
		return null;
	}
	//Get city object data
	public virtual CityObjectData GetCOD(int id) {
		if (id >= 10000 && id <= 11000) {
			foreach (CityObjectData temp in CollectionViews.GetArray(res_pack)) {
				if (temp.all_id == id) return temp;
			}
		} else {
			foreach (CityObjectData temp in CollectionViews.GetArray(obj_data)) {
				if (temp.all_id == id) return temp;
			}
		}
		return null;
	}

	public virtual void InitExpansions() {
		foreach (CityExpansionData temp in CollectionViews.GetArray(expansion_data))
			temp.InitSizeOneList();
	}

	/// <summary>
	/// Matches on the item's offer_id field, while GetSpecialOfferItemByOfferID matches on the
	/// item's id.
	/// </summary>
	public virtual SpecialOfferItem GetSpecialOfferItemByID(string id){
		foreach (SpecialOffer offer in CollectionViews.GetArray(offers)) {
			foreach (SpecialOfferItem item in CollectionViews.GetArray(offer.products)) {
				if (item.offer_id == id) return item;
			}
		}
		Debug.LogWarning("GetSpecialOfferItemByID no offer with apple id = "+id);
		return null;
	}
	
	/// <summary>
	/// A miss returns a new SpecialOffer instead of null; ReadSpecialOffers relies on its id being
	/// 0 to detect new offers.
	/// </summary>
	public virtual SpecialOffer GetSpecialOfferByID(int id){
		foreach (SpecialOffer offer in CollectionViews.GetArray(offers)) {
			if (offer.id == id) return offer;
		}
		Debug.LogWarning("GetSpecialOfferByID no offer with id = "+id);
		return new SpecialOffer();
	}

	/// <summary>
	/// Matches the string id set from the payload's numeric product id.
	/// </summary>
	public virtual SpecialOfferItem GetSpecialOfferItemByOfferID(string id){
		foreach (SpecialOffer offer in CollectionViews.GetArray(offers)) {
			foreach (SpecialOfferItem item in CollectionViews.GetArray(offer.products)) {
				if (item.id == id) return item;
			}
		}
		Debug.LogWarning("GetSpecialOfferItemByOfferID no offer with apple id = "+id);
		return null;
	}

	/// <summary>
	/// Same match as GetSpecialOfferItemByID, but loops over offers directly instead of through
	/// CollectionViews.GetArray.
	/// </summary>
	public virtual SpecialOfferItem GetFirstSpecialOfferItemByOfferID(string offerId){
		foreach (SpecialOffer offer in offers) {
			foreach (SpecialOfferItem item in CollectionViews.GetArray(offer.products)) {
				if (item.offer_id == offerId) return item;
			}
		}
		Debug.LogWarning("GetFirstSpecialOfferItemByOfferID no offer with offerId = "+offerId);
		return null;
	}
	
	/// <summary>
	/// Collects every matching item across all offers and always logs the count.
	/// </summary>
	public virtual List<SpecialOfferItem> GetAllSpecialOfferItemsByOfferID(string offerId){
		List<SpecialOfferItem> items = new List<SpecialOfferItem>();
		foreach (SpecialOffer offer in offers) {
			foreach (SpecialOfferItem item in CollectionViews.GetArray(offer.products)) 
				if (item.offer_id == offerId)
					items.Add(item);
		}
		Debug.LogWarning("GetAllSpecialOfferItemsByOfferID listSize = "+items.Count);
		return items;
	}

	/// <summary>
	/// Returns the offer owning the product with this id, skipping null products.
	/// </summary>
	public virtual SpecialOffer GetSpecialOfferByOfferItemID (string id){
		foreach (SpecialOffer offer in CollectionViews.GetArray(offers)) {
			foreach (SpecialOfferItem item in CollectionViews.GetArray(offer.products)) {
				if (item == null) continue;
				if (item.id == id) return offer;
			}
		}
		Debug.LogWarning("GetSpecialOfferByOfferItemID no offer with apple id = "+id);
		return null;
	}

	/// <summary>
	/// Clamps the shared MainGame.cur_offer_n to the last index before indexing. For example, 3
	/// available offers and index 5 give index 2, and the clamped value stays stored.
	/// </summary>
	public virtual SpecialOffer GetCurrentSpecialOffer() {
		List<SpecialOffer> availOffers=GetAvailableSpecialOffers();
		if (availOffers.Count==0) return null;
		if (MainGame.cur_offer_n>=availOffers.Count) MainGame.cur_offer_n=availOffers.Count-1;
		return availOffers[MainGame.cur_offer_n];
		
	}

	/// <summary>
	/// Skips offers with under 10800 seconds (3 hours) left, then picks the one with the fewest
	/// seconds left among the rest. With 2 h, 5 h and 10 h left, it returns the 5 h offer; it
	/// returns null if all are skipped.
	/// </summary>
	public static SpecialOffer GetSpecialOffersEndsSoonIn3H () {
		List<SpecialOffer> soonOffer = new List<SpecialOffer>();
		soonOffer = GetAvailableSpecialOffers();
		
		SpecialOffer result = null;
		
		foreach (SpecialOffer offer in CollectionViews.GetArray(soonOffer)) {
			if (offer.GetSecondsLeft() < 10800) continue; //если бонус заканчивается менее чем через 3 часа - пропускаем
			
			if (result == null) {
				result = offer;
				continue;
			}
			
			if(result.GetSecondsLeft() > offer.GetSecondsLeft()) {
				result = offer;
				continue;
			}
		}
		
		return result;
	}



	/// <summary>
	/// The argument is a bit mask: an offer passes if its type shares any bit with it and
	/// IsAvailable returns true.
	/// </summary>
	public static List<SpecialOffer> GetAvailableSpecialOffers(int type) {
		List<SpecialOffer> rt=new List<SpecialOffer>();
		for (int i=0;i<MainGame.game_data.offers.Count;i++) {
			if ((type & MainGame.game_data.offers[i].type)==0) continue;
			if (MainGame.game_data.offers[i].IsAvailable()) rt.Add(MainGame.game_data.offers[i]);
		}
		return rt;
	}

	public static List<SpecialOffer> GetAvailableSpecialOffers() {
		return GetAvailableSpecialOffers(SpecialOffer.SIMPLE_OFFER);
	}

	/// <summary>
	/// Available means present in the SIMPLE_OFFER-filtered list returned by
	/// GetAvailableSpecialOffers.
	/// </summary>
	public static bool IsSpecialOfferAvailible(int so_id) {
		Debug.Log("IsSpecialOfferAvailible = "+so_id);
		List<SpecialOffer> may_be_avail=GetAvailableSpecialOffers(SpecialOffer.SIMPLE_OFFER);
		foreach (SpecialOffer available in CollectionViews.GetArray(may_be_avail)) {
			Debug.Log("IsSpecialOfferAvailible checking is = "+available.id);
			if (available.id==so_id) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Each template the player's triggers cannot find is cloned into ingame_trigger; triggers
	/// GetTrigger already finds are left as they are.
	/// </summary>
	public virtual void InitAllTriggersFromData() {
		foreach (GameTrigger food in CollectionViews.GetArray(all_triggers)) {
			if (MainGame.player.triggers.GetTrigger(food)==null) {
				GameTrigger newfood=food.Clone();
				MainGame.player.triggers.ingame_trigger.Add(newfood);
			}
		}
		
	}
	
	/// <summary>
	/// Sets is_collectable on the item GetItem returns for each collection member; ids GetItem
	/// cannot resolve are logged there and skipped here.
	/// </summary>
	public virtual void InitAllCollections() {
		foreach (ItemsCollection col in CollectionViews.GetArray(collections)) {
			foreach (int id in CollectionViews.GetArray(col.items)) {
				GameItem it=GetItem(id);
				if (it!=null) it.is_collectable=true;
				
			}
		}
		
	}
}

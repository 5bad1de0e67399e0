/*
 * Provides Game Center style achievement, player and matchmaking types on top of Google Play
 * achievement data, plus a Soomla store-asset set built from the ExpansionPacks table. Achievement
 * progress is translated in both directions through AchievementManager.GoogleAchievementIDs, which
 * maps local identifiers to Google Play IDs. Reading turns steps or unlock state into a
 * percentage. Reporting turns a percentage back into step increments or an unlock, and only runs
 * once GKLocalPlayer.androidSigninSuccessful is set. On the store side, GetIDList queries the
 * database once and caches the IDs, which feed both the general category and GetProducts, while
 * GetGoods queries the table again on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GKAchievement {
	public delegate void CompletionHandler(int error);
	public delegate void LoadCompletionHandler(NSArray achievements, int error);

	/// <summary>
	/// Progress runs from 0 to 100 as a percentage, not a fraction, and both reading and reporting
	/// assume that scale.
	/// </summary>
	public float percentComplete;
	public string identifier;
	public bool showsCompletionBanner = true;

	public void release() {
	}
	
	/// <summary>
	/// Fills percentComplete from the cached Google Play achievement only when sign-in has
	/// succeeded and both the ID mapping and the cached entry exist. Otherwise the field keeps its
	/// current value, which is 0 on a new object. Returns this so the call can follow construction
	/// directly.
	/// </summary>
	public GKAchievement initWithIdentifier(string id) {
		identifier = id;

		if(AchievementManager.GoogleAchievementIDs.ContainsKey(id) && GKLocalPlayer.androidSigninSuccessful)
		{
			if(AchievementManager.GoogleAchievementIDs.ContainsKey(id)){
				if(SA_Singleton<GooglePlayManager>.instance.achievements.ContainsKey(AchievementManager.GoogleAchievementIDs[id])) {
					GPAchievement achievement = SA_Singleton<GooglePlayManager>.instance.achievements[AchievementManager.GoogleAchievementIDs[id]];
					if(achievement.type == GPAchievementType.TYPE_INCREMENTAL) {
						// The float cast avoids integer division, so 3 of 10 steps gives 100 × 0.3
						// = 30. If totalSteps is 0, the float division gives NaN or infinity
						// instead of throwing.
						percentComplete = 100f * (achievement.currentSteps/(float)achievement.totalSteps);
					} else {
						// Standard achievements are all-or-nothing: unlocked maps to 100 and any
						// other state maps to 0.
						percentComplete = (achievement.state==GPAchievementState.STATE_UNLOCKED) ? 100f : 0;
					}
				}
			}
		}

		return this;
	}
	
	/// <summary>
	/// Builds one GKAchievement per achievement currently cached by GooglePlayManager, without
	/// checking sign-in, and hands the list to completion synchronously with error 0.
	/// </summary>
	public static void loadAchievementsWithCompletionHandler(LoadCompletionHandler completion) {
		NSArray achievements = new NSArray();
		foreach(GPAchievement ach in SA_Singleton<GooglePlayManager>.instance.achievements.Values) {
			GKAchievement newAch = new GKAchievement();
			if(ach.type == GPAchievementType.TYPE_INCREMENTAL) {
				newAch.percentComplete = 100f * (ach.currentSteps/(float)ach.totalSteps);
			} else {
				newAch.percentComplete = (ach.state==GPAchievementState.STATE_UNLOCKED) ? 100f : 0;
			}
			// This is a reverse lookup that scans every mapping pair and compares the cached entry
			// by reference. If several local IDs map to the same Google ID, the last one
			// enumerated becomes the identifier.
			bool found = false;
			foreach(KeyValuePair<string, string> pair in AchievementManager.GoogleAchievementIDs) {
				if(SA_Singleton<GooglePlayManager>.instance.achievements.ContainsKey(pair.Value) && SA_Singleton<GooglePlayManager>.instance.achievements[pair.Value] == ach) {
					newAch.identifier = pair.Key;
					found=true;
				}
			}
			// Achievements with no local mapping are left out of the result.
			if(found) achievements.Add(newAch);
		}
		completion (achievements, 0);
	}
	
	/// <summary>
	/// Pushes local progress to Google Play only when signed in and when the identifier is both
	/// mapped and cached. Progress only moves forward, so a percentage below the current state
	/// sends nothing.
	/// </summary>
	public void reportAchievementWithCompletionHandler(CompletionHandler CompletionHandler) {

		if(GKLocalPlayer.androidSigninSuccessful && AchievementManager.GoogleAchievementIDs.ContainsKey(identifier))
		{
			string id = AchievementManager.GoogleAchievementIDs[identifier];

			if(SA_Singleton<GooglePlayManager>.instance.achievements.ContainsKey(id)) {
				GPAchievement achievement = SA_Singleton<GooglePlayManager>.instance.achievements[id];
				if(achievement.type == GPAchievementType.TYPE_INCREMENTAL) {
					// Converts the percentage back to whole steps, rounding down, then sends only
					// the difference. For example, totalSteps 10 at 45% gives floor(4.5) = 4, and
					// with 2 steps already done it increments by 2.
					int stepsToComplete = Mathf.FloorToInt(achievement.totalSteps * percentComplete/100f);
					if(stepsToComplete > achievement.currentSteps) {
						SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(id, stepsToComplete-achievement.currentSteps);
					}
				} else {
					// Anything short of 100% leaves a standard achievement locked.
					if(percentComplete >= 100f) {
						SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(id);
					}
				}
			}
		}
	}

	public static void reportAchievementswithCompletionHandler(NSArray achievements, CompletionHandler CompletionHandler) {
		foreach(GKAchievement ach in achievements) {
			ach.reportAchievementWithCompletionHandler(CompletionHandler);
		}
	}
	
	public static void OnGoogleAchievementsLoaded(GooglePlayResult result) {
	}


}

public class GKInvite {
	public string inviter;

	public void release() {
	}

}

public class GKLocalPlayer : GKPlayer {

	/// <summary>
	/// Static, so one flag is shared by every player object and read by the achievement methods
	/// before they touch Google Play.
	/// </summary>
	public static bool androidSigninSuccessful = false;

	public delegate void AuthenticateDelegate(UIViewController viewController, int error);
	public delegate void CompletionHandler(NSArray friends, int error);
	
	bool isAuthenticated;
	public AuthenticateDelegate authenticateHandler;
	/// <summary>
	/// Reports the static sign-in flag, so every instance returns the same value.
	/// </summary>
	public bool authenticated { get { return androidSigninSuccessful; } }

	/// <summary>
	/// A single shared instance, created when the type is initialised and returned by
	/// localPlayer().
	/// </summary>
	private static GKLocalPlayer mLocalPlayer = new GKLocalPlayer();
	public static GKLocalPlayer localPlayer() { return mLocalPlayer; }
	
	public void loadFriendsWithCompletionHandler(CompletionHandler completion) {

		throw new Exception();
	}
	
}

public class GKMatch {
	public int expectedPlayerCount;
	public NSArray playerIDs = new NSArray();
	public ELROREL.MatchDelegate delegateVar;

	public void release() {
	}

	public void sendDatatoPlayerswithDataModeerror(NSData data, NSArray players, GKMatchSendData mode, ref int sendError) {
	
		throw new Exception();
	}

	public void sendDataToAllPlayerswithDataModeerror(NSData data, GKMatchSendData mode, ref int sendError) {
	
		throw new Exception();
	}

}

public class GKMatchRequest {
	public delegate void ResponseHandler(string invitedPlayerID, GKInviteeResponse response);

	public int minPlayers;
	public int maxPlayers;
	public string inviteMessage;
	public NSArray playersToInvite;

	public ResponseHandler inviteeResponseHandler;

	public void release() {
	}

}

public class GKMatchmaker {
	public delegate void CompletionHandler(int error);
	public delegate void InviteDelegate(GKInvite acceptedInvite, NSArray playersToInvite);
	public delegate void MatchCompletionHandler(GKMatch match, int error);

	public InviteDelegate inviteHandler;

	/// <summary>
	/// A single shared instance returned by sharedMatchmaker().
	/// </summary>
	private static GKMatchmaker mSingleton = new GKMatchmaker();
	public static GKMatchmaker sharedMatchmaker() { return mSingleton; }

	public void finishMatchmakingForMatch(GKMatch match) {
		throw new Exception();
	}

	public void findMatchForRequestwithCompletionHandler(GKMatchRequest request, MatchCompletionHandler CompletionHandler) {
		throw new Exception();
	}

	public void matchForInvitecompletionHandler(GKInvite invite, MatchCompletionHandler completion){

		throw new Exception();
	}

	public void addPlayersToMatchmatchRequestcompletionHandler(GKMatch match, GKMatchRequest matchRequest, CompletionHandler completion) {

		throw new Exception();
	}
}

public class GKPlayer {

	public delegate void CompletionHandler(NSArray players, int error);

	public string displayName;

	public string playerID;

	public string alias;

	public static void loadPlayersForIdentifierswithCompletionHandler(NSArray idArray, CompletionHandler completion) {
		throw new Exception();
	}
}


public class GameStoreAssets : Soomla.Store.IStoreAssets 
{
	public GameStoreAssets()
	{
	}

	public int GetVersion() 
	{
		return 1; 
	}
	
	/// <summary>
	/// Builds an SKProduct for each cached ID that Soomla's StoreInfo knows. Unknown IDs are
	/// skipped, so the result can be shorter than GetIDList.
	/// </summary>
	public SKProduct[] GetProducts() 
	{
		
		List<SKProduct> products = new List<SKProduct>();
		// the official version of soomla passes the productIdentifier instead of the array index
        foreach (string productIdentifier in GetIDList())
		{
            Soomla.Store.PurchasableVirtualItem realProduct = null;
            if (Soomla.Store.StoreInfo.PurchasableItems.ContainsKey(productIdentifier))
			{
               realProduct = Soomla.Store.StoreInfo.GetPurchasableItemWithProductId(productIdentifier);
            }
            
			if (realProduct != null)
			{
				// This is a direct cast, so an item whose purchase type isn't PurchaseWithMarket
				// throws InvalidCastException here.
				Soomla.Store.PurchaseWithMarket pvi = (Soomla.Store.PurchaseWithMarket) realProduct.PurchaseType;
				
				// create an Apple SKProduct instance with info from new InAppManager system
				SKProduct newProduct = new SKProduct();
				newProduct.localizedDescription = pvi.MarketItem.MarketDescription;
				newProduct.localizedTitle = pvi.MarketItem.MarketTitle;
				// IOS adds a little suffix that the SOOMLA localization doesn't, which confuses the SOOMLA code
				if (newProduct.localizedTitle.IndexOf(" (") >= 0) 
				{
					// Keeps only the text before the first " (", so "Starter Pack (Full)" becomes
					// "Starter Pack".
					newProduct.localizedTitle = newProduct.localizedTitle.Substring(0, newProduct.localizedTitle.IndexOf(" ("));
				}
				newProduct.price = pvi.MarketItem.MarketPriceAndCurrency;
				newProduct.productIdentifier = pvi.MarketItem.ProductId;
				products.Add(newProduct);
			}
		}

        return products.ToArray();
	}
	
	public Soomla.Store.VirtualCurrency[] GetCurrencies() 
	{
		return new Soomla.Store.VirtualCurrency[]
		{
		};
	}
	
	public Soomla.Store.VirtualCurrencyPack[] GetCurrencyPacks() 
	{
		return new Soomla.Store.VirtualCurrencyPack[]
		{
		};
	}
	
	public Soomla.Store.VirtualCategory[] GetCategories()
	{
		// The only category, holding every ID from GetIDList.
		return new Soomla.Store.VirtualCategory[] 
		{ 
			GENERAL_CATEGORY
		};
	}
	
	/// <summary>
	/// Declared before GENERAL_CATEGORY so its null initializer runs first. The list that GetIDList
	/// builds while GENERAL_CATEGORY initialises then stays cached instead of being reset.
	/// </summary>
	private static List<string> mNonConsumableIDs = null;
	
	public static Soomla.Store.VirtualCategory GENERAL_CATEGORY = 
		new Soomla.Store.VirtualCategory(
		    "General",  // name
    		GetIDList() // GOOD ITEMS
		);
	
	public static List<string> GetIDList() 
	{
		// Queries only on the first call. Later calls return the same list object, so a caller's
		// changes persist in the cache and new database rows aren't picked up.
		if (mNonConsumableIDs == null) {
			mNonConsumableIDs = new List<string>();
			
			SQLResult rs = new SQLResult(Database.it().queryDatabase("SELECT name,store_kit_token FROM ExpansionPacks"));
			for (int i = 0; i < rs.getRowCount(); ++i) {
				// Rows whose name starts with magic_pack are excluded, the same filter GetGoods
				// applies, so the IDs and the goods cover the same rows.
				if (!rs.stringForColumn(i, "name").StartsWith("magic_pack")) {
					mNonConsumableIDs.Add(rs.stringForColumn(i, "store_kit_token"));
				}
			}
		}
		
		return mNonConsumableIDs;
	}
	
	/// <summary>
	/// Queries the table afresh on every call and builds one virtual good per row outside the
	/// magic_pack prefix. Each good uses store_kit_token as both its item ID and its market product
	/// ID.
	/// </summary>
	public Soomla.Store.VirtualGood[] GetGoods() 
	{
		List<Soomla.Store.VirtualGood> goodList = new List<Soomla.Store.VirtualGood>();
		
		SQLResult rs = new SQLResult(Database.it().queryDatabase("SELECT name,basic_description,store_kit_token,expansion_type_id FROM ExpansionPacks"));
		for (int i = 0; i < rs.getRowCount(); ++i) {

			if (!rs.stringForColumn(i, "name").StartsWith("magic_pack")) {
				// Rows of type 5 become consumable single-use goods, and every other type becomes
				// a non-consumable lifetime good.
				if (rs.intForColumn(i, "expansion_type_id") == 5) {
					goodList.Add(
						new Soomla.Store.SingleUseVG(
							rs.stringForColumn(i, "name"), 	// name
							Localisation.GetLocalisedString(rs.stringForColumn(i, "basic_description")), 	// description
							rs.stringForColumn(i, "store_kit_token"), 	// item id
							new Soomla.Store.PurchaseWithMarket(
								new Soomla.Store.MarketItem(
									rs.stringForColumn(i, "store_kit_token"),
									Soomla.Store.MarketItem.Consumable.CONSUMABLE,
									0.0))
	    						// the price doesn't really matter, since the SKU is already defined in iTunes
						)
					);
				} else {
					goodList.Add(
						new Soomla.Store.LifetimeVG(
							rs.stringForColumn(i, "name"), 	// name
							Localisation.GetLocalisedString(rs.stringForColumn(i, "basic_description")), 	// description
							rs.stringForColumn(i, "store_kit_token"), 	// item id
							new Soomla.Store.PurchaseWithMarket(
								new Soomla.Store.MarketItem(
									rs.stringForColumn(i, "store_kit_token"),
									Soomla.Store.MarketItem.Consumable.NONCONSUMABLE,
		    						0.0))
	    						// the price doesn't really matter, since the SKU is already defined in iTunes
						)
					);
				}
			}
		}
		
		return goodList.ToArray();
	}
}

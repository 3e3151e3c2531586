/*
 * Soomla store assets: eight virtual goods, each bought through the market at 0.99 with a market
 * product id equal to its item id, and no currencies, currency packs or categories. LifetimeVG
 * items stay owned once bought, while SingleUseVG items can be bought again and consumed.
 */
using UnityEngine;
using Soomla;
using Soomla.Store;

public class Store : IStoreAssets {

	public int GetVersion()
	{
		// Fixed version value returned to Soomla with these assets.
		return 14;
	}

	public VirtualGood[] GetGoods()
	{
		// Soomla receives the goods in this order, with x2souls last even though it is declared
		// before the soul packs.
		return new VirtualGood[] {noads, mastercape, unlockall, souls5k, souls20k, souls100k, souls500k,x2souls};
	}
	
	public VirtualCurrency[] GetCurrencies()
	{
		// This getter and the two after it return empty arrays rather than null, so enumerating
		// their results yields nothing.
		return new VirtualCurrency[] {};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return new VirtualCurrencyPack[] {};
	}
	
	public VirtualCategory[] GetCategories()
	{
		return new VirtualCategory[]{};
	}
	
	/** Static Final Members **/
	public const string NO_ADS_LIFETIME_PRODUCT_ID = "noads";
	
	/** Virtual Goods **/
		
	public static VirtualGood noads = new LifetimeVG (
		"noads",                                                        // ITEM ID
		"Remove ads",                                                         // ITEM NAME
		"noads",                                                 // ITEM Description
		new PurchaseWithMarket("noads", 0.99)
		);
	
	/// <summary>
	/// Permanent unlock; like noads, mastercape, unlockall and x2souls are each a LifetimeVG bought
	/// once.
	/// </summary>
	public static VirtualGood mastercape = new LifetimeVG (
		"mastercape",                                                        // ITEM ID
		"Master Cape",                                                         // ITEM NAME
		"mastercape",                                                 // ITEM Description
		new PurchaseWithMarket("mastercape", 0.99)
		);
	
	public static VirtualGood unlockall = new LifetimeVG (
		"unlockall",                                                        // ITEM ID
		"Unlock All",                                                         // ITEM NAME
		"unlockall",                                                 // ITEM Description
		new PurchaseWithMarket("unlockall", 0.99)
		);
	
	public static VirtualGood x2souls = new LifetimeVG (
		"x2souls",                                                        // ITEM ID
		"x2 Souls",                                                         // ITEM NAME
		"x2souls",                                                 // ITEM Description
		new PurchaseWithMarket("x2souls", 0.99)
		);
	
	/// <summary>
	/// Consumable pack: its item id, description and market product id are the same string, as in
	/// every good here.
	/// </summary>
	public static VirtualGood souls5k = new SingleUseVG (
		"5ksouls",                                                        // ITEM ID
		"5000 Souls",                                                         // ITEM NAME
		"5ksouls",                                                 // ITEM Description
		new PurchaseWithMarket("5ksouls", 0.99)
		);
	public static VirtualGood souls20k = new SingleUseVG (
		"20ksouls",                                                        // ITEM ID
		"20.000 Coins",                                                         // ITEM NAME
		"20ksouls",                                                 // ITEM Description
		new PurchaseWithMarket("20ksouls", 0.99)
		);
	public static VirtualGood souls100k = new SingleUseVG (
		"100ksouls",                                                        // ITEM ID
		"100.000 Coins",                                                         // ITEM NAME
		"100ksouls",                                                 // ITEM Description
		new PurchaseWithMarket("100ksouls", 0.99)
		);
	/// <summary>
	/// Every soul pack carries the same 0.99 market price, whatever its size.
	/// </summary>
	public static VirtualGood souls500k = new SingleUseVG (
		"500ksouls",                                                        // ITEM ID
		"500.000 Coins",                                                         // ITEM NAME
		"500ksouls",                                                 // ITEM Description
		new PurchaseWithMarket("500ksouls", 0.99)
		);
}

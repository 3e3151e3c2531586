// Stand-in for the Soomla store SDK (namespaces Soomla, Soomla.Store): the catalogue types and
// SoomlaStore.Initialize, which keeps the catalogue. There is no billing here; nothing is bought.
using System;
using System.Linq;

namespace Soomla
{
    // Base of every store item: an id plus the text shown to the player.
    public abstract class SoomlaEntity
    {
        public string ItemId { get; private set; }

        protected SoomlaEntity(string itemId, string name, string description)
        {
            ItemId = itemId;
        }
    }
}

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualGood[] GetGoods();
    }

    public abstract class PurchaseType
    {
    }

    // A good bought through the platform's market (Google Play) for real money.
    public class PurchaseWithMarket : PurchaseType
    {
        public PurchaseWithMarket(string productId, double price)
        {
        }
    }

    public abstract class VirtualGood : SoomlaEntity
    {
        // Argument order as src/Store.cs writes it: ITEM ID, ITEM NAME, ITEM Description, purchase.
        protected VirtualGood(string itemId, string name, string description, PurchaseType purchaseType)
            : base(itemId, name, description)
        {
        }
    }

    // Bought once, owned for good.
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string itemId, string name, string description, PurchaseType purchaseType)
            : base(itemId, name, description, purchaseType)
        {
        }
    }

    // Can be bought again and again.
    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string itemId, string name, string description, PurchaseType purchaseType)
            : base(itemId, name, description, purchaseType)
        {
        }
    }

    public class VirtualCurrency
    {
    }

    public class VirtualCurrencyPack
    {
    }

    public class VirtualCategory
    {
    }

    public static class SoomlaStore
    {
        // The catalogue given to the last Initialize (null before).
        public static IStoreAssets Assets { get; private set; }

        public static void Initialize(IStoreAssets storeAssets)
        {
            Assets = storeAssets;
            string ids = string.Join(", ", (storeAssets.GetGoods() ?? new VirtualGood[0]).Select(g => g.ItemId));
            UnityEngine.Engine.Print("[store] catalogue v" + storeAssets.GetVersion() + ": " + ids);
        }
    }
}

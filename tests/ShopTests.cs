/*
 * Drives the shop through the Play driver: the weapon and hat carousels, the buy and upgrade
 * popups, the not-enough-souls refusal, and definition parsing under a comma-decimal culture.
 * Prefs builds the start-up save, and Viewed returns the shop item under the carousel's current
 * index. Each test starts from a save, moves through the UI with clicks, drags, key presses and
 * waits, then asserts on souls, PlayerPrefs and the WeaponManager, HatManager and popup state. A
 * drag of -227 moves one item forward in the carousel, and 227 moves one back.
 */
using System;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Returns a setup callback for Play.Start. The integer pairs go through Play.Saved first, then
    /// souls and selectedWeapon are stored as strings, so callers pass souls as text such as
    /// "5000".
    /// </summary>
    static Action<string> Prefs(string souls, string weapon, params (string key, int value)[] values)
    {
        return path =>
        {
            Play.Saved(values)(path);
            PlayerPrefs.SetString("souls", souls);
            PlayerPrefs.SetString("selectedWeapon", weapon);
        };
    }

    /// <summary>
    /// The cast throws if the current slot holds anything other than a CarouselShopItem.
    /// </summary>
    static CarouselShopItem Viewed()
    {
        Carousel carousel = UIManager.instance.carousel;
        return (CarouselShopItem)carousel.items[carousel.currentIndex].carouselItem;
    }

    [Fact]
    public void BuyingAWeaponInTheCarouselSpendsSoulsUnlocksAndEquipsIt()
    {
        Play.Start(Prefs("5000", "Unarmed"));
        WeaponManager weapons = WeaponManager.instance;
        Play.Do("wait 1", "click Items", "wait 1");
        Assert.Equal("carouselItemUnarmed", Viewed().gameObject.name);

        // One drag forward goes from Unarmed to Nutcracker. Viewing changes the sprite and the
        // idle animation to the hammer's, but selectedWeapon stays Unarmed until the weapon is
        // bought.
        Play.Do("drag -227", "wait 1");
        Assert.Equal("Nutcracker", weapons.viewedWeapon);
        Assert.Equal("Unarmed", weapons.selectedWeapon);
        Assert.Equal("Nutcracker", weapons.viewedWeaponSprite.sprite.name);
        Assert.Equal("idle_hammer", weapons.viewedPlayerAnimator.currentState);

        Play.Do("click carouselItemNutcracker", "wait 1");
        Assert.Same(WeaponBuyPopup.instance, UIManager.instance.currentScreen);
        Assert.Equal("Do you want to buy Nutcracker for 500 Souls?", WeaponBuyPopup.instance.text.text);

        Play.Do("click WeaponBuyPopupYes", "wait 1");
        // 5000 - 500 = 4500, and the spent total shows the same 500. Afterwards the items screen
        // is back, with the lock hidden and Nutcracker equipped.
        Assert.Equal(4500, EconomyManager.instance.souls);
        Assert.Equal("500", StatManager.instance.soulsSpentText.text);
        Assert.False(Viewed().lockObject.activeSelf);
        Assert.Equal("Nutcracker", weapons.selectedWeapon);
        Assert.Equal("ItemsScreen", UIManager.instance.currentScreen.name);
    }

    [Fact]
    public void UpgradingTheEquippedWeaponSpendsItsPriceAndRaisesTheStat()
    {
        // Nutcracker is saved as purchased and selected, so the carousel opens on it and a click
        // offers upgrades instead of a purchase.
        Play.Start(Prefs("1000", "Nutcracker", ("Nutcracker_purchased", 1)));
        Play.Do("wait 1", "click Items", "wait 1");
        Assert.Equal("carouselItemNutcracker", Viewed().gameObject.name);

        Play.Do("click carouselItemNutcracker", "wait 1");
        UpgradeItemPopup popup = UpgradeItemPopup.weaponInstance;
        Assert.Same(popup, UIManager.instance.currentScreen);
        Assert.Equal(new[] { "200", "200", "200" }, Array.ConvertAll(popup.prices, p => p.text));

        Play.Do("click UpgradeWeapon1");
        // Worked: 1000 - 200 = 800. The next level of that stat costs 400, double the first, and
        // the bar fills 1 of 5 levels, 0.2. The card's stars[4] mirrors upgrade 1.
        Assert.Equal(800, EconomyManager.instance.souls);
        Assert.Equal("400", popup.prices[1].text);
        Assert.Equal(0.2f, popup.fills[1].fillAmount, 3);
        Assert.Equal(0.2f, Viewed().stars[4].fillAmount, 3);
        Assert.Equal(1, PlayerPrefs.GetInt("Nutcracker_upgrade1"));
    }

    [Fact]
    public void BrowsingWrapsAroundAndEquipsOnlyOwnedItemsWithTheirPreview()
    {
        Play.Start(Play.Saved(("Strike_purchased", 1), ("Cap_purchased", 1)));
        WeaponManager weapons = WeaponManager.instance;
        HatManager hats = HatManager.instance;

        // Back from the first weapon wraps to the last; an unowned one is only previewed.
        weapons.changeViewedWeapon(false);
        // UIPlayerChaser.offset follows the viewed weapon: 3 for Thunderstorm, 5 for Naginata and
        // Moonfury, 0 for Unarmed. Naginata also draws at sorting order 1 and uses the spear idle.
        Assert.Equal("Thunderstorm", weapons.viewedWeapon);
        Assert.Equal("Unarmed", weapons.selectedWeapon);
        Assert.Equal(3f, UIPlayerChaser.instance.offset);
        weapons.changeViewedWeapon(false);
        Assert.Equal("Naginata", weapons.viewedWeapon);
        Assert.Equal(5f, UIPlayerChaser.instance.offset);
        Assert.Equal(1, weapons.viewedWeaponSprite.sortingOrder);
        Assert.Equal("idle_spear", weapons.viewedPlayerAnimator.currentState);
        weapons.changeViewedWeapon(false);
        Assert.Equal("Moonfury", weapons.viewedWeapon);
        Assert.Equal(5f, UIPlayerChaser.instance.offset);
        Assert.Equal(0, weapons.viewedWeaponSprite.sortingOrder);

        // Forward from the last wraps to the first.
        weapons.changeViewedWeapon(true);
        // Three steps forward from Moonfury pass Naginata and Thunderstorm to reach Unarmed.
        weapons.changeViewedWeapon(true);
        weapons.changeViewedWeapon(true);
        Assert.Equal("Unarmed", weapons.viewedWeapon);
        Assert.Equal(0f, UIPlayerChaser.instance.offset);
        // Two more steps reach the owned Strike, which becomes selected on view. The next one,
        // Bloodletter, is not owned and leaves Strike selected.
        weapons.changeViewedWeapon(true);
        weapons.changeViewedWeapon(true);
        Assert.Equal("Strike", weapons.selectedWeapon);
        weapons.changeViewedWeapon(true);
        Assert.Equal("Bloodletter", weapons.viewedWeapon);
        Assert.Equal("Strike", weapons.selectedWeapon);

        // Hats follow the same rule. Back from Bald wraps to Crown, which is only previewed; two
        // steps forward reach the owned Cap; Helmet after it leaves Cap equipped.
        hats.changeViewedHat(false);
        Assert.Equal("Crown", hats.viewedHat);
        Assert.Equal("Bald", hats.selectedHat);
        Assert.Equal("Crown", hats.viewedHatSprite.sprite.name);
        hats.changeViewedHat(true);
        hats.changeViewedHat(true);
        Assert.Equal("Cap", hats.selectedHat);
        hats.changeViewedHat(true);
        Assert.Equal("Helmet", hats.viewedHat);
        Assert.Equal("Cap", hats.selectedHat);
    }

    [Fact]
    public void DefinitionsReadTheirDecimalsWhateverTheDevicesLocale()
    {
        // In de-DE the decimal separator is a comma, so "1.5" and "8.5" read as 1.5 and 8.5 only
        // if the definitions are parsed without the current culture. The assets callback registers
        // both texts ahead of loading; U1 lands in a hat's nonUpgradableValues[0] and in a
        // weapon's range.
        Play.InCulture("de-DE", () => Play.Start(assets: () =>
        {
            Engine.Register("Hats/Definitions/Cap", new TextAsset("Name: Cap\nPrice: 500\nU1: 1.5\nU2: 1\nIndex: 1\n"));
            Engine.Register("Weapons/Definitions/Weapons/Strike", new TextAsset("Name: Strike\nCategory: Sword\nPrice: 1000\nU1: 8.5\nU2: 1\nIndex: 2\nType: Blade\n"));
        }));
        Assert.Equal(1.5f, HatManager.instance.hatInfos["Cap"].nonUpgradableValues[0]);
        Assert.Equal(8.5f, WeaponManager.instance.weaponInfos["Strike"].range);
    }

    [Fact]
    public void CostsRiseWithTheWeaponsPowerAndLevelUntilMaxed()
    {
        Play.Start(Prefs("5000", "Nutcracker", ("Nutcracker_purchased", 1), ("Bloodletter_purchased", 1), ("Nutcracker_upgrade2", 4)));
        UpgradeItemPopup popup = UpgradeItemPopup.weaponInstance;
        Play.Do("wait 1", "click Items", "wait 1", "click carouselItemNutcracker", "wait 1");
        // With Nutcracker_upgrade2 at 4, doubling from 200 runs 200, 400, 800, 1600, 3200, so the
        // fifth level costs 3200. The fill is 4 of 5, 0.8, and stat 0 is untouched at 200.
        Assert.Equal("200", popup.prices[0].text);
        Assert.Equal("3200", popup.prices[2].text);
        Assert.Equal(0.8f, popup.fills[2].fillAmount, 3);

        Play.Do("click UpgradeWeapon2");
        // 5000 - 3200 = 1800. Level 5 shows MAXED, with a full bar and stars[5] full.
        Assert.Equal(1800, EconomyManager.instance.souls);
        Assert.Equal("MAXED", popup.prices[2].text);
        Assert.Equal(1f, popup.fills[2].fillAmount);
        Assert.Equal(1f, Viewed().stars[5].fillAmount);

        // At the cap nothing more is spent and no popup opens.
        Play.Do("click UpgradeWeapon2", "wait 1");
        Assert.Equal(1800, EconomyManager.instance.souls);
        Assert.Same(popup, UIManager.instance.currentScreen);

        // A weapon of more power costs more: U2 = 2 gives 100 x 3 at level 0.
        Play.Do("key Escape", "wait 1", "drag -227", "wait 1", "drag -227", "wait 1", "click carouselItemBloodletter", "wait 1");
        Assert.Equal("Bloodletter", WeaponManager.instance.selectedWeapon);
        Assert.Equal("300", popup.prices[0].text);

        Play.Restart();
        Assert.Equal(-1, WeaponManager.instance.getUpgradeCost(2));
    }

    [Fact]
    public void ShortOfSoulsTheShopRefusesWithThePriceAndKeepsTheLock()
    {
        Play.Start(Prefs("300", "Unarmed"));
        WeaponManager weapons = WeaponManager.instance;
        // Two forward drags from Unarmed reach Strike, priced at 1000 against 300 souls.
        Play.Do("wait 1", "click Items", "wait 1", "drag -227", "wait 1", "drag -227", "wait 1");
        Assert.Equal("Strike", weapons.viewedWeapon);

        Play.Do("click carouselItemStrike", "wait 1");
        Assert.Same(NotEnoughSoulsPopup.instance, UIManager.instance.currentScreen);
        Assert.Equal("You need 1000 Souls to buy Strike", NotEnoughSoulsPopup.instance.text.text);
        // Calling buyWeapon directly also returns false, and neither path takes souls or removes
        // the lock.
        Assert.False(weapons.buyWeapon());
        Assert.True(Viewed().lockObject.activeSelf);
        Assert.Equal(300, EconomyManager.instance.souls);

        Play.Do("key Escape", "wait 1", "drag 227", "wait 1", "drag 227", "wait 1");
        Assert.Equal("Unarmed", weapons.viewedWeapon);
        // Worked: the first Unarmed upgrade costs 200, leaving 300 - 200 = 100. The second costs
        // 400 and is refused, so the level stays at 1 and the bar at 0.2.
        Play.Do("click carouselItemUnarmed", "wait 1", "click UpgradeWeapon0", "click UpgradeWeapon0", "wait 1");
        Assert.Same(NotEnoughSoulsPopup.instance, UIManager.instance.currentScreen);
        Assert.Equal("You need 400 Souls to upgrade", NotEnoughSoulsPopup.instance.text.text);
        Assert.Equal(100, EconomyManager.instance.souls);
        Assert.Equal(1, weapons.weaponInfos["Unarmed"].upgradableValues[0]);
        Assert.Equal(0.2f, UpgradeItemPopup.weaponInstance.fills[0].fillAmount, 3);
    }

    [Fact]
    public void TheHatsCarouselBuysAndUpgradesHatsAndTheHintTellsOfIt()
    {
        // Cap_upgrade1 is saved at 4 before Cap is owned, so after the purchase a single upgrade
        // maxes that stat.
        Play.Start(Prefs("30000", "Unarmed", ("Cap_upgrade1", 4)));
        HatManager hats = HatManager.instance;
        // The hint waits behind the tips toast already queued.
        Play.Do("wait 1", "click Items", "wait 6.5");
        Assert.True(ToastManager.instance.isOpen);
        Assert.Equal("Click on <Weapons> to open Hats list", ToastManager.instance.text.text);

        // ItemTypeButton swaps the strip to hats, which opens on Bald, the selected hat on a fresh
        // save.
        Play.Do("click ItemTypeButton", "wait 1");
        Assert.Equal("< HATS >", UIManager.instance.itemTypeText.text);
        Assert.Equal("carouselItemBald", Viewed().gameObject.name);

        Play.Do("drag -227", "wait 1", "click carouselItemCap", "wait 1");
        Assert.Equal("Do you want to buy Cap for 500 Souls?", HatBuyPopup.instance.text.text);
        Play.Do("click HatBuyPopupYes", "wait 1");
        Assert.Equal(29500, EconomyManager.instance.souls);
        Assert.False(Viewed().lockObject.activeSelf);
        Assert.Equal("Cap", hats.selectedHat);

        // The upgrade spends the price the popup shows and stops at MAXED.
        Play.Do("click carouselItemCap", "wait 1");
        UpgradeItemPopup popup = UpgradeItemPopup.hatInstance;
        Assert.Same(popup, UIManager.instance.currentScreen);
        // The price is read from the popup text rather than computed, and that same amount must
        // leave the balance. Going from level 4 to 5 ends at MAXED, with stars[4] full and 5
        // saved.
        long price = long.Parse(popup.prices[1].text);
        Play.Do("click UpgradeHat1");
        Assert.Equal(29500 - price, EconomyManager.instance.souls);
        Assert.Equal("MAXED", popup.prices[1].text);
        Assert.Equal(1f, Viewed().stars[4].fillAmount);
        Assert.Equal(5, PlayerPrefs.GetInt("Cap_upgrade1"));

        // Switching back shows the weapons strip on the equipped Unarmed, and switching to hats
        // again rebuilds that strip.
        Play.Do("key Escape", "wait 1", "click ItemTypeButton", "wait 1");
        Assert.Equal("< WEAPONS >", UIManager.instance.itemTypeText.text);
        Assert.Equal("carouselItemUnarmed", Viewed().gameObject.name);

        // The rebuilt hat strip opens on the equipped hat, its lock gone.
        Play.Do("click ItemTypeButton", "wait 1");
        Assert.Equal("carouselItemCap", Viewed().gameObject.name);
        Assert.False(Viewed().lockObject.activeSelf);
        Assert.Equal(1f, Viewed().stars[4].fillAmount);
    }
}

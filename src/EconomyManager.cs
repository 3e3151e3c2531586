/*
 * Keeps the soul count and the purchased extras both in memory and in PlayerPrefs. Awake loads
 * them and fills every soul text. gainSouls and trySpendSouls change the count, redraw the texts
 * and write to PlayerPrefs only when asked. The purchase methods record their grants, and getNoAds
 * and getUnlockAll act through the static instances of AdManager, WeaponManager and HatManager,
 * which must already be set when they run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's souls and the purchased bonuses; souls are kept in PlayerPrefs as a string,
/// since PlayerPrefs stores no long.
/// </summary>
public class EconomyManager : MonoBehaviour
{
    public static EconomyManager instance;

    public long souls;
    public bool hasX2Souls;
    public bool hasCloak;

    public LineRenderer cloak;
    public Text[] soulTexts;

    void Awake()
    {
        instance = this;
        // A missing key gives "0", so 0 souls; a stored string that is not a whole number makes
        // long.Parse throw.
        souls = long.Parse(PlayerPrefs.GetString("souls", "0"));
        hasX2Souls = PlayerPrefs.GetInt("hasX2Souls", 0) == 1;
        hasCloak = PlayerPrefs.GetInt("hasCloak", 0) == 1;
        cloak.enabled = hasCloak;
        updateSoulTexts();
    }

    public void gainSouls(long amount, bool save)
    {
        souls += amount;
        updateSoulTexts();
        if (save)
        {
            saveSouls();
        }
    }

    public bool trySpendSouls(long amount, string itemType, string itemId, bool save)
    {
        if (!hasEnoughSouls(amount))
        {
            // Nothing changes on failure: with 50 souls, spending 80 returns false and leaves 50.
            return false;
        }
        souls -= amount;
        // StatManager hears of the spend only after the balance check has passed.
        StatManager.instance.spendSoul(amount);
        updateSoulTexts();
        if (save)
        {
            saveSouls();
        }
        return true;
    }

    public bool hasEnoughSouls(long amount)
    {
        return souls >= amount;
    }

    public void updateSoulTexts()
    {
        foreach (Text soulText in soulTexts)
        {
            soulText.text = souls.ToString();
        }
    }

    public void saveSouls()
    {
        // Stored as a decimal string, which Awake reads back with long.Parse.
        PlayerPrefs.SetString("souls", souls.ToString());
    }

    public void getNoAds()
    {
        PlayerPrefs.SetInt("ads", 1);
        // AdManager reads "ads" only in its Awake, so its live flag is also set here so that
        // show() stops ads in this session.
        AdManager.instance.adsDisabled = true;
    }

    public void getx2Souls()
    {
        PlayerPrefs.SetInt("hasX2Souls", 1);
        hasX2Souls = true;
    }

    public void getUnlockAll()
    {
        WeaponManager.instance.getAllWeapons();
        HatManager.instance.getAllHats();
    }

    public void getMasterCape()
    {
        PlayerPrefs.SetInt("hasCloak", 1);
        hasCloak = true;
        cloak.enabled = true;
    }
}

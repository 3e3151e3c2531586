/*
 * Loads hat definitions from text assets and tracks which hats are bought, upgraded, viewed in the
 * shop and selected. It also applies the selected hat's effects during play. Awake builds the
 * tables once; shop calls move viewedHat through the index table and buy or upgrade hats with
 * souls, saving flags and levels to PlayerPrefs. In a run, updateSelectedHat puts the sprite on
 * the player and prepares a disabled collider. blockProc may then drop the hat as a physics body
 * and fire lightning that kills every enemy on both generators.
 */
using UnityEngine;
using System.Collections.Generic;

public class HatManager : MonoBehaviour
{
    public string selectedHat;
    public string viewedHat;

    public static HatManager instance;

    /// <summary>
    /// Names of owned hats; "Bald" is added first on every initialization.
    /// </summary>
    List<string> purchasedHats;

    public SpriteRenderer viewedHatSprite;
    public SpriteRenderer realHatSprite;

    public Carousel itemBuyCarousel;

    public Dictionary<string, HatInfo> hatInfos;
    /// <summary>
    /// Maps each hat's Index or Rank value to its name so that changeViewedHat can step through
    /// hats by number. Stepping expects the indexes to run from 0 to the count minus 1.
    /// </summary>
    public Dictionary<int, string> hatInfoIndexes;

    public bool dropped = false;

    public PolygonCollider2D polygon;

    void Awake()
    {
        // Only the first instance initializes; a later copy leaves its own tables unbuilt.
        if (instance == null)
        {
            instance = this;
            Initialize();
        }
    }

    private void Initialize()
    {
        this.hatInfos = new Dictionary<string, HatInfo>();
        this.hatInfoIndexes = new Dictionary<int, string>();
        this.purchasedHats = new List<string>();

        loadHatsFromFile();

        //Bald man always has bald head :D
        purchasedHats.Add("Bald");
        foreach (var info in hatInfos)
        {
            if (PlayerPrefs.GetInt(info.Value.name+"_purchased") == 1)
                purchasedHats.Add(info.Value.name);
        }
        
        // Defaults to "Bald" when nothing was saved; the shop starts on the selected hat.
        selectedHat = PlayerPrefs.GetString("selectedHat", "Bald");
        viewedHat = selectedHat;
        updateViewedHat();
    }

    public void getAllHats()
    {
        foreach (var info in hatInfos)
        {
            PlayerPrefs.SetInt(info.Value.name + "_purchased", 1);
            purchasedHats.Add(info.Value.name);
        }
    }

    /// <summary>
    /// Each definition is line-based text such as "Name: X". Lines are matched by substring, so
    /// their order does not matter, and a later Rank or Index line overwrites an earlier one.
    /// Numbers parse with int.Parse or invariant-culture float.Parse, so a malformed number throws.
    /// Files without a Name line are skipped.
    /// </summary>
    void loadHatsFromFile()
    {
        TextAsset[] hats = Resources.LoadAll<TextAsset>("Hats/Definitions/");
        foreach (var asset in hats)
        {
            HatInfo info = new HatInfo();
            info.name = null;
            info.nonUpgradableValues = new float[2];
            info.upgradableValues = new int[3];
            // Splits on both Windows and Unix line endings and drops blank lines.
            string[] lines = asset.text.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                if (line.Contains("Name:"))
                {
                    info.name = line.Trim().Replace("Name: ", string.Empty);
                    info.spritePath = "Hats/Sprites/" + info.name;
                }
                else if (line.Contains("Price:"))
                {
                    info.price = int.Parse(line.Trim().Replace("Price: ", string.Empty));
                }
                else if (line.Contains("U1:"))
                {
                    info.nonUpgradableValues[0] = float.Parse(line.Trim().Replace("U1: ", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (line.Contains("U2:"))
                {
                    info.nonUpgradableValues[1] = float.Parse(line.Trim().Replace("U2: ", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (line.Contains("Rank:"))
                {
                    info.index = int.Parse(line.Trim().Replace("Rank: ", string.Empty));
                }
                else if (line.Contains("Index:"))
                {
                    info.index = int.Parse(line.Trim().Replace("Index: ", string.Empty));
                }
            }

            // Upgrade levels are stored per hat in PlayerPrefs, not in the definition file;
            // missing keys read as 0.
            info.upgradableValues[0] = (PlayerPrefs.GetInt(info.name + "_upgrade0"));
            info.upgradableValues[1] = (PlayerPrefs.GetInt(info.name + "_upgrade1"));
            info.upgradableValues[2] = (PlayerPrefs.GetInt(info.name + "_upgrade2"));

            // The level is the sum of the three upgrades, from 0 to 15 when each is capped at 5.
            info.level = info.upgradableValues[0] + info.upgradableValues[1] + info.upgradableValues[2];

            if (info.name != null)
            {
                // Dictionary.Add throws on a duplicate name or index.
                hatInfos.Add(info.name, info);
                hatInfoIndexes.Add(info.index, info.name);
            }
        }
    }

    /// <summary>
    /// Buys viewedHat through EconomyManager, which decides whether the souls are enough. On
    /// success the hat is owned, selected and saved, and the lock icon on the current carousel item
    /// is hidden.
    /// </summary>
    public bool buyHat()
    {
        if (EconomyManager.instance.trySpendSouls(hatInfos[viewedHat].price, "Hat", viewedHat, true))
        {
            purchasedHats.Add(this.viewedHat);
            this.selectedHat = this.viewedHat;
            PlayerPrefs.SetInt(this.selectedHat + "_purchased", 1);
            ((CarouselShopItem)itemBuyCarousel.items[itemBuyCarousel.currentIndex].carouselItem).lockObject.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Wraps around: with 5 hats, next from index 4 goes to 0 and previous from index 0 goes to 4.
    /// </summary>
    public void changeViewedHat(bool next)
    {
        var index = this.hatInfos[this.viewedHat].index;
        if (next)
        {
            index++;
            if (index > this.hatInfos.Count - 1)
                index = 0;
        }
        else
        {
            index--;
            if(index < 0)
                index = this.hatInfos.Count - 1;
        }


        changeViewedHat(index);
    }

    public void changeViewedHat(int index)
    {
        this.viewedHat = this.hatInfoIndexes[index];

        // Browsing onto an owned hat also selects it, but the selection is saved only when
        // updateSelectedHat runs.
        if (this.purchasedHats.Contains(this.viewedHat))
            this.selectedHat = this.viewedHat;

        this.updateViewedHat();
    }

    public void updateViewedHat()
    {
        // Unloads the previous sprite asset before loading the next one.
        Resources.UnloadAsset(this.viewedHatSprite.sprite);
        this.viewedHatSprite.sprite = Resources.Load<Sprite>(this.hatInfos[this.viewedHat].spritePath);
    }

    /// <summary>
    /// Also stores the renderer as realHatSprite, which dropHat later turns into a physics object,
    /// and saves the selection.
    /// </summary>
    public void updateSelectedHat(SpriteRenderer hatRenderer)
    {
        this.realHatSprite = hatRenderer;
        Resources.UnloadAsset(hatRenderer.sprite);
        hatRenderer.sprite = Resources.Load<Sprite>(this.hatInfos[this.selectedHat].spritePath);
        PlayerPrefs.SetString("selectedHat", selectedHat);
        preparePolygon();
    }

    public void updateBossHat(SpriteRenderer hatRenderer)
    {
        if (!dropped)
        {
            hatRenderer.sprite = Resources.Load<Sprite>(this.hatInfos[this.selectedHat].spritePath);
        }
        else
        {
            hatRenderer.sprite = null;
        }
    }

    /// <summary>
    /// Opens the buy popup, or the not-enough-souls popup, when the viewed hat is not the selected
    /// one. When it is the selected one, the upgrade popup opens with each property's price, or
    /// MAXED.
    /// </summary>
    public void OnHatButtonClicked()
    {
        var info = this.hatInfos[this.viewedHat];
        if (this.viewedHat != this.selectedHat)
        {
            if (EconomyManager.instance.hasEnoughSouls(info.price))
            {
                HatBuyPopup.instance.text.text = "Do you want to buy " + info.name + " for " + info.price + " Souls?";
                HatBuyPopup.instance.open();
            }
            else
            {
                NotEnoughSoulsPopup.instance.text.text = "You need " + info.price + " Souls to buy " + info.name;
                NotEnoughSoulsPopup.instance.open();
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                var cost = getUpgradeCost(i);
                if (cost == -1)
                    UpgradeItemPopup.hatInstance.prices[i].text = "MAXED";
                else
                    UpgradeItemPopup.hatInstance.prices[i].text = this.getUpgradeCost(i).ToString();

                // The fill is the level divided by 5; level 3 shows 0.6.
                UpgradeItemPopup.hatInstance.fills[i].fillAmount = (info.upgradableValues[i]) / 5f;
            }
            UpgradeItemPopup.hatInstance.open();
        }
    }

    public bool isOwned(string hatName)
    {
        if (purchasedHats.Contains(hatName))
            return true;
        return false;
    }

    public bool upgradeHatProperty(int index)
    {
        var info = hatInfos[viewedHat];
        // Levels stop at 5; at 5 this returns false without charging or showing a popup.
        if (info.upgradableValues[index] < 5)
        {
            var cost = getUpgradeCost(index);

            if (EconomyManager.instance.trySpendSouls(cost, "HatUpgrade", "hatProperty" + index, true))
            {
                info.upgradableValues[index]++;
                var carouselItem = (CarouselShopItem)this.itemBuyCarousel.items[itemBuyCarousel.currentIndex].carouselItem;
                carouselItem.stars[index + 3].fillAmount = (info.upgradableValues[index]) / 5f;
                PlayerPrefs.SetInt(info.name + "_upgrade" + index, info.upgradableValues[index]);

                cost = getUpgradeCost(index);
                if (cost == -1)
                    UpgradeItemPopup.hatInstance.prices[index].text = "MAXED";
                else
                    UpgradeItemPopup.hatInstance.prices[index].text = this.getUpgradeCost(index).ToString();
                
                UpgradeItemPopup.hatInstance.fills[index].fillAmount = (info.upgradableValues[index]) / 5f;
                return true;
            }
            // Reached only when trySpendSouls refused the cost.
            NotEnoughSoulsPopup.instance.text.text = "You need " + cost + " Souls to upgrade";
            NotEnoughSoulsPopup.instance.open();
            return false;
        }
        else return false;
    }

    /// <summary>
    /// The cost is 100 × p^(level+1), where p is the selected hat's U2 value plus 2, truncated to
    /// an int; −1 marks a maxed property. Example: U2 of 0.5 gives p = 2, so level 0 costs 200 and
    /// level 4 costs 3200.
    /// </summary>
    public int getUpgradeCost(int index)
    {
        var level = hatInfos[this.selectedHat].upgradableValues[index];

        var power = hatInfos[this.selectedHat].nonUpgradableValues[1] + 2;
        if (level == 5) return -1;
        return 100 * (int)Mathf.Pow((int)power, level+1);
    }

    public bool blockProc()
    {
        if (!dropped)
        {
            // The block chance in percent is the third upgrade level plus 20 × U2. Random.Range(0,
            // 100) gives 0 to 99, so U2 of 0.5 with level 2 blocks on 12 of 100 rolls.
            if (UnityEngine.Random.Range(0, 100) < hatInfos[this.selectedHat].upgradableValues[2] + hatInfos[this.selectedHat].nonUpgradableValues[1] * 20f)
            {
                dropHat();
                AudioManager.instance.playShield();
                CharacterController.player.shieldEffect.speed = 4f;
                CharacterController.player.shieldEffect.Play("Open");
                GameManager.instance.hatBlocks++;
                // After a block, a second roll against the third upgrade level plus 20 × the first
                // decides whether lightning also fires. Example: a third level of 1 and a first
                // level of 2 give 41 percent.
                if (UnityEngine.Random.Range(0, 100) < hatInfos[this.selectedHat].upgradableValues[2] + hatInfos[this.selectedHat].upgradableValues[0] * 20)
                {
                    UIManager.instance.newFloatingText("", 2);
                    lightning();
                }
                else
                {
                    UIManager.instance.newFloatingText("", 1);
                }
                return true;
            }
            else
                return false;
        }
        else return false;
    }

    /// <summary>
    /// Kills every enemy held by both generators and draws a bolt to each. The loops always take
    /// element 0, so each loop ends only once killed has taken that enemy out of npcs.
    /// </summary>
    public void lightning()
    {
        
        AudioManager.instance.playLightning();
        CameraManager.instance.flash(Color.black, 1);
        var leftGenerator = CharacterController.player.leftGenerator;
        var rightGenerator = CharacterController.player.rightGenerator;
        while (rightGenerator.npcs.Count > 0)
        {
            DemoScript.instance.lightningEffect(CharacterController.player.transform.position, rightGenerator.npcs[0].transform.position);
            rightGenerator.npcs[0].killed(true);
        }
        while (leftGenerator.npcs.Count > 0)
        {
            DemoScript.instance.lightningEffect(CharacterController.player.transform.position, leftGenerator.npcs[0].transform.position);
            leftGenerator.npcs[0].killed(true);
        }
    }

    public float getRecoveryTime()
    {
        // Recovery shrinks by 1/12 s per level of the second upgrade: 0.75 s at level 0 and about
        // 0.33 s at level 5.
        return 0.75f - hatInfos[this.selectedHat].upgradableValues[1] / 12f;
    }

    /// <summary>
    /// Adds a collider shaped from the hat sprite, disabled until dropHat enables it.
    /// </summary>
    public void preparePolygon()
    {
        polygon = realHatSprite.gameObject.AddComponent<PolygonCollider2D>();
        polygon.sharedMaterial = GameManager.instance.bouncyMaterial;
        polygon.enabled = false;
    }

    public void dropHat()
    {
        // A bald head has nothing to drop, but dropped is still set, so blocking cannot happen
        // again this run.
        if (!dropped && selectedHat != "Bald")
        {
            polygon.enabled = true;
            var rigidbody = realHatSprite.gameObject.AddComponent<Rigidbody2D>();
            rigidbody.AddTorque(UnityEngine.Random.Range(-200, 200));
            rigidbody.gravityScale = 8;
            rigidbody.mass = 3;
            rigidbody.drag = 0;
            // Throws the hat against the sign of player.side at a horizontal speed of 25 to 39 and
            // an upward speed of 0 to 29.
            rigidbody.velocity = new Vector2((-CharacterController.player.side) * UnityEngine.Random.Range(25, 40), UnityEngine.Random.Range(0, 30));
            // Reparented under the game scene root so that it is destroyed with that scene.
            realHatSprite.transform.parent = GameManager.instance.mainObject.transform;
        }

        dropped = true;
    }

    /// <summary>
    /// Per-hat data: nonUpgradableValues holds U1 and U2 from the file, and upgradableValues holds
    /// the three saved upgrade levels.
    /// </summary>
    public class HatInfo
    {
        public string name;
        public int index;
        public int price;
        public int level;
        public float[] nonUpgradableValues;
        public int[] upgradableValues;
        public string spritePath;
    }
}

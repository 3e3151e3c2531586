/*
 * Loads weapon and category definitions and weapon sounds from Resources, then tracks owned,
 * selected and viewed weapons. It drives the shop carousel (browse, buy, upgrade) and the in-game
 * weapon (sprite, range collider, hit effects, drop physics). loadedCategory, set by
 * activateWeaponCategory, decides which category's animations the hit, got-hit and idle getters
 * return. The upgrade levels in WeaponInfo.upgradableValues feed the costs and the chances of the
 * drain, berserk and slow-time procs, together with the selected hat's third value. Selection,
 * purchases and upgrades persist in PlayerPrefs under keys built from the weapon name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponManager : MonoBehaviour
{
    /// <summary>
    /// Parsed weapon definition. nonUpgradableValues[0] is the range (U1) and [1] is U2, which sets
    /// upgrade cost growth and base soul gain. upgradableValues holds three levels, each 0 to 5.
    /// </summary>
    public class WeaponInfo
    {
        public string name;
        public string category;
        public int index;

        public long price;
        public int level;
        public float range;

        public string type;

        /// <summary>
        /// Filled from the U1 and U2 lines, defaulting to 0 when a line is missing.
        /// </summary>
        public float[] nonUpgradableValues;
        public int[] upgradableValues;

        public string spritePath;
    }

    /// <summary>
    /// Attack animations of a category: moves pairs each hit state with its got-hit state, and idle
    /// is the idle state name.
    /// </summary>
    public class CategoryInfo
    {
        public string name;
        public List<Move> moves;
        public string idle;
    }

    public class Move
    {
        public string hitName;
        public string gotHitName;
    }

    /// <summary>
    /// Weapon sound clips keyed by clip name, looked up by getHitSound and getSwingSound.
    /// </summary>
    private Dictionary<string, AudioClip> sounds;
    private Dictionary<string, AudioClip> unarmedSounds;

    public string selectedWeapon;
    public string viewedWeapon;
    /// <summary>
    /// Category whose moves and idle the animation getters use; set only through
    /// activateWeaponCategory.
    /// </summary>
    private string loadedCategory;

    public static WeaponManager instance;

    /// <summary>
    /// Last move handed out by getHitAnimationString. It gives the matching got-hit state and the
    /// effect type in playEffect.
    /// </summary>
    private Move lastHitAnimation;

    /// <summary>
    /// Owned weapon names; Unarmed is always owned. getAllWeapons can add a name twice, which
    /// Contains checks tolerate.
    /// </summary>
    public List<string> purchasedWeapons;

    public SpriteRenderer viewedWeaponSprite;
    public SpriteRenderer realWeaponSprite;

    public Animator viewedPlayerAnimator;
    public Animator realPlayerAnimator;

    public Carousel itemBuyCarousel;

    /// <summary>
    /// Cache of effect index per move name + "_" + category, filled on demand by playEffect.
    /// </summary>
    public Dictionary<string, int> effectMap;
    /// <summary>
    /// Instances made from effectListPrefabs by initializeEffects. playEffect and clearEffects use
    /// entries 0 and 1.
    /// </summary>
    private Animator[] effectList;
    public Animator[] effectListPrefabs;

    public GameObject copiedWeapon;

    public PolygonCollider2D polygon;

    //WEAPON INFO
    public Dictionary<string, CategoryInfo> categoryInfos;
    public Dictionary<string, WeaponInfo> weaponInfos;
    /// <summary>
    /// Maps a definition's Index to its weapon name so the carousel can step by position.
    /// </summary>
    public Dictionary<int, string> weaponInfoIndexes;

    void Awake()
    {
        // Only the first instance publishes itself and loads data; later ones leave instance
        // unchanged.
        if (instance == null)
        {
            instance = this;
            Initialize();
        }
    }

	void Start () 
    {
	}

    //Main Methods
    private void Initialize()
    {
        effectMap = new Dictionary<string, int>();
        weaponInfos = new Dictionary<string, WeaponInfo>();
        categoryInfos = new Dictionary<string, CategoryInfo>();
        weaponInfoIndexes = new Dictionary<int, string>();

        purchasedWeapons = new List<string>();
        // Unarmed is added without a definition check or a purchase flag, so it is owned from the
        // start.
        purchasedWeapons.Add("Unarmed");

        // Weapons load before the purchase scan and the category lookups that read weaponInfos.
        // Categories load before updateViewedWeapon asks for an idle state.
        loadWeaponsFromFile();
        loadCategoriesFromFile();

        foreach (KeyValuePair<string, WeaponInfo> entry in weaponInfos)
        {
            if (PlayerPrefs.GetInt(entry.Value.name + "_purchased") == 1)
            {
                purchasedWeapons.Add(entry.Value.name);
            }
        }

        // The stored name must exist in weaponInfos, or the category lookup below throws
        // KeyNotFoundException.
        selectedWeapon = PlayerPrefs.GetString("selectedWeapon", "Unarmed");
        viewedWeapon = selectedWeapon;

        activateWeaponCategory(true);
        updateViewedWeapon();

        loadSoundsFromFile();
    }

    public void getAllWeapons()
    {
        foreach (KeyValuePair<string, WeaponInfo> entry in weaponInfos)
        {
            // Persists a purchase flag for every loaded weapon, so Initialize restores them all on
            // the next run.
            PlayerPrefs.SetInt(entry.Value.name + "_purchased", 1);
            purchasedWeapons.Add(entry.Value.name);
        }
    }

    public void activateWeaponCategory(bool forGame)
    {
        // The shop passes false to preview the viewed weapon's animations. Gameplay passes true to
        // use the equipped one.
        if (!forGame)
        {
            loadedCategory = weaponInfos[viewedWeapon].category;
        }
        else
        {
            loadedCategory = weaponInfos[selectedWeapon].category;
        }
    }

    void loadCategory()
    {
    }

    public void unloadCategory()
    {
        foreach(KeyValuePair<string, AudioClip> entry in sounds)
        {
            // Unloads every clip and empties the dictionary. getHitSound and getSwingSound then
            // throw until sounds are loaded again, which only Initialize does.
            Resources.UnloadAsset(entry.Value);
        }
        sounds.Clear();
    }

    public string getHitAnimationString()
    {
        List<Move> moves = categoryInfos[loadedCategory].moves;
        // Picks from index 1 up to Count-1, then swaps the pick into slot 0. Slot 0 holds the last
        // move and is excluded, so with two or more moves the same move never plays twice in a
        // row.
        int index = Random.Range(1, moves.Count);
        Move move = moves[index];
        moves[index] = moves[0];
        moves[0] = move;
        lastHitAnimation = move;
        return move.hitName;
    }

    public string getGotHitAnimationString()
    {
        // Returns the reaction paired with the last attack; before any attack, a random reaction
        // of the loaded category is used.
        if (lastHitAnimation != null)
        {
            return lastHitAnimation.gotHitName;
        }
        return getRandomGotHitString();
    }
    
    public string getIdleAnimationString(bool isDefault)
    {
        return categoryInfos[loadedCategory].idle;
    }

    public string getRandomGotHitString()
    {
        // Unlike getHitAnimationString, any move can be picked here, including slot 0.
        return categoryInfos[loadedCategory].moves[Random.Range(0, categoryInfos[loadedCategory].moves.Count)].gotHitName;
    }

    void loadWeaponsFromFile()
    {
        // Each text asset is one weapon. Lines start with "Key: " and keys are matched by
        // substring, so the first matching branch wins.
        TextAsset[] assets = Resources.LoadAll<TextAsset>("Weapons/Definitions/Weapons");

        foreach (TextAsset asset in assets)
        {
            WeaponInfo weaponInfo = new WeaponInfo();
            // A file without a Name line keeps null and is skipped below.
            weaponInfo.name = null;
            weaponInfo.nonUpgradableValues = new float[2];
            weaponInfo.upgradableValues = new int[3];

            // Splits on either line ending, whatever the platform's newline.
            foreach (string line in asset.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Contains("Name:"))
                {
                    // Trim runs before Replace, so "  Name: Katana  " becomes "Katana". The name
                    // also becomes the sprite path under Weapons/Sprites.
                    weaponInfo.name = line.Trim().Replace("Name: ", string.Empty);
                    weaponInfo.spritePath = "Weapons/Sprites/" + weaponInfo.name;
                }
                else if (line.Contains("Category:"))
                {
                    weaponInfo.category = line.Trim().Replace("Category: ", string.Empty);
                }
                else if (line.Contains("Price:"))
                {
                    // long.Parse throws on a malformed price, and that aborts the whole load in
                    // Initialize.
                    weaponInfo.price = long.Parse(line.Trim().Replace("Price: ", string.Empty));
                }
                else if (line.Contains("U1:"))
                {
                    // Invariant culture keeps "1.5" parsing the same on devices whose locale uses
                    // a decimal comma.
                    weaponInfo.nonUpgradableValues[0] = float.Parse(line.Trim().Replace("U1: ", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (line.Contains("U2:"))
                {
                    weaponInfo.nonUpgradableValues[1] = float.Parse(line.Trim().Replace("U2: ", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (line.Contains("Index:"))
                {
                    weaponInfo.index = int.Parse(line.Trim().Replace("Index: ", string.Empty));
                }
                else if (line.Contains("Type:"))
                {
                    weaponInfo.type = line.Trim().Replace("Type: ", string.Empty);
                }

            }
            // Upgrade levels come from PlayerPrefs and default to 0 for a weapon never upgraded.
            weaponInfo.upgradableValues[0] = PlayerPrefs.GetInt(weaponInfo.name + "_upgrade0");
            weaponInfo.upgradableValues[1] = PlayerPrefs.GetInt(weaponInfo.name + "_upgrade1");
            weaponInfo.upgradableValues[2] = PlayerPrefs.GetInt(weaponInfo.name + "_upgrade2");

            weaponInfo.range = weaponInfo.upgradableValues[0];
            // Level is the sum of the three upgrades, so it ranges from 0 to 15.
            weaponInfo.level = weaponInfo.upgradableValues[0] + weaponInfo.upgradableValues[1] + weaponInfo.upgradableValues[2];
            // The final range is U1; the value assigned two lines up is replaced here.
            weaponInfo.range = weaponInfo.nonUpgradableValues[0];
            if (weaponInfo.name != null)
            {
                // Dictionary.Add throws on a repeated name or Index, so each must be unique across
                // definition files.
                weaponInfos.Add(weaponInfo.name, weaponInfo);
                weaponInfoIndexes.Add(weaponInfo.index, weaponInfo.name);
            }
        }
    }

    void loadCategoriesFromFile()
    {
        TextAsset[] assets = Resources.LoadAll<TextAsset>("Weapons/Definitions/Categories");

        foreach(TextAsset asset in assets)
        {
            CategoryInfo category = new CategoryInfo();
            category.name = null;
            category.moves = new List<Move>();

            // The state runs 0 (waiting for Name), 1 (waiting for Animations), 2 (reading
            // Hit/GotHit pairs until Idle) and 3 (idle).
            int state = 0;
            // A GotHit line adds the current move object. A Hit with no GotHit after it is never
            // added, and a GotHit before any Hit adds a move with a null hitName.
            Move move = new Move();
            foreach (string line in asset.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                if (state == 0)
                {
                    if (line.Contains("Name:"))
                    {
                        category.name = line.Trim().Replace("Name: ", string.Empty);
                        state = 1;
                    }
                }
                else if (state == 1)
                {
                    if (line.Contains("Animations:"))
                    {
                        state = 2;
                    }
                }
                else if (state == 2)
                {
                    if (line.Contains("Idle:"))
                    {
                        state = 3;
                    }
                    else if (line.Contains("GotHit:"))
                    {
                        move.gotHitName  = line.Trim().Replace("GotHit: ", string.Empty);
                        category.moves.Add(move);
                    }
                    else if (line.Contains("Hit:"))
                    {
                        move = new Move();
                        move.hitName = line.Trim().Replace("Hit: ", string.Empty);
                    }
                }

                // This is a separate if, not an else, so the line that switched to state 3 is read
                // as the idle name in the same pass. Each later line also overwrites idle.
                if (state == 3)
                {
                    category.idle = line.Trim().Replace("Idle: ", string.Empty);
                }
            }

            if (category.name != null)
            {
                categoryInfos.Add(category.name, category);
            }
        }
    }

    private void loadSoundsFromFile()
    {
        AudioClip[] clips = Resources.LoadAll<AudioClip>("Weapons/Sounds");
        sounds = new Dictionary<string, AudioClip>();

        foreach(AudioClip clip in clips)
        {
            // Add throws if two clips share a name.
            sounds.Add(clip.name, clip);
        }
    }

    public bool buyWeapon()
    {
        // The price is that of the viewed weapon, and the soul spend happens inside trySpendSouls.
        // On success the weapon becomes owned, selected and persisted.
        if (EconomyManager.instance.trySpendSouls(weaponInfos[viewedWeapon].price, "Weapon", viewedWeapon, true))
        {
            purchasedWeapons.Add(viewedWeapon);
            selectedWeapon = viewedWeapon;
            PlayerPrefs.SetInt(selectedWeapon + "_purchased", 1);
            ((CarouselShopItem)itemBuyCarousel.items[itemBuyCarousel.currentIndex].carouselItem).lockObject.SetActive(false);
            return true;
        }
        return false;
    }

    public void changeViewedWeapon(bool next)
    {

        // Wrapping uses weaponInfos.Count, so Index values must run from 0 to Count-1 without
        // gaps. With 5 weapons, next from 4 gives 0 and previous from 0 gives 4.
        int viewedIndex = weaponInfos[viewedWeapon].index;
        if (next)
        {
            viewedIndex++;
            if (viewedIndex > weaponInfos.Count - 1)
            {
                viewedIndex = 0;
            }
        }
        else
        {
            viewedIndex--;
            if (viewedIndex < 0)
            {
                viewedIndex = weaponInfos.Count - 1;
            }
        }
        changeViewedWeapon(viewedIndex);
    }

    public void changeViewedWeapon(int index)
    {
        viewedWeapon = weaponInfoIndexes[index];
        // Viewing an owned weapon also equips it. A viewed weapon that differs from the selected
        // one is therefore unowned, and OnWeaponButtonClicked relies on that.
        if (purchasedWeapons.Contains(viewedWeapon))
        {
            selectedWeapon = viewedWeapon;
        }
        activateWeaponCategory(false);
        updateViewedWeapon();
    }

    public void updateViewedWeapon()
    {
        // The previous sprite is unloaded before the next one is loaded, which keeps a single
        // weapon sprite resident for the preview.
        Resources.UnloadAsset(viewedWeaponSprite.sprite);
        viewedWeaponSprite.sprite = Resources.Load<Sprite>(weaponInfos[viewedWeapon].spritePath);

        if (UIPlayerChaser.instance != null)
        {
            // Long weapons shift the chasing UI by 5 units and Thunderstorm by 3; all others get
            // no shift.
            if (weaponInfos[viewedWeapon].category.Equals("Spear") || viewedWeapon.Equals("Moonfury") || viewedWeapon.Equals("Naginata"))
            {
                UIPlayerChaser.instance.offset = 5f;
            }
            else if(viewedWeapon.Equals("Thunderstorm"))
            {
                UIPlayerChaser.instance.offset = 3f;
            }
            else
            {
                UIPlayerChaser.instance.offset = 0f;
            }
        }

        // Spears draw above the player with sorting order 1; other weapons draw at 0.
        if (weaponInfos[viewedWeapon].category.Equals("Spear"))
        {
            viewedWeaponSprite.sortingOrder = 1;
        }
        else
        {
            viewedWeaponSprite.sortingOrder = 0;
        }

        viewedPlayerAnimator.CrossFade(getIdleAnimationString(true), 0.1f);
    }

    public void updateSelectedWeapon(SpriteRenderer weaponRenderer)
    {
        // Points loadedCategory back at the equipped weapon, so in-game animations stop following
        // the shop preview.
        activateWeaponCategory(true);
        realWeaponSprite = weaponRenderer;
        Resources.UnloadAsset(weaponRenderer.sprite);
        weaponRenderer.sprite = Resources.Load<Sprite>(weaponInfos[selectedWeapon].spritePath);

        if (weaponInfos[selectedWeapon].category.Equals("Spear"))
        {
            weaponRenderer.sortingOrder = 1;
        }
        else
        {
            weaponRenderer.sortingOrder = 0;
        }

        // The collider starts at the player and reaches the weapon's range. For range 4, the
        // offset x is 2 and the size x is 4, covering 0 to 4 locally.
        CharacterController.player.rangeCollider.offset = new Vector2(weaponInfos[selectedWeapon].range/2, CharacterController.player.rangeCollider.offset.y);
        CharacterController.player.rangeCollider.size = new Vector2(weaponInfos[selectedWeapon].range, CharacterController.player.rangeCollider.size.y);

        PlayerPrefs.SetString("selectedWeapon", selectedWeapon);

        // Adds a new disabled bouncy collider each call, to be enabled when the weapon is dropped.
        preparePolygon();
    }
	
    public void OnWeaponButtonClicked()
    {
        WeaponInfo weaponInfo = weaponInfos[viewedWeapon];
        // An unowned weapon opens a purchase prompt or a shortfall message, and the owned,
        // equipped one opens the upgrade popup.
        if (!viewedWeapon.Equals(selectedWeapon))
        {
            if (EconomyManager.instance.hasEnoughSouls(weaponInfo.price))
            {
                WeaponBuyPopup.instance.text.text = "Do you want to buy " + weaponInfo.name + " for " + weaponInfo.price + " Souls?";
                WeaponBuyPopup.instance.open();
            }
            else
            {
                NotEnoughSoulsPopup.instance.text.text = "You need " + weaponInfo.price + " Souls to buy " + weaponInfo.name;
                NotEnoughSoulsPopup.instance.open();
            }
        }
        else
        {
            for (int i = 0; i < 3; ++i)
            {
                int cost = getUpgradeCost(i);
                if (cost == -1)
                {
                    UpgradeItemPopup.weaponInstance.prices[i].text = "MAXED";
                }
                else
                {
                    UpgradeItemPopup.weaponInstance.prices[i].text = cost.ToString();
                }
                // The bar shows the level out of 5; level 3 fills 0.6.
                UpgradeItemPopup.weaponInstance.fills[i].fillAmount = weaponInfo.upgradableValues[i] / 5f;
            }

            UpgradeItemPopup.weaponInstance.open();
        }
    }

    public bool isOwned(string weaponName)
    {
        if (purchasedWeapons.Contains(weaponName))
        {
            return true;
        }
        return false;
    }

    public bool upgradeWeaponProperty(int index)
    {
        WeaponInfo weaponInfo = weaponInfos[viewedWeapon];
        // Level 5 is the cap. Past it the method returns false without any message.
        if (weaponInfo.upgradableValues[index] < 5)
        {
            int cost = getUpgradeCost(index);
            // The cost is computed before the level rises, so it is the price of reaching the next
            // level.
            if (EconomyManager.instance.trySpendSouls(cost, "WeaponUpgrade", "weaponProperty" + index, true))
            {
                weaponInfo.upgradableValues[index]++;

                CarouselShopItem item = (CarouselShopItem)itemBuyCarousel.items[itemBuyCarousel.currentIndex].carouselItem;
                // The shop item's star bars for the three upgrades begin at index 3.
                item.stars[index + 3].fillAmount = weaponInfo.upgradableValues[index] / 5f;
                PlayerPrefs.SetInt(weaponInfo.name + "_upgrade" + index, weaponInfo.upgradableValues[index]);

                // The cost is recomputed after the increase to show the next price, or MAXED once
                // level 5 is reached.
                cost = getUpgradeCost(index);
                if (cost == -1)
                {
                    UpgradeItemPopup.weaponInstance.prices[index].text = "MAXED";
                }
                else
                {
                    UpgradeItemPopup.weaponInstance.prices[index].text = getUpgradeCost(index).ToString();
                }
                UpgradeItemPopup.weaponInstance.fills[index].fillAmount = weaponInfo.upgradableValues[index] / 5f;
                return true;
            }
            else
            {
                NotEnoughSoulsPopup.instance.text.text = "You need " + cost + " Souls to upgrade";
                NotEnoughSoulsPopup.instance.open();
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public int getUpgradeCost(int index)
    {
        // Cost is based on the selected weapon's levels and U2.
        int currentValue = weaponInfos[selectedWeapon].upgradableValues[index];
        // Growth base is U2 + 1, truncated. U2 = 1 gives base 2.
        int power = (int)(weaponInfos[selectedWeapon].nonUpgradableValues[1] + 1f);
        
        if (currentValue == 5)
        {
            return -1;
        }
        // With base 2, level 0 costs 100 × 2¹ = 200 and level 4 costs 100 × 2⁵ = 3200. Level 5
        // returns -1, which callers show as MAXED.
        return (100 * ((int)Mathf.Pow(power, currentValue + 1)));
    }


    public void dropWeapon()
    {
        // Unarmed has no sprite to drop.
        if (!selectedWeapon.Equals("Unarmed"))
        {
            polygon.enabled = true;
            // Physics is added at drop time only; side 1 throws the weapon left at 10 to 19 units
            // per second, also upward by 10 to 19.
            Rigidbody2D body = realWeaponSprite.gameObject.AddComponent<Rigidbody2D>();
            body.AddTorque(Random.Range(-200, 200));
            body.gravityScale = 15f;
            body.mass = 5;
            body.drag = 0;
            body.velocity = new Vector2(-CharacterController.player.side * Random.Range(10, 20), Random.Range(10, 20));
            // Reparenting detaches the weapon from the player so it falls on its own.
            realWeaponSprite.transform.parent = GameManager.instance.mainObject.transform;
        }
    }

    public void copyAndDropWeapon()
    {
        CharacterController.player.anim.Play("special_stagger");

        if (!selectedWeapon.Equals("Unarmed"))
        {
            // A clone falls instead of the real weapon. It is drawn behind the player at order -1,
            // and the real sprite is hidden and detached.
            copiedWeapon = (GameObject)Instantiate(realWeaponSprite.gameObject, realWeaponSprite.gameObject.transform.position, realWeaponSprite.gameObject.transform.rotation);
            copiedWeapon.GetComponent<SpriteRenderer>().sortingOrder = -1;
            copiedWeapon.GetComponent<PolygonCollider2D>().enabled = true;
            Rigidbody2D body = copiedWeapon.AddComponent<Rigidbody2D>();
            body.AddTorque(Random.Range(-200, 200));
            body.gravityScale = 15f;
            body.mass = 5;
            body.drag = 0;
            realWeaponSprite.transform.parent = GameManager.instance.mainObject.transform;
            realWeaponSprite.gameObject.SetActive(false);
            // After one second the clone loses its rigidbody and collider, so it stays where it
            // landed until destroyCopiedWeapon.
            Invoke("destroyRigidbodyOfCopiedWeapon", 1f);
        }
    }

    public void preparePolygon()
    {
        // Every call adds another collider to the current weapon object.
        polygon = realWeaponSprite.gameObject.AddComponent<PolygonCollider2D>();
        polygon.sharedMaterial = GameManager.instance.bouncyMaterial;
        polygon.enabled = false;
    }

    public void destroyRigidbodyOfCopiedWeapon()
    {
        Destroy(copiedWeapon.GetComponent<Rigidbody2D>());
        Destroy(copiedWeapon.GetComponent<PolygonCollider2D>());
    }

    public void destroyCopiedWeapon()
    {
        if (copiedWeapon != null)
        {
            Destroy(copiedWeapon);
        }
    }

    public void playEffect()
    {
        try
        {
            string moveName = lastHitAnimation.hitName;
            string category = weaponInfos[selectedWeapon].category;
            
            //-1: do not play
            //0: thrust effect
            //1: slash effect

            int index = 1;

            if (effectMap.ContainsKey(moveName + "_" + category))
            {
                index = effectMap[moveName + "_" + category];
            }
            else
            {
                // Pieces are scanned in order and the first match decides. For example, a move
                // named x_pierce_bash yields 0.
                string[] splitName = moveName.Split('_');
                if (category.Equals("Unarmed"))
                {
                    index = 1;
                }
                else
                {
                    foreach (string piece in splitName)
                    {
                        if (piece.Equals("pierce"))
                        {
                            index = 0;
                            break;
                        }
                        else if (piece.Equals("bash") || piece.Equals("slash"))
                        {
                            index = 1;
                            break;
                        }
                    }
                }
                if (index != -1)
                {
                    effectMap.Add(moveName + "_" + category, index);
                }
            }

            if (index != -1)
            {
                // Both effects are parked far off screen first, so only the chosen one is visible.
                effectList[0].transform.position = new Vector3(9999f, 9999f, 0f);
                effectList[1].transform.position = new Vector3(9999f, 9999f, 0f);
                effectList[index].speed = 1f;

                if (index == 0)
                {
                    // Thrust rides on the weapon, placed along its local y at range / 1.2 (range 3
                    // gives 2.5) and scaled 1.5 times the prefab.
                    effectList[index].transform.SetParent(realWeaponSprite.transform);
                    effectList[index].transform.localPosition = new Vector3(0f, weaponInfos[selectedWeapon].range / 1.2f, 0f);
                    effectList[index].transform.localScale = effectListPrefabs[index].transform.localScale * 1.5f;
                    effectList[index].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90f));
                }
                else if (index == 1)
                {
                    effectList[index].transform.localScale = effectListPrefabs[index].transform.localScale * 2f;
                    // Slash is placed in world space one range in front of the player on its
                    // facing side, and turned half a turn from the rotator.
                    effectList[index].transform.position = CharacterController.player.transform.position + new Vector3(weaponInfos[selectedWeapon].range * CharacterController.player.side, 0f, 0f);
                    effectList[index].transform.rotation = Quaternion.Euler(CharacterController.player.effectRotator.transform.rotation.eulerAngles + new Vector3(0, 0, 180f));
                }

                // Playback starts 20% into the clip.
                effectList[index].Play("play", 0, 0.2f);
            }
        }
        catch(System.Exception e)
        {
            // Failures here are reported to GameAnalytics as debug errors and are not thrown, such
            // as no attack yet or effects not initialized.
            GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityDebug, e.ToString());
        }
    }

    public void clearEffects()
    {
        try
        {
            effectList[0].transform.position = new Vector3(9999f, 9999f, 0f);
            effectList[1].transform.position = new Vector3(9999f, 9999f, 0f);
        }
        catch (System.Exception e)
        {
            GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityDebug, e.ToString());
        }
    }

    public void hitMoment()
    {
        // Re-aims the slash effect to the rotator's current angle when the blow lands.
        effectList[1].transform.rotation = Quaternion.Euler(CharacterController.player.effectRotator.transform.rotation.eulerAngles + new Vector3(0, 0, 180));
    }

    public int drainSouls(bool effectKill = false)
    {
        WeaponInfo weaponInfo = weaponInfos[selectedWeapon];
        // Base gain is 2^U2 truncated; U2 = 3 gives 8 souls.
        int souls = (int)Mathf.Pow(2, weaponInfo.nonUpgradableValues[1]);
        int draining = Random.Range(0, 100);
        // The percent chance is the hat's third value plus 5 per first-upgrade level. Hat 3 with
        // level 2 gives 13%, since the roll runs from 0 to 99; a success doubles the gain.
        if (draining < HatManager.instance.hatInfos[HatManager.instance.selectedHat].upgradableValues[2] + weaponInfo.upgradableValues[0] * 5)
        {
            AudioManager.instance.playDrain();
            souls *= 2;
            if (!effectKill)
            {
                UIManager.instance.newFloatingText("", 4);
            }
        }
        return souls;
    }

    public void checkBerserk()
    {
        WeaponInfo weaponInfo = weaponInfos[selectedWeapon];
        // The chance is the hat's third value plus 2 per second-upgrade level. On success every
        // NPC on the side the player faces is killed with lightning.
        if (Random.Range(0, 100) < HatManager.instance.hatInfos[HatManager.instance.selectedHat].upgradableValues[2] + weaponInfo.upgradableValues[1] * 2)
        {
            AudioManager.instance.playLightning();
            CharacterController.player.lastHitProcced = true;
            NpcGenerator generator = CharacterController.player.leftGenerator;
            if (CharacterController.player.side == 1)
            {
                generator = CharacterController.player.rightGenerator;
            }
            // The loop never removes entries itself, so it ends only if killed(true) shrinks
            // generator.npcs.
            while (generator.npcs.Count > 0)
            {
                DemoScript.instance.lightningEffect(CharacterController.player.transform.position, generator.npcs[0].transform.position);
                generator.npcs[0].killed(true);
            }
        }        
    }

    public void checkSlowTime()
    {
        WeaponInfo weaponInfo = weaponInfos[selectedWeapon];
        // The chance is the hat's third value plus 1 per third-upgrade level.
        if (Random.Range(0, 100) < HatManager.instance.hatInfos[HatManager.instance.selectedHat].upgradableValues[2] + weaponInfo.upgradableValues[2])
        {
            AudioManager.instance.playSlow();
            // The string form is used so the running slow can be stopped by name. Restarting
            // resets its full duration instead of stacking.
            StopCoroutine("timeSlow");
            StartCoroutine("timeSlow");
        }
    }

    public void endEffects()
    {
        // This stops every coroutine on this component, then restores the normal color and time
        // scale.
        StopAllCoroutines();
        CameraManager.instance.toggleGrayscale(false, new Color(0.5f, 1f, 0.5f, 0.4f));
        Time.timeScale = 1f;
    }

    public IEnumerator timeSlow()
    {
        UIManager.instance.newFloatingText("", 3);
        CameraManager.instance.toggleGrayscale(true, new Color(0.5f, 1f, 0.5f, 0.4f));
        // Time.time is scaled, so the slowdown lasts longer in real seconds than
        // Constants.slowDuration.
        var duration = Time.time + Constants.slowDuration;
        while (Time.time < duration)
        {
            // The slow scale is reapplied each frame, except while paused, so the slowdown resumes
            // after an unpause.
            if (!UIManager.instance.paused)
            {
                Time.timeScale = Constants.slowAmount;
            }
            // Yielding any value waits one frame.
            yield return false;
        }
        CameraManager.instance.toggleGrayscale(false, new Color(0.5f, 1f, 0.5f, 0.4f));
        // Stopping the coroutine early skips this reset; endEffects makes it in its place.
        Time.timeScale = 1f;
    }

    public void initializeEffects()
    {
        // Earlier instances are destroyed before new ones are made, so repeated calls don't pile
        // up effects.
        if (effectList != null)
        {
            for (int i = 0; i < effectList.Length; ++i)
            {
                if (effectList[i] != null)
                {
                    Destroy(effectList[i].gameObject);
                }
            }
        }

        effectList = new Animator[effectListPrefabs.Length];
        for (int i = 0; i < effectListPrefabs.Length; ++i)
        {
            effectList[i] = Instantiate(effectListPrefabs[i]);
        }
    }

    public AudioClip getHitSound()
    {
        // The key is the type in lower case, then "_0" and a digit from 1 to 3. Type Blade gives
        // blade_01 to blade_03.
        return sounds[weaponInfos[selectedWeapon].type.ToLower() + "_0" + Random.Range(1, 4)];
    }

    public AudioClip getSwingSound()
    {
        // Swing clips add an "s_" prefix and use digits 1 to 5.
        return sounds["s_" + weaponInfos[selectedWeapon].type.ToLower() + "_0" + Random.Range(1, 6)];
    }
}

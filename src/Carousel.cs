/*
 * Builds a horizontal shop carousel of weapon or hat buttons and drives its scroll-wheel look.
 * InstantiateWeapons or InstantiateHats clears the children, spawns one prefab button per
 * catalogue entry in reverse order, fills its texts and stars, and places this container so slot
 * currentIndex sits at the canvas centre. Moving turns the container's offset from the canvas into
 * each nearby slot's distance from centre, shrinking and pulling in slots by that distance and
 * taking the slot within half a spacing as current. Update eases the container back onto the
 * current slot while the primary mouse button is up, and OnNewItem reports each newly centred slot
 * to the matching manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class Carousel : MonoBehaviour
{

    public int count;
    public int os;

    public bool isItemNativeSize;
    public bool isOverlayNativeSize;
    public bool isContainerNativeSize;

    public bool useContainer;
    public bool useOverlay;

    public float itemFade;
    public float overlayFade;
    public float containerFade;

    public Sprite containerSprite;
    public Sprite overlaySprite;

    public int itemWidth;
    public int itemHeight;

    public int containerWidth;
    public int containerHeight;

    public int overlayWidth;
    public int overlayHeight;

    /// <summary>
    /// Spacing between slots in reference pixels; every use multiplies it by screenRatio.
    /// </summary>
    public float width = 200;
    /// <summary>
    /// Sets the falloff: a slot's scale reaches zero at a distance of 500 * radius * screenRatio
    /// from centre.
    /// </summary>
    public float radius = 3;

    [System.Serializable]
    public class item
    {
        public Image overlayImage;
        public Image containerImage;
        public Image itemImage;
        public CarouselItem carouselItem;
        public Button button;

        /// <summary>
        /// The button must carry a CarouselItem component, whose three images are cached here.
        /// </summary>
        public item(Button button)
        {

            this.button = button;
            carouselItem = button.GetComponent<CarouselItem>();
            overlayImage = carouselItem.overlay;
            containerImage = carouselItem.container;
            itemImage = carouselItem.item;

        }

    }


    /// <summary>
    /// Slot 0 holds the entry with the highest dictionary key, because the instantiate methods fill
    /// the array in reverse.
    /// </summary>
    public item[] items;
    public Sprite[] sprites;

    public Button buttonPrefab;
    public Image container;
    public Image overlay;
    public float height;

    public GameObject canvas;

    public bool containerInfo;
    public bool itemInfo;
    public bool overlayInfo;
    public bool generalInfo;

    /// <summary>
    /// An index into items, not a catalogue index; the catalogue index is read from the slot's
    /// carouselItem.index.
    /// </summary>
    public int currentIndex;
    public int previousIndex;
    public int startingIndex;

    public ScrollRect scroller;

    public float screenRatio;

    /// <summary>
    /// Added to every slot's x after scaling by screenRatio, shifting the whole row sideways.
    /// </summary>
    public float offset;

    /// <summary>
    /// Set to "weapon" or "hat" by the instantiate methods; OnNewItem uses it to pick a manager.
    /// </summary>
    public string type;

    void Start()
    {


        // Scales all width-based distances to the screen: a 1900-pixel-wide screen gives 2, so a
        // spacing of 200 becomes 400.
        screenRatio = Screen.width/950f;

        InstantiateWeapons(WeaponManager.instance.weaponInfoIndexes);

        // Hides the whole scroller right after the weapon slots are built.
        this.transform.parent.gameObject.SetActive(false);

    }

    public void Moving()
    {
        if (canvas == null)
        {
            canvas = GameObject.Find("Scroller");
        }
        // InstantiateWeapons and Update place the container at canvas x + currentIndex * spacing,
        // so once settled this equals currentIndex * spacing.
        float containerPosition = this.transform.position.x - canvas.transform.position.x;

        for (int i = 0; i < items.Length; i++)
        {
            item slot = items[i];

            // Only the current slot and its direct neighbours are laid out, so currentIndex can
            // move by at most one slot per call.
            if (Mathf.Abs(i - currentIndex) < 2)
            {

                items[i].button.gameObject.SetActive(true);

                // Distance of slot i from centre; with spacing 200 and containerPosition 400, slot
                // 2 gets 0, slot 1 gets 200 and slot 3 gets -200. The x set below is distance *
                // scale + canvas x + offset * screenRatio, so outer slots crowd inward.
                float correctedPosition = -(i * (width * screenRatio) - (containerPosition));

                // Scale and fade
                slot.button.transform.localScale = (new Vector2(1, 1) * (1f - Mathf.Abs(correctedPosition) / (500 * radius * screenRatio)));
                // With radius 3 and screenRatio 1 the scale is 1 - |d| / 1500, so d = 200 gives
                // about 0.87; past |d| = 1200 the scale would drop below 0.2 and is zeroed
                // instead.
                if (slot.button.transform.localScale.x < 0.2f)
                {
                    slot.button.transform.localScale = Vector2.zero;
                }

                // Current index
                if (correctedPosition < (width * screenRatio) / 2 && correctedPosition > - (width * screenRatio) / 2)
                {
                    // Chosen when the distance lies strictly within half a spacing, so -100 < d <
                    // 100 for spacing 200.
                    currentIndex = i;
                    // OnNewItem fires once per change because previousIndex is updated only after
                    // this check.
                    if (currentIndex != previousIndex)
                    {
                        OnNewItem();
                    }
                     previousIndex = currentIndex;
                    // The last sibling is drawn above the others, keeping the centred slot on top.
                    slot.button.transform.SetAsLastSibling();
                }
                
                // Moving
                slot.button.transform.position = new Vector2(correctedPosition * (1f - Mathf.Abs(correctedPosition) / (500 * radius * screenRatio)) + canvas.transform.position.x + offset * screenRatio, slot.button.transform.position.y);

            }
            else
            {
                items[i].button.gameObject.SetActive(false);
            }
        }

    }


    public void Update()
    {
        if (scroller == null)
        {
            // Fetched lazily from the parent, as in the instantiate methods.
            scroller = this.transform.parent.GetComponent<ScrollRect>();
        }

        // While the button is held the container is left to the drag; on release it glides so that
        // slot currentIndex sits at the canvas centre.
        if (!Input.GetMouseButton(0))
        {
            float containerPosition = - canvas.transform.position.x;
            float correctedPosition = (currentIndex * (width* screenRatio) - (containerPosition));
            // A factor of deltaTime * 20 covers about a third of the remaining gap per frame at 60
            // fps, an easing that slows as it nears the target.
            this.transform.position = Vector2.Lerp(this.transform.position, new Vector2(correctedPosition, this.transform.position.y), Time.deltaTime*20);
        }
    }

    public void Instantiate()
    {


    }

    public void InstantiateWeapons(Dictionary<int, string> weaponInfoIndexes)
    {

        type = "weapon";
        count = weaponInfoIndexes.Count;
        // Slot k holds the entry keyed count - 1 - k, so this mirror maps startingIndex to its
        // slot: count 5 and startingIndex 1 give currentIndex 3.
        startingIndex = WeaponManager.instance.weaponInfos[WeaponManager.instance.viewedWeapon].index;
        currentIndex = count - startingIndex - 1;

        if (scroller == null)
        {
            scroller = this.transform.parent.GetComponent<ScrollRect>();
        }

        if (canvas == null)
        {
            canvas = GameObject.Find("Scroller");
        }


        // Destroying children during the foreach shifts the child list, so one pass can skip some;
        // the while repeats until none remain.
        while(this.transform.childCount > 0)
        {
            foreach (Transform child in this.transform)
            {
                DestroyImmediate(child.gameObject);
            }
        }


        // The dictionary is read with keys 0 to Count - 1, so every key in that range must exist.
        items = new item[weaponInfoIndexes.Count];
        buttonPrefab = Resources.Load<Button>("Prefabs/carouselButtonWeapon");

        for (int i = items.Length - 1; i >= 0; i--)
        {
            WeaponManager.WeaponInfo weaponInfo = WeaponManager.instance.weaponInfos[weaponInfoIndexes[i]];


            // The prefab must carry a CarouselShopItem, since the item constructor reads a
            // CarouselItem and the cast below needs the derived type.
            items[items.Length - i - 1] = new item(Instantiate(buttonPrefab));
            items[items.Length - i - 1].button.transform.SetParent(this.transform);
            items[items.Length - i - 1].button.transform.SetAsFirstSibling();

            items[items.Length - i - 1].button.name = "carouselItem" + weaponInfo.name;

            items[items.Length - i - 1].button.transform.position = new Vector3(canvas.transform.position.x, scroller.transform.position.y) + new Vector3(width * screenRatio * i, 0);
            items[items.Length - i - 1].button.transform.SetAsLastSibling();


            CarouselShopItem carouselItem = (CarouselShopItem)items[items.Length - i - 1].carouselItem;
            carouselItem.title.text = weaponInfo.category;
            carouselItem.name.text = weaponInfo.name;
            // Each star's fill is the value divided by a fixed divisor; star 2 is not set here.
            carouselItem.stars[0].fillAmount = weaponInfo.nonUpgradableValues[0] / 16.7f;
            carouselItem.stars[1].fillAmount = weaponInfo.nonUpgradableValues[1] / 5f;
            carouselItem.stars[3].fillAmount = weaponInfo.upgradableValues[0] / 5f;
            carouselItem.stars[4].fillAmount = weaponInfo.upgradableValues[1] / 5f;
            carouselItem.stars[5].fillAmount = weaponInfo.upgradableValues[2] / 5f;

            // Owned entries hide the lock; others show their price instead.
            if (WeaponManager.instance.isOwned(weaponInfo.name))
            {
                carouselItem.lockObject.SetActive(false);
            }
            else
            {
                carouselItem.price.text = weaponInfo.price.ToString();
            }


            // This catalogue index is what OnNewItem passes to the manager.
            items[items.Length - i - 1].carouselItem.index = weaponInfo.index;

            // This is the button's own transform, so each new slot ends up first and slot 0 ends
            // up last among the siblings.
            carouselItem.transform.SetAsFirstSibling();
        }



        float containerPosition = -canvas.transform.position.x;

        // Centres slot currentIndex on the canvas, where Update snaps. Moving then reads currentIndex back
        // from this position.
        float correctedPosition = currentIndex * (width * screenRatio) - (containerPosition);
        this.transform.position = new Vector2(correctedPosition, this.transform.position.y);

        // Moves slots 0 to count - currentIndex - 1 to the end of the sibling list in that order;
        // Moving then raises the centred slot.
        for (int i = 0; i < count - currentIndex; i++)
        {
            items[i].button.transform.SetAsLastSibling();
        }

        // Lays out the centre and neighbours and fires OnNewItem if currentIndex differs from
        // previousIndex.
        Moving();

    }


    /// <summary>
    /// Mirrors InstantiateWeapons with HatManager data, the hat prefab, a blank title and star 0
    /// divided by 5.
    /// </summary>
    public void InstantiateHats(Dictionary<int, string> hatInfoIndexes)
    {
        type = "hat";
        count = hatInfoIndexes.Count;
        startingIndex = HatManager.instance.hatInfos[HatManager.instance.viewedHat].index;
        currentIndex = count - startingIndex - 1;

        if (scroller == null)
        {
            scroller = this.transform.parent.GetComponent<ScrollRect>();
        }

        if (canvas == null)
        {
            canvas = GameObject.Find("Scroller");
        }


        while (this.transform.childCount > 0)
        {
            foreach (Transform child in this.transform)
            {
                DestroyImmediate(child.gameObject);
            }
        }


        items = new item[hatInfoIndexes.Count];
        buttonPrefab = Resources.Load<Button>("Prefabs/carouselButtonHat");

        for (int i = items.Length - 1; i >= 0; i--)
        {
            HatManager.HatInfo hatInfo = HatManager.instance.hatInfos[hatInfoIndexes[i]];


            items[items.Length - i - 1] = new item(Instantiate(buttonPrefab));
            items[items.Length - i - 1].button.transform.SetParent(this.transform);
            items[items.Length - i - 1].button.transform.SetAsFirstSibling();

            items[items.Length - i - 1].button.name = "carouselItem" + hatInfo.name;

            items[items.Length - i - 1].button.transform.position = new Vector3(canvas.transform.position.x, scroller.transform.position.y) + new Vector3(width * screenRatio * i, 0);
            items[items.Length - i - 1].button.transform.SetAsLastSibling();
            
            CarouselShopItem carouselItem = (CarouselShopItem)items[items.Length - i - 1].carouselItem;
            carouselItem.title.text = string.Empty;
            carouselItem.name.text = hatInfo.name;
            carouselItem.stars[0].fillAmount = hatInfo.nonUpgradableValues[0] / 5f;
            carouselItem.stars[1].fillAmount = hatInfo.nonUpgradableValues[1] / 5f;
            carouselItem.stars[3].fillAmount = hatInfo.upgradableValues[0] / 5f;
            carouselItem.stars[4].fillAmount = hatInfo.upgradableValues[1] / 5f;
            carouselItem.stars[5].fillAmount = hatInfo.upgradableValues[2] / 5f;

            if (HatManager.instance.isOwned(hatInfo.name))
            {
                carouselItem.lockObject.SetActive(false);
            }
            else
            {
                carouselItem.price.text = hatInfo.price.ToString();
            }


            items[items.Length - i - 1].carouselItem.index = hatInfo.index;

            carouselItem.transform.SetAsFirstSibling();
        }



        float containerPosition = -canvas.transform.position.x;

        float correctedPosition = currentIndex * (width * screenRatio) - (containerPosition);
        this.transform.position = new Vector2(correctedPosition, this.transform.position.y);

        for (int i = 0; i < count - currentIndex; i++)
        {
            items[i].button.transform.SetAsLastSibling();
        }

        Moving();

    }

    /// <summary>
    /// Plays the scroll sound on every change; a type other than "weapon" or "hat" gets only the
    /// sound.
    /// </summary>
    public void OnNewItem()
    {
        AudioManager.instance.playScrollSound();
        if (type == "weapon")
        {
            WeaponManager.instance.changeViewedWeapon(items[currentIndex].carouselItem.index);
        }
        else if(type == "hat")
        {
            HatManager.instance.changeViewedHat(items[currentIndex].carouselItem.index);
        }
    }

}

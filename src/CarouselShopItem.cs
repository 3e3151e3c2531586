/*
 * Extends a carousel slot with the shop texts, lock object, price and stars that Carousel fills;
 * its two methods pass clicks to the weapon or hat manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarouselShopItem : CarouselItem
{


    public Text title;
    public Text name;

    public Text prop1;
    public Text prop2;
    public Text prop3;
    public Text prop4;
    public Text prop5;
    public Text prop6;

    public GameObject lockObject;
    public Text price;

    public Image[] stars;


    public void weaponButton()
    {
        WeaponManager.instance.OnWeaponButtonClicked();
    }


    public void hatButton()
    {
        HatManager.instance.OnHatButtonClicked();
    }

}

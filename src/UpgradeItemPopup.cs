/*
 * Popup for upgrading a hat or weapon stat; isHat selects which static slot it fills in Awake, and
 * the buttons pass a stat index to the matching manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;
public class UpgradeItemPopup : UIPopup{
	public static UpgradeItemPopup hatInstance, weaponInstance;
    public bool isHat;
	public Text[] prices;
	public Image[] fills;

	/// <summary>
	/// Replaces the empty Awake of UIScreen; isHat must already be set, e.g. in the Inspector, when
	/// Awake runs.
	/// </summary>
	protected override void Awake (){
		if(isHat)
			hatInstance = this;
		else
			weaponInstance = this;
	}

	public void upgradeWeaponStat(int index){
		WeaponManager.instance.upgradeWeaponProperty (index);
	}

	public void upgradeHatStat(int index){
		HatManager.instance.upgradeHatProperty (index);
    }
}

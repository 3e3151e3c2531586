/*
 * Confirmation popup stored in the static instance; Yes buys the weapon through WeaponManager,
 * then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;
public class WeaponBuyPopup : UIPopup{

	public static WeaponBuyPopup instance;

	protected override void Awake (){
		instance = this;
	}

	public override void pressedYes (){
		WeaponManager.instance.buyWeapon ();
		close ();
	}
}

/*
 * Relays Hit and HitComplete calls received on this object to the CharacterController on its
 * parent, resolved once in Start.
 */
using UnityEngine;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using UnityEngine.SocialPlatforms;
using ChartboostSDK;
using System.Security.Cryptography.X509Certificates;
using GameAnalyticsSDK;
public class RigCommands : MonoBehaviour {
	private CharacterController controller;

	void Start () {
		// The parent must carry a CharacterController; a call arriving before Start finds
		// controller unset.
		controller = transform.parent.GetComponent<CharacterController> ();
	}
	
	void Update () {
	
	}

    public void Hit()
    {
        controller.animHit();
    }

    public void HitComplete()
    {
        controller.animHitComplete();
    }

}

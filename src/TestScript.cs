/*
 * Pressing Escape shows the leaderboard overlay, first starting sign-in through the Google Play
 * cloud provider when not signed in; Start schedules one local notification.
 */
using UnityEngine;
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.Internal;
using Trollpants.CloudOnce.Internal.Providers;
public class TestScript : MonoBehaviour{

    void Start(){
        EtceteraAndroid.scheduleNotification(5L, "Title", "Text", "Text", "id", -1);
    }

    void Update (){
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Cloud.Provider.IsSignedIn)
                Cloud.Provider.Leaderboards.ShowOverlay();
            else
            {
                CloudServiceSingletonBase<GooglePlayGamesCloudProvider>.Instance.IsGuestUserDefault = false;
                // Subscribing before Initialize lets a completion raised during Initialize still
                // reach the handler.
                SubscribeEvent();
                Cloud.Provider.Initialize(Cloud.Provider.CloudSaveEnabled);
            }
        }
	}
    private static void OnStartUpComplete(bool success)
    {
        if (success)
            Cloud.Provider.Leaderboards.ShowOverlay();
        // Unsubscribes itself, so the overlay opens only for the sign-in that triggered it.
        Cloud.Provider.OnStartupComplete -= OnStartUpComplete;
    }

    private static void SubscribeEvent()
    {
        // Removing first keeps repeated Escape presses from stacking handlers; removing an absent
        // handler does nothing.
        Cloud.Provider.OnStartupComplete -= OnStartUpComplete;
        Cloud.Provider.OnStartupComplete += OnStartUpComplete;
    }
}

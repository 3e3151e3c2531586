/*
 * On load, starts cloud sign-in if the player isn't already signed in and initializes the store,
 * then shows tip toasts and starts ads.
 */
using UnityEngine;
using Trollpants.CloudOnce;
using Soomla.Store;

public class PluginManager : MonoBehaviour {

    public static bool tutorialShown;
    private void Awake() {
        if (!Cloud.Provider.IsSignedIn) {
            Cloud.Provider.Initialize(false);
        }
        SoomlaStore.Initialize(new Store());
    }
    private void Start() {
        // The static flag shows the welcome toast once per app run, while the tips toast below
        // shows on every Start.
        if (!tutorialShown)
        {
            tutorialShown = true;
            ToastManager.instance.newToast("Welcome to Stick Fight!", 2f);
        }

        //Show "Enable/Disable Tips" message every time the game is loaded.
        ToastManager.instance.newToast("You can disable me by turning off the \"Tips\" from Settings menu", 5f);

        HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
    }
}

/*
 * Coordinates screen changes, the background fade, pause state, floating texts and the
 * Weapons/Hats carousel switch, through one static instance that other managers reach. A non-popup
 * screen opens only after the old screen's close animation reports back through
 * closeAnimationComplete. Each screen remembers the one it replaced, so back navigation and
 * unpausing can return to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
    public UIScreen currentScreen = null;
    public static UIManager instance;

    public UIPopup exitPopUp;
    public UIPopup ratePopup;

    public Animator bgAnimator;

    public Text itemTypeText;
    public Text deviceIdText;

    public Carousel carousel;

    public string itemType = "Weapons";
    private void Awake() {
        // Only the first instance becomes the shared one, and later copies leave it in place.
        if (instance == null) {
            instance = this;
        }
    }
    private void Start() {
        deviceIdText.text = SystemInfo.deviceUniqueIdentifier;

        CameraManager.instance.flash(Color.white, 1.0f);
    }
    private void Update() {

    }
    public void openScreen(UIScreen screen, bool isBack = false) {
        // With a current screen and a non-popup target, the old screen closes and the new one
        // waits for closeAnimationComplete. With no current screen, or with a popup, the new
        // screen opens right away. Back navigation and the game-over screen record no
        // previousScreen.
        if (currentScreen != null && !screen.isPopup) {
            currentScreen.close();
            if(!isBack && screen != gameOverScreen) {
                screen.previousScreen = currentScreen;
            }
        } else {
            screen.receiveOpenMessage();
        }
        if(screen.isPopup) {
            screen.previousScreen = currentScreen;
        }
        currentScreen = screen;
    }
    public void closeAnimationComplete() {
        if (!currentScreen.isPopup) {
            currentScreen.receiveOpenMessage();
        } else {
            currentScreen = currentScreen.previousScreen;
        }
    }
    public Button shopButton;
    public Button scoreButton;

    public void changeItemType()
    {
        // Any value other than "Weapons" switches to Weapons, and the label reads, for example, "<
        // HATS >".
        if (itemType == "Weapons")
        {
                itemType = "Hats";
                carousel.InstantiateHats(HatManager.instance.hatInfoIndexes);
        } else {
            itemType = "Weapons";
            carousel.InstantiateWeapons(WeaponManager.instance.weaponInfoIndexes);
        }
        itemTypeText.text = "< " + itemType.ToUpper() + " >";

    }

    public UIScreen gameOverScreen;

    public void openGameOverScreen() {
        bgFadeIn();
        gameOverScreen.open();
    }

    public UIScreen mainScreen;
    public UIScreen pauseScreen;
    public UIScreen gameScreen;
    public GameObject destroyableUI;
    public GameObject destroyableUI2;

    public FloatingText[] floatingText;
    public Text countdownObj;

    public void bgFadeIn() {
        bgAnimator.Play("FadeIn");
    }
    public void bgFadeOut() {
        bgAnimator.Play("FadeOut");
    }

    public void newFloatingText(string text, int index) {
        floatingText[index].init(text);
    }

    public bool paused = false;
    public void pause() {
        paused = true;
        // This is a tiny positive scale instead of zero, so InputManager ignores input through the
        // paused flag rather than the time check.
        Time.timeScale = 0.0001f;
        pauseScreen.open();
    }

    public void unPause() {
        paused = false;
        countdownObj.text = string.Empty;
        Time.timeScale = 1;
        currentScreen = currentScreen.previousScreen;
    }

    public void setCountdown(string val) {
        countdownObj.text = val;
    }

    public void openRatePopup() {
        ratePopup.open();
    }
}

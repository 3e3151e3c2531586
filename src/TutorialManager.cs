/*
 * Keeps the on/off state of tip toasts, stored in PlayerPrefs under "tutorialOn", and mirrors it
 * on a toggle control. Turning tips off also closes any open toast.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

    public static TutorialManager instance;

    public bool tutorialOn;

    public Toggler tutorialToggler;

    private void Awake() {
        instance = this;
        instantiate();
    }

    public void toggle()
    {
        AudioManager.instance.playButtonSound();
        tutorialOn = !tutorialOn;
        if (tutorialOn) {
            PlayerPrefs.SetInt("tutorialOn", 1);
        } else {
            ToastManager.instance.close();
            PlayerPrefs.SetInt("tutorialOn", 0);
        }
        tutorialToggler.update(tutorialOn);
    }

    public void instantiate(){
        // A missing key reads as 1, so tips start on at first launch. The on state sets the
        // toggle's rotation to 180 degrees and the off state sets it to 0.
        tutorialOn = PlayerPrefs.GetInt("tutorialOn", 1) == 1;
        if(tutorialOn){
            tutorialToggler.animator.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
        } else {
            tutorialToggler.animator.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        }
        tutorialToggler.update(tutorialOn);
    }

    public void itemMenu() {
        ToastManager.instance.close();
        ToastManager.instance.newToast("Click on <Weapons> to open Hats list", 6f);
    }
}

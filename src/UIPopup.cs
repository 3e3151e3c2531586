/*
 * UIScreen for popups: marks itself as a popup after the base setup, closes on Escape while
 * current and open, and leaves pressedYes empty for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;
public class UIPopup : UIScreen{
    public Text text, yesButton, noButton, okButton;

    void Start () {
        base.Start ();
        isPopup = true;
    }

    public virtual void pressedYes(){}

    public virtual void pressedNo(){
        close ();
    }

    public void exitGame(){
        Application.Quit ();
    }

    void Update(){
        // Escape closes the popup directly instead of going through UIScreen.back.
        if(Input.GetKeyDown(KeyCode.Escape) && UIManager.instance.currentScreen == this && isOpen)
            close();
    }
}

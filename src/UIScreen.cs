/*
 * Base for animated UI screens coordinated by UIManager, which tracks the current screen. open
 * routes through UIManager.openScreen, receiveOpenMessage and close play the Open and Close
 * animations, and sendCloseMessage tells UIManager that a close animation finished. back chooses
 * what Escape does from the screen kind.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi;
using Soomla;
public class UIScreen : MonoBehaviour {
    Animator animator;
    public bool isOpen;
    public bool isPopup;
    public bool isGame;
    public bool isGameOver;
    public UIScreen previousScreen;

    protected virtual void Awake() {
        
    }

    public void Start () {
        animator = GetComponent<Animator> ();
        // A screen that starts open registers itself as current; UIManager.instance must exist by
        // Start.
        if (isOpen)
            UIManager.instance.currentScreen = this; 
        if (isGameOver)
            previousScreen = UIManager.instance.mainScreen;
    }

    void Update(){
        if(Input.GetKeyDown(KeyCode.Escape) && UIManager.instance.currentScreen == this && isOpen)
            back();
    }

    public void open(){
        // An already open screen ignores the call, so no sound plays and openScreen is not called
        // again.
        if (!isOpen) {
            AudioManager.instance.playButtonSound ();
            UIManager.instance.openScreen (this, false);
        }
    }

    public void receiveOpenMessage(){
        animator.Play ("Open");
    }

    public void close(){
        AudioManager.instance.playButtonSound ();
        animator.Play ("Close");
    }

    public void sendCloseMessage(){
        UIManager.instance.closeAnimationComplete ();
    }

    public void back(){
        if (UIPlayerChaser.instance != null) {
            UIPlayerChaser.instance.offset = 0f;
        }
        // Checked first, so a game-over screen also marked isGame reloads rather than pausing.
        if (isGameOver) {
            reloadUI ();
        } else if (!isPopup && !isGame) {
            // With no previous screen, or one pointing at itself, Back opens the exit popup
            // instead.
            if (previousScreen != null && previousScreen != this)
                UIManager.instance.openScreen (previousScreen, true);
            else
                UIManager.instance.exitPopUp.open ();
        } else if (isGame)
            UIManager.instance.pause ();
    	else if (isPopup)
    		close ();
    }

    public void bgFadeIn(){
        UIManager.instance.bgAnimator.Play ("FadeIn");
    }

    public void bgFadeOut(){
        UIManager.instance.bgAnimator.Play ("FadeOut");
    }

    public void destroyDestroyableUI(){
        // The destroyable UI is removed only while a game screen is current.
        if(UIManager.instance.currentScreen.isGame){
            Destroy(UIManager.instance.destroyableUI);
            Destroy(UIManager.instance.destroyableUI2);
        }
    }

    public void reloadUI()
    {
        // Reloads the scene at build index 0.
        Application.LoadLevel(0);
    }

    public void unPause(){
        UIManager.instance.unPause ();
    }

    public void setCountdown(string val){
        UIManager.instance.setCountdown (val);
    }
}

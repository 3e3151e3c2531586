/*
 * Drives the main menu with Play's command strings ("wait", "click", "key") and checks what each
 * start reads from PlayerPrefs: the sound, music and tips settings, stats, and a one-time
 * conversion of an older save. It also covers screen navigation with Escape, popups stacked on
 * popups, and the toast queue. Restart reopens the game on the same prefs file, which is how a
 * test proves that a setting or conversion was saved.
 */
using Soomla.Store;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartOpensTheMenuWithSavedSettingsStatsAndPlugins()
    {
        // soundOn 0 turns only the sound toggle off; music has no saved key and stays on. coin and
        // weapon2 are the older keys that the start converts.
        Play.Start(Play.Saved(("soundOn", 0), ("highestScore", 42), ("coin", 300), ("weapon2", 1)));

        Assert.Same(UIManager.instance.mainScreen, UIManager.instance.currentScreen);
        Assert.True(UIManager.instance.mainScreen.isOpen);
        Assert.Equal("off", AudioManager.instance.soundToggler.animator.currentState);
        Assert.Equal("on", AudioManager.instance.musicToggler.animator.currentState);
        Assert.Equal("42", StatManager.instance.highestScoreText.text);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, UIManager.instance.deviceIdText.text);
        // The store assets version and the two printed plugin lines show that the start also
        // brought up the store, ads and cloud plugins.
        Assert.Equal(14, SoomlaStore.Assets.GetVersion());
        Assert.Contains("[ads] started", Play.Printed);
        Assert.Contains("[cloud] initialize", Play.Printed);

        // After 1.5 s the menu clip is the soundtrack and the welcome toast is up; 3 s later a
        // tips toast has replaced it.
        Play.Do("wait 1.5");
        Assert.Same(AudioManager.instance.menuClip, AudioManager.instance.soundtrackSource.clip);
        Assert.StartsWith("Welcome", ToastManager.instance.text.text);
        Play.Do("wait 3");
        Assert.Contains("Tips", ToastManager.instance.text.text);

        // The old save is converted once: its coins become souls and its weapons stay owned.
        Assert.Equal(300, EconomyManager.instance.souls);
        Assert.True(WeaponManager.instance.isOwned("Strike"));
        // 999 in the old coin key is a marker: if the start converted again, souls would no longer
        // be 300.
        PlayerPrefs.SetInt("coin", 999);
        Play.Restart();
        Assert.Equal(300, EconomyManager.instance.souls);
        Assert.True(WeaponManager.instance.isOwned("Strike"));
    }

    [Fact]
    public void SettingsToggleAndAreReadBackAtTheNextStart()
    {
        Play.Start();
        // Both toggles start on, so one click each turns sound and music off and the soundtrack
        // stops.
        Play.Do("wait 1", "click Settings", "wait 1", "click SoundToggle", "click MusicToggle", "wait 2");
        Assert.False(AudioManager.instance.soundOn);
        Assert.Equal("off", AudioManager.instance.soundToggler.animator.currentState);
        Assert.False(AudioManager.instance.soundtrackSource.isPlaying);

        // Switching music back on sets the menu clip and plays it without any wait.
        Play.Do("click MusicToggle");
        Assert.Same(AudioManager.instance.menuClip, AudioManager.instance.soundtrackSource.clip);
        Assert.True(AudioManager.instance.soundtrackSource.isPlaying);

        // Tips off closes the toast on screen.
        Assert.True(ToastManager.instance.isOpen);
        Play.Do("click TipsToggle", "wait 1");
        Assert.False(ToastManager.instance.isOpen);

        // After the restart the saved state is read back: sound off, music on after its second
        // click, and tips off with its toggler showing "off".
        Play.Restart();
        Assert.False(AudioManager.instance.soundOn);
        Assert.True(AudioManager.instance.musicOn);
        Assert.False(TutorialManager.instance.tutorialOn);
        Assert.Equal("off", TutorialManager.instance.tutorialToggler.animator.currentState);
    }

    [Fact]
    public void EscapeGoesBackAndTheExitPopupQuits()
    {
        Play.Start();
        UIManager ui = UIManager.instance;
        // Stats replaces the main screen rather than covering it, so the main screen closes.
        Play.Do("wait 1", "click Stats", "wait 1");
        Assert.Equal("StatsScreen", ui.currentScreen.name);
        Assert.False(ui.mainScreen.isOpen);

        // Escape on a sub-screen returns to the main screen and reopens it.
        Play.Do("key Escape", "wait 1");
        Assert.Same(ui.mainScreen, ui.currentScreen);
        Assert.True(ui.mainScreen.isOpen);

        // Back on the main screen does not return to the screen just left: it asks to quit.
        Play.Do("key Escape", "wait 1");
        Assert.Same(ui.exitPopUp, ui.currentScreen);
        Assert.True(ui.mainScreen.isOpen);
        // The popup covers the menu beneath it: only the popup's buttons can be pressed.
        Assert.False(Commands.Click("Play"));
        // No closes the popup and gives the current screen back to the main screen.
        Play.Do("click ExitPopupNo", "wait 1");
        Assert.Same(ui.mainScreen, ui.currentScreen);
        Assert.False(ui.exitPopUp.isOpen);

        // Yes sets the engine's quit request.
        Play.Do("key Escape", "wait 1", "click ExitPopupYes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void APopupOverAPopupHandsBackInTurn()
    {
        Play.Start();
        UIManager ui = UIManager.instance;
        Play.Do("wait 1", "click Items", "wait 1");
        UIScreen items = ui.currentScreen;
        // Two popups over Items: the exit popup records the souls popup as its previousScreen, and
        // Items stays open beneath both.
        NotEnoughSoulsPopup.instance.open();
        Play.Do("wait 1");
        ui.exitPopUp.open();
        Play.Do("wait 1");
        Assert.Same(NotEnoughSoulsPopup.instance, ui.exitPopUp.previousScreen);
        Assert.True(items.isOpen);

        // Each Escape closes the top popup and returns to the screen it recorded, ending on Items.
        Play.Do("key Escape", "wait 1");
        Assert.Same(NotEnoughSoulsPopup.instance, ui.currentScreen);
        Play.Do("key Escape", "wait 1");
        Assert.Same(items, ui.currentScreen);
        Assert.True(items.isOpen);
    }

    [Fact]
    public void ToastsWaitTheirDelayShowTheirTimeAndStopWithTipsOff()
    {
        Play.Start();
        ToastManager toasts = ToastManager.instance;
        // Any toast on screen is closed first so the queue starts empty.
        toasts.close(true);
        Play.Do("wait 1");
        Assert.False(toasts.isOpen);

        // The first toast waits its 0.5 s delay, so it is hidden at 0.3 s and showing at 0.8 s;
        // after its 1 s on screen the queued second toast follows by 2 s.
        toasts.newToast("first", 1, 0.5f);
        toasts.newToast("second", 1);
        Play.Do("wait 0.3");
        Assert.False(toasts.isOpen);
        Play.Do("wait 0.5");
        Assert.True(toasts.isOpen);
        Assert.Equal("first", toasts.text.text);
        Play.Do("wait 1.2");
        Assert.Equal("second", toasts.text.text);

        // With tips switched off, newToast drops the toast: nothing opens in 3 s and the last text
        // stays.
        toasts.close(true);
        TutorialManager.instance.toggle();
        toasts.newToast("dropped");
        Play.Do("wait 3");
        Assert.False(toasts.isOpen);
        Assert.Equal("second", toasts.text.text);
    }
}

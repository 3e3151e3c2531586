/*
 * Drives a single run of the game as a scene-wide singleton. loadGame resets the run counters,
 * opens the game screen and starts the loadGameMode coroutine, which swaps the background and
 * additively loads scene 1. While the string field state is "playing", Update makes the camera
 * follow the player. Once boss mode is armed and both enemy generators are empty, Update starts
 * loadBossFight, which additively loads scene 2 and hands control to the boss. enemyKilled and
 * bossKilled feed difficulty, score and souls; bossKilled returns to loadGameMode through
 * bossKilledStage2, and gameOver saves stats and submits leaderboard scores.
 */
using System;
using System.Collections;
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.Leaderboards;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; other managers reach this object through it.
    /// </summary>
    public static GameManager instance;
    public CharacterController player;
    /// <summary>
    /// Grows with each kill in enemyKilled, is capped at Constants.endlessMaxDifficulty, and feeds
    /// the cubic score formula there.
    /// </summary>
    public float difficulty;
    public Text gameScoreText;
    public Text gameHighscoreText;
    public string background = "Forest";
    public string gameMode = "Endless";
    /// <summary>
    /// Plain string state machine read by Update. The values used in this class are "UI",
    /// "loading", "playing", "loadingBoss", "loadingBossStage2", "bossFight", "bossFightClosing",
    /// "bossFightLost", "bossFightPrewarm" and the empty string; changeState lets other code set
    /// any value.
    /// </summary>
    public string state = "UI";
    public int currentScore;
    public int soulsCollected;
    public int minionsKilled;
    /// <summary>
    /// Counts kills since the last boss. Reaching the spider boss threshold opens the boss button,
    /// and bossKilled subtracts 120 instead of resetting it, so kills beyond 120 carry over.
    /// </summary>
    public int bossMinionCount;
    public int bossesKilled;
    public int hatBlocks;
    public PhysicsMaterial2D bouncyMaterial;
    public GameObject mainObject;
    public GameObject bossObject;
    public GameObject backgroundObject;
    /// <summary>
    /// Armed by activateBossMode and cleared by newGame and bossKilled; Update starts the boss
    /// fight only while this is true.
    /// </summary>
    public bool bossMode;
    public int currentLevel;
    /// <summary>
    /// True at the start of each run so that loadGameMode shows the tutorial toasts once; it stays
    /// false for the reloads after boss fights.
    /// </summary>
    public bool isFirst;
    public Animator bossButton;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The level index alternates between 0 and 1 across loads; loadBackground reads and
        // advances it.
        this.currentLevel = PlayerPrefs.GetInt("currentLevel", 0);
        AudioManager.instance.playSoundTrack("menu");
        // Runs the save migration only once per device, because convertOldPlayerPrefs sets the
        // flag first.
        if(PlayerPrefs.GetInt("converted", 0) == 0)
            convertOldPlayerPrefs();
    }

    /// <summary>
    /// Migrates the old numbered weaponN flags to named "&lt;weapon&gt;_purchased" keys and
    /// registers each weapon with WeaponManager. It then moves the old "coin" count into the souls
    /// balance, which is stored as a string. Old keys are left in place; only the "converted" flag
    /// keeps this from running again.
    /// </summary>
    private void convertOldPlayerPrefs()
    {
        PlayerPrefs.SetInt("converted", 1);
        // An absent key reads as 0, which the check below skips.
        long coins = PlayerPrefs.GetInt("coin");
        if (PlayerPrefs.GetInt("weapon1") == 1)
        {
            PlayerPrefs.SetInt("Nutcracker_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Nutcracker");
        }

        if (PlayerPrefs.GetInt("weapon2") == 1)
        {
            PlayerPrefs.SetInt("Strike_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Strike");
        }

        if (PlayerPrefs.GetInt("weapon3") == 1)
        {
            PlayerPrefs.SetInt("Bloodletter_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Bloodletter");
        }

        if (PlayerPrefs.GetInt("weapon4") == 1)
        {
            PlayerPrefs.SetInt("Axe-Calibur_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Axe-Calibur");
        }

        if (PlayerPrefs.GetInt("weapon5") == 1)
        {
            PlayerPrefs.SetInt("Reaper_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Reaper");
        }

        if (PlayerPrefs.GetInt("weapon6") == 1)
        {
            PlayerPrefs.SetInt("Muramasa_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Muramasa");
        }

        if (PlayerPrefs.GetInt("weapon7") == 1)
        {
            PlayerPrefs.SetInt("Kingslayer_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Kingslayer");
        }

        if (PlayerPrefs.GetInt("weapon8") == 1)
        {
            PlayerPrefs.SetInt("Neanderthal_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Neanderthal");
        }

        if (PlayerPrefs.GetInt("weapon9") == 1)
        {
            PlayerPrefs.SetInt("Slice&Dice_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Slice&Dice");
        }

        if (PlayerPrefs.GetInt("weapon10") == 1)
        {
            PlayerPrefs.SetInt("Decapitator_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Decapitator");
        }

        if (PlayerPrefs.GetInt("weapon11") == 1)
        {
            PlayerPrefs.SetInt("Oblivion_purchased", 1);
            WeaponManager.instance.purchasedWeapons.Add("Oblivion");
        }

        // A zero balance is skipped so that an existing souls value is not overwritten with 0.
        if (coins != 0)
        {
            EconomyManager.instance.souls = coins;
            PlayerPrefs.SetString("souls", coins.ToString());
            EconomyManager.instance.updateSoulTexts();
        }
    }

    private void startMenuMusic()
    {
        AudioManager.instance.playSoundTrack("menu");
    }

    /// <summary>
    /// Replaces the background with Urban when currentLevel is 0 and with Forest otherwise, then
    /// flips the level for the next load and saves it. Example: a stored 0 loads Urban and saves 1;
    /// the next call loads Forest and saves 0 again.
    /// </summary>
    private void loadBackground()
    {
        if (this.backgroundObject != null)
            UnityEngine.Object.Destroy(this.backgroundObject);

        if (this.currentLevel == 0)
        {
            this.backgroundObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Backgrounds/Urban"));
        }
        else
        {
            this.backgroundObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Backgrounds/Forest"));
        }

        this.currentLevel++;
        this.currentLevel = this.currentLevel % 2;
        PlayerPrefs.SetInt("currentLevel", this.currentLevel);
    }

    private void Update()
    {
        // Zooms the camera out at 25 units per second until the size reaches 34, and clamps any
        // overshoot, so any smaller size eases back to 34.
        if (Camera.main.orthographicSize < 34.0f)
            Camera.main.orthographicSize += Time.deltaTime * 25.0f;
        else if (Camera.main.orthographicSize > 34.0f)
            Camera.main.orthographicSize = 34.0f;

        if (this.state == "playing" || this.state == "loadingBoss")
        {
            // Eases toward the player's head, using its x and its local y minus 3.2, and keeps the
            // camera's z. Dividing by timeScale keeps the follow speed in real time when time is
            // slowed; at a timeScale of 0.4 the factor becomes deltaTime times 5.
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(CharacterController.player.head.transform.position.x, CharacterController.player.head.transform.localPosition.y - 3.2f, Camera.main.transform.position.z), Time.deltaTime * 2.0f / Time.timeScale);
        }
        else if (this.state == "bossFightPrewarm")
        {
            //Do nothing, camera stays where it is
        }
        else if (this.state == "bossFight" || this.state == "bossFightClosing")
        {
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(Boss.instance.player.transform.position.x, Boss.instance.player.transform.localPosition.y - 3.2f, Camera.main.transform.position.z), Time.deltaTime * 2.0f / Time.timeScale);
        }
        else if (this.state == "bossFightLost")
        {
            // One-shot transition: snaps the camera onto the boss scene's player at once and moves
            // to bossFightClosing, where the branch above keeps following.
            this.state = "bossFightClosing";
            Camera.main.transform.position = new Vector3(Boss.instance.player.transform.position.x, Boss.instance.player.transform.localPosition.y - 3.2f, Camera.main.transform.position.z);
        }

        // The boss fight starts only after the player armed boss mode and both generators report a
        // count below 1. The coroutine sets state to "loadingBoss" before its first yield, so this
        // check cannot start the fight twice.
        if (this.bossMode && this.state == "playing" && CharacterController.player.rightGenerator.count < 1 && CharacterController.player.leftGenerator.count < 1)
            StartCoroutine(loadBossFight());
    }

    /// <summary>
    /// Closes the boss button in every case. Boss mode is armed, and the hat lightning kills all
    /// current enemies, only while the player is not dying.
    /// </summary>
    public void activateBossMode()
    {
        this.bossButton.Play("Close");
        if (CharacterController.player.playerState != "dying")
        {
            HatManager.instance.lightning();
            this.bossMode = true;
        }
    }

    public void changeState(string newState)
    {
        this.state = newState;
    }

    /// <summary>
    /// Ignored while a load is already running. Counters are reset and the boss scene root is
    /// destroyed before loadGameMode starts; that routine then waits for the game screen to finish
    /// opening.
    /// </summary>
    public void loadGame()
    {
        if (this.state != "loading")
        {
            newGame();
            ToastManager.instance.close(true);
            this.state = "loading";
            AudioManager.instance.playSoundTrack("game");
            this.gameHighscoreText.text = StatManager.instance.highestScore.ToString();
            this.gameScoreText.text = "0";
            WeaponManager.instance.destroyCopiedWeapon();
            
            
            if (this.bossObject != null)
                UnityEngine.Object.Destroy(this.bossObject);

            UIManager.instance.gameScreen.open();
            // Started by name; bossKilledStage2 starts this same routine again after a boss fight.
            StartCoroutine("loadGameMode");
        }
    }

    /// <summary>
    /// Resets the per-run counters and the difficulty. It is called only from loadGame, so reloads
    /// after a boss keep these values.
    /// </summary>
    void newGame()
    {
        this.isFirst = true;
        this.bossMode = false;
        this.difficulty = Constants.endlessStartingDifficulty;
        this.currentScore = 0;
        this.soulsCollected = 0;
        this.minionsKilled = 0;
        this.bossMinionCount = 0;
        this.bossesKilled = 0;
        this.hatBlocks = 0;
        HatManager.instance.dropped = false;
        CameraManager.instance.flash(Color.white, 1);
    }

    /// <summary>
    /// Used both for a fresh run and for the return from a boss fight. It waits until the current
    /// UI screen is open, destroys the previous game scene root, alternates the background,
    /// additively loads build scene 1 and finds its root by the "GameMode" tag. State becomes
    /// "playing" only after the load, so Update does not follow the player before the scene exists.
    /// </summary>
    public IEnumerator loadGameMode()
    {
        WeaponManager.instance.initializeEffects();
        // Yielding any value just waits one frame, so this polls every frame until the screen is
        // open.
        while (!UIManager.instance.currentScreen.isOpen)
            yield return false;

        if (this.mainObject != null)
            UnityEngine.Object.Destroy(this.mainObject);
        
        
        loadBackground();

        yield return Application.LoadLevelAdditiveAsync(1);
        // A hat dropped earlier in the run stays gone in the reloaded scene, because
        // HatManager.dropped is reset only in newGame.
        if (HatManager.instance.dropped)
        {
            CharacterController.player.hat.sprite = null;
        }

        if(EconomyManager.instance.hasCloak)
            CharacterController.player.cloak.enabled = true;

        AudioManager.instance.playStarting();

        this.state = "playing";
        // Kept so that the next loadGameMode, or the boss fight, can destroy this scene's objects.
        this.mainObject = GameObject.FindWithTag("GameMode");
        CameraManager.instance.flash(Color.white, 1f);
        if (this.isFirst)
        {
            ToastManager.instance.newToast("Click right or left side of the screen to attack", 3, 0f);
            ToastManager.instance.newToast("If you attack too early you will need to wait to be able to attack again", 4, 1f);
            this.isFirst = false;
        }
    }

    /// <summary>
    /// Scripted boss intro driven by Time.time waits: 0.3 s, the player turns left, 1 s, a shake,
    /// 0.3 s, the weapon is copied and dropped, the player turns right, 1 s. Build scene 2 is then
    /// added, its root is found by the "BossFight" tag and placed 50 units right of the camera. The
    /// camera pans until it is within 3 units of the spider, and only then is the game scene
    /// destroyed and the fight started.
    /// </summary>
    public IEnumerator loadBossFight()
    {
        AudioManager.instance.playSoundTrack("boss");
        ToastManager.instance.close(true);
        this.state = "loadingBoss";
        
        // Time.time is scaled time, so these waits stretch when timeScale is below 1.
        var waitTime = Time.time + 0.3f;
        while (waitTime > Time.time)
            yield return false;
        
        CharacterController.player.turnLeft();
        
        waitTime = Time.time + 1f;
        while (waitTime > Time.time)
            yield return false;
        
        CharacterController.player.StartCoroutine("Shake");
        waitTime = Time.time + 0.3f;

        while (waitTime > Time.time)
            yield return false;

        WeaponManager.instance.copyAndDropWeapon();
        CharacterController.player.turnRight();
        
        waitTime = Time.time + 1f;
        while (waitTime > Time.time)
            yield return false;

        if (this.bossObject != null)
            UnityEngine.Object.Destroy(this.bossObject);

        yield return Application.LoadLevelAdditiveAsync(2);

        if (HatManager.instance.dropped)
            Boss.instance.hat.sprite = null;

        this.state = "loadingBossStage2";

        HatManager.instance.updateBossHat(Boss.instance.hat);
        this.bossObject = GameObject.FindWithTag("BossFight");

        this.bossObject.transform.position = new Vector3(Camera.main.transform.position.x + 50f, this.bossObject.transform.position.y, this.bossObject.transform.position.z);
        
        ToastManager.instance.newToast("Now thats a big spider! When indicator arrows appear on the boss tap on the sides of your screen in the order shown", 5, 0f);
        ToastManager.instance.newToast("If you dont tap fast enough or tap the wrong side wou will die", 3, 0.2f);
        
        // A Lerp factor of deltaTime/2 covers a fraction of the remaining distance each frame, so
        // the pan slows as it closes in; the loop exits once the gap is 3 units or less.
        while (Mathf.Abs(Camera.main.transform.position.x - Boss.instance.spider.transform.position.x) > 3)
        {
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(Boss.instance.spider.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z), Time.deltaTime / 2.0f);
            yield return false;
        }

        // The game scene root is destroyed only after the camera arrives, so it stays in place
        // during the pan.
        UnityEngine.Object.Destroy(this.mainObject);
        this.state = "bossFight";
        Boss.instance.startFight();
    }

    /// <summary>
    /// Per-kill bookkeeping. effectKill is passed on to drainSouls and, when true, skips the
    /// berserk and slow-time checks.
    /// </summary>
    public void enemyKilled(bool effectKill = false)
    {

        // Adds 0.0225 per kill up to the maximum; the second check clamps the overshoot from the
        // last step.
        if (this.difficulty < Constants.endlessMaxDifficulty)
            this.difficulty += 0.0225f;

        if (difficulty > Constants.endlessMaxDifficulty)
            difficulty = Constants.endlessMaxDifficulty;

        int souls = WeaponManager.instance.drainSouls(effectKill);

        // The multipliers stack: with both the cloak and double souls, a base of 5 becomes 5 × 3 ×
        // 2 = 30.
        if (EconomyManager.instance.hasCloak)
            souls *= 3;

        if (EconomyManager.instance.hasX2Souls)
            souls *= 2;

        if (!effectKill)
        {
            WeaponManager.instance.checkBerserk();
            WeaponManager.instance.checkSlowTime();
        }
        EconomyManager.instance.gainSouls(souls, false);
        UIManager.instance.newFloatingText("+" + souls + " SOULS", 0);
        this.soulsCollected += souls;
        this.minionsKilled++;
        this.bossMinionCount++;
        // The check uses equality, not >=, so the button opens once, as the count reaches the
        // threshold.
        if (bossMinionCount == Constants.spiderBossMinionThreshold)
            bossButton.Play("Open");

        // The score grows cubically with difficulty, truncated, minus one. Example: difficulty 5
        // adds (int)(125 / 10) − 1 = 11, while difficulty 2 adds (int)0.8 − 1 = −1.
        this.currentScore += (int)(difficulty * difficulty * difficulty / 10f) - 1;
        this.gameScoreText.text = "" + this.currentScore;

        // Nothing is saved here; gameOver passes the final counters to StatManager.saveOnDeath.
        if (this.currentScore > StatManager.instance.highestScore)
            this.gameHighscoreText.text = string.Empty + this.currentScore;
    }

    /// <summary>
    /// Pays a boss reward of bossSoulMultiplier times drainSouls, with the same cloak and double
    /// multipliers as a kill, and adds a flat 200 to the score. It then clears state and slows time
    /// to 0.4 for a slow-motion finish before bossKilledStage2 reloads the game.
    /// </summary>
    public void bossKilled()
    {
        CameraManager.instance.flash(Color.white, 0.4f);
        this.bossMode = false;
        this.bossMinionCount -= 120;
        this.bossesKilled++;
        int souls = Constants.bossSoulMultiplier * WeaponManager.instance.drainSouls(false);

        if (EconomyManager.instance.hasCloak)
            souls *= 3;

        if (EconomyManager.instance.hasX2Souls)
            souls *= 2;
        
        EconomyManager.instance.gainSouls(souls, true);
        UIManager.instance.newFloatingText("+" + souls + " SOULS", 0);
        this.soulsCollected += souls;
        this.currentScore += 200;
        this.gameScoreText.text = "" + this.currentScore;

        if (this.currentScore > StatManager.instance.highestScore)
            this.gameHighscoreText.text = string.Empty + this.currentScore;

        // An empty state matches no Update branch, so the camera stops following and the boss-mode
        // check cannot fire.
        this.state = string.Empty;
        Time.timeScale = 0.4f;
        // Invoke waits in scaled time, so with timeScale at 0.4 this fires after about 2.5 real
        // seconds.
        this.Invoke("bossKilledStage2", 1f);
    }

    /// <summary>
    /// Restores normal time and removes the boss scene root and the background. It then runs
    /// loadGameMode, which loads a fresh game scene and the other background.
    /// </summary>
    public void bossKilledStage2()
    {
        CameraManager.instance.flash(Color.white, 0.0001f);
        Time.timeScale = 1f;
        UnityEngine.Object.Destroy(this.backgroundObject);
        UnityEngine.Object.Destroy(this.bossObject);
        StartCoroutine("loadGameMode");
        WeaponManager.instance.destroyCopiedWeapon();
        AudioManager.instance.playSoundTrack("game");
    }

    public void missed()
    {
        UIManager.instance.newFloatingText("MISSED!", 0);
    }

    /// <summary>
    /// Ends the run: sets state back to "UI", saves souls and run stats, and fills the game-over
    /// texts and screen. When signed in to the cloud provider it submits the three scores to the
    /// leaderboards; otherwise it keeps the best values on StatManager.
    /// </summary>
    public void gameOver()
    {
        bossButton.Play("Close");
        this.state = "UI";
        CameraManager.instance.toggleGrayscale(false, new Color(1, 1, 1, 0));
        ToastManager.instance.close(true);
        ToastManager.instance.newToast("Visit Items screen from main menu to get new weapons and hats", 5, 1f);
        AudioManager.instance.playSoundTrack("menu");
        EconomyManager.instance.saveSouls();
        StatManager.instance.saveOnDeath(this.currentScore, this.minionsKilled, this.bossesKilled, this.soulsCollected, this.hatBlocks);
        StatManager.instance.gameOverSouls.text = string.Empty + this.soulsCollected;
        StatManager.instance.gameOverScore.text = string.Empty + this.currentScore;
        StatManager.instance.gameOverMinions.text = string.Empty + this.minionsKilled;
        StatManager.instance.gameOverBosses.text = string.Empty + this.bossesKilled;
        UIManager.instance.openGameOverScreen();
        if (Cloud.Provider.IsSignedIn)
        {
            Score.SubmitScore(currentScore, null);
            MinionKills.SubmitScore(minionsKilled, null);
            BossKills.SubmitScore(bossesKilled, null);
        }
        else
        {
            // Each value is raised only when this run beat it, so these hold the best values while
            // the player is not signed in.
            if(StatManager.instance.currentScore < currentScore)
                StatManager.instance.currentScore = currentScore;
            if(StatManager.instance.minionKills < minionsKilled)
                StatManager.instance.minionKills = minionsKilled;
            if(StatManager.instance.bossKills < bossesKilled)
                StatManager.instance.bossKills = bossesKilled;
        }
        DailyReward.instance.show(null);
        AdManager.instance.show();
        MiscManager.instance.checkRateUs();
        
    }

}

/*
 * Builds out of plain GameObjects and components the three scenes the game loads by index: 0 the
 * menu with every manager and screen, 1 the run with the player and NPC generators, 2 the boss
 * fight. It also builds the prefabs loaded by path. Register must run first: it builds the shared
 * animator controllers, whose timed states, field sets and events play the part of animation
 * clips. It then registers the prefab and scene builders, which read those controllers later when
 * Engine calls them. Run adds the weapon move states to the rig controller on its first call after
 * each Register. Small helpers do the repeated object, label, button, animator and popup wiring.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the part of Unity's scenes and prefabs: builds, in code, the objects and field values the
/// scripts look up or bind, wires the buttons and gives the animators their states and events.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Static so every object built from one controller shares it; each Register replaces all of
    /// them.
    /// </summary>
    static AnimatorController screen, pause, toast, toggler, floating, plain, bossButton, rig, boss;
    /// <summary>
    /// True once Run has added the move states to rig since the last Register; later Runs then add
    /// none.
    /// </summary>
    static bool rigMoves;

    public static void Register(bool testScript = false)
    {
        screen = new AnimatorController();
        // Open sets isOpen only at its end, 0.25 s in, while Close clears it at 0 s. A closing
        // screen therefore stops counting as open at once, and an opening one counts only after
        // its clip.
        screen.State("Open", 0.25f).Set(0.25f, "isOpen", true);
        screen.State("Close", 0.25f).Set(0f, "isOpen", false).Event(0.25f, "sendCloseMessage");
        // The pause screen counts down on unscaled time, since the game runs at 0.0001 meanwhile.
        pause = new AnimatorController { unscaledTime = true };
        pause.State("Open", 0.25f).Set(0.25f, "isOpen", true);
        // The three-second Close shows 3, 2 and 1 at whole seconds, unpauses at 3 s, and only then
        // clears isOpen.
        pause.State("Close", 3f).Set(3f, "isOpen", false).Event(0f, "setCountdown", "3").Event(1f, "setCountdown", "2").Event(2f, "setCountdown", "1").Event(3f, "unPause");
        toast = new AnimatorController();
        // Mirror of screen: the toast counts as open from its first moment and until its 0.3 s
        // close has run.
        toast.State("Open", 0.3f).Set(0f, "isOpen", true);
        toast.State("Close", 0.3f).Set(0.3f, "isOpen", false);
        toggler = new AnimatorController();
        // These states change no fields; their names are what Show prints for a toggler.
        toggler.State("on", 0.2f);
        toggler.State("off", 0.2f);
        floating = new AnimatorController();
        floating.State("Show", 1f);
        // With no states; used for animators that only need to exist.
        plain = new AnimatorController();
        bossButton = new AnimatorController();
        // The boss button's interactable flag flips at the start of each clip, so a click can
        // reach it as soon as Open begins.
        bossButton.State("Open", 0.3f).Set(0f, "interactable", true);
        bossButton.State("Close", 0.3f).Set(0f, "interactable", false);
        rig = new AnimatorController();
        rigMoves = false;
        // Starts with only the stagger state; the weapon move states are added by Run.
        rig.State("special_stagger", 0.5f);
        boss = new AnimatorController();
        // The fight clips loop: when endOfFightAnimation picks the one playing again, Play keeps it and
        // its next loop is the next fight.
        for (int i = 1; i <= 4; i++)
        {
            // Each fight clip enqueues taps at 1 s, grunts at 3.5 s and reports its end at 4 s.
            boss.State("fight" + i, 4f, true).Event(1f, "enqueueNewTaps").Event(3.5f, "grunt").Event(4f, "endOfFightAnimation");
        }
        boss.State("fatality", 3f).Event(0.5f, "hatSwap").Event(1f, "playDeathSound").Event(3f, "endOfFatalityAnimation");
        boss.State("death", 2f).Event(0.5f, "grunt").Event(2f, "gameOver");
        // Setting killing true switches the boss to fatality; setting dying true switches it to
        // death.
        boss.OnBool("killing", true, "fatality").OnBool("dying", true, "death");

        // Prefabs are registered before the scenes that may load them.
        RegisterPrefabs();
        // The lambda captures testScript, so every later load of scene 0 builds it the same way.
        Engine.RegisterScene(0, () => Menu(testScript));
        Engine.RegisterScene(1, Run);
        Engine.RegisterScene(2, BossFight);
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        GameObject go = new GameObject(name);
        // SetParent without keeping the world position, so x and y are local to the parent;
        // objects with no parent sit at x and y in world space.
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, Action onClick)
    {
        Button button = Obj(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Animator Anim(GameObject go, AnimatorController controller)
    {
        Animator animator = go.AddComponent<Animator>();
        animator.controller = controller;
        return animator;
    }

    static T Screen<T>(string name, Transform parent, bool open = false) where T : UIScreen
    {
        GameObject go = Obj(name, parent);
        // Every plain screen shares one controller. isOpen is set directly, so a screen built
        // open, like MainScreen, needs no Open clip.
        Anim(go, screen);
        T s = go.AddComponent<T>();
        s.isOpen = open;
        return s;
    }

    static T Popup<T>(string name, Transform parent, string text = "", Func<T, Action> yes = null) where T : UIPopup
    {
        // The yes factory receives the popup so its handler can call that popup's own methods. The
        // buttons are named after the popup, e.g. "ExitPopupYes", which is the name click takes.
        T popup = Screen<T>(name, parent);
        popup.isPopup = true;
        popup.text = Label(name + "Text", popup.transform, text);
        Btn(name + "Yes", popup.transform, yes == null ? popup.pressedYes : yes(popup));
        Btn(name + "No", popup.transform, popup.pressedNo);
        return popup;
    }

    static Toggler Toggle(string name, Transform parent, Action onClick)
    {
        Button button = Btn(name, parent, onClick);
        Toggler t = button.gameObject.AddComponent<Toggler>();
        // The Toggler sits on the button, but its animator is on a child Knob object.
        t.animator = Anim(Obj(name + "Knob", button.transform), toggler);
        return t;
    }

    static FloatingText Floating(Transform parent, int index, string text)
    {
        GameObject go = Obj("FloatingText" + index, parent);
        FloatingText f = go.AddComponent<FloatingText>();
        // The label is a child named e.g. "FloatingText3Label"; the animator is on the parent that
        // Show checks with Up.
        f.text = Label("FloatingText" + index + "Label", go.transform, text);
        f.animator = Anim(go, floating);
        return f;
    }

    static void RegisterPrefabs()
    {
        foreach (string type in new[] { "Weapon", "Hat" })
        {
            Engine.Prefab("Prefabs/carouselButton" + type, () =>
            {
                GameObject root = Obj("carouselButton" + type);
                CarouselShopItem item = root.AddComponent<CarouselShopItem>();
                Button button = root.AddComponent<Button>();
                // Each carousel prefab wires its own button to the weapon or hat handler, chosen
                // by the type in the path.
                button.onClick.AddListener(type == "Weapon" ? (Action)item.weaponButton : item.hatButton);
                item.item = Obj("Item", root.transform).AddComponent<Image>();
                item.container = Obj("Container", root.transform).AddComponent<Image>();
                item.overlay = Obj("Overlay", root.transform).AddComponent<Image>();
                item.title = Label("Title", root.transform);
                item.name = Label("Name", root.transform);
                item.lockObject = Obj("Lock", root.transform);
                item.price = Label("Price", item.lockObject.transform);
                item.stars = new Image[6];
                for (int i = 0; i < 6; i++)
                {
                    // Six star images, indexed 0 to 5.
                    item.stars[i] = Obj("Star" + i, root.transform).AddComponent<Image>();
                }
                return root;
            });
        }

        foreach (int side in new[] { 1, -1 })
        {
            // Two NPC prefabs, "Prefabs/Character1" and "Prefabs/Character-1", identical apart
            // from the path; each has the player's gravity-free body and 4 by 10 box.
            Engine.Prefab("Prefabs/Character" + side, () =>
            {
                GameObject root = Obj("npc");
                CharacterController c = root.AddComponent<CharacterController>();
                root.AddComponent<Rigidbody2D>().gravityScale = 0f;
                root.AddComponent<BoxCollider2D>().size = new Vector2(4f, 10f);
                c.rig = Obj("Rig", root.transform);
                Anim(c.rig, rig);
                c.rig.AddComponent<RigCommands>();
                SpriteRenderer[] parts = new SpriteRenderer[10];
                for (int i = 0; i < 10; i++)
                {
                    parts[i] = Obj("Part" + i, c.rig.transform).AddComponent<SpriteRenderer>();
                }
                // The ten parts go to sr1 to sr10 in order.
                c.sr1 = parts[0]; c.sr2 = parts[1]; c.sr3 = parts[2]; c.sr4 = parts[3]; c.sr5 = parts[4];
                c.sr6 = parts[5]; c.sr7 = parts[6]; c.sr8 = parts[7]; c.sr9 = parts[8]; c.sr10 = parts[9];
                return root;
            });
        }

        foreach (string name in new[] { "Urban", "Forest" })
        {
            Engine.Prefab("Prefabs/Backgrounds/" + name, () =>
            {
                GameObject root = Obj(name);
                // Both backgrounds use a 300 by 100 sprite and repeat; Urban scrolls with parallax
                // 0.5, Forest with 0.3.
                root.AddComponent<SpriteRenderer>().sprite = new Sprite(300f, 100f);
                BackgroundLayer layer = root.AddComponent<BackgroundLayer>();
                layer.parallaxFactor = name == "Urban" ? 0.5f : 0.3f;
                layer.isRepeating = true;
                return root;
            });
        }
    }

    static Animator Effect(string name)
    {
        // Each effect gets its own controller with one half-second play state; the prefab's
        // Animator is what gets returned.
        AnimatorController effect = new AnimatorController();
        effect.State("play", 0.5f);
        return Engine.Prefab(null, () => { GameObject go = Obj(name); Anim(go, effect); go.AddComponent<SpriteRenderer>(); return go; }).GetComponent<Animator>();
    }

    static void Menu(bool testScript)
    {
        GameObject cameraObject = Obj("Main Camera", null, 0f, 0f);
        cameraObject.tag = "MainCamera";
        // Camera at z -10 with orthographic size 30.
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 30f;
        cameraObject.AddComponent<GetGameWidthFromEditor>();
        Camera lightningCamera = Obj("LightningCamera", null, 0f, 0f).AddComponent<Camera>();

        // The menu character that the UI chaser walks to the shop slot.
        GameObject character = Obj("MenuCharacter", null, 0f, -10f);
        Animator characterAnimator = Anim(character, plain);
        SpriteRenderer viewedWeapon = Obj("Weapon", character.transform).AddComponent<SpriteRenderer>();
        SpriteRenderer viewedHat = Obj("Hat", character.transform).AddComponent<SpriteRenderer>();
        GameObject cloakObject = Obj("Cloak", character.transform);
        LineRenderer cloakLine = cloakObject.AddComponent<LineRenderer>();
        cloakLine.positionCount = 3;
        Cloak cloak = cloakObject.AddComponent<Cloak>();
        cloak.pieces = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The three cloak pieces sit at local (0,0), (-1,-2) and (-2,-4); the first one is the
            // hinged anchor.
            cloak.pieces[i] = Obj("CloakPiece" + i, cloakObject.transform, -i, -i * 2f);
        }
        cloak.anchor = cloak.pieces[0];
        cloak.anchor.AddComponent<HingeJoint2D>();
        cloak.pendulumDelay = 0.5f;

        GameObject canvas = Obj("Canvas");
        // Canvas scaler reference of 950 by 1600.
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(950f, 1600f);
        Transform ui = canvas.transform;

        GameObject managers = Obj("Managers");
        Transform m = managers.transform;
        UIManager uiManager = Obj("UIManager", m).AddComponent<UIManager>();
        // Made before PluginManager, since its Start makes the queue that PluginManager's toasts go to.
        GameObject toastObject = Obj("Toast", ui);
        Anim(toastObject, toast);
        ToastManager toastManager = toastObject.AddComponent<ToastManager>();
        toastManager.text = Label("ToastText", toastObject.transform);

        // Only MainScreen starts open.
        UIScreen main = Screen<UIScreen>("MainScreen", ui, true);
        UIScreen items = Screen<UIScreen>("ItemsScreen", ui);
        UIScreen settings = Screen<UIScreen>("SettingsScreen", ui);
        UIScreen stats = Screen<UIScreen>("StatsScreen", ui);
        UIScreen game = Screen<UIScreen>("GameScreen", ui);
        game.isGame = true;
        UIScreen gameOver = Screen<UIScreen>("GameOverScreen", ui);
        gameOver.isGameOver = true;
        // Built by hand rather than with Screen so it gets the unscaled pause controller; Resume
        // closes it, which starts the three-second countdown.
        GameObject pauseObject = Obj("PauseScreen", ui);
        Anim(pauseObject, pause);
        UIPopup pauseScreen = pauseObject.AddComponent<UIPopup>();
        pauseScreen.isPopup = true;
        Btn("Resume", pauseObject.transform, pauseScreen.close);

        // Exit's yes quits the game; rate's yes rates and then closes its own popup.
        UIPopup exit = Popup<UIPopup>("ExitPopup", ui, "Do you want to quit?", p => p.exitGame);
        MiscManager misc = Obj("MiscManager", m).AddComponent<MiscManager>();
        UIPopup rate = Popup<UIPopup>("RatePopup", ui, "Do you like the game? Rate us!", p => () => { misc.rate(); p.close(); });
        // The buy and not-enough-souls popups keep the default pressedYes.
        Popup<WeaponBuyPopup>("WeaponBuyPopup", ui);
        Popup<HatBuyPopup>("HatBuyPopup", ui);
        Popup<NotEnoughSoulsPopup>("NotEnoughSoulsPopup", ui);
        foreach (bool isHat in new[] { false, true })
        {
            string kind = isHat ? "Hat" : "Weapon";
            GameObject go = Obj("Upgrade" + kind + "Popup", ui);
            Anim(go, screen);
            UpgradeItemPopup popup = go.AddComponent<UpgradeItemPopup>();
            popup.isHat = isHat;
            popup.isPopup = true;
            popup.prices = new Text[3];
            popup.fills = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                // A copy per pass is needed because every lambda would otherwise share the loop
                // variable and, after the loop, see 3 for every row.
                int index = i;
                popup.prices[i] = Label("Upgrade" + kind + "Price" + i, go.transform);
                popup.fills[i] = Obj("Upgrade" + kind + "Fill" + i, go.transform).AddComponent<Image>();
                // Buttons are named e.g. "UpgradeHat0" to "UpgradeHat2"; isHat, captured per outer
                // pass, picks the hat or weapon upgrade.
                Btn("Upgrade" + kind + i, go.transform, () => { if (isHat) popup.upgradeHatStat(index); else popup.upgradeWeaponStat(index); });
            }
            Btn("Upgrade" + kind + "PopupNo", go.transform, popup.pressedNo);
        }

        uiManager.mainScreen = main;
        uiManager.gameScreen = game;
        uiManager.gameOverScreen = gameOver;
        uiManager.pauseScreen = pauseScreen;
        uiManager.exitPopUp = exit;
        uiManager.ratePopup = rate;
        uiManager.bgAnimator = Anim(Obj("Background", ui), plain);
        uiManager.deviceIdText = Label("DeviceId", settings.transform);
        uiManager.itemTypeText = Label("ItemType", items.transform, "< WEAPONS >");
        uiManager.countdownObj = Label("Countdown", pauseObject.transform);
        // Seven floating texts on the game screen. Slot 0 starts empty, so Show skips it until
        // some text is set.
        uiManager.floatingText = new FloatingText[7];
        string[] fixedTexts = { "", "BLOCKED!", "BLOCKED! LIGHTNING!", "SLOW TIME!", "SOUL DRAIN!", "BOSS KILLED!", "YOU DIED!" };
        for (int i = 0; i < 7; i++)
        {
            uiManager.floatingText[i] = Floating(game.transform, i, fixedTexts[i]);
        }

        // The shop: a ScrollRect named Scroller in the middle of the screen, the Carousel its content.
        GameObject scrollerObject = Obj("Scroller", items.transform);
        // Scroller at (540,900); the chaser below sits at (540,1300).
        scrollerObject.transform.position = new Vector3(540f, 900f, 0f);
        ScrollRect scroll = scrollerObject.AddComponent<ScrollRect>();
        GameObject carouselObject = Obj("Carousel", scrollerObject.transform);
        Carousel carousel = carouselObject.AddComponent<Carousel>();
        scroll.content = carouselObject.transform;
        // Any scroll change calls carousel.Moving.
        scroll.onValueChanged.AddListener(v => carousel.Moving());
        uiManager.carousel = carousel;
        UIPlayerChaser chaser = Obj("PlayerSpot", items.transform).AddComponent<UIPlayerChaser>();
        chaser.transform.position = new Vector3(540f, 1300f, 0f);
        chaser.player = character;
        chaser.cam = camera;

        AudioManager audio = Obj("AudioManager", m).AddComponent<AudioManager>();
        // The manager gets its own AudioSource besides the five named child sources.
        audio.gameObject.AddComponent<AudioSource>();
        audio.hitSource = Obj("HitSource", audio.transform).AddComponent<AudioSource>();
        audio.swingSource = Obj("SwingSource", audio.transform).AddComponent<AudioSource>();
        audio.soundtrackSource = Obj("Soundtrack", audio.transform).AddComponent<AudioSource>();
        audio.effect1Source = Obj("Effect1Source", audio.transform).AddComponent<AudioSource>();
        audio.effect2Source = Obj("Effect2Source", audio.transform).AddComponent<AudioSource>();
        audio.buttonClip = new AudioClip("button");
        audio.scrollClip = new AudioClip("scroll");
        audio.menuClip = new AudioClip("menu");
        audio.gameClip = new AudioClip("game");
        audio.bossMusic = new AudioClip("boss");
        audio.startingClip = new AudioClip("starting");
        audio.endingClip = new AudioClip("ending");
        audio.shieldClip = new AudioClip("shield");
        audio.lightningClip = new AudioClip("lightning");
        audio.drainClip = new AudioClip("drain");
        audio.slowClip = new AudioClip("slow");
        audio.spiderClips = new[] { new AudioClip("spider1"), new AudioClip("spider2"), new AudioClip("spiderDeath") };
        audio.gruntClips = new[] { new AudioClip("grunt") };
        // The sound, music and tips toggles all live on the settings screen, each wired to its
        // manager's toggle.
        audio.soundToggler = Toggle("SoundToggle", settings.transform, audio.toggleSound);
        audio.musicToggler = Toggle("MusicToggle", settings.transform, audio.toggleMusic);

        TutorialManager tutorial = Obj("TutorialManager", m).AddComponent<TutorialManager>();
        tutorial.tutorialToggler = Toggle("TipsToggle", settings.transform, tutorial.toggle);

        StatManager statManager = Obj("StatManager", m).AddComponent<StatManager>();
        statManager.highestScoreText = Label("HighestScore", stats.transform);
        statManager.minionKillsText = Label("MinionKills", stats.transform);
        statManager.bossKillsText = Label("BossKills", stats.transform);
        statManager.deathsText = Label("Deaths", stats.transform);
        statManager.hatBlockText = Label("HatBlocks", stats.transform);
        statManager.soulsCollectedText = Label("SoulsCollected", stats.transform);
        statManager.soulsSpentText = Label("SoulsSpent", stats.transform);
        statManager.gameOverScore = Label("GameOverScore", gameOver.transform);
        statManager.gameOverSouls = Label("GameOverSouls", gameOver.transform);
        statManager.gameOverMinions = Label("GameOverMinions", gameOver.transform);
        statManager.gameOverBosses = Label("GameOverBosses", gameOver.transform);

        WeaponManager weapons = Obj("WeaponManager", m).AddComponent<WeaponManager>();
        weapons.viewedWeaponSprite = viewedWeapon;
        weapons.viewedPlayerAnimator = characterAnimator;
        weapons.itemBuyCarousel = carousel;
        // Effect order is thrust first, then slash.
        weapons.effectListPrefabs = new[] { Effect("ThrustEffect"), Effect("SlashEffect") };
        HatManager hats = Obj("HatManager", m).AddComponent<HatManager>();
        hats.viewedHatSprite = viewedHat;
        hats.itemBuyCarousel = carousel;

        GameManager gameManager = Obj("GameManager", m).AddComponent<GameManager>();
        gameManager.gameScoreText = Label("Score", game.transform, "0");
        gameManager.gameHighscoreText = Label("Highscore", game.transform, "0");
        gameManager.bouncyMaterial = new PhysicsMaterial2D();
        Button bossButtonObject = Btn("BossButton", game.transform, gameManager.activateBossMode);
        // The boss button starts unclickable; its animator's Open clip makes it interactable.
        bossButtonObject.interactable = false;
        gameManager.bossButton = Anim(bossButtonObject.gameObject, bossButton);

        Obj("InputManager", m).AddComponent<InputManager>();

        DailyReward daily = Obj("DailyReward", m).AddComponent<DailyReward>();
        daily.pop = Popup<UIPopup>("DailyRewardPopup", ui, "Daily reward", p => p.close);
        daily.dayText = Label("DayText", daily.pop.transform);
        daily.dailyRewardSlots = new DailyRewardButton[5];
        // Souls for days 1 to 5: 500, 1000, then 0 for the last three.
        long[] slotSouls = { 500, 1000, 0, 0, 0 };
        // Six passes: i from 0 to 4 fills the five-slot array as Day1 to Day5, and i 5 builds
        // SecondDay with day 2, kept apart in secondDay.
        for (int i = 0; i <= 5; i++)
        {
            GameObject slotObject = Obj(i < 5 ? "Day" + (i + 1) : "SecondDay", daily.pop.transform);
            DailyRewardButton slot = slotObject.AddComponent<DailyRewardButton>();
            slot.glowImage = Obj("Glow", slotObject.transform);
            slot.glowImage.SetActive(false);
            slot.claimed = Obj("Claimed", slotObject.transform);
            slot.claimed.SetActive(false);
            slot.claim = Obj("Claim", slotObject.transform);
            slot.rotater = slot.glowImage.AddComponent<Rotate>();
            slot.rotater.enabled = false;
            slot.rotater2 = slot.claim.AddComponent<Rotate>();
            slot.rotater2.enabled = false;
            slot.rotater2.limited = true;
            slot.rotater2.maxAngle = 20f;
            slot.rotater2.minAngle = 340f;
            slot.canvasGroup = slotObject.AddComponent<CanvasGroup>();
            // Each slot starts with glow and claimed hidden, both rotators off, and half alpha.
            slot.canvasGroup.alpha = 0.5f;
            if (i < 5)
            {
                slot.day = i + 1;
                slot.souls = slotSouls[i];
                daily.dailyRewardSlots[i] = slot;
            }
            else
            {
                slot.day = 2;
                daily.secondDay = slot;
            }
        }

        Obj("HTTPManager", m).AddComponent<HTTPManager>();
        Obj("PluginManager", m).AddComponent<PluginManager>();
        CameraManager cameraManager = Obj("CameraManager", m).AddComponent<CameraManager>();
        cameraManager.flashImage = Obj("Flash", ui).AddComponent<Image>();
        cameraManager.grayscaleImage = Obj("Grayscale", ui).AddComponent<Image>();
        cameraManager.grayscaleImage.enabled = false;
        EconomyManager economy = Obj("EconomyManager", m).AddComponent<EconomyManager>();
        economy.cloak = cloakLine;
        economy.soulTexts = new[] { Label("Souls", main.transform), Label("ItemsSouls", items.transform) };
        Obj("AdManager", m).AddComponent<AdManager>();

        DemoScript demo = Obj("Lightning", m).AddComponent<DemoScript>();
        demo.BoltPrefab = Engine.Prefab(null, () => { GameObject go = Obj("Bolt"); go.AddComponent<LightningBolt>(); return go; });
        // The branch component is found by type name at build time.
        demo.BranchPrefab = Engine.Prefab(null, () => { GameObject go = Obj("Branch"); go.AddComponent(Type.GetType("BranchLightning, Game")); return go; });
        demo.lightningCam = lightningCamera;

        GameObject fader = Obj("Fader", ui);
        fader.AddComponent<Image>();
        fader.AddComponent<Fader>();

        // The menu's buttons, as the scene wires them.
        Btn("Play", main.transform, gameManager.loadGame);
        // Items opens the shop screen, re-activates the scroller and tells the tutorial.
        Btn("Items", main.transform, () => { items.open(); scrollerObject.SetActive(true); tutorial.itemMenu(); });
        Btn("Settings", main.transform, settings.open);
        Btn("Stats", main.transform, stats.open);
        // Every sub-screen has a back button named after it, e.g. "StatsBack".
        Btn("ItemsBack", items.transform, items.back);
        Btn("SettingsBack", settings.transform, settings.back);
        Btn("StatsBack", stats.transform, stats.back);
        Btn("GameOverBack", gameOver.transform, gameOver.back);
        // Switches the item type shown; the label starts as "< WEAPONS >".
        Btn("ItemTypeButton", items.transform, uiManager.changeItemType);

        if (testScript)
        {
            // TestScript is added only when Register was given testScript true.
            managers.AddComponent<TestScript>();
        }
    }

    static void Run()
    {
        GameObject root = Obj("GameMode");
        root.tag = "GameMode";
        Transform r = root.transform;

        GameObject playerObject = Obj("Player", r);
        playerObject.tag = "Player";
        // The player has the same gravity-free body and 4 by 10 box as the NPC prefabs.
        playerObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
        playerObject.AddComponent<BoxCollider2D>().size = new Vector2(4f, 10f);
        CharacterController player = playerObject.AddComponent<CharacterController>();
        player.isPlayer = true;
        player.rig = Obj("Rig", playerObject.transform);
        Anim(player.rig, rig);
        player.rig.AddComponent<RigCommands>();
        // Every move of every category hits a third of the way in and completes at its end.
        foreach (WeaponManager.CategoryInfo category in WeaponManager.instance.categoryInfos.Values)
        {
            // On the first Run after a Register each move gets a 0.6 s state with Hit at 0.2 s and
            // HitComplete at 0.6 s. Later Runs iterate an empty list, so nothing is added twice.
            foreach (WeaponManager.Move move in rigMoves ? new List<WeaponManager.Move>() : category.moves)
            {
                rig.State(move.hitName, 0.6f).Event(0.2f, "Hit").Event(0.6f, "HitComplete");
            }
        }
        rigMoves = true;
        // Hand at local (1,0) and head at (0,4) on the rig; the weapon sprite hangs off the run
        // root, not the rig.
        player.hand = Obj("Hand", player.rig.transform, 1f, 0f);
        player.weapon = Obj("Weapon", r).AddComponent<SpriteRenderer>();
        player.head = Obj("Head", player.rig.transform, 0f, 4f);
        player.hat = Obj("Hat", player.head.transform).AddComponent<SpriteRenderer>();
        player.effectRotator = Obj("EffectRotator", player.rig.transform);
        AnimatorController shield = new AnimatorController();
        shield.State("Open", 0.5f);
        // A fresh shield controller per run, with one half-second Open state.
        player.shieldEffect = Anim(Obj("ShieldEffect", player.rig.transform), shield);
        player.cloak = Obj("Cloak", player.rig.transform).AddComponent<LineRenderer>();
        player.cloak.enabled = false;
        GameObject range = Obj("Range", playerObject.transform);
        player.rangeCollider = range.AddComponent<BoxCollider2D>();
        player.rangeCollider.size = new Vector2(4f, 10f);
        player.rangeCollider.isTrigger = true;
        // The range trigger starts inactive.
        range.SetActive(false);
        // On the player's row, so a dash reaches it; hit() moves it 20 ahead of the player.
        player.stopper = Obj("stopper", r, 1000f, 0f);
        player.stopper.AddComponent<BoxCollider2D>().isTrigger = true;

        MasterGenerator master = Obj("MasterGenerator", r).AddComponent<MasterGenerator>();
        master.player = player;
        foreach (int side in new[] { 1, -1 })
        {
            // The generator for side 1 sits at x -100 and is the left one; side -1 sits at x +100
            // and is the right one.
            NpcGenerator generator = Obj(side == 1 ? "LeftNpcGenerator" : "RightNpcGenerator", r, -side * 100f, 0f).AddComponent<NpcGenerator>();
            generator.side = side;
            generator.npcs = new List<CharacterController>();
            if (side == 1)
            {
                player.leftGenerator = generator;
            }
            else
            {
                player.rightGenerator = generator;
            }
        }
    }

    static void BossFight()
    {
        GameObject root = Obj("BossFight");
        root.tag = "BossFight";
        Boss b = root.AddComponent<Boss>();
        b.animator = Anim(root, boss);
        b.fightingAnimationList = new List<string> { "fight1", "fight2", "fight3", "fight4" };
        // Four fight clips are listed, but the count is set to 3.
        b.fightAnimationsCount = 3;
        // Boss player at x -20 with the hat 4 above it; spider at x 10.
        b.player = Obj("BossPlayer", root.transform, -20f, 0f);
        b.hat = Obj("Hat", b.player.transform, 0f, 4f).AddComponent<SpriteRenderer>();
        b.spider = Obj("Spider", root.transform, 10f, 0f);
        b.holder = Obj("Holder", root.transform);
        b.anything = Obj("Anything", root.transform).transform;
        // The arrow prefabs are named "ArrowLeft" and "ArrowRight", the prefixes Show reads to
        // print left or right.
        b.directionSpriteLeft = Engine.Prefab(null, () => { GameObject go = Obj("ArrowLeft"); go.AddComponent<SpriteRenderer>(); return go; });
        b.directionSpriteRight = Engine.Prefab(null, () => { GameObject go = Obj("ArrowRight"); go.AddComponent<SpriteRenderer>(); return go; });
        // Boss reads textAssets[1]: a sequence a line, 1 (right) and 0 (left).
        b.textAssets = new[] { new TextAsset("1,1\n"), new TextAsset("1,0\n0,1,1\n0,0,1\n") };
    }
}

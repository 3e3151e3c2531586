/*
 * Covers the smaller systems that start with the menu scene: the test script's notification and
 * leaderboard sign-in, the lightning demo's bolt pool, modes and branches, and the strikes on
 * killed enemies. It also covers the menu character's cloak, daily reward slots, the screen fader,
 * Rotate, parallax background layers, Lang's per-language strings and Studio's name lists. The
 * helpers count what is live through Engine.Live: pooled bolts are children of DemoScript and
 * branch bolts have no parent. Overlays counts the printed leaderboard lines.
 */
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using Trollpants.CloudOnce;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiscTests
{
    /// <summary>
    /// Each leaderboard show prints a line starting "[leaderboard] Score:", so this count is the
    /// number of shows so far.
    /// </summary>
    static int Overlays() { return Play.Printed.Count(s => s.StartsWith("[leaderboard] Score:")); }
    // The pool's bolts are DemoScript's children; branch bolts sit at the root. Live lists active ones.
    static List<LightningBolt> Pooled() { return Engine.Live<LightningBolt>().Where(b => b.transform.parent == DemoScript.instance.transform).ToList(); }
    static List<LightningBolt> BranchBolts() { return Engine.Live<LightningBolt>().Where(b => b.transform.parent == null).ToList(); }
    static int Branches() { return Engine.Live<Transform>().Count(t => t.name == "Branch(Clone)"); }
    /// <summary>
    /// Lowers a world point by a fixed offset, maps it through the main camera to screen space,
    /// then back out through the lightning camera; bolt ends are expected at points mapped this
    /// way.
    /// </summary>
    static Vector2 OnLightningCamera(Vector3 p)
    {
        return DemoScript.instance.lightningCam.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(p - new Vector3(0f, 17.43f, 0f)));
    }

    [Fact]
    public void TestScriptNotifiesAtStartAndEscapeShowsTheLeaderboardAfterSigningIn()
    {
        // testScript registers the test script in the scenes; at start it queues a notification 5
        // s ahead titled "Title".
        Play.Start(testScript: true);
        Assert.Contains(EtceteraAndroid.Pending, n => n.Seconds == 5 && n.Title == "Title");

        // The first Escape, before sign-in, signs in and then shows the leaderboard once.
        Play.Do("wait 1", "key Escape");
        Assert.True(Cloud.Provider.IsSignedIn);
        Assert.Equal(1, Overlays());
        // Signed in, the next press shows it at once; the sign-in handler removed itself.
        Play.Do("wait 1", "key Escape");
        Assert.Equal(2, Overlays());
        Assert.Equal(2, Play.Printed.Count(s => s == "[cloud] initialize"));
        // An extra Initialize checks that nothing still waits for sign-in: the count stays at 2.
        Cloud.Provider.Initialize();
        Assert.Equal(2, Overlays());
    }

    [Fact]
    public void LightningBranchesAtStartSwitchesModesAndStrikesEachEnemyKilled()
    {
        // The saved Unarmed upgrade is for the berserk later in the test. At start the pool holds
        // 100 bolts under DemoScript, and one branch of 4 to 6 bolts is live.
        Play.Start(Play.Saved(("Unarmed_upgrade1", 5)));
        Assert.Equal(100, DemoScript.instance.transform.childCount);
        Assert.Equal(1, Branches());
        Assert.InRange(BranchBolts().Count, 4, 6);

        // Nodes mode takes a pooled bolt each frame (16 frames); mode 1 stops it.
        Play.Do("key Alpha5", "wait 0.25");
        Assert.Equal(16, Pooled().Count);
        // Mode 1 stops the requests; 0.6 s lets the pooled bolts and the start-up branch complete,
        // so none are left.
        Play.Do("key Alpha1", "wait 0.6");
        Assert.Empty(Pooled());
        Assert.Equal(0, Branches());

        Random.InitState(1); // the waves: two a side at 3 s
        Play.Do("click Play", "wait 3");
        CharacterController player = CharacterController.player;
        List<CharacterController> enemies = player.rightGenerator.npcs.Concat(player.leftGenerator.npcs).ToList();
        Assert.True(player.leftGenerator.npcs.Count > 0 && player.rightGenerator.npcs.Count > 0);
        // Points are taken before the lightning removes the enemies. Each branch bolt starting at
        // the player's point must end on an enemy's point, in list order with the right generator
        // first.
        Vector2 from = OnLightningCamera(player.transform.position);
        List<Vector2> to = enemies.Select(e => OnLightningCamera(e.transform.position)).ToList();
        // lightning kills every enemy on both sides and starts one branch per enemy.
        HatManager.instance.lightning();
        Assert.Empty(player.leftGenerator.npcs.Concat(player.rightGenerator.npcs));
        Assert.Equal(enemies.Count, Branches());
        Assert.Equal(to, BranchBolts().Where(b => b.Start == from).Select(b => b.End));

        // Berserk (certain on this seed with Unarmed's chain upgrade at 5) strikes the side faced.
        Play.Do("wait 2.5");
        NpcGenerator faced = player.side == 1 ? player.rightGenerator : player.leftGenerator;
        int count = faced.npcs.Count;
        Assert.True(count > 0);
        // checkBerserk rolls on Random, so the seed is set right before it; every enemy it kills
        // gets its own branch.
        Random.InitState(14);
        WeaponManager.instance.checkBerserk();
        Assert.Empty(faced.npcs);
        Assert.Equal(count, Branches());
        Assert.DoesNotContain(Play.Printed, s => s.Contains("Exception"));
    }

    [Fact]
    public void ThePoolReusesCompletedBoltsAndDropsRequestsWhenEmpty()
    {
        Play.Start();
        // Nodes mode asks for a bolt a frame; each completes in 0.5 s and goes back to the pool.
        Play.Do("key Alpha5", "wait 2");
        // After 2 s, 30 bolts are out at once because bolts return at the rate they are taken; the
        // pool still holds all 100 children.
        Assert.Equal(30, Pooled().Count);
        Assert.Equal(100, DemoScript.instance.transform.childCount);

        // FadeOutRate 0.25 on every pooled bolt keeps them out long enough for all 100 to be
        // taken; later requests find the pool empty and are dropped without an exception.
        foreach (Transform t in DemoScript.instance.transform)
        {
            t.GetComponent<LightningBolt>().FadeOutRate = 0.25f;
        }
        Play.Do("wait 2");
        Assert.Equal(100, Pooled().Count);
        Assert.Equal(100, DemoScript.instance.transform.childCount);
        Assert.DoesNotContain(Play.Printed, s => s.Contains("Exception"));
        // After mode 1, 4.1 s lets even the slow-fading bolts complete and return.
        Play.Do("key Alpha1", "wait 4.1");
        Assert.Empty(Pooled());
    }

    [Fact]
    public void ABranchCompletesWhenAllItsBoltsDo()
    {
        Play.Start();
        List<LightningBolt> bolts = BranchBolts();
        // FadeOutRate 1 on the first bolt only keeps it live after the rest finish by 0.6 s. The
        // branch stays until that bolt also completes by 1.1 s.
        bolts[0].FadeOutRate = 1f;
        Play.Do("wait 0.6");
        Assert.Equal(new[] { bolts[0] }, BranchBolts());
        Assert.Equal(1, Branches());
        Play.Do("wait 0.5");
        Assert.Empty(BranchBolts());
        Assert.Equal(0, Branches());
    }

    [Fact]
    public void MenuBehavioursRunInTheMenuScene()
    {
        Play.Start();
        GameObject character = GameObject.Find("MenuCharacter");
        Cloak cloak = character.transform.FindChild("Cloak").GetComponent<Cloak>();
        HingeJoint2D hinge = cloak.anchor.GetComponent<HingeJoint2D>();
        // The hinge motor toggles every pendulumDelay (0.5 s), sampled mid-way.
        List<float> speeds = new List<float>();
        Play.Do("wait 0.25");
        // Samples at 0.25, 0.75, 1.25 and 1.75 s land in alternate 0.5 s halves, so the motor
        // speed reads 0, 1, 0, 1.
        for (int i = 0; i < 4; i++)
        {
            speeds.Add(hinge.motor.motorSpeed);
            Play.Do("wait 0.5");
        }
        Assert.Equal(new[] { 0f, 1f, 0f, 1f }, speeds);

        // A long weapon shifts the chaser's target: the character walks over and the cloak follows.
        Play.Do("click Items", "wait 1");
        // Thirteen drags of -228 scroll the items list to the Naginata. 1.5 s lets the character
        // reach x 5, and the cloak's line runs through its pieces' positions.
        for (int i = 0; i < 13; i++)
        {
            Play.Do("drag -228");
        }
        Play.Do("wait 1.5");
        Assert.Equal("Naginata", WeaponManager.instance.viewedWeapon);
        Assert.Equal(5f, character.transform.position.x, 2);
        Assert.Equal(cloak.pieces.Select(p => p.transform.position), cloak.GetComponent<LineRenderer>().positions);
        // Leaving Items sends the character back to x 0.
        Play.Do("click ItemsBack", "wait 1.5");
        Assert.Equal(0f, character.transform.position.x, 2);

        DailyRewardButton[] slots = DailyReward.instance.dailyRewardSlots;
        // setState 1 marks a slot claimed, with claim hidden and claimed shown. setState 2 marks
        // the slot to claim: glow on, canvas group at full alpha, glow turned 10 degrees after 1
        // s. Slot 2, untouched, keeps its rotater off.
        slots[0].setState(1);
        slots[1].setState(2);
        Play.Do("wait 1");
        Assert.False(slots[0].claim.activeSelf);
        Assert.True(slots[0].claimed.activeSelf);
        Assert.True(slots[1].glowImage.activeSelf);
        Assert.Equal(1f, slots[1].canvasGroup.alpha);
        Assert.Equal(10f, slots[1].glowImage.transform.rotation.eulerAngles.z, 0);
        Assert.False(slots[2].rotater.enabled);

        // Fade out then hide; fade in then load the level.
        GameObject fader = GameObject.Find("Canvas").transform.FindChild("Fader").gameObject;
        Assert.False(fader.activeSelf);
        // At speed 2 the alpha is near 0.5 after 0.25 s and the fader is off by 0.6 s. The loading
        // fade still has the same UIManager at 0.25 s and a new scene's instance by 0.6 s.
        Fader.fade(2f, Color.black, false, 0);
        Play.Do("wait 0.25");
        Assert.InRange(fader.GetComponent<Image>().color.a, 0.4f, 0.6f);
        Play.Do("wait 0.35");
        Assert.False(fader.activeSelf);
        UIManager menu = UIManager.instance;
        Fader.fade(2f, Color.black, true, 0);
        Play.Do("wait 0.25");
        Assert.Same(menu, UIManager.instance);
        Play.Do("wait 0.35");
        Assert.NotSame(menu, UIManager.instance);

        // GetGameWidthFromEditor acts only in the editor, so a wider screen leaves the ratio alone.
        float ratio = UIManager.instance.carousel.screenRatio;
        Engine.SetScreen(1920, 1080);
        Play.Do("wait 0.1");
        Assert.Equal(ratio, UIManager.instance.carousel.screenRatio);
        Assert.DoesNotContain(Play.Printed, s => s.Contains("Exception"));
    }

    [Fact]
    public void RotateSpinsOrSwingsBackAtItsLimits()
    {
        Play.Start();
        // setState 2 starts both rotaters: rotater2 swings between its angle limits while rotater
        // spins on.
        DailyRewardButton slot = DailyReward.instance.dailyRewardSlots[0];
        slot.setState(2);
        Rotate swing = slot.rotater2;
        // 10 degrees a second: it reaches maxAngle 20 at 2 s and turns back.
        Play.Do("wait 2.1");
        Assert.Equal(-1, swing.side);
        Assert.InRange(swing.transform.rotation.eulerAngles.z, 18.5f, 20f);
        // Down through 0 to minAngle 340 (-20) at 6 s, then up again.
        Play.Do("wait 4");
        Assert.Equal(1, swing.side);
        Assert.InRange(swing.transform.rotation.eulerAngles.z, 340f, 341.5f);
        // rotater never turns back: 61 degrees after 6.1 s at 10 a second.
        Assert.Equal(61f, slot.rotater.transform.rotation.eulerAngles.z, 0);
    }

    [Fact]
    public void BackgroundLayersFollowTheCameraAndRepeat()
    {
        Play.Start();
        Play.Do("click Play", "wait 1");
        BackgroundLayer layer = Engine.Live<BackgroundLayer>().Single(b => b.isParent);
        List<Transform> copies = Engine.Live<BackgroundLayer>().Where(b => !b.isParent).Select(b => b.transform).ToList();
        Assert.Equal(2, copies.Count);
        Transform cam = Camera.main.transform;
        float layer0 = layer.transform.position.x, cam0 = cam.position.x;
        // The camera jumps 50 units a step up to 2000. The parent layer must end at its start plus
        // the camera's travel times parallaxFactor, to 2 decimals.
        for (int x = 50; x <= 2000; x += 50)
        {
            cam.position = new Vector3(x, cam.position.y, cam.position.z);
            Engine.Step();
        }
        Assert.Equal(layer0 + (cam.position.x - cam0) * layer.parallaxFactor, layer.transform.position.x, 2);
        // Each copy that falls a width behind jumps past its twin, so both stay around the camera.
        Assert.All(copies, c => Assert.InRange(cam.position.x - c.position.x, -300f, 300f));
        Assert.Equal(300f, Mathf.Abs(copies[0].position.x - copies[1].position.x), 2);
    }

    [Fact]
    public void LangGivesTheChosenLanguagesStringsInTheGame()
    {
        Play.Start();
        // Lang returns the chosen language's string, or the key in angle brackets when it has
        // none, as "shop" shows.
        Lang.setLanguage("English");
        Assert.Equal("Play", Lang.getString("play"));
        Assert.Equal("<shop>", Lang.getString("shop"));
    }

    [Fact]
    public void LangReadsOnlyTheChosenLanguagesSection()
    {
        // English ends at its end tag, so Turkish's "play" neither replaces it nor is added twice.
        Lang.setLanguage("English");
        Assert.Equal("Items", Lang.getString("items"));
        Lang.setLanguage("Turkish");
        Assert.Equal("Oyna", Lang.getString("play"));
        Assert.Equal("<items>", Lang.getString("items"));
        // French gives no string for "play" either, so the bracketed key comes back.
        Lang.setLanguage("French");
        Assert.Equal("<play>", Lang.getString("play"));
    }

    [Fact]
    public void StudioListsStartWithADashAndPadRepeatedNames()
    {
        // GetStudioNames puts "-" first unless false is passed, and adds one trailing space for
        // each earlier equal name, so the second "Acme" becomes "Acme "; null gives just "-".
        // GetGameNames does the same for the games of the studio at that index, and a null games
        // list or a null studio list yields only "-".
        Game run = new Game("Run", 1, "key", "secret");
        List<Studio> studios = new List<Studio> { new Studio("Acme", "1", new List<Game> { run, run, run }), new Studio("Acme", "2", null) };
        Assert.Equal(new[] { "-", "Acme", "Acme " }, Studio.GetStudioNames(studios));
        Assert.Equal(new[] { "Acme", "Acme " }, Studio.GetStudioNames(studios, false));
        Assert.Equal(new[] { "-" }, Studio.GetStudioNames(null));
        Assert.Equal(new[] { "-", "Run", "Run ", "Run  " }, Studio.GetGameNames(0, studios));
        Assert.Equal(new[] { "-" }, Studio.GetGameNames(1, studios));
        Assert.Equal(new[] { "-" }, Studio.GetGameNames(0, null));
    }
}

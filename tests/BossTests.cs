using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests
{
    /// <summary>A run one kill short of the boss, then the 80th kill by a dash at the nearest enemy.</summary>
    static void To80Kills(int seed, Action<string> prefs = null)
    {
        Play.Start(prefs);
        UnityEngine.Random.InitState(seed);
        Play.Do("wait 1", "click Play", "wait 1");
        GameManager.instance.bossMinionCount = 79;
        KillOne();
        Assert.Equal(80, GameManager.instance.bossMinionCount);
    }

    static void KillOne()
    {
        int kills = GameManager.instance.minionsKilled;
        CharacterController p = CharacterController.player;
        Until(() => GameManager.instance.minionsKilled > kills, () =>
            Play.Do(Near(p.rightGenerator, p) < 15f ? "right" : Near(p.leftGenerator, p) < 15f ? "left" : "wait 0.01"));
    }

    /// <summary>The boss button pressed at the 80th kill, then the wait until the first arrows show.</summary>
    static Boss ToTheArrows(int seed)
    {
        To80Kills(seed);
        Play.Do("click BossButton");
        Until(Arrows);
        return Boss.instance;
    }

    static float Near(NpcGenerator g, CharacterController p)
    {
        return g.npcs.Where(n => n.tag != "Dead").Select(n => Mathf.Abs(n.transform.position.x - p.transform.position.x)).DefaultIfEmpty(999f).Min();
    }

    static bool Arrows()
    {
        return GameManager.instance.state == "bossFight" && Boss.instance.tapDirectionSprites.Count > 0;
    }

    /// <summary>The keys that answer the arrows on screen, in their order.</summary>
    static string[] Answers()
    {
        return Boss.instance.tapDirectionSprites.Select(a => a.name.StartsWith("ArrowRight") ? "right" : "left").ToArray();
    }

    static void Until(Func<bool> done, Action step = null)
    {
        for (int f = 0; f < 30 * 60 && !done(); f++)
        {
            if (step != null) step(); else Engine.Step();
        }
        Assert.True(done());
    }

    [Fact]
    public void ClearingEverySequenceKillsTheBossAndTheRunGoesOn()
    {
        // Kingslayer gives 2^3 souls a kill, so the fatality gives 75 x 8.
        To80Kills(7, path => { Play.Saved(("Kingslayer_purchased", 1))(path); PlayerPrefs.SetString("selectedWeapon", "Kingslayer"); });
        GameManager game = GameManager.instance;
        CharacterController player = CharacterController.player;
        Assert.True(game.bossButton.GetComponent<UnityEngine.UI.Button>().interactable);
        Play.Do("click BossButton");
        Assert.True(game.bossMode);
        Assert.Empty(player.leftGenerator.npcs.Concat(player.rightGenerator.npcs));
        Until(() => game.state == "loadingBossStage2");
        // Sequences as a plain text file: a line each, the last one ended too.
        Boss.instance.textAssets[1] = new TextAsset("1,0,1\n0,1\n");
        Assert.NotNull(WeaponManager.instance.copiedWeapon);
        Assert.False(WeaponManager.instance.realWeaponSprite.gameObject.activeSelf);
        Play.Do("wait 1");
        Assert.StartsWith("Now thats a big spider!", ToastManager.instance.text.text);

        // The camera pans to the spider before the fight starts; the run's scene is gone by then.
        Until(() => game.state == "bossFight");
        Boss boss = Boss.instance;
        Assert.True(Mathf.Abs(Camera.main.transform.position.x - boss.spider.transform.position.x) <= 3f);
        Assert.True(player == null);
        Until(Arrows);
        Assert.StartsWith("If you dont tap fast enough", ToastManager.instance.text.text);
        int souls = game.soulsCollected, score = game.currentScore;

        while (boss.animator.currentState != "fatality")
        {
            Assert.Contains(string.Join(",", Answers()), new[] { "right,left,right", "left,right" });
            Play.Do(Answers());
            Until(() => Arrows() || boss.animator.currentState == "fatality");
        }
        Until(() => game.state == "playing");
        Assert.Equal(1, game.bossesKilled);
        Assert.Equal(600, game.soulsCollected - souls);
        Assert.Equal(score + 200, game.currentScore);
        Assert.Equal("+600 SOULS", UIManager.instance.floatingText[0].text.text);
        Assert.True(WeaponManager.instance.copiedWeapon == null);
        Assert.Same(game.mainObject, CharacterController.player.transform.parent.gameObject);
        Assert.Equal(1f, Time.timeScale);
        KillOne();
    }

    [Fact]
    public void AWrongTapKillsThePlayerAndTheGameOverScreenShows()
    {
        Boss boss = ToTheArrows(7);
        string[] keys = Answers();
        Assert.NotEqual(keys[0], keys[1]);
        // Each tap is checked against the oldest arrow left, so the first answer again is wrong.
        Play.Do(keys[0], keys[0]);
        Assert.Equal("death", boss.animator.currentState);
        Assert.Equal(0f, CameraManager.instance.flashImage.color.g);
        Assert.True(boss.tapDirectionSprites.All(a => a == null));
        Assert.Equal(0.4f, Time.timeScale);

        Play.Do("wait 6");
        Assert.Same(UIManager.instance.gameOverScreen, UIManager.instance.currentScreen);
        Assert.Equal("0", StatManager.instance.gameOverBosses.text);
        Assert.Equal("UI", GameManager.instance.state);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void EachTapMustComeWithinOneAndAHalfSecondsOfTheLast()
    {
        Boss boss = ToTheArrows(7);
        string[] keys = Answers();
        Play.Do("wait 1.4", keys[0], "wait 1.4");
        Assert.StartsWith("fight", boss.animator.currentState);
        Assert.Equal(0.05f, boss.animator.speed);

        Play.Do("wait 0.2");
        Assert.Equal("death", boss.animator.currentState);
        Assert.Equal("bossFightClosing", GameManager.instance.state);
    }

    [Fact]
    public void TheFightPlaysOneOfTheFirstFourThenTheOthersOnceEachAndEachClearedSequenceResumesIt()
    {
        // Seed 6 starts with the first animation; seed 2 plays its first one twice in a row.
        foreach (int seed in new[] { 6, 2 })
        {
            To80Kills(seed);
            Play.Do("click BossButton");
            Until(() => GameManager.instance.state == "loadingBossStage2");
            // A fight as long as the list shows the whole order.
            Boss boss = Boss.instance;
            boss.fightAnimationsCount = boss.fightingAnimationList.Count;
            Until(Arrows);
            List<string> order = new List<string>();
            while (Arrows())
            {
                order.Add(boss.animator.currentState);
                Assert.Equal(0.05f, boss.animator.speed);
                Play.Do(Answers());
                Assert.Equal(1f, boss.animator.speed);
                Until(() => Arrows() || boss.animator.currentState == "fatality");
            }
            Assert.Contains(order[0], boss.fightingAnimationList.Take(4));
            Assert.Equal(boss.fightingAnimationList.Skip(1), order.Skip(1).OrderBy(s => s));
        }
    }
}

/*
 * Plays runs with Play's commands and direct calls on the singletons, checking dashes, misses,
 * kills, soul rewards, bonus procs, pause and resume, wave parsing, and the game over with what it
 * saves. StartRun seeds UnityEngine.Random before clicking Play, so the waves and every chance
 * roll after it follow the seed. Prefs adds a chosen hat and weapon to saved ints. InReach and
 * Until let a test wait frame by frame for an enemy to come within dash range, capped at 1200
 * steps so a test fails on its asserts instead of looping forever.
 */
using System;
using System.Linq;
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.Internal;
using Trollpants.CloudOnce.Internal.Providers;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

public class RunTests
{
    static CharacterController P => CharacterController.player;
    static GameManager Gm => GameManager.instance;
    static UIManager Ui => UIManager.instance;
    static StatManager Stats => StatManager.instance;

    /// <summary>
    /// Play.Saved runs first, since it resets the engine on the prefs path and writes the ints; the
    /// hat and weapon strings are written after it.
    /// </summary>
    static Action<string> Prefs(string hat, string weapon, params (string key, int value)[] values)
    {
        return path => { Play.Saved(values)(path); PlayerPrefs.SetString("selectedHat", hat); PlayerPrefs.SetString("selectedWeapon", weapon); };
    }

    static void StartRun(Action<string> prefs = null, int seed = 1)
    {
        Play.Start(prefs);
        Random.InitState(seed);
        Play.Do("wait 1", "click Play", "wait 1");
    }

    // A living enemy on the side (1 right, -1 left) that a dash would reach.
    static bool InReach(int side)
    {
        // Side times the offset must be within 5 of 9, so an enemy 4 to 14 units out on that side
        // counts; the player and dead enemies are left out.
        return Engine.Live<CharacterController>().Any(c => !c.isPlayer && c.tag != "Dead" && Mathf.Abs((c.transform.position.x - P.transform.position.x) * side - 9f) < 5f);
    }

    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 1200 && !done(); i++)
            Engine.Step();
    }

    static bool Shown(int floating) => Ui.floatingText[floating].animator.currentState == "Show";

    [Fact]
    public void PlayOpensTheRunWhereDashesKillOnBothSidesAndAMissStaggers()
    {
        // The first run gets the Urban background; after a restart the next run is on Forest.
        StartRun();
        Assert.Equal("Urban(Clone)", Gm.backgroundObject.name);
        Assert.StartsWith("Click right or left", ToastManager.instance.text.text);
        Assert.True(P.leftGenerator.npcs.Count > 0 && P.rightGenerator.npcs.Count > 0);

        // Nothing in reach yet: the dash ends at the stopper.
        Play.Do("right", "wait 0.3");
        Assert.Equal("MISSED!", Ui.floatingText[0].text.text);
        Assert.Equal("recoveringAfterMiss", P.playerState);
        Assert.Equal("special_stagger", P.anim.currentState);

        Until(() => InReach(1));
        // A hit gives 2 souls, a score and highscore of 1, and a difficulty of 3.0225 to 4 places.
        Play.Do("right", "wait 0.1");
        Assert.Equal(2, EconomyManager.instance.souls);
        Assert.Equal("+2 SOULS", Ui.floatingText[0].text.text);
        Assert.Equal(("1", "1"), (Gm.gameScoreText.text, Gm.gameHighscoreText.text));
        Assert.Equal(3.0225f, Gm.difficulty, 4);

        Until(() => InReach(-1));
        // A tap at x 100 is on the left half of the screen, so the dash goes left and the side
        // becomes -1.
        Play.Do("tap 100 900", "wait 0.1");
        Assert.Equal(-1, P.side);
        Assert.Equal(4, EconomyManager.instance.souls);
        Assert.StartsWith("If you attack too early", ToastManager.instance.text.text);

        Play.Restart();
        Play.Do("wait 1", "click Play", "wait 1");
        Assert.Equal("Forest(Clone)", Gm.backgroundObject.name);
    }

    [Fact]
    public void BonusesFireAtTheirChances()
    {
        // Chances at their top: drain 30%, berserk 15%, slow time 10%, the Crown blocks at 65% with
        // lightning for sure. Seed 96 gives each in the first waves.
        StartRun(Prefs("Crown", "Unarmed", ("Crown_upgrade0", 5), ("Crown_upgrade2", 5), ("Unarmed_upgrade0", 5), ("Unarmed_upgrade1", 5), ("Unarmed_upgrade2", 5)), 96);
        int kills = 0, berserk = 0;
        float slowFrom = 0f, slowTo = 0f;
        // Up to 720 steps, stopping at the Crown's first block. The player dashes only when free,
        // only at an enemy in reach, and only in the first 8 s, so later enemies walk in and one
        // reaches the player for the block.
        for (int i = 0; i < 720 && Gm.hatBlocks == 0; i++)
        {
            bool free = P.playerState == "standing" || P.playerState == "recoveringAfterHit";
            if (Time.time < 8f && free && InReach(1)) Play.Do("right");
            else if (Time.time < 8f && free && InReach(-1)) Play.Do("left");
            else Engine.Step();
            // The test treats more than one kill in a step as berserk and keeps the count for the
            // check after the loop.
            if (Gm.minionsKilled - kills > 1 && Gm.hatBlocks == 0)
            {
                // Berserk: a bolt to each enemy of the side faced, the other side untouched.
                berserk = Gm.minionsKilled - kills;
                Assert.Empty((P.side == 1 ? P.rightGenerator : P.leftGenerator).npcs);
                Assert.NotEmpty((P.side == 1 ? P.leftGenerator : P.rightGenerator).npcs);
                // The dash kills one enemy itself, so berserk minus one branches are live.
                Assert.Equal(berserk - 1, Engine.Live<Transform>().Count(t => t.name == "Branch(Clone)"));
            }
            kills = Gm.minionsKilled;
            // Slow time sets timeScale to 0.6; the two times mark its start and end, which must be
            // 2 s apart to a tenth.
            if (Time.timeScale == 0.6f && slowFrom == 0f) slowFrom = Time.time;
            if (Time.timeScale == 1f && slowFrom > 0f && slowTo == 0f) slowTo = Time.time;
        }
        // On seed 96 the berserk kills 3 in one step.
        Assert.Equal(3, berserk);
        Assert.Equal(2f, slowTo - slowFrom, 1);
        Assert.True(Shown(3));
        Assert.True(Shown(4));

        // The Crown blocked the enemy that reached the player: it dropped, lightning killed all.
        Assert.True(Shown(2));
        Assert.True(HatManager.instance.dropped);
        Assert.NotNull(P.hat.GetComponent<Rigidbody2D>());
        Assert.Same(Gm.mainObject.transform, P.hat.transform.parent);
        Assert.Empty(P.leftGenerator.npcs.Concat(P.rightGenerator.npcs));
        Assert.NotEqual("dying", P.playerState);
        // With the hat dropped, blockProc reports no further block.
        Assert.False(HatManager.instance.blockProc());
    }

    [Fact]
    public void AnEnemyReachingThePlayerEndsTheRunAndTheGameOverIsSaved()
    {
        // rateus is saved as 4, and the game over raises it to 5.
        StartRun(Play.Saved(("rateus", 4)));
        // Signed in and not a guest, the game over posts score and kills to the leaderboards,
        // unlike the guest run in the last test.
        CloudServiceSingletonBase<GooglePlayGamesCloudProvider>.Instance.IsGuestUserDefault = false;
        Cloud.Provider.Initialize(false);
        Until(() => InReach(1) || InReach(-1));
        // One dash at the first enemy in reach, then no more input, so the run ends at 1 kill and
        // 2 souls when an enemy reaches the player.
        Play.Do(InReach(1) ? "right" : "left");
        Until(() => P.playerState == "dying");
        // The game screen stays up 2.9 s after dying, and the game-over screen has replaced it by
        // 3.3 s.
        Play.Do("wait 2.9");
        Assert.True(Shown(6));
        Assert.Same(Ui.gameScreen, Ui.currentScreen);
        Play.Do("wait 0.4");
        Assert.Same(Ui.gameOverScreen, Ui.currentScreen);
        Assert.Equal(new[] { "1", "2", "1", "0" }, new[] { Stats.gameOverScore.text, Stats.gameOverSouls.text, Stats.gameOverMinions.text, Stats.gameOverBosses.text });
        Assert.Equal("2", PlayerPrefs.GetString("souls"));
        Assert.Equal(new long[] { 1, 1 }, new[] { "Score", "MinionKills" }.Select(Cloud.Provider.Leaderboards.Get));
        // One interstitial ad is shown at this game over.
        Assert.Equal(1, HZInterstitialAd.Shown);
        Assert.Equal(5, PlayerPrefs.GetInt("rateus"));
        Play.Do("wait 1");
        Assert.Same(AudioManager.instance.menuClip, AudioManager.instance.soundtrackSource.clip);

        // The stats screen then shows the saved totals: highest score 1, one kill, one death, 2
        // souls collected.
        Play.Do("click GameOverBack", "wait 1", "click Stats", "wait 1");
        Assert.Equal(new[] { "1", "1", "1", "2" }, new[] { Stats.highestScoreText.text, Stats.minionKillsText.text, Stats.deathsText.text, Stats.soulsCollectedText.text });
    }

    [Fact]
    public void EscapePausesTheRunAndResumeCountsDownWhileSlowTimeWaits()
    {
        // Slow time runs: the pause holds it off and it comes back after.
        StartRun();
        WeaponManager.instance.StartCoroutine("timeSlow");
        // The pause holds timeScale at 0.0001 rather than 0. Presses and taps during it are
        // ignored, and the enemies move less than a tenth of a unit.
        Play.Do("wait 0.1", "key Escape", "wait 0.5");
        Assert.True(Ui.paused);
        Assert.Equal(0.0001f, Time.timeScale);
        Assert.Same(Ui.pauseScreen, Ui.currentScreen);

        float x = P.rightGenerator.npcs[0].transform.position.x;
        Play.Do("right", "tap 100 900", "wait 1");
        Assert.Equal("standing", P.playerState);
        Assert.Empty(P.actionQueue);
        Assert.Equal(x, P.rightGenerator.npcs[0].transform.position.x, 1);

        // Resume counts 3, 2, 1 a second apart, then unpauses, and the slow time comes back at
        // 0.6.
        Play.Do("click Resume", "wait 0.1");
        Assert.Equal("3", Ui.countdownObj.text);
        Play.Do("wait 1");
        Assert.Equal("2", Ui.countdownObj.text);
        Play.Do("wait 1");
        Assert.Equal("1", Ui.countdownObj.text);
        Play.Do("wait 1.1");
        Assert.False(Ui.paused);
        Assert.Same(Ui.gameScreen, Ui.currentScreen);
        Assert.Equal(0.6f, Time.timeScale);
        Play.Do("right");
        Assert.Equal("running", P.playerState);

        // Ending the effects early undoes the slow-down and its tint.
        WeaponManager.instance.endEffects();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CameraManager.instance.grayscaleImage.enabled);
    }

    [Fact]
    public void WavesAreParsedPerSideAndTheTierFollowsDifficulty()
    {
        StartRun();
        MasterGenerator master = GameObject.Find("MasterGenerator").GetComponent<MasterGenerator>();
        // The generator is disabled so only the test's calls pick waves. Each difficulty maps to a
        // tier: 3.69 to tier 0 up to 6 for tier 4. Two calls in a row must give different strings
        // from that tier's list.
        master.enabled = false;
        foreach (var (difficulty, tier) in new[] { (3.69f, 0), (4.39f, 1), (5.09f, 2), (5.79f, 3), (6f, 4) })
        {
            Gm.difficulty = difficulty;
            master.newString();
            string first = master.waveString;
            master.newString();
            Assert.NotEqual(first, master.waveString);
            Assert.All(new[] { first, master.waveString }, w => Assert.Contains(w, master.waveStrings[tier]));
        }

        // "2,4-1": the front enemy stands 100 + gap x 12.5 out (the left list read from its end),
        // the rest a gap apart; the seed picks which half goes left. Gaps read the same on a
        // device whose locale writes decimals with a comma.
        foreach (var (seed, wave, left, right) in new[] { (1, "2,4-1", new[] { -150f, -175f }, new[] { 112.5f }), (0, "2,4-1", new[] { -112.5f }, new[] { 125f, 175f }), (1, "1.5,4-1.5", new[] { -150f, -168.75f }, new[] { 118.75f }) })
        {
            // lightning clears the previous case's enemies before the next wave. Seed 1 on
            // "2,4-1": the 1 goes right at 100 + 1 x 12.5 = 112.5, and the left list "2,4" read
            // from its end puts 4 in front at 100 + 50 = 150 and the next 2 x 12.5 = 25 further
            // out, at 175.
            HatManager.instance.lightning();
            Gm.difficulty = 0f;
            master.waveString = wave;
            Random.InitState(seed);
            Play.InCulture("de-DE", master.sendWave);
            Play.Do("wait 0.1");
            Assert.Equal(left, P.leftGenerator.npcs.Select(n => n.transform.position.x));
            Assert.Equal(right, P.rightGenerator.npcs.Select(n => n.transform.position.x));
        }
    }

    [Fact]
    public void AKillGivesTwoToTheU2DoubledOnDrainTripledByTheCloakDoubledByX2Souls()
    {
        // Oblivion's U2 is 5; its first upgrade makes the drain chance 25%.
        StartRun(Prefs("Bald", "Oblivion", ("Oblivion_upgrade0", 5)));
        EconomyManager economy = EconomyManager.instance;
        Random.InitState(0);  // drain roll 72
        // Two to the power 5 gives 32; roll 72 is over the 25% drain chance, so no drain and its
        // floating text stays hidden.
        Gm.enemyKilled();
        Assert.Equal(32, economy.souls);
        Assert.False(Shown(4));

        economy.hasCloak = true;
        economy.hasX2Souls = true;
        Random.InitState(1);  // drain roll 24
        Gm.enemyKilled();
        // Roll 24 is under 25, so drain doubles: 32 x 2, then x 3 for the cloak and x 2 for x2
        // souls, gives 384.
        Assert.Equal(32 + 384, economy.souls);
        Assert.Equal("+384 SOULS", Ui.floatingText[0].text.text);
        Assert.True(Shown(4));

        // The kill would push difficulty past 6, but it stops at 6.
        Gm.difficulty = 5.99f;
        Gm.enemyKilled();
        Assert.Equal(6f, Gm.difficulty);
    }

    [Fact]
    public void AMissLocksPressesForTheHatsRecoveryTime()
    {
        // The Cap's second upgrade at 3 cuts recovery to 0.75 - 3/12 = 0.5 s.
        StartRun(Prefs("Cap", "Unarmed", ("Cap_upgrade1", 3)));
        Play.Do("right");
        Until(() => P.playerState != "running");
        Assert.Equal("recoveringAfterMiss", P.playerState);
        // At 0.4 s the 0.5 s recovery is not over, so the left press is dropped, not queued; by
        // 0.55 s the player is standing.
        Play.Do("wait 0.4", "left");
        Assert.Equal("recoveringAfterMiss", P.playerState);
        Assert.Empty(P.actionQueue);
        Play.Do("wait 0.15");
        Assert.Equal("standing", P.playerState);

        // After a berserk kill, reaching the stopper is no miss.
        P.lastHitProcced = true;
        Play.Do("left");
        Until(() => P.playerState != "running");
        Assert.Equal("standing", P.playerState);
        // The flag is used up by that stopper check.
        Assert.False(P.lastHitProcced);
    }

    [Fact]
    public void PressesQueueOnlyWhileFreeAndTapsPickTheScreenHalf()
    {
        StartRun();
        P.hitButtonPressed(true);
        P.hitButtonPressed(true);
        Engine.Step();
        // One a frame: the first dashes right and the second waits; a press while dashing is dropped.
        Assert.Equal("running", P.playerState);
        Assert.Equal(1, P.side);
        Assert.Equal(new[] { -1 }, P.actionQueue.ToArray());
        P.hitButtonPressed(false);
        Assert.Single(P.actionQueue);
        Until(() => P.playerState != "running");
        Assert.Empty(P.actionQueue);

        // A tap at (1000, 1800) does not start a dash; one at (100, 900), on the left half, does.
        Play.Do("wait 1", "tap 1000 1800");
        Assert.Equal("standing", P.playerState);
        Play.Do("tap 100 900");
        Assert.Equal("running", P.playerState);
        Assert.Equal(-1, P.side);
    }

    [Fact]
    public void GameOverAddsTheRunToTheSavedTotalsAsAGuestWithAdsOff()
    {
        // The saved totals grow by the run: minion kills 10 + 5, deaths 2 + 1, and boss kills and
        // hat blocks from the run. highestScore stays 50 because 30 is lower and becomes 70 when a
        // later run beats it. As a guest with the ads key at 1, the leaderboard stays at 0 and no
        // ad shows.
        Play.Start(Play.Saved(("highestScore", 50), ("minionKills", 10), ("deaths", 2), ("ads", 1)));
        (Gm.currentScore, Gm.minionsKilled, Gm.bossesKilled, Gm.soulsCollected, Gm.hatBlocks) = (30, 5, 1, 100, 2);
        Gm.gameOver();
        Assert.Equal(new[] { 50, 15, 1, 3, 2 }, new[] { "highestScore", "minionKills", "bossKills", "deaths", "hatBlocks" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Equal("100", PlayerPrefs.GetString("soulsCollected"));
        Assert.Equal(30, Stats.currentScore);
        Assert.Equal(0, Cloud.Provider.Leaderboards.Get("Score"));
        Assert.Equal(0, HZInterstitialAd.Shown);

        Gm.currentScore = 70;
        Gm.gameOver();
        Assert.Equal(new[] { 70, 20, 4 }, new[] { "highestScore", "minionKills", "deaths" }.Select(k => PlayerPrefs.GetInt(k)));
    }
}

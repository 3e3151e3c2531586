/*
 * Exercises the game's start-up grants, daily reward, rate-us prompt and local notifications
 * through the Play driver, asserting on manager singletons, PlayerPrefs and the recorded
 * EtceteraAndroid and GameAnalytics output. WithServer runs a body while http_proxy points at a
 * SetupServer, so the game's requests reach it. The first test changes the server's DayOffset
 * between restarts, then stops the server to see the offline path. The other daily-reward tests
 * call DailyReward.show directly with server time strings, which they treat as UTC. The rate-us
 * tests seed the saved counter with Play.Saved and check that it survives Play.Restart.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class ServerTests
{
    /// <summary>Runs body with the game's http_proxy setting pointed at the server, then puts it back.</summary>
    static void WithServer(SetupServer server, Action body)
    {
        // The old value is read before the change so the finally block can put it back, including
        // null when it was unset. Stop runs first, so the server is down before the environment is
        // restored, even when body throws.
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        try
        {
            // Start is given port 0, and its return value is used as the port in the proxy URL.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Start(0));
            body();
        }
        finally
        {
            server.Stop();
            Environment.SetEnvironmentVariable("http_proxy", proxy);
        }
    }

    [Fact]
    public void TheSetupServerGrantsAtStartAndTheNextDayOpensTheDailyReward()
    {
        // Each setting here has a matching assertion after the first half-second wait.
        SetupServer server = new SetupServer { Souls = 500, NoAds = true, X2Souls = true, UnlockAll = true, MasterCape = true, AdType = "video" };
        WithServer(server, () =>
        {
            Play.Start();
            Play.Do("wait 0.5");
            EconomyManager economy = EconomyManager.instance;
            Assert.Equal("500", economy.soulTexts[0].text);
            Assert.True(AdManager.instance.adsDisabled);
            Assert.True(economy.hasX2Souls);
            Assert.True(economy.hasCloak && economy.cloak.enabled);
            Assert.All(WeaponManager.instance.weaponInfos.Values, w => Assert.True(WeaponManager.instance.isOwned(w.name)));
            Assert.All(HatManager.instance.hatInfos.Values, h => Assert.True(HatManager.instance.isOwned(h.name)));
            Assert.Equal("video", PlayerPrefs.GetString("adType", ""));

            // Day 1 only saves the count; the reminder is due at 19:00 the next day.
            Assert.Equal(1, PlayerPrefs.GetInt("dailyRewardCount", 0));
            Assert.False(DailyReward.instance.pop.isOpen);
            EtceteraAndroid.Notification reminder = Assert.Single(EtceteraAndroid.Pending);
            // The window spans a whole day. Started at 00:00, 19:00 tomorrow is 43 hours off;
            // started just before midnight, it is about 19 hours off. So any start time passes.
            Assert.InRange(reminder.Seconds, 19 * 3600, 43 * 3600);
            Assert.Equal(new TimeSpan(19, 0, 0), new TimeSpan(reminder.Due.Hour, reminder.Due.Minute, 0));

            // The next day: DAY 2, the first slot claimed, the server's souls again plus 1000 and the slot's 1000.
            server.DayOffset = 1;
            Play.Restart();
            Play.Do("wait 0.5");
            DailyReward daily = DailyReward.instance;
            Assert.Same(daily.pop, UIManager.instance.currentScreen);
            Assert.True(daily.pop.isOpen);
            Assert.Equal("DAY 2", daily.dayText.text);
            Assert.True(daily.dailyRewardSlots[0].claimed.activeSelf);
            // Worked: 500 kept from day 1, plus 500, 1000 and 1000, gives 3000.
            Assert.Equal(3000, EconomyManager.instance.souls);
            // There is still exactly one reminder: the day 2 visit replaces the day 1 one rather
            // than adding to it.
            Assert.Single(EtceteraAndroid.Pending);

            // Without the server the request fails to analytics, nothing is given and the game runs on.
            server.Stop();
            // http_proxy still points at the now-closed port until the finally block restores it,
            // and that is what makes the request fail.
            Play.Restart();
            Play.Do("wait 0.5", "click Play", "wait 1");
            Assert.Single(GameAnalytics.Errors);
            Assert.Equal(3000, EconomyManager.instance.souls);
            // The failed request leaves no reminder scheduled, and souls stay at the day 2 total.
            Assert.Empty(EtceteraAndroid.Pending);
            Assert.Equal("playing", GameManager.instance.state);
        });
    }

    [Fact]
    public void TheDailyRewardCountsServerDaysAndMarksTheSlots()
    {
        Play.Start();
        DailyReward daily = DailyReward.instance;
        EconomyManager economy = EconomyManager.instance;
        DailyRewardButton[] slots = daily.dailyRewardSlots;

        // The game-over path passes no time: nothing happens.
        daily.show(null);
        // dailyRewardLastShown is still at its -1 default, which shows that show(null) returned
        // before saving anything.
        Assert.Equal(-1, PlayerPrefs.GetInt("dailyRewardLastShown", -1));
        daily.show("2026-03-10 10:00:00");
        daily.show("2026-03-10 11:00:00");
        // A second call on the same server date leaves the count at 1. Day 1 opens no popup and
        // gives no souls.
        Assert.Equal(1, PlayerPrefs.GetInt("dailyRewardCount", 0));
        Assert.False(daily.pop.isOpen);
        Assert.Equal(0, economy.souls);
        // The first call's 10:00 UTC is moved to local time; the reminder is due at 19:00 the next day.
        Assert.Equal(33 * 3600 - (int)TimeZoneInfo.Local.GetUtcOffset(new DateTime(2026, 3, 10, 10, 0, 0, DateTimeKind.Utc)).TotalSeconds, Assert.Single(EtceteraAndroid.Pending).Seconds);

        // A run in progress is never interrupted.
        GameManager.instance.state = "playing";
        daily.show("2026-03-11 12:00:00");
        Assert.Equal(1, PlayerPrefs.GetInt("dailyRewardCount", 0));
        // The state goes back to "UI" so the identical call below is not blocked; the count moves
        // only on that later call.
        GameManager.instance.state = "UI";

        daily.show("2026-03-11 12:00:00");
        // Day 2 without the server: the daily 1000 plus the first slot's 1000 gives 2000.
        Assert.Equal(2000, economy.souls);

        // The count is the number of days shown, not the days gone by: a week's gap is day 3.
        daily.show("2026-03-18 08:00:00");
        Assert.Equal("DAY 3", daily.dayText.text);
        // Only 1000 more arrives on day 3 while hasX2Souls turns on, so the third slot's prize is
        // the doubler, not souls. The cloak is still off.
        Assert.Equal(3000, economy.souls);
        Assert.True(economy.hasX2Souls);
        Assert.False(economy.hasCloak);
        // Slots 0 and 1 show claimed and hide their claim marker. Slot 2, today's, glows with both
        // rotaters at full alpha, and slot 3 waits at half alpha.
        foreach (int claimed in new[] { 0, 1 })
        {
            Assert.True(slots[claimed].claimed.activeSelf);
            Assert.False(slots[claimed].claim.activeSelf);
        }
        Assert.True(slots[2].glowImage.activeSelf && slots[2].rotater.enabled && slots[2].rotater2.enabled);
        Assert.Equal(1f, slots[2].canvasGroup.alpha);
        Assert.False(slots[3].claimed.activeSelf || slots[3].glowImage.activeSelf);
        Assert.Equal(0.5f, slots[3].canvasGroup.alpha);

        daily.show("2026-03-19 08:00:00");
        // Day 4 gives the cloak, enabled. Ads stay on until day 5, which turns them off and owns
        // every weapon and hat.
        Assert.True(economy.hasCloak && economy.cloak.enabled);
        Assert.False(AdManager.instance.adsDisabled);

        daily.show("2026-03-20 08:00:00");
        Assert.True(AdManager.instance.adsDisabled);
        Assert.All(WeaponManager.instance.weaponInfos.Values, w => Assert.True(WeaponManager.instance.isOwned(w.name)));
        Assert.All(HatManager.instance.hatInfos.Values, h => Assert.True(HatManager.instance.isOwned(h.name)));

        // Past the fifth slot a day gives the 1000 souls alone, with every slot claimed.
        long before = economy.souls;
        daily.show("2026-03-21 08:00:00");
        Assert.Equal("DAY 6", daily.dayText.text);
        Assert.Equal(before + 1000, economy.souls);
        Assert.All(slots, s => Assert.True(s.claimed.activeSelf));
        // After all these calls, a single reminder is still pending.
        Assert.Single(EtceteraAndroid.Pending);
    }

    [Fact]
    public void AServerTimeThatDoesNotParseGoesToAnalyticsAndGivesNothing()
    {
        Play.Start();
        // Errors is cleared first, so only this call's error is counted.
        GameAnalytics.Errors.Clear();
        // The text does not parse as a date. The FormatException text must land in the one
        // analytics error, with no count, timestamp, reminder, souls or popup.
        DailyReward.instance.show("tomorrow-ish");
        Assert.Contains("FormatException", Assert.Single(GameAnalytics.Errors));
        Assert.Equal(0, PlayerPrefs.GetInt("dailyRewardCount", 0));
        Assert.Equal(-1, PlayerPrefs.GetInt("dailyRewardLastShown", -1));
        Assert.Empty(EtceteraAndroid.Pending);
        Assert.Equal(0, EconomyManager.instance.souls);
        Assert.False(DailyReward.instance.pop.isOpen);
    }

    [Fact]
    public void TheThirteenthGameOverOpensTheRatePopupAndRatingGivesSoulsLater()
    {
        // The saved counter starts at 12, so the game over reached after 30 seconds of play is the
        // thirteenth, and it opens the popup over the game-over screen.
        Play.Start(Play.Saved(("rateus", 12)));
        Play.Do("wait 1", "click Play", "wait 30");
        Assert.Same(UIManager.instance.gameOverScreen, UIManager.instance.currentScreen);
        Assert.True(UIManager.instance.ratePopup.isOpen);

        long souls = EconomyManager.instance.souls;
        Play.Do("click RatePopupYes");
        Assert.StartsWith("market://details?id=", Engine.LastUrl);
        Assert.Contains("[app] open url " + Engine.LastUrl, Play.Printed);
        // The souls arrive late: they are unchanged 1.5 s after the click and up by 1000 at 2.5 s,
        // with the popup closed by then.
        Play.Do("wait 1.5");
        Assert.Equal(souls, EconomyManager.instance.souls);
        Play.Do("wait 1");
        Assert.Equal(souls + 1000, EconomyManager.instance.souls);
        Assert.False(UIManager.instance.ratePopup.isOpen);
    }

    [Fact]
    public void TheRateCounterIsKeptAcrossStartsAndStopsOnceThePopupOpened()
    {
        Play.Start(Play.Saved(("rateus", 6)));
        // Six saved plus six calls makes 12, and the popup stays shut below the threshold.
        for (int i = 0; i < 6; i++)
        {
            MiscManager.instance.checkRateUs();
        }
        Assert.False(UIManager.instance.ratePopup.isOpen);

        Play.Restart();
        // Reading 12 back after a restart shows the counter is saved, not only held in memory. The
        // next call, the thirteenth, opens the popup and writes 0 to rateus.
        Assert.Equal(12, MiscManager.instance.count);
        MiscManager.instance.checkRateUs();
        Play.Do("wait 0.5");
        Assert.True(UIManager.instance.ratePopup.isOpen);
        Assert.Equal(0, PlayerPrefs.GetInt("rateus", -1));

        // Once shown, later starts never count or ask again.
        Play.Restart();
        // Thirteen calls would reach the threshold again if counting resumed; instead the count
        // stays 0 and no popup opens.
        for (int i = 0; i < 13; i++)
        {
            MiscManager.instance.checkRateUs();
        }
        Play.Do("wait 0.5");
        Assert.False(UIManager.instance.ratePopup.isOpen);
        Assert.Equal(0, MiscManager.instance.count);
    }

    [Fact]
    public void ALocalPushCancelsThePendingOnesAndSchedulesTheNewOne()
    {
        Play.Start();
        MiscManager.instance.addLocalPush("First", "sub", "text", "one", 60);
        MiscManager.instance.addLocalPush("Second", "sub2", "text2", "two", 120);
        // Scheduling a second push cancels the first. Only "Second" remains pending, with every
        // field intact, and the log reports one cancelled.
        EtceteraAndroid.Notification pending = Assert.Single(EtceteraAndroid.Pending);
        Assert.Equal(("Second", "sub2", "text2", "two", 120L), (pending.Title, pending.Subtitle, pending.Text, pending.Id, pending.Seconds));
        Assert.Contains("[notification] cancelled all (1 pending)", Play.Printed);
    }
}

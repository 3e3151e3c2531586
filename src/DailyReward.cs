/*
 * Runs the once-per-day login reward and fills the reward popup. The first call on a new local day
 * raises a stored day counter and persists the day of year. It also schedules a reminder push and
 * grants the reward for that day. Slots whose day has passed are marked claimed, and the popup
 * opens. Day 1 only arms the popup, which a later call then opens. Any exception is reported to
 * GameAnalytics as a debug error and not thrown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DailyReward : MonoBehaviour {

    /// <summary>
    /// Reward slots checked by their day value. The array position of the matching slot picks which
    /// reward is given.
    /// </summary>
    public DailyRewardButton[] dailyRewardSlots;
    public DailyRewardButton secondDay;

    public static DailyReward instance;

    /// <summary>
    /// Day of year of the last reward, persisted as dailyRewardLastShown; -1 means a reward was
    /// never given.
    /// </summary>
    public int lastShown;
    public int count;

    public Text dayText;

    public UIPopup pop;

    /// <summary>
    /// Cleared when day 1 is counted, so a later call opens the popup through the else branch.
    /// </summary>
    public bool day1Shown = true;

    void Awake()
    {
        instance = this;
    }

    public void show(string serverTime)
    {
        // Rewards are never granted while a round is being played; the check simply waits for the
        // next call.
        if (GameManager.instance.state != "playing")
        {
            giveDailyReward(serverTime);
        }
    }

    void giveDailyReward(string serverTime)
    {
        lastShown = PlayerPrefs.GetInt("dailyRewardLastShown", -1);
        try
        {
            DateTime time = DateTime.Now;
            if (serverTime != null)
            {
                // Converts the server's UTC time to local time, daylight saving included.
                time = Convert.ToDateTime(serverTime).ToLocalTime();
            }

            // A reward needs the server time and a day of year that differs from the stored one.
            // Without server time, only a pending day-1 popup can open.
            if (serverTime != null && time.DayOfYear != lastShown)
            {
                count = PlayerPrefs.GetInt("dailyRewardCount", 0) + 1;
                if (count == 1)
                {
                    // The popup is not opened for day 1 on this call because the count > 1 branch
                    // below is skipped. The next call opens it instead.
                    day1Shown = false;
                }
                lastShown = time.DayOfYear;
                PlayerPrefs.SetInt("dailyRewardLastShown", lastShown);

                // Seconds until 19:00 on the next local day. For example, at 22:30 the target is
                // next day 00:00 plus 19 h, which is 20.5 h, or 73800 s.
                long secondsUntilReminder = (long)time.Date.AddDays(1).AddHours(19).Subtract(time).TotalSeconds;

                MiscManager.instance.addLocalPush("Listen Warrior!", "Just start the game and get your reward!", "Don't miss your daily reward", "dailyReward", (int)secondsUntilReminder);

                PlayerPrefs.SetInt("dailyRewardCount", count);
                dayText.text = "DAY " + count;

                if (count > 1)
                {
                    // Every rewarded day from the second on grants a base of 1000 souls, plus any
                    // slot bonus.
                    long souls = 1000;
                    secondDay.setState(2);

                    for (int i = 0; i < dailyRewardSlots.Length; ++i)
                    {
                        // Once count is past every slot's day, no slot matches and only the 1000
                        // base souls are given.
                        if (dailyRewardSlots[i].day == count)
                        {
                            //is 1st, 2nd day
                            if (i < 2)
                            {
                                // For example, if slot 1 has day 2 and souls 500, day 2 grants
                                // 1500 souls.
                                souls += dailyRewardSlots[i].souls;
                            }
                            //is 3rd day, x2 souls
                            else if (i == 2)
                            {
                                PlayerPrefs.SetInt("hasX2Souls", 1);
                                EconomyManager.instance.hasX2Souls = true;
                            }
                            //is 4th day, cloaked
                            else if (i == 3)
                            {
                                PlayerPrefs.SetInt("hasCloak", 1);
                                EconomyManager.instance.hasCloak = true;
                                EconomyManager.instance.cloak.enabled = true;
                            }
                            //is 5th day, all
                            else if (i == 4)
                            {
                                // The day-5 slot sets the x2 and cloak flags, turns ads off and
                                // unlocks every weapon and hat.
                                PlayerPrefs.SetInt("hasCloak", 1);
                                PlayerPrefs.SetInt("hasX2Souls", 1);
                                PlayerPrefs.SetInt("ads", 1);
                                EconomyManager.instance.cloak.enabled = true;
                                EconomyManager.instance.hasX2Souls = true;
                                EconomyManager.instance.hasCloak = true;
                                AdManager.instance.adsDisabled = true;
                                WeaponManager.instance.getAllWeapons();
                                HatManager.instance.getAllHats();
                            }
                            dailyRewardSlots[i].setState(2);
                        }
                        else if (dailyRewardSlots[i].day < count)
                        {
                            // Earlier days are shown as claimed; later days keep their default
                            // look.
                            dailyRewardSlots[i].setState(1);
                        }
                    }
                    EconomyManager.instance.gainSouls(souls, true);
                    pop.open();
                }
            }
            else if (!day1Shown)
            {
                day1Shown = true;
                pop.open();
            }
        }
        catch (Exception e)
        {
            GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityDebug, e.ToString());
        }
    }
}

/*
 * Checks three systems on a fresh start, each test using its own PlayerPrefs file through
 * Play.Start: the soul wallet (gains, spends refused when short or accepted, and what a restart
 * reads back), the camera flash and grayscale tint over time, and a lightning bolt's chain of
 * segments and its fade to completion. Time moves only through Play.Do waits or Engine.Step, so
 * every timed check depends on those exact durations.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyTests
{
    [Fact]
    public void SoulsAreGainedSpentRefusedWhenShortAndSaved()
    {
        Play.Start();
        EconomyManager economy = EconomyManager.instance;
        // The label shows 700 at once, but the saved "souls" string is still "0" after this gain;
        // it is the spend below that the restart reads back.
        economy.gainSouls(700, false);
        Assert.Equal("700", economy.soulTexts[0].text);
        Assert.Equal("0", PlayerPrefs.GetString("souls", "0"));

        // 800 is more than the 700 held, so the spend returns false and changes neither the
        // balance nor the souls-spent stat.
        Assert.False(economy.trySpendSouls(800, "Weapon", "Strike", true));
        Assert.Equal(700, economy.souls);
        Assert.Equal(0, StatManager.instance.soulsSpent);

        // 500 of 700 succeeds, which leaves 200 on every soul label and counts 500 as spent.
        Assert.True(economy.trySpendSouls(500, "Weapon", "Strike", true));
        Assert.Equal("200", economy.soulTexts[1].text);
        Assert.Equal("500", StatManager.instance.soulsSpentText.text);

        // Restart opens the same prefs file, so the 200 left and the 500 spent must both have been
        // saved by the successful spend.
        Play.Restart();
        Assert.Equal(200, EconomyManager.instance.souls);
        Assert.Equal(500, StatManager.instance.soulsSpent);
    }

    [Fact]
    public void AFlashFadesAtItsSpeedAndTheTintStaysUntilSwitchedOff()
    {
        Play.Start();
        CameraManager cameras = CameraManager.instance;
        // At speed 2 the check expects alpha near half after 0.25 s and zero by 0.75 s; red stays
        // at 1 because only alpha fades.
        cameras.flash(Color.red, 2f);
        Play.Do("wait 0.25");
        Assert.InRange(cameras.flashImage.color.a, 0.45f, 0.55f);
        Assert.Equal(1f, cameras.flashImage.color.r);
        Play.Do("wait 0.5");
        Assert.Equal(0f, cameras.flashImage.color.a);

        // Unlike the flash, the tint keeps its 0.6 alpha (to 3 decimals) after 2 s; switching it
        // off disables the image with no wait.
        cameras.toggleGrayscale(true, new Color(0f, 0f, 0f, 0.6f));
        Play.Do("wait 2");
        Assert.True(cameras.grayscaleImage.enabled);
        Assert.Equal(0.6f, cameras.grayscaleImage.color.a, 3);
        cameras.toggleGrayscale(false, new Color(0f, 0f, 0f, 0.6f));
        Assert.False(cameras.grayscaleImage.enabled);
    }

    [Fact]
    public void ABoltIsAJaggedLineFromSourceToDestThatFadesToComplete()
    {
        Play.Start();
        // Five segments from (0,0) to (50,0), read as child LineRenderers in child order, so each
        // must start where the previous one ends.
        LightningBolt bolt = Object.Instantiate(DemoScript.instance.BoltPrefab).GetComponent<LightningBolt>();
        bolt.Initialize(5);
        bolt.ActivateBolt(new Vector2(0f, 0f), new Vector2(50f, 0f), Color.white, 1f);
        LineRenderer[] segments = bolt.transform.Cast<Transform>().Select(t => t.GetComponent<LineRenderer>()).ToArray();

        Assert.Equal(5, segments.Length);
        Assert.Equal(new Vector3(0f, 0f, 0f), segments[0].GetPosition(0));
        Assert.Equal(new Vector3(50f, 0f, 0f), segments[4].GetPosition(1));
        for (int i = 1; i < 5; i++)
        {
            Assert.Equal(segments[i - 1].GetPosition(1), segments[i].GetPosition(0));
        }
        Assert.Equal(bolt.End, bolt.GetPoint(1f));

        // Each turn does one frame of work: update, draw, then an engine step, counted until
        // IsComplete. The fade must take 20 to 40 such frames and leave every segment disabled.
        int frames = 0;
        while (!bolt.IsComplete)
        {
            bolt.UpdateBolt();
            bolt.Draw();
            Engine.Step();
            frames++;
        }
        Assert.InRange(frames, 20, 40);
        Assert.All(segments, s => Assert.False(s.enabled));
    }
}

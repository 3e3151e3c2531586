/*
 * Loads lifetime player statistics from PlayerPrefs on Awake and writes them into the profile Text
 * fields. saveOnDeath merges one run's results into these totals and saves them, and spendSoul
 * adds to the spent-souls total. Soul totals are longs, so they are saved as strings. Every Text
 * field must be assigned before Awake runs, or Initialize throws.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StatManager : MonoBehaviour
{

    public static StatManager instance;

    public int highestScore;
    public int minionKills;
    public int bossKills;
    public int deaths;
    public int hatBlocks;
    public long soulsCollected;
    public long soulsSpent;

    public Text highestScoreText;
    public Text minionKillsText;
    public Text bossKillsText;
    public Text deathsText;
    public Text hatBlockText;
    public Text soulsCollectedText;
    public Text soulsSpentText;

    public Text gameOverScore;
    public Text gameOverSouls;
    public Text gameOverMinions;
    public Text gameOverBosses;

    public int currentScore;
    public int minionsKilled;
    public int bossesKilled;

    private void Awake()
    {
        instance = this;
        Initialize();
    }

    public void Initialize()
    {
        // Keys that were never saved read as 0.
        highestScore = PlayerPrefs.GetInt("highestScore");
        minionKills = PlayerPrefs.GetInt("minionKills");
        bossKills = PlayerPrefs.GetInt("bossKills");
        deaths = PlayerPrefs.GetInt("deaths");
        hatBlocks = PlayerPrefs.GetInt("hatBlocks",0);
        // Int64.Parse throws if the stored string is not a number. The "0" default covers a first
        // launch.
        soulsCollected = Int64.Parse(PlayerPrefs.GetString("soulsCollected","0"));
        soulsSpent = Int64.Parse(PlayerPrefs.GetString("soulsSpent","0"));
        highestScoreText.text = highestScore+string.Empty;
        minionKillsText.text = minionKills+string.Empty;
        bossKillsText.text = bossKills+string.Empty;
        deathsText.text = deaths+string.Empty;
        hatBlockText.text = hatBlocks+string.Empty;
        soulsCollectedText.text = soulsCollected+string.Empty;
        soulsSpentText.text = soulsSpent+string.Empty;
        
    }

    public void updateCurrentScores()
    {

    }

    public void saveOnDeath(int score, int kills, int killsBoss, long souls, int blocks)
    {
        // The record changes only on a strictly higher score. A score of 120 against 100 is saved,
        // and an equal score is not.
        if (score > highestScore)
        {
            highestScore = score;
            PlayerPrefs.SetInt("highestScore", highestScore);
        }

        minionKills += kills;
        bossKills += killsBoss;
        soulsCollected += souls;
        // Each call counts as one death.
        deaths++;

        hatBlocks += blocks;

        PlayerPrefs.SetInt("minionKills", minionKills);
        PlayerPrefs.SetInt("bossKills", bossKills);
        PlayerPrefs.SetInt("deaths", deaths);
        PlayerPrefs.SetString("soulsCollected", soulsCollected.ToString());

        PlayerPrefs.SetInt("hatBlocks",hatBlocks);
    }

    public void spendSoul(long amount)
    {
        soulsSpent += amount;
        PlayerPrefs.SetString("soulsSpent", soulsSpent.ToString());
        // Unlike saveOnDeath, this updates its Text field at once.
        soulsSpentText.text = soulsSpent + string.Empty;
    }
}

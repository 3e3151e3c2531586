/*
 * Holds shared tuning values with no behaviour: flash colours and speeds, the endless difficulty
 * range, the rate-prompt count and reward, the slow amount and duration, a minion threshold and a
 * boss soul multiplier.
 */
using UnityEngine;

public class Constants {
	public static Color missedColor = new Color(1f, 0f, 0f, 1f);
	public static Color deathColor = new Color(0f, 0f, 0f, 1f);
	public const float upgradeFactor = 0f;
	public const float endlessStartingDifficulty = 3.0f;
	public const float endlessMaxDifficulty = 6f;
	public const bool developer = false;
	public const int rateUsAppearCount = 12;
	public const int rateUsReward = 1000;
	public const float deathFlashSpeed = 1f;
	public const float missedFlashSpeed = 3f;
	public const float spiderBossMinionThreshold = 80f;
	public const float slowAmount = 0.6f;
	public const float slowDuration = 2f;
	public const int bossSoulMultiplier = 75;
}

/*
 * Counts calls to checkRateUs in PlayerPrefs and opens the rating popup once the count exceeds
 * Constants.rateUsAppearCount, then persists a flag so it never reappears. rate opens a store page
 * and grants the reward two seconds later through delayedSoul.
 */
using UnityEngine;

public class MiscManager : MonoBehaviour
{
    public static MiscManager instance;

    public int count;
    public bool alreadyRated;

	private void Awake ()
    {
        instance = this;
        Initialize();
	}

    private void Initialize()
    {
        count = PlayerPrefs.GetInt("rateus", 0);
        alreadyRated = PlayerPrefs.GetInt("alreadyRated", 0) == 1;
    }

    public void checkRateUs()
    {
        if (!alreadyRated)
        {
            count++;
            // Strictly greater, so with rateUsAppearCount of 5 the popup opens on the sixth call.
            if (count > Constants.rateUsAppearCount)
            {
                count = 0;
                UIManager.instance.openRatePopup();
                alreadyRated = true;
                PlayerPrefs.SetInt("alreadyRated", 1);
            }
            PlayerPrefs.SetInt("rateus", count);
        }
    }

    public void rate()
    {
        alreadyRated = true;
        Application.OpenURL("market://details?id=com.quadanor.stickfight");
        // Invoke looks the method up by name, so renaming delayedSoul breaks the reward.
        Invoke("delayedSoul", 2f);
        
    }

    public void delayedSoul()
    {
        EconomyManager.instance.gainSouls(Constants.rateUsReward, true);
    }

    public void addLocalPush(string title, string subtitle, string text, string id, int time)
    {
        // Clears every pending notification so only this one stays scheduled.
        EtceteraAndroid.cancelAllNotifications();
        EtceteraAndroid.scheduleNotification(time, title, subtitle, text, id, -1);
    }
}

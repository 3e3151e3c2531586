using UnityEngine;

/// <summary>
/// Shows an interstitial ad unless ads were removed ("ads" is 1 in PlayerPrefs).
/// </summary>
public class AdManager : MonoBehaviour
{
    public static AdManager instance;

    public string type;
    public bool adsDisabled;

    void Awake()
    {
        instance = this;
        type = PlayerPrefs.GetString("adType", string.Empty);
        adsDisabled = PlayerPrefs.GetInt("ads", 0) == 1;
    }

    public void show()
    {
        if (!adsDisabled)
        {
            HZInterstitialAd.Show();
        }
    }
}

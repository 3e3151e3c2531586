/*
 * Fetches a setup record for this device from a web service at startup and applies it: the ad
 * type, granted souls, purchase flags and the daily reward time. MakeHTTPGET is a general
 * coroutine that passes the response body to a callback on success and only logs an error event
 * otherwise, so OnSetupComplete runs only when the request succeeds.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using GameAnalyticsSDK;

public class HTTPManager : MonoBehaviour
{
	public delegate void Callback(string text);

    private void Start()
    {
        var url = "http://setup.example/sf/ws/setup.php?deviceid=" + SystemInfo.deviceUniqueIdentifier;
        StartCoroutine(MakeHTTPGET(url, new Callback(OnSetupComplete)));
    }

    private void OnSetupComplete(string response)
    {
        // JsonConvert maps the JSON fields onto SetupData by property name; adType is also written
        // to PlayerPrefs.
        var setup = JsonConvert.DeserializeObject<SetupData>(response);
        AdManager.instance.type = setup.adType;
        PlayerPrefs.SetString("adType", setup.adType);
        EconomyManager.instance.gainSouls(setup.souls, true);
        if (setup.noads)
            EconomyManager.instance.getNoAds();
        if (setup.x2souls)
            EconomyManager.instance.getx2Souls();
        if (setup.unlockAll)
            EconomyManager.instance.getUnlockAll();
        if (setup.mastercape)
            EconomyManager.instance.getMasterCape();
        
        DailyReward.instance.show(setup.time);
    }

	public IEnumerator MakeHTTPGET(string url, Callback callback)
	{
		WWW www = new WWW(url);
		// Yielding the WWW object resumes the coroutine once the request has finished.
		yield return www;
	    if (www.error == null)
	    {
	        callback(www.text);
	    }
	    else
	    {
	        GameAnalytics.NewErrorEvent(GA_Error.GAErrorSeverity.GAErrorSeverityDebug, www.error);
	    }
	}

    public class SetupData
    {
        public string time { get; set; }
        public string adType { get; set; }
        public string rewardText { get; set; }
        public long souls { get; set; }
        public bool unlockAll { get; set; }
        public bool x2souls { get; set; }
        public bool mastercape { get; set; }
        public bool noads { get; set; }
    }

}

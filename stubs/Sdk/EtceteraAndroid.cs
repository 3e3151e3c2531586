// Stand-in for the Etcetera Android plugin's local notifications: keeps the pending list and
// prints each schedule and cancel; nothing reaches a device.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
    public class Notification
    {
        public long Seconds;
        public string Title;
        public string Subtitle;
        public string Text;
        public string Id;
        public DateTime Due;
    }

    // host/tests: the notifications scheduled and not cancelled.
    public static readonly List<Notification> Pending = new List<Notification>();

    private static int nextRequestId = 1;

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string deepLinkData, int requestCode)
    {
        var n = new Notification
        {
            Seconds = secondsFromNow,
            Title = title,
            Subtitle = subtitle,
            Text = tickerText,
            Id = deepLinkData,
            Due = DateTime.Now.AddSeconds(secondsFromNow),
        };
        Pending.Add(n);
        UnityEngine.Engine.Print("[notification] scheduled \"" + title + "\" (" + subtitle + ") in " + secondsFromNow + "s, due " + n.Due.ToString("yyyy-MM-dd HH:mm:ss"));
        return requestCode >= 0 ? requestCode : nextRequestId++;
    }

    public static void cancelAllNotifications()
    {
        UnityEngine.Engine.Print("[notification] cancelled all (" + Pending.Count + " pending)");
        Pending.Clear();
    }
}

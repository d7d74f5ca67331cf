/*
 * Schedules and cancels local notifications by calling static methods of an Android Java class,
 * and each call disposes that class handle as soon as it finishes. Delays are passed as TimeSpans
 * and converted to whole milliseconds, and the same int id is what CancelNotification receives.
 */
using System;
using UnityEngine;

public static class LocalPushPlugin
{
    private static string LPAClass = "net.lorvoro.plugin.WLocalPush";
    private static bool isInit = false;


    public static void SetLocalPush(int id, string message, TimeSpan targetTimespan)
    {
        // Convert.ToInt64 rounds to the nearest millisecond, so 90 seconds becomes 90000 and
        // 1500.6 ms becomes 1501.
        long target = Convert.ToInt64(targetTimespan.TotalMilliseconds);

        using (var LPAClassCS = new AndroidJavaClass(LPAClass))
        {
            LPAClassCS.CallStatic("SetLocalPush", id, message, target);
        }
    }

    public static void SetLocalPushRepeating(int id, string message, TimeSpan targetTimespan, TimeSpan repeatTimespan)
    {
        long target = Convert.ToInt64(targetTimespan.TotalMilliseconds);
        long repeat = Convert.ToInt64(repeatTimespan.TotalMilliseconds);

        using (var LPAClassCS = new AndroidJavaClass(LPAClass))
        {
            LPAClassCS.CallStatic("SetLocalPushRepeating", id, message, target, repeat);
        }
    }

    public static void CancelNotification(int id)
    {
        using (var LPAClassCS = new AndroidJavaClass(LPAClass))
        {
            LPAClassCS.CallStatic("CancelNotification", id);
        }
    }
}

// Stand-in for the OneSignal push-notification SDK (Unity API 2.x): no push service exists. The init builder keeps
// the notification-opened handler; OneSignal.OpenNotification raises it for a given payload, as a tap would.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    static NotificationOpened openedHandler;

    public sealed class UnityBuilder
    {
        internal string AppId;
        OSInFocusDisplayOption displayOption = OSInFocusDisplayOption.InAppAlert;
        NotificationOpened handler;

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            displayOption = display;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened onOpened)
        {
            handler = onOpened;
            return this;
        }

        public void EndInit()
        {
            openedHandler = handler;
            Debug.Log("OneSignal: initialised for app " + AppId + " (in-focus display " + displayOption + ")");
        }
    }

    public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
    {
        return new UnityBuilder { AppId = appId };
    }

    /// <summary>Acts as if the player opened a notification carrying this data; false if no handler was set.</summary>
    public static bool OpenNotification(Dictionary<string, object> additionalData)
    {
        var handler = openedHandler;
        if (handler == null) return false;
        var payload = new OSNotificationPayload { additionalData = additionalData };
        handler(new OSNotificationOpenedResult { notification = new OSNotification { payload = payload } });
        return true;
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public Dictionary<string, object> additionalData;
}

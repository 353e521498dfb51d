// Stands in for the OneSignal push SDK: the init builder, the notification types, the empty
// OneSignalPush.MiniJSON namespace src imports, and OneSignal.Deliver(body, opened), the host's
// way to push a notification to the device.
using System;
using UnityEngine;

namespace OneSignalPush.MiniJSON
{
}

public class OSNotificationPayload
{
    public string body;
}

public class OSNotification
{
    public enum DisplayType
    {
        Notification
    }

    public DisplayType displayType;
    public OSNotificationPayload payload;
}

public static class OneSignal
{
    private static Action<OSNotification> receivedHandler;
    private static Action<OSNotificationOpenedResult> openedHandler;

    public class UnityBuilder
    {
        public UnityBuilder HandleNotificationReceived(Action<OSNotification> handler)
        {
            receivedHandler = handler;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
        {
            openedHandler = handler;
            return this;
        }

        /// <summary>
        /// This body is empty, unlike the SDK's EndInit, which starts OneSignal, and the handlers
        /// work as soon as the builder stores them.
        /// </summary>
        public void EndInit()
        {
        }
    }

    public static UnityBuilder StartInit(string appId)
    {
        return new UnityBuilder();
    }

    public static void Deliver(string body, bool opened)
    {
        EngineHost.Record((opened ? "push opened " : "push received ") + body);
        var notification = new OSNotification { displayType = OSNotification.DisplayType.Notification, payload = new OSNotificationPayload { body = body } };
        if (opened && openedHandler != null)
        {
            openedHandler(new OSNotificationOpenedResult { notification = notification, action = new OSNotificationAction { type = OSNotificationAction.ActionType.Opened } });
        }
        else if (!opened && receivedHandler != null)
        {
            receivedHandler(notification);
        }
    }
}

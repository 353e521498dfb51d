/*
 * Starts the OneSignal SDK once and attaches handlers for received and opened push notifications;
 * both handlers only log the display type and body. The initialized flag makes repeated Init calls
 * return early, though the first log line is still written each time.
 */
using UnityEngine;
using OneSignalPush;
using OneSignalPush.MiniJSON;

//https://documentation.onesignal.com/docs/unity-sdk-setup#setup-instructions
public class PushNotificationService : CSharpSingleton<PushNotificationService>
{
    bool initialized = false;

    public void Init()
    {
        ConsoleLog.Log("PushNotificationService.Init, called");
        if (initialized)
        {
            return;
        }
        ConsoleLog.Log("PushNotificationService.Init, start");
        // Handlers are attached between StartInit and EndInit, and EndInit completes the setup.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
                    .HandleNotificationReceived(NotificationReceived)
                    .HandleNotificationOpened(NotificationOpened)
                    .EndInit();
        initialized = true;
        ConsoleLog.Log("PushNotificationService.Init, finished");
    }

    private static void NotificationReceived(OSNotification notification)
    {
        if (notification != null && notification.payload != null)
        {
            ConsoleLog.Log(
                "NotificationReceived, displayType: " + notification.displayType +
                ", body: " + notification.payload.body);
        } else
        {
            ConsoleLog.Log("NotificationReceived, empty result or empty payload");
        }
    }

    private static void NotificationOpened(OSNotificationOpenedResult result)
    {
        // Each level is checked before payload.body is read, so a result lacking a notification or
        // payload logs the fallback line instead of throwing.
        if (result != null && result.notification != null && result.notification.payload != null)
        {
            var notification = result.notification;
            ConsoleLog.Log(
                "NotificationOpened, displayType: " + notification.displayType +
                ", body: " + notification.payload.body);
        } else
        {
            ConsoleLog.Log("NotificationOpened, empty result or empty payload");
        }
    }
}

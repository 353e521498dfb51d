/*
 * Android implementation of ILocalNotifications that turns an absolute notification time into a
 * delay in seconds. Scheduling, cancelling and clearing are forwarded to the AndroidNotifications
 * singleton, and any exception from those calls is logged and swallowed. The notifications
 * dictionary is created only by Init and is read by CancelAll and RemoveNotification, so Init must
 * run before either.
 */
using System;
using System.Collections.Generic;

public sealed class AOSLocalNotification : ILocalNotifications
{
    public Dictionary<int, NotificationData> notifications { get; set; }

    public void Init()
    {
        notifications = new Dictionary<int, NotificationData>();
    }

    public void SetNotification(int id, string title, string messageBody, DateTime notificationTime)
    {
        try
        {
            var seconds = GetSeconds(notificationTime);
            // The cast truncates toward zero, so a time already past or less than a second ahead
            // gives 0 or less and is not scheduled; for example, 0.8 s ahead yields 0.
            if (seconds > 0)
            {
                ConsoleLog.Log("Notification set for ID: " + id + " in: " + seconds + " seconds");
                AndroidNotifications.instance.SetPendingNotificationBySeconds(id, seconds, title, messageBody);
            }
        }
        catch (Exception e)
        {
            ConsoleLog.LogError(e);
        }
    }

    public void ClearAll()
    {
        try
        {
            AndroidNotifications.instance.ClearAllNotifications();
            ConsoleLog.Log("ClearAllNotifications");
        }
        catch (Exception e)
        {
            ConsoleLog.LogError(e);
        }
    }

    public void CancelNotification(int id)
    {
        try
        {
            AndroidNotifications.instance.ClearPendingNotification(id);
            ConsoleLog.Log("cancelled ID: " + id);
        }
        catch (Exception e)
        {
            ConsoleLog.LogError(e);
        }
    }

    public void CancelAll()
    {
        foreach (var item in notifications.Keys)
        {
            CancelNotification(item);
        }
    }

    /// <summary>
    /// Only the in-memory entry is dropped; nothing is cancelled on the Android side.
    /// </summary>
    public void RemoveNotification(int id)
    {
        if (notifications.ContainsKey(id))
        {
            notifications.Remove(id);
        }
        else
        {
            ConsoleLog.Log("Notification does NOT exist");
        }
    }

    private int GetSeconds(DateTime startDate)
    {
        return (int)((startDate - DateTime.UtcNow).TotalSeconds);
    }

}

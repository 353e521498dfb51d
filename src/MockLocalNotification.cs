/*
 * ILocalNotifications implementation that LocalNotificationManager picks in the editor and on iOS:
 * every call just logs. Init still creates the empty dictionary so that AddNotification's
 * ContainsKey and Add keep working.
 */
using System;
using System.Collections.Generic;

public class MockLocalNotification : ILocalNotifications
{
    public Dictionary<int, NotificationData> notifications { get; set; }

    public void Init()
    {
        notifications = new Dictionary<int, NotificationData>();
        ConsoleLog.Log("Local notification Inited");
    }

    public void SetNotification(int id, string title, string messageBody, DateTime notificationTime)
    {
        ConsoleLog.Log("SetNotification");
    }

    public void ClearAll()
    {
        ConsoleLog.Log("ClearAll");
    }

    public void CancelNotification(int id)
    {
        ConsoleLog.Log("CancelNotification");
    }
    public void RemoveNotification(int id)
    {
        ConsoleLog.Log("RemoveNotification");
    }

    public void CancelAll()
    {
        ConsoleLog.Log("CancelAll");
    }

}

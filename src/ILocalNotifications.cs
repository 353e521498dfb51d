using System;
using System.Collections.Generic;

/// <summary>
/// A device's local notification backend; Init must run before the other calls.
/// </summary>
public interface ILocalNotifications
{
    Dictionary<int, NotificationData> notifications { get; set; }

    void Init();

    void SetNotification(int id, string title, string messageBody, DateTime notificationTime);

    void ClearAll();

    void CancelNotification(int id);

    void CancelAll();

    void RemoveNotification(int id);
}

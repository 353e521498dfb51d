using System;

public class LocalNotificationManager : CSharpSingleton<LocalNotificationManager>
{
    const string todayPuzzleNotificationID = "todayPuzzleNotification";

    ILocalNotifications actualLocalNotification;
    private bool isInited;

    public void Init()
    {
        if (isInited)
        {
            return;
        }
        actualLocalNotification =
#if UNITY_EDITOR || UNITY_IOS
            new MockLocalNotification();
#else
            new AOSLocalNotification();
#endif
        actualLocalNotification.Init();

        isInited = true;
    }

    public void AddNotification(int id, string title, string messageBody, DateTime notificationTime)
    {
        if (actualLocalNotification.notifications.ContainsKey(id))
        {
            ConsoleLog.Log("Notification was already added: " + id);
            return;
        }
        var notificationData = new NotificationData();
        notificationData.notificationId = id;
        notificationData.title = title;
        notificationData.message = messageBody;
        notificationData.startDate = notificationTime;
        actualLocalNotification.notifications.Add(notificationData.notificationId, notificationData);
    }

    public void ClearAllNotifications()
    {
        actualLocalNotification.ClearAll();
    }

    public void CancelAllNotification()
    {
        actualLocalNotification.CancelAll();
    }

    public void CancelNotification(int id)
    {
        ConsoleLog.Log("CancelNotification, id: " + id);
        actualLocalNotification.CancelNotification(id);
    }

    public void RemoveNotification(int id)
    {
        actualLocalNotification.RemoveNotification(id);
    }

    public void SetDailyPuzzleNotification()
    {
        CancelDailyPuzzleNotification();
        var title = Localize.GetWord("notification_title","Today's Puzzle");
        var message = Localize.GetWord("notification_description","Today we made an amazing puzzle for you, it has lots of geeky references, enjoy!");
        var notifyTime = GetDailyPuzzleNotifyTimeUTC();
        for (var i = 0; i < GameConfig.notificationDaysAhead; i++)
        {
            var notificationId = GetDailyNotificationId(i);
            actualLocalNotification.SetNotification(notificationId, title, message, notifyTime);
            ConsoleLog.Log("Notification [" + notificationId + "] set at: " + notifyTime);
            notifyTime = notifyTime.AddDays(1);
        }
    }

    private int GetDailyNotificationId(int daysAhead)
    {
        if (daysAhead == 0)
        {
            return StableHash(todayPuzzleNotificationID);
        }
        return StableHash(todayPuzzleNotificationID + "_" + daysAhead);
    }

    /// <summary>
    /// The same id on every start (string.GetHashCode differs between runs on .NET), so a start
    /// cancels the notifications the previous run scheduled.
    /// </summary>
    private static int StableHash(string text)
    {
        int hash = 0;
        foreach (char c in text)
        {
            hash = unchecked(hash * 31 + c);
        }
        return hash;
    }

    public DateTime GetDailyPuzzleNotifyTimeUTC()
    {
        var notifyPeriod = new TimeSpan(GameConfig.defaultDailyPuzzleHour, 0, 0);
        var notifyTime = CSharpSingleton<PuzzleCatalogService>.Instance.TodayPuzzleRefreshTime;
        if (notifyTime < DateTime.UtcNow)
        {
            ConsoleLog.Log("GetDailyPuzzleNotifyTimeUTC, notifyTime: " + notifyTime.ToString("O"));
            ConsoleLog.Log("GetDailyPuzzleNotifyTimeUTC, Use defaultNotifyUTCTime");
            notifyTime = DateTime.UtcNow.Date.ToUniversalTime() + notifyPeriod;
            if (notifyTime < DateTime.UtcNow)
            {
                notifyTime = notifyTime.AddDays(1);
            }
        }
        notifyTime = notifyTime.AddMinutes(1);
        var timeUntilNotification = notifyTime - DateTime.UtcNow;

        ConsoleLog.Log("GetDailyPuzzleNotifyTimeUTC, currentDateTime: " + DateTime.UtcNow.ToString("O"));
        ConsoleLog.Log("GetDailyPuzzleNotifyTimeUTC, notifyTime: " + notifyTime.ToString("O"));
        ConsoleLog.Log("GetDailyPuzzleNotifyTimeUTC, notifyTime (NY): " + notifyTime.AddHours(-5).ToString("O"));
        ConsoleLog.Log("GetDailyPuzzleNotifyTimeUTC, notifyTime (TH): " + notifyTime.AddHours(7).ToString("O"));
        ConsoleLog.Log("GetDailyPuzzleNotifyTimeUTC, timeUntilNotification: " + timeUntilNotification.ToString());
        return notifyTime;
    }

    public void CancelDailyPuzzleNotification()
    {
        ConsoleLog.Log("CancelDailyPuzzleNotification");
        for (var i = 0; i < GameConfig.notificationDaysAhead; i++)
        {
            CancelNotification(GetDailyNotificationId(i));
        }
    }
}

/*
 * Unity-side bridge to a Java notification class: each public call resolves the cached Java class
 * and current activity, then invokes a static Java method with the activity as context. The
 * time-setting checks also pass this GameObject's name, so the Java side can answer through the
 * methods in the native-callback region by name. Those methods forward to the last stored C#
 * delegate. Only one delegate of each kind is held, so a later call replaces an earlier listener.
 */
using System;
using UnityEngine;

public class AndroidNotifications : SA_Singleton<AndroidNotifications>
{
    #region private fileds 

    private const string classPackage = "com.evderel.ilandroidlibrary.Notification";
    private AndroidJavaObject currentActivity = null;
    private AndroidJavaClass notification = null;

    private Action timeSettingChangedCallbackDelegate;
    private Action<bool> automaticTimeSettingCallbackDelegate;
    #endregion

    #region public methods

    public void CheckAutomaticTimeSetting(Action<bool> _callback)
    {
        automaticTimeSettingCallbackDelegate = _callback;

        GetNotificationClass().CallStatic("IsAutomaticTimeSetting", GetContext(), gameObject.name);
    }

    public void StartCheckTimeSettingChanged(Action _callback)
    {
        timeSettingChangedCallbackDelegate = _callback;

        GetNotificationClass().CallStatic("SetTimeSettingChangesCallback", GetContext(), gameObject.name);
    }

    /// <summary>
    /// The stored delegate is kept; only the Java-side registration is removed.
    /// </summary>
    public void StopCheckTimeSettingChanged()
    {
        GetNotificationClass().CallStatic("RemoveTimeSettingChangesCallback", GetContext(), gameObject.name);
    }

    /// <summary>
    /// The retention flag crosses the bridge as 1 or 0 rather than a bool.
    /// </summary>
    public void SetPendingNotificationBySeconds(int _requestCode, int _seconds, string _title, string _text, bool _isRetention = false)
    {
        GetNotificationClass().CallStatic("SetPendingNotificationBySeconds",
            GetContext(),
            _requestCode,
            _seconds,
            _title,
            _text,
            _isRetention ? 1 : 0
            );
    }

    public void ClearPendingNotification(int _requestCode)
    {
        GetNotificationClass().CallStatic("ClearPendingNotification", GetContext(), _requestCode);
    }

    public void ClearAllNotifications()
    {
        GetNotificationClass().CallStatic("ClearAllNotifications", GetContext());
    }
    #endregion

    #region callback from native code

    /// <summary>
    /// These callbacks have no C# caller: the Java side reaches them by name, and a missing
    /// delegate makes them a no-op.
    /// </summary>
    void AutomaticTimeSettingIsEnabled()
    {
        if (automaticTimeSettingCallbackDelegate != null)
        {
            automaticTimeSettingCallbackDelegate(true);
        }
    }

    void AutomaticTimeSettingIsDisabled()
    {
        if (automaticTimeSettingCallbackDelegate != null)
        {
            automaticTimeSettingCallbackDelegate(false);
        }
    }

    void TimeSettingManuallyChanged()
    {
        if (timeSettingChangedCallbackDelegate != null)
        {
            timeSettingChangedCallbackDelegate();
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// UnityPlayer.currentActivity is looked up once and cached for all later calls.
    /// </summary>
    public AndroidJavaObject GetContext()
    {
        if (currentActivity == null)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
        return currentActivity;
    }

    public AndroidJavaClass GetNotificationClass()
    {
        if (notification == null)
        {
            notification = new AndroidJavaClass(classPackage);
        }
        return notification;
    }
    #endregion
}


/// <summary>
/// Plain record that LocalNotificationManager.AddNotification fills and stores in the notifications
/// dictionary under notificationId.
/// </summary>
public class NotificationData
{
    public int notificationId;
    public string title;
    public string message;
    public DateTime startDate;
}

/// <summary>
/// Which action opened a notification: the plain open, or a specific action by its ID.
/// </summary>
public class OSNotificationAction {
    public string actionID;
    public ActionType type;

    public enum ActionType {
        Opened,
        ActionTaken
    }
}

/// <summary>
/// Pairs the opened notification with the action that opened it.
/// </summary>
public class OSNotificationOpenedResult {
    public OSNotification notification;
    public OSNotificationAction action;
}

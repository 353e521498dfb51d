/*
 * Shows and hides the scene's ConnectionLostPanel in response to RequestManager events. Failed
 * requests show the banner, and reconnecting hides it. The panel is found lazily by a scene
 * search. A temporary-hide flag lets callers put away a held banner and restore it later. While
 * the flag is set, new error reports are ignored.
 */
using UnityEngine;

public class ConnectionStateUIService : Singleton<ConnectionStateUIService>
{
    ConnectionLostPanel connectionLostPanel;

    public ConnectionLostPanel ConnectionLostPanel {
        get {

            // A cached panel that has become inactive is dropped so the search runs again.
            // FindObjectOfType skips inactive objects, so the property can return null.
            if (connectionLostPanel != null && !connectionLostPanel.gameObject.activeInHierarchy) {
                connectionLostPanel = null;
            }

            if (connectionLostPanel == null) {
                AssignConnectionLostPanel();
            }

            return connectionLostPanel;
        }
    }

    void Awake()
    {
        RequestManager.Instance.OnConnectionError += OnConnectionError;
        RequestManager.Instance.OnNetworkStatusChanged += OnNetworkStatusChanged;
    }

    void OnDestroy()
    {
        if (RequestManager.Instance != null) {
            RequestManager.Instance.OnConnectionError -= OnConnectionError;
            RequestManager.Instance.OnNetworkStatusChanged -= OnNetworkStatusChanged;
        }
    }

    public void Init()
    {
        AssignConnectionLostPanel();
    }

    void AssignConnectionLostPanel()
    {
        connectionLostPanel = FindObjectOfType<ConnectionLostPanel>();
    }

    void OnConnectionError(BaseAPI request)
    {
        // Server-time and connection-check requests are excluded, so their failures never raise
        // the banner.
        if (request == null || request is APIGetServerTime || request is APIConnectionCheck) {
            return;
        }

        // Auto-retrying requests hold the banner until the network reports online. Other requests
        // use the timed show.
        if (request.IsAutoRetry) {
            ShowConnectionLostPanel(false);
        } else {
            ShowConnectionLostPanel(true);
        }
    }

    void OnNetworkStatusChanged()
    {
        if (RequestManager.Instance.IsOnline) {
            HideConnectionLostPanel();
        }
    }

    public void ShowConnectionLostPanel(bool autoHide)
    {
        if (temporarilyHidden) {
            return;
        }

        if (ConnectionLostPanel == null) {
            ConsoleLog.LogError("Missing Connection Lost Panel");
            return;
        }

        if (autoHide) {
            ConnectionLostPanel.ShowAndHide();
        } else {
            ConnectionLostPanel.Show();
        }
    }

    void HideConnectionLostPanel()
    {
        // Going online ends any temporary hide, so a later restore call does nothing.
        temporarilyHidden = false;

        if (ConnectionLostPanel == null) {
            ConsoleLog.LogError("Missing Connection Lost Panel");
            return;
        }

        ConnectionLostPanel.Hide();
    }

    bool temporarilyHidden = false;

    public void TemporarilyHideConnectionLostPanel()
    {
        if (ConnectionLostPanel == null) {
            ConsoleLog.LogError("Missing Connection Lost Panel");
            return;
        }

        // Only a held banner can be temporarily hidden. A timed banner is left to expire.
        if (!ConnectionLostPanel.IsShowingUntilHide) {
            return;
        }

        temporarilyHidden = true;
        ConnectionLostPanel.Hide();
    }

    public void ShowTemporarilyHiddenConnectionLostPanel()
    {
        if (!temporarilyHidden) {
            return;
        }

        temporarilyHidden = false;

        if (ConnectionLostPanel == null) {
            ConsoleLog.LogError("Missing Connection Lost Panel");
            return;
        }

        ConnectionLostPanel.Show();
    }
}

/*
 * Keeps references to an alert panel's message text, close button, OK button and progress object,
 * and exposes them through read-only properties so other code can fill in and toggle the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertPanel : MonoBehaviour
{
    [SerializeField]
    private Text alertText;

    [SerializeField]
    private GameObject closeButtonObject;

    public GameObject CloseButtonObject
    {
        get
        {
            return closeButtonObject;
        }
    }

    /// <summary>
    /// This reference is a public field, unlike the others, so callers can reach it directly.
    /// </summary>
    [SerializeField]
    public Button okButton;

    [SerializeField]
    private GameObject progressObject;

    public GameObject ProgressObject
    {
        get
        {
            return progressObject;
        }
    }

    public Text AlertText
    {
        get
        {
            return alertText;
        }
    }
}

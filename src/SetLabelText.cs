/*
 * Passes this GameObject to CSVParserScript.Instance.SetText once, in Start.
 */
using UnityEngine;

public class SetLabelText : MonoBehaviour
{
    void Start()
    {
        CSVParserScript.Instance.SetText(gameObject);
    }
}

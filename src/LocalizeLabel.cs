/*
 * On Awake, replaces the sibling Text's content with the localized word for key, using the current
 * text as the fallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeLabel : MonoBehaviour
{
    public string key;

    private void Awake()
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        Text label = GetComponent<Text>();
        label.text = Localize.GetWord(key, label.text);
    }
}

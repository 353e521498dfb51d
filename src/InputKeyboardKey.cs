using UnityEngine;

/// <summary>
/// One key of a word's keyboard; a click hands it to GridInteraction unless it is disabled.
/// </summary>
public class InputKeyboardKey : MonoBehaviour
{
    public string keyValue;
    public bool isDisable;

    public void OnKeyClick()
    {
        if (isDisable)
        {
            return;
        }
        GridInteraction.Instance.OnKeyboardKeyClick(this);
    }
}

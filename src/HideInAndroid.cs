using UnityEngine;

public class HideInAndroid : MonoBehaviour
{
    /// <summary>
    /// Deactivates this GameObject in Start, after its Awake and OnEnable have already run.
    /// </summary>
    private void Start ()
    {
        gameObject.SetActive(false);
    }
}

using UnityEngine;

public class HideInAndroid : MonoBehaviour
{
    /// <summary>
    /// Deactivates this GameObject in Start on Android, after its Awake and OnEnable have already run.
    /// </summary>
    private void Start ()
    {
#if UNITY_ANDROID
        gameObject.SetActive(false);
#endif
    }
}

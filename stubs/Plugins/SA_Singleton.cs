// Stands in for the plug-in base class SA_Singleton<T>: a scene-wide MonoBehaviour singleton; only
// the object it creates itself (when none is found) is kept across scene loads.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T current;

    public static T instance
    {
        get
        {
            if (current == null)
            {
                current = FindObjectOfType<T>();
            }
            if (current == null)
            {
                GameObject holder = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(holder);
                current = holder.AddComponent<T>();
            }
            return current;
        }
    }
}

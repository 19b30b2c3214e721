using UnityEngine;

/// <summary>
/// Base of the scene's single components: the first one sets Instance, a second of the same
/// type destroys itself.
/// </summary>
public class MySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    public virtual void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this as T;
    }
}

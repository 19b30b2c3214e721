using UnityEngine;

/// <summary>
/// A MySingleton that survives scene loads; the copy that a reloaded scene brings destroys
/// itself.
/// </summary>
public class MySingletonPersistent<T> : MonoBehaviour where T : MonoBehaviour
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
        DontDestroyOnLoad(gameObject);
    }
}

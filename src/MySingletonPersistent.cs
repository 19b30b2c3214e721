using UnityEngine;

/// <summary>
/// A MySingleton that survives scene loads; the copy that a reloaded scene brings destroys
/// itself.
/// </summary>
public class MySingletonPersistent<T> : MySingleton<T> where T : MonoBehaviour
{
    public override void Awake()
    {
        base.Awake();
        if (Instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}

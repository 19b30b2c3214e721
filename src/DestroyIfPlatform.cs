using UnityEngine;

public class DestroyIfPlatform : MonoBehaviour
{
    public bool destroyIfDesktop = true;

    private void Awake()
    {
        bool isMobile = false;
#if UNITY_ANDROID || UNITY_IPHONE
         isMobile = true;
#endif
        if ((!isMobile) && destroyIfDesktop)
            Destroy(gameObject);
    }
}

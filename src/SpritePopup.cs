/*
 * Destroys the whole popup GameObject when PopupEnd is called.
 */
using UnityEngine;

public class SpritePopup : MonoBehaviour
{
    public void PopupEnd()
    {
        Destroy(gameObject);
    }
}

/*
 * Implements IPointerClickHandler with an empty click handler and keeps a serialized titleLoc
 * string.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LockWithAd : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] string titleLoc = null;

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}

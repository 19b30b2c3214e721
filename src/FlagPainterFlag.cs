/*
 * Passes this element's pointer-down, drag and pointer-up events unchanged to the ModalFlagPainter
 * set in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FlagPainterFlag : MonoBehaviour, IDragHandler, IPointerDownHandler,  IPointerUpHandler
{
    [SerializeField] ModalFlagPainter flagPainterModal;


    public void OnDrag(PointerEventData eventData)
    {
        flagPainterModal.OnDrag(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        flagPainterModal.OnPointerDown(eventData);
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        flagPainterModal.OnPointerUp(eventData);
    }
}

/*
 * Holds inspector-set dialog content (title, sprite, message) and UnityEvent callbacks for
 * confirm, decline and alternate buttons.
 */
using UnityEngine;
using UnityEngine.Events;

public class ModalWindowTrigger : MonoBehaviour
{
    public string title;
    public Sprite sprite;
    public string message;
	public bool triggerOnEnable;

    public UnityEvent onConfirmCallback;
    public UnityEvent onDeclineCallback;
    public UnityEvent onAlternateCallback;

    private void OnEnable()
    {
        if (!triggerOnEnable) return;
    }
}

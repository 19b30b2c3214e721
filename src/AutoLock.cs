/*
 * Holds only inspector settings for a lock prefab and its placement flags, with no behaviour.
 */
using UnityEngine;

public class AutoLock : MonoBehaviour
{
    [SerializeField] GameObject lockPrefab;
    [SerializeField] bool smallLock;
    [SerializeField] bool upperlock;
    [SerializeField] bool bottomLock;
    [SerializeField] bool includeBorder;
}

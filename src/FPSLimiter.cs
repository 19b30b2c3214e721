/*
 * Component whose Awake, called on load, runs no steps.
 */
using UnityEngine;

public class FPSLimiter : MonoBehaviour
{
    void Awake()
    {
    }
}

/*
 * Sets the LayoutElement's minimum height from minHeightDesktop when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class LayoutElementPlatform : MonoBehaviour
{
    [SerializeField] float minHeightDesktop = 0;
    [SerializeField] float minHeightMobile = 0;

    void Start()
    {
        GetComponent<LayoutElement>().minHeight = minHeightDesktop;
    }
}

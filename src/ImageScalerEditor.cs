/*
 * Sizes a UI mask to the aspect ratio of an input width and height, and scales a map image so its
 * texture fits the mask. CalculateSize does the sizing. UpdateMap and ResetView set the input
 * dimensions and then call it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageScalerEditor : MonoBehaviour
{
    public float uiSize = 100;
    public int InputWidth = 450;
    public int InputHeight = 450;
    [Space]
    [SerializeField] int mapTextureLongSide;
    [SerializeField] float MapScale;

    [SerializeField] RectTransform maskTransform = null;
    [SerializeField] Image mapImage = null;
    [SerializeField] RectTransform mapTransform = null;

    float maskWidth;
    float maskHeight;

    public void CalculateSize()
    {
        // The longer input side becomes uiSize and the other side is scaled by the ratio. For
        // example, uiSize 100 with 450×300 gives a 100×66.67 mask, and a texture long side of 900
        // gives MapScale 2. Equal sides take the else branch, so both sides become uiSize.
        if (InputWidth > InputHeight)
        {
            maskWidth = uiSize;
            maskHeight = uiSize / InputWidth * InputHeight;
            MapScale = (float)mapTextureLongSide / InputWidth;
        }
        else
        {
            maskHeight = uiSize;
            maskWidth = uiSize / InputHeight * InputWidth;
            MapScale = (float)mapTextureLongSide / InputHeight;
        }
        mapTransform.localScale = MapScale * Vector3.one;

        maskTransform.sizeDelta = new Vector2(maskWidth, maskHeight);
    }

    public void UpdateMap(int width, int height)
    {
        InputWidth = width;
        InputHeight = height;
        CalculateSize();
    }

    void ResetView()
    {
        // Treats the texture's longer side as a square input, so the mask becomes uiSize on both
        // sides and MapScale comes out as 1.
        mapTextureLongSide = Mathf.Max(mapImage.sprite.texture.width, mapImage.sprite.texture.height);
        mapTransform.sizeDelta = Vector2.one * uiSize;

        InputWidth = mapTextureLongSide;
        InputHeight = mapTextureLongSide;
        CalculateSize();
    }
}

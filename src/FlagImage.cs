/*
 * Shows flags through an Image that owns its own FLAG_WIDTH × FLAG_HEIGHT point-filtered texture
 * and sprite, created on the first UpdateFlag; each update copies the given flag's pixels into
 * that texture, and a null flag hides the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagImage : MonoBehaviour
{
    Texture2D flagTexture;
    Image image;

    public void UpdateFlag(Texture2D flag)
    {
        Initialize();
        image.enabled = flag != null;

        if (flag != null)
        {
            flagTexture.SetPixels(flag.GetPixels());
            flagTexture.Apply();
        }
    }
    bool initialized = false;
    void Initialize()
    {
        if(initialized)
        {
            return;
        }

        image = GetComponent<Image>();
        flagTexture = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT);
        flagTexture.filterMode = FilterMode.Point;
        var sprite = Sprite.Create(flagTexture, new Rect(0.0f, 0.0f, Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT), new Vector2(0.5f, 0.5f));
        image.sprite = sprite;
        initialized = true;
    }
}

/*
 * Builds a grayscale Perlin-noise texture in Start and, if a target renderer is set, shows it as a
 * sprite pivoted at its center.
 */
using UnityEngine;

public class PerlinNoiseGen : MonoBehaviour {
    public int textureWidth = 256;
    public int textureHeight = 256;
    public float scale = 20f;
    public SpriteRenderer targetRenderer;

    void Start() {
        Texture2D perlinNoiseTexture = GeneratePerlinNoiseTexture(textureWidth, textureHeight, scale);
        
        if (targetRenderer != null) {
            Sprite noiseSprite = Sprite.Create(perlinNoiseTexture, new Rect(0, 0, perlinNoiseTexture.width, perlinNoiseTexture.height), new Vector2(0.5f, 0.5f));
            targetRenderer.sprite = noiseSprite;
        }
    }

    /// <summary>
    /// Sample coordinates run from 0 to just under scale across the texture, so scale sets how many
    /// noise cells fit. Example: with width 256 and scale 20, x = 128 samples at 10.
    /// </summary>
    Texture2D GeneratePerlinNoiseTexture(int width, int height, float scale) {
        Texture2D texture = new Texture2D(width, height);
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                float divideW = (float)x / (float)width * scale;
                float divideH = (float)y / (float)height * scale;
                float noiseValue = Mathf.PerlinNoise(divideW, divideH);
                // Equal RGB values give gray; alpha defaults to 1.
                Color color = new Color(noiseValue, noiseValue, noiseValue);
                texture.SetPixel(x, y, color);
            }
        }
        // Apply uploads all the SetPixel writes at once.
        texture.Apply();
        return texture;
    }
}

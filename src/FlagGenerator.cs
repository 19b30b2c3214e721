/*
 * Builds random flag textures from inspector-assigned parts. GetRandomFlag picks a base sprite and
 * gives each distinct colour in it a random colour from a random colour scheme. In half the calls
 * it then stamps a random icon, centred, in one more palette colour. GetJokuPelleFlag instead
 * returns a copy of a fixed texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlagGenerator : MySingleton<FlagGenerator>
{
    [SerializeField] List<Sprite> flagBases;
    [SerializeField] List<Sprite> icons;
    [SerializeField] List<SO_ColorScheme> colorSchemes;
    [SerializeField] List<Color> colorBases;
    [SerializeField] Texture2D JokuPelleFlag;

    public Texture2D GetRandomFlag()
    {
        Texture2D flag = new Texture2D(Constants.FLAG_WIDTH, Constants.FLAG_HEIGHT)
        {
            filterMode = FilterMode.Point
        };

        // Only the length matters, as every entry is overwritten below; sourcePixels is read with
        // the same index, so base sprites must cover FLAG_WIDTH × FLAG_HEIGHT pixels.
        Color[] pixels = flag.GetPixels();

        Sprite sourceFlag = Utils.GetRandom(flagBases);

        Rect spriteRect = sourceFlag.textureRect;
        Color[] sourcePixels = sourceFlag.texture.GetPixels((int)spriteRect.x, (int)spriteRect.y, (int)spriteRect.width, (int)spriteRect.height);


        //collect random color scheme
        List<Color> colorPalette = new List<Color>(Utils.GetRandom(colorSchemes).colors);

        // Keyed by exact colour, so each pixel of one source colour gets the same replacement, and
        // colours differing by any float amount count as distinct.
        Dictionary<Color, Color> colorSwaps = new Dictionary<Color, Color>();

        //Update each pixel
        for (int i = 0; i < pixels.Length; i++)
        {
            if (colorSwaps.ContainsKey(sourcePixels[i]))
            {
                pixels[i] = colorSwaps[sourcePixels[i]];
                continue;
            }

            Color pixelColor = Utils.GetRandom(colorPalette);

            // The last entry is never removed, so with a 3-colour palette a base's third and later
            // colours all share the one left.
            if (colorPalette.Count > 1)
            {
                colorPalette.Remove(pixelColor);
            }

            //Dont create transparent cuts within the image. Even if given yoursometimes there are colored artifacts that bleed through.
            pixelColor.a = 1;

            colorSwaps.Add(sourcePixels[i], pixelColor);
            
            pixels[i] = pixelColor;
        }

        // Written before the symbol so SetPixels doesn't overwrite the symbol pixels set below.
        flag.SetPixels(pixels);

        //add a symbol
        if(UnityEngine.Random.Range(0,2) == 0)
        {
            Sprite sourceSymbol = Utils.GetRandom(icons);
            Rect symbolRect = sourceSymbol.textureRect;
            Color[] symbolPixels = sourceSymbol.texture.GetPixels((int)symbolRect.x, (int)symbolRect.y, (int)symbolRect.width, (int)symbolRect.height);

            int flagWidth = (int)spriteRect.width;
            int flagHeight = (int)spriteRect.height;
            int symbolWidth = (int)symbolRect.width;
            int symbolHeight = (int)symbolRect.height;

            int startX = (flagWidth - symbolWidth) / 2;
            int startY = (flagHeight - symbolHeight) / 2;

            Color symbolColor = Utils.GetRandom(colorPalette);
            symbolColor.a = 1;

            for (int y = 0; y < symbolHeight; y++)
            {
                for (int x = 0; x < symbolWidth; x++)
                {      
                    if (symbolPixels[(y * symbolWidth + x)].a > 0)
                    {
                        flag.SetPixel(x + startX, y + startY, symbolColor);
                    }
                }
            }
        }


        flag.Apply();
        return flag;
    }

    internal Texture2D GetJokuPelleFlag()
    {
        // Instantiate returns a new copy, so callers can change it without altering the assigned
        // asset.
        return Instantiate(JokuPelleFlag);
    }
}

/*
 * Returns a grayscale copy of a texture. Each pixel's RGB is replaced by its grayscale value with
 * alpha kept, and the pixels are written to a cloned texture, which is then applied and
 * compressed.
 */
using UnityEngine;

public class TextureUtilsTaldeVia
{
    public static Texture2D MakeGrayscale(Texture tx)
    {
        // The input must actually be a Texture2D and be readable, or the cast or GetPixels fails.
        var pixels = ((Texture2D)tx).GetPixels();

        for (int i = 0, len = pixels.Length; i < len; i++)
        {
            float grayscale = pixels[i].grayscale;
            pixels[i] = new Color(grayscale, grayscale, grayscale, pixels[i].a);
        }

        // Writing to a clone leaves the source texture unchanged.
        var result = Object.Instantiate(tx) as Texture2D;
        result.SetPixels(pixels);
        result.Apply();
        result.Compress(true);

        return result;
    }
}

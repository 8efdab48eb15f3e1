/*
 * Shows the icon in grayscale from Start, keeping the material's original texture so
 * ChangeToColorMode can restore it and double the icon's size.
 */
using UnityEngine;

public class LetterIconScript : MonoBehaviour
{
    public Texture2D tx_grayscale;

    private Texture2D tx_original;

    private void Start()
    {
        tx_grayscale = TextureUtilsTaldeVia.MakeGrayscale(renderer.material.mainTexture);
        tx_original = (Texture2D)renderer.material.mainTexture;
        renderer.material.mainTexture = tx_grayscale;
    }

    public void ChangeToColorMode()
    {
        renderer.material.mainTexture = tx_original;
        // Multiplies rather than sets, so each further call doubles the scale again.
        transform.localScale *= 2;
    }
}

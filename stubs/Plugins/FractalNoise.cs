// Small working replacement for the FractalNoise class of Unity's procedural examples, written for
// this game from its callers; not Unity's code. Musgrave's hybrid multifractal over Perlin noise.
using UnityEngine;

public class FractalNoise
{
    private readonly Perlin noise = new Perlin();
    private readonly float lacunarity;
    private readonly float octaves;
    private readonly float[] exponents;

    /// <summary>h: fractal increment, lacunarity: frequency step, octaves: layers (may be fractional).</summary>
    public FractalNoise(float h, float lacunarity, float octaves)
    {
        this.lacunarity = lacunarity;
        this.octaves = octaves;
        exponents = new float[(int)octaves + 1];
        float frequency = 1f;
        for (int i = 0; i < exponents.Length; i++)
        {
            exponents[i] = Mathf.Pow(frequency, -h);
            frequency *= lacunarity;
        }
    }

    public float HybridMultifractal(float x, float y, float offset)
    {
        float result = (noise.Noise(x, y) + offset) * exponents[0];
        float weight = result;
        x *= lacunarity;
        y *= lacunarity;
        int i;
        for (i = 1; i < (int)octaves; i++)
        {
            if (weight > 1f)
            {
                weight = 1f;
            }
            float signal = (noise.Noise(x, y) + offset) * exponents[i];
            result += weight * signal;
            weight *= signal;
            x *= lacunarity;
            y *= lacunarity;
        }
        float remainder = octaves - (int)octaves;
        result += remainder * noise.Noise(x, y) * exponents[i];
        return result;
    }
}

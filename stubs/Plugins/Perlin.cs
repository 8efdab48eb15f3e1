// Small working replacement for the Perlin noise class of Unity's procedural examples, written
// for this game from its callers; not Unity's code. Gradient noise in 2 or 3 dimensions, about -1..1.
public class Perlin
{
    private readonly int[] permutation = new int[512];

    public Perlin()
    {
        System.Random random = new System.Random(1337);
        int[] p = new int[256];
        for (int i = 0; i < 256; i++)
        {
            p[i] = i;
        }
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int swap = p[i];
            p[i] = p[j];
            p[j] = swap;
        }
        for (int i = 0; i < 512; i++)
        {
            permutation[i] = p[i & 255];
        }
    }

    public float Noise(float x, float y)
    {
        return Noise(x, y, 0f);
    }

    public float Noise(float x, float y, float z)
    {
        int xi = Floor(x) & 255;
        int yi = Floor(y) & 255;
        int zi = Floor(z) & 255;
        x -= Floor(x);
        y -= Floor(y);
        z -= Floor(z);
        float u = Fade(x);
        float v = Fade(y);
        float w = Fade(z);
        int a = permutation[xi] + yi;
        int aa = permutation[a] + zi;
        int ab = permutation[a + 1] + zi;
        int b = permutation[xi + 1] + yi;
        int ba = permutation[b] + zi;
        int bb = permutation[b + 1] + zi;
        return Lerp(w,
            Lerp(v, Lerp(u, Grad(permutation[aa], x, y, z), Grad(permutation[ba], x - 1, y, z)),
                    Lerp(u, Grad(permutation[ab], x, y - 1, z), Grad(permutation[bb], x - 1, y - 1, z))),
            Lerp(v, Lerp(u, Grad(permutation[aa + 1], x, y, z - 1), Grad(permutation[ba + 1], x - 1, y, z - 1)),
                    Lerp(u, Grad(permutation[ab + 1], x, y - 1, z - 1), Grad(permutation[bb + 1], x - 1, y - 1, z - 1))));
    }

    private static int Floor(float f)
    {
        return f >= 0f ? (int)f : (int)f - 1;
    }

    private static float Fade(float t)
    {
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    private static float Lerp(float t, float a, float b)
    {
        return a + t * (b - a);
    }

    private static float Grad(int hash, float x, float y, float z)
    {
        int h = hash & 15;
        float u = h < 8 ? x : y;
        float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
        return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
    }
}

// Stand-in for Unity's RenderTexture, Graphics and StaticBatchingUtility (UnityEngine), written
// for this game's build; not Unity's code. Nothing is rendered, so an image effect's Blit copies
// nothing and static batching (a drawing optimisation) leaves the objects as they are.
namespace UnityEngine
{
    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            texture_width = width;
            texture_height = height;
        }
    }

    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public sealed class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}

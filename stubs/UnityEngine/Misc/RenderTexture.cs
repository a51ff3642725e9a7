// Stand-in for UnityEngine.RenderTexture and Graphics.Blit (Unity engine rendering): nothing is drawn; a
// temporary render texture is a blank texture of the asked size, and Blit copies nothing.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture { width = width, height = height, name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

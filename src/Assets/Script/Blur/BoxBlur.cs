/*
 * Blurs the rendered image by downscaling it into a temporary texture and blitting it through
 * BlurMaterial once per iteration, then copying the result to the destination.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BoxBlur : MonoBehaviour {
    public Material BlurMaterial;

    [Range(0, 10)]
    public int Iterations;

    [Range(0, 4)]
    public int DownRes;

    private void OnRenderImage(RenderTexture src, RenderTexture dst) {
        // Each DownRes step halves the size, so a width of 1920 shifted by 2 gives 480.
        int width = src.width >> DownRes;
        int height = src.height >> DownRes;

        RenderTexture buffer = RenderTexture.GetTemporary(width, height);
        Graphics.Blit(src, buffer);

        for (int i = 0; i < Iterations; i++) {
            RenderTexture buffer2 = RenderTexture.GetTemporary(width, height);
            Graphics.Blit(buffer, buffer2, BlurMaterial);
            RenderTexture.ReleaseTemporary(buffer);
            buffer = buffer2;
        }

        Graphics.Blit(buffer, dst);
        RenderTexture.ReleaseTemporary(buffer);
    }
}

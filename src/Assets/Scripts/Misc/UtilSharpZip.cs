/*
 * Compresses a string as UTF-8 into gzip with SharpZipLib and returns Base64, and Decompress trims
 * and reverses it. The gzip stream is closed before ToArray so its final block and trailer are in
 * the output; ToArray still works after a MemoryStream is closed.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// 문자열을 gzip 으로 압축해 Base64 로 만든다 (봇 리플레이 파일).
/// </summary>
public static class UtilSharpZip
{
    public static string Compress(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        using (var output = new MemoryStream())
        {
            using (var gzip = new GZipOutputStream(output))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }
    }

    public static string Decompress(string text)
    {
        byte[] bytes = Convert.FromBase64String(text.Trim());
        using (var input = new GZipInputStream(new MemoryStream(bytes)))
        using (var reader = new StreamReader(input, Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }
}

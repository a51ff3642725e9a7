/*
 * Thin wrappers over System.IO: ReadDecrypt reads a whole file and decrypts it with UtilCryption,
 * and Write creates any missing parent folder before overwriting the file.
 */
using System.IO;

public static class UtilFile
{
    public static bool IsExist(string path)
    {
        return File.Exists(path);
    }

    public static string ReadDecrypt(string path)
    {
        return UtilCryption.Decrypt(File.ReadAllText(path));
    }

    public static void Write(string path, string text)
    {
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        File.WriteAllText(path, text);
    }
}

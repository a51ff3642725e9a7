// Stand-in for FSG.iOSKeychain (the iOS keychain plugin): the key-value pairs are kept in keychain.json under
// Application.persistentDataPath, read and written on each call; a missing key gives "".
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace FSG.iOSKeychain
{
    public static class Keychain
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "keychain.json"); } }

        static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
        }

        public static string GetValue(string key)
        {
            return Load().TryGetValue(key, out var value) ? value : "";
        }

        public static void SetValue(string key, string value)
        {
            var pairs = Load();
            pairs[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(pairs));
        }
    }
}

// Stand-in for the Firebase Realtime Database server (Firebase SDK): the data lives in one tree, kept in
// database.json under Application.persistentDataPath: read when first used after an engine reset, written after
// each change. Nodes are Dictionary<string, object> or leaves (long, double, string, bool).
// Values are stored as the server stores them: whole numbers as long, other numbers as double, lists as
// objects keyed "0", "1"..., ServerValue.Timestamp as the Unix time in milliseconds, empty nodes removed; and
// read back as the SDK hands them: an object whose keys are mostly 0..n-1 comes back as a List<object>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Firebase.Database
{
    internal static class DatabaseTree
    {
        internal static readonly object Lock = new object();
        static object s_Root;
        static bool s_Loaded;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "database.json"); } }

        static DatabaseTree()
        {
            EngineLoop.OnReset += () =>
            {
                lock (Lock)
                {
                    s_Loaded = false;
                }
            };
        }

        internal static string[] Split(string path)
        {
            return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>A copy of the stored node at the path (null when nothing is there).</summary>
        internal static object Read(string[] path)
        {
            lock (Lock)
            {
                return Copy(Find(Root, path));
            }
        }

        /// <summary>Stores a node made by Store (null removes).</summary>
        internal static void Write(string[] path, object node)
        {
            lock (Lock)
            {
                s_Root = SetIn(Root, path, 0, node);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Root));
            }
        }

        static object Root
        {
            get
            {
                if (!s_Loaded)
                    s_Root = File.Exists(FilePath) ? FromJson(File.ReadAllText(FilePath)) : null;
                s_Loaded = true;
                return s_Root;
            }
        }

        internal static object Find(object node, string[] path)
        {
            foreach (var key in path)
            {
                var dict = node as Dictionary<string, object>;
                if (dict == null || !dict.TryGetValue(key, out node))
                    return null;
            }
            return node;
        }

        static object SetIn(object current, string[] path, int index, object value)
        {
            if (index == path.Length)
                return value;
            var dict = current as Dictionary<string, object> ?? new Dictionary<string, object>();
            dict.TryGetValue(path[index], out var child);
            child = SetIn(child, path, index + 1, value);
            if (child == null)
                dict.Remove(path[index]);
            else
                dict[path[index]] = child;
            return dict.Count == 0 ? null : dict;
        }

        static object Copy(object node)
        {
            var dict = node as Dictionary<string, object>;
            if (dict == null)
                return node;
            var copy = new Dictionary<string, object>();
            foreach (var pair in dict)
                copy[pair.Key] = Copy(pair.Value);
            return copy;
        }

        /// <summary>Converts a value the game writes into a stored node.</summary>
        internal static object Store(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string _:
                case bool _:
                    return value;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _: case ulong _:
                    return Convert.ToInt64(value);
                case float _: case double _: case decimal _:
                    double d = Convert.ToDouble(value);
                    return d == Math.Floor(d) && Math.Abs(d) < 9.2e18 ? (object)(long)d : d;
                case IDictionary map:
                    // The stamp comes from this machine's clock at the moment the value is stored,
                    // whereas Firebase stamps the time on its server.
                    if (map.Count == 1 && map.Contains(".sv") && "timestamp".Equals(map[".sv"]))
                        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    var dict = new Dictionary<string, object>();
                    // Keys are taken as ToString gives them, with no check, whereas Firebase
                    // rejects keys that contain '.', '$', '#', '[', ']' or '/'.
                    foreach (DictionaryEntry entry in map)
                    {
                        var child = Store(entry.Value);
                        if (child != null)
                            dict[entry.Key.ToString()] = child;
                    }
                    return dict.Count == 0 ? null : dict;
                case IEnumerable list:
                    var items = new Dictionary<string, object>();
                    int i = 0;
                    foreach (var item in list)
                    {
                        var child = Store(item);
                        if (child != null)
                            items[i.ToString()] = child;
                        i++;
                    }
                    return items.Count == 0 ? null : items;
                default:
                    throw new DatabaseException("Unable to encode value of type " + value.GetType());
            }
        }

        /// <summary>Converts a stored node into the value the SDK hands out (new lists and dictionaries).</summary>
        internal static object Output(object node)
        {
            var dict = node as Dictionary<string, object>;
            if (dict == null)
                return node;
            int max = -1;
            foreach (var key in dict.Keys)
            {
                int index = IndexOf(key);
                if (index < 0)
                {
                    max = int.MaxValue;
                    break;
                }
                max = Math.Max(max, index);
            }
            if (max != int.MaxValue && 2 * dict.Count > max + 1)
            {
                var list = new List<object>();
                for (int i = 0; i <= max; i++)
                    list.Add(dict.TryGetValue(i.ToString(), out var item) ? Output(item) : null);
                return list;
            }
            var result = new Dictionary<string, object>();
            foreach (var key in OrderedKeys(dict))
                result[key] = Output(dict[key]);
            return result;
        }

        static int IndexOf(string key)
        {
            return int.TryParse(key, out int index) && index >= 0 && index.ToString() == key ? index : -1;
        }

        /// <summary>Keys in Firebase's order: integer keys first by value, then the others by text.</summary>
        internal static List<string> OrderedKeys(Dictionary<string, object> dict)
        {
            var keys = new List<string>(dict.Keys);
            keys.Sort((a, b) =>
            {
                bool aInt = int.TryParse(a, out int x) && x.ToString() == a;
                bool bInt = int.TryParse(b, out int y) && y.ToString() == b;
                if (aInt && bInt)
                    return x.CompareTo(y);
                if (aInt != bInt)
                    return aInt ? -1 : 1;
                return string.CompareOrdinal(a, b);
            });
            return keys;
        }

        internal static string ToJson(object node)
        {
            return node == null ? null : JsonSerializer.Serialize(Output(node));
        }

        internal static object FromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            using (var document = JsonDocument.Parse(json))
            {
                return Store(FromElement(document.RootElement));
            }
        }

        static object FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject())
                        dict[property.Name] = FromElement(property.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray())
                        list.Add(FromElement(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long whole) ? (object)whole : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

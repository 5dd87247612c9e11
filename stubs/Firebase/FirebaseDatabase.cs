// Stand-in for Firebase (Firebase.Database): a small working database, one JSON tree kept in a local file. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    // The tree is read from the file at each call and written back after each change, so other processes may edit it.
    public sealed class FirebaseDatabase
    {
        private bool m_PersistenceEnabled;

        private FirebaseDatabase(FirebaseApp app)
        {
            App = app;
        }

        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase(FirebaseApp.DefaultInstance);

        public FirebaseApp App { get; }
        public DatabaseReference RootReference => new DatabaseReference(this, new string[0]);

        /// <summary>
        /// Only stores the flag, which nothing here reads. Firebase uses it to turn on an offline
        /// disk cache, while this stub writes every change to the file whatever the flag holds.
        /// </summary>
        public void SetPersistenceEnabled(bool enabled)
        {
            m_PersistenceEnabled = enabled;
        }

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("FIREBASE_DATABASE_FILE");
                return string.IsNullOrEmpty(path) ? Path.Combine(Application.persistentDataPath, "firebase-database.json") : path;
            }
        }

        internal static JsonNode Load()
        {
            string text = File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
            return string.IsNullOrWhiteSpace(text) ? null : JsonTree.Normalize(JsonNode.Parse(text));
        }

        internal static void Save(JsonNode root)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, root == null ? "null" : root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase Owner;
        internal readonly string[] Keys;

        internal Query(FirebaseDatabase owner, string[] path)
        {
            Owner = owner;
            Keys = path;
        }

        /// <summary>
        /// The file is read at once and the task comes back already complete, unlike Firebase,
        /// whose task finishes later when the data arrives.
        /// </summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(new DataSnapshot(Keys.Length == 0 ? null : Keys[^1], JsonTree.Find(FirebaseDatabase.Load(), Keys)));
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase owner, string[] path) : base(owner, path)
        {
        }

        public FirebaseDatabase Database => Owner;

        /// <summary>
        /// Path segments are not checked here, while Firebase throws on a path holding '.', '#',
        /// '$', '[' or ']'.
        /// </summary>
        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(Owner, Keys.Concat(JsonTree.Split(pathString)).ToArray());
        }

        public Task RemoveValueAsync() => Write(null);

        public Task SetRawJsonValueAsync(string jsonValue) => Write(JsonNode.Parse(jsonValue));

        public Task SetValueAsync(object value) => Write(JsonTree.ToNode(value));

        /// <summary>
        /// Gives only the slash-joined path, such as "/a/b", where Firebase gives the full database
        /// URL.
        /// </summary>
        public override string ToString() => "/" + string.Join("/", Keys);

        /// <summary>
        /// Every change is written to the file before the call returns, so the task is always
        /// already complete. Firebase completes it when the server accepts the write.
        /// </summary>
        private Task Write(JsonNode value)
        {
            JsonNode root = FirebaseDatabase.Load();
            if (Keys.Length == 0)
            {
                root = value;
            }
            else if (value == null)
            {
                (JsonTree.Find(root, Keys[..^1]) as JsonObject)?.Remove(Keys[^1]);
            }
            else
            {
                if (!(root is JsonObject parent))
                {
                    root = parent = new JsonObject();
                }
                foreach (string key in Keys[..^1])
                {
                    if (!(parent[key] is JsonObject next))
                    {
                        parent[key] = next = new JsonObject();
                    }
                    parent = next;
                }
                parent[Keys[^1]] = JsonTree.Normalize(value);
            }
            FirebaseDatabase.Save(JsonTree.Normalize(root));
            return Task.CompletedTask;
        }
    }

    public sealed class DataSnapshot
    {
        private readonly JsonNode m_Node;

        internal DataSnapshot(string key, JsonNode node)
        {
            Key = key;
            m_Node = node;
        }

        public IEnumerable<DataSnapshot> Children =>
            m_Node is JsonObject node ? node.Select(pair => new DataSnapshot(pair.Key, pair.Value)).ToList() : new List<DataSnapshot>();

        public long ChildrenCount => m_Node is JsonObject node ? node.Count : 0;
        public string Key { get; }
        public object Value => JsonTree.ToValue(m_Node);

        public DataSnapshot Child(string path)
        {
            string[] keys = JsonTree.Split(path);
            return new DataSnapshot(keys.Length == 0 ? Key : keys[^1], JsonTree.Find(m_Node, keys));
        }

        public string GetRawJsonValue() => m_Node == null ? null : JsonTree.Render(m_Node).ToJsonString();
    }

    // The tree holds objects and values only, as the server does: lists become objects keyed "0", "1"..., nulls and
    // empty objects vanish, and keys are ordered (integer keys first). Objects keyed 0..n-1 read back as lists.
    internal static class JsonTree
    {
        internal static string[] Split(string path) => path.Split('/', StringSplitOptions.RemoveEmptyEntries);

        internal static JsonNode Find(JsonNode node, IEnumerable<string> path)
        {
            foreach (string key in path)
            {
                node = node is JsonObject parent && parent.TryGetPropertyValue(key, out JsonNode child) ? child : null;
            }
            return node;
        }

        internal static JsonNode Normalize(JsonNode node)
        {
            IEnumerable<KeyValuePair<string, JsonNode>> pairs;
            if (node is JsonObject obj)
            {
                pairs = obj;
            }
            else if (node is JsonArray array)
            {
                pairs = array.Select((item, i) => new KeyValuePair<string, JsonNode>(i.ToString(CultureInfo.InvariantCulture), item));
            }
            else
            {
                return node?.DeepClone();
            }
            JsonObject result = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> pair in pairs.OrderBy(pair => pair.Key, Comparer<string>.Create(CompareKeys)))
            {
                JsonNode child = Normalize(pair.Value);
                if (child != null)
                {
                    result[pair.Key] = child;
                }
            }
            return result.Count == 0 ? null : result;
        }

        internal static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return JsonValue.Create(text);
                case bool flag:
                    return JsonValue.Create(flag);
                case float or double or decimal:
                    return JsonValue.Create(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                case IConvertible:
                    return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                case IDictionary dictionary:
                    JsonObject obj = new JsonObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToNode(entry.Value);
                    }
                    return obj;
                default:
                    JsonArray array = new JsonArray();
                    foreach (object item in (IEnumerable)value)
                    {
                        array.Add(ToNode(item));
                    }
                    return array;
            }
        }

        internal static object ToValue(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                return IsList(obj)
                    ? obj.Select(pair => ToValue(pair.Value)).ToList()
                    : obj.ToDictionary(pair => pair.Key, pair => ToValue(pair.Value));
            }
            if (!(node is JsonValue value))
            {
                return null;
            }
            switch (value.GetValueKind())
            {
                case JsonValueKind.String:
                    return value.GetValue<string>();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetValue<bool>();
                default:
                    if (value.TryGetValue(out long whole))
                    {
                        return whole;
                    }
                    double number = value.GetValue<double>();
                    return Math.Floor(number) == number && Math.Abs(number) < 9e18 ? (long)number : number;
            }
        }

        internal static JsonNode Render(JsonNode node)
        {
            if (!(node is JsonObject obj))
            {
                return node.DeepClone();
            }
            if (IsList(obj))
            {
                return new JsonArray(obj.Select(pair => Render(pair.Value)).ToArray());
            }
            JsonObject result = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> pair in obj)
            {
                result[pair.Key] = Render(pair.Value);
            }
            return result;
        }

        /// <summary>
        /// Only keys "0" to "n-1" in that order count as a list here. Firebase also reads back an
        /// object with integer keys as a list when more than half of the slots up to its highest
        /// key are filled.
        /// </summary>
        private static bool IsList(JsonObject obj)
        {
            int i = 0;
            return obj.All(pair => pair.Key == (i++).ToString(CultureInfo.InvariantCulture));
        }

        private static int CompareKeys(string a, string b)
        {
            bool aNumber = int.TryParse(a, NumberStyles.None, CultureInfo.InvariantCulture, out int x);
            bool bNumber = int.TryParse(b, NumberStyles.None, CultureInfo.InvariantCulture, out int y);
            if (aNumber && bNumber)
            {
                return x.CompareTo(y);
            }
            return aNumber != bNumber ? (aNumber ? -1 : 1) : string.CompareOrdinal(a, b);
        }
    }
}

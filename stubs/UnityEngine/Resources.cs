// Stand-in for UnityEngine.Resources and TextAsset: assets and prefabs are read from the JSON files of the game's
// Resources folder (shared/DESIGN.md §3), once per path; art named in the data becomes a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string m_Text;

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;
        /// <summary>
        /// The text is re-encoded as UTF-8, so a .bytes file that is not valid UTF-8 text comes
        /// back changed, because File.ReadAllText has already decoded it. Unity gives the file's
        /// raw bytes instead.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text ?? "");
        public override string ToString() => m_Text;

        internal static TextAsset Read(string file, string name) => new TextAsset(File.ReadAllText(file)) { m_Name = name };
    }

    /// <summary>An asset whose JSON form is read by the asset itself (animator controllers and the like).</summary>
    internal interface IJsonAsset
    {
        void Read(JsonElement json, AssetReader reader);
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        // Art named in the data: the same name stands for the same placeholder, as an asset referenced twice.
        internal static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (type == typeof(TextAsset))
            {
                string text = textExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
                return text == null ? null : TextAsset.Read(text, Path.GetFileName(path));
            }
            Object o = LoadAsset(path);
            return Convert(o, type);
        }

        static Object Convert(Object o, Type type)
        {
            if (o == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(o))
            {
                return o;
            }
            if (o is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        internal static Object LoadAsset(string path)
        {
            if (cache.TryGetValue(path, out Object cached) && !cached.destroyed)
            {
                return cached;
            }
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                JsonElement root = doc.RootElement;
                string name = Path.GetFileName(path);
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$prefab", out JsonElement prefab))
                {
                    return new AssetReader(path).ReadPrefab(prefab, o => cache[path] = o);
                }
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out _))
                {
                    return new AssetReader(path).ReadAsset(root, name, o => cache[path] = o);
                }
                return cache[path] = TextAsset.Read(file, name);
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path.Replace('\\', '/').Trim('/'));
            var found = new List<Object>();
            if (File.Exists(dir + ".json"))
            {
                found.Add(Load(path, type));
            }
            if (Directory.Exists(dir))
            {
                // Only .json files are listed, so a .txt, .bytes, .csv or .xml text asset in the
                // folder is not returned, although Load finds it by its path and Unity's LoadAll
                // would include it.
                foreach (string f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    found.Add(Load(rel.Substring(0, rel.Length - 5), type));
                }
            }
            return found.Where(o => o != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();

        /// <summary>
        /// Only the objects from Player.FindObjects and the cached assets are searched, whereas
        /// Unity lists every loaded object. Placeholder art and assets read inline through a $type
        /// reference never enter the cache.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type) =>
            Player.FindObjects(type, true).Concat(cache.Values.Select(o => Convert(o, type))).Where(o => o != null).Distinct().ToArray();

        /// <summary>
        /// Nothing is freed here, unlike Unity, which unloads the assets that nothing references
        /// any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        /// <summary>
        /// This stub does nothing here: the asset stays cached, and Load gives back the very same
        /// object. Unity instead frees the asset's memory, reloads it from disk when it is next
        /// used, and refuses a GameObject.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        internal static void ClearCache()
        {
            foreach (Object o in cache.Values)
            {
                o.destroyed = true;
            }
            cache.Clear();
            art.Clear();
        }
    }

    /// <summary>Reads one asset or prefab file of the data format in shared/DESIGN.md §3.</summary>
    internal sealed class AssetReader
    {
        readonly string path;
        GameObject prefabRoot;
        readonly List<Action> pending = new List<Action>();

        internal AssetReader(string path)
        {
            this.path = path;
        }

        internal Object ReadAsset(JsonElement json, string name, Action<Object> register)
        {
            Type type = Serializer.FindType(json.GetProperty("$type").GetString());
            if (type == null)
            {
                Debug.LogError(path + ": unknown type " + json.GetProperty("$type").GetString());
                return null;
            }
            var asset = (Object)Serializer.New(type);
            asset.m_Name = json.TryGetProperty("name", out JsonElement n) ? n.GetString() : name;
            register(asset);
            if (asset is IJsonAsset custom)
            {
                custom.Read(json, this);
            }
            else
            {
                Populate(asset, json);
            }
            Serializer.AfterDeserialize(asset);
            if (asset is ScriptableObject)
            {
                Player.AwakenAsset(asset);
            }
            return asset;
        }

        internal GameObject ReadPrefab(JsonElement json, Action<Object> register)
        {
            prefabRoot = ReadNode(json, null);
            register(prefabRoot);
            for (int i = 0; i < pending.Count; i++)
            {
                pending[i]();
            }
            foreach (Component c in prefabRoot.GetComponentsInChildren<Component>(true))
            {
                Serializer.AfterDeserialize(c);
            }
            return prefabRoot;
        }

        GameObject ReadNode(JsonElement json, Transform parent, bool inInstance = false)
        {
            GameObject go;
            bool isInstance = json.TryGetProperty("$instance", out JsonElement inst);
            // In an instance, a child that the prefab already holds is overridden, as the editor's instance overrides are.
            Transform held = inInstance && !isInstance && Str(json, "name") is string n ? parent.Find(n) : null;
            if (held != null)
            {
                go = held.m_GameObject;
            }
            else if (isInstance)
            {
                var source = Resources.LoadAsset(inst.GetString()) as GameObject;
                if (source == null)
                {
                    Debug.LogError(path + ": no prefab " + inst.GetString());
                    return null;
                }
                go = Cloner.CloneTree(source, new Dictionary<Object, Object>(), true);
            }
            else
            {
                go = new GameObject(Str(json, "name") ?? "GameObject", true, json.TryGetProperty("rect", out _) || NeedsRect(json));
            }
            if (parent != null && held == null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            if (json.TryGetProperty("name", out JsonElement name))
            {
                go.m_Name = name.GetString();
            }
            if (json.TryGetProperty("active", out JsonElement active))
            {
                go.m_Active = active.GetBoolean();
            }
            if (json.TryGetProperty("tag", out JsonElement tag))
            {
                go.tag = tag.GetString();
            }
            if (json.TryGetProperty("layer", out JsonElement layer))
            {
                go.layer = layer.GetInt32();
            }
            bool placed = json.TryGetProperty("transform", out JsonElement tr) || json.TryGetProperty("rect", out tr);
            if (placed)
            {
                ReadTransform(go.m_Transform, tr);
            }
            if (go.m_Transform is RectTransform rt && held == null && !isInstance && !(placed && tr.TryGetProperty("anchoredPosition", out _)))
            {
                pending.Insert(0, () => rt.anchoredPosition = Vector2.zero); // the editor's default: the pivot at the anchors
            }
            if (json.TryGetProperty("components", out JsonElement comps))
            {
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type type = Serializer.FindType(c.GetProperty("$type").GetString());
                    if (type == null)
                    {
                        Debug.LogError(path + ": unknown component " + c.GetProperty("$type").GetString());
                        continue;
                    }
                    Component comp = isInstance || held != null ? go.GetComponent(type) : null;
                    if (comp == null)
                    {
                        comp = (Component)Serializer.New(type);
                        comp.m_GameObject = go;
                        go.components.Add(comp);
                    }
                    JsonElement copy = c;
                    pending.Add(() => Populate(comp, copy));
                }
            }
            if (json.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement c in children.EnumerateArray())
                {
                    ReadNode(c, go.m_Transform, held != null || isInstance);
                }
            }
            return go;
        }

        // A node whose components require a RectTransform (UI graphics, canvases) gets one, as the editor does.
        static bool NeedsRect(JsonElement json) =>
            json.TryGetProperty("components", out JsonElement comps) && comps.EnumerateArray().Any(c =>
                Serializer.FindType(c.GetProperty("$type").GetString()) is Type t
                && t.GetCustomAttributes<RequireComponent>(true).Any(r => r.m_Type0 == typeof(RectTransform)));

        void ReadTransform(Transform t, JsonElement json)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "position": t.m_LocalPosition = (Vector3)Read(p.Value, typeof(Vector3)); break;
                    case "rotation": t.m_LocalRotation = (Quaternion)Read(p.Value, typeof(Quaternion)); break;
                    case "scale": t.m_LocalScale = (Vector3)Read(p.Value, typeof(Vector3)); break;
                    case "anchoredPosition": pending.Insert(0, () => ((RectTransform)t).anchoredPosition = (Vector2)Read(p.Value, typeof(Vector2))); break;
                    case "sizeDelta": ((RectTransform)t).m_SizeDelta = (Vector2)Read(p.Value, typeof(Vector2)); break;
                    case "pivot": ((RectTransform)t).m_Pivot = (Vector2)Read(p.Value, typeof(Vector2)); break;
                    case "anchorMin": ((RectTransform)t).m_AnchorMin = (Vector2)Read(p.Value, typeof(Vector2)); break;
                    case "anchorMax": ((RectTransform)t).m_AnchorMax = (Vector2)Read(p.Value, typeof(Vector2)); break;
                    default: Debug.LogWarning(path + ": unknown transform key " + p.Name); break;
                }
            }
        }

        static string Str(JsonElement json, string key) => json.TryGetProperty(key, out JsonElement v) ? v.GetString() : null;

        internal void Populate(object target, JsonElement json)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in json.EnumerateObject())
            {
                if (p.Name.StartsWith("$") || p.Name == "name" && target is Object)
                {
                    continue;
                }
                FieldInfo f = FindField(type, p.Name);
                if (f != null)
                {
                    f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target)));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Read(p.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(target) : null));
                    continue;
                }
                Debug.LogWarning(path + ": " + type.Name + " has no serialized field " + p.Name);
            }
            Serializer.FillMissingCollections(target);
        }

        static FieldInfo FindField(Type type, string name)
        {
            FieldInfo[] fields = Serializer.Fields(type);
            string m = "m_" + char.ToUpperInvariant(name[0]) + name.Substring(1);
            return fields.FirstOrDefault(f => f.Name == name)
                ?? fields.FirstOrDefault(f => f.Name == m)
                ?? fields.FirstOrDefault(f => f.GetCustomAttributes<UnityEngine.Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == name));
        }

        internal object Read(JsonElement v, Type t, object existing = null)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return ReadReference(v, t);
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (v.ValueKind == JsonValueKind.Array && ReadVector(v, t, out object vector))
            {
                return vector;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var e = (UnityEventBase)(existing ?? Serializer.New(t));
                foreach (JsonElement call in v.EnumerateArray())
                {
                    JsonElement target = call.GetProperty("target");
                    var pc = new UnityEventBase.PersistentCall { method = call.GetProperty("method").GetString() };
                    pending.Add(() =>
                    {
                        pc.target = ReadReference(target, typeof(Object));
                        if (call.TryGetProperty("arg", out JsonElement arg))
                        {
                            pc.argument = arg.ValueKind == JsonValueKind.Object || arg.ValueKind == JsonValueKind.String && arg.GetString().StartsWith("$")
                                ? ReadReference(arg, typeof(Object))
                                : ReadPlain(arg);
                        }
                    });
                    e.m_PersistentCalls.Add(pc);
                }
                return e;
            }
            if (Serializer.ElementType(t) is Type et)
            {
                return Serializer.NewCollection(t, v.EnumerateArray().Select(x => Read(x, et)).ToList());
            }
            if (t == typeof(AnimationCurve))
            {
                return new AnimationCurve(v.EnumerateArray().Select(k =>
                {
                    float[] f = k.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                    return f.Length >= 4 ? new Keyframe(f[0], f[1], f[2], f[3]) : new Keyframe(f[0], f[1]);
                }).ToArray());
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                Type actual = t;
                if (v.TryGetProperty("$type", out JsonElement typeName))
                {
                    actual = Serializer.FindType(typeName.GetString()) ?? t;
                }
                object o = existing != null && existing.GetType() == actual ? existing : Serializer.New(actual);
                Populate(o, v);
                Serializer.AfterDeserialize(o);
                return o;
            }
            Debug.LogWarning(path + ": cannot read " + v.GetRawText() + " as " + t.Name);
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        internal static object ReadPlain(JsonElement v)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return v.TryGetInt32(out int i) ? (object)i : v.GetSingle();
                default: return null;
            }
        }

        static bool ReadVector(JsonElement v, Type t, out object value)
        {
            float[] f = v.EnumerateArray().Where(x => x.ValueKind == JsonValueKind.Number).Select(x => x.GetSingle()).ToArray();
            float At(int i, float def = 0f) => i < f.Length ? f[i] : def;
            value = null;
            if (t == typeof(Vector2)) value = new Vector2(At(0), At(1));
            else if (t == typeof(Vector3)) value = new Vector3(At(0), At(1), At(2));
            else if (t == typeof(Vector4)) value = new Vector4(At(0), At(1), At(2), At(3));
            else if (t == typeof(Quaternion)) value = Quaternion.Euler(At(0), At(1), At(2));
            else if (t == typeof(Color)) value = new Color(At(0), At(1), At(2), At(3, 1f));
            else if (t == typeof(Color32)) value = new Color32((byte)At(0), (byte)At(1), (byte)At(2), (byte)At(3, 255f));
            else if (t == typeof(Rect)) value = new Rect(At(0), At(1), At(2), At(3));
            return value != null;
        }

        internal Object ReadReference(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.String)
            {
                return Placeholder(t, v.GetString(), -1f);
            }
            if (v.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            if (v.TryGetProperty("$asset", out JsonElement asset))
            {
                Object o = Resources.LoadAsset(asset.GetString());
                if (o == null)
                {
                    Debug.LogWarning(path + ": missing asset " + asset.GetString());
                }
                return o is GameObject go && typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : o;
            }
            if (v.TryGetProperty("$ref", out JsonElement r))
            {
                Transform tr = prefabRoot == null ? null : prefabRoot.m_Transform.Find(r.GetString());
                if (tr == null)
                {
                    Debug.LogWarning(path + ": no object at " + r.GetString());
                    return null;
                }
                return typeof(GameObject).IsAssignableFrom(t) || t == typeof(Object) && !(v.TryGetProperty("$component", out _))
                    ? tr.m_GameObject
                    : v.TryGetProperty("$component", out JsonElement comp) ? tr.m_GameObject.GetComponent(Serializer.FindType(comp.GetString())) : tr.m_GameObject.GetComponent(t);
            }
            if (v.TryGetProperty("$clip", out JsonElement clip))
            {
                return Placeholder(t, clip.GetString(), v.TryGetProperty("length", out JsonElement len) ? len.GetSingle() : -1f);
            }
            if (v.TryGetProperty("$type", out _))
            {
                return ReadAsset(v, path, _ => { });
            }
            return null;
        }

        static Object Placeholder(Type t, string name, float length)
        {
            Type concrete = t.IsAbstract || t == typeof(Object) ? Serializer.FindType("UnityEngine." + (t == typeof(Texture) ? "Texture2D" : "Sprite")) : t;
            if (concrete == null || typeof(Component).IsAssignableFrom(concrete) || concrete == typeof(GameObject))
            {
                return null;
            }
            string key = concrete.FullName + "/" + name + "/" + length;
            if (Resources.art.TryGetValue(key, out Object known))
            {
                return known;
            }
            var o = (Object)Serializer.New(concrete);
            o.m_Name = name;
            if (length >= 0f && o is IPlaceholder p)
            {
                p.SetLength(length);
            }
            return Resources.art[key] = o;
        }
    }

    /// <summary>Art with a length (sound and animation clips).</summary>
    internal interface IPlaceholder
    {
        void SetLength(float length);
    }
}

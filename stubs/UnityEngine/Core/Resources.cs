// Stand-in for UnityEngine.Resources and JsonUtility, with Unity's field serialization rules that Instantiate shares.
// A "<path>.json" whose object has an "m_Script" string is a ScriptableObject of that class; any other file is a
// TextAsset; art and prefabs are not shipped, so a missing one is a blank placeholder of the asked type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by matching file names under a Resources folder, which is found from an
    /// environment variable or by walking up from the base or current directory. Each file is built
    /// once and cached. JSON assets become ScriptableObjects filled through FieldSerializer, whose
    /// settings JsonUtility also uses. Unlike Unity, which gives null for a missing asset, Load
    /// falls back to a cached blank object for GameObject and art types.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_ArtTypes = { "Texture", "Sprite", "AudioClip", "Material", "Mesh", "Font", "Shader", "RuntimeAnimatorController" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string root = Root();
            string dir = root == null ? null : Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (dir != null && Directory.Exists(dir))
            {
                string name = Path.GetFileName(path);
                foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) continue;
                    Object asset = FromFile(file);
                    if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                }
            }
            // A request for plain Object falls back to a GameObject placeholder, so a missing
            // prefab path still yields a prefab named after the file, where Unity would return
            // null.
            Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            string key = path + "|" + type.FullName;
            Object blank;
            if (s_Cache.TryGetValue(key, out blank) && blank) return blank;
            blank = Placeholder(Path.GetFileName(path), type);
            if (blank != null) s_Cache[key] = blank;
            return blank;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string root = Root();
            string dir = root == null ? null : Path.Combine(root, path);
            if (dir == null || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => FromFile(f) as T).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Completes the operation at once, while Unity's unloading finishes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Reset()
        {
            foreach (Object asset in s_Cache.Values) if ((object)asset != null) asset.m_Destroyed = true;
            s_Cache.Clear();
        }

        static string Root()
        {
            string path = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            if (!string.IsNullOrEmpty(path)) return path;
            return FindUp(AppDomain.CurrentDomain.BaseDirectory) ?? FindUp(Directory.GetCurrentDirectory());
        }

        static string FindUp(string start)
        {
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        static Object FromFile(string file)
        {
            if (file.EndsWith(".meta", StringComparison.Ordinal)) return null;
            Object asset;
            if (s_Cache.TryGetValue(file, out asset) && ((object)asset == null || asset)) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            JObject json = null;
            if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                try { json = JToken.Parse(File.ReadAllText(file)) as JObject; } catch (JsonException) { }
            JToken script = json == null ? null : json["m_Script"];
            if (script == null || script.Type != JTokenType.String)
            {
                s_Cache[file] = asset = new TextAsset(File.ReadAllBytes(file)) { name = name };
                return asset;
            }
            Type type = FieldSerializer.FindScriptableObject((string)script);
            if (type == null)
            {
                Debug.LogError("Resources: no ScriptableObject class named '" + script + "' for " + file);
                s_Cache[file] = null;
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            s_Cache[file] = so;
            try { JsonSerializer.Create(FieldSerializer.Settings).Populate(json.CreateReader(), so); }
            catch (Exception e) { Debug.LogException(e); }
            FieldSerializer.FillNulls(so, 0);
            ScriptableObject.Awaken(so);
            return so;
        }

        static Object Placeholder(string name, Type type)
        {
            if (type == typeof(GameObject)) return GameObject.CreatePrefab(name);
            bool art = false;
            for (Type t = type; t != null; t = t.BaseType) art |= t.Namespace == "UnityEngine" && Array.IndexOf(s_ArtTypes, t.Name) >= 0;
            // Abstract types and types outside the art list give null here, as Unity does for any
            // missing asset.
            if (!art || type.IsAbstract) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, FieldSerializer.Settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        /// <summary>
        /// Unity throws here for MonoBehaviour or ScriptableObject types and requires
        /// FromJsonOverwrite, but this stub has no such check and deserializes them like plain
        /// classes.
        /// </summary>
        public static object FromJson(string json, Type type) { return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, FieldSerializer.Settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, FieldSerializer.Settings); }
    }

    // Unity's rules: public or [SerializeField] instance fields, not readonly/const/[NonSerialized], of primitive,
    // string, enum, engine, Object-derived or [Serializable] types, and one-level arrays/List<T> of them.
    internal static class FieldSerializer
    {
        static readonly Dictionary<Type, List<FieldInfo>> s_Serialized = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, List<FieldInfo>> s_Copied = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new RectConverter() }
        };

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }
        static bool IsSystem(Type t) { return t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal); }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || IsSystem(t)) return false;
            return IsEngine(t) || t.IsSerializable;
        }

        static bool IsElement(Type t) { return !t.IsArray && !IsList(t) && IsSerializable(t); }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);
        }

        // Serialized fields, base class first; for Instantiate (copy) the engine's own classes give all their fields.
        internal static List<FieldInfo> Fields(Type type, bool copy)
        {
            Dictionary<Type, List<FieldInfo>> cache = copy ? s_Copied : s_Serialized;
            List<FieldInfo> fields;
            if (cache.TryGetValue(type, out fields)) return fields;
            var chain = new List<Type>();
            for (Type t = type; !PlayerLoop.IsCore(t); t = t.BaseType) chain.Insert(0, t);
            fields = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (copy && IsEngine(t) || IsSerialized(f))
                    {
                        fields.RemoveAll(g => g.Name == f.Name);
                        fields.Add(f);
                    }
            cache[type] = fields;
            return fields;
        }

        // As Unity's serializer: a serialized string, array, list or [Serializable] class is never left null.
        internal static void FillNulls(object target, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType(), false))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v == null && !typeof(Object).IsAssignableFrom(t))
                    f.SetValue(target, v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true));
                if (!IsPlain(v)) continue;
                var items = v as IEnumerable;
                if (items == null) FillNulls(v, depth + 1);
                else foreach (object item in items) if (IsPlain(item)) FillNulls(item, depth + 1);
                if (t.IsValueType) f.SetValue(target, v);
            }
        }

        static bool IsPlain(object v)
        {
            return v != null && !(v is string) && !(v is Object) && !v.GetType().IsPrimitive && !v.GetType().IsEnum && !(v.GetType().IsValueType && IsEngine(v.GetType()));
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType(), true)) f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            Object mapped;
            if (o != null) return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 10) return v;
            var array = v as Array;
            if (array != null)
            {
                if (array.Rank != 1) return array.Clone();
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsValueType && IsEngine(t)) return v;
            if (t.IsGenericType && v is IList)
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (t.IsGenericType && v is IDictionary)
            {
                var dict = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) dict[e.Key] = CloneValue(e.Value, map, depth + 1);
                return dict;
            }
            if (t.IsGenericType && IsSystem(t) && v is IEnumerable) return Activator.CreateInstance(t, v);
            if (IsSystem(t) || !IsEngine(t) && !t.IsSerializable) return v;
            object clone = !t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }

        // m_Script names the class: simple name, full name, or a nested class as "Outer.Inner" / "Outer+Inner".
        internal static Type FindScriptableObject(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            string dotted = name.Replace('+', '.');
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                found = types.FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract
                    && (t.Name == name || t.FullName == name || t.FullName.Replace('+', '.') == dotted));
                if (found != null) return s_Types[name] = found;
            }
            return null;
        }

        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) { return Fields(objectType, false).Cast<MemberInfo>().ToList(); }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                Type t = ((FieldInfo)member).FieldType;
                Type item = t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(t)) p.Converter = new ObjectConverter();
                else if (item != null && typeof(Object).IsAssignableFrom(item)) p.ItemConverter = new ObjectConverter();
                return p;
            }
        }

        // A field that holds an engine object is written in the asset as a Resources path (or null).
        sealed class ObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                string path = token.Type == JTokenType.String ? (string)token : null;
                return string.IsNullOrEmpty(path) ? null : Resources.Load(path, objectType);
            }

            /// <summary>
            /// Object references are read as Resources paths and always written as null, so ToJson
            /// drops them. Unity's JsonUtility writes an instance ID instead.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteNull(); }
        }

        sealed class RectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return objectType == typeof(Rect); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject o = JObject.Load(reader);
                return new Rect((float?)o["x"] ?? 0f, (float?)o["y"] ?? 0f, (float?)o["width"] ?? 0f, (float?)o["height"] ?? 0f);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var r = (Rect)value;
                new JObject { { "x", r.x }, { "y", r.y }, { "width", r.width }, { "height", r.height } }.WriteTo(writer);
            }
        }
    }
}

// Stand-in for the engine's Resources and JsonUtility. Resources reads the Resources folder
// beside the program: .txt/.json/.csv as TextAsset, .png as Texture2D or Sprite, and a
// ScriptableObject from a .json of its fields, where a field of type TextAsset, Texture2D or
// Sprite holds the resource path. JsonUtility hands on to Newtonsoft.Json with the engine's
// rules: public and [SerializeField] fields, no properties, no engine objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml" };

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object hit)) return hit;
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            Object loaded = !Directory.Exists(dir) ? null : Directory.GetFiles(dir, Path.GetFileName(path) + ".*")
                .Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                .Select(f => LoadFile(f, type)).FirstOrDefault(o => o != null);
            if (loaded != null)
            {
                loaded.name = Path.GetFileName(path);
                cache[(path, type)] = loaded;
            }
            return loaded;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            string dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f))
                .Select(f => Path.ChangeExtension(f, null).Replace('\\', '/'))
                .Distinct()
                .Select(p => Load(p, typeof(T)) as T)
                .Where(o => o != null)
                .ToArray();
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            byte[] data = File.ReadAllBytes(file);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && ext == ".json")
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonConvert.PopulateObject(System.Text.Encoding.UTF8.GetString(data), so, JsonUtility.Settings);
                return so;
            }
            // Only .png and .jpg files load as images in this stub, whereas Unity's importer also
            // takes other formats such as .tga or .psd.
            if (ext == ".png" || ext == ".jpg")
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(data);
                if (type.IsAssignableFrom(typeof(Texture2D))) return tex;
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                return null;
            }
            if (textExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(data);
            return null;
        }
    }

    /// <summary>Reads a resource path given in JSON as the asset it names.</summary>
    class ResourcePathConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(TextAsset) || t == typeof(Texture2D) || t == typeof(Sprite);
        public override bool CanWrite => false;
        public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            => reader.TokenType == JsonToken.String ? Resources.Load((string)reader.Value, t) : null;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }

    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                        // Fields of engine-object types other than TextAsset, Texture2D and Sprite
                        // are left out of the JSON here, and those three are read as resource
                        // paths, a convention Unity's JsonUtility does not use.
                        if (typeof(Object).IsAssignableFrom(f.FieldType) && !new ResourcePathConverter().CanConvert(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                return list;
            }

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                JsonObjectContract contract = base.CreateObjectContract(type);
                if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null && !type.IsAbstract)
                {
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                    contract.OverrideCreator = null;
                    contract.CreatorParameters.Clear();
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                // Setting both flags lets readonly fields be written and read as well, whereas
                // Unity's serializer skips readonly fields.
                p.Readable = p.Writable = true;
                // Resource fields are never written by ToJson here, so their paths are lost when
                // an object is serialized and read back.
                if (new ResourcePathConverter().CanConvert(p.PropertyType)) p.ShouldSerialize = _ => false;
                return p;
            }
        }

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new ResourcePathConverter() },
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
    }
}

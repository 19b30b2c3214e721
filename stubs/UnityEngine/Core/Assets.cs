// Stand-in for the engine's ScriptableObject and TextAsset.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            // Unity calls Awake and OnEnable on the new instance; this stub calls neither.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        internal TextAsset(byte[] data) { text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        public string text { get; }
    }
}

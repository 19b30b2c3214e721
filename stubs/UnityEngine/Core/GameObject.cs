// Stand-in for the engine's GameObject: a named, activatable holder of components in a
// transform hierarchy. GetComponent on an object that lacks the type adds it, standing in for
// the prefab or view that would have held it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keptOnLoad;
        internal bool isAsset;
        internal int fillDepth;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this, new RectTransform());
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            Component c = components.FirstOrDefault(x => !x.destroyed && type.IsInstanceOfType(x));
            if (c != null || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return c;
            return AddComponent(type);
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = components.OfType<T>().FirstOrDefault(x => !(x as Object).destroyed);
            return component != null;
        }
        public T[] GetComponents<T>() => components.Where(x => !x.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T found = Engine.Descendants(this, includeInactive).SelectMany(g => g.components).Where(x => !x.destroyed).OfType<T>().FirstOrDefault();
            // When no descendant holds a T, this falls back to GetComponent, which can add a new
            // component, whereas Unity returns null.
            return found != null ? found : GetComponent<T>();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => Engine.Descendants(this, includeInactive).SelectMany(g => g.components).Where(x => !x.destroyed).OfType<T>().ToArray();
        /// <summary>
        /// includeInactive is ignored here, so components on inactive objects are found too; Unity
        /// skips them unless includeInactive is true.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.components.Where(x => !x.destroyed).OfType<T>().FirstOrDefault();
                if (found != null) return found;
            }
            return default;
        }
    }
}

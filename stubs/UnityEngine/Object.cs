// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour, ScriptableObject): a plain world of live objects, stepped by the host through Engine.
// Objects made as assets (bundle or game content) are not in the world: they neither run nor are found.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static readonly MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public string name;
        public HideFlags hideFlags;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original, null);
            (copy as GameObject).transform.position = position;
            (copy as GameObject).transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Copies a GameObject with its children and components, or any other Object. Plain data is
        /// copied deeply; references into the copied hierarchy point at the copies, other Objects are kept.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Unity names an instantiated copy after the original with "(Clone)" appended, but
            // this stub's copy keeps the original's name unchanged.
            var copies = new Dictionary<object, object>();
            var objects = original is GameObject g ? Hierarchy(g).SelectMany(o => o.components.Prepend<Object>(o)) : new Object[] { original };
            foreach (var o in objects)
                copies[o] = clone.Invoke(o, null);
            foreach (var o in copies.Values.ToList())
                CopyFields(o, copies);
            var copy = (T)copies[original];
            if (copy is GameObject root)
            {
                root.transform.SetParent(parent);
                if (parent == null || Engine.World.Contains(parent.gameObject))
                    foreach (var o in Hierarchy(root).ToList())
                        Engine.Add(o);
            }
            return copy;
        }

        static void CopyFields(object target, Dictionary<object, object> copies)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, Copy(f.GetValue(target), copies));
        }

        static object Copy(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value is Delegate || value is Type || value.GetType().IsValueType)
                return value;
            if (copies.TryGetValue(value, out var done))
                return done;
            if (value is Object)
                return value;
            var copy = clone.Invoke(value, null);
            copies[value] = copy;
            if (!(copy is Array array))
                CopyFields(copy, copies);
            else if (!array.GetType().GetElementType().IsValueType)
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Copy(array.GetValue(i), copies), i);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Unity's Destroy takes effect only after the current update, but here the object
            // leaves the world and reads false at once.
            if (obj is GameObject g)
            {
                foreach (var o in Hierarchy(g).ToList())
                {
                    Engine.World.Remove(o);
                    o.destroyed = true;
                    o.components.ForEach(c => c.destroyed = true);
                }
                g.transform.SetParent(null);
            }
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(GameObject target) => Engine.Kept.Add(target);

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.World.SelectMany(g => g.components).OfType<T>().ToArray();

        internal static IEnumerable<GameObject> Hierarchy(GameObject g) => g.transform.children.SelectMany(c => Hierarchy(c.gameObject)).Prepend(g);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            AddComponent<Transform>();
            if (!asset)
                Engine.World.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component; on a world object its Awake runs at once.</summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (Engine.World.Contains(this))
                Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Hierarchy(this).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>Positions are world positions: moving a transform leaves its children where they are.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Transform root => parent == null ? this : parent.root;

        /// <summary>
        /// Unity's SetParent keeps world position by default, as this stub does, but Unity then
        /// moves children along with later moves of the parent. This stub never does that.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
    }
}

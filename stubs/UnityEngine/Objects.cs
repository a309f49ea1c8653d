// Stand-in for the Unity engine: objects with the engine's null rule, GameObject, components, the
// transform hierarchy, and Instantiate, which clones a hierarchy with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine objects with the engine's null rule for destroyed objects. GameObjects hold their
    /// Transform first and then their other components, transforms form a parent–child tree, and
    /// Instantiate clones a whole hierarchy and remaps references into it.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }
        internal bool dead;
        internal virtual bool alive => !dead;

        // A destroyed object compares equal to null and tests false, as in the engine.
        static bool IsNull(Object o) => o is null || !o.alive;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            // Only GameObjects are queued here; destroying a component does nothing in this stub,
            // while Unity removes that component.
            if (obj is GameObject go) Host.pendingDestroy.Add(go);
        }

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).persistent = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

        /// <summary>
        /// Clones the whole hierarchy: new component instances, serialized fields copied, references
        /// into the hierarchy pointed at their clones. The clone is awake when this returns.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject original works: passing a component throws a null reference here,
            // while Unity clones its GameObject and returns the matching component. Clones also
            // keep the source name, where Unity adds "(Clone)" to the root.
            var root = Clone((original as GameObject).transform, map);
            foreach (var pair in map)
            {
                if (pair.Key is not Component) continue;
                for (var type = pair.Key.GetType(); type != null; type = type.BaseType)
                {
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                    }
                }
            }
            Host.Wake(root.gameObject);
            return (T)map[original];
        }

        static Transform Clone(Transform source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.gameObject.tag, layer = source.gameObject.layer };
            go.activeSelf = source.gameObject.activeSelf;
            map[source.gameObject] = go;
            map[source] = go.transform;
            foreach (var c in source.gameObject.components.Skip(1))
            {
                map[c] = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach((Component)map[c]);
            }
            foreach (var child in source.children)
                Clone(child, map).SetParent(go.transform);
            return go.transform;
        }

        /// <summary>
        /// Values that are not engine objects, arrays or lists are returned as they are. A nested
        /// serializable class instance is therefore shared between source and clone, where Unity
        /// gives the clone its own copy.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out var clone) ? clone : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Host.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Host.building == 0) Host.Wake(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) Host.behaviours.Add(b);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool alive => gameObject is not null && gameObject.alive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (c is T found) return found;
            return default;
        }

        /// <summary>
        /// Inactive children are included in this stub; Unity's parameterless
        /// GetComponentsInChildren leaves them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            void Collect(Transform t)
            {
                list.AddRange(t.gameObject.components.OfType<T>());
                foreach (var child in t.children) Collect(child);
            }
            Collect(transform);
            return list.ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Moves this transform under parent (null for the root), keeping its world position and rotation.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = p;
            rotation = r;
        }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent is null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parent is not null) point = parent.InverseTransformPoint(point);
            Vector3 d = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(d.x / localScale.x, d.y / localScale.y, d.z / localScale.z);
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }
}

/*
 * Stand-in for the Unity engine (not Unity itself): the object model the scripts use. Objects,
 * GameObjects with their components and Transform hierarchy, Instantiate and Destroy, and the
 * rule that a destroyed object compares equal to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";
        internal bool destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        /// <summary>
        /// The type name here is the short name, such as "Transform"; Unity prints the full name,
        /// as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return this == (other as Object); }
        public override int GetHashCode() { return base.GetHashCode(); }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary> The scripts instantiate GameObjects only. </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone((GameObject)original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject go = (GameObject)(Object)original;
            return Cloner.Clone(go, go.transform.position, go.transform.rotation) as T;
        }

        /// <summary> Takes effect at the end of the frame, as in Unity. </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.QueueDestroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Engine.FindObjects(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T))) found.Add((T)o);
            return found.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_ActiveSelf = true;
        /// <summary> Prefabs and Resources assets: kept outside the scene, sent no messages. </summary>
        internal bool isAsset;
        private Transform m_Transform;

        /// <summary>
        /// Any int is kept here; Unity allows only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is stored here; Unity throws when a tag is set that is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            components.Add(m_Transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        internal bool InScene { get { return !isAsset && !destroyed; } }

        internal Rigidbody GetRigidbodyInParents()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                if (rb != null) return rb;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (InScene && activeInHierarchy && !Engine.loading) Engine.Awaken(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            c.OnAttach();
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(list);
            return list.ToArray();
        }

        internal void CollectInChildren<T>(List<T> list)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components)
                if (!c.destroyed && c is T) list.Add((T)(object)c);
            foreach (Transform child in transform.children)
                child.gameObject.CollectInChildren(list);
        }

        /// <summary> Searches this object first, then its parents. </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (InScene && !Engine.loading && was != activeInHierarchy)
                Engine.ActivationChanged(this, activeInHierarchy);
        }

        /// <summary>
        /// The name is compared whole, so a name containing '/' must match exactly here; Unity
        /// reads '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary> Calls every method of that name on this object's behaviours. </summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = Messages.Find(c.GetType(), methodName);
                if (m == null || !(c is MonoBehaviour)) continue;
                received = true;
                Messages.Invoke(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        internal virtual void OnAttach() { }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour && gameObject != null && gameObject.InScene && gameObject.activeInHierarchy && !Engine.loading)
                    Engine.EnabledChanged((MonoBehaviour)this, value);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            coroutines.RemoveAll(x => x.done);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }
    }

    public class Transform : Component
    {
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary> Setting the parent keeps the world position and rotation, as in Unity. </summary>
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (gameObject.InScene && !Engine.loading && wasActive != gameObject.activeInHierarchy)
                Engine.ActivationChanged(gameObject, gameObject.activeInHierarchy);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Only direct children are searched, by exact name; Unity's Transform.Find and FindChild
        /// also take a '/'-separated path down the hierarchy.
        /// </summary>
        public Transform FindChild(string childName)
        {
            foreach (Transform child in children)
                if (child.name == childName) return child;
            return null;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void LookAt(Transform target)
        {
            Vector3 dir = target.position - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
        }
    }

    /// <summary>
    /// The body is empty in this stub, so it acts as a plain Transform; Unity's RectTransform adds
    /// anchors, pivot, rect and sizeDelta.
    /// </summary>
    public class RectTransform : Transform { }

    /// <summary>
    /// Instantiate: copies a GameObject with its children and components. Built-in components copy
    /// all their state; scripts copy their serialized fields (public or [SerializeField]) as Unity
    /// does, and references into the copied hierarchy point at the copy.
    /// </summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            GameObject clone = CopyTree(original, null, map);
            Engine.loading = wasLoading;
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) ((Component)pair.Value).OnAttach();
            if (!Engine.loading && clone.activeInHierarchy) Engine.AwakenTree(clone);
            return clone;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.layer = original.layer;
            copy.tag = original.tag;
            copy.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = copy;
            map[original.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                bool builtIn = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(MonoBehaviour)) continue;
                    if (!builtIn && (!Serialized(f) || !Serializable(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, builtIn));
                }
            }
        }

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == typeof(Object).Assembly) || (t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool builtIn)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, builtIn), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, builtIn));
                return list;
            }
            if (t.IsValueType || t.IsSerializable)
            {
                if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return value;
                object copy = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, builtIn));
                return copy;
            }
            return value;
        }
    }
}

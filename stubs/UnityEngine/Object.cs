// Stand-in for the game engine's scripting API (UnityEngine 4.x): objects, components, transforms and
// the messages scripts receive. Only what the game calls is here. Children follow their parent's
// position; rotations are kept as Euler angles and scale is not passed down. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return (a ? (object)a : null) == (b ? (object)b : null); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Copies a GameObject tree; fields that point inside the tree point into the copy.</summary>
        public static Object Instantiate(Object original)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here: passing a Component fails the cast, unlike
            // Unity, which copies that component's GameObject and returns the copied component.
            // The copy also keeps the source's name, where Unity adds "(Clone)".
            GameObject copy = Clone((GameObject)original, null, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                for (Type t = pair.Key.GetType(); pair.Key is Component && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        // Only public fields that are not readonly are carried over, so private
                        // fields that Unity would serialize keep their default values in the copy.
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), copies));
                    }
                }
            }
            EngineLoop.Wake(copy);
            return copy;
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject go = new GameObject(source.name);
            go.activeSelf = source.activeSelf;
            go.transform.Attach(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            go.transform.localScale = source.transform.localScale;
            copies[source] = go;
            copies[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform)) copies[c] = go.Add(c.GetType());
            }
            foreach (Transform child in source.transform.children) Clone(child.gameObject, go.transform, copies);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            Object o = value as Object;
            Object copy;
            if (!ReferenceEquals(o, null) && copies.TryGetValue(o, out copy)) return copy;
            Object[] array = value as Object[];
            if (array == null) return value;
            Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array[i], copies), i);
            return result;
        }

        public static void Destroy(Object obj)
        {
            // Destroys at once, unlike Unity, which waits until the end of the current frame.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Component component = obj as Component;
            if (component is Transform) obj = component.gameObject;
            else if (!ReferenceEquals(component, null))
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            GameObject go = (GameObject)obj;
            go.transform.Attach(null);
            // No OnDisable or OnDestroy message reaches the destroyed scripts, unlike Unity, which
            // sends both.
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
            {
                c.destroyed = c.gameObject.destroyed = true;
                GameObject.all.Remove(c.gameObject);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool persistent;
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
            all.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (ReferenceEquals(transform.parent, null) || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            // Deactivating sends no OnDisable, unlike Unity; it only clears onEnableSent, so the
            // next activation sends OnEnable again.
            if (value) EngineLoop.Wake(this);
            else foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true)) b.onEnableSent = false;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Add(typeof(T));
        }

        internal Component Add(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.name = name;
            c.gameObject = this;
            c.transform = transform ?? (Transform)c;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components) if (c is T) return (T)c;
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> found = new List<T>();
            transform.Collect(found, includeInactive);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform;

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName)
        {
            // A name that no script on the object has is ignored silently, whereas Unity by
            // default logs an error for a message that has no receiver.
            foreach (Component c in gameObject.components.ToArray())
            {
                if (c is MonoBehaviour) ((MonoBehaviour)c).Send(methodName);
            }
        }

        public void SendMessageUpwards(string methodName)
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent) t.SendMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal bool awakeSent, startSent, onEnableSent;

        /// <summary>Calls the named message method, at any access level, if this script has one.</summary>
        internal void Send(string methodName)
        {
            string key = GetType().FullName + "." + methodName;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method != null) method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new EngineLoop.Invocation { time = Time.time + time, target = this, methodName = methodName });
        }

        public void CancelInvoke()
        {
            EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.target, this));
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position;
                Attach(value);
                position = p;
            }
        }

        internal void Attach(Transform newParent)
        {
            if (!ReferenceEquals(_parent, null)) _parent.children.Remove(this);
            _parent = newParent;
            if (!ReferenceEquals(newParent, null)) newParent.children.Add(this);
        }

        internal void Collect<T>(List<T> found, bool includeInactive) where T : Component
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            foreach (Component c in gameObject.components) if (c is T) found.Add((T)c);
            foreach (Transform child in children.ToArray()) child.Collect(found, includeInactive);
        }

        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? localPosition : _parent.position + localPosition; }
            set { localPosition = ReferenceEquals(_parent, null) ? value : value - _parent.position; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(ReferenceEquals(_parent, null) ? localEulerAngles : _parent.rotation.eulerAngles + localEulerAngles); }
            set { localEulerAngles = ReferenceEquals(_parent, null) ? value.eulerAngles : value.eulerAngles - _parent.rotation.eulerAngles; }
        }

        public Vector3 forward
        {
            get
            {
                Vector3 e = rotation.eulerAngles * Mathf.Deg2Rad;
                return new Vector3(Mathf.Sin(e.y) * Mathf.Cos(e.x), -Mathf.Sin(e.x), Mathf.Cos(e.y) * Mathf.Cos(e.x));
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (ReferenceEquals(t, null)) return null;
            }
            return t;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}

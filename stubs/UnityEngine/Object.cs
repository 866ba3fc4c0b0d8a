// Stand-in for the Unity engine, made for this project: objects, components and the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name = string.Empty;
        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        /// <summary>
        /// rotation is ignored here, whereas Unity also gives the copy that rotation.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            if (copy is GameObject go) go.transform.position = position;
            return copy;
        }
        public static Object Instantiate(Object original)
        {
            // Only a GameObject, or a component's GameObject, is copied here. Unity can also
            // instantiate other objects, such as materials.
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = Engine.Clone(source, null, map);
            foreach (object clone in map.Values) Engine.Remap(clone, map);
            copy.name = source.name + "(Clone)";
            Engine.Instantiated(copy);
            return original is Component ? (Object)map[original] : copy;
        }

        public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }
        /// <summary>
        /// Here, a child marks its whole root as kept. Unity's DontDestroyOnLoad works only on root
        /// GameObjects or their components.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Engine.AllComponents(false)) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (Component c in Engine.AllComponents(false)) if (type.IsInstanceOfType(c)) found.Add(c);
            return found.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Component c in Engine.AllComponents(false)) if (c is T t) found.Add(t);
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, keep;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; internal set; }
        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every new object here gets a RectTransform, while an ordinary GameObject in Unity
            // gets a plain Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.roots.Add(this);
        }

        /// <summary>
        /// Switching off only clears the flag here, whereas Unity also runs OnDisable on the
        /// object's enabled scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (value && activeInHierarchy) Engine.Activated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(need.type) == null) AddComponent(need.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serialize(c);
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        // Как сериализатор Unity: сохраняемые списки, массивы и строки скриптов не бывают null
        private static void Serialize(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.GetValue(c) != null) continue;
                    if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
                    else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy || transform.root.gameObject.asset) Collect(transform, found);
            return found.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }
        private static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components) if (!c.destroyed && c is T tc) found.Add(tc);
            foreach (Transform child in t.children.ToArray()) Collect(child, found);
        }

        // Поиск по имени или по пути a/b/c среди активных объектов
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.AllObjects(false))
            {
                if (go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == path[i];
                }
                if (ok) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        internal virtual Component CloneTo(GameObject target)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = target;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = this };
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Engine.coroutines.ToArray()) if (co.routine == routine) Engine.Finish(co);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.Finish(routine); }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.coroutines.ToArray()) if (co.owner == this) Engine.Finish(co);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>
        /// localPosition is kept here, so the world position moves with the new parent. Unity's
        /// SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (_parent != null) _parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            _parent = newParent;
            if (_parent != null) _parent.children.Add(this);
            else if (!gameObject.asset) Engine.roots.Add(gameObject);
            if (gameObject.activeInHierarchy) Engine.Activated(gameObject);
        }

        internal void SetParentQuiet(Transform newParent)
        {
            _parent = newParent;
            _parent.children.Add(this);
        }

        /// <summary>
        /// Position and scale combine without rotation, as this Transform has none. In Unity, the
        /// parent's rotation also turns the child's offset.
        /// </summary>
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 s = _parent.lossyScale, d = value - _parent.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }
        internal Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        /// <summary>
        /// This matrix holds translation and scale only, whereas Unity's matrix also carries
        /// rotation.
        /// </summary>
        public Matrix4x4 localToWorldMatrix
        {
            get { return Matrix4x4.TranslateScale(position, lossyScale); }
        }

        internal override Component CloneTo(GameObject target)
        {
            var t = (Transform)base.CloneTo(target);
            t.children = new List<Transform>();
            t._parent = null;
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = Vector2.zero;
        public Vector2 anchorMax { get; set; } = Vector2.one;
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return offsetMax - offsetMin; }
            set
            {
                Vector2 pos = anchoredPosition;
                offsetMin = new Vector2(pos.x - value.x * pivot.x, pos.y - value.y * pivot.y);
                offsetMax = new Vector2(pos.x + value.x * (1 - pivot.x), pos.y + value.y * (1 - pivot.y));
            }
        }
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 size = sizeDelta;
                return new Vector2(offsetMin.x + size.x * pivot.x, offsetMin.y + size.y * pivot.y);
            }
            set
            {
                Vector2 shift = value - anchoredPosition;
                offsetMin += shift;
                offsetMax += shift;
            }
        }
        // Прямоугольник от якорей, отступов и прямоугольника родителя; корень - экран
        public Rect rect
        {
            get
            {
                var parentRect = parent is RectTransform p ? p.rect : new Rect(0, 0, Screen.width, Screen.height);
                Vector2 size = sizeDelta;
                float w = parentRect.width * (anchorMax.x - anchorMin.x) + size.x;
                float h = parentRect.height * (anchorMax.y - anchorMin.y) + size.y;
                return new Rect(-w * pivot.x, -h * pivot.y, w, h);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}

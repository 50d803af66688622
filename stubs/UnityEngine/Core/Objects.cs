// Stand-in for the Unity engine: objects, game objects, components, behaviours, transforms.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays);

        public static void Destroy(Object obj)
        {
            if (obj) Engine.pendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.sceneHandle = Engine.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                if (go.transform is T tr) result.Add(tr);
                foreach (Component c in go.components) if (c is T t && !c.destroyed) result.Add(t);
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isActive = true;
        internal bool isAsset, dying;
        internal int sceneHandle;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            sceneHandle = Engine.NewObjectScene;
            AttachComponent(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => isActive;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || dying || !isActive) return false;
                Transform p = transform.parent;
                return (object)p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (isActive == value) return;
            isActive = value;
            Engine.Sync(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Exists(k => r.m_Type0.IsInstanceOfType(k))) AddComponent(r.m_Type0);
            }
            Component c = AttachComponent((Component)Activator.CreateInstance(type, true));
            Engine.CreateSerialized(c, 0);
            Engine.Sync(this);
            return c;
        }

        internal Component AttachComponent(Component c)
        {
            c.go = this;
            if (c is Transform t) transform = t;
            else components.Add(c);
            if (c is MonoBehaviour) Engine.behaviours.Add(c);
            return c;
        }

        internal IEnumerable<Component> AllComponents()
        {
            yield return transform;
            foreach (Component c in components) yield return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in AllComponents()) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.isActive) return;
            foreach (Component c in go.AllComponents()) if (c is T t && !c.destroyed) result.Add(t);
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, result);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, onEnableCalled, started;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (go != null) Engine.Sync(go);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = string.Empty;
            return so;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => (object)parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.go.name == part);
                if ((object)t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            int scene = root.go.sceneHandle;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            if ((object)p != null) p.children.Add(this);
            else go.sceneHandle = scene;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Sync(go);
        }

        internal void ReplaceWith(Transform t)
        {
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            t.parentTransform = parentTransform;
            t.children = children;
            if ((object)parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = t;
            foreach (Transform c in children) c.parentTransform = t;
            go.AttachComponent(t);
            destroyed = true;
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => (object)parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => (object)parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            set => m_LocalRotation = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => (object)parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale);

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return (object)parentTransform == null ? r : parentTransform.TransformPoint(r);
        }

        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 p = (object)parentTransform == null ? w : parentTransform.InverseTransformPoint(w);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        public void Rotate(Vector3 axis, float angle) => m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// This stub has no anchors or pivot, so anchoredPosition is just the x and y of
        /// localPosition; in Unity it is measured from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        /// <summary>
        /// The pivot is fixed at the centre here, so the corner is anchoredPosition + sizeDelta *
        /// 0.5, where Unity uses sizeDelta * (1 - pivot). Example: with anchoredPosition (0,0) and
        /// sizeDelta (100,100), offsetMax is (50,50). Setting it to (60,50) gives d (10,0),
        /// sizeDelta (110,100) and anchoredPosition (5,0). The lower-left corner stays at
        /// (-50,-50).
        /// </summary>
        public Vector2 offsetMax
        {
            get => anchoredPosition + m_SizeDelta * 0.5f;
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta += d;
                anchoredPosition += d * 0.5f;
            }
        }
    }
}

// Unity engine stand-in: GameObject and Transform, with activation and the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_dontDestroyOnLoad;
        private string m_tag = "Untagged";

        /// <summary>
        /// Any value is accepted, where Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            m_isAsset = isAsset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!isAsset)
                EngineRuntime.RegisterObject(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Any string is stored, where Unity throws for a tag not defined in the project.
        /// </summary>
        public string tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf)
                    return false;
                Transform parent = m_transform.m_parent;
                return parent == null || parent.m_gameObject.activeInHierarchy;
            }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        /// <summary>
        /// This is a plain string comparison, where Unity logs an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return m_tag == tag;
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            EngineRuntime.OnActivationChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            Type type = EngineRuntime.FindComponentType(className);
            if (type == null)
            {
                Debug.LogError("Can't add component because class '" + className + "' doesn't exist!");
                return null;
            }
            return AddComponent(type);
        }

        public Component AddComponent(Type componentType)
        {
            return EngineRuntime.AddComponent(this, componentType, null);
        }

        public T GetComponent<T>() where T : Component
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c.GetType().Name == type)
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> result = new List<T>();
            foreach (Component c in m_components)
            {
                T t = c as T;
                if (t != null && !c.m_destroyed)
                    result.Add(t);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result) where T : Component
        {
            if (!includeInactive && !go.activeInHierarchy && !go.m_isAsset)
                return;
            foreach (Component c in go.m_components)
            {
                T t = c as T;
                if (t != null && !c.m_destroyed)
                    result.Add(t);
            }
            foreach (Transform child in go.m_transform.m_children)
                CollectInChildren(child.m_gameObject, includeInactive, result);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && EngineRuntime.HasMessage(mb.GetType(), methodName))
                {
                    EngineRuntime.SendMessageTo(mb, methodName, value);
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            return EngineRuntime.FindGameObject(name);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Scales are multiplied axis by axis and rotation is ignored, so under a rotated parent
        /// this can differ from Unity's value, which comes from the world matrix; SetParent carries
        /// the same difference.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (m_parent == null)
                    return m_localScale;
                return Vector3.Scale(m_parent.lossyScale, m_localScale);
            }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        // Keeps the world position, rotation and scale, as the engine does when a parent is set.
        public void SetParent(Transform newParent)
        {
            if (m_parent == newParent)
                return;
            for (Transform t = newParent; t != null; t = t.m_parent)
            {
                if (t == this)
                    return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = m_gameObject.activeInHierarchy;
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            m_parent = newParent;
            if (newParent != null)
                newParent.m_children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            if (newParent != null)
            {
                Vector3 parentScale = newParent.lossyScale;
                m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            else
            {
                m_localScale = worldScale;
            }
            EngineRuntime.OnActivationChanged(m_gameObject, wasActive);
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.m_gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_parent != null)
                point = m_parent.InverseTransformPoint(point);
            Vector3 v = Quaternion.Inverse(m_localRotation) * (point - m_localPosition);
            return new Vector3(Divide(v.x, m_localScale.x), Divide(v.y, m_localScale.y), Divide(v.z, m_localScale.z));
        }

        public void Rotate(Vector3 eulerAngles)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            Transform t = (Transform)source;
            m_localPosition = t.m_localPosition;
            m_localRotation = t.m_localRotation;
            m_localScale = t.m_localScale;
        }
    }
}

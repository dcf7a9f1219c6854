// Unity engine stand-in: the object model (Object, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextInstanceId = 1;
        internal readonly int m_instanceId;
        internal bool m_destroyed;
        private string m_name = string.Empty;

        public Object()
        {
            m_instanceId = s_nextInstanceId++;
        }

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
                EngineRuntime.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                EngineRuntime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go != null)
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return EngineRuntime.Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineRuntime.Clone(original, position, rotation);
        }

        // Copies an asset that is not a GameObject (materials, textures); GameObjects are copied by
        // the runtime with their components and children.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            typeof(Object).GetField("m_instanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, s_nextInstanceId++);
            copy.m_destroyed = false;
            copy.name = name + "(Clone)";
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public Renderer renderer
        {
            get { return m_gameObject.renderer; }
        }

        public Animation animation
        {
            get { return m_gameObject.animation; }
        }

        public AudioSource audio
        {
            get { return m_gameObject.audio; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        public T GetComponent<T>() where T : Component
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(string type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return m_gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return m_gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        // Copies the engine component's own state from a prefab's component, every field its class
        // declares; scripts are copied field by field by the runtime.
        internal virtual void CopyFrom(Component source, Func<object, object> remap)
        {
            EngineRuntime.CopyEngineFields(source, this, remap);
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                if (m_gameObject != null && m_awoken && m_gameObject.activeInHierarchy && !m_destroyed)
                {
                    EngineRuntime.SendMessageTo(this, value ? "OnEnable" : "OnDisable", null);
                    if (value)
                        OnEngineEnable();
                }
            }
        }

        internal void SetEnabledSilently(bool value)
        {
            m_enabled = value;
        }

        // What an engine component does itself when it is enabled (play on awake and the like).
        internal virtual void OnEngineEnable()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineRuntime.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineRuntime.InvokeMessage(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineRuntime.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            EngineRuntime.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            EngineRuntime.StopCoroutines(this, null);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineRuntime.AddInvoke(this, methodName, time, repeatRate);
        }

    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;
        internal int m_lastStepFrame;
        internal long m_lastFixedStep;
        internal float m_resumeTime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}

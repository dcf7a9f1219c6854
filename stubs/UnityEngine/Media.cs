// Unity engine stand-in: audio, animation and particles. No sound is made and nothing moves on a
// screen; clips keep their length so that scripts waiting on them see time pass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        public bool isReadyToPlay
        {
            get { return true; }
        }
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour, ITicking
    {
        /// <summary>Names of the clips every AudioSource was asked to play, in order.</summary>
        public static readonly List<string> PlayedClips = new List<string>();

        private float m_playTime = -1f;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;

        public bool isPlaying
        {
            get { return m_playTime >= 0f; }
        }

        public void Play()
        {
            if (clip == null)
                return;
            m_playTime = 0f;
            PlayedClips.Add(clip.name);
        }

        public void Stop()
        {
            m_playTime = -1f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
                PlayedClips.Add(clip.name);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            PlayOneShot(clip);
        }

        internal override void OnEngineEnable()
        {
            if (playOnAwake && clip != null && !isPlaying)
                Play();
        }

        void ITicking.Tick(float deltaTime)
        {
            if (m_playTime < 0f || clip == null)
                return;
            m_playTime += deltaTime * Math.Abs(pitch);
            if (m_playTime >= clip.length && !loop)
                m_playTime = -1f;
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    // A call an animation clip makes at its time to the scripts on the animated object, as the
    // engine sends it: with the parameter the called method takes.
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

        public float length;
        public WrapMode wrapMode = WrapMode.Once;

        public AnimationEvent[] events
        {
            get { return m_events.ToArray(); }
            set
            {
                m_events.Clear();
                m_events.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_events.Add(evt);
        }

        // Keys of the animated object's local position, played linearly between them.
        internal readonly List<KeyValuePair<float, Vector3>> m_positionKeys = new List<KeyValuePair<float, Vector3>>();

        internal void SamplePosition(Transform target, float time)
        {
            if (m_positionKeys.Count == 0)
                return;
            int i = m_positionKeys.FindIndex(k => k.Key > time);
            if (i <= 0)
                target.localPosition = m_positionKeys[i < 0 ? m_positionKeys.Count - 1 : 0].Value;
            else
            {
                KeyValuePair<float, Vector3> a = m_positionKeys[i - 1], b = m_positionKeys[i];
                target.localPosition = Vector3.Lerp(a.Value, b.Value, (time - a.Key) / (b.Key - a.Key));
            }
        }

        // Sends the events whose time lies in [from, to) of this clip's play time; a looping clip
        // repeats them each length.
        internal void SendEvents(GameObject target, float from, float to)
        {
            foreach (AnimationEvent e in m_events.ToArray())
            {
                float t = e.time;
                if (wrapMode == WrapMode.Loop && length > 0f)
                    t += (float)Math.Floor((from - e.time) / length + 1e-6) * length;
                for (; t < to; t = wrapMode == WrapMode.Loop && length > 0f ? t + length : float.MaxValue)
                {
                    if (t >= from)
                        SendEvent(target, e);
                }
            }
        }

        private static void SendEvent(GameObject target, AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                for (Type type = mb.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    System.Reflection.MethodInfo m = type.GetMethod(e.functionName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                    if (m == null)
                        continue;
                    System.Reflection.ParameterInfo[] ps = m.GetParameters();
                    object arg = null;
                    if (ps.Length == 1)
                    {
                        Type p = ps[0].ParameterType;
                        arg = p == typeof(int) ? e.intParameter : p == typeof(float) ? e.floatParameter : p == typeof(string) ? e.stringParameter : p == typeof(AnimationEvent) ? (object)e : e.objectReferenceParameter;
                    }
                    received = true;
                    EngineRuntime.SendMessageTo(mb, e.functionName, arg);
                    break;
                }
            }
            if (!received)
                Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
        }
    }

    public class AnimationState
    {
        internal AnimationClip m_clip;
        internal bool m_playing;

        public float time;
        public float speed = 1f;

        public string name
        {
            get { return m_clip.name; }
        }

        public float length
        {
            get { return m_clip.length; }
        }

        public AnimationClip clip
        {
            get { return m_clip; }
        }
    }

    public class Animation : Behaviour, ITicking
    {
        private List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip;
        public bool playAutomatically = true;

        public AnimationState this[string name]
        {
            get { return m_states.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return m_states.Exists(s => s.m_playing); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
                return;
            AnimationClip named = clip;
            if (clip.name != newName)
            {
                named = new AnimationClip();
                named.name = newName;
                named.length = clip.length;
                named.wrapMode = clip.wrapMode;
                named.events = clip.events;
                named.m_positionKeys.AddRange(clip.m_positionKeys);
            }
            m_states.RemoveAll(s => s.name == newName);
            AnimationState state = new AnimationState();
            state.m_clip = named;
            m_states.Add(state);
        }

        public bool Play()
        {
            if (clip == null)
                return false;
            if (this[clip.name] == null)
                AddClip(clip, clip.name);
            return Play(clip.name);
        }

        // Plays one clip from its start (or its end when its speed is negative) and stops the others.
        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null)
            {
                Debug.Log("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in m_states)
                s.m_playing = false;
            state.time = state.speed < 0f ? state.length : 0f;
            state.m_playing = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_states)
            {
                s.m_playing = false;
                s.time = 0f;
            }
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!enabled)
                return;
            foreach (AnimationState s in m_states.ToArray())
            {
                if (!s.m_playing)
                    continue;
                float from = s.time;
                s.time += deltaTime * s.speed;
                if (s.speed >= 0f)
                    s.m_clip.SendEvents(gameObject, from, s.time);
                if (!s.m_playing)
                    continue;
                s.m_clip.SamplePosition(transform, Mathf.Clamp(s.time, 0f, s.length));
                if (s.m_clip.wrapMode == WrapMode.Loop)
                    continue;
                if ((s.speed >= 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f))
                {
                    s.m_playing = false;
                    s.time = 0f;
                }
            }
        }

        internal override void OnEngineEnable()
        {
            if (playAutomatically && clip != null && !isPlaying)
                Play();
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            Animation a = (Animation)source;
            clip = a.clip;
            playAutomatically = a.playAutomatically;
            m_states = new List<AnimationState>();
            foreach (AnimationState s in a.m_states)
                AddClip(s.m_clip, s.m_clip.name);
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float lifetime;
            public float startLifetime;
            public float size;
            public Color32 color;
        }

        private Particle[] m_particles = new Particle[0];
        private bool m_playing;

        public float emissionRate = 10f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public float startSpeed = 5f;
        public float startLifetime = 5f;
        public bool playOnAwake = true;

        public int particleCount
        {
            get { return m_particles.Length; }
        }

        public bool isPlaying
        {
            get { return m_playing; }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_particles.Length);
            Array.Copy(m_particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_particles = new Particle[size];
            Array.Copy(particles, m_particles, size);
        }

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void Pause()
        {
            m_playing = false;
        }

        public void Clear()
        {
            m_particles = new Particle[0];
        }
    }
}

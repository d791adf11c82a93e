// Stand-in for the Unity engine: legacy Animation with AnimationClip curves sampled onto named properties, AudioSource
// (timed playback, no sound) and the Android bridge (does nothing).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    /// <summary>Keys evaluated with Hermite interpolation through their tangents (an infinite tangent holds the value).</summary>
    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys.Clear();
                foreach (Keyframe k in value)
                {
                    AddKey(k);
                }
            }
        }

        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];

        public int AddKey(Keyframe key)
        {
            int i = m_Keys.FindIndex(k => k.time >= key.time);
            if (i >= 0 && m_Keys[i].time == key.time)
            {
                return -1;
            }
            i = i < 0 ? m_Keys.Count : i;
            m_Keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time < b.time)
                {
                    if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
                    {
                        return a.value;
                    }
                    float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                        + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
                }
            }
            return m_Keys[m_Keys.Count - 1].value;
        }
    }

    /// <summary>Curves bound to (relative path, component type, property); length is the last key time.</summary>
    public sealed class AnimationClip : Object
    {
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> m_Curves = new List<(string, Type, string, AnimationCurve)>();

        public float frameRate { get; set; } = 60f;

        public float length
        {
            get
            {
                float max = 0f;
                foreach (var c in m_Curves)
                {
                    if (c.curve.length > 0)
                    {
                        max = Mathf.Max(max, c.curve[c.curve.length - 1].time);
                    }
                }
                return max;
            }
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
            if (curve != null)
            {
                m_Curves.Add((relativePath, type, propertyName, curve));
            }
        }

        public void ClearCurves()
        {
            m_Curves.Clear();
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it adjusts the rotation curves' keys so each
        /// quaternion stays on the same side as the one before it, making interpolation take the
        /// shorter path.
        /// </summary>
        public void EnsureQuaternionContinuity() { }

        /// <summary>Writes every curve's value at time onto the bound properties below go.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
            var rotated = new HashSet<Transform>();
            foreach (var c in m_Curves)
            {
                Transform t = c.path == "" ? go.transform : go.transform.Find(c.path);
                Component target = t == null ? null : c.type == typeof(Transform) || c.type == typeof(RectTransform) ? t : t.GetComponent(c.type);
                if (target != null && Apply(target, c.property, c.curve.Evaluate(time)) && c.property.StartsWith("localRotation"))
                {
                    rotated.Add(t);
                }
            }
            foreach (Transform t in rotated)
            {
                Quaternion q = t.m_LocalRotation;
                float m = Mathf.Sqrt(Quaternion.Dot(q, q));
                t.m_LocalRotation = m > 0f ? new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m) : Quaternion.identity;
            }
        }

        /// <summary>Sets "member" or "member.part" (m_AnchoredPosition.x, localRotation.w, m_Color.a, a float field...).</summary>
        static bool Apply(Component target, string property, float value)
        {
            int dot = property.IndexOf('.');
            string member = dot < 0 ? property : property.Substring(0, dot);
            MemberInfo info = FindMember(target.GetType(), member);
            if (info == null && member.StartsWith("m_") && member.Length > 2)
            {
                info = FindMember(target.GetType(), char.ToLowerInvariant(member[2]) + member.Substring(3));
            }
            if (info == null)
            {
                return false;
            }
            object v = value;
            if (dot >= 0)
            {
                v = info is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)info).GetValue(target);
                FieldInfo part = v.GetType().GetField(property.Substring(dot + 1));
                if (part == null)
                {
                    return false;
                }
                part.SetValue(v, value);
            }
            else if (info is FieldInfo field && field.FieldType != typeof(float))
            {
                v = Convert.ChangeType(value, field.FieldType);
            }
            if (info is PropertyInfo prop)
            {
                prop.SetValue(target, v);
            }
            else
            {
                ((FieldInfo)info).SetValue(target, v);
            }
            return true;
        }

        static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    return p;
                }
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }
    }

    /// <summary>Legacy animation player: samples the playing clip each frame; stops after the clip's length.</summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        AnimationClip playing;
        float stateTime;
        bool justStarted;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool isPlaying => playing != null;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            m_Clips.RemoveAll(c => c == null || c.name == newName);
            m_Clips.Add(clip);
        }

        public AnimationClip GetClip(string name)
        {
            if (m_Clip != null && m_Clip.name == name)
            {
                return m_Clip;
            }
            return m_Clips.Find(c => c != null && c.name == name);
        }

        public bool Play()
        {
            return Start(m_Clip);
        }

        public bool Play(string animation)
        {
            AnimationClip c = GetClip(animation);
            if (c == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
            }
            return Start(c);
        }

        bool Start(AnimationClip c)
        {
            if (c == null || !gameObject.activeInHierarchy)
            {
                return false;
            }
            playing = c;
            stateTime = 0f;
            justStarted = true;
            return true;
        }

        public void Stop()
        {
            playing = null;
        }

        internal override void EngineUpdate()
        {
            if (playing == null)
            {
                return;
            }
            if (!justStarted)
            {
                stateTime += Time.deltaTime;
            }
            justStarted = false;
            AnimationClip c = playing;
            c.SampleAnimation(gameObject, Mathf.Min(stateTime, c.length));
            // Every clip stops after its length here, since this stub has no wrap modes; in Unity
            // a clip set to loop keeps playing.
            if (stateTime >= c.length && playing == c)
            {
                playing = null;
            }
        }
    }

    /// <summary>Plays nothing audible; isPlaying holds for the clip's length.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        bool playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float time { get; set; }
        public bool isPlaying => playing;

        public void Play()
        {
            time = 0f;
            playing = m_Clip != null && gameObject.activeInHierarchy && enabled;
        }

        internal override void EngineUpdate()
        {
            if (!playing)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= m_Clip.length)
            {
                time = 0f;
                playing = false;
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            playing = false;
        }
    }

    /// <summary>The Java bridge of an Android player; here no Java runs, so calls do nothing and give default values (objects are blank).</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Dispose() { }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => Blank<T>();

        public T Get<T>(string fieldName) => Blank<T>();

        public T GetStatic<T>(string fieldName) => Blank<T>();

        static T Blank<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

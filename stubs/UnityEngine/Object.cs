// Stand-in for the Unity engine: Object (fake null, Destroy, Instantiate), Debug, attributes and small shared types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of engine objects: Unity's fake null once destroyed, Destroy at the end of the frame, Instantiate.</summary>
    public class Object
    {
        static int nextId;
        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        readonly int m_Id = ++nextId;
        [SerializeField] string m_Name = "";

        public string name
        {
            get
            {
                Check();
                return this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            }
            set
            {
                Check();
                if (this is Component c && c.m_GameObject != null)
                {
                    c.m_GameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        void Check()
        {
            if (m_Destroyed)
            {
                throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return m_Id;
        }

        public override string ToString()
        {
            // For a Component this prints the component's own m_Name, while Unity's ToString on a
            // component shows its GameObject's name, as the name property here does.
            return m_Destroyed ? "null" : m_Name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.m_DestroyPending)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            obj.m_DestroyPending = true;
            Host.ScheduleDestroy(obj, t);
        }

        /// <summary>Scenes are only ever added here, never unloaded, so every object already survives scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, true);
        }

        /// <summary>Clones a GameObject hierarchy (or a component's) copying serialized fields and remapping inner references; other objects are copied.</summary>
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original is Component oc ? oc.gameObject : original as GameObject;
            if (sourceGo == null)
            {
                Object copy = original is Material mat ? new Material(mat) : (Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.CopyFields(original, copy, null);
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneStructure(sourceGo, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Serialization.CopyFields(pair.Key, pair.Value, map);
            }
            clone.m_Name = sourceGo.m_Name + "(Clone)";
            clone.transform.SetParentInternal(null, false, false);
            if (parent != null)
            {
                Transform src = sourceGo.transform;
                clone.transform.SetParentInternal(parent, false, false);
                if (worldPositionStays)
                {
                    clone.transform.position = src.position;
                    clone.transform.rotation = src.rotation;
                }
            }
            else
            {
                clone.transform.localPosition = sourceGo.transform.position;
                clone.transform.localRotation = sourceGo.transform.rotation;
            }
            foreach (Object o in map.Values)
            {
                if (o is MonoBehaviour mb)
                {
                    Serialization.FillSerializedDefaults(mb);
                }
            }
            clone.transform.RecordRectSizes();
            if (clone.activeInHierarchy)
            {
                clone.Activate();
            }
            return map[original];
        }

        static GameObject CloneStructure(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.m_Name, src.transform is RectTransform, false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.AttachComponent((Component)Activator.CreateInstance(c.GetType(), true), false);
                }
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CloneStructure(child.gameObject, map);
                cc.transform.SetParentInternal(go.transform, false, false);
            }
            return go;
        }
    }

    /// <summary>Copies Unity-serialized fields (public or [SerializeField]) and fills the defaults Unity's deserializer would give.</summary>
    internal static class Serialization
    {
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> Fields(Type type)
        {
            if (!cache.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                cache[type] = list;
            }
            return list;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return t.IsValueType || (t.IsSerializable && (t.Namespace == null || !t.Namespace.StartsWith("System"))
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                return map != null && map.TryGetValue(o, out Object m) ? m : o;
            }
            // Reference values nested past depth 7 come back as null in this stub. Unity's
            // serializer instead allows nesting down to a depth of 10.
            if (depth > 7)
            {
                return null;
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (v is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list)
                {
                    copy.Add(CopyValue(e, map, depth + 1));
                }
                return copy;
            }
            object c = Activator.CreateInstance(v.GetType(), true);
            foreach (FieldInfo f in Fields(v.GetType()))
            {
                f.SetValue(c, CopyValue(f.GetValue(v), map, depth + 1));
            }
            return c;
        }

        /// <summary>Gives null serialized strings, arrays, lists and [Serializable] class fields a value, as Unity's deserializer does.</summary>
        internal static void FillSerializedDefaults(object obj, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
                {
                    continue;
                }
                object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true);
                if (v != null && !(v is string) && !(v is Array) && !(v is IList))
                {
                    FillSerializedDefaults(v, depth + 1);
                }
                f.SetValue(obj, v);
            }
        }
    }

    public enum SendMessageOptions
    {
        /// <summary>
        /// Only RequireReceiver exists here. Unity's enum also has DontRequireReceiver.
        /// </summary>
        RequireReceiver
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    /// <summary>Console logging; every line also goes to Host.log.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Write("", message);
        }

        public static void LogWarning(object message)
        {
            Host.Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Host.Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Host.Write("Exception: ", exception);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// This stub takes a single required type. Unity's RequireComponent also has constructors
        /// for two and three types, which fill m_Type1 and m_Type2.
        /// </summary>
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

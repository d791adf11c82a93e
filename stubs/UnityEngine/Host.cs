// Stand-in for the Unity engine: the host-facing frame loop, plus Time, coroutines, AsyncOperation, Application, Screen.
//
// Host calls (what Unity's player does, driven by the console host or the tests):
//   Host.RunFrame() / Host.RunFrames(n)      one frame: scene loads, Start, FixedUpdate, Update, coroutines, animation,
//                                            LateUpdate, Host.layoutPass, WaitForEndOfFrame, destroys; Time advances by Host.frameStep
//   Host.frameStep                           seconds per frame (default 1/30)
//   Host.RegisterTag(name), Host.RegisterLayer(name, index), Host.RegisterScene(name, build)
//   Host.layoutPass (event Action)           raised each frame after LateUpdate, and by Canvas.ForceUpdateCanvases
//   Host.log (event Action<string>)          every Debug line, as printed
//   Host.Roots()                             the root transforms, in order
//   Host.Reset()                             destroys everything and clears registrations, Time, Input, Screen, Application,
//                                            Resources and PlayerPrefs caches (layoutPass and log subscribers stay)
//   Input.Set* (Input.cs), Screen.SetSize(w, h), Screen.dpi, Application.persistentDataPath, Application.quitRequested,
//   Resources.root, Resources.RegisterPrefab(path, gameObject) (Assets.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Plays Unity's part: owns the scene objects, runs frames, keeps tags, layers and scene builders.</summary>
    public static class Host
    {
        public static float frameStep = 1f / 30f;
        public static event Action layoutPass;
        public static event Action<string> log;
        /// <summary>Raised by Reset so engine parts with static state (UI registries) can clear it.</summary>
        internal static event Action resetting;

        internal static readonly List<Transform> RootList = new List<Transform>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly HashSet<string> tags = new HashSet<string>();
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        static Host()
        {
            Reset();
        }

        public static void RegisterTag(string tag)
        {
            tags.Add(tag);
        }

        public static void RegisterLayer(string name, int index)
        {
            layers[name] = index;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static IList<Transform> Roots()
        {
            return RootList.AsReadOnly();
        }

        /// <summary>Destroys all objects and clears registrations, static engine state, Time and Input.</summary>
        public static void Reset()
        {
            foreach (Transform root in RootList.ToArray())
            {
                DestroyNow(root.gameObject);
            }
            RootList.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroys.Clear();
            nextFrame.Clear();
            resetting?.Invoke();
            tags.Clear();
            tags.UnionWith(new[] { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" });
            layers.Clear();
            layers["Default"] = 0;
            layers["TransparentFX"] = 1;
            layers["Ignore Raycast"] = 2;
            layers["Water"] = 4;
            layers["UI"] = 5;
            scenes.Clear();
            frameStep = 1f / 30f;
            Time.Reset();
            Input.Reset();
            Screen.SetSize(1024, 768);
            Screen.dpi = 160f;
            Application.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void RunFrame()
        {
            Time.Advance(frameStep);
            foreach (Action a in nextFrame.ToArray())
            {
                nextFrame.Remove(a);
                a();
            }
            RunStarts();
            // FixedUpdate runs exactly once per frame here, and WaitForFixedUpdate waiters resume
            // right after it. Unity instead runs FixedUpdate on its own fixed timestep, so it can
            // run zero or several times in one frame depending on the time that has passed.
            ForEachScript("FixedUpdate");
            RunCoroutines(Coroutine.Wait.Fixed);
            RunStarts();
            ForEachScript("Update");
            RunCoroutines(Coroutine.Wait.Frame);
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.m_IsEnabledCalled && !b.m_Destroyed)
                {
                    b.EngineUpdate();
                }
            }
            RunStarts();
            ForEachScript("LateUpdate");
            if (Screen.TakeSizeChange())
            {
                foreach (Transform root in RootList.ToArray())
                {
                    RectTransform.CheckSizes(root);
                }
            }
            layoutPass?.Invoke();
            RunCoroutines(Coroutine.Wait.EndOfFrame);
            foreach ((Object obj, float time) d in destroys.ToArray())
            {
                if (d.time <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.obj);
                }
            }
            Input.EndFrame();
        }

        internal static void RaiseLayoutPass()
        {
            layoutPass?.Invoke();
        }

        static void RunStarts()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour mb && !mb.m_Started && mb.m_IsEnabledCalled && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        static void ForEachScript(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour mb && mb.m_Started && mb.m_IsEnabledCalled && !mb.m_Destroyed && mb.enabled)
                {
                    Messages.Call(mb, message);
                }
            }
        }

        static void RunCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Ready(phase))
                {
                    co.Step();
                }
            }
            coroutines.RemoveAll(co => co.m_Done);
        }

        /// <summary>As in Unity, a coroutine that waits on one that has just finished goes on in the same frame.</summary>
        internal static void ResumeWaiters(Coroutine done)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.IsWaitingOn(done))
                {
                    co.Step();
                }
            }
        }

        internal static void AddCoroutine(Coroutine co)
        {
            coroutines.Add(co);
        }

        internal static void Register(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
            }
        }

        internal static void OnNextFrame(Action a)
        {
            nextFrame.Add(a);
        }

        internal static bool IsRoot(Transform t)
        {
            return RootList.Contains(t);
        }

        internal static void AddRoot(Transform t)
        {
            RootList.Add(t);
        }

        internal static void RemoveRoot(Transform t)
        {
            RootList.Remove(t);
        }

        /// <summary>Every live GameObject, depth first in hierarchy order.</summary>
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = RootList.Count - 1; i >= 0; i--)
            {
                stack.Push(RootList[i]);
            }
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_Children[i]);
                }
            }
        }

        internal static void CheckTag(string tag)
        {
            if (!tags.Contains(tag))
            {
                throw new UnityException("Tag: " + tag + " is not defined.");
            }
        }

        internal static int LayerIndex(string name)
        {
            return layers.TryGetValue(name, out int i) ? i : -1;
        }

        /// <summary>Builds a registered scene at the start of the next frame; the operation is done then.</summary>
        internal static AsyncOperation LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            OnNextFrame(() =>
            {
                build();
                op.Complete();
            });
            return op;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroys.Add((obj, Time.time + delay));
        }

        /// <summary>Destroys now: OnDisable, OnDestroy (for awoken scripts), then detaches and marks the objects destroyed.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    go.Deactivate();
                }
                Transform t = go.transform;
                if (t.m_Parent != null)
                {
                    t.m_Parent.m_Children.Remove(t);
                    Transform.SendToScripts(t.m_Parent.gameObject, "OnTransformChildrenChanged");
                }
                else
                {
                    RootList.Remove(t);
                }
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    b.Deactivate();
                }
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.m_Awoken)
                {
                    Messages.Call(b, "OnDestroy");
                }
                behaviours.Remove(b);
                if (b is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
            }
            c.m_Destroyed = true;
        }

        internal static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            Console.Out.WriteLine(line);
            log?.Invoke(line);
        }
    }

    /// <summary>Game time, advanced by the host's fixed frame step.</summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            // Both deltas equal Host.frameStep on every frame, and time grows by the same amount,
            // so game time depends only on how many frames the host has run. In Unity these follow
            // the real time between frames, and deltaTime is also scaled by Time.timeScale.
            deltaTime = unscaledDeltaTime = step;
            time += step;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Fixed, EndOfFrame }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal bool m_Done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        int waitFrame;
        bool running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        internal bool IsWaitingOn(Coroutine c)
        {
            return waitFor == c && !m_Done && !running;
        }

        internal bool Ready(Wait phase)
        {
            if (m_Done || running)
            {
                return false;
            }
            switch (waitFor)
            {
                case WaitForFixedUpdate _:
                    return phase == Wait.Fixed && Time.frameCount > waitFrame;
                case WaitForEndOfFrame _:
                    return phase == Wait.EndOfFrame;
                case Coroutine c:
                    return phase == Wait.Frame && c.m_Done;
                case AsyncOperation op:
                    return phase == Wait.Frame && op.isDone;
                default:
                    return phase == Wait.Frame && Time.frameCount > waitFrame;
            }
        }

        /// <summary>Runs the coroutine up to its next yield; nested enumerators run in place.</summary>
        internal void Step()
        {
            running = true;
            try
            {
                while (!m_Done)
                {
                    IEnumerator top = stack.Peek();
                    bool more;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Stop();
                        return;
                    }
                    if (!more)
                    {
                        stack.Pop();
                        if (stack.Count == 0)
                        {
                            Stop();
                            Host.ResumeWaiters(this);
                        }
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    waitFor = current;
                    waitFrame = Time.frameCount;
                    if (current is Coroutine c && c.m_Done)
                    {
                        continue;
                    }
                    return;
                }
            }
            finally
            {
                running = false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A background operation (scene load, resource load, unload) that completes on a later frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal virtual void Complete()
        {
            isDone = true;
        }

        internal static AsyncOperation DoneNextFrame()
        {
            var op = new AsyncOperation();
            Host.OnNextFrame(op.Complete);
            return op;
        }
    }

    public enum ThreadPriority
    {
        BelowNormal = 1,
        High = 4
    }

    /// <summary>Player settings and calls: data folder, scene loading, URLs and quitting (recorded for the host).</summary>
    public static class Application
    {
        /// <summary>
        /// Settable here so the host can redirect it. In Unity, persistentDataPath is read-only and
        /// is chosen by the player for each platform.
        /// </summary>
        public static string persistentDataPath { get; set; }
        public static int targetFrameRate { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        /// <summary>Set by Quit; the host reads it.</summary>
        public static bool quitRequested { get; set; }

        internal static void Reset()
        {
            // Reset points it at a fixed folder under the system temp directory. Unity instead
            // gives a per-platform application data folder.
            persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin-data");
            targetFrameRate = -1;
            backgroundLoadingPriority = ThreadPriority.BelowNormal;
            quitRequested = false;
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return Host.LoadScene(levelName);
        }

        public static void OpenURL(string url)
        {
            // Only writes the URL to the log. Unity opens it with the system's default handler.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only records the request for the host to read. In a Unity player, Quit ends the
            // application, and the editor ignores it.
            quitRequested = true;
        }
    }

    /// <summary>Screen size and density, set by the host.</summary>
    public static class Screen
    {
        static bool changed;

        public static int width { get; private set; }
        public static int height { get; private set; }
        /// <summary>
        /// Writable here and reset to 160 by Host.Reset. Unity's Screen.dpi is read-only and
        /// reports the device's density, or 0 when that is unknown.
        /// </summary>
        public static float dpi { get; set; } = 160f;

        public static void SetSize(int w, int h)
        {
            changed |= w != width || h != height;
            width = w;
            height = h;
        }

        internal static bool TakeSizeChange()
        {
            bool c = changed;
            changed = false;
            return c;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only the namespace is used: a script imports it and calls nothing in it.</summary>
    public static class SceneManager
    {
    }
}

// Stand-in for the Unity engine: the frame loop a host steps (Engine), object life cycle, Instantiate, Destroy, coroutines, Invoke, 2D triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine;

/// <summary>
/// The host's handle on the engine. Exceptions thrown by game callbacks are not caught: they
/// leave Step (or the call that ran the callback).
/// </summary>
public static class Engine
{
    /// <summary>
    /// Every frame here lasts a fixed 1/60 second, unlike Unity, where the frame time follows the
    /// real frame rate.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    internal static bool deferAwake;
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static readonly List<Collider2D> colliders = new List<Collider2D>();
    static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
    static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
    static readonly List<Coroutine> routines = new List<Coroutine>();
    static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
    static List<(Collider2D, Collider2D)> contacts = new List<(Collider2D, Collider2D)>();
    static readonly Dictionary<(Type, string), (MethodInfo method, bool hasArg)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();

    /// <summary>Live objects in creation order.</summary>
    public static IEnumerable<GameObject> Objects => objects.ToArray();

    /// <summary>Forgets every object (no callbacks; they now equal null) and all static state of the stand-ins.</summary>
    public static void Reset()
    {
        foreach (var go in objects)
        {
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
        }
        objects.Clear();
        behaviours.Clear();
        colliders.Clear();
        starts.Clear();
        destroys.Clear();
        routines.Clear();
        invokes.Clear();
        contacts.Clear();
        deferAwake = false;
        SceneManager.ResetAll();
        Time.ResetAll();
        PlayerPrefs.ResetAll();
        Input.mousePosition = Vector3.zero;
        Random.ResetAll();
        Application.targetFrameRate = -1;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        DG.Tweening.DOTween.ResetAll();
        MEC.Timing.ResetAll();
        StandIns.ResetAll();
    }

    /// <summary>One frame of FrameTime seconds.</summary>
    public static void Step()
    {
        Time.Advance();
        while (starts.Count > 0)
        {
            var batch = starts.ToArray();
            starts.Clear();
            foreach (var m in batch)
            {
                m.startQueued = false;
                if (!m.destroyed && m.enabledCalled && !m.started)
                {
                    m.started = true;
                    Call(m, "Start");
                }
            }
        }
        // No FixedUpdate is called and no physics is stepped in this stub, unlike Unity, which
        // runs FixedUpdate and the physics step on its own fixed timestep.
        CallEach(behaviours, "Update", null, true);
        foreach (var c in routines.ToArray())
        {
            if (!c.done && c.frame != Time.frameCount && (c.realtime ? Time.unscaledNow : Time.now) >= c.wake)
            {
                Advance(c);
            }
        }
        routines.RemoveAll(c => c.done);
        RunInvokes();
        MEC.Timing.Tick(Time.deltaTime);
        DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
        CallEach(behaviours, "LateUpdate", null, true);
        Triggers();
        var due = destroys.Where(d => d.due <= Time.now).ToList();
        destroys.RemoveAll(d => d.due <= Time.now);
        due.ForEach(d => DestroyNow(d.obj));
        SceneManager.LoadPending();
    }

    public static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
        {
            Step();
        }
    }

    /// <summary>Calls the method (any visibility) on every MonoBehaviour of an active object.</summary>
    public static void SendMessage(GameObject go, string method, object arg = null)
    {
        if (go && go.activeInHierarchy)
        {
            // A message that no behaviour handles passes silently here, while Unity's
            // GameObject.SendMessage logs an error under its default RequireReceiver option.
            CallEach(go.GetComponents<MonoBehaviour>(), method, arg);
        }
    }

    /// <summary>SendMessage to every active object.</summary>
    public static void Broadcast(string method, object arg = null)
    {
        CallEach(behaviours.Where(m => m.gameObject.activeInHierarchy), method, arg);
    }

    public static void Quit()
    {
        Broadcast("OnApplicationQuit");
        PlayerPrefs.Save();
    }

    /// <summary>running: only started ones, still active and enabled when their turn comes.</summary>
    static void CallEach(IEnumerable<MonoBehaviour> list, string method, object arg = null, bool running = false)
    {
        foreach (var m in list.ToArray())
        {
            if (!m.destroyed && (!running || m.started && m.enabledCalled))
            {
                Call(m, method, arg);
            }
        }
    }

    static (MethodInfo method, bool hasArg) Find(Type type, string name)
    {
        if (!methods.TryGetValue((type, name), out var found))
        {
            for (var t = type; found.method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found.method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters);
            }
            found.hasArg = found.method?.GetParameters().Length == 1;
            methods[(type, name)] = found;
        }
        return found;
    }

    internal static bool Call(MonoBehaviour m, string name, object arg = null)
    {
        var (method, hasArg) = Find(m.GetType(), name);
        // An exception from the callback leaves this call unwrapped and stops the rest of the
        // frame, unlike Unity, which logs the exception and goes on with the next callback.
        method?.Invoke(m, BindingFlags.DoNotWrapExceptions, null, hasArg ? new[] { arg } : null, null);
        return method != null;
    }

    internal static Component Attach(GameObject go, Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = go;
        go.components.Add(c);
        if (c is MonoBehaviour m)
        {
            behaviours.Add(m);
        }
        if (c is Collider2D col)
        {
            colliders.Add(col);
        }
        return c;
    }

    /// <summary>Awake (once) then OnEnable, in the given order, for those on active objects.</summary>
    internal static void Activate(IEnumerable<MonoBehaviour> list)
    {
        foreach (var m in list)
        {
            if (!m.destroyed && m.gameObject.activeInHierarchy)
            {
                if (!m.awoken)
                {
                    m.awoken = true;
                    Call(m, "Awake");
                }
                Enable(m);
            }
        }
    }

    static void Enable(MonoBehaviour m)
    {
        if (m.enabled && !m.enabledCalled && !m.destroyed && m.gameObject.activeInHierarchy)
        {
            m.enabledCalled = true;
            Call(m, "OnEnable");
            if (!m.started && !m.startQueued)
            {
                m.startQueued = true;
                starts.Add(m);
            }
        }
    }

    static void Disable(MonoBehaviour m)
    {
        if (m.enabledCalled)
        {
            m.enabledCalled = false;
            Call(m, "OnDisable");
        }
    }

    internal static void EnabledChanged(MonoBehaviour m)
    {
        if (m.awoken && !deferAwake)
        {
            if (m.enabled)
            {
                Enable(m);
            }
            else
            {
                Disable(m);
            }
        }
    }

    internal static void HierarchyChanged(GameObject go, bool wasActive)
    {
        bool now = go.activeInHierarchy;
        if (now == wasActive)
        {
            return;
        }
        var list = go.GetComponentsInChildren<MonoBehaviour>(true);
        if (now && !deferAwake)
        {
            Activate(list);
        }
        else if (!now)
        {
            foreach (var m in list)
            {
                Disable(m);
                StopCoroutines(m);
            }
        }
    }

    internal static Object Clone(Object original)
    {
        var src = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<Object, Object>();
        var pairs = new List<(Component from, Component to)>();
        var root = CopyTree(src.transform, null, map, pairs);
        root.gameObject.name += "(Clone)";
        root.localPosition = src.transform.position;
        root.localRotation = src.transform.rotation;
        foreach (var (from, to) in pairs)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t != typeof(MonoBehaviour))
                {
                    // Every instance field is copied here, private and non-serialized ones
                    // included, unlike Unity's Instantiate, which copies only serialized fields
                    // and leaves the rest at their initial values.
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }
        if (!deferAwake)
        {
            Activate(root.gameObject.GetComponentsInChildren<MonoBehaviour>(true));
        }
        return map[original];
    }

    static Transform CopyTree(Transform from, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        var go = new GameObject(from.gameObject.name) { tag = from.gameObject.tag, active = from.gameObject.active };
        var t = go.transform;
        map[from.gameObject] = go;
        map[from] = t;
        t.localPosition = from.localPosition;
        t.localRotation = from.localRotation;
        t.localScale = from.localScale;
        t.parentTransform = parent;
        parent?.children.Add(t);
        foreach (var c in from.gameObject.components.Where(c => c is not Transform))
        {
            var copy = Attach(go, c.GetType());
            map[c] = copy;
            pairs.Add((c, copy));
        }
        foreach (var child in from.children)
        {
            CopyTree(child, t, map, pairs);
        }
        return t;
    }

    /// <summary>Objects of the copied hierarchy become their copies; arrays, lists and events are new copies.</summary>
    static object Remap(object value, Dictionary<Object, Object> map)
    {
        switch (value)
        {
            case Object o:
                return map.TryGetValue(o, out var copy) ? copy : o;
            case Array a:
                var array = (Array)a.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Remap(array.GetValue(i), map), i);
                }
                return array;
            case IList l when l.GetType().IsGenericType:
                var list = (IList)Activator.CreateInstance(l.GetType());
                foreach (var e in l)
                {
                    list.Add(Remap(e, map));
                }
                return list;
            case UnityEventBase e:
                return e.Copy();
            default:
                // A field holding an instance of a plain class keeps the same reference in the
                // clone here, while Unity gives the clone its own copy of a serializable nested
                // class.
                return value;
        }
    }

    internal static void Destroy(Object obj, float delay)
    {
        if (obj)
        {
            destroys.Add((obj, Time.now + delay));
        }
    }

    /// <summary>OnDisable, then OnDestroy (awoken ones), for the object and its descendants; then they equal null. A Transform is not destroyed.</summary>
    internal static void DestroyNow(Object obj)
    {
        if (!obj || obj is Transform)
        {
            return;
        }
        var go = obj as GameObject;
        var comps = go?.GetComponentsInChildren<Component>(true) ?? new[] { obj as Component };
        if (comps[0] is null)
        {
            obj.destroyed = true;
            return;
        }
        var mbs = comps.OfType<MonoBehaviour>().ToArray();
        foreach (var m in mbs)
        {
            Disable(m);
        }
        foreach (var m in mbs.Where(m => m.awoken && !m.destroyed))
        {
            Call(m, "OnDestroy");
        }
        foreach (var c in comps)
        {
            c.destroyed = true;
            colliders.Remove(c as Collider2D);
            if (c is MonoBehaviour m)
            {
                behaviours.Remove(m);
                StopCoroutines(m);
                CancelInvoke(m, null);
            }
            if (go is null)
            {
                c.gameObject.components.Remove(c);
            }
            else if (c is Transform t)
            {
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
        }
        go?.transform.parentTransform?.children.Remove(go.transform);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = owner, routine = routine };
        routines.Add(c);
        Advance(c);
        return c;
    }

    static void Advance(Coroutine c)
    {
        c.frame = Time.frameCount;
        if (!c.routine.MoveNext())
        {
            c.done = true;
            return;
        }
        object y = c.routine.Current;
        c.realtime = y is WaitForSecondsRealtime;
        // Any other yielded value, such as a nested IEnumerator, a Coroutine or WaitUntil, resumes
        // after one frame here. Unity waits for the nested coroutine to finish or for the
        // condition to hold.
        c.wake = y is WaitForSeconds w ? Time.now + w.seconds : y is WaitForSecondsRealtime r ? Time.unscaledNow + r.seconds : 0;
    }

    internal static void StopCoroutines(MonoBehaviour owner)
    {
        foreach (var c in routines.Where(c => ReferenceEquals(c.owner, owner)))
        {
            c.done = true;
        }
    }

    internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        => invokes.Add((owner, method, Time.now + delay));

    internal static void CancelInvoke(MonoBehaviour owner, string method)
        => invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

    static void RunInvokes()
    {
        foreach (var i in invokes.Where(i => i.due <= Time.now).OrderBy(i => i.due).ToList())
        {
            if (invokes.Remove(i) && !i.owner.destroyed && !Call(i.owner, i.method))
            {
                Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }
    }

    /// <summary>
    /// Overlaps in x, y (boxes and circles, offset added, rotation and scale ignored) between
    /// enabled colliders of active objects where exactly one side has a Rigidbody2D on its
    /// object or a parent. Enter, then Stay every frame, then Exit, to both sides.
    /// </summary>
    static void Triggers()
    {
        // No isTrigger flag is checked in this stub, so overlapping solid colliders also get
        // trigger messages, unlike Unity, where at least one collider of the pair must be a
        // trigger.
        var live = colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToLookup(c => HasBody(c.transform));
        var now = new List<(Collider2D, Collider2D)>();
        foreach (var a in live[true])
        {
            now.AddRange(live[false].Where(b => Overlap(a, b)).Select(b => (a, b)));
        }
        foreach (var (a, b) in contacts.Except(now).ToList())
        {
            SendMessage(a.gameObject, "OnTriggerExit2D", b);
            SendMessage(b.gameObject, "OnTriggerExit2D", a);
        }
        var before = contacts;
        contacts = now;
        foreach (var (a, b) in now)
        {
            if (!before.Contains((a, b)))
            {
                SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                SendMessage(b.gameObject, "OnTriggerEnter2D", a);
            }
            SendMessage(a.gameObject, "OnTriggerStay2D", b);
            SendMessage(b.gameObject, "OnTriggerStay2D", a);
        }
    }

    static bool HasBody(Transform t) => t is not null && (t.GetComponent<Rigidbody2D>() is not null || HasBody(t.parentTransform));

    static bool Overlap(Collider2D a, Collider2D b)
    {
        Vector2 d = (Vector2)a.transform.position + a.offset - ((Vector2)b.transform.position + b.offset);
        Vector2 half = Half(a) + Half(b);
        float r = Radius(a) + Radius(b), dx = Math.Abs(d.x) - half.x, dy = Math.Abs(d.y) - half.y;
        return r > 0 ? Sq(Math.Max(dx, 0)) + Sq(Math.Max(dy, 0)) < r * r : dx < 0 && dy < 0;
    }

    static Vector2 Half(Collider2D c) => c is BoxCollider2D box ? box.size * 0.5f : Vector2.zero;

    static float Radius(Collider2D c) => c is CircleCollider2D circle ? circle.radius : 0;

    static float Sq(float f) => f * f;
}

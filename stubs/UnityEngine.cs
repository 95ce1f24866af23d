// Stand-in for the Unity engine: objects, game objects, components, transforms, behaviours, coroutine types, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

/// <summary>A destroyed object equals null and is false, as in Unity.</summary>
public class Object
{
    /// <summary>
    /// Objects are plain managed instances with no native side: their lifecycle, cloning,
    /// destruction and coroutines go through Engine, and destroyed is only this flag, which makes
    /// the object test false and equal null.
    /// </summary>
    internal bool destroyed;
    string objectName;

    public virtual string name { get => objectName; set => objectName = value; }

    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = !a, bNull = !b;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => base.GetHashCode();

    /// <summary>A GameObject or Component: copies its whole hierarchy (references inside point at the copies), then Awake.</summary>
    public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);

    public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

    public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.gameObject;
        if (go is not null)
        {
            // The target's whole hierarchy is marked through its root, whereas Unity warns and
            // ignores DontDestroyOnLoad for an object that is not on a root GameObject.
            go.transform.root.gameObject.home = SceneManager.persistent;
        }
    }

    /// <summary>Components on active objects, in creation order.</summary>
    public static T[] FindObjectsOfType<T>() where T : Object
        => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;
    internal Scene home = SceneManager.active;
    /// <summary>
    /// Any string is taken as a tag here, whereas Unity throws when an undefined tag is set and
    /// logs an error when CompareTag is given one.
    /// </summary>
    public string tag = "Untagged";

    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        Engine.objects.Add(this);
    }

    public Transform transform { get; }

    public GameObject gameObject => this;

    public bool activeSelf => active;

    public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public Scene scene => transform.root.gameObject.home;

    public bool CompareTag(string tag) => this.tag == tag;

    /// <summary>Awake on first activation, OnEnable/OnDisable; a deactivated object's coroutines stop.</summary>
    public void SetActive(bool value)
    {
        if (active != value)
        {
            bool was = activeInHierarchy;
            active = value;
            Engine.HierarchyChanged(this, was);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        var c = Engine.Attach(this, componentType);
        if (c is MonoBehaviour m && !Engine.deferAwake)
        {
            Engine.Activate(new[] { m });
        }
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        Collect(includeInactive, list);
        return list.ToArray();
    }

    void Collect<T>(bool includeInactive, List<T> list)
    {
        if (includeInactive || activeInHierarchy)
        {
            list.AddRange(components.OfType<T>());
            foreach (var child in transform.children)
            {
                child.gameObject.Collect(includeInactive, list);
            }
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public string tag { get => gameObject.tag; set => gameObject.tag = value; }

    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public bool CompareTag(string tag) => gameObject.tag == tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T[] GetComponents<T>() => gameObject.GetComponents<T>();

    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

/// <summary>
/// World position is the parent's world position plus the local one (parent rotation and scale
/// do not move children); world rotation is the parent's rotation times the local one.
/// </summary>
public sealed class Transform : Component, IEnumerable
{
    internal Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();

    internal Transform() { }

    public Vector3 localPosition { get; set; }

    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Vector3 localScale { get; set; } = Vector3.one;

    public Vector3 position
    {
        get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
        set => localPosition = parentTransform is null ? value : value - parentTransform.position;
    }

    public Quaternion rotation
    {
        get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
        set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

    public Transform parent { get => parentTransform; set => SetParent(value); }

    public Transform root => parentTransform is null ? this : parentTransform.root;

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        if (ReferenceEquals(parent, parentTransform))
        {
            return;
        }
        bool was = gameObject.activeInHierarchy;
        Vector3 pos = position;
        Quaternion rot = rotation;
        parentTransform?.children.Remove(this);
        parentTransform = parent;
        parent?.children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
        }
        Engine.HierarchyChanged(gameObject, was);
    }
}

public class Behaviour : Component
{
    bool isEnabled = true;

    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled != value)
            {
                isEnabled = value;
                if (this is MonoBehaviour m)
                {
                    Engine.EnabledChanged(m);
                }
            }
        }
    }
}

/// <summary>Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy and messages are found by name, whatever their visibility.</summary>
public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, enabledCalled, startQueued;

    /// <summary>Runs to the first yield at once; yields null, WaitForSeconds, WaitForSecondsRealtime.</summary>
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void StopCoroutine(Coroutine routine)
    {
        if (routine != null)
        {
            routine.done = true;
        }
    }

    public void StopAllCoroutines() => Engine.StopCoroutines(this);

    /// <summary>Calls the method after time scaled seconds; a missing method is logged and skipped.</summary>
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

    public void CancelInvoke() => Engine.CancelInvoke(this, null);

    public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
}

public class YieldInstruction
{
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal double wake;
    internal bool realtime, done;
    internal int frame;

    internal Coroutine() { }
}

/// <summary>Waits scaled seconds.</summary>
public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>Waits unscaled seconds.</summary>
public sealed class WaitForSecondsRealtime : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSecondsRealtime(float time) => seconds = time;
}

public sealed class SerializeField : Attribute
{
}

public class HeaderAttribute : Attribute
{
    /// <summary>
    /// The header text is dropped; Unity's attribute keeps it in a public header field.
    /// </summary>
    public HeaderAttribute(string header) { }
}

public class TooltipAttribute : Attribute
{
    /// <summary>
    /// The tooltip text is dropped; Unity's attribute keeps it in a public tooltip field.
    /// </summary>
    public TooltipAttribute(string tooltip) { }
}

// Plain stand-in for the Unity engine (not the real one): GameObject, Component, Transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    bool active = true;

    /// <summary>
    /// Any string is accepted as a tag here, unlike Unity, which throws when the assigned tag is
    /// not defined in the project.
    /// </summary>
    public string tag = "Untagged";
    public Transform transform { get; }

    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        transform = new Transform();
        Attach(transform);
    }

    public GameObject gameObject => this;
    public bool activeSelf => active;
    internal bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
    public bool CompareTag(string t) => tag == t;
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public void SetActive(bool value)
    {
        if (active != value && !destroyed)
        {
            active = value;
            Refresh(this);
        }
    }

    Component Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        Component.all.Add(c);
        return c;
    }

    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform))
        {
            return transform;
        }
        var c = (Component)Activator.CreateInstance(type, true);
        Ser.Fill(c);
        Attach(c);
        if (activeInHierarchy)
        {
            c.Activate();
        }
        return c;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Subtree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

    IEnumerable<GameObject> Subtree(bool includeInactive)
    {
        return includeInactive || activeInHierarchy ? transform.children.SelectMany(t => t.gameObject.Subtree(includeInactive)).Prepend(this) : new GameObject[0];
    }

    // Calls the method of that name (no arguments, private too) on every component that has one.
    public void SendMessage(string methodName)
    {
        foreach (Component c in components.ToArray().Where(c => !c.destroyed && activeInHierarchy))
        {
            Ser.Send(c, methodName);
        }
    }

    // Runs Awake/OnEnable or OnDisable on this object and its subtree, by their activity now.
    internal static void Refresh(GameObject go)
    {
        foreach (Component c in go.components.ToArray().Where(c => !c.destroyed))
        {
            if (go.activeInHierarchy)
            {
                c.Activate();
            }
            else
            {
                c.Deactivate();
            }
        }
        foreach (Transform t in go.transform.children.ToArray())
        {
            Refresh(t.gameObject);
        }
    }

    // Copies the tree's objects and makes an empty component of each type; Instantiate fills them.
    internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(src.name) { tag = src.tag, active = src.active };
        copy.transform.localPosition = src.transform.localPosition;
        map[src] = copy;
        map[src.transform] = copy.transform;
        foreach (Component c in src.components.Where(c => !(c is Transform)))
        {
            map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
        }
        foreach (Transform t in src.transform.children)
        {
            CloneTree(t.gameObject, map).transform.SetParentRaw(copy.transform);
        }
        return copy;
    }

    internal void DestroyTree()
    {
        if (!destroyed)
        {
            foreach (Transform t in transform.children.ToArray())
            {
                t.gameObject.DestroyTree();
            }
            foreach (Component c in components.ToArray())
            {
                c.DestroyComponent();
            }
            transform.SetParentRaw(null);
            destroyed = true;
        }
    }
}

public class Component : Object
{
    internal static readonly List<Component> all = new List<Component>();
    internal bool awoken;
    internal bool onEnabled;

    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    internal virtual bool isEnabled => true;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

    internal void Activate()
    {
        if (!awoken)
        {
            awoken = true;
            Ser.Send(this, "Awake");
        }
        if (!onEnabled && isEnabled && !destroyed && gameObject.activeInHierarchy)
        {
            onEnabled = true;
            Ser.Send(this, "OnEnable");
        }
    }

    internal virtual void Deactivate()
    {
        if (onEnabled)
        {
            onEnabled = false;
            Ser.Send(this, "OnDisable");
        }
    }

    internal void DestroyComponent()
    {
        if (!destroyed)
        {
            Deactivate();
            if (awoken)
            {
                Ser.Send(this, "OnDestroy");
            }
            destroyed = true;
            gameObject.components.Remove(this);
            all.Remove(this);
        }
    }
}

public class Transform : Component
{
    internal readonly List<Transform> children = new List<Transform>();

    Transform parentValue;

    public Vector3 localPosition;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public Transform parent
    {
        get => parentValue;
        set => SetParent(value);
    }

    /// <summary>
    /// Position here is the sum of local positions up the parents, ignoring rotation and scale,
    /// which Unity's Transform applies.
    /// </summary>
    public Vector3 position
    {
        get => parent is null ? localPosition : parent.position + localPosition;
        set => localPosition = parent is null ? value : value - parent.position;
    }

    // Like the parent setter, keeps localPosition.
    public void SetParent(Transform p)
    {
        // Unity's SetParent(p) and parent setter keep the world position by default and change
        // localPosition to do so. This one keeps localPosition instead, so the world position
        // moves with the new parent.
        SetParentRaw(p);
        GameObject.Refresh(gameObject);
    }

    internal void SetParentRaw(Transform p)
    {
        parentValue?.children.Remove(this);
        parentValue = p;
        p?.children.Add(this);
    }
}

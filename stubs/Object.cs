// Plain stand-in for the Unity engine (not the real one): Object, ScriptableObject, serialization rules.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public virtual string name { get; set; }

    // As in Unity, a destroyed object equals null.
    public static bool operator ==(Object a, Object b)
    {
        return a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

    // Copies the whole object tree; references into it point at the copies. Awake runs on them if active.
    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        // Only a GameObject or a Component can be copied: any other Object, such as a
        // ScriptableObject, fails this cast, while Unity's Instantiate clones it.
        GameObject src = original as GameObject ?? ((Component)(object)original).gameObject;
        GameObject copy = GameObject.CloneTree(src, map);
        copy.name = src.name + "(Clone)";
        copy.transform.SetParentRaw(parent);
        foreach (var (from, to) in map)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabledValue = b.enabledValue;
            }
            if (from is Component && !(from is Transform))
            {
                Ser.CopyFields(from, to, map);
            }
        }
        GameObject.Refresh(copy);
        return (T)map[original];
    }

    /// <summary>
    /// Destruction takes effect at once, so the object equals null right after the call, while
    /// Unity waits until after the current Update loop. A Transform is passed over here without the
    /// error Unity logs for it.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject go)
        {
            go.DestroyTree();
        }
        else if (obj is Component c && !(c is Transform))
        {
            c.DestroyComponent();
        }
        else if (!(obj is Component))
        {
            obj.destroyed = true;
        }
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        return Component.all.OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);
    }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject
    {
        // No Awake or OnEnable is sent here, while Unity calls both on a new ScriptableObject.
        var o = (T)Activator.CreateInstance(typeof(T), true);
        Ser.Fill(o);
        return o;
    }
}

// Unity's serialization rules, shared by new components, Instantiate and JsonUtility; and messages.
internal static class Ser
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();
    static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();

    // Public or [SerializeField] fields, base types too; not [NonSerialized], static or readonly.
    public static FieldInfo[] Fields(Type type) => fields.GetOrAdd(type, t =>
    {
        var list = new List<FieldInfo>();
        for (Type k = t; k != null; k = k.BaseType)
        {
            list.AddRange(k.GetFields(All).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))
                && !f.IsInitOnly && IsSerializable(f.FieldType) && !list.Any(x => x.Name == f.Name)));
        }
        return list.ToArray();
    });

    public static Type ElementType(Type t)
    {
        if (t.IsArray)
        {
            return t.GetArrayRank() == 1 ? t.GetElementType() : null;
        }
        return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
    }

    public static bool IsSerializable(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
        {
            return true;
        }
        Type e = ElementType(t);
        if (e != null)
        {
            return ElementType(e) == null && IsSerializable(e);
        }
        return !t.IsArray && t != typeof(object) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
    }

    // Fills null fields with new instances, as Unity's serializer does for a new object.
    public static void Fill(object o)
    {
        foreach (var f in Fields(o.GetType()))
        {
            Type t = f.FieldType;
            if (f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(t) && (t.IsArray || (t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)))
            {
                f.SetValue(o, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
            }
        }
    }

    public static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
    {
        foreach (var f in Fields(src.GetType()))
        {
            f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }
    }

    // Engine objects are remapped into the copied tree; lists, arrays and [Serializable] classes are deep-copied.
    static object Copy(object v, Dictionary<Object, Object> map, int depth)
    {
        if (v == null || v is string || v.GetType().IsValueType)
        {
            return v;
        }
        if (v is Object o)
        {
            return map.TryGetValue(o, out var mapped) ? mapped : o;
        }
        if (depth > 10)
        {
            return null;
        }
        if (v is IList list)
        {
            var c = (IList)(v is Array a ? a.Clone() : Activator.CreateInstance(v.GetType(), v));
            for (int i = 0; i < c.Count; i++)
            {
                c[i] = Copy(c[i], map, depth + 1);
            }
            return c;
        }
        Type t = v.GetType();
        object copy = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
        CopyFields(v, copy, map, depth + 1);
        return copy;
    }

    // Calls the most-derived parameterless method of that name, private or public; like Unity, an exception is logged.
    public static bool Send(object target, string name)
    {
        MethodInfo m = methods.GetOrAdd((target.GetType(), name), key =>
        {
            for (Type k = key.Item1; k != null; k = k.BaseType)
            {
                MethodInfo found = k.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        });
        try
        {
            m?.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        return m != null;
    }
}

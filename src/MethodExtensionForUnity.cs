/*
 * Extension helpers for Unity objects: get a component or add it if missing, visit a GameObject
 * hierarchy depth-first, and convert between Vector2 and Vector3.
 */
using System;
using UnityEngine;

public static class MethodExtensionForUnity
{
        /// <summary>
        /// Enables the component only when setEnable is true; otherwise a found component keeps
        /// its enabled state.
        /// </summary>
        public static T GetOrAddComponent<T>(this Component child,bool setEnable=false) where T : Component
        {
            T result = child.GetComponent<T>();
            if (result == null)
            {
                result = child.gameObject.AddComponent<T>();
            }
            Behaviour behaviour = result as Behaviour;
            if(setEnable && behaviour != null)
            {
                behaviour.enabled = true;
            }
            return result;
        }
    

        /// <summary>
        /// Unlike the Component overload, this one always enables a Behaviour it returns, whether
        /// it was found or added.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T t = go.transform.GetComponent<T>();
            if (t == null)
            {
                t = go.AddComponent<T>();
            }
            Behaviour behaviour = t as Behaviour;
            if (behaviour != null)
            {
                behaviour.enabled = true;
            }
            return t;
        }
    

    /// <summary>
    /// Calls f on o first, then recurses into each child in index order, so the whole hierarchy is
    /// visited parent before child.
    /// </summary>
    public static void walk(this GameObject o, Action<GameObject> f)
    {
        f(o);

        int childCount = o.transform.childCount;

        for(int i = 0; i < childCount; ++i)
        {
            walk(o.transform.GetChild(i).gameObject, f);
        }
    }

    public static Vector2 ToVec2(this Vector3 vector3)
    {
        return new Vector2(vector3.x,vector3.y);
    }
    public static Vector3 ToVec3(this Vector2 vector2)
    {
        // The Vector3 gets z = 0, and ToVec2 simply drops z.
        return new Vector3(vector2.x, vector2.y);
    }
}

// Plain stand-in for the Unity engine (not the real one): behaviours, frame loop, coroutines, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Behaviour : Component
{
    internal bool enabledValue = true;

    internal bool isActiveAndEnabled => enabledValue && !destroyed && gameObject.activeInHierarchy;
    internal override bool isEnabled => enabledValue;

    public bool enabled
    {
        get => enabledValue;
        set
        {
            if (enabledValue != value)
            {
                enabledValue = value;
                if (value && awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    Activate();
                }
                else if (!value)
                {
                    base.Deactivate();
                }
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal static readonly List<Coroutine> running = new List<Coroutine>();
    bool started;

    // Runs the routine to its first yield at once; it stops when the object is deactivated or destroyed.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (destroyed || !gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = this };
        c.stack.Push(routine);
        running.Add(c);
        c.Step();
        return c;
    }

    public void StopCoroutine(Coroutine routine)
    {
        if (routine != null && routine.owner == this)
        {
            routine.Finish();
        }
    }

    internal void StopAllCoroutines()
    {
        foreach (Coroutine c in running.Where(x => x.owner == this).ToArray())
        {
            c.Finish();
        }
    }

    internal override void Deactivate()
    {
        base.Deactivate();
        StopAllCoroutines();
    }

    // Host hook: one frame of deltaTime seconds: Start (once) and Update on live behaviours, then coroutines.
    public static void RunFrame(float deltaTime)
    {
        Time.frameCount++;
        Time.deltaTime = deltaTime;
        Time.timeValue += deltaTime;
        foreach (MonoBehaviour b in all.OfType<MonoBehaviour>().ToArray())
        {
            if (b.isActiveAndEnabled && !b.started)
            {
                b.started = true;
                Ser.Send(b, "Start");
            }
            if (b.isActiveAndEnabled)
            {
                Ser.Send(b, "Update");
            }
        }
        foreach (Coroutine c in running.ToArray())
        {
            if (!c.done && c.Ready())
            {
                c.Step();
            }
        }
    }
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    object wait;
    int waitFrame;
    double waitStart;

    // Null or a number waits one frame, WaitForSeconds game time, a Coroutine its end.
    internal bool Ready() => Time.frameCount > waitFrame
        && (wait is WaitForSeconds w ? Time.timeValue + 1e-5 >= waitStart + w.seconds : !(wait is Coroutine c) || c.done);

    // Runs to the next yield (into a yielded IEnumerator at once), or to the end.
    internal void Step()
    {
        while (stack.Count > 0 && !done)
        {
            IEnumerator e = stack.Peek();
            try
            {
                if (!e.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                break;
            }
            if (e.Current is IEnumerator nested)
            {
                stack.Push(nested);
                continue;
            }
            wait = e.Current;
            waitFrame = Time.frameCount;
            waitStart = Time.timeValue;
            return;
        }
        Finish();
    }

    internal void Finish()
    {
        done = true;
        MonoBehaviour.running.Remove(this);
    }
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

/// <summary>
/// Time here has no timeScale, so deltaTime and WaitForSeconds follow the host's frame steps as
/// given, while Unity scales both by Time.timeScale.
/// </summary>
public static class Time
{
    internal static double timeValue;

    public static float deltaTime { get; internal set; }
    internal static int frameCount { get; set; }
}

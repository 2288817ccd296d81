/*
 * Supplies the shared services the game's managers rest on: lazily built singletons for plain
 * classes and for components, a hidden runner object that lets plain classes start coroutines,
 * per-frame game-time timers, an event bus keyed by EventID, and a window that ties its visibility
 * to a backdrop. TimerManager depends on StaticUpdater: its first AddTimer starts one Tick
 * coroutine on the runner, and that coroutine then drives every timer each frame. EventManager
 * keeps its listeners until CleanAllListener clears the whole table, and callers such as guide
 * steps register and dispatch through it by event ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Plain singleton, made on first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;
        public static T Instance
        {
            get
            {
                // The first read of Instance runs T's parameterless constructor, so any setup
                // there happens lazily at that moment.
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Component singleton: the cached one, else the scene's, else a new object with T.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;
        public static T Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as null, so a
                // destroyed cached instance is replaced here.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return _instance;
            }
        }
        public virtual void Dispose()
        {
            Destroy(gameObject);
            // Clearing the cache makes the next Instance read search the scene again or build a
            // fresh object.
            _instance = null;
        }
    }

    /// <summary>
    /// Runs coroutines for plain classes on a runner object it makes (again if it was destroyed).
    /// </summary>
    public class StaticUpdater : Singleton<StaticUpdater>
    {
        class Runner : MonoBehaviour
        {
        }
        public MonoBehaviour runner;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (runner == null)
            {
                runner = new GameObject("StaticUpdater").AddComponent<Runner>();
            }
            return runner.StartCoroutine(routine);
        }
    }

    public class Timer
    {
        public enum TimerType { GameTimeUpdate }
        public float time;
        public float currTime;
        public uint count;
        public Action action;
    }

    /// <summary>
    /// Game-time timers, ticked once a frame from a coroutine on StaticUpdater.
    /// </summary>
    public class TimerManager : Singleton<TimerManager>
    {
        List<Timer> timers = new List<Timer>();
        MonoBehaviour ticker;

        /// <summary>
        /// Fires action after time seconds, count times in all.
        /// </summary>
        public Timer AddTimer(float time, Action action, Timer.TimerType type, uint count = 1)
        {
            // A destroyed runner compares equal to null, so the next AddTimer restarts Tick on a
            // new runner, since the coroutine died with the old one.
            if (ticker == null)
            {
                StaticUpdater.Instance.StartCoroutine(Tick());
                ticker = StaticUpdater.Instance.runner;
            }
            Timer timer = new Timer { time = time, action = action, count = count };
            timers.Add(timer);
            return timer;
        }
        public void RemoveTimer(Timer timer)
        {
            timers.Remove(timer);
        }
        public void Dispose()
        {
            // Only drops the timers; the Tick coroutine keeps running and serves any timers added
            // later.
            timers.Clear();
        }
        IEnumerator Tick()
        {
            while (true)
            {
                yield return 0;
                // Over a copy, so callbacks may add or remove timers.
                foreach (Timer timer in timers.ToArray())
                {
                    // Skips timers that an earlier callback removed during this same frame.
                    if (!timers.Contains(timer))
                    {
                        continue;
                    }
                    timer.currTime += Time.deltaTime;
                    if (timer.currTime < timer.time)
                    {
                        continue;
                    }
                    // Subtracting keeps the overshoot, so with time 1 a currTime of 1.02 fires and
                    // leaves 0.02 for the next cycle. A timer fires at most once per frame, even
                    // after a long frame.
                    timer.currTime -= timer.time;
                    // A count of 0 at creation wraps this uint to its maximum, so such a timer
                    // keeps firing for that many cycles.
                    timer.count--;
                    if (timer.count == 0)
                    {
                        // The timer is removed before action runs, so a callback that throws or
                        // re-adds the timer finds it already gone.
                        timers.Remove(timer);
                    }
                    timer.action();
                }
            }
        }
    }

    public enum EventID { AddHero, DestoryHero, ClickTimeRun, OpenSettingPanel, GuideEnd, HeroHpDownShow, ScrollEventInfoAdd, ScrollEventInfoRemove }

    public class EventManager : Singleton<EventManager>
    {
        Dictionary<EventID, List<Action<object[]>>> listeners = new Dictionary<EventID, List<Action<object[]>>>();
        public void AddEventListener(EventID id, Action<object[]> action)
        {
            if (!listeners.ContainsKey(id))
            {
                listeners[id] = new List<Action<object[]>>();
            }
            // Duplicates are kept, so adding the same action twice makes it run twice per
            // dispatch.
            listeners[id].Add(action);
        }
        /// <summary>
        /// Over a copy, so listeners may add listeners.
        /// </summary>
        public void DispatchEvent(EventID id, params object[] args)
        {
            if (listeners.ContainsKey(id))
            {
                // A listener added during this dispatch first runs on the next dispatch of the
                // same ID.
                foreach (Action<object[]> action in listeners[id].ToArray())
                {
                    action(args);
                }
            }
        }
        public void CleanAllListener()
        {
            listeners.Clear();
        }
    }

    public static class UtilTools
    {
        public static string CombineString(params string[] strs)
        {
            return string.Concat(strs);
        }
    }

    /// <summary>
    /// A window that shows itself over its backgroundPanel's backdrop.
    /// </summary>
    public class UIPanelDecorator : MonoBehaviour
    {
        public int depth;
        public BackgroundPanel backgroundPanel;
        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
            // Without a backdrop the window only toggles its own object.
            if (backgroundPanel == null)
            {
                return;
            }
            if (isActive)
            {
                backgroundPanel.AddUIPanelDecorator(this, depth);
            }
            else
            {
                backgroundPanel.RemoveUIPanelDecorator(this);
            }
        }
        public virtual void OnClickBlackBG()
        {
            SetActive(false);
        }
    }

    /// <summary>
    /// The game ships no asset bundles, so it is ready at once.
    /// </summary>
    public class AssetBundleLoadManager : SingletonMonoBehaviour<AssetBundleLoadManager>
    {
        public void InitAssetsManager(Action callBack)
        {
            callBack();
        }
    }
}

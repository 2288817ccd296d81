/*
 * Resets and drives the game's scene for tests. Reset destroys every live MonoBehaviour's object
 * and Root, clears static singletons and Unity-object fields across the game's assembly, and
 * removes Application's log and quit handlers. It then points persistentDataPath at a new
 * temporary folder. Start builds the scene on top of that, keeping the old folder when fresh is
 * false. Tests run one at a time because all of this is process-wide static state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a fresh world: every live object destroyed, the game's singletons and statics
/// forgotten, and a new data folder.
/// </summary>
public static class World
{
    /// <summary>
    /// The scene built by the last Start; Do and Find resolve every path from it.
    /// </summary>
    public static GameObject Root;

    public static void Reset()
    {
        // Queries again after each destroy and stops only when no MonoBehaviour is found.
        for (MonoBehaviour live = UnityEngine.Object.FindObjectOfType<MonoBehaviour>(); live != null; live = UnityEngine.Object.FindObjectOfType<MonoBehaviour>())
        {
            UnityEngine.Object.Destroy(live.gameObject);
        }
        if (Root != null)
        {
            UnityEngine.Object.Destroy(Root);
        }
        foreach (Type type in typeof(GameControler).Assembly.GetTypes())
        {
            // Walks up the base types so statics declared on a base class are cleared too; types
            // with open generic parameters are skipped, as their static fields cannot be set.
            for (Type t = type; t != null && !t.ContainsGenericParameters; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && (field.Name == "_instance" || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)))
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }
        // Handlers added during the last test would otherwise stay subscribed; the quit test adds
        // one to quitting.
        typeof(Application).GetField("logMessageReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(Application).GetField("quitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"))).FullName;
    }

    /// <summary>A fresh scene from the start, activated as the game starts.</summary>
    public static GameObject Start(bool fresh = true)
    {
        if (fresh)
        {
            Reset();
        }
        else
        {
            // The data folder is restored after Reset so that files saved by the last run are
            // found again.
            string data = Application.persistentDataPath;
            Reset();
            Application.persistentDataPath = data;
        }
        Root = SceneBuilder.Build();
        Root.SetActive(true);
        return Root;
    }

    public static void Frames(int count, float deltaTime = Commands.FrameTime)
    {
        for (int i = 0; i < count; i++)
        {
            MonoBehaviour.RunFrame(deltaTime);
        }
    }

    /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
    public static string Do(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines)
        {
            Commands.Run(Root, line, output);
        }
        return output.ToString();
    }

    public static GameObject Find(string path)
    {
        return Commands.Find(Root, path);
    }

    public static T Get<T>(string path) where T : Component
    {
        return Find(path).GetComponent<T>();
    }
}

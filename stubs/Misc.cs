// Plain stand-in for the Unity engine (not the real one): Debug, Application, WWW, audio, rendering, GUILayout, attributes.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum LogType
{
    Error,
    Assert,
    Warning,
    Log,
    Exception,
}

public static class Debug
{
    static bool inLog;

    public static void Log(object message) => Write(message, LogType.Log);
    public static void LogWarning(object message) => Write(message, LogType.Warning);
    public static void LogError(object message) => Write(message, LogType.Error);
    internal static void LogException(Exception exception) => Write(exception, LogType.Exception);

    // To stderr, then to Application.logMessageReceived (a handler's own failure is only printed).
    static void Write(object message, LogType type)
    {
        string text = message?.ToString() ?? "Null";
        Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
        if (!inLog)
        {
            inLog = true;
            try
            {
                Application.RaiseLog(text, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a log handler: " + e);
            }
            inLog = false;
        }
    }
}

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    static string dataPath;

    public static event LogCallback logMessageReceived;
    public static event Action quitting;

    public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0";
    public static void Quit() => quitting?.Invoke();
    internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

    // Default: a "Program" folder under the local application data folder; created when read.
    public static string persistentDataPath
    {
        get => Directory.CreateDirectory(dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program")).FullName;
        set => dataPath = value;
    }
}

public class WWW
{
    public bool isDone => true;
    public string text { get; } = "";
    public string error { get; }

    /// <summary>
    /// A local file is read at once, so isDone is always true and a web address only sets error,
    /// while Unity's WWW downloads over later frames.
    /// </summary>
    public WWW(string url)
    {
        try
        {
            text = File.ReadAllText(url.StartsWith("file://") ? url.Substring(7) : url);
        }
        catch (Exception e)
        {
            error = e.Message;
        }
    }
}

public class TextAsset : Object
{
    public TextAsset(string text = "")
    {
        this.text = text;
    }

    public string text { get; }
}

public enum AudioDataLoadState
{
    Unloaded,
    Loading,
    Loaded,
    Failed,
}

// No sound device: clips are silent lengths, sources only keep their state.
public class AudioClip : Object
{
    public float length { get; private set; }
    public AudioDataLoadState loadState { get; private set; }

    public bool LoadAudioData()
    {
        loadState = AudioDataLoadState.Loaded;
        return true;
    }

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
    {
        return new AudioClip { name = name, length = (float)lengthSamples / frequency, loadState = AudioDataLoadState.Loaded };
    }
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float volume = 1;
    public bool playOnAwake = true;

    public bool isPlaying { get; private set; }
    /// <summary>
    /// isPlaying stays true until Stop, looping or not, whereas in Unity it turns false once a clip
    /// that doesn't loop has played out.
    /// </summary>
    public void Play() => isPlaying = clip != null;
    public void Stop() => isPlaying = false;
}

public class Camera : Behaviour
{
}

public class Shader : Object
{
    /// <summary>
    /// Any name gives a new Shader on every call, while Unity's Find returns null for a shader it
    /// can't find.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
    public Shader shader;

    public Material(Shader shader)
    {
        this.shader = shader;
    }
}

public class Mesh : Object
{
    public Vector3[] vertices;
    public int[] triangles;
}

public class Renderer : Component
{
    public Material[] sharedMaterials;

    public Material material
    {
        // This is the first shared material itself, whereas Unity's getter gives this renderer its
        // own copy.
        get => sharedMaterials.FirstOrDefault();
        set => sharedMaterials = new[] { value };
    }
}

public class MeshRenderer : Renderer
{
}

public class MeshFilter : Component
{
    public Mesh mesh;
}

public static class GUILayout
{
    static string pressed;

    public static bool Button(string text) => pressed != null && text == pressed;

    // Host hook: runs OnGUI on every live, active, enabled behaviour, with the button of that text pressed.
    public static void Press(string text)
    {
        pressed = text;
        foreach (MonoBehaviour b in Component.all.OfType<MonoBehaviour>().ToArray().Where(b => b.isActiveAndEnabled))
        {
            Ser.Send(b, "OnGUI");
        }
        pressed = null;
    }
}

public sealed class SerializeField : Attribute
{
}

public sealed class HideInInspector : Attribute
{
}

public sealed class ContextMenu : Attribute
{
    public ContextMenu(string itemName)
    {
    }
}

public sealed class CreateAssetMenu : Attribute
{
    public string menuName { get; set; }
    public string fileName { get; set; }
}

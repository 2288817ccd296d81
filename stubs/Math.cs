// Plain stand-in for the Unity engine (not the real one): math types, Mathf, Random, AnimationCurve.
using System;

namespace UnityEngine;

[Serializable]
public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

}

[Serializable]
public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z = 0)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 right => new Vector3(1, 0);
    public static Vector3 left => new Vector3(-1, 0);
    public static Vector3 up => new Vector3(0, 1);
    float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : new Vector3(0, 0);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
}

[Serializable]
public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a = 1)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new Color(1, 1, 1);
    public static Color red => new Color(1, 0, 0);
    public static Color green => new Color(0, 1, 0);
    public static Color blue => new Color(0, 0, 1);
    public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
    public static Color magenta => new Color(1, 0, 1);
}

public static class Mathf
{
    public static float Abs(float v) => Math.Abs(v);
    public static int Clamp(int v, int min, int max) => Math.Max(min, Math.Min(max, v));
    public static float Clamp(float v, float min, float max) => Math.Max(min, Math.Min(max, v));
    internal static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static int Max(int a, int b) => Math.Max(a, b);
}

public static class Random
{
    static System.Random rng = new System.Random();

    /// <summary>
    /// Unity's Random.value and float Range include both ends, but NextDouble stays below 1, so
    /// here value is never 1 and Range(float) never returns max.
    /// </summary>
    public static float value => (float)rng.NextDouble();
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    public static float Range(float min, float max) => min + (max - min) * value;
}

[Serializable]
public struct Keyframe
{
    public float time;
    public float value;

    public Keyframe(float time, float value)
    {
        this.time = time;
        this.value = value;
    }
}

// Keys joined by straight lines (what AnimationCurve.Linear makes), held before the first and after the last.
[Serializable]
public class AnimationCurve
{
    public Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys)
    {
        this.keys = keys;
    }

    public AnimationCurve() : this(new Keyframe[0])
    {
    }

    public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));

    /// <summary>
    /// Every segment is straight here, whereas Unity interpolates with each key's tangents, which
    /// this Keyframe lacks, so keys from Unity's two-argument Keyframe constructor, whose tangents
    /// are zero, ease in and out there.
    /// </summary>
    public float Evaluate(float t)
    {
        if (keys == null || keys.Length == 0)
        {
            return 0;
        }
        int i = Array.FindIndex(keys, k => k.time >= t);
        if (i <= 0)
        {
            return keys[i < 0 ? keys.Length - 1 : 0].value;
        }
        Keyframe a = keys[i - 1], b = keys[i];
        return a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
    }
}

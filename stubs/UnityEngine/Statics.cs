// Stand-in for Unity's static services (Debug, PlayerPrefs, Screen, Application, GUIUtility, AndroidJavaClass, JsonUtility): in memory, printed to the console.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Write(message?.ToString() ?? "Null", "", LogType.Log);

    public static void LogError(object message) => Write(message?.ToString() ?? "Null", "", LogType.Error);

    // Prints (errors to the error stream) and raises Application.logMessageReceived.
    internal static void Write(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Log)
        {
            Console.Out.WriteLine(condition);
        }
        else
        {
            Console.Error.WriteLine(condition + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
        }
        Application.Raise(condition, stackTrace ?? "", type);
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class HeaderAttribute : Attribute
{
    public readonly string header;

    public HeaderAttribute(string header)
    {
        this.header = header;
    }
}

// Kept in memory for the run.
public static class PlayerPrefs
{
    static readonly Dictionary<string, int> values = new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;

    public static void SetInt(string key, int value) => values[key] = value;

    public static void DeleteAll() => values.Clear();
}

// Settable here (the example and tests choose the device's screen).
public static class Screen
{
    public static int width { get; set; } = 1080;

    public static int height { get; set; } = 1920;

    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.AutoRotation;
}

public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static event LogCallback logMessageReceived;

    // The device's network; the setter is stand-in only (the example and tests switch it).
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

    // No browser here: prints the address.
    public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

    internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
}

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public enum LogType { Error, Assert, Warning, Log, Exception }

public class GUIUtility
{
    // The editor's clipboard, kept in memory.
    public static string systemCopyBuffer { get; set; } = "";
}

// There is no Java VM here: every call throws.
public class AndroidJavaClass
{
    readonly string className;

    public AndroidJavaClass(string className)
    {
        this.className = className;
    }

    public void CallStatic(string methodName, params object[] args) => throw NoVm(methodName);

    public T CallStatic<T>(string methodName, params object[] args) => throw NoVm(methodName);

    Exception NoVm(string methodName) => new NotSupportedException(className + "." + methodName + ": there is no Java VM here");
}

// Public fields, as Unity's, through System.Text.Json (case-sensitive).
public static class JsonUtility
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);

    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
}

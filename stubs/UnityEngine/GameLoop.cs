// Stand-in for Unity's player loop (frames, Time, Input, coroutines): no engine here, the example and tests drive the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

namespace UnityEngine;

// Stand-in only, not a Unity API: the engine's frame loop, which the example and the tests call.
// A frame: pressed keys, Time, queued actions, pending Starts, Update, coroutines, tweens, LateUpdate.
public static class GameLoop
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<Action> queued = new List<Action>();
    internal static int frame;

    // The live GameObjects in creation order (a snapshot).
    public static IEnumerable<GameObject> GameObjects => new List<GameObject>(objects);

    public static void Frame(float deltaTime = 1f / 30f)
    {
        frame++;
        Input.down = Input.pressed;
        Input.pressed = new HashSet<KeyCode>();
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        var actions = queued.ToArray();
        queued.Clear();
        Array.ForEach(actions, Safe);
        foreach (var b in Behaviours())
        {
            if (b.live && !b.started)
            {
                b.started = true;
                b.Send("Start");
            }
        }
        Send("Update");
        Array.ForEach(coroutines.ToArray(), c => c.Tick());
        coroutines.RemoveAll(c => c.done);
        DOTween.Tick(deltaTime);
        Send("LateUpdate");
        Input.down.Clear();
    }

    // Runs frames until that much game time has passed.
    public static void Run(float seconds, float deltaTime = 1f / 30f)
    {
        float end = Time.time + seconds;
        while (Time.time + 1e-4f < end)
        {
            Frame(deltaTime);
        }
    }

    // GetKeyDown and GetKeyUp of that key are true during the next frame.
    public static void PressKey(KeyCode key) => Input.pressed.Add(key);

    // Destroys every object without messages and puts every stand-in back to its start state.
    public static void Reset()
    {
        foreach (var go in objects)
        {
            go.dying = go.destroyed = true;
            go.components.ForEach(c => c.dying = c.destroyed = true);
        }
        objects.Clear();
        PlayerPrefs.DeleteAll();
        Time.time = Time.deltaTime = 0;
        Input.pressed.Clear();
        Input.down.Clear();
        queued.Clear();
        coroutines.Clear();
        DOTween.tweens.Clear();
        GUIUtility.systemCopyBuffer = "";
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Screen.width = 1080;
        Screen.height = 1920;
        Screen.orientation = ScreenOrientation.AutoRotation;
        Advertisement.isInitialized = false;
        StoreStandIn.AnswerPaid = false;
        StoreStandIn.controller = null;
    }

    // Runs the action at the start of the next frame.
    internal static void Post(Action action) => queued.Add(action);

    internal static void Safe(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            LogException(e);
        }
    }

    // Prints an exception as Unity's console does, and goes on.
    internal static void LogException(Exception e) => Debug.Write(e.GetType().FullName + ": " + e.Message, e.StackTrace, LogType.Exception);

    static List<MonoBehaviour> Behaviours()
    {
        var list = new List<MonoBehaviour>();
        objects.ForEach(go => go.components.ForEach(c => { if (c is MonoBehaviour b) list.Add(b); }));
        return list;
    }

    static void Send(string message)
    {
        foreach (var b in Behaviours())
        {
            if (b.live && b.started)
            {
                b.Send(message);
            }
        }
    }
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

// Stops for good when its behaviour is destroyed or its object is no longer active in hierarchy.
public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    readonly IEnumerator routine;
    float wakeTime;
    int stepFrame;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        this.routine = routine;
    }

    internal void Tick()
    {
        done |= !owner || !owner.gameObject.activeInHierarchy;
        if (!done && stepFrame < GameLoop.frame && Time.time + 1e-4f >= wakeTime)
        {
            Step();
        }
    }

    // Runs to the next yield: WaitForSeconds waits that much time, anything else one frame.
    internal void Step()
    {
        stepFrame = GameLoop.frame;
        try
        {
            done |= !routine.MoveNext();
            wakeTime = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
        catch (Exception e)
        {
            done = true;
            GameLoop.LogException(e);
        }
    }
}

public static class Time
{
    public static float time { get; internal set; }

    public static float deltaTime { get; internal set; }
}

public static class Input
{
    internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
    internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    public static bool GetKeyUp(KeyCode key) => down.Contains(key);
}

public enum KeyCode { None, E, R, Escape }

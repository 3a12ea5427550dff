// Stand-in for Unity's player loop (frames, Time, Input, coroutines): no engine here, the example and tests drive the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only, not a Unity API: the engine's frame loop, which the example and the tests call.
    /// A frame: pressed keys, Time, queued actions, pending Starts, Update, coroutines, tweens, LateUpdate.
    /// </summary>
    public static class GameLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> queued = new List<Action>();
        internal static int frame;

        /// <summary>The live GameObjects in creation order (a snapshot).</summary>
        public static IEnumerable<GameObject> GameObjects
        {
            get { return new List<GameObject>(objects); }
        }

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
            foreach (var c in coroutines.ToArray())
            {
                c.Tick();
            }
            coroutines.RemoveAll(c => c.done);
            DOTween.Tick(deltaTime);
            Send("LateUpdate");
            Input.down.Clear();
        }

        /// <summary>Runs frames until that much game time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            float end = Time.time + seconds;
            while (Time.time + 1e-4f < end)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>GetKeyDown and GetKeyUp of that key are true during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.pressed.Add(key);
        }

        /// <summary>Destroys every object without messages and puts every stand-in back to its start state.</summary>
        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            PlayerPrefs.DeleteAll();
            Time.time = 0;
            Time.deltaTime = 0;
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

        /// <summary>Runs the action at the start of the next frame.</summary>
        internal static void Post(Action action)
        {
            queued.Add(action);
        }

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

        /// <summary>Prints an exception as Unity's console does, and goes on.</summary>
        internal static void LogException(Exception e)
        {
            Debug.Write(e.GetType().FullName + ": " + e.Message, e.StackTrace, LogType.Exception);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects)
            {
                foreach (var c in go.components)
                {
                    if (c is MonoBehaviour b)
                    {
                        list.Add(b);
                    }
                }
            }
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
            if (!done && (!owner || !owner.gameObject.activeInHierarchy))
            {
                done = true;
            }
            if (!done && stepFrame < GameLoop.frame && Time.time + 1e-4f >= wakeTime)
            {
                Step();
            }
        }

        /// <summary>Runs to the next yield: null or any value waits a frame, WaitForSeconds that much time.</summary>
        internal void Step()
        {
            stepFrame = GameLoop.frame;
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
                var wait = routine.Current as WaitForSeconds;
                wakeTime = wait == null ? 0 : Time.time + wait.seconds;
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

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public enum KeyCode
    {
        None,
        E,
        R,
        Escape
    }
}

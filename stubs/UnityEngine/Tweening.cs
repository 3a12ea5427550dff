// Stand-in for the DOTween package (DG.Tweening): local-rotation tweens and sequences, advanced by GameLoop's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening;

/// <summary>
/// Every tween joins DOTween's list when it is created. Tick runs each one that is not nested,
/// killed or complete, then drops those. Run waits out the delay and calls Advance, which returns
/// the time left over on completion, so a Sequence hands that time to its next appended part within
/// the same tick.
/// </summary>
public delegate void TweenCallback();

public enum Ease { Linear, OutCirc }

public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

public enum LoopType { Restart, Yoyo, Incremental }

public abstract class Tween
{
    internal float delay;
    internal float waited;
    internal int loops = 1;
    internal LoopType loopType;
    /// <summary>
    /// Left unset, the ease is Linear here, while DOTween's own default ease is OutQuad; only
    /// Linear and OutCirc exist in this stub.
    /// </summary>
    internal Ease ease;
    internal TweenCallback onComplete;
    internal bool killed;
    internal bool complete;
    internal bool nested;

    // Advances by dt; returns the time left over once it completes, else -1.
    internal float Run(float dt)
    {
        if (waited < delay)
        {
            waited += dt;
            if (waited < delay)
            {
                return -1;
            }
            dt = waited - delay;
        }
        float left = Advance(dt);
        if (left >= 0 && !killed)
        {
            complete = true;
            if (onComplete != null)
            {
                GameLoop.Safe(onComplete.Invoke);
            }
        }
        return left;
    }

    internal abstract float Advance(float dt);
}

// Turns a transform's local rotation over the duration (easing OutCirc or linear).
public sealed class Tweener : Tween
{
    readonly Transform target;
    readonly Vector3 endValue;
    readonly float duration;
    readonly RotateMode mode;
    bool begun;
    Vector3 from;
    Vector3 delta;
    float time;
    int done;

    internal Tweener(Transform target, Vector3 endValue, float duration, RotateMode mode)
    {
        this.target = target;
        this.endValue = endValue;
        this.duration = duration;
        this.mode = mode;
    }

    internal override float Advance(float dt)
    {
        if (!target)
        {
            killed = true;
            return -1;
        }
        if (!begun)
        {
            begun = true;
            from = target.localEulerAngles;
            bool relative = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
            delta = relative ? endValue : endValue - from;
            if (mode == RotateMode.Fast)
            {
                delta = new Vector3(Shortest(delta.x), Shortest(delta.y), Shortest(delta.z));
            }
        }
        time += dt;
        while (true)
        {
            if (duration > 0 && time + 1e-4f < duration)
            {
                Apply(time / duration);
                return -1;
            }
            Apply(1);
            done++;
            time = Math.Max(0, time - duration);
            if (duration <= 0 || (loops >= 0 && done >= Math.Max(loops, 1)))
            {
                return time;
            }
            if (loopType == LoopType.Incremental)
            {
                from = from + delta;
            }
        }
    }

    void Apply(float f)
    {
        if (loopType == LoopType.Yoyo && done % 2 == 1)
        {
            f = 1 - f;
        }
        if (ease == Ease.OutCirc)
        {
            f = (float)Math.Sqrt(1 - (f - 1) * (f - 1));
        }
        target.localEulerAngles = from + delta * f;
    }

    static float Shortest(float angle) => angle - 360 * (float)Math.Round(angle / 360);
}

// Plays its parts one after another, then its own OnComplete (it plays once).
public sealed class Sequence : Tween
{
    internal readonly List<Tween> parts = new List<Tween>();
    int index;

    internal Sequence()
    {
    }

    /// <summary>
    /// The loops and loop type set on a sequence are never read here, so it plays once, unlike
    /// DOTween, whose sequences repeat with SetLoops.
    /// </summary>
    internal override float Advance(float dt)
    {
        for (; index < parts.Count; index++)
        {
            var part = parts[index];
            if (!part.killed && !part.complete)
            {
                float left = part.Run(dt);
                if (left < 0 && !part.killed)
                {
                    return -1;
                }
                dt = Math.Max(0, left);
            }
        }
        return dt;
    }
}

public static class DOTween
{
    internal static readonly List<Tween> tweens = new List<Tween>();

    public static Sequence Sequence() => Add(new Sequence());

    internal static T Add<T>(T tween) where T : Tween
    {
        tweens.Add(tween);
        return tween;
    }

    internal static void Tick(float dt)
    {
        foreach (var t in tweens.ToArray())
        {
            if (!t.nested && !t.killed && !t.complete)
            {
                t.Run(dt);
            }
        }
        tweens.RemoveAll(t => t.nested || t.killed || t.complete);
    }
}

public static class TweenSettingsExtensions
{
    public static T SetEase<T>(this T t, Ease ease) where T : Tween
    {
        t.ease = ease;
        return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
    {
        t.onComplete = action;
        return t;
    }

    // -1 loops for ever.
    public static T SetLoops<T>(this T t, int loops) where T : Tween
    {
        t.loops = loops;
        return t;
    }

    public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
    {
        t.loops = loops;
        t.loopType = loopType;
        return t;
    }

    public static T SetDelay<T>(this T t, float delay) where T : Tween
    {
        t.delay = delay;
        return t;
    }

    // Tweens play by themselves from creation; nothing more to do.
    public static T Play<T>(this T t) where T : Tween => t;

    // The tween stops playing on its own and becomes the sequence's next part.
    public static Sequence Append(this Sequence s, Tween t)
    {
        t.nested = true;
        s.parts.Add(t);
        return s;
    }
}

public static class TweenExtensions
{
    // Playing or waiting its delay: not complete and not killed.
    public static bool IsPlaying(this Tween t) => !t.complete && !t.killed;

    // Stops it without OnComplete.
    public static void Kill(this Tween t) => t.killed = true;
}

public static class ShortcutExtensions
{
    public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        => DOTween.Add(new Tweener(target, endValue, duration, mode));
}

// Stand-in for the coroutine helper "Run": Run.After calls an action once its delay (game seconds) has passed,
// Run.Every calls it repeatedly; both are driven by the PlayerLoop and fire on a later frame, never at once.
// The float extension delay.After(action) is the same as Run.After(delay, action).
using System;
using System.Collections.Generic;
using UnityEngine;

public class Run
{
    static readonly List<Run> active = new List<Run>();

    sealed class Driver : PlayerLoop.ISystem
    {
        public void Update()
        {
            foreach (var run in active.ToArray()) run.Tick();
            active.RemoveAll(r => r.isDone);
        }

        public void Reset() { active.Clear(); }
    }

    static Run() { PlayerLoop.AddSystem(new Driver()); }

    readonly Action action;
    readonly float interval;
    readonly bool repeat;
    readonly int createdFrame;
    float dueTime;

    Run(float delay, float interval, bool repeat, Action action)
    {
        this.action = action;
        this.interval = interval;
        this.repeat = repeat;
        createdFrame = Time.frameCount;
        dueTime = Time.time + delay;
        active.Add(this);
    }

    /// <summary>True once a one-shot has run, or after Abort.</summary>
    public bool isDone { get; private set; }

    /// <summary>Stops a pending or repeating run.</summary>
    public void Abort() { isDone = true; }

    /// <summary>Calls action once, delay seconds of game time from now (at the earliest on the next frame).</summary>
    public static Run After(float delay, Action action) { return new Run(delay, 0, false, action); }

    /// <summary>Calls action after initialDelay seconds and then every delay seconds until aborted.</summary>
    public static Run Every(float initialDelay, float delay, Action action) { return new Run(initialDelay, delay, true, action); }

    void Tick()
    {
        if (isDone || Time.frameCount <= createdFrame || Time.time < dueTime) return;
        if (repeat) dueTime = Math.Max(dueTime + interval, Time.time);
        else isDone = true;
        try { action?.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
    }
}

public static class RunExtensions
{
    /// <summary>delay.After(action) is Run.After(delay, action).</summary>
    public static Run After(this float delay, Action action) { return Run.After(delay, action); }
}

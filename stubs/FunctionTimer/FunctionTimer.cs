// Stand-in for the FunctionTimer utility: calls an action once after some game time, counted in
// the frame loop. Each timer has its object in the scene, so a scene load drops it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FunctionTimer
{
    static readonly List<FunctionTimer> timers = new List<FunctionTimer>();
    static bool ticking;

    readonly Action action;
    readonly GameObject holder;
    float timeLeft;

    FunctionTimer(Action action, float seconds)
    {
        this.action = action;
        timeLeft = seconds;
        holder = new GameObject("FunctionTimer");
    }

    public static FunctionTimer Create(Action action, float seconds)
    {
        if (!ticking)
        {
            Engine.FrameStarted += Tick;
            ticking = true;
        }
        var timer = new FunctionTimer(action, seconds);
        timers.Add(timer);
        return timer;
    }

    static void Tick()
    {
        foreach (FunctionTimer t in timers.ToArray())
        {
            if (t.holder == null)
            {
                timers.Remove(t);
                continue;
            }
            t.timeLeft -= Time.deltaTime;
            if (t.timeLeft > 0f) continue;
            timers.Remove(t);
            UnityEngine.Object.Destroy(t.holder);
            try
            {
                t.action();
            }
            catch (Exception e)
            {
                Engine.errors++;
                Debug.LogException(e);
            }
        }
    }
}

// Stands in for LeanTween: delayed calls and position tweens, ticked by the engine's frame loop in scaled time.
// A tween starts counting on the frame after it was made, so a zero delay runs on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutSine }

public class LTDescr
{
    internal GameObject target;
    internal Vector3 from, to;
    internal float time, passed;
    internal int frame;
    internal bool started;
    internal Action onComplete;
    internal LeanTweenType ease;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

    // true when finished
    internal bool Update(float dt)
    {
        if (frame == Time.frameCount) return false;
        if ((object)target != null && !target) return true;
        if (target && !started) from = target.transform.position;
        started = true;
        passed += dt;
        float k = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        if (ease == LeanTweenType.easeOutSine) k = Mathf.Sin(k * Mathf.PI * 0.5f);
        if (target) target.transform.position = Vector3.Lerp(from, to, k);
        return passed >= time;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineHost.FrameTick += Tick;
        EngineHost.Resetting += tweens.Clear;
    }

    static LTDescr Add(LTDescr d)
    {
        d.frame = Time.frameCount;
        tweens.Add(d);
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return Add(new LTDescr { time = delayTime, onComplete = callback }); }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(new LTDescr { target = gameObject, to = to, time = time }); }

    static void Tick(float dt)
    {
        foreach (var d in tweens.ToArray())
        {
            if (!d.Update(dt)) continue;
            tweens.Remove(d);
            try { d.onComplete?.Invoke(); }
            catch (Exception e) { EngineHost.Exceptions.Add(e); Debug.LogException(e); }
        }
    }
}

/*
 * Pure static easing helpers that map a progress value from 0 to 1 onto an output value or point.
 * Most clamp progress at both ends before shaping it.
 */
using System;
using UnityEngine;

[Serializable]
public class GJTween
{
    [NonSerialized] public static int TWEEN_EASE_IN = 1;
    [NonSerialized] public static int TWEEN_EASE_OUT = 2;
    [NonSerialized] public static int TWEEN_EASE_IN_OUT = 3;

    public static float GetEasedParameter(int easing_type, float ease_param, float start, float end, float time)
    {
        if (time >= 1)
            return end;

        if (time <= 0)
            return start;

        // With ease_param 1 and time 0.5, ease in gives 0.25 and ease out gives 0.75. In-out
        // subtracts sin(2πt)/2π, giving 0.5. Any other easing type stays linear.
        if (easing_type == TWEEN_EASE_IN)
            time = Mathf.Pow(time, ease_param + 1);
        else if (easing_type == TWEEN_EASE_OUT)
            time = 1 - Mathf.Pow(1 - time, ease_param + 1);
        else if (easing_type == TWEEN_EASE_IN_OUT)
            time -= Mathf.Sin(time * 2 * Mathf.PI) / (2 * Mathf.PI);

        return start + 1 * (end - start) * time;
    }

    public static Vector2 GetBounceBall(float time, float amp, float decay, float x_decay, float freq)
    {
        // x rises as time^x_decay, while y is rectified sine bounces shrunk by e^(decay·time).
        return new Vector2(Mathf.Pow(time, x_decay),
            amp * Mathf.Abs(Mathf.Sin(freq * time * 2 * Mathf.PI)) / Mathf.Exp(decay * time));
    }

    public static Vector2 GetBounceBall(float time)
    {
        return GetBounceBall(time, 1, 2.5f, 0.4f, 1.5f);
    }

    public static float GetLinearTween(float start, float end, float time)
    {
        if (time <= 0) return start;
        if (time >= 1) return end;
        if (start == end) return start;

        return start + (end - start) * time;
    }

    public static float GetZoomInBounceParameter(float time)
    {
        if (time >= 1)
            return 1;

        if (time <= 0)
            return .0001f;

        float s = 2;
        float t2 = time - 1;
        // Back-style overshoot with s = 2: at time 0.5, t2 is -0.5, giving 0.25·0.5+1 = 1.125,
        // past 1 before settling.
        return t2 * t2 * ((s + 1) * t2 + s) + 1;
    }
}

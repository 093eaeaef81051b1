/*
 * Drives eased interpolation of Vector3, Color and float values as coroutines. A value runs either
 * between two points over one duration or along a chain of keyframes with one duration per
 * segment. Each frame an Interpolate loop calls a private CalculateNext overload, which moves the
 * elapsed time (and, for chains, the segment index) according to the current AnimationState. The
 * loop then evaluates Easing.Calculate per component and passes the result to the caller's
 * callback. The callback's return value becomes the state for the next frame, so the caller steers
 * play, pause, reverse, restart, finish and cancel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Returned by Interpolate callbacks each frame; CalculateNext turns Restart into Play after its
/// one reset step.
/// </summary>
public enum AnimationState
{
    Play, Finish, Cancel, Reverse, Pause, Restart
}

public static class Animating
{
    /// <summary>
    /// Last argument to every Easing.Calculate call here; progress is passed as elapsed/duration,
    /// already within 0..1 because CalculateNext clamps the elapsed time.
    /// </summary>
    private const float dValue = 1f;

    /// <summary>
    /// Steps the elapsed time i of a single-span animation by one frame and clamps it to 0..time.
    /// Pause leaves i as it is, so the callback receives the same value again next frame.
    /// </summary>
    private static void CalculateNext(ref AnimationState state, ref float i, ref float time)
    {
        switch (state)
        {
            case AnimationState.Finish:
                i = time;
                break;
            case AnimationState.Pause:
                break;
            case AnimationState.Play:
                i = i + Time.deltaTime;
                i = i > time ? time : i;
                break;
            case AnimationState.Restart:
                // Restart counts the restarting frame itself, so the first value after it is one
                // deltaTime in rather than the start value.
                i = Time.deltaTime;
                i = i > time ? time : i;
                state = AnimationState.Play;
                break;
            case AnimationState.Reverse:
                i = i - Time.deltaTime;
                i = i < 0 ? 0 : i;
                break;
            case AnimationState.Cancel:
                i = 0;
                break;
        }
    }
    /// <summary>
    /// Chain version: k is the segment index, c the change across segment k, tm its duration and i
    /// the elapsed time inside it. It needs at least two values and a times entry for every
    /// segment, since Finish, Restart and Cancel index values[1] and values[Length - 1] directly.
    /// </summary>
    private static void CalculateNext(ref AnimationState state, ref float i, ref int k, ref Vector3 c, ref float tm, ref Vector3[] values, ref float[] times)
    {
        switch (state)
        {
            case AnimationState.Finish:
                // Jumps to the end of the last segment; i equals tm, so the caller's inner loop
                // ends and its k++ ends the outer loop too.
                k = values.Length - 2;
                c = values[k + 1] - values[k];
                i = times[k];
                tm = times[k];
                break;
            case AnimationState.Pause:
                break;
            case AnimationState.Play:
                i = i + Time.deltaTime;
                i = i > tm ? tm : i;
                break;
            case AnimationState.Restart:
                k = 0;
                c = values[1] - values[0];
                i = 0;
                tm = times[0];
                state = AnimationState.Play;
                break;
            case AnimationState.Reverse:
                i = i - Time.deltaTime;
                i = i < 0 ? 0 : i;
                // Crossing the start of a segment moves back to the previous one. i is set just
                // below times[k], e.g. 0.999 for a 1 s segment, so the caller's i < tm check still
                // holds and the loop stays on that segment instead of advancing.
                if (i <= 0 && k > 0)
                {
                    k = k - 1;
                    c = values[k + 1] - values[k];
                    i = times[k] * .999f;
                    tm = times[k];
                }
                break;
            case AnimationState.Cancel:
                k = 0;
                c = values[1] - values[0];
                i = 0;
                tm = times[0];
                break;
        }
    }
    /// <summary>
    /// Same stepping as the Vector3 chain overload, applied to Color keyframes.
    /// </summary>
    private static void CalculateNext(ref AnimationState state, ref float i, ref int k, ref Color c, ref float tm, ref Color[] values, ref float[] times)
    {
        switch (state)
        {
            case AnimationState.Finish:
                k = values.Length - 2;
                c = values[k + 1] - values[k];
                i = times[k];
                tm = times[k];
                break;
            case AnimationState.Pause:
                break;
            case AnimationState.Play:
                i = i + Time.deltaTime;
                i = i > tm ? tm : i;
                break;
            case AnimationState.Restart:
                k = 0;
                c = values[1] - values[0];
                i = 0;
                tm = times[0];
                state = AnimationState.Play;
                break;
            case AnimationState.Reverse:
                i = i - Time.deltaTime;
                i = i < 0 ? 0 : i;
                if (i <= 0 && k > 0)
                {
                    k = k - 1;
                    c = values[k + 1] - values[k];
                    i = times[k] * .999f;
                    tm = times[k];
                }
                break;
            case AnimationState.Cancel:
                k = 0;
                c = values[1] - values[0];
                i = 0;
                tm = times[0];
                break;
        }
    }
    /// <summary>
    /// Same stepping again, for float keyframes.
    /// </summary>
    private static void CalculateNext(ref AnimationState state, ref float i, ref int k, ref float c, ref float tm, ref float[] values, ref float[] times)
    {
        switch (state)
        {
            case AnimationState.Finish:
                k = values.Length - 2;
                c = values[k + 1] - values[k];
                i = times[k];
                tm = times[k];
                break;
            case AnimationState.Pause:
                break;
            case AnimationState.Play:
                i = i + Time.deltaTime;
                i = i > tm ? tm : i;
                break;
            case AnimationState.Restart:
                k = 0;
                c = values[1] - values[0];
                i = 0;
                tm = times[0];
                state = AnimationState.Play;
                break;
            case AnimationState.Reverse:
                i = i - Time.deltaTime;
                i = i < 0 ? 0 : i;
                if (i <= 0 && k > 0)
                {
                    k = k - 1;
                    c = values[k + 1] - values[k];
                    i = times[k] * .999f;
                    tm = times[k];
                }
                break;
            case AnimationState.Cancel:
                k = 0;
                c = values[1] - values[0];
                i = 0;
                tm = times[0];
                break;
        }
    }
    /// <summary>
    /// CalculateNext runs before evaluation, so under Play the first value is already one frame in.
    /// With time 2 and a steady deltaTime of 0.5, the callback gets fractions 0.25, 0.5, 0.75 and
    /// 1, and then the loop ends because i reached time.
    /// </summary>
    public static IEnumerator Interpolate(Vector3 start, Vector3 end, float time, Func<Vector3, AnimationState> anim, EaseType t = EaseType.None)
    {
        float animTime = 0;
        Vector3 c = end - start;
        var state = AnimationState.Play;
        for (float i = 0; i < time; )
        {
            CalculateNext(ref state, ref i, ref time);

            animTime += Time.deltaTime;
            animTime %= time;
            Vector3 ev = new Vector3(
                Easing.Calculate(t, i / time, start.x, c.x, dValue),
                Easing.Calculate(t, i / time, start.y, c.y, dValue),
                Easing.Calculate(t, i / time, start.z, c.z, dValue));
            // Both checks use the state that drove this frame. A reverse that has reached 0, or a
            // cancel that reset i to 0, sets i to time, so the loop stops right after the callback
            // receives the start value.
            i = state == AnimationState.Reverse && i == 0 ? time : i;
            i = state == AnimationState.Cancel ? time : i;
            // Under Pause nothing advances, so the loop only ends once the callback returns
            // another state.
            state = anim.Invoke(ev);

            yield return null;
        }
        // One more frame is yielded after the loop, also when time is 0 or less and the callback
        // never ran.
        yield return null;
    }
    /// <summary>
    /// Segment k runs from values[k] to values[k + 1] over times[k]. Under Play, each finished
    /// segment lets k++ start the next one at i = 0, so every segment begins one frame in, like the
    /// single-span version.
    /// </summary>
    public static IEnumerator Interpolate(Vector3[] values, float[] times, Func<Vector3, AnimationState> anim, EaseType t = EaseType.None)
    {
        var state = AnimationState.Play;
        for (int k = 0; k < values.Length - 1; k++)
        {
            float tm = times[k];
            Vector3 c = values[k + 1] - values[k];
            for (float i = 0; i < tm;)
            {
                // k, c and tm are passed by ref, so Finish, Restart, Cancel and Reverse can move
                // the outer loop to another segment from inside the inner one.
                CalculateNext(ref state, ref i, ref k, ref c, ref tm, ref values, ref times);
                Vector3 ev = new Vector3(
                    Easing.Calculate(t, i / tm, values[k].x, c.x, dValue),
                    Easing.Calculate(t, i / tm, values[k].y, c.y, dValue),
                    Easing.Calculate(t, i / tm, values[k].z, c.z, dValue));
                // Cancel has reset to the start of segment 0, so the callback gets the first
                // keyframe once; its answer is ignored and the coroutine ends.
                if (state == AnimationState.Cancel)
                {
                    anim.Invoke(ev);
                    yield break;
                }
                state = anim.Invoke(ev);
                // Asking for Reverse while already at the very start of the chain ends the
                // coroutine instead of clamping there every frame.
                if (state == AnimationState.Reverse && i == 0 && k == 0)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }
    /// <summary>
    /// Same flow as the Vector3 single-span overload, with four channels and no extra frame after
    /// the loop.
    /// </summary>
    public static IEnumerator Interpolate(Color start, Color end, float time, Func<Color, AnimationState> anim, EaseType t = EaseType.None)
    {
        Color c = end - start;
        var state = AnimationState.Play;
        for (float i = 0; i < time;)
        {
            CalculateNext(ref state, ref i, ref time);
            Color ev = new Color(
                Easing.Calculate(t, i / time, start.r, c.r, dValue),
                Easing.Calculate(t, i / time, start.g, c.g, dValue),
                Easing.Calculate(t, i / time, start.b, c.b, dValue),
                Easing.Calculate(t, i / time, start.a, c.a, dValue));
            i = state == AnimationState.Reverse && i == 0 ? time : i;
            i = state == AnimationState.Cancel ? time : i;
            state = anim.Invoke(ev);
            yield return null;
        }
    }
    public static IEnumerator Interpolate(Color[] colors, float[] times, Func<Color, AnimationState> anim, EaseType t = EaseType.None)
    {
        var state = AnimationState.Play;
        for (int k = 0; k < colors.Length - 1; k++)
        {
            float tm = times[k];
            Color c = colors[k + 1] - colors[k];
            for (float i = 0; i < tm;)
            {
                CalculateNext(ref state, ref i, ref k, ref c, ref tm, ref colors, ref times);
                Color ev = new Color(
                    Easing.Calculate(t, i / tm, colors[k].r, c.r, dValue),
                    Easing.Calculate(t, i / tm, colors[k].g, c.g, dValue),
                    Easing.Calculate(t, i / tm, colors[k].b, c.b, dValue),
                    Easing.Calculate(t, i / tm, colors[k].a, c.a, dValue));
                if (state == AnimationState.Cancel)
                {
                    anim.Invoke(ev);
                    yield break;
                }
                state = anim.Invoke(ev);
                if (state == AnimationState.Reverse && i == 0 && k == 0)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }
    public static IEnumerator Interpolate(float start, float end, float time, Func<float, AnimationState> anim, EaseType t = EaseType.None)
    {
        float c = end - start;
        var state = AnimationState.Play;
        for (float i = 0; i < time;)
        {
            CalculateNext(ref state, ref i, ref time);
            float ev = Easing.Calculate(t, i / time, start, c, dValue);
            i = state == AnimationState.Reverse && i == 0 ? time : i;
            i = state == AnimationState.Cancel ? time : i;
            state = anim.Invoke(ev);
            yield return null;
        }
    }
    public static IEnumerator Interpolate(float[] points, float[] times, Func<float, AnimationState> anim, EaseType t = EaseType.None)
    {
        var state = AnimationState.Play;
        for (int k = 0; k < points.Length - 1; k++)
        {
            float tm = times[k];
            float c = points[k + 1] - points[k];
            for (float i = 0; i < tm;)
            {
                CalculateNext(ref state, ref i, ref k, ref c, ref tm, ref points, ref times);
                // times[k] always equals tm here, since every path that sets tm sets it to
                // times[k].
                float ev = Easing.Calculate(t, i / times[k], points[k], c, dValue);
                if (state == AnimationState.Cancel)
                {
                    anim.Invoke(ev);
                    yield break;
                }
                state = anim.Invoke(ev);
                if (state == AnimationState.Reverse && i == 0 && k == 0)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }
}

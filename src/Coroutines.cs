/*
 * Coroutine helpers that feed a callback a stream of Vector3 or Color values moving from start to
 * end over a duration, then hand it end once the time is used up. Move, ChangeColor and ChangeSize
 * step linearly by per-frame slices and wait about one frame's length in seconds between steps.
 * ChangeV3 instead evaluates Easing.Calculate on fixed-update ticks and can add a vertical arc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public static class Coroutines
{
    /// <summary>
    /// Each pass reports the current value first, then adds a slice of diff * deltaTime / time.
    /// With start 0, end 10, time 1 and a steady deltaTime of 0.25, the callback sees 0, 2.5, 5 and
    /// 7.5, then 10 after the loop.
    /// </summary>
    public static IEnumerator Move(Vector3 start, Vector3 end, float time, EaseType easeType, System.Action<Vector3> func)
    {
        float timeSlice = Time.deltaTime;
        float totalTime = 0f;
        float diffX = end.x - start.x;
        float diffY = end.y - start.y;
        float diffZ = end.z - start.z;
        float diffSliceX = diffX * timeSlice / time;
        float diffSliceY = diffY * timeSlice / time;
        float diffSliceZ = diffZ * timeSlice / time;
        Vector3 returnVec = start;

        // A time of 0 or less skips the loop, so only end is delivered.
        while (totalTime < time)
        {
            func.Invoke(returnVec);

            returnVec = new Vector3(returnVec.x + diffSliceX, returnVec.y + diffSliceY, returnVec.z + diffSliceZ);

            timeSlice = Time.deltaTime;
            totalTime += timeSlice;
            diffSliceX = diffX * timeSlice / time;
            diffSliceY = diffY * timeSlice / time;
            diffSliceZ = diffZ * timeSlice / time;
            yield return new WaitForSeconds(timeSlice);
        }
        // Delivers end itself, since the summed slices need not land exactly on it.
        func.Invoke(end);
    }
    /// <summary>
    /// Same slice stepping as Move, done per colour channel.
    /// </summary>
    public static IEnumerator ChangeColor(Color start, Color end, float time, Action<Color> func)
    {
        float timeSlice = Time.deltaTime;
        float totalTime = 0f;
        float diffR = end.r - start.r;
        float diffG = end.g - start.g;
        float diffB = end.b - start.b;
        float diffA = end.a - start.a;

        float diffSliceR = diffR * timeSlice / time;
        float diffSliceG = diffG * timeSlice / time;
        float diffSliceB = diffB * timeSlice / time;
        float diffSliceA = diffA * timeSlice / time;
        Color returnColor = start;

        while (totalTime < time)
        {
            func.Invoke(returnColor);

            returnColor = new Color(returnColor.r + diffSliceR, returnColor.g + diffSliceG, returnColor.b + diffSliceB, returnColor.a + diffSliceA);

            timeSlice = Time.deltaTime;
            totalTime += timeSlice;
            diffSliceR = diffR * timeSlice / time;
            diffSliceG = diffG * timeSlice / time;
            diffSliceB = diffB * timeSlice / time;
            diffSliceA = diffA * timeSlice / time;
            yield return new WaitForSeconds(timeSlice);
        }
        func.Invoke(end);
    }

    /// <summary>
    /// Same stepping as Move, for a size vector.
    /// </summary>
    public static IEnumerator ChangeSize(Vector3 start, Vector3 end, float time, Action<Vector3> func)
    {
        float timeSlice = Time.deltaTime;
        float totalTime = 0f;
        float diffX = end.x - start.x;
        float diffY = end.y - start.y;
        float diffZ = end.z - start.z;

        float diffSliceX = diffX * timeSlice / time;
        float diffSliceY = diffY * timeSlice / time;
        float diffSliceZ = diffZ * timeSlice / time;
        Vector3 returnSize = start;

        while (totalTime < time)
        {
            func.Invoke(returnSize);

            returnSize = new Vector3(returnSize.x + diffSliceX, returnSize.y + diffSliceY, returnSize.z + diffSliceZ);

            timeSlice = Time.deltaTime;
            totalTime += timeSlice;
            diffSliceX = diffX * timeSlice / time;
            diffSliceY = diffY * timeSlice / time;
            diffSliceZ = diffZ * timeSlice / time;
            yield return new WaitForSeconds(timeSlice);
        }
        func.Invoke(end);
    }

    /// <summary>
    /// Elapsed time grows by fixedDeltaTime before each evaluation, so the first value is one tick
    /// in, and the last fraction can pass 1 before end is delivered.
    /// </summary>
    public static IEnumerator ChangeV3(Vector3 start, Vector3 end, float time, EaseType easeType, Action<Vector3> func, float parabolaHeight = 0)
    {
        // Adds the parabola 4h·x(1 − x) to y: it is 0 at x = 0 and x = 1 and peaks at h when x =
        // 0.5. With height 2 and x = 0.5, this gives −2 + 4 = 2.
        Func<float, float> f = (float x) => -4 * parabolaHeight * x * x + 4 * parabolaHeight * x;
        float timeSlice = Time.fixedDeltaTime;
        float totalTime = 0f;
        float dValue = 1f;

        while (totalTime < time)
        {
            timeSlice = Time.fixedDeltaTime;
            totalTime += timeSlice;
            float diffX = end.x - start.x;
            float diffY = end.y - start.y;
            float diffZ = end.z - start.z;

            Vector3 returnVec = new Vector3(Easing.Calculate(easeType, totalTime / time, start.x, diffX, dValue),
                                            Easing.Calculate(easeType, totalTime / time, start.y, diffY, dValue) + f(totalTime / time),
                                            Easing.Calculate(easeType, totalTime / time, start.z, diffZ, dValue));

            func.Invoke(returnVec);
            yield return new WaitForFixedUpdate();
        }
        func.Invoke(end);
    }
}

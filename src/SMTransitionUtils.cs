/*
 * Converts elapsed time into transition progress clamped to 0..1, optionally eased with
 * SmoothStep, and turns a fraction of 1 or less, or an absolute size, into an integer clamped to
 * 0..maxSize.
 */
using UnityEngine;

public class SMTransitionUtils
{
    public static float SmoothProgress(float startOffset, float duration, float time)
    {
        return Mathf.SmoothStep(0.0F, 1.0F, Progress(startOffset, duration, time));
    }

    public static float Progress(float startOffset, float duration, float time)
    {
        return Mathf.Clamp(time - startOffset, 0, duration) / duration;
    }

    public static int ToAbsoluteSize(float value, int maxSize)
    {
        if (value <= 1) {
            value = maxSize * value;
        }

        return (int)Mathf.Clamp(Mathf.Floor(value), 0, maxSize);
    }
}

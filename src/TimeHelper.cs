using UnityEngine;

public static class TimeHelper
{
    /// <summary>
    /// Frame rate the factors are tuned for: at 60 frames a second the factor is returned as given.
    /// </summary>
    private const float REFERENCE_FRAME_RATE = 60.0f;

    /// <summary>
    /// Share of the old value to keep this frame when easing with Lerp(target, current, factor).
    /// The factor is per frame at 60 frames a second; it is raised to the frames that elapsed, so
    /// the easing takes the same time whatever the frame rate. Example: 0.5 at 30 frames a second
    /// gives 0.25.
    /// </summary>
    public static float FrameIndependentMulFactor(float factor)
    {
        return Mathf.Pow(factor, Time.deltaTime * REFERENCE_FRAME_RATE);
    }
}

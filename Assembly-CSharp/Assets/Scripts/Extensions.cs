using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Use the fadein client component
    /// </summary>
    /// <param name="source">Source to be FadedIn</param>
    /// <param name="speed">Speed of fade in. Default is 0.1f</param>
    public static void FadeIn(this AudioSource source, float speed = 0.1f, float maxVolume = 1f)
    {
        // The step is scaled by deltaTime, so call this every frame. It only acts on a playing
        // source and can overshoot maxVolume by one frame's step.
        if (source != null && source.isPlaying && source.volume < maxVolume)
        {
            source.volume += speed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Use the fadeout client component
    /// </summary>
    /// <param name="source">Source to be FadedOut</param>
    /// <param name="speed">Speed of fade out. Default is 0.1f</param>
    public static void FadeOut(this AudioSource source, float speed = 0.1f, float minVolume = 0f)
    {
        // Same rules as FadeIn, downward, and it can undershoot minVolume by one step.
        if (source != null && source.isPlaying && source.volume > minVolume)
        {
            source.volume -= speed * Time.deltaTime;
        }
    }
}

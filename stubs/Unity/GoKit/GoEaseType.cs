// Stand-in for GoKit's (prime31) GoEaseType: the easing curves the client names, plus Linear (the default).
// Punch swings out towards the end value and settles back on the start value.
using System;

public enum GoEaseType
{
    Linear,
    SineIn,
    SineOut,
    BounceOut,
    Punch
}

static class GoEasing
{
    /// <summary>Eased progress for t in [0, 1]: 0 is the start value, 1 the end value.</summary>
    public static float Apply(GoEaseType ease, float t)
    {
        switch (ease)
        {
            case GoEaseType.SineIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
            case GoEaseType.BounceOut: return BounceOut(t);
            case GoEaseType.Punch: return t >= 1f ? 0f : (float)(Math.Sin(t * Math.PI * 3) * (1 - t));
            default: return t;
        }
    }

    static float BounceOut(float t)
    {
        // Falls to the end value and bounces three times with decreasing height.
        const float n = 7.5625f;
        const float d = 2.75f;
        if (t < 1 / d) return n * t * t;
        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}

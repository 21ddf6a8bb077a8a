using UnityEngine;

public static class ColorHelper
{
    /// <summary>
    /// Returns the colour with its alpha replaced; red, green and blue are kept.
    /// </summary>
    public static Color SetAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }
}

using UnityEngine;

public static class ColorHelper
{
    public static Color RandomBrightColor()
    {
        return Color.HSVToRGB(Random.value, Random.Range(.7f, 1f), 1f);
    }

    /// <summary>
    /// The same colour with its hue turned half way round the colour wheel.
    /// </summary>
    public static Color InvertHue(this Color color)
    {
        Color.RGBToHSV(color, out float h, out float s, out float v);
        Color inverted = Color.HSVToRGB((h + .5f) % 1f, s, v);
        inverted.a = color.a;
        return inverted;
    }
}

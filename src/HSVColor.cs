using UnityEngine;

public static class HSVColor
{
    /// <summary>
    /// Hue in degrees 0..360, saturation and value 0..1, to an opaque colour.
    /// </summary>
    public static Color ColorFromHSV(float h, float s, float v)
    {
        var chroma = v * s;
        var sector = h / 60f % 6f;
        // x is the middle component, rising and falling across each 60 degree sector.
        var x = chroma * (1f - Mathf.Abs(sector % 2f - 1f));
        var m = v - chroma;
        switch ((int)sector)
        {
            case 0: return new Color(chroma + m, x + m, m);
            case 1: return new Color(x + m, chroma + m, m);
            case 2: return new Color(m, chroma + m, x + m);
            case 3: return new Color(m, x + m, chroma + m);
            case 4: return new Color(x + m, m, chroma + m);
            default: return new Color(chroma + m, m, x + m);
        }
    }
}

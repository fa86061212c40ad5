// Stand-in for the HSBColor helper script (hue/saturation/brightness colour, global namespace):
// a small working replacement with real HSB <-> RGB conversion, written from the game's caller
// (NavigationBarBuildingView.ChangeBrightness: FromColor, b, ToColor).
using System;
using UnityEngine;

/// <summary>
/// Holds a colour as hue, saturation, brightness and alpha, converting to and from Unity's RGB
/// Color by the six-sector hue formula; a grey input gets hue 0 and saturation 0.
/// </summary>
[Serializable]
public struct HSBColor
{
    /// <summary>Hue in 0..1 (a full turn), saturation, brightness and alpha in 0..1.</summary>
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float h, float s, float b, float a)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public static HSBColor FromColor(Color color)
    {
        float max = Math.Max(color.r, Math.Max(color.g, color.b));
        float min = Math.Min(color.r, Math.Min(color.g, color.b));
        float delta = max - min;

        float hue = 0f;
        if (delta > 0f)
        {
            if (max == color.r)
                hue = (color.g - color.b) / delta;
            else if (max == color.g)
                hue = 2f + (color.b - color.r) / delta;
            else
                hue = 4f + (color.r - color.g) / delta;
            hue /= 6f;
            if (hue < 0f) hue += 1f;
        }

        float saturation = max > 0f ? delta / max : 0f;
        return new HSBColor(hue, saturation, max, color.a);
    }

    public Color ToColor()
    {
        float value = b;
        float sat = s;
        if (sat <= 0f)
            return new Color(value, value, value, a);

        float sector = (h - (float)Math.Floor(h)) * 6f;
        int i = (int)Math.Floor(sector);
        float f = sector - i;
        float p = value * (1f - sat);
        float q = value * (1f - sat * f);
        float t = value * (1f - sat * (1f - f));

        switch (i)
        {
            case 0: return new Color(value, t, p, a);
            case 1: return new Color(q, value, p, a);
            case 2: return new Color(p, value, t, a);
            case 3: return new Color(p, q, value, a);
            case 4: return new Color(t, p, value, a);
            default: return new Color(value, p, q, a);
        }
    }
}

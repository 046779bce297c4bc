/*
 * Maps each UIColor palette name to an opaque Color, converting 0–255 channel values to Unity's
 * 0–1 range. WHITE and BLACK use Unity's built-in colours, and any name without a case falls
 * through to fully transparent clear.
 */
using UnityEngine;

/// <summary>
/// The colour values of the UI palette named by UIColor.
/// </summary>
public static class UIColorValues
{
    /// <summary>
    /// NOT_SET, which means no colour was chosen, gives clear.
    /// </summary>
    public static Color Color(UIColor color)
    {
        // A UIColor member added without a case here is drawn transparent instead of raising an
        // error.
        switch (color)
        {
            case UIColor.NAVY:
                return Rgb(23, 38, 62);
            case UIColor.BLUE_DARK:
                return Rgb(44, 74, 116);
            case UIColor.BLUE_LIGHT:
                return Rgb(205, 226, 244);
            case UIColor.YELLOW:
                return Rgb(255, 200, 40);
            case UIColor.RED:
                return Rgb(224, 30, 30);
            case UIColor.BLUE_MUTED:
                return Rgb(120, 146, 176);
            case UIColor.BLUE_ALT:
                return Rgb(70, 140, 220);
            case UIColor.RED_DARK:
                return Rgb(140, 20, 20);
            case UIColor.WHITE:
                return UnityEngine.Color.white;
            case UIColor.BLACK:
                return UnityEngine.Color.black;
            case UIColor.GREEN:
                return Rgb(60, 190, 90);
            case UIColor.GREEN_DARK:
                return Rgb(30, 110, 50);
            case UIColor.VIOLET:
                return Rgb(140, 90, 200);
            case UIColor.LIGHT_GREY:
                return Rgb(214, 218, 224);
        }
        return UnityEngine.Color.clear;
    }

    /// <summary>
    /// Each channel is divided by 255f as a float. For example, NAVY (23, 38, 62) becomes about
    /// (0.090, 0.149, 0.243), and alpha is 1 from the three-argument constructor.
    /// </summary>
    private static Color Rgb(int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f);
    }
}

/*
 * Small extension helpers for Unity objects. They build hierarchy paths, set a toggle without
 * firing its listeners, search ancestors for a component, replace a colour's alpha and shorten
 * large integers with a suffix.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UnityExtension
{
    /// <summary>
    /// Recurses up to the root; for example, a leaf under Canvas and then Panel gives
    /// "/Canvas/Panel/Leaf".
    /// </summary>
    public static string Path(this Transform self)
    {
        if (self.parent == null)
        {
            return "/" + self.name;
        }
        else
        {
            return Path(self.parent) + "/" + self.name;
        }
    }

    public static string Path(this Component self)
    {
        return Path(self.transform) + "[" + self.GetType().ToString() + "]";
    }

    public static void SetWithoutCallback(this Toggle self, bool value)
    {
        // Puts an empty event in place during the assignment so that no listener runs, then
        // restores the original listeners.
        Toggle.ToggleEvent cache = self.onValueChanged;
        self.onValueChanged = new Toggle.ToggleEvent();
        self.isOn = value;
        self.onValueChanged = cache;
    }

    public static T GetComponentInParent<T>(this GameObject self, bool includeInactiveObjects) where T : Component
    {
        // Starts at the parent, so a component on the object itself is never returned. Returns
        // null when no ancestor has one.
        Transform thisTransform = self.transform.parent;
        while (thisTransform != null)
        {
            T component = thisTransform.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
            thisTransform = thisTransform.parent;
        }
        return null;
    }

    public static Color WithAlpha(this Color self, float alphaValue)
    {
        return new Color(self.r, self.g, self.b, alphaValue);
    }

    /// <summary>
    /// maxDigits is raised to at least 4. When the number is too long, one digit is kept free for
    /// the suffix and the value is divided by 1000 with rounding at each step. For example, 1234567
    /// with 4 gives 1235 and then 1, so "1M"; 123456 with 5 gives "123k"; 12345 with 5 stays
    /// "12345". More than four steps gives the suffix "Q".
    /// </summary>
    public static string ToShortString(this int self, int maxDigits)
    {
        maxDigits = Mathf.Max(maxDigits, 4);
        int lenDigits = self.ToString().Length;
        if (lenDigits > maxDigits)
        {
            maxDigits--;
        }
        int divider = 0;
        int shortNum = self;
        while (lenDigits > maxDigits)
        {
            shortNum = Mathf.RoundToInt(((float)shortNum / 1000));
            lenDigits -= 3;
            divider++;
        }
        string postfix = "";
        switch (divider)
        {
            case 1:
                postfix = "k";
                break;
            case 2:
                postfix = "M";
                break;
            case 3:
                postfix = "B";
                break;
            case 4:
                postfix = "T";
                break;
            case 0:
                break;
            default:
                postfix = "Q";
                break;
        }
        return (shortNum.ToString() + postfix);
    }
}

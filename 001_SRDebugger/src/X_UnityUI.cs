using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI helpers the views share; each also works as an extension method.
/// </summary>
public static class X_UnityUI
{
    /// <summary>
    /// The first toggle of the group that is on, or null when none is.
    /// </summary>
    public static Toggle ActiveToggle(this ToggleGroup self)
    {
        return self.ActiveToggles().FirstOrDefault();
    }

    /// <summary>
    /// The toggles of the group that sit under its object, inactive ones included, in hierarchy
    /// order.
    /// </summary>
    public static List<Toggle> ChildToggles(this ToggleGroup self)
    {
        return self.GetComponentsInChildren<Toggle>(true).Where(t => t.group == self).ToList();
    }

    /// <summary>
    /// The size that fits the texture inside box while keeping its proportions; a texture with
    /// no size gets the box.
    /// </summary>
    public static Vector2 CalcRawImageSize(this Texture texture, Vector2 box)
    {
        if (texture.width <= 0 || texture.height <= 0)
        {
            return box;
        }
        float scale = Mathf.Min(box.x / texture.width, box.y / texture.height);
        return new Vector2(texture.width * scale, texture.height * scale);
    }
}

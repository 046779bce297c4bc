/*
 * Extension methods that read a key from a Boomlagoon JSONObject. When the object or key is null
 * or the key is absent, they return a fallback instead of failing: null for objects and arrays, an
 * empty string, zero or false.
 */
using System;
using UnityEngine;

public static class X_JSONObject
{
    public static Boomlagoon.JSON.JSONObject SafeObj(this Boomlagoon.JSON.JSONObject obj, string key)
    {
        if (obj == null || key == null) return null;
        // ContainsKey is checked first so a missing key never reaches the getter.
        if (obj.ContainsKey(key)) return obj.GetObject(key);
        return null;
    }
    
    public static Boomlagoon.JSON.JSONArray SafeArr(this Boomlagoon.JSON.JSONObject obj, string key)
    {
        if (obj == null || key == null) return null;
        if (obj.ContainsKey(key)) return obj.GetArray(key);
        return null;
    }

    public static string SafeString(this Boomlagoon.JSON.JSONObject obj, string key)
    {
        if (obj == null || key == null) return String.Empty;
        if (obj.ContainsKey(key)) return obj.GetString(key);
        return String.Empty;
    }

    public static float SafeFloat(this Boomlagoon.JSON.JSONObject obj, string key)
    {
        if (obj == null || key == null) return 0;
        // Numbers are read as double and narrowed; the int and uint readers below truncate, so 3.9
        // becomes 3.
        if (obj.ContainsKey(key)) return (float)obj.GetNumber(key);
        return 0;
    }

    public static int SafeInt(this Boomlagoon.JSON.JSONObject obj, string key)
    {
        if (obj == null || key == null) return 0;
        if (obj.ContainsKey(key)) return (int)obj.GetNumber(key);
        return 0;
    }

    public static uint SafeUint(this Boomlagoon.JSON.JSONObject obj, string key)
    {
        if (obj == null || key == null) return 0;
        if (obj.ContainsKey(key)) return (uint)obj.GetNumber(key);
        return 0;
    }

    public static bool SafeBool(this Boomlagoon.JSON.JSONObject obj, string key)
    {
        if (obj == null || key == null) return false;
        if (obj.ContainsKey(key)) return obj.GetBoolean(key);
        return false;
    }
}

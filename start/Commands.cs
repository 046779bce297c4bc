using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The user's side of the host: screen, pointer, keyboard and the prefabs' event wiring, as typed commands
/// (show, click, type, pick, call, wait, set, drag, slide, quit). Each runs between frames and returns what it printed.
/// </summary>
public static class Commands
{
    /// <summary>Frames run after each command, as a user's pace lets animations and loads finish.</summary>
    public const int PaceFrames = 30;

    static int lastLogged;

    public static string Run(string line)
    {
        var words = (line ?? "").Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        int logged = lastLogged;
        lastLogged = HeadlessPlayer.LogEntries().Length;
        string result;
        try
        {
            switch (words[0])
            {
                case "show": result = Show(); break;
                case "click" when words.Length > 4 && words[words.Length - 3] == "at":
                    result = Click(Rest(words.Take(words.Length - 3).ToArray(), 1), new Vector2(float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture)));
                    break;
                case "click": result = Click(Rest(words, 1)); break;
                case "type": result = Type(words[1], Rest(words, 2)); break;
                case "call":
                    result = words[1].Contains('.') ? Call(words[1], words.Skip(2).ToArray()) : Call(words[2], words.Skip(3).ToArray(), Find(words[1]));
                    break;
                // The option's text as typed: the rest of the line after the path and one space.
                case "pick": result = Pick(words[1], System.Text.RegularExpressions.Regex.Match(line, @"^\s*\S+\s+\S+ (.*?)\s*$").Groups[1].Value); break;
                case "wait": result = Wait(Rest(words, 1), logged); break;
                case "set": result = Set(words[1], Rest(words, 2)); break;
                case "drag": result = Drag(words[1], Rest(words, 2)); break;
                case "slide": result = Slide(Rest(words.SkipLast(1).ToArray(), 1), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture)); break;
                case "quit": Application.Quit(); HeadlessPlayer.RunUntilQuit(600, false); return "quit";
                default: return "unknown command: " + words[0];
            }
        }
        catch (TargetInvocationException e)
        {
            // A handler that throws is logged, as Unity logs it, and the app goes on.
            Debug.LogException(e.InnerException);
            result = words[0] + " " + words[1] + " threw " + e.InnerException?.GetType().Name + ": " + e.InnerException?.Message;
        }
        catch (Exception e)
        {
            result = words[0] + " failed: " + e.Message;
        }
        HeadlessPlayer.RunFrames(PaceFrames);
        return result;
    }

    static string Rest(string[] words, int from) => string.Join(" ", words.Skip(from));

    /// <summary>Every active object in the scenes, in hierarchy order, with its path (a repeated sibling name gets #n).</summary>
    static IEnumerable<(string path, GameObject go)> Objects()
    {
        var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList();
        return Walk(roots, "");
    }

    static IEnumerable<(string, GameObject)> Walk(List<Transform> level, string prefix)
    {
        foreach (var t in level)
        {
            var name = t.name;
            int same = level.Count(o => o.name == name);
            if (same > 1) name += "#" + (level.Where(o => o.name == name.Split('#')[0]).ToList().IndexOf(t) + 1);
            var path = prefix + name;
            yield return (path, t.gameObject);
            var children = new List<Transform>();
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) children.Add(t.GetChild(i));
            foreach (var x in Walk(children, path + "/")) yield return x;
        }
    }

    static string Describe(GameObject go)
    {
        var parts = new List<string>();
        foreach (var c in go.GetComponents<Component>())
            switch (c)
            {
                case InputField f: parts.Add("input \"" + f.text + "\""); break;
                case TMPro.TMP_InputField f: parts.Add("input \"" + f.text + "\""); break;
                case Text t when t.text.Length > 0: parts.Add("\"" + t.text + "\""); break;
                case Toggle t: parts.Add("toggle " + (t.isOn ? "on" : "off") + (t.interactable ? "" : " disabled")); break;
                case Dropdown d:
                    parts.Add("dropdown " + d.value + " [" + string.Join(" | ", d.options.Select(o => o.text)) + "]"); break;
                case Slider s: parts.Add("slider " + s.value.ToString(CultureInfo.InvariantCulture) + " (" + s.minValue + "-" + s.maxValue + ")"); break;
                case Button b: parts.Add("button" + (b.interactable ? "" : " disabled")); break;
                case DASUnityFramework.VectorMathDebugger.VectorModel v: parts.Add("currentValue " + v.currentValue); break;
                case RawImage r when r.texture != null: parts.Add("image " + r.texture.width + "x" + r.texture.height); break;
            }
        return string.Join(", ", parts);
    }

    public static string Show()
    {
        var sb = new StringBuilder();
        var nav = NavigationManager._instance;
        sb.AppendLine("screen: " + (nav != null ? nav.CurrentScreenId.ToString() : "none"));
        bool noScreen = nav == null || nav.CurrentScreenId == ScreenID.None;
        foreach (var m in UnityEngine.Object.FindObjectsOfType<ModalWindow>())
            sb.AppendLine("modal: " + m.name + " (" + m.GetType().Name + ")");
        foreach (var (path, go) in Objects())
        {
            var d = Describe(go);
            // A scene without a screen (the makers' test scenes) shows every object where it is.
            if (noScreen) d = Placed(go.transform) + (d.Length > 0 ? ", " + d : "");
            if (d.Length > 0) sb.AppendLine(path + ": " + d);
        }
        return sb.ToString().TrimEnd();
    }

    static string Placed(Transform t) =>
        "position " + t.localPosition + ", rotation " + t.localEulerAngles + ", scale " + t.localScale;

    /// <summary>The active object whose path ends with PATH; the last one (drawn on top) when several do.</summary>
    static GameObject Find(string path)
    {
        var hits = Objects().Where(o => o.path == path || o.path.EndsWith("/" + path)).ToList();
        if (hits.Count == 0) throw new ArgumentException("no active object at " + path);
        return Uncovered(hits[hits.Count - 1].go);
    }

    /// <summary>The object, unless an overlay covers it: Unity's raycast gives the overlay what is aimed at it.</summary>
    static GameObject Uncovered(GameObject go) =>
        StandInPointer.CoveredBy(go) is GameObject overlay ? throw new ArgumentException("covered by " + overlay.name) : go;

    /// <summary>A click on the object at PATH, at a point of it (its own coordinates) when given.</summary>
    static string Click(string path, Vector2? at = null)
    {
        var go = Find(path);
        return StandInPointer.Click(go, at.HasValue ? (Vector2)go.transform.TransformPoint(at.Value) : default) ? "clicked " + path : "clicked " + path + " (nothing there takes a click)";
    }

    static string Type(string path, string text)
    {
        var go = Find(path);
        StandInPointer.Click(go);
        if (go.GetComponent<InputField>() is InputField f)
            f.StandInType(new string('\b', f.text.Length) + text + "\n");
        else if (go.GetComponent<TMPro.TMP_InputField>() is TMPro.TMP_InputField t)
        {
            t.text = text;
            t.DeactivateInputField();
        }
        else throw new ArgumentException(path + " is no input field");
        // Return is a key as well: down for one frame, as a keyboard presses it.
        Input.StandInPress(KeyCode.Return);
        HeadlessPlayer.Frame();
        Input.StandInRelease(KeyCode.Return);
        return "typed \"" + text + "\" into " + path;
    }

    /// <summary>Presses on PATH, moves the pointer to TARGET's centre over a frame and releases there.</summary>
    static string Drag(string path, string target)
    {
        var go = Find(path);
        var to = Centre(Find(target));
        Input.mousePosition = Centre(go);
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) ?? Wired(go, "OnPointerDown");
        HeadlessPlayer.Frame();
        Input.mousePosition = to;
        data.position = to;
        HeadlessPlayer.Frame();
        if (pressed != null && !ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler)) Wired(pressed, "OnPointerUp");
        return pressed == null ? "dragged " + path + " (nothing there takes a press)" : "dragged " + path + " to " + target;
    }

    static Vector3 Centre(GameObject go) =>
        go.transform is RectTransform r ? r.TransformPoint(r.rect.center) : go.transform.position;

    /// <summary>Drags the handle of the slider at PATH to VALUE: the value passes each step on the way (a whole number, else a
    /// tenth of the range), a frame each, raising onValueChanged as a drag does.</summary>
    static string Slide(string path, float value)
    {
        var slider = Find(path).GetComponent<Slider>() ?? throw new ArgumentException(path + " is no slider");
        if (!slider.IsInteractable()) return "slid " + path + " (it takes no drag)";
        value = Mathf.Clamp(slider.wholeNumbers ? Mathf.Round(value) : value, slider.minValue, slider.maxValue);
        float step = slider.wholeNumbers ? 1 : (slider.maxValue - slider.minValue) / 10;
        // Ends at VALUE, or where a step moves the handle no further.
        for (float was = float.NaN; slider.value != value && slider.value != was; HeadlessPlayer.Frame())
        {
            was = slider.value;
            slider.value = slider.value < value ? Math.Min(slider.value + step, value) : Math.Max(slider.value - step, value);
        }
        return "slid " + path + " to " + slider.value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>A pointer handler wired by the missing prefab's event trigger: the public parameterless method of
    /// that name on the object or a parent; the object it was found on.</summary>
    static GameObject Wired(GameObject go, string name)
    {
        for (var t = go.transform; t != null; t = t.parent)
            foreach (var c in t.GetComponents<MonoBehaviour>())
                if (c.GetType().GetMethod(name, System.Type.EmptyTypes) is MethodInfo m) { m.Invoke(c, null); return t.gameObject; }
        return null;
    }

    /// <summary>Opens that dropdown and picks the option with that text, as the user does from its list.</summary>
    static string Pick(string path, string option)
    {
        var dropdown = Find(path).GetComponent<Dropdown>() ?? throw new ArgumentException(path + " is no dropdown");
        int i = dropdown.options.FindIndex(o => o.text == option);
        if (i < 0) throw new ArgumentException("no option " + option + " in " + path);
        dropdown.value = i;
        return "picked \"" + option + "\" in " + path;
    }

    static System.Type FindClass(string name) =>
        AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1)
            .Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null)
        ?? typeof(App).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);

    /// <summary>Calls the handler on the active CLASS enabled last, or on the one of the object at PATH.</summary>
    static string Call(string target, string[] args, GameObject at = null)
    {
        int dot = target.LastIndexOf('.');
        var type = FindClass(target.Substring(0, dot)) ?? throw new ArgumentException("no class " + target.Substring(0, dot));
        var instance = (at != null ? at.GetComponent(type) : HeadlessPlayer.LastEnabled(type)) ?? throw new ArgumentException("no active " + type.Name);
        Uncovered(instance.gameObject);
        var name = target.Substring(dot + 1);
        var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == name && m.GetParameters().Length <= Math.Max(args.Length, 1))
            .OrderByDescending(m => m.GetParameters().Length == args.Length)
            .ThenBy(m => m.GetParameters().Count(p => typeof(UnityEngine.Object).IsAssignableFrom(p.ParameterType))).FirstOrDefault()
            ?? throw new ArgumentException("no public " + name + " on " + type.Name);
        var ps = method.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            // The last string parameter takes the rest of the line.
            var text = i == ps.Length - 1 && ps[i].ParameterType == typeof(string) ? string.Join(" ", args.Skip(i)) : args[i];
            values[i] = Convert(text, ps[i].ParameterType);
        }
        var r = method.Invoke(instance, values);
        return "called " + type.Name + "." + name + (method.ReturnType == typeof(void) ? "" : " -> " + r);
    }

    /// <summary>What the inspector does: sets the public or serialized FIELD on the active CLASS enabled last.</summary>
    static string Set(string target, string text)
    {
        int dot = target.LastIndexOf('.');
        var type = FindClass(target.Substring(0, dot)) ?? throw new ArgumentException("no class " + target.Substring(0, dot));
        var instance = HeadlessPlayer.LastEnabled(type) ?? throw new ArgumentException("no active " + type.Name);
        Uncovered(instance.gameObject);
        var field = type.GetField(target.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new ArgumentException("no field " + target.Substring(dot + 1) + " on " + type.Name);
        field.SetValue(instance, Convert(text, field.FieldType));
        return "set " + type.Name + "." + field.Name + " = " + field.GetValue(instance);
    }

    internal static object Convert(string text, System.Type type)
    {
        if (type == typeof(Vector3))
        {
            var v = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(string)) return text;
        // A component argument (a handler wired with the sender) is the one on the object at that path.
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
        return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
    }

    /// <summary>Runs frames in real time until TEXT is logged (since the command before began), shown, or the path of an
    /// active object ends with it, up to 30 s.</summary>
    static string Wait(string text, int logged)
    {
        var until = DateTime.UtcNow.AddSeconds(30);
        for (int i = 0; DateTime.UtcNow < until; i++)
        {
            var log = HeadlessPlayer.LogEntries();
            if (log.Skip(Math.Min(logged, log.Length)).Any(e => e.message.Contains(text))
                || i % 10 == 0 && (Show().Contains(text) || Objects().Any(o => o.path.EndsWith(text))))
                return "saw \"" + text + "\"";
            HeadlessPlayer.Frame();
            System.Threading.Thread.Sleep(10);
        }
        return "timed out waiting for \"" + text + "\"";
    }
}

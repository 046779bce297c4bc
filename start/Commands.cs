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
/// (show, click, type, pick, call, wait, quit). Each runs between frames and returns what it printed.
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
                case "click": result = Click(Rest(words, 1)); break;
                case "type": result = Type(words[1], Rest(words, 2)); break;
                case "pick": result = Pick(words[1], Rest(words, 2)); break;
                case "call": result = Call(words[1], words.Skip(2).ToArray()); break;
                case "wait": result = Wait(Rest(words, 1), logged); break;
                case "quit": Application.Quit(); HeadlessPlayer.RunUntilQuit(600, false); return "quit";
                default: return "unknown command: " + words[0];
            }
        }
        catch (Exception e) when (!(e is TargetInvocationException))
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
                case Text t: parts.Add("\"" + t.text + "\""); break;
                case Toggle t: parts.Add("toggle " + (t.isOn ? "on" : "off") + (t.interactable ? "" : " disabled")); break;
                case Dropdown d:
                    parts.Add("dropdown " + d.value + " [" + string.Join(" | ", d.options.Select(o => o.text)) + "]"); break;
                case Slider s: parts.Add("slider " + s.value.ToString(CultureInfo.InvariantCulture) + " (" + s.minValue + "-" + s.maxValue + ")"); break;
                case Button b: parts.Add("button" + (b.interactable ? "" : " disabled")); break;
            }
        return string.Join(", ", parts);
    }

    public static string Show()
    {
        var sb = new StringBuilder();
        var nav = NavigationManager._instance;
        sb.AppendLine("screen: " + (nav != null ? nav.CurrentScreenId.ToString() : "none"));
        foreach (var m in UnityEngine.Object.FindObjectsOfType<ModalWindow>())
            sb.AppendLine("modal: " + m.name + " (" + m.GetType().Name + ")");
        foreach (var (path, go) in Objects())
        {
            var d = Describe(go);
            if (d.Length > 0) sb.AppendLine(path + ": " + d);
        }
        return sb.ToString().TrimEnd();
    }

    /// <summary>The active object whose path ends with PATH; the last one (drawn on top) when several do.</summary>
    static GameObject Find(string path)
    {
        var hits = Objects().Where(o => o.path == path || o.path.EndsWith("/" + path)).ToList();
        if (hits.Count == 0) throw new ArgumentException("no active object at " + path);
        return hits[hits.Count - 1].go;
    }

    static string Click(string path)
    {
        var go = Find(path);
        return StandInPointer.Click(go) ? "clicked " + path : "clicked " + path + " (nothing there takes a click)";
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
        return "typed \"" + text + "\" into " + path;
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

    static string Call(string target, string[] args)
    {
        // PATH:CLASS.METHOD picks the CLASS on the active object at PATH, when several are active.
        int dot = target.LastIndexOf('.'), colon = target.IndexOf(':');
        var type = FindClass(target.Substring(colon + 1, dot - colon - 1)) ?? throw new ArgumentException("no class " + target.Substring(0, dot));
        var instance = (colon > 0 ? Find(target.Substring(0, colon)).GetComponent(type) : HeadlessPlayer.LastEnabled(type)) ?? throw new ArgumentException("no active " + type.Name);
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

    internal static object Convert(string text, System.Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(string)) return text;
        return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
    }

    /// <summary>Runs frames in real time until TEXT is logged (since the command before began) or shown, up to 30 s.</summary>
    static string Wait(string text, int logged)
    {
        var until = DateTime.UtcNow.AddSeconds(30);
        for (int i = 0; DateTime.UtcNow < until; i++)
        {
            var log = HeadlessPlayer.LogEntries();
            if (log.Skip(Math.Min(logged, log.Length)).Any(e => e.message.Contains(text)) || i % 10 == 0 && Show().Contains(text))
                return "saw \"" + text + "\"";
            HeadlessPlayer.Frame();
            System.Threading.Thread.Sleep(10);
        }
        return "timed out waiting for \"" + text + "\"";
    }
}

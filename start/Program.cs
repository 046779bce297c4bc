using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the app headless: sets up the stand-in player, loads the first scene and runs the frame
/// loop until the app quits. Given a user name and a password, it types them into the login form
/// and presses Login; given --scene NAME, it loads that scene instead of the first. Then it reads
/// the user's commands (see Commands), one a line, from standard input; the end of the input
/// closes the app as closing its window does.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length >= 2 && args[0] == "--scene" ? args[1] : null;
        StartScenes.SetUp(scene ?? StartScenes.First);
        if (scene == null) HeadlessPlayer.RunUntil(() => StartScenes.LoginField != null && StartScenes.LoginField.gameObject.activeInHierarchy, 600);
        if (scene == null && args.Length >= 2)
            StartScenes.TypeAndLogIn(args[0], args[1]);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!HeadlessPlayer.HasQuit)
        {
            if (lines.TryTake(out var line))
            {
                Console.WriteLine("> " + line);
                var result = Commands.Run(line);
                if (result.Length > 0) Console.WriteLine(result);
            }
            else if (lines.IsCompleted)
                Commands.Run("quit");
            else
            {
                HeadlessPlayer.Frame();
                Thread.Sleep((int)(HeadlessPlayer.FixedStep * 1000));
            }
        }
        return 0;
    }
}

/*
 * Decides at construction whether to start an external launcher. A timestamp file under the user's
 * application data folder records the launcher's last run, and if that run is under an hour old
 * nothing happens. If the file is missing, not a number or older, the launcher folder is read from
 * another file and its executable is started.
 */
using System;
using System.IO;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
public class LauncherChecker
{
    
    private string _dataPath;
    
    public LauncherChecker()
    {
        _dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorbeLio");

        CheckLastRun();
    }

    private void CheckLastRun()
    {
        string filename = "LastLauncherRun.txt";
        string relativePath = Path.Combine("Apps", filename);
        string path = Path.Combine(_dataPath, relativePath);
        if (File.Exists(path))
        {
            long lastRun;
            if (long.TryParse(File.ReadAllText(path).Trim(), out lastRun))
            {
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dt = dt.AddSeconds(lastRun);
                // The file holds Unix seconds; for example, a value 1800 seconds before now gives
                // 30 minutes and returns early.
                var timeSinceLastRun = DateTime.UtcNow - dt;
                if (timeSinceLastRun.TotalMinutes < 60)
                {
                    return;
                }
            }
        }

        LaunchLauncher();
    }

    private void LaunchLauncher()
    {
        string path = Path.Combine(_dataPath, "LauncherPath.txt");
        if (File.Exists(path))
        {
            UnityEngine.Debug.Log("Update Required!");
            Process.Start(Path.Combine(File.ReadAllText(path), "RPG Suite" + SelectFormat()));
        }
    }

    private string SelectFormat()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return ".exe";
        }
        else
        {
            return ".app";
        }
    }
}

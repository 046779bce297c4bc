using UnityEngine;

/// <summary>
/// Starts the app headless: sets up the stand-in player, loads the first scene and runs the frame
/// loop until the app quits. Given a user name and a password, it types them into the login form
/// and presses Login.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        StartScenes.SetUp();
        HeadlessPlayer.RunUntil(() => StartScenes.LoginField != null && StartScenes.LoginField.gameObject.activeInHierarchy, 600);
        if (args.Length >= 2)
            StartScenes.TypeAndLogIn(args[0], args[1]);
        HeadlessPlayer.RunUntilQuit();
        return 0;
    }
}

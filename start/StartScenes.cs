using System.Reflection;
using RPGSuiteUnityFramework.CharacterAvatars.Testing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What Unity's scenes would hold, built as each scene loads: every scene has the app root's
/// checker, a camera and an event system; "Profile" (the first scene) is its scene file, scenes/Profile/Profile (the file
/// logger, the free-version canvas, the start menu, the login and character selection screens); "Sheet" is its scene
/// file, scenes/Sheet/Sheet; the makers' test scenes hold the vector-math debugger and the avatar manager test.
/// </summary>
public static class StartScenes
{
    public const string First = "Profile";

    /// <summary>The Login button of the login form, wired as the scene wires it.</summary>
    public static Button LoginButton { get; private set; }
    public static InputField LoginField { get; private set; }
    public static InputField PasswordField { get; private set; }

    /// <summary>The makers' test scenes, opened from the start by name (Program: --scene NAME).</summary>
    public const string VectorMathDebugger = "VectorMathDebugger", AvatarManagerTest = "AvatarManagerTest";

    public static void SetUp(string scene = First)
    {
        HeadlessPlayer.SceneNames.Clear();
        HeadlessPlayer.SceneNames.AddRange(new[] { First, NavigationScheme.kLoadingScene, "Sheet", "AvatarEditor", VectorMathDebugger, AvatarManagerTest });
        HeadlessPlayer.BuildScene = Build;
        HeadlessPlayer.Initialize();
        SceneManager.LoadScene(scene);
    }

    static void Build(string scene)
    {
        new GameObject("App Root").AddComponent<RootModelChecker>();
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        new GameObject("EventSystem").AddComponent<EventSystem>();
        if (scene == First)
            BuildProfile();
        else if (scene == "Sheet")
        {
            // The scene file is read as a prefab; once built it is no asset that a search would find.
            var file = Resources.Load<GameObject>("scenes/Sheet/Sheet");
            Object.Instantiate(file).name = "Sheet";
            Object.DestroyImmediate(file, true);
        }
        else if (scene == VectorMathDebugger)
            BuildVectorMathDebugger();
        else if (scene == AvatarManagerTest)
            new GameObject("Avatar Manager Test").AddComponent<AvatarManagerTestController>();
    }

    /// <summary>The controller with a simple source and a limited one fed from it, both in its list.</summary>
    static void BuildVectorMathDebugger() =>
        Object.Instantiate(Resources.Load<GameObject>("scenes/VectorMathDebugger/Vector Debugger")).name = "Vector Debugger";

    /// <summary>The Profile scene file, its roots built into the scene; the login form's fields and button as it holds them.</summary>
    static void BuildProfile()
    {
        Resources.StandInBuildInScene("scenes/Profile/Profile");
        var panel = Object.FindObjectOfType<LoginPanelVC>(true);
        LoginField = Get<InputField>(panel, "_login");
        PasswordField = Get<InputField>(panel, "_password");
        LoginButton = panel.transform.Find("Login Button").GetComponent<Button>();
    }

    /// <summary>Types the user name and password into the login form as a keyboard would, then presses Login.</summary>
    public static void TypeAndLogIn(string user, string password)
    {
        foreach (var (field, text) in new[] { (LoginField, user), (PasswordField, password) })
        {
            UnityEngine.EventSystems.StandInPointer.Click(field.gameObject);
            field.StandInType(new string('\b', field.text.Length) + text);
        }
        UnityEngine.EventSystems.StandInPointer.Click(LoginButton.gameObject);
    }

    static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}

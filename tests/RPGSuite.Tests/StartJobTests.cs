/*
 * Drives the start-up jobs the way a user would, from the scenes that StartSession's constructor
 * sets up through to the character selection. Each test types into the login form or issues Do
 * commands, then uses Run to spin frames until the expected screen, hint window or log line
 * appears. Results are read from the log entries, from the hint window's private text, from
 * Application.StandInOpenedUrls and from files under _data. Some state outlives a single test: the
 * users.json of TestCloud.Server, DataManager.CustomPath and the static player. A few tests
 * therefore add data only when it is missing, and they close every extra DataManager they open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using Newtonsoft.Json.Linq;
using RPGSuiteCloud;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>
    /// The jobs from start-up to the character selection screen, run from the start's scenes on the
    /// stand-in frame loop against the in-process stand-in server.
    /// </summary>
    public class StartJobTests : StartSession
    {
        /// <summary>
        /// The launcher is a shell script that appends to a marker file, so the marker's existence
        /// is the proof that it ran. The stamp holds Unix seconds, and each LauncherChecker is
        /// built once against an old stamp and once against a fresh one.
        /// </summary>
        [Fact]
        public void LauncherCheckerStartsTheLauncherOnlyWhenItsStampIsOld()
        {
            // _data/config is the folder the base constructor puts in XDG_CONFIG_HOME, so the
            // config tree is built under it.
            var apps = Path.Combine(_data, "config", "TorbeLio");
            var launcher = Path.Combine(_data, "launcher");
            Directory.CreateDirectory(Path.Combine(apps, "Apps"));
            Directory.CreateDirectory(launcher);
            var marker = Path.Combine(launcher, "ran");
            var program = Path.Combine(launcher, "RPG Suite.app");
            File.WriteAllText(program, "#!/bin/sh\necho ran >> '" + marker + "'\n");
            // Without the execute bit the script could not be started, and the first assertion
            // would time out.
            File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            File.WriteAllText(Path.Combine(apps, "LauncherPath.txt"), launcher);
            var stamp = Path.Combine(apps, "Apps", "LastLauncherRun.txt");

            // 61 * 60 = 3660 seconds back, just over an hour before now.
            File.WriteAllText(stamp, (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 61 * 60).ToString());
            new LauncherChecker();
            // Polls for up to 5000 ms, because nothing here waits for the launch to finish.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists(marker), 5000));

            File.Delete(marker);
            File.WriteAllText(stamp, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            new LauncherChecker();
            // A negative result can only be checked after a fixed wait; 500 ms gives a wrongly
            // started launcher time to leave its marker.
            System.Threading.Thread.Sleep(500);
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void TooShortFieldsGiveAHintAndNoLogin()
        {
            // A one-character username is enough to get the hint; the log must also lack "CUSTOM
            // PATH", which is taken to mean no login began.
            StartScenes.TypeAndLogIn("t", TestCloud.Password);
            Assert.Equal("Please enter username and password!", HintShown());
            Assert.DoesNotContain("CUSTOM PATH", Logged());
        }

        [Fact]
        public void ReturnInTheFormLogsIn()
        {
            Do("type _login " + TestCloud.User);
            Do("type _password " + TestCloud.Password);
            // Return is held down for one frame while the login is loading; the single
            // DataManager.CustomPath entry below shows that the extra press does not start a
            // second login.
            Input.StandInPress(KeyCode.Return);   // again while the login loads
            HeadlessPlayer.Frame();
            Input.StandInRelease(KeyCode.Return);
            Assert.True(Run(() => On(ScreenID.CharacterSelection)), Logged());
            Assert.Single(HeadlessPlayer.LogEntries(), e => e.message.StartsWith("DataManager.CustomPath"));
        }

        [Fact]
        public void ALoginWhileAnotherDataManagerIsOpenShowsTheOtherAppPopupAndFreesTheForm()
        {
            // A second DataManager, logged in under its own CustomPath, stays open throughout the
            // form's login. The finally block closes it so that later tests can log in.
            DataManager.CustomPath = Path.Combine(_data, "other");
            DataManager other = null;
            DataManager.LogIn(new ClientSettings { LogonType = LogonType.WordPress, WordPressUsername = TestCloud.User, WordPressPassword = TestCloud.Password }, (d, r, f) => other = d);
            try
            {
                StartScenes.TypeAndLogIn(TestCloud.User, TestCloud.Password);
                var panel = UnityEngine.Object.FindObjectOfType<LoginPanelVC>();
                // The login panel's canvas being switched off within 10 s is the sign that the
                // popup appeared and the form was released.
                Assert.True(Run(() => !panel.mainCanvas.enabled, 10), Logged());
                Assert.True(App.InputEnabled);
            }
            finally { other.OnClosing(); }
        }

        [Fact]
        public void WrongPasswordShowsTheFeedbackInARedHintAndTheNextLoginIsReadyOnce()
        {
            StartScenes.TypeAndLogIn(TestCloud.User, "wrong password");
            Assert.Equal("Login failed. Please check your username and password.", HintShown());
            Assert.True(On(ScreenID.Login));
            Assert.True(App.InputEnabled);
            // The hint has to be closed before the next login; exactly one "Creating new DM
            // adapter!" across both attempts shows the failed attempt left no adapter behind.
            Do("call HintModalWindow.CloseWindow");
            LogIn();
            Assert.Single(HeadlessPlayer.LogEntries(), e => e.message == "Creating new DM adapter!");
        }

        [Fact]
        public void GoodLogInSyncsStoresTheCredentialsAndListsTheCharacters()
        {
            // The character is saved through a separate DataManager in _data/seed, so the listing
            // can only get it from the cloud sync.
            SeedCharacter("Jamison");
            LogIn();
            Assert.Equal("Almost done... Please purchase the DCS. Your support helps. Thank you!", HintShown());
            Assert.Contains("http://store.example/shop/digital-character-sheet-dcs/", Application.StandInOpenedUrls);
            Assert.Equal(new[] { "human" }, RemoteAddressableManager.Instance.Labels);
            var listing = UnityEngine.Object.FindObjectOfType<CharacterSelectionListingVC>();
            // The listing keeps its characters in the private _characters field, which is read
            // through reflection.
            Assert.Equal(new[] { "Jamison" }, Get<List<Character>>(listing, "_characters").Select(c => c.Name));
            Assert.True(FreeVersionCanvasController.Instance.gameObject.activeInHierarchy);
            Do("click Free Version Canvas/introPanel/Buy");
            Assert.Contains("http://shop.example/shop/complete-core-package/", Application.StandInOpenedUrls);

            // Start resets the player and builds the scenes again; the form then comes up filled
            // from the stored credentials.
            Start();
            Assert.Equal(TestCloud.User, StartScenes.LoginField.text);
            Assert.Equal(TestCloud.Password, StartScenes.PasswordField.text);
        }

        [Fact]
        public void TooOldAppVersionIsRefusedAndForgetsTheCredentials()
        {
            var users = Path.Combine(TestCloud.Server.DataFolder, "users.json");
            var list = JArray.Parse(File.ReadAllText(users));
            // users.json is shared by every test in the Cloud collection, so "veteran" (minimum
            // version 9.0) is added only once.
            if (!list.Any(u => (string)u["username"] == "veteran"))
            {
                list.Add(new JObject { ["id"] = "1002", ["username"] = "veteran", ["password"] = TestCloud.Password, ["minimum_game_version_supported"] = 9.0 });
                File.WriteAllText(users, list.ToString());
            }
            StartScenes.TypeAndLogIn("veteran", TestCloud.Password);
            Assert.Equal("Please update! Login at store.example to download a new version.", HintShown());
            Assert.Contains("https://store.example/Download/", Application.StandInOpenedUrls);
            Assert.True(On(ScreenID.Login));
            // After the refusal, credentials.dat must not be left in persistentDataPath.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "credentials.dat")));
        }

        [Fact]
        public void LogInOnAMachineWritingADecimalCommaReadsTheAppVersion()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // fr-FR formats decimals with a comma; the culture is restored in finally so later
            // tests on this thread do not run under it.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try { LogIn(); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Assert.Contains("Logged In!", Logged());
        }

        [Fact]
        public void NavigationStacksModalsAndGoesThroughTheLoadingScene()
        {
            LogIn();
            // The hint left by the login is closed first, so the counts below start from zero.
            Run(() => UnityEngine.Object.FindObjectOfType<HintModalWindow>() != null, 5);
            UnityEngine.Object.FindObjectOfType<HintModalWindow>().CloseWindow();
            HeadlessPlayer.RunFrames(5);
            int Hints() => UnityEngine.Object.FindObjectsOfType<HintModalWindow>().Length;
            Assert.Equal(0, Hints());

            // Expected counts: a plain show gives 1; NEXT while one is open queues it, still 1;
            // ON_TOP adds one, 2; CLOSE_PREVIOUS swaps the top window, still 2; Escape closes the
            // top one, 1.
            Navigation.ShowModalWindow(ModalID.HINT);
            Navigation.ShowModalWindow(ModalID.HINT, null, ModalWindowMode.NEXT);
            Assert.Equal(1, Hints());
            Navigation.ShowModalWindow(ModalID.HINT, null, ModalWindowMode.ON_TOP);
            Assert.Equal(2, Hints());
            Navigation.ShowModalWindow(ModalID.HINT, null, ModalWindowMode.CLOSE_PREVIOUS);
            HeadlessPlayer.RunFrames(5);
            Assert.Equal(2, Hints());
            Input.StandInPress(KeyCode.Escape);
            HeadlessPlayer.RunFrames(1);
            Input.StandInRelease(KeyCode.Escape);
            HeadlessPlayer.RunFrames(5);
            Assert.Equal(1, Hints());
            UnityEngine.Object.FindObjectOfType<HintModalWindow>().CloseWindow();
            HeadlessPlayer.RunFrames(5);
            Assert.Equal(0, Hints());

            var scenes = new List<string>();
            // Every scene that loads is recorded, so the GoTo must load "Loading" before "Sheet".
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => scenes.Add(scene.name);
            Navigation.GoTo(ScreenID.Sheet);
            Assert.True(Run(() => On(ScreenID.Sheet)), Logged());
            Assert.Equal(new[] { "Loading", "Sheet" }, scenes);
        }

        [Fact]
        public void StoreListsTheShopsSoftwareWithNoneOwned()
        {
            LogIn();
            var store = StartMenuInitializer.Instance.store;
            Do("click storeButton");
            // Ids are sorted before comparing, because the order of the squares is not fixed.
            Assert.Equal(new int?[] { 501, 502 }, store.productSquares.Select(s => s.product.id).OrderBy(i => i));
            Assert.All(store.productSquares, s => Assert.False(s.purchasedMark.activeSelf));
            Assert.False(store.infoPanelPurchased.gameObject.activeSelf);
        }

        [Fact]
        public void FileLoggerWritesItsFile()
        {
            Log.Debug("A line for the file");
            HeadlessPlayer.RunFrames(3);
            var file = Path.Combine(_data, "config", "TorbeLio", "DCSDebugLog.txt");
            // Quitting and running two more frames comes before reading the file, so the logged
            // line has been written by then.
            Application.Quit();
            HeadlessPlayer.RunFrames(2);
            Assert.Contains("A line for the file", File.ReadAllText(file));
        }

        [Fact]
        public void ExitFromTheSelectionClosesTheDataManagerAndQuits()
        {
            LogIn();
            UnityEngine.Object.FindObjectOfType<CharacterSelectionListingVC>().OnExitBtn();
            HeadlessPlayer.RunFrames(2);
            // A fresh DataManager login succeeding after the exit shows that the exit closed the
            // previous one; this one is closed again at once.
            Assert.True(HeadlessPlayer.HasQuit);
            DataManager again = null;
            DataManager.LogIn(new ClientSettings { LogonType = LogonType.WordPress, WordPressUsername = TestCloud.User, WordPressPassword = TestCloud.Password }, (d, r, f) => again = d);
            Assert.NotNull(again);
            again.OnClosing();
        }
    }
}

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
    /// A run of the start: its scenes on the stand-in frame loop, against the in-process stand-in server, in a
    /// data folder of its own; the jobs' tests derive from it and drive it as the user does.
    /// </summary>
    [Collection("Cloud")]
    public abstract class StartSession : IDisposable
    {
        // Left in the temp folder: a login thread may still be syncing into it.
        protected readonly string _data = Path.Combine(Path.GetTempPath(), "rpgsuite-start-" + Guid.NewGuid().ToString("N"));

        protected StartSession()
        {
            var url = TestCloud.Server.Url;
            Api.SetProvider(ApiProviderType.RestSharp);
            Environment.SetEnvironmentVariable("RPGSUITE_SHOP_URL", url + "/wp-json/wc/v1/");
            Environment.SetEnvironmentVariable("RPGSUITE_ASSETS_URL", url);
            Environment.SetEnvironmentVariable("RPGSUITE_MAP_URL", url);
            Environment.SetEnvironmentVariable("RPGSUITE_DATA", _data);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(_data, "config")).FullName);
            Start();
        }

        public void Dispose()
        {
            Application.Quit();
            HeadlessPlayer.RunFrames(2);
            HeadlessPlayer.Reset();
            var open = typeof(DataManager).GetProperty("Current", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) as DataManager;
            open?.OnClosing();
        }

        protected static void Start()
        {
            HeadlessPlayer.Reset();
            HeadlessPlayer.Quiet = true;
            StartScenes.SetUp();
            Assert.True(Run(() => StartScenes.LoginField != null && StartScenes.LoginField.gameObject.activeInHierarchy));
        }

        /// <summary>Runs frames, letting real time pass for the server and the login thread, until done.</summary>
        protected static bool Run(Func<bool> done, int seconds = 30)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < until)
            {
                HeadlessPlayer.Frame();
                System.Threading.Thread.Sleep(1);
            }
            return done();
        }

        protected static NavigationManager Navigation => NavigationManager._instance;
        protected static bool On(ScreenID id) => Navigation != null && Navigation.CurrentScreenId == id;
        protected static string Logged() => string.Join("\n", HeadlessPlayer.LogEntries().Select(e => e.message));
        protected static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        protected static string HintShown()
        {
            Run(() => UnityEngine.Object.FindObjectOfType<HintModalWindow>() != null, 10);
            var hint = UnityEngine.Object.FindObjectOfType<HintModalWindow>();
            return hint == null ? null : Get<Text>(hint, "hintText").text;
        }

        protected static void LogIn(string user = TestCloud.User)
        {
            StartScenes.TypeAndLogIn(user, TestCloud.Password);
            Assert.True(Run(() => On(ScreenID.CharacterSelection)), Logged());
        }

        /// <summary>A character saved in the user's cloud by the program's own DataManager.</summary>
        protected void SeedCharacter(string name, string user = TestCloud.User, Action<DataManager, Character> shape = null)
        {
            DataManager dm = null;
            DataManager.CustomPath = Path.Combine(_data, "seed");
            DataManager.LogIn(new ClientSettings { LogonType = LogonType.WordPress, WordPressUsername = user, WordPressPassword = TestCloud.Password }, (d, r, f) => dm = d);
            var character = Character.BlankCharacter;
            character.Name = name;
            shape?.Invoke(dm, character);
            dm.Save(character);
            dm.OnClosing();
        }

        static int _users;
        /// <summary>A user of its own in the stand-in server's users file, with no characters yet; returns its name and id.</summary>
        protected static (string name, string id) NewUser()
        {
            var users = Path.Combine(TestCloud.Server.DataFolder, "users.json");
            var list = JArray.Parse(File.ReadAllText(users));
            var id = (2000 + list.Count + ++_users).ToString();
            list.Add(new JObject { ["id"] = id, ["username"] = "user" + id, ["password"] = TestCloud.Password, ["minimum_game_version_supported"] = 3.0 });
            File.WriteAllText(users, list.ToString());
            return ("user" + id, id);
        }

        /// <summary>A command typed into the start, as the user types it (see Commands); returns what it printed.</summary>
        protected static string Do(string command) => Commands.Run(command);
    }
}

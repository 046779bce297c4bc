// Tests of the app's UI pieces on the stand-in frame loop: TableVC fed by CharacterSelectionListingVC, and the
// description and alert modal windows shown through the start's NavigationManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using _scripts.character_sheet.modal_windows.alert;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace RPGSuite.Tests
{
    /// <summary>
    /// Sharing the "Cloud" collection with StartSession keeps xUnit from running these tests
    /// alongside those, since both use TestCloud and the static HeadlessPlayer.
    /// </summary>
    [Collection("Cloud")]
    public class UiTests : IDisposable
    {
        /// <summary>
        /// Each instance gets a folder of its own; Dispose deletes it and ignores an IOException.
        /// </summary>
        readonly string _data = Path.Combine(Path.GetTempPath(), "rpgsuite-ui-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by StartApp, so Dispose quits the app only in tests that started it.
        /// </summary>
        bool _started;

        public UiTests() { HeadlessPlayer.Reset(); HeadlessPlayer.Quiet = true; }

        public void Dispose()
        {
            // Quitting and running two frames before Reset lets the started scenes close.
            if (_started) { Application.Quit(); HeadlessPlayer.RunFrames(2); }
            HeadlessPlayer.Reset();
            try { Directory.Delete(_data, true); } catch (IOException) { }
        }

        static FieldInfo Field(Type t, string name)
        {
            // DeclaredOnly makes each pass look at one type, so the loop walks up the base types
            // to find private fields declared there; if no type has the field,
            // MissingFieldException is thrown.
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(name);
        }
        static void Set(object target, string name, object value) => Field(target.GetType(), name).SetValue(target, value);
        static T Get<T>(object target, string name) => (T)Field(target.GetType(), name).GetValue(target);

        // ---- TableVC, fed as the character selection feeds it ----

        static List<Character> Characters(string prefix, int n) =>
            Enumerable.Range(0, n).Select(i => { var c = Character.BlankCharacter; c.Name = prefix + i; return c; }).ToList();

        /// <summary>The character listing of the Profile scene as the start builds it, showing rows A0..A9.</summary>
        (CharacterSelectionListingVC listing, TableVC table, ScrollRect scroll) Listing()
        {
            StartApp();
            var listing = Object.FindObjectOfType<CharacterSelectionListingVC>(true);
            // The listing's parent screen is inactive on the Login screen, and it is activated so
            // the table can lay out its cells.
            listing.transform.parent.gameObject.SetActive(true);   // its screen, shown
            var table = Get<TableVC>(listing, "_table");
            // Replacing the private data source with ten characters and calling ReloadData feeds
            // the table as the selection screen does.
            Set(listing, "_characters", Characters("A", 10));
            table.ReloadData();
            return (listing, table, table.GetComponent<ScrollRect>());
        }
        static string Shown(TableVC table, int section) => Get<Text>(table.GetCellAtSection(section), "_name").text;

        [Fact]
        public void TableShowsTheDataSourcesRowsAndReusesCellsOnScrollAndReload()
        {
            // Ten rows of 120 make 1200 of content; a 960-high viewport shows 960 / 120 = 8 rows,
            // so rows 0..7 have cells and row 8 has none.
            var (listing, table, scroll) = Listing();   // cells 120 high in a 960 high viewport
            Assert.Equal(1200f, scroll.content.rect.height);
            Assert.Equal((0, 8), (table.VisibleSectionRange.from, table.VisibleSectionRange.count));
            Assert.Equal(new[] { "A0", "A1", "A2" }, Enumerable.Range(0, 3).Select(s => Shown(table, s)));
            Assert.Null(table.GetCellAtSection(8));
            var first = table.GetCellAtSection(0);

            // 1200 - 960 = 240 of the content is hidden, and 0.5 moves the view down by 120,
            // exactly one row, so rows 1..8 show. The cell of row 0 is reused for row 8, and its
            // Index becomes 8.
            scroll.verticalNormalizedPosition = 0.5f;   // 120 of the 240 hidden: rows 1..8
            Assert.Equal((1, 8), (table.VisibleSectionRange.from, table.VisibleSectionRange.count));
            Assert.Null(table.GetCellAtSection(0));
            Assert.Same(first, table.GetCellAtSection(8));
            Assert.Equal("A8", Shown(table, 8));
            Assert.Equal(8, first.Index);
            Assert.Equal(8, scroll.content.childCount);   // no cell made anew

            // Two rows make 2 * 120 = 240 of content. All eight cells remain children, but
            // GetComponentsInChildren skips inactive objects, so only the two cells in use are
            // found.
            Set(listing, "_characters", Characters("B", 2));
            table.ReloadData();
            Assert.Equal(240f, scroll.content.rect.height);
            Assert.Equal((0, 2), (table.VisibleSectionRange.from, table.VisibleSectionRange.count));
            Assert.Equal(new[] { "B0", "B1" }, Enumerable.Range(0, 2).Select(s => Shown(table, s)));
            Assert.Null(table.GetCellAtSection(2));
            Assert.Equal(8, scroll.content.childCount);   // no cell made anew
            Assert.Equal(2, scroll.content.GetComponentsInChildren<CharacterSelectionTableCellVC>().Length);
        }





        // ---- modal windows through the start's NavigationManager ----

        NavigationManager StartApp()
        {
            // Sets the same service and data variables as StartSession, then runs frames for up to
            // 30 s until the Login screen is current.
            var url = TestCloud.Server.Url;
            Environment.SetEnvironmentVariable("RPGSUITE_SHOP_URL", url + "/wp-json/wc/v1/");
            Environment.SetEnvironmentVariable("RPGSUITE_ASSETS_URL", url);
            Environment.SetEnvironmentVariable("RPGSUITE_MAP_URL", url);
            Environment.SetEnvironmentVariable("RPGSUITE_DATA", _data);
            _started = true;
            StartScenes.SetUp();
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!(NavigationManager._instance != null && NavigationManager._instance.CurrentScreenId == ScreenID.Login) && DateTime.UtcNow < until)
            {
                HeadlessPlayer.Frame();
                Thread.Sleep(1);
            }
            Assert.Equal(ScreenID.Login, NavigationManager._instance.CurrentScreenId);
            return NavigationManager._instance;
        }

        /// <summary>
        /// Adapts a setup typed for the window to the Action&lt;ModalWindow&gt; that
        /// ShowModalWindow takes; the cast throws if the window is of another type.
        /// </summary>
        static Action<ModalWindow> Setup<T>(string title, string text, Action<T, string, string> setup) where T : ModalWindow =>
            w => setup((T)w, title, text);

        [Fact]
        public void DescriptionWindowComesFromItsPrefabShowsTheTextAndCloses()
        {
            var nav = StartApp();
            nav.ShowModalWindow(ModalID.DESCRIPTION, Setup<DescriptionModalWindow>("Notes", "Met on Regina.", (w, a, b) => w.Setup(a, b)));
            var window = Object.FindObjectOfType<DescriptionModalWindow>();
            Assert.NotNull(window);
            Assert.StartsWith("Description Modal Window", window.name);
            // The window is placed beside the current screen, under the same parent.
            Assert.Same(nav.CurrentScreen.transform.parent, window.transform.parent);
            Assert.Equal(("Notes", "Met on Regina."), (Get<Text>(window, "titleText").text, Get<Text>(window, "descriptionText").text));

            window.CloseWindow();
            HeadlessPlayer.Frame();
            // Unity's == treats a destroyed object as null, so one frame after CloseWindow the
            // window reads as null.
            Assert.True(window == null && App.InputEnabled);
        }

        [Fact]
        public void ScreenSetupRunsBeforeTheTransitionEnds()
        {
            var nav = StartApp();
            var seen = ScreenID.None;
            // The callback records CurrentScreenId while the screen is being set up, so it still
            // reads Login; once GoTo returns, CharacterSelection is current.
            nav.GoTo(ScreenID.CharacterSelection, screen => seen = nav.CurrentScreenId);
            Assert.Equal(ScreenID.Login, seen);
            Assert.Equal(ScreenID.CharacterSelection, nav.CurrentScreenId);
        }

        [Fact]
        public void AlertShownWithNextWaitsUntilTheOpenWindowCloses()
        {
            var nav = StartApp();
            nav.ShowModalWindow(ModalID.DESCRIPTION, Setup<DescriptionModalWindow>("Notes", "first", (w, a, b) => w.Setup(a, b)));
            // With NEXT, the alert waits in a queue while the description window is open, so no
            // alert exists yet.
            nav.ShowModalWindow(ModalID.ALERT, Setup<AlertModalWindow>("Export Succeeded", "Your character exported successfully.",
                (w, a, b) => w.Setup(a, b)), ModalWindowMode.NEXT);
            Assert.Null(Object.FindObjectOfType<AlertModalWindow>());

            // Closing the description window brings the alert up at once; the description window
            // itself is gone only after the next frame.
            Object.FindObjectOfType<DescriptionModalWindow>().OnCloseBtn();
            var alert = Object.FindObjectOfType<AlertModalWindow>();
            Assert.NotNull(alert);
            Assert.StartsWith("AlertModalWindow", alert.name);
            Assert.Equal(("Export Succeeded", "Your character exported successfully."),
                (Get<Text>(alert, "titleText").text, Get<Text>(alert, "messageText").text));
            HeadlessPlayer.Frame();
            Assert.Null(Object.FindObjectOfType<DescriptionModalWindow>());

            alert.OnCloseBtn();
            HeadlessPlayer.Frame();
            Assert.True(alert == null);
        }
    }
}

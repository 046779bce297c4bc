// Tests of the app's UI pieces on the stand-in frame loop: TableVC fed by CharacterSelectionListingVC, the Colored*
// widgets with their colour schemes (one driven by a DOTween delay), and the description and alert modal windows
// shown through the start's NavigationManager.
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
    [Collection("Cloud")]
    public class UiTests : IDisposable
    {
        readonly string _data = Path.Combine(Path.GetTempPath(), "rpgsuite-ui-" + Guid.NewGuid().ToString("N"));
        bool _started;

        public UiTests() { HeadlessPlayer.Reset(); HeadlessPlayer.Quiet = true; }

        public void Dispose()
        {
            if (_started) { Application.Quit(); HeadlessPlayer.RunFrames(2); }
            HeadlessPlayer.Reset();
            try { Directory.Delete(_data, true); } catch (IOException) { }
        }

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(name);
        }
        static void Set(object target, string name, object value) => Field(target.GetType(), name).SetValue(target, value);
        static T Get<T>(object target, string name) => (T)Field(target.GetType(), name).GetValue(target);
        static Color C(UIColor c) => UIColorValues.Color(c);
        static Text Label(Component parent, string name)
        { var text = new GameObject(name).AddComponent<Text>(); text.transform.SetParent(parent.transform, false); return text; }

        // ---- TableVC, fed as the character selection feeds it ----

        static List<Character> Characters(string prefix, int n) =>
            Enumerable.Range(0, n).Select(i => { var c = Character.BlankCharacter; c.Name = prefix + i; return c; }).ToList();

        /// <summary>A character listing whose cells are 100 high in a 250 high viewport, showing rows A0..A9.</summary>
        static (CharacterSelectionListingVC listing, TableVC table, ScrollRect scroll) Listing()
        {
            var listing = new GameObject("Character Listing").AddComponent<CharacterSelectionListingVC>();
            var table = Get<TableVC>(listing, "_table");
            var prefab = Get<CharacterSelectionTableCellVC>(listing, "cellPrefab");
            Set(prefab, "_name", Label(prefab, "Name"));   // the prefab's own name label
            ((RectTransform)prefab.transform).sizeDelta = new Vector2(300, 100);
            var scroll = table.GetComponent<ScrollRect>();
            scroll.viewport.sizeDelta = new Vector2(300, 250);
            Set(listing, "_characters", Characters("A", 10));
            table.ReloadData();
            return (listing, table, scroll);
        }
        static string Shown(TableVC table, int section) => Get<Text>(table.GetCellAtSection(section), "_name").text;

        [Fact]
        public void TableShowsTheDataSourcesRowsAndReusesCellsOnScrollAndReload()
        {
            var (listing, table, scroll) = Listing();
            Assert.Equal(1000f, scroll.content.rect.height);
            Assert.Equal((0, 3), (table.VisibleSectionRange.from, table.VisibleSectionRange.count));
            Assert.Equal(new[] { "A0", "A1", "A2" }, Enumerable.Range(0, 3).Select(s => Shown(table, s)));
            Assert.Null(table.GetCellAtSection(3));
            var first = table.GetCellAtSection(0);

            scroll.verticalNormalizedPosition = 0.8f;   // 150 of the 750 hidden: rows 1..3
            Assert.Equal((1, 3), (table.VisibleSectionRange.from, table.VisibleSectionRange.count));
            Assert.Null(table.GetCellAtSection(0));
            Assert.Same(first, table.GetCellAtSection(3));
            Assert.Equal("A3", Shown(table, 3));
            Assert.Equal(3, first.Index);
            Assert.Equal(3, scroll.content.childCount);   // no cell made anew

            Set(listing, "_characters", Characters("B", 2));
            table.ReloadData();
            Assert.Equal(200f, scroll.content.rect.height);
            Assert.Equal((0, 2), (table.VisibleSectionRange.from, table.VisibleSectionRange.count));
            Assert.Equal(new[] { "B0", "B1" }, Enumerable.Range(0, 2).Select(s => Shown(table, s)));
            Assert.Null(table.GetCellAtSection(2));
            Assert.Equal(3, scroll.content.childCount);   // no cell made anew
            Assert.Equal(2, scroll.content.GetComponentsInChildren<CharacterSelectionTableCellVC>().Length);
        }

        [Fact]
        public void TableKeepsOneSectionSelectedAtATime()
        {
            var (_, table, _) = Listing();
            var events = new List<(int, bool)>();
            table.SectionSelectionChanged.AddListener((cell, on) => events.Add((cell.Index.Value, on)));
            TableCellVC cell0 = table.GetCellAtSection(0), cell2 = table.GetCellAtSection(2);
            cell0.Toggle.isOn = true;
            cell2.Toggle.isOn = true;
            Assert.False(cell0.Toggle.isOn);
            Assert.True(cell2.Toggle.isOn);
            cell2.Toggle.isOn = false;
            Assert.Equal(new[] { (0, true), (0, false), (2, true), (2, false) }, events);
            Assert.DoesNotContain(Enumerable.Range(0, 3), s => table.GetCellAtSection(s).Toggle.isOn);
        }

        // ---- colour schemes and the Colored* widgets ----

        [Fact]
        public void ColoredButtonTakesItsSchemesColoursForEachPointerState()
        {
            var go = new GameObject("Button");
            var label = Label(go.transform, "Label");
            var button = go.AddComponent<ColoredButton>();
            Set(Get<SelectableColorScheme>(button, "_scheme"), "_backgroundOffColor", UIColor.VIOLET);
            var image = go.GetComponent<Image>();
            var data = new PointerEventData(null);
            HeadlessPlayer.Frame();
            Assert.Equal(Selectable.Transition.None, go.GetComponent<Button>().transition);
            Assert.Equal((C(UIColor.VIOLET), C(UIColor.BLUE_LIGHT)), (image.color, label.color));

            ((IPointerEnterHandler)button).OnPointerEnter(data);
            HeadlessPlayer.Frame();
            Assert.Equal((C(UIColor.BLUE_LIGHT), C(UIColor.NAVY)), (image.color, label.color));
            ((IPointerDownHandler)button).OnPointerDown(data);
            HeadlessPlayer.Frame();
            Assert.Equal(C(UIColor.YELLOW), image.color);
            ((IPointerUpHandler)button).OnPointerUp(data);
            HeadlessPlayer.Frame();
            Assert.Equal(C(UIColor.YELLOW), image.color);
            HeadlessPlayer.RunFrames(10);
            Assert.Equal(C(UIColor.BLUE_LIGHT), image.color);
            ((IPointerExitHandler)button).OnPointerExit(data);
            HeadlessPlayer.RunFrames(10);
            Assert.Equal(C(UIColor.VIOLET), image.color);

            go.GetComponent<Button>().interactable = false;
            HeadlessPlayer.Frame();
            Assert.Equal((C(UIColor.BLUE_MUTED), C(UIColor.NAVY)), (image.color, label.color));
        }

        [Fact]
        public void ColoredTextAndNumberFollowTheirTextSchemes()
        {
            GameObject textGo = new GameObject("Text"), numberGo = new GameObject("Number");
            Text text = Label(textGo.transform, "Value"), number = Label(numberGo.transform, "Value");
            textGo.AddComponent<ColoredText>();
            var colored = numberGo.AddComponent<ColoredNumber>();
            var scheme = Get<TextColorScheme>(colored, "_scheme");
            Set(scheme, "_positiveTreshold", 5);
            Set(scheme, "_backgroundNoTextColor", UIColor.BLACK);
            HeadlessPlayer.Frame();
            Assert.Equal(C(UIColor.BLUE_MUTED), text.color);
            Assert.Equal((C(UIColor.BLACK), C(UIColor.BLUE_MUTED)), (numberGo.GetComponent<Image>().color, number.color));

            text.text = "Regina";
            var states = new List<Color>();
            foreach (var value in new[] { "3", "5", "-1", "0" })
            {
                number.text = value;
                HeadlessPlayer.Frame();
                states.Add(number.color);
            }
            Assert.Equal(C(UIColor.BLUE_LIGHT), text.color);
            Assert.Equal(new[] { C(UIColor.BLUE_LIGHT), C(UIColor.GREEN), C(UIColor.RED), C(UIColor.BLUE_LIGHT) }, states);
            Assert.Equal(C(UIColor.BLUE_DARK), numberGo.GetComponent<Image>().color);
        }

        [Fact]
        public void ColoredSelectableKeepsThePressHighlightUntilItsTweenDelayHasPassed()
        {
            var go = new GameObject("Selectable");
            var image = go.AddComponent<Image>();
            var label = Label(go.transform, "Label");
            go.AddComponent<Button>();
            var vc = go.AddComponent<ColoredSelectableVC>();
            Assert.Equal((C(UIColor.BLUE_DARK), C(UIColor.BLUE_LIGHT)), (image.color, label.color));

            var data = new PointerEventData(null);
            vc.OnPointerDown(data);
            Assert.Equal((C(UIColor.YELLOW), C(UIColor.NAVY)), (image.color, label.color));
            vc.OnPointerUp(data);
            HeadlessPlayer.RunFrames(5);   // 0.083 s of the 0.1 s delay
            Assert.Equal(C(UIColor.YELLOW), image.color);
            HeadlessPlayer.RunFrames(2);
            Assert.Equal((C(UIColor.BLUE_DARK), C(UIColor.BLUE_LIGHT)), (image.color, label.color));
        }

        // ---- modal windows through the start's NavigationManager ----

        NavigationManager StartApp()
        {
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

        // The prefab stand-in gives both labels one Text; the prefab's title has its own.
        static Action<ModalWindow> Setup<T>(string title, string text, Action<T, string, string> setup) where T : ModalWindow =>
            w => { Set(w, "titleText", Label(w, "Title")); setup((T)w, title, text); };

        [Fact]
        public void DescriptionWindowComesFromItsPrefabShowsTheTextAndCloses()
        {
            var nav = StartApp();
            nav.ShowModalWindow(ModalID.DESCRIPTION, Setup<DescriptionModalWindow>("Notes", "Met on Regina.", (w, a, b) => w.Setup(a, b)));
            var window = Object.FindObjectOfType<DescriptionModalWindow>();
            Assert.NotNull(window);
            Assert.StartsWith("Description Modal Window", window.name);
            Assert.Same(nav.CurrentScreen.transform.parent, window.transform.parent);
            Assert.Equal(("Notes", "Met on Regina."), (Get<Text>(window, "titleText").text, Get<Text>(window, "descriptionText").text));

            window.CloseWindow();
            HeadlessPlayer.Frame();
            Assert.True(window == null && App.InputEnabled);
        }

        [Fact]
        public void AlertShownWithNextWaitsUntilTheOpenWindowCloses()
        {
            var nav = StartApp();
            nav.ShowModalWindow(ModalID.DESCRIPTION, Setup<DescriptionModalWindow>("Notes", "first", (w, a, b) => w.Setup(a, b)));
            nav.ShowModalWindow(ModalID.ALERT, Setup<AlertModalWindow>("Export Succeeded", "Your character exported successfully.",
                (w, a, b) => w.Setup(a, b)), ModalWindowMode.NEXT);
            Assert.Null(Object.FindObjectOfType<AlertModalWindow>());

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

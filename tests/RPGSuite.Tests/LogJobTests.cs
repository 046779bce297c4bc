/*
 * Drives the log side of a loaded character's sheet with scripted UI commands, then checks the
 * sheet's show output and the character file saved in the test cloud. The constructor logs in,
 * dismisses the opening hint and loads a character, so each test starts on a sheet that has
 * reached the SKILLS tab. Tests type, click and call handlers in the order a user would. Saved
 * quits the app, so a test that calls it must call it last. The Character property reads the
 * shared data model, so next-day tests can set injuries and states on it directly before pressing
 * the button.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ManualHealthState = com.torbelio.Traveller.DataModel.ManualHealthState;

namespace RPGSuite.Tests
{
    /// <summary>
    /// The log side of the sheet (career, contacts, journal and notes, finances, date and next day, worlds), driven
    /// from the start as the user drives it, on a character opened from the selection screen.
    /// </summary>
    public class LogJobTests : StartSession
    {
        /// <summary>
        /// xUnit builds a new instance for every Fact, so every test repeats this login and
        /// character load rather than sharing one sheet.
        /// </summary>
        public LogJobTests()
        {
            LogIn();
            Do("call HintModalWindow.CloseWindow");
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            // The SKILLS tab message in the log marks the load as finished; the log is passed as
            // the failure message so a stalled load shows what happened.
            Assert.True(Run(() => Logged().Contains("switching tab to: SKILLS")), Logged());
        }

        /// <summary>
        /// Expression-bodied, so the data model is requested again on each access and always
        /// reflects the character currently loaded.
        /// </summary>
        static _scripts.data_source.data_models.CharacterDM Character => Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel()).Character;

        /// <summary>The user closes the app; the character's file in the user's cloud, once it holds the text.</summary>
        static string Saved(string text)
        {
            // The path is built from the test server's data folder, the user's id and the
            // character's id, and it is built before the quit command is sent.
            var file = Path.Combine(TestCloud.Server.DataFolder, "assets", TestCloud.UserId, Character.rawCharacter.Id.ToString());
            Do("quit");
            // The wait is for the text and not just for the file, so an existing file that does
            // not yet hold this test's edits does not pass.
            Assert.True(Run(() => File.Exists(file) && File.ReadAllText(file).Contains(text)), text + " not saved");
            // The raw JSON is returned so callers can either parse it or search it as text.
            return File.ReadAllText(file);
        }

        static void Type(params string[] fields)
        {
            // Fields come as name/value pairs, so the array must hold an even count. For example,
            // Type("_a", "x", "_b", "y") sends "type _a x" and then "type _b y".
            for (int i = 0; i < fields.Length; i += 2) Do("type " + fields[i] + " " + fields[i + 1]);
        }

        [Fact]
        public void CareerTermsAreAddedEditedDeletedAndReadInFull()
        {
            Do("click _buttons/CAREER");
            Do("call CareerListingVC.OnAddBtn");
            Type("_nameInput", "Navy", "_titleInput", "Ensign", "_rankInput", "1");
            Do("call CareerEditorModalWindow.OnApplyBtn");
            Do("call CareerListingVC.OnAddBtn");
            Type("_nameInput", "Scout", "_notesInput", "Surveyed Regina.");
            Do("call CareerEditorModalWindow.OnApplyBtn");
            // Row 01 is the first term added (Navy), so the title edit lands on Navy, whose rank
            // stays 1.
            Do("click _subcells/01");
            Do("call CareerListingVC.OnEditBtn");
            Type("_titleInput", "Lieutenant");
            Do("call CareerEditorModalWindow.OnApplyBtn");
            // Row 02 is Scout, which stays selected for the full-notes view and the delete below.
            Do("click _subcells/02");
            Do("call CareerListingVC.OnFullDescriptionBtn _notesDescription");
            var shown = Do("show");
            // The Rank column shows the title and rank together, for example "Lieutenant 1".
            Assert.Contains("_subcells/01/_columns/Rank: \"Lieutenant 1\"", shown);
            Assert.Contains("descriptionText: \"Surveyed Regina.\"", shown);
            Do("call DescriptionModalWindow.CloseWindow");
            Do("call CareerListingVC.OnDeleteBtn");
            Assert.DoesNotContain("Scout", Do("show"));
            var saved = JObject.Parse(Saved("Lieutenant"));
            // Only the Navy term should remain in the saved CareerHistory array.
            Assert.Equal(new[] { "Navy" }, saved["CareerHistory"].Select(t => (string)t["careerName"]));
        }

        [Fact]
        public void ContactsAreListedByNameEditedAndTheirNotesRead()
        {
            Do("click _buttons/CONTACTS");
            // Zed is added before Anna, so the row order checked below comes from sorting rather
            // than from insertion.
            foreach (var (name, type, place) in new[] { ("Zed", "Rival", "Regina"), ("Anna", "Ally", "Efate") })
            {
                Do("call ContactsListingVC.OnAddBtn");
                Type("_nameInput", name, "_locationInput", place, "_notesInput", name + "'s notes");
                Do("click _typeGroup/" + type);
                Do("call ContactEditorModalWindow.OnApplyBtn");
            }
            // Anna is row 01 even though she was added second, because the list is ordered by
            // name.
            Assert.Contains("_subcells/01/_columns/Name: \"Anna\"", Do("show"));
            // Row 02 is therefore Zed, and the edit, the notes view and the delete all act on him.
            Do("click _subcells/02");
            Do("call ContactsListingVC.OnEditBtn");
            Type("_locationInput", "Rhylanor");
            Do("call ContactEditorModalWindow.OnApplyBtn");
            Do("call ContactsListingVC.OnFullNotesBtn");
            var shown = Do("show");
            Assert.Contains("_subcells/02/_columns/Location: \"Rhylanor\"", shown);
            Assert.Contains("_subcells/02/_columns/Type: \"Rival\"", shown);
            Assert.Contains("descriptionText: \"Zed's notes\"", shown);
            Do("call DescriptionModalWindow.CloseWindow");
            Do("call ContactsListingVC.OnDeleteBtn");
            Assert.DoesNotContain("Zed", Do("show"));
            // The wait uses Anna's notes, which are still present, and then the whole file is
            // checked for Zed's absence.
            Assert.DoesNotContain("Zed", Saved("Anna's notes"));
        }

        [Fact]
        public void JournalEntryKeepsItsPlaceAndPhotosAndTheNotesAreKept()
        {
            // The pick-from-disk calls below run after this variable names the blank image in the
            // test server's data folder.
            Environment.SetEnvironmentVariable("RPGSUITE_PICK", Path.Combine(TestCloud.Server.DataFolder, "blank.png"));
            Do("click _buttons/LOG");
            // An empty journal shows a dash in place of the entry text.
            Assert.Contains("List/_entryText: \"–\"", Do("show"));
            Do("click _buttons/LOG_EDIT");
            Type("_entryTitle", "Arrival", "_entryDay", "12", "_entryYear", "1105", "_notesInput", "Landed.");
            Do("call EntryEditorTabContentVC.OnLocationBtn");
            // The map must exist before the click at a map position, so the test waits for the
            // sector view.
            Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<WorldSelectionScrollableSector>() != null), "no map");
            Do("click Map at 1041 -616");
            Do("call WorldSelectionModalWindow.OnApplyBtn");
            // Two picks are made, one before and one after switching to tab toggle 2. The save
            // check at the end expects exactly two of the five photo slots to be filled.
            Do("call EntryEditorTabContentVC.OnAttachmentBtn");
            Do("call ImageSelectionPanelVC.OnPickFileFromDiskBtn");
            Do("click _tabToggles/2");
            Do("call ImageSelectionPanelVC.OnPickFileFromDiskBtn");
            Do("call ImageSelectionModalWindow.OnApplyBtn");
            Do("call EntryEditorTabContentVC.Save");
            Do("click _buttons/LOG_ENTRY");
            var shown = Do("show");
            // The dropdown label is the day padded to three digits, an en dash, the year, two
            // spaces and then the title.
            Assert.Contains("_entries: dropdown 0 [012–1105  Arrival]", shown);
            Assert.StartsWith("picked", Do("pick _entries 012–1105  Arrival"));
            // The entry text starts with a LOCATION line built from the chosen world and its
            // sector, followed by the typed notes.
            Assert.Contains("_entryText: \"LOCATION: Regina (Spinward Marches)\nLanded.\"", shown);
            Do("click _buttons/NOTES");
            Type("_input", "Owes the broker.");
            // Switching back to LOG follows the notes typing, and Saved then waits for that notes
            // text.
            Do("click _buttons/LOG");
            var entry = JObject.Parse(Saved("Owes the broker."))["Journal"].Single();
            Assert.Equal("Regina", (string)entry["Location"]["world"]["Name"]);
            // The photos are read from the child entry tagged "private".
            var photos = entry["Children"].Single(c => c["Tags"].Any(t => (string)t == "private"))["Contents"];
            Assert.Equal(new[] { true, true, false, false, false }, photos.Select(p => ((string)p).Length > 0));
        }

        [Fact]
        public void FinancesAreAppliedAndShownReadOnly()
        {
            Do("click Finances");
            // The non-numeric cash value "abc" is expected to show as "0" after the save.
            Type("_pension", "2000", "_debt", "15000", "_cash", "abc");
            Do("call FinancesPanelVC.Save");
            Do("call ModalWindowInstant.CloseWindow");
            var shown = Do("show");
            Assert.Contains("Finances/_pension: \"2000\"", shown);
            Assert.Contains("Finances/_debt: \"15000\"", shown);
            Assert.Contains("Finances/_cash: \"0\"", shown);
            var saved = JObject.Parse(Saved("15000"));
            // Pension is stored as a number, not as the typed string.
            Assert.Equal(2000, (int)saved["Pension"]);
        }

        [Fact]
        public void TheDateWindowRefusesDaysPast356AndYearsPast99999()
        {
            Do("click _buttons/LOG");
            // The date fields are typed after the second click on LOG.
            Do("click _buttons/LOG");
            // Day 357 is one past the 356-day limit, so the hint below is expected.
            Type("_dayInput", "357");
            Do("click _apply");
            Assert.Equal("Wrong day value, Imperial Years are 356 days long.", HintShown());
            Do("call HintModalWindow.CloseWindow");
            // The day is now valid, but year 100000 is one past 99999.
            Type("_dayInput", "356", "_yearInput", "100000");
            Do("click _apply");
            Assert.Equal("Wrong year value, Imperial Callendar starts in year 0 and ends at year 99999", HintShown());
            Do("call HintModalWindow.CloseWindow");
            // Day 356 of 99998 is the last valid day of the year before the final one.
            Type("_dayInput", "356", "_yearInput", "99998");
            Do("click _apply");
            Assert.Contains("LOG/summary: \"356–99998\"", Do("show"));
            // The next day rolls over to day 000 of 99999, which shows that days count from 0.
            Do("call NextDayButtonVC.OnNextDayBtn");
            Assert.Contains("LOG/summary: \"000–99999\"", Do("show"));
            Assert.Contains("\"ImperialDay\":0", Saved("99999"));
        }

        [Fact]
        public void NextDayOpensTheHealingChoiceForAnInjuryUnderCare()
        {
            // Setting injury and care on the model directly means only the next-day button is
            // driven through the UI.
            Character.FindAttribute(Attr.Str).ApplyInjury(2);
            Character.AddState(ManualHealthState.Natural);
            Do("call NextDayButtonVC.OnNextDayBtn");
            var healing = UnityEngine.Object.FindObjectOfType<HealingModalWindow>();
            Assert.Equal(HealingMode.Natural, Get<HealingPanelModalVC>(healing, "_window").Mode);
            // With STR injured by 2, its total is expected to be 5 while the healing window is
            // open.
            Assert.Equal(5, Character.FindAttribute(Attr.Str).TotalValue);
            // One next day moves the loaded date to 002–1105.
            Assert.Contains("LOG/summary: \"002–1105\"", Do("show"));
        }

        [Fact]
        public void NextDayHurtsAnInjuredCharacterWithoutCareByTheNegativeEndModifier()
        {
            // END is overwritten to 4 and 4. With DEX injured and no care state set, the next day
            // should open no healing window.
            Character.FindAttribute(Attr.End).Overwrite(4, 4);
            Character.FindAttribute(Attr.Dex).ApplyInjury(1);
            Do("call NextDayButtonVC.OnNextDayBtn");
            Assert.Null(UnityEngine.Object.FindObjectOfType<HealingModalWindow>());
            // Only END drops, from 4 to 3, and STR and DEX keep their totals.
            Assert.Equal(new[] { 3, 6, 5 }, new[] { Attr.End, Attr.Str, Attr.Dex }.Select(a => Character.FindAttribute(a).TotalValue));
        }

        [Fact]
        public void TheWorldTabPicksAHexASearchedOrACustomWorldForTheHomeworld()
        {
            Do("click _buttons/WORLD");
            Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<WorldSelectionScrollableSector>() != null), "no map");
            // The same map position as in the journal test selects Regina.
            Do("click Map at 1041 -616");
            Assert.Contains("_panel/_worldName: \"Regina\"", Do("show"));
            Type("_searchBar", "Efa");
            // The search handler is called after typing so that the dropdown lists matches for
            // "Efa".
            Do("call SearchDropDown.OnSearchBarChange");
            Assert.Contains("Option(Clone)/Text: \"Efate\"", Do("show"));
            Do("call OptionControl.OnCLick");
            // The option click is followed by the search update, so the panel holds Efate before
            // apply.
            Do("call WorldSelectionPanelVC.WorldSearchUpdate");
            Do("call WorldSelectionModalWindow.OnApplyBtn");
            var shown = Do("show");
            Assert.Contains("WORLD/world: \"Efate\"", shown);
            Assert.Contains("WORLD/summary: \"Tech D • Law 0 • Pop 9\"", shown);
            // The sector's image is cached under persistentDataPath, named after the sector.
            Assert.True(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, "Spinward Marches.png")));
            Do("click _buttons/WORLD");
            Do("click _customInputBtn");
            // The custom-input click is followed by the type-toggle handler, which brings up the
            // custom world fields.
            Do("call WorldSelectionPanelVC.OnTypeToggles");
            Type("_customWorldNameInput", "Haven", "_customWorldHexInput", "1811");
            Do("slide Law/Value/mySlider 7");
            Do("slide Tech/Value/mySlider 10");
            // The planet view is fetched while the world window is still open, before apply.
            var planet = UnityEngine.Object.FindObjectOfType<PlanetModelVC>();
            Do("call WorldSelectionModalWindow.OnApplyBtn");
            // Tech 10 appears as the hex digit A in the summary, and also at the end of the saved
            // UWP.
            Assert.Contains("WORLD/summary: \"Tech A • Law 7 • Pop 9\"", Do("show"));
            Assert.Equal("earthworld", Get<UnityEngine.Renderer>(planet, "_globe").materials[0].mainTexture.name);
            var home = JObject.Parse(Saved("Haven"))["HomeWorld"];
            Assert.Equal(new object[] { "A786957-A", 1811, true }, new object[] { (string)home["UWP"], (int)home["hexNumber"], (bool)home["isCustomWorld"] });
        }
    }
}

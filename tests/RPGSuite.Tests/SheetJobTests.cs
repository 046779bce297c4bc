/*
 * Opens a character sheet from the selection screen and drives the sheet's menu, tabs, attribute
 * editing, basic info, journal, avatar, PDF export and license gates through StartSession's
 * command strings. OpenSheet is the shared entry: it logs in, closes the hint, runs any extra
 * selection commands, loads the character and polls until the sheet shows a name. Character reads
 * the live model through Locator on every access, and Saved polls the character's file in the
 * user's cloud folder with spaces removed. Tests that change HOME or RPGSUITE_PICK restore them in
 * finally so later tests see the usual environment.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using _scripts.data_source.data_models;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>
    /// The sheet's jobs (J9-J15): a character created from the selection screen, driven through the start's commands
    /// against the in-process stand-in server; what is saved is read from the character's file in the user's cloud.
    /// </summary>
    public class SheetJobTests : StartSession
    {
        /// <summary>
        /// Fetched fresh on each access, so after a reload or an import it is the character now on
        /// the sheet, not an earlier one.
        /// </summary>
        static CharacterDM Character => Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel()).Character;
        static string Shown() => Do("show");
        /// <summary>
        /// Paths are relative to the SheetReferences object; a wrong path makes Find return null
        /// and the test fails with an exception rather than a false assertion.
        /// </summary>
        static GameObject Named(string path) => UnityEngine.Object.FindObjectOfType<SheetReferences>().transform.Find(path).gameObject;

        void OpenSheet(string user = TestCloud.User, params string[] atSelection)
        {
            LogIn(user);
            HintShown();
            Do("call HintModalWindow.CloseWindow");
            // Extra selection commands, such as importing a file and clicking its cell, run before
            // the load so the sheet opens on that character.
            foreach (var command in atSelection) Do(command);
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            // Both conditions are needed: the screen id can change before the sheet has filled in
            // the name. The log is the failure message.
            Assert.True(Run(() => On(ScreenID.Sheet) && Shown().Contains("_characterName")), Logged());
        }

        /// <summary>Waits until the character's file in the user's cloud holds the text.</summary>
        static bool Saved(string text)
        {
            // The file is named by the character's Id under assets/<user id>, the same layout the
            // selection tests count files in.
            var file = Path.Combine(TestCloud.Server.DataFolder, "assets", TestCloud.UserId, Character.RawCharacter.Id.ToString());
            // Spaces are stripped before matching, so expected text is written without them: the
            // saved name "Ana Vasquez" is checked as "AnaVasquez".
            return Run(() => File.Exists(file) && File.ReadAllText(file).Replace(" ", "").Contains(text));
        }

        /// <summary>
        /// Options that open a window over the menu need the menu closed afterwards, which
        /// closeMenu does.
        /// </summary>
        void MenuOption(int n, bool closeMenu = false)
        {
            Do("call SheetScreen.OnMenuBtn");
            Do("click templateOption(Clone)#" + n);
            if (closeMenu) Do("call SheetMenuModalWindow.OnCloseBtn");
        }

        [Fact]
        public void SheetMenuOffersItsOptionsAndItsWayOutSaves()
        {
            OpenSheet();
            Do("call SheetScreen.OnMenuBtn");
            // Menu order is fixed and option numbers count from 1 in this list: 3 returns to
            // selection, 7 is Settings, 8 is Store, as the calls below use.
            Assert.Equal(new[] { "Edit Character Basics", "Load Image for Avatar", "Load Different Character", "Open Encyclopedia",
                "Export Character", "Create PDF", "Settings", "Store" },
                UnityEngine.Object.FindObjectOfType<SheetMenuModalWindow>().GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text));
            Do("click templateOption(Clone)#7");
            Assert.Contains("graphicsSettingsController/Close", Shown());
            Do("click graphicsSettingsController/Close");
            Assert.DoesNotContain("graphicsSettingsController", Shown());
            MenuOption(8);
            // The store counts as shown when its panel sits at the origin.
            Assert.Equal(Vector3.zero, FFD_MasterLink.Instance.storeScreen.transform.localPosition);
            Do("call StoreScreen.Hide");

            // Credits are set on the model directly so that the save made on leaving the sheet can
            // be recognised in the file.
            Character.OverwriteFinances(0, 0, 4321);
            // Kept to prove that returning to selection reuses this instance instead of creating a
            // second one.
            var kept = FreeVersionCanvasController.Instance;
            MenuOption(3);
            Assert.True(Run(() => On(ScreenID.CharacterSelection)));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<StartMenuInitializer>());
            Assert.Same(kept, Assert.Single(UnityEngine.Object.FindObjectsOfType<FreeVersionCanvasController>()));
            Assert.True(Saved("\"Credits\":4321"));
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            Assert.True(Run(() => On(ScreenID.Sheet) && Shown().Contains("_characterName")));
            Do("call SheetScreen.OnMenuBtn");
            Do("call SheetMenuModalWindow.OnLogoutBtn");
            Assert.True(Run(() => On(ScreenID.Login)));
            // Logging out must clear DataManager's private static Current, read here by
            // reflection.
            Assert.Null(typeof(DataManager).GetProperty("Current", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        }

        [Fact]
        public void TabsShowTheirContentAndTheCharacterSummary()
        {
            OpenSheet();
            var c = Character;
            string show = Shown();
            Assert.Contains("_characterName: \"" + c.Name + "\"", show);
            Assert.Contains("_summary: \"" + c.Age + " years • " + c.Sex + " • " + c.Race.Name + "\"", show);
            Assert.Contains("_homeworldInfo: \"Homeworld: None\"", show);
            Assert.Contains("_equipmentInfo: \"Weapon: ", show);
            Assert.Contains("_tabs/CHARACTER/Finances/Text: \"FINANCES\"", show);
            string[] tabs = { "SKILLS", "WEAPONS", "EQUIPMENT", "CONTACTS", "CAREER", "COMBAT" };
            // Visits null (the opening state, where SKILLS shows), then WEAPONS through COMBAT,
            // then SKILLS again, checking after each that only that tab is active.
            foreach (var tab in tabs.Skip(1).Append("SKILLS").Prepend(null))
            {
                if (tab != null) Do("click _buttons/" + tab);
                Assert.All(tabs, t => Assert.Equal(t == (tab ?? "SKILLS"), Named("_sheetScreen/_tabs/CHARACTER/_tabs/" + t).activeSelf));
            }
            Do("call CharacterTabContentVC.OnFinancesBtn");
            Assert.Contains("Finances Modal Window", Shown());
            Do("call ModalWindow.CloseWindow");

            Do("click _buttons/NOTES");
            Assert.True(Named("_sheetScreen/_tabs/NOTES").activeSelf);
            Assert.False(Named("_sheetScreen/_tabs/CHARACTER").activeSelf);
            Assert.False(Named("_sheetScreen/_attributeList").activeSelf);
            Do("click _buttons/LOG");
            Assert.True(Named("_sheetScreen/_tabs/LOG").activeSelf);
            // Only the first click on LOG shows the list; after LOG_EDIT, clicking LOG again opens
            // the game date window instead, as checked below.
            Assert.True(Named("_sheetScreen/_tabs/LOG/Bar/_deleteBtn").activeSelf);   // the journal opens on its list
            Do("click _buttons/LOG_EDIT");
            Assert.False(Named("_sheetScreen/_tabs/LOG/Bar/_deleteBtn").activeSelf);
            Assert.True(Named("_sheetScreen/_tabs/LOG/Bar/_submitBtn").activeSelf);
            Assert.DoesNotContain("Game Date Modal Window", Shown());
            Do("click _buttons/LOG");
            Assert.Contains("modal: Game Date Modal Window", Shown());
            Do("call GameDateModalWindow.CloseWindow");
            Do("click _buttons/WORLD");
            Assert.Contains("modal: World Selection Modal Window", Shown());
        }

        [Fact]
        public void AttributesWindowEditsValuesDamageAndPsiAndApplySaves()
        {
            OpenSheet();
            Do("call AttributeListVC.OnShowAttributeModalBtn");
            // Base values are read before any edit so the expected numbers follow from them; row 1
            // is Str, row 3 End and row 7 Psi.
            int str = Character.FindAttribute(Attr.Str).BaseValue, end = Character.FindAttribute(Attr.End).BaseValue;
            Do("call templateAttributeVC(Clone)#1 EditableAttributeVC.OnPlusMinusBtns true");
            Character.ForceModelUpdatedMessage();   // as an edit made elsewhere does; the row keeps the +1
            HeadlessPlayer.RunFrames(2);
            Assert.Contains("templateAttributeVC(Clone)#1/Value: \"" + (str + 1) + "\"", Shown());
            Do("call templateAttributeVC(Clone)#3 EditableAttributeVC.OnDamageBtn");
            // Two presses on plus set the damage to 2, so End shows end-2 over end after applying.
            Do("call AttributesDamageModalWindow.OnDamageModifierBtns true");
            Do("call AttributesDamageModalWindow.OnDamageModifierBtns true");
            Do("call AttributesDamageModalWindow.OnApplyBtn");
            Assert.Contains("templateAttributeVC(Clone)#3/_totalDamage/_value: \"2\"", Shown());
            Do("click templateAttributeVC(Clone)#7/_toggle");
            Do("call AttributesModalWindow.OnApplyBtn");

            var show = Shown();
            Assert.Contains("attrViewTemplate(Clone)#1/Value: \"" + (str + 1) + "\"", show);
            Assert.Contains("attrViewTemplate(Clone)#3/FirstSlashedValue: \"" + (end - 2) + "\"", show);
            Assert.Contains("attrViewTemplate(Clone)#3/SecondSlashedValue: \"/" + end + "\"", show);
            Assert.Contains("attrViewTemplate(Clone)#7/Abbreviature: \"PSI\"", show);
            var rows = UnityEngine.Object.FindObjectOfType<AttributeListVC>().GetComponentsInChildren<AttributeVC>();
            // An injured attribute loses its colouring while an edited but uninjured one keeps it.
            Assert.False(rows.First(r => r.Type == Attr.End).ValueColoredItem.IsOn);   // injured: not coloured
            Assert.True(rows.First(r => r.Type == Attr.Str).ValueColoredItem.IsOn);
            // The file keeps both the current and the uninjured value: Str has no damage so both
            // are str+1, End saves end-2 and end.
            Assert.True(Saved("{\"Name\":\"Str\",\"Value\":" + (str + 1) + ",\"UninjuredValue\":" + (str + 1)));
            Assert.True(Saved("{\"Name\":\"End\",\"Value\":" + (end - 2) + ",\"UninjuredValue\":" + end));
            Assert.True(Saved("Psionic"));
        }

        [Fact]
        public void AttributesStayWithin0To99PsiNeedsItsTraitAndTwoDownMeansDead()
        {
            OpenSheet();
            Do("call AttributeListVC.OnShowAttributeModalBtn");
            // A hundred presses each way prove the clamp: the value stops at 99 going up and at 0
            // going down.
            for (int i = 0; i < 100; i++) Do("call templateAttributeVC(Clone)#1 EditableAttributeVC.OnPlusMinusBtns true");
            Assert.Contains("templateAttributeVC(Clone)#1/Value: \"99\"", Shown());
            for (int i = 0; i < 100; i++) Do("call templateAttributeVC(Clone)#1 EditableAttributeVC.OnPlusMinusBtns false");
            Assert.Contains("templateAttributeVC(Clone)#1/Value: \"0\"", Shown());
            Do("call templateAttributeVC(Clone)#2 EditableAttributeVC.OnDamageBtn");
            // Pressing minus at zero damage leaves it at 0.
            Do("call AttributesDamageModalWindow.OnDamageModifierBtns false");
            Assert.Contains("Damage Modal Window(Clone)/_value/_value: \"0\"", Shown());
            // Ninety-nine presses of plus leave row 2 with no points remaining, while row 1 is
            // already at 0.
            for (int i = 0; i < 99; i++) Do("call AttributesDamageModalWindow.OnDamageModifierBtns true");
            Do("call AttributesDamageModalWindow.OnApplyBtn");

            // The Psi toggle adds the Psionic trait when turned on; turning it off again disables
            // Psi, so its row is gone from the sheet.
            Assert.False(Character.RawCharacter.hasTrait("Psionic"));
            Do("click templateAttributeVC(Clone)#7/_toggle");
            Assert.True(Character.RawCharacter.hasTrait("Psionic"));
            Do("click templateAttributeVC(Clone)#7/_toggle");
            Assert.False(Character.FindAttribute(Attr.Psi).IsEnabled);
            Do("call AttributesModalWindow.OnApplyBtn");
            Assert.DoesNotContain("\"PSI\"", Shown());

            // With two attributes down the character is marked Dead, and the state is saved as the
            // enum's integer in States.
            Assert.Contains(ManualHealthState.Dead, Character.States());
            Assert.True(Saved("\"States\":[" + (int)ManualHealthState.Dead + "]"));
        }

        [Fact]
        public void BasicInfoOverwritesTheBasicsRefusesAWordForAgeAndShowsAfterARestart()
        {
            OpenSheet();
            MenuOption(1, true);
            // A word for age shows a hint, keeps the window open and leaves the age at 18, so
            // nothing is partly applied.
            Do("type _age thirty");
            Do("call BasicInfoPanelVC.OnApplyBtn");
            Assert.Equal("Please enter the age as a number!", HintShown());
            Assert.Contains("modal: Basic Info Modal Window", Shown());
            Assert.Equal(18, Character.Age);
            Do("call HintModalWindow.CloseWindow");

            Do("type _name Ana Vasquez");
            Do("type _age 34");
            Do("click _femaleBtn");
            // Three races are offered and index 1 is Human; the Vargr test below uses index 2.
            Assert.Contains("_raceDropdown: dropdown 1 [Aslan | Human | Vargr]", Shown());
            Do("call BasicInfoPanelVC.OnApplyBtn");
            Assert.Contains("_summary: \"34 years • FEMALE • Human\"", Shown());
            // Changing the sex makes the avatar load a Human_ prefab whose name ends in _Female.
            Assert.True(Run(() => Logged().Split('\n').Any(l => l.Contains("PrefabName: Human_") && l.Contains("_Female"))));
            Assert.True(Saved("\"Name\":\"AnaVasquez\""));

            Do("call SheetScreen.OnMenuBtn");
            // Exit from the menu quits the player; Start then restarts it so the listing is read
            // back from the cloud.
            Do("call SheetMenuModalWindow.OnExitBtn");
            Assert.True(HeadlessPlayer.HasQuit);
            Start();
            LogIn();
            var listing = UnityEngine.Object.FindObjectOfType<CharacterSelectionListingVC>();
            // The listing's private _characters field is read to check the name and age that were
            // saved.
            Assert.Contains(Get<System.Collections.Generic.List<Character>>(listing, "_characters"), c => c.Name == "Ana Vasquez" && c.Age == 34);
        }

        [Fact]
        public void JournalEntryResavedWithADayThatIsNoNumberStaysAndAWebPictureLandsInTheTabThatAskedForIt()
        {
            OpenSheet();
            Do("click _buttons/LOG");
            Do("click _buttons/LOG_EDIT");
            Do("type _entryTitle Arrival");
            Do("type _entryYear 1105");
            // The entry is saved, then saved again with "-" as its day; it must stay a single
            // entry, listed with day 001.
            Do("call EntryEditorTabContentVC.Save");
            Do("type _entryDay -");
            Do("call EntryEditorTabContentVC.Save");
            Do("click _buttons/LOG_ENTRY");
            Assert.Contains("_entries: dropdown 0 [001–1105  Arrival]", Shown());

            Do("click _buttons/LOG_EDIT");
            Do("call EntryEditorTabContentVC.OnAttachmentBtn");
            Do("click _urlToggle");
            Do("call ImageSelectionPanelVC.OnFileSourceToggle");
            Do("type _urlInput " + TestCloud.Server.Url + "/api/poster?sector=Regina");
            var panel = UnityEngine.Object.FindObjectOfType<ImageSelectionPanelVC>();
            panel.OnLoadFromURLBtn();   // asked on the first tab; the user goes to the second before it arrives
            Do("click _tabToggles/2");
            Do("call ImageSelectionPanelVC.OnTabToggle");
            // The spinner hides once the load has finished, so the preview checks below see its
            // result.
            Assert.True(Run(() => !Get<InlineLoaderVC>(panel, "_spinner").gameObject.activeSelf));
            // The picture lands only in tab 1, where it was asked for, not in tab 2, which was
            // open when it arrived.
            Assert.DoesNotContain("_preview: image", Shown());
            Do("click _tabToggles/1");
            Do("call ImageSelectionPanelVC.OnTabToggle");
            Assert.Contains("_preview: image", Shown());
        }

        [Fact]
        public void AvatarShowsTheRaceModelThenTheImageFromAUrlAndSavesTheThumbnail()
        {
            OpenSheet();
            // The model view shows first; its prefab is logged as loaded and an instance named
            // Human_ appears under the avatar manager.
            Assert.True(Named("_sheetScreen/_avatar/modelAvatar").activeSelf);
            Assert.Contains("AssetBundle--PrefabName: Human_", Logged());
            var manager = UnityEngine.Object.FindObjectOfType<RPGSuiteUnityFramework.CharacterAvatars.AvatarManager>();
            Assert.True(Run(() => manager.GetComponentsInChildren<Transform>().Any(t => t.name.StartsWith("Human_"))));
            Assert.True(Run(() => Logged().Contains("thumbnail changed")));
            Assert.DoesNotContain("Unable to obtain select image", Logged());
            // Opening the menu saves, and the thumbnail is then recorded with the tags thumbnail
            // and image.
            Do("call SheetScreen.OnMenuBtn");   // saves
            Do("call SheetMenuModalWindow.OnCloseBtn");
            Assert.True(Saved("\"Tags\":[\"thumbnail\",\"image\"]"));

            MenuOption(2, true);
            Do("click _urlToggle");
            Do("call ImageSelectionPanelVC.OnFileSourceToggle");
            Do("type _urlInput " + TestCloud.Server.Url + "/api/poster?sector=Regina");
            Do("call ImageSelectionPanelVC.OnLoadFromURLBtn");
            Assert.True(Run(() => Shown().Contains("_preview: image")));
            // Applying a web image switches the avatar to the image view, hides the model and
            // saves the picture tagged avatar.
            Do("call ImageSelectionModalWindow.OnApplyBtn");
            Assert.Contains("_avatar/imageAvatar: image", Shown());
            Assert.False(Named("_sheetScreen/_avatar/modelAvatar").activeSelf);
            Assert.True(Saved("[null,\"avatar\"]"));

            // A race the stand-in's catalogue has no model for: the model view shows, empty; the load's errors are logged.
            MenuOption(1, true);
            Get<Dropdown>(UnityEngine.Object.FindObjectOfType<BasicInfoPanelVC>(), "_raceDropdown").value = 2;   // Vargr
            Do("call BasicInfoPanelVC.OnApplyBtn");
            Assert.True(Run(() => Logged().Contains("PrefabName: Vargr_")));
            Assert.True(Named("_sheetScreen/_avatar/modelAvatar").activeSelf);
            Assert.True(Run(() => Logged().Contains("The Object you want to instantiate is null")));   // no location, no model
            // No Human_ or Vargr_ instance may remain once the race has no model.
            Assert.DoesNotContain(manager.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Human_") || t.name.StartsWith("Vargr_"));
        }

        [Fact]
        public void PdfExportWritesTheFreeSheetOpensItAndLeavesOtherSheetsLocked()
        {
            // HOME is moved to the test's data folder so Documents resolves there; the old value
            // is put back in finally.
            var home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", _data);
            var folder = Directory.CreateDirectory(Path.Combine(_data, "Documents")).FullName;
            try
            {
                OpenSheet();
                MenuOption(6);
                var show = Shown();
                // The Free Basic sheet is the one offered, and the sheet type in row 2 is marked
                // Unavailable.
                Assert.Contains("sheetTypeInfoPanel/title: \" Free Basic\"", show);
                Assert.Contains("characterSheetTypeOptionPrefab(Clone)#2/unavailableText: \"Unavailable\"", show);
                Do("click saveToPDFButton");
                Assert.True(Run(() => Shown().Contains("saveResultText: \"Success!\"")), Logged());
                // The PDF is written to Documents/TravellerCharacterSheets and must be the only
                // file there; it is also among the URLs the application opened.
                var pdf = Directory.GetFiles(Path.Combine(folder, "TravellerCharacterSheets"), "*.pdf").Single();
                Assert.Contains(pdf, Application.StandInOpenedUrls);
                var text = PageText(pdf);
                // In PDF page text, a string in parentheses followed by Tj is drawn text, so the
                // name and the Str total must appear as drawn strings.
                Assert.Contains("(" + Character.Name + ") Tj", text);
                Assert.Contains("(Str  " + Character.FindAttribute(Attr.Str).TotalValue, text);

                // A locked sheet type turns the button into a link to its store page, and pressing
                // it writes no second PDF.
                Do("click characterSheetTypeOptionPrefab(Clone)#2/button");
                Assert.Contains("saveToPDFButtonText: \"View Store Page\"", Shown());
                Do("click saveToPDFButton");
                Assert.EndsWith("/shop/advanced-character-sheet/", Application.StandInOpenedUrls.Last());
                Assert.Single(Directory.GetFiles(Path.Combine(folder, "TravellerCharacterSheets")));
            }
            finally { Environment.SetEnvironmentVariable("HOME", home); }
        }

        /// <summary>
        /// Returns the decompressed text of the first stream in the PDF. Latin1 maps each byte to
        /// one char, so string offsets equal byte offsets into the file.
        /// </summary>
        static string PageText(string pdf)
        {
            var bytes = File.ReadAllBytes(pdf);
            var data = Encoding.Latin1.GetString(bytes);
            var start = data.IndexOf("stream", StringComparison.Ordinal) + "stream".Length;
            while (data[start] == '\r' || data[start] == '\n') start++;
            // The stream runs up to endstream; the data is zlib-compressed, which ZLibStream reads
            // including its header.
            using var z = new ZLibStream(new MemoryStream(bytes, start, data.IndexOf("endstream", start, StringComparison.Ordinal) - start), CompressionMode.Decompress);
            return new StreamReader(z, Encoding.Latin1).ReadToEnd();
        }

        [Fact]
        public void EncyclopediaWithoutItsTokenStaysBehindThePurchaseOverlayWhoseBuyOpensTheShop()
        {
            OpenSheet();
            MenuOption(4);
            Assert.Contains("Purchase Overlay/Buy/Text: \"Purchase\"", Shown());
            // While the overlay covers the encyclopedia, typing and calling fail with Do's covered
            // message and no search results appear.
            Assert.Equal("type failed: covered by Purchase Overlay", Do("type inputField Laser"));
            Assert.Equal("call failed: covered by Purchase Overlay", Do("call AutocompleteSearch.OnValueChangedInputField Laser"));
            Assert.DoesNotContain("inputField/Result", Shown());
            // Buy opens the encyclopedia add-on's shop page and hides the encyclopedia canvas.
            Do("click Purchase Overlay/Buy");
            Assert.Equal("http://shop.example/shop/traveller-encyclopedia-add-on/", Application.StandInOpenedUrls.Last());
            Assert.False(Named("encyclopediaCanvas").activeSelf);
            MenuOption(4);
            Do("click encyclopediaCanvas/Exit");
            Assert.False(Named("encyclopediaCanvas").activeSelf);
        }

        /// <summary>
        /// License ids written into the user's cloud files and into an imported character; the
        /// tests below assert that neither place unlocks anything.
        /// </summary>
        const string CoreToken = "ea71483f-5a91-4a4f-b5c2-51922a9d10cc", EncyclopediaToken = "c3e2e111-1edc-4586-9bed-e4fb7be61872";
        /// <summary>
        /// Builds a ProductLicenseToken for the given id that names the Advanced sheet and the
        /// vargr label.
        /// </summary>
        static string Token(string id) => "{\"$type\":\"ProductLicenseToken\",\"Id\":\"" + id
            + "\",\"Contents\":\"TCG_CS_Engine.resources.CharacterSheets.Advanced\",\"AddressableLabels\":[\"vargr\"]}";

        [Fact]
        public void TokensInTheUsersOwnFilesOpenNoGate()
        {
            var (user, id) = NewUser();
            var cloud = Directory.CreateDirectory(Path.Combine(TestCloud.Server.DataFolder, "assets", id)).FullName;
            // Each token is saved as a file named by its id in the user's cloud folder.
            foreach (var token in new[] { CoreToken, EncyclopediaToken }) File.WriteAllText(Path.Combine(cloud, token), Token(token));
            OpenSheet(user);
            Assert.Contains("You don't have the Core, so showing free version popup", Logged());
            // Only the human label stays loaded, so the vargr label in the tokens was not applied;
            // the encyclopedia and the advanced sheet stay locked.
            Assert.Equal(new[] { "human" }, RemoteAddressableManager.Instance.Labels);
            MenuOption(4);
            Assert.Contains("Purchase Overlay/Buy", Shown());
            Do("click encyclopediaCanvas/Exit");
            MenuOption(6);
            Assert.Contains("characterSheetTypeOptionPrefab(Clone)#2/unavailableText: \"Unavailable\"", Shown());
        }

        [Fact]
        public void AnImportedCharacterCarryingATokenOpensNoGate()
        {
            var file = Path.Combine(_data, "carrier.tchjson");
            // A blank character is exported, then the token is added to its Children in the JSON
            // before the file is rewritten for import.
            var carrier = com.torbelio.Traveller.DataModel.Character.BlankCharacter;
            carrier.Name = "Carrier";
            com.torbelio.Traveller.utility.Utility.ExportCharacter(carrier, file);
            var json = JObject.Parse(File.ReadAllText(file));
            json["Children"] = new JArray(JObject.Parse(Token(EncyclopediaToken)));
            File.WriteAllText(file, json.ToString());
            Environment.SetEnvironmentVariable("RPGSUITE_PICK", file);
            try
            {
                // Imports the file at the selection screen, selects the imported cell and loads
                // it, so the sheet shows the carrier.
                OpenSheet(NewUser().name, "call CharacterSelectionListingVC.OnImportExportCharacterBtn", "click cellPrefab(Clone)");
                Assert.Equal("Carrier", Character.Name);
                MenuOption(4);
                Assert.Contains("Purchase Overlay/Buy", Shown());
            }
            finally { Environment.SetEnvironmentVariable("RPGSUITE_PICK", null); }
        }
    }
}

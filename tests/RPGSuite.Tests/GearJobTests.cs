/*
 * Drives the running app through console command strings (click, call, pick, type, show, quit) to
 * buy, sell, equip, upgrade and reload gear on a new character. OpenSheet always comes first: it
 * logs in, opens the first character and sets its cash through the finances window. Results are
 * checked three ways. Shown reads the screen text, _character gives the in-memory data, and Saved
 * polls the user's cloud file until it holds the expected state. The weapon window's lists change
 * tab through Tabs, and other windows pick rows through Pick.
 */
using System;
using System.IO;
using System.Linq;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>
    /// The gear jobs (inventory and shop, weapons, the manage windows, reload) on a new character opened from the
    /// character selection, driven through the start's commands.
    /// </summary>
    public class GearJobTests : StartSession
    {
        /// <summary>
        /// Path prefixes of the equipment and weapons tables. A row number is appended, and which
        /// item that number names depends on whether the owned-only filter is on.
        /// </summary>
        const string Row = "EQUIPMENT/table/Viewport/Content/cellPrefab(Clone)/_subcells/";
        const string WeaponRow = "WEAPONS/table/Viewport/Content/cellPrefab(Clone)/_subcells/";
        /// <summary>
        /// The raw character behind the sheet, read directly to check credits and equipment without
        /// waiting for a save.
        /// </summary>
        Character _character;

        /// <summary>A new character on the sheet, with that much cash set through the finances window.</summary>
        void OpenSheet(int cash)
        {
            LogIn();
            // The hint window is closed first so the load button can be reached.
            Do("call HintModalWindow.CloseWindow");
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            // Run polls until the sheet screen and its character tab exist. On failure the log is
            // printed.
            Assert.True(Run(() => On(ScreenID.Sheet) && UnityEngine.Object.FindObjectOfType<CharacterTabContentVC>() != null), Logged());
            // Taken from the shared data model, so it is the very character the windows change.
            _character = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel()).Character.rawCharacter;
            Do("call CharacterTabContentVC.OnFinancesBtn");
            // The cash typed into the finances window only takes effect when Save is called on
            // that window.
            Do("type _cash " + cash);
            Do("call FinancesPanelVC.Save");
            Do("call ModalWindowInstant.CloseWindow");
        }

        /// <summary>The text shown at the path ending with PATH (the last one, on top).</summary>
        static string Shown(string path) =>
            Do("show").Split('\n').Last(l => l.Contains(path + ": ")).Split(new[] { path + ": " }, 2, StringSplitOptions.None)[1].Trim('"');

        /// <summary>The character's file in the user's cloud, once it holds what is asked.</summary>
        JObject Saved(Func<JObject, bool> holds)
        {
            var file = Path.Combine(TestCloud.Server.DataFolder, "assets", TestCloud.UserId, _character.Id.ToString());
            JObject saved = null;
            var seen = DateTime.MinValue;
            bool held = false;
            Run(() =>
            {
                // Read again only when it has been written again (the app saves 30 s of its time after a change).
                var written = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : seen;
                // The file is parsed again only when its write time has changed, and reading stops
                // for good once a copy holds.
                if (!held && written != seen) { seen = written; held = holds(saved = JObject.Parse(File.ReadAllText(file))); }
                return held;
            }, 60);
            Assert.True(held, saved?.ToString());
            return saved;
        }

        static string[] Names(JObject saved) => saved["Equipment"].Select(e => (string)e["Name"]).ToArray();

        [Fact]
        public void InventoryAndShopBuySellDropEquipAndUpgrade()
        {
            OpenSheet(1500);
            Do("click _buttons/EQUIPMENT");
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn false");
            Do("pick EQUIPMENT/_categoryDropdown Medical");
            Do("call EquipmentListVC.OnCategoryDropdownChanged");
            // With the Medical category picked, the only row with a name is Medikit.
            Assert.Equal(new[] { "Medikit" }, Do("show").Split('\n').Where(l => l.Contains("EQUIPMENT/table") && l.Contains("/Name: ")).Select(l => l.Split(": ")[1].Trim('"')));
            Do("pick EQUIPMENT/_categoryDropdown All Categories");
            Do("call EquipmentListVC.OnCategoryDropdownChanged");
            Do("click " + Row + "2");
            Assert.Equal("Cloth", Shown("EQUIPMENT/_descriptionTitle"));
            Do("click EQUIPMENT/purchaseBtn");
            Do("click " + Row + "7");
            Do("click EQUIPMENT/purchaseBtn");
            Assert.Equal(new[] { "Cloth", "Medikit" }, Names(Saved(s => s["Equipment"].Count() == 2)));
            // Worked example: 1500 cash less the two items leaves 250, so together they cost 1250.
            // Selling the Medikit back brings the credits to 1250, a refund of 1000.
            Assert.Equal(250, _character.Credits);
            Do("click " + Row + "7");
            Do("click EQUIPMENT/sellBtn");
            Assert.Equal(new[] { "Cloth" }, Names(Saved(s => (int)s["Credits"] == 1250 && s["Equipment"].Count() == 1)));

            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn true");
            // With only owned items shown, row 1 is the Cloth that is still carried.
            Do("click " + Row + "1");
            Do("click EQUIPMENT/_equipBtn");
            // The button flips to UNEQUIP once the item is equipped.
            Assert.Equal("UNEQUIP", Shown("EQUIPMENT/_equipBtn/Text"));
            Assert.Single(Saved(s => s["EquippedIds"]?.Count() == 1)["EquippedIds"]);
            Do("click EQUIPMENT/_upgradeBtn");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<ManageGenericWindow>());
            Do("call ManageGenericWindow.CloseWindow");
            Do("click EQUIPMENT/_dropBtn");
            // Dropping the last item leaves an empty Equipment array in the saved file.
            Assert.Empty(Saved(s => !s["Equipment"].Any())["Equipment"]);
        }

        [Fact]
        public void EquippingSkillGearOpensTheSkillChoiceAndKeepsTheChoice()
        {
            OpenSheet(60000);
            Do("click _buttons/EQUIPMENT");
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn false");
            Do("pick EQUIPMENT/_categoryDropdown Augments");
            Do("call EquipmentListVC.OnCategoryDropdownChanged");
            Do("click " + Row + "2");
            Do("click EQUIPMENT/purchaseBtn");
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn true");
            Do("click " + Row + "1");
            Do("click EQUIPMENT/_equipBtn");
            Assert.Equal("Skill Augmentation", Shown("skillScreen/title"));
            // The tenth row of the skill list is Computers, which the next clicks choose.
            Assert.Equal("Computers", Shown("skillList/listContainer/listPrefab(Clone)#10/textLinks/1"));
            Do("click skillScreen/skillList/listContainer/listPrefab(Clone)#10/buttonLink");
            Do("call FFD_SkillScreenWindow.ChooseSkill");
            Do("call FFD_SkillScreenWindow.Save");
            Do("click " + Row + "1");
            // The chosen skill becomes part of the item's name, and below it is also saved in
            // EmbeddedSkillName.
            Assert.Equal("(Computers) Skill Augmentation", Shown("EQUIPMENT/_descriptionTitle"));
            Do("quit");
            var item = Saved(s => s["Equipment"].Any(e => (string)e["EmbeddedSkillName"] == "Computers"))["Equipment"][0];
            Assert.Equal("(Computers) Skill Augmentation", (string)item["Name"]);
        }

        [Fact]
        public void BuyingWithTooFewCreditsGivesAHintAndBuysNothing()
        {
            OpenSheet(100);
            Do("click _buttons/EQUIPMENT");
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn false");
            Do("click " + Row + "2");
            Do("click EQUIPMENT/purchaseBtn");
            // Too few credits give a hint and change neither the equipment nor the cash.
            Assert.Equal("Not enough credits to purchase!", HintShown());
            Assert.Empty(_character.Equipment);
            Assert.Equal(100, _character.Credits);
        }

        [Fact]
        public void WeaponsTabEquipsAtMostFourUsesAndManages()
        {
            OpenSheet(10000);
            Do("click _buttons/WEAPONS");
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn false");
            // Buys five weapons from the shop. In the owned-only view that follows, they fill rows
            // 1 to 5.
            foreach (var row in new[] { 1, 2, 3, 4, 7 })
            {
                Do("click " + WeaponRow + row);
                Do("click WEAPONS/purchaseBtn");
            }
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn true");
            for (int row = 1; row <= 4; row++)
            {
                Do("click " + WeaponRow + row);
                Do("click WEAPONS/_equipBtn");
            }
            // Four weapons can be equipped.
            Assert.Equal(4, Saved(s => s["EquippedIds"].Count() == 4)["EquippedIds"].Count());
            Do("click " + WeaponRow + "5");
            Assert.Equal("Longbow", Shown("WEAPONS/_descriptionTitle"));
            // With four weapons equipped, a fifth weapon's equip button is not shown at all.
            Assert.DoesNotContain("WEAPONS/_equipBtn", Do("show"));
            Do("click WEAPONS/_dropBtn");
            // After the Longbow is dropped, four weapons remain.
            Assert.DoesNotContain("Longbow", Names(Saved(s => s["Equipment"].Count() == 4)));

            Do("click " + WeaponRow + "4");
            Do("click WEAPONS/_useBtn");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<_scripts.character_sheet.modal_windows.combat.FFD_AttackWindow>());
            Do("call FFD_AttackWindow.CloseWindow");
            Do("click " + WeaponRow + "1");
            Do("click WEAPONS/_manageBtn");
            Assert.Equal("Assault Rifle", UnityEngine.Object.FindObjectOfType<ManageWeaponWindow_FFD>().item.Name);
        }

        [Fact]
        public void TheCostSwitchSortsTheShopByCostThenTheOtherWay()
        {
            OpenSheet(0);
            Do("click _buttons/WEAPONS");
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn false");
            Do("click WEAPONS/_costSortingSwitch");
            // The first press puts the cheapest weapon first, and the second reverses the order.
            Assert.Equal("Dagger", Shown(WeaponRow + "1/_columns/Name"));
            Do("click WEAPONS/_costSortingSwitch");
            Assert.Equal("Laser Rifle", Shown(WeaponRow + "1/_columns/Name"));
        }

        /// <summary>A new character with an Assault Rifle bought on the weapons tab, its weapon window open.</summary>
        void ManageARifle(int cash = 10000)
        {
            OpenSheet(cash);
            Do("click _buttons/WEAPONS");
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn false");
            Do("click " + WeaponRow + "1");
            Do("click WEAPONS/purchaseBtn");
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn true");
            Do("click " + WeaponRow + "1");
            Do("click WEAPONS/_manageBtn");
        }

        /// <summary>
        /// A "#n" suffix is used below to pick among list rows of the same name. The bare name
        /// picks the first.
        /// </summary>
        const string StoreRow = "storeListLink/listlink/listContainer/listPrefab(Clone)";

        /// <summary>
        /// Changes a weapon-window list's tab in two calls: the tab control's own TabClicked, then
        /// the screen's TabClicked. The store list goes to FFD_Weapon_StoreScreen and any other
        /// list to FFD_Weapon_InstalledScreen.
        /// </summary>
        static void Tabs(string screen, int tab)
        {
            Do("call " + screen + "/tablink FFD_TabControl.TabClicked " + tab);
            Do("call " + (screen == "storeListLink" ? "FFD_Weapon_StoreScreen" : "FFD_Weapon_InstalledScreen") + ".TabClicked");
        }

        [Fact]
        public void WeaponWindowBuysInstallsAnUpgradeAndLoadsAmmunition()
        {
            ManageARifle();
            // A new rifle starts with no ammunition loaded.
            Assert.Equal("Unloaded", Shown("weaponAmmoMeter/textLink"));
            Tabs("installedListLink", 1);
            // The third upgrade is bought on the upgrades tab and then installed from the store's
            // tab 1.
            Do("click " + StoreRow + "#3/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.Purchase_Sell");
            Tabs("storeListLink", 1);
            Do("click " + StoreRow + "/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.Install");
            Assert.Equal("Telescopic Sight", Shown("installedUpgrade_Prefab(Clone)/textLinks/1"));
            // The installed sight shows in the list and changes the rifle's range to 300.
            Assert.Equal("300", Shown("mainScreen/weaponRange"));

            Tabs("installedListLink", 2);
            Tabs("storeListLink", 0);
            Do("click " + StoreRow + "#1/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.BuyAndInstall");
            // Buy-and-install on the first ammunition loads a full 30-round magazine.
            Assert.Equal("30/30", Shown("weaponAmmoMeter/textLink"));
            Do("quit");
            var rifle = Saved(s => s["Equipment"].Count() == 1 && s["Equipment"][0]["ConsumableLoaded"] != null)["Equipment"][0];
            Assert.Equal("Telescopic Sight", (string)rifle["Options"].Single()["Name"]);
            // Worked example: the three purchases cost 500, 200 and 15 in turn, leaving 9285
            // credits.
            Assert.Equal(10000 - 500 - 200 - 15, (int)Saved(s => true)["Credits"]);
        }

        [Fact]
        public void ReloadListsWhatFitsBuysWithCreditsAndLoadsACarriedMagazine()
        {
            ManageARifle(820);
            Do("click " + StoreRow + "/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.BuyAndInstall");
            // Opens the reload window for the first installed item, the shotgun just fitted.
            Do("call FFD_Weapon_InstalledScreen.ListButtonClicked 0 reload");
            Assert.Equal("Reload Underbarrel Shotgun", Shown("_windowTitle"));
            var rows = Do("show").Split('\n').Where(l => l.Contains("/Toggle/Label: ")).Select(l => l.Split(": ")[1].Trim('"'));
            Assert.Equal(new[] { "Shotgun Shells", "Shotgun Slugs" }, rows);

            // The first click on Shotgun Shells buys them, and the row's action then reads Load.
            Do("click Row(Clone)#1/Action");
            Assert.Equal("Load", Shown("Row(Clone)#1/Action/Text"));
            Do("click Row(Clone)#2/Action");
            // Shotgun Slugs cost more than the 10 credits left, so they are refused with a hint.
            Assert.Equal("Not enough credits to purchase!", HintShown());
            Do("call HintModalWindow.CloseWindow");
            Assert.Equal(10, _character.Credits);
            Do("click Row(Clone)#1/Action");
            // Loading the carried shells closes the reload window.
            Assert.Null(UnityEngine.Object.FindObjectOfType<_scripts.character_sheet.modal_windows.ReloadWindow>());
            Do("quit");
            // The loaded shells are saved on the shotgun option, not on the rifle.
            var shotgun = Saved(s => s["Equipment"].Count() == 1 && s["Equipment"][0]["Options"].Any(o => o["ConsumableLoaded"] != null))["Equipment"][0]["Options"][0];
            Assert.Equal("Shotgun Shells", (string)shotgun["ConsumableLoaded"]["Name"]);
        }

        [Fact]
        public void OpeningTheUpgradesTabKeepsTheInstalledShotgun()
        {
            ManageARifle();
            Do("click " + StoreRow + "/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.BuyAndInstall");
            Tabs("installedListLink", 1);
            Tabs("installedListLink", 0);
            // Switching to the upgrades tab and back still lists the fitted shotgun.
            Assert.Equal("Underbarrel Shotgun", Shown("installedWeapon_Prefab(Clone)/textLinks/1"));
        }

        [Fact]
        public void AnUnloadedMagazineIsListedToLoadAgain()
        {
            ManageARifle();
            Tabs("installedListLink", 2);
            Tabs("storeListLink", 0);
            Do("click " + StoreRow + "#1/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.BuyAndInstall");
            Do("click installedAmmo_Prefab(Clone)/buttonLink");
            Do("call FFD_Weapon_InstalledScreen.ListClicked");
            // The loaded magazine is taken out and kept, so the store's tab 1 then lists it to
            // install again.
            Do("call FFD_Weapon_InstalledScreen.Uninstall");
            Tabs("storeListLink", 1);
            Do("click " + StoreRow + "/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.Install");
            // Installing the carried magazine fills the meter again without a new purchase.
            Assert.Equal("30/30", Shown("weaponAmmoMeter/textLink"));

            // Another ammunition's details, checked on the loaded rifle, leave its magazine in.
            var rifle = (WeaponDM)EquipmentDM.Create(_character.Equipment.First(e => e.Name == "Assault Rifle"));
            var magazine = ((IConsumer)rifle.rawData).ConsumableLoaded;
            // CheckAmmo on another ammunition returns a result but leaves the same magazine object
            // loaded.
            Assert.NotNull(rifle.CheckAmmo(rifle.AmmoAllowed().Last()));
            Assert.Same(magazine, ((IConsumer)rifle.rawData).ConsumableLoaded);
        }

        [Fact]
        public void AmmunitionCostingMoreThanTheCreditsIsNeitherBoughtNorLoaded()
        {
            // After the 500-credit rifle only 10 credits remain, too few for the magazine.
            ManageARifle(510);
            Tabs("installedListLink", 2);
            Tabs("storeListLink", 0);
            Do("click " + StoreRow + "#1/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            // Both the buy-only path and the buy-and-install path must refuse with the same hint.
            foreach (var buy in new[] { "Purchase_Sell", "BuyAndInstall" })
            {
                Do("call FFD_Weapon_StoreScreen." + buy);
                Assert.Equal("Not enough credits to purchase!", HintShown());
                Do("call HintModalWindow.CloseWindow");
            }
            Assert.Equal("Unloaded", Shown("weaponAmmoMeter/textLink"));
            Assert.Equal(new[] { "Assault Rifle" }, _character.Equipment.Select(e => e.Name));
            // The refusal takes on no debt, and the credits stay at 10.
            Assert.Equal((10, 0), (_character.Credits, _character.Debt));
        }

        [Fact]
        public void ArrowsCarriedLoadOntoALongbow()
        {
            OpenSheet(200);
            Do("click _buttons/WEAPONS");
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn false");
            Do("click " + WeaponRow + "7");
            Do("click WEAPONS/purchaseBtn");
            // A bow that takes arrows, and a quiver of them (the core has no arrows).
            var bow = (RangedWeapon)_character.Equipment.Single(e => e.Name == "Longbow");
            bow.ConsumableTypeAllowed = "arrow";
            // The quiver's ConsumableType joins "arrow" and this bow's id with a comma.
            _character.addEquipment(new Ammunition { Name = "Arrows", ConsumableType = "arrow," + bow.Id, MaxAmount = 20, CurrentAmount = 20 });
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn true");
            Do("click " + WeaponRow + "1");
            Do("click WEAPONS/_manageBtn");
            Tabs("installedListLink", 2);
            Tabs("storeListLink", 1);
            Do("click " + StoreRow + "/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            // The console reply holding "threw" is taken as the call having raised an exception.
            Assert.DoesNotContain("threw", Do("call FFD_Weapon_StoreScreen.Install"));
            Assert.Equal("Arrows", bow.ConsumableLoaded?.Name);
            Assert.Equal("Arrows", Shown("installedAmmo_Prefab(Clone)/textLinks/1"));
            Do("click installedAmmo_Prefab(Clone)/buttonLink");
            Do("call FFD_Weapon_InstalledScreen.ListClicked");
            Assert.DoesNotContain("threw", Do("call FFD_Weapon_InstalledScreen.Uninstall"));
            // Uninstalling the arrows leaves the bow with no ammunition loaded.
            Assert.Null(bow.ConsumableLoaded);
        }

        [Fact]
        public void BuyAndInstallFitsTheShotgunBoughtNotTheStoresEntry()
        {
            ManageARifle(2000);
            Do("click " + StoreRow + "/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.BuyAndInstall");
            Do("call FFD_Weapon_InstalledScreen.ListButtonClicked 0 reload");
            // The first click buys the shells, and the second loads them into this rifle's
            // shotgun.
            Do("click Row(Clone)#1/Action");
            Do("click Row(Clone)#1/Action");
            Do("click ManageWeaponWindowFFD(Clone)/_closeButton");
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn false");
            Do("click " + WeaponRow + "1");
            Do("click WEAPONS/purchaseBtn");
            Do("call WeaponsListVC.OnDisplayOnlyPosessedBtn true");
            // Row 2 of the owned list is the second rifle, bought just above.
            Do("click " + WeaponRow + "2");
            Do("click WEAPONS/_manageBtn");
            Do("click " + StoreRow + "/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.BuyAndInstall");
            var shotguns = _character.Equipment.OfType<IUpgradable>().SelectMany(r => r.Options).OfType<IConsumer>();
            // Only the first rifle's shotgun holds shells, so the second got a shotgun of its own
            // rather than the same object.
            Assert.Equal(new[] { "Shotgun Shells", null }, shotguns.Select(s => s.ConsumableLoaded?.Name));

            // So is an upgrade: the Telescopic Sight fitted is a carried copy, not the store's entry.
            Tabs("installedListLink", 1);
            Do("click " + StoreRow + "#3/buttonLink");
            Do("call FFD_Weapon_StoreScreen.ListClicked");
            Do("call FFD_Weapon_StoreScreen.BuyAndInstall");
            var sight = _character.Equipment.OfType<IUpgradable>().SelectMany(r => r.Options).Single(o => o.Name == "Telescopic Sight");
            // A non-empty InstanceID marks the fitted sight as a carried instance.
            Assert.NotEqual(Guid.Empty, sight.InstanceID);
        }

        /// <summary>Clicks a row of a window's list, then its list's selection handler (wired in the prefab).</summary>
        static void Pick(string list, string row, string handler)
        {
            // The click selects the row, and the handler call then acts on that selection.
            Do("click " + list + "/listContainer/" + row + "/buttonLink");
            Do("call " + handler + ".ListClicked");
        }

        [Fact]
        public void ComputerGenericAndBattleDressWindowsInstallWithinBandwidthAndSlots()
        {
            OpenSheet(300000);
            Do("click _buttons/EQUIPMENT");
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn false");
            // Buys three items. In the owned-only view, row 1 is the Battle Dress, row 2 the Cloth
            // and row 3 the Hand Computer.
            foreach (var row in new[] { 1, 2, 6 })
            {
                Do("click " + Row + row);
                Do("click EQUIPMENT/purchaseBtn");
            }
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn true");
            Do("click " + Row + "3");
            Do("click EQUIPMENT/_upgradeBtn");
            // The computer starts with none of its bandwidth of 2 in use.
            Assert.Equal("0/2", Shown("bandwidthLink/textLink"));
            foreach (var row in new[] { "#3", "#1" })
            {
                Pick("softwareListLink/listlink", "listPrefab(Clone)" + row, "FFD_SoftwareList");
                Do("call FFD_SoftwareList.Purchase_Sell");
            }
            // Tab 1 of the software list shows the owned programs, one of which is installed next.
            Do("call mainScreen/softwareListLink/tablink FFD_TabControl.TabClicked 1");
            Do("call FFD_SoftwareList.TabClicked");
            Pick("softwareListLink/listlink", "listPrefab(Clone)#2", "FFD_SoftwareList");
            Do("call FFD_SoftwareList.Install");
            Assert.Equal("2/2", Shown("bandwidthLink/textLink"));
            Do("call FFD_InstalledList.ListButtonClicked 0 Sub");
            Pick("softwareListLink/listlink", "listPrefab(Clone)", "FFD_SoftwareList");
            Do("call FFD_SoftwareList.Install");
            // The Expert program asks for a skill, and the tenth row is Computers.
            Pick("skillScreen/skillList", "listPrefab(Clone)#10", "FFD_SkillScreen");
            Do("call FFD_SkillScreen.ChooseSkill");
            Do("call FFD_SkillScreen.Save");
            Do("call FFD_InstalledList.ListButtonClicked 1 Add");
            Assert.Equal("1/3", Shown("guiSoftwareItem(Clone)#2/textLinks/2"));
            Assert.Equal("(Computers) Expert", Shown("guiSoftwareItem(Clone)#2/textLinks/1"));
            // With the Expert program installed after the Sub and Add steps, the bandwidth still
            // reads 2/2.
            Assert.Equal("2/2", Shown("bandwidthLink/textLink"));
            Do("call ManageComputerWindow.CloseWindow");

            Do("click " + Row + "2");
            Do("click EQUIPMENT/_upgradeBtn");
            foreach (var row in new[] { "#1", "#2" })
            {
                Pick("storeListLink/listlink", "listPrefab(Clone)" + row, "FFD_General_Store");
                Do("call FFD_General_Store.PurchaseAndInstall");
            }
            Do("click installedListLink/listlink/listContainer/listPrefab(Clone)#2/buttonLink");
            // The second of the two fitted options is uninstalled, so only Climate Control remains
            // on the Cloth.
            Do("call FFD_General_Installed.Uninstall");
            Assert.Equal("Climate Control", Shown("installedListLink/listlink/listContainer/listPrefab(Clone)/textLinks/1"));
            Do("call ManageGenericWindow.CloseWindow");

            Do("click " + Row + "1");
            Do("click EQUIPMENT/_upgradeBtn");
            Pick("storeListLink/listlink", "listPrefab(Clone)#1", "FFD_Battledress_Store");
            Do("call FFD_Battledress_Store.Purchase_Sell");
            // Both the installed list and the store list of the battle dress are moved to tab 1
            // before the owned option is installed.
            Do("call mainScreen/installedListLink/tablink FFD_TabControl.TabClicked 1");
            Do("call FFD_Battledress_Installed.TabClicked");
            Do("call mainScreen/storeListLink/tablink FFD_TabControl.TabClicked 1");
            Do("call FFD_Battledress_Store.TabClicked");
            Pick("storeListLink/listlink", "listPrefab(Clone)", "FFD_Battledress_Store");
            Do("call FFD_Battledress_Store.Install");
            // The fitted option takes 2 of the battle dress's 4 slots.
            Assert.Equal("2/4", Shown("slotsLink/textLink"));

            Do("quit");
            // Waits for the copy in which the Battle Dress has its one option, then checks each
            // item's saved options and running software.
            var saved = Saved(s => s["Equipment"].Any(e => e["Options"]?.Count() == 1 && (string)e["Name"] == "Battle Dress"));
            JToken Item(string name) => saved["Equipment"].First(e => (string)e["Name"] == name);
            Assert.Equal("Arm-mounted Gauss Rifle", (string)Item("Battle Dress")["Options"][0]["Name"]);
            Assert.Equal(new[] { "Climate Control" }, Item("Cloth")["Options"].Select(o => (string)o["Name"]));
            Assert.Equal(new[] { "Security", "(Computers) Expert" }, Item("Hand Computer")["RunningSoftware"].Select(o => (string)o["Name"]));
        }

        [Fact]
        public void TheSpecialisationScreenSavesAndClosesWithNoSoftwareChosen()
        {
            OpenSheet(300000);
            Do("click _buttons/EQUIPMENT");
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn false");
            Do("click " + Row + "6");
            Do("click EQUIPMENT/purchaseBtn");
            Do("call EquipmentListVC.OnDisplayOnlyPosessedBtn true");
            Do("click " + Row + "1");
            Do("click EQUIPMENT/_upgradeBtn");
            Do("call mainScreen/installedListLink/tablink FFD_TabControl.TabClicked 1");
            Do("call FFD_InstalledList.TabClicked");
            Pick("softwareListLink/listlink", "listPrefab(Clone)#2", "FFD_SoftwareList");
            Do("call FFD_SoftwareList.Purchase_Sell");
            Do("call mainScreen/softwareListLink/tablink FFD_TabControl.TabClicked 1");
            Do("call FFD_SoftwareList.TabClicked");
            // The special screen is closed once through Save and once through LoadSoftware, and
            // neither may throw.
            foreach (var close in new[] { "Save", "LoadSoftware" })
            {
                Pick("softwareListLink/listlink", "listPrefab(Clone)", "FFD_SoftwareList");
                Do("call FFD_SoftwareList.Install");
                Assert.Contains("specialScreen/title", Do("show"));
                Assert.DoesNotContain("threw", Do("call FFD_Computer_SpecialScreen." + close));
                Assert.DoesNotContain("specialScreen/title", Do("show"));
                Do("click installedListLink/listlink/listContainer/guiHardwareItem(Clone)/buttonLink");
                // The installed hardware item is removed so the second round starts from the same
                // state.
                Do("call FFD_InstalledList.Uninstall");
            }
        }
    }
}

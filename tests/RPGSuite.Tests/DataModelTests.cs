// Tests of the app's data-model layer (CharacterDM, SkillDM, AttributeDM, EquipmentDM, WeaponDM, AmmoDM) over a DataManager
// logged in to the stand-in cloud, joined as DataManagerAdapter joins them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;
using RPGSuiteCloud;
using TCG_CS_Engine.com.torbelio.Traveller;
using UnityEngine;
using Xunit;
using static SkillChangeStatus;
using CharacterDM = _scripts.data_source.data_models.CharacterDM;
using Sex = _scripts.data_source.data_models.Gender;

namespace RPGSuite.Tests
{
    /// <summary>
    /// Sharing the xUnit "Cloud" collection keeps these tests from running in parallel with the
    /// other tests in it, which matters because they all log in as the same cloud user and Dispose
    /// deletes every character that user has.
    /// </summary>
    [Collection("Cloud")]
    public class DataModelTests : IDisposable
    {
        /// <summary>
        /// Every temporary data folder made by LogIn(emptyFolder: true) is recorded here so Dispose
        /// can delete them all, including ones left behind by an earlier re-login in the same test.
        /// </summary>
        readonly List<string> _folders = new List<string>();
        /// <summary>
        /// The current data folder. LogIn keeps it unless asked for an empty one, so a plain
        /// re-login sees the files written before it.
        /// </summary>
        string _root;
        /// <summary>
        /// The DataManager of the latest login. Each LogIn closes the previous one and replaces it.
        /// </summary>
        DataManager _dm;

        /// <summary>
        /// Reads TestCloud.Server only for its side effect, selects the RestSharp provider and a
        /// quiet, reset headless player, then logs in over a fresh empty folder so no test starts
        /// with another test's local files.
        /// </summary>
        public DataModelTests()
        {
            _ = TestCloud.Server;
            Api.SetProvider(ApiProviderType.RestSharp);
            HeadlessPlayer.Reset(); HeadlessPlayer.Quiet = true;
            LogIn(emptyFolder: true);
        }

        public void Dispose()
        {
            LogIn();   // closing waits for the uploads; then leave the shared cloud without characters
            // Deletes each character the user has in the list, not only those this test made, so
            // the next test finds the shared account without characters.
            foreach (var c in _dm.Characters) _dm.Delete(c, true);
            _dm.OnClosing(); HeadlessPlayer.Reset();
            // An IOException while removing a folder is swallowed so teardown still finishes. Any
            // other exception type still fails the test.
            foreach (var f in _folders) try { Directory.Delete(f, true); } catch (IOException) { }
        }

        /// <summary>
        /// Closes the previous DataManager before opening a new one, so two managers never share
        /// the folder. The final assertion requires the login callback to have run before
        /// DataManager.LogIn returns. Otherwise got is still null and the test fails here.
        /// </summary>
        void LogIn(bool emptyFolder = false)
        {
            _dm?.OnClosing();
            // The "N" format gives 32 hex digits without hyphens, so each test gets its own folder
            // under the temp path.
            if (emptyFolder) _folders.Add(_root = Path.Combine(Path.GetTempPath(), "rpgsuite-dm-" + Guid.NewGuid().ToString("N")));
            // CustomPath is set before every login, so the reused or new _root is the folder that
            // login reads and writes.
            DataManager.CustomPath = _root;
            DataManager got = null;
            DataManager.LogIn(new ClientSettings { LogonType = LogonType.WordPress, WordPressUsername = TestCloud.User, WordPressPassword = TestCloud.Password },
                (dm, record, text) => got = dm);
            Assert.NotNull(_dm = got);
        }

        // As DataManagerAdapter.CreateNewCharacter and CreateFakeCharacter make them.
        CharacterDM Blank() => new CharacterDM(Character.BlankCharacter, _dm);

        /// <summary>
        /// Passes the one algorithm instance as both arguments to the generator. The character is
        /// then saved through _dm before it is wrapped, so a later Reload finds it in
        /// _dm.Characters without Persist.
        /// </summary>
        CharacterDM Random()
        {
            var alg = new RandomCharacterCreationAlgorithm();
            var c = TravellerCharacterGenerator.produceCharacter(alg, alg);
            _dm.Save(c); return new CharacterDM(c, _dm);
        }

        /// <summary>Runs the save (default Save(true), as the sheet menu does) and waits till it has written the
        /// character here and in the cloud.</summary>
        void Persist(CharacterDM c, Action save = null)
        {
            // The id is lower-cased to match the file names used both locally and in the cloud's
            // asset folder.
            string id = c.RawCharacter.Id.ToString().ToLowerInvariant();
            string local = Path.Combine(_root, "TorbeLio", "DigitalCharacterSheet", "users", TestCloud.UserId, id + ".json");
            string cloud = Path.Combine(TestCloud.Server.DataFolder, "assets", TestCloud.UserId, id);
            // The file is read before saving so that a copy left by an earlier save is not
            // mistaken for the new one.
            var before = Read(local);
            (save ?? (() => c.Save(true)))();
            // Polls every 20 ms for at most 20 s.
            for (var until = DateTime.UtcNow.AddSeconds(20); ; Thread.Sleep(20))
            {
                var now = Read(local);
                // Three conditions end the wait. The local file must exist, it must differ from
                // the earlier copy (or be new), and it must equal the cloud copy byte for byte. A
                // missing cloud file compares as an empty array, so a non-empty local file never
                // matches it.
                if (now != null && (before == null || !now.SequenceEqual(before)) && now.SequenceEqual(Read(cloud) ?? new byte[0])) return;
                // Passes while the deadline is ahead and fails the test with this message once it
                // has gone by.
                Assert.True(DateTime.UtcNow < until, "the character was not saved");
            }
        }

        /// <summary>
        /// Returns null both for a missing file and for one that cannot be read yet (an
        /// IOException), so the polling loop simply tries again on its next pass.
        /// </summary>
        static byte[] Read(string file) { try { return File.Exists(file) ? File.ReadAllBytes(file) : null; } catch (IOException) { return null; } }

        /// <summary>Logs in again (over an emptied data folder when asked) and wraps the stored copy.</summary>
        CharacterDM Reload(CharacterDM c, bool emptyFolder = false) { LogIn(emptyFolder); return new CharacterDM(_dm.Characters.Single(x => x.Id == c.RawCharacter.Id), _dm); }
        /// <summary>
        /// Persist runs first, so the reload is certain to see what this save wrote both here and
        /// in the cloud.
        /// </summary>
        CharacterDM Reloaded(CharacterDM c, Action save = null) { Persist(c, save); return Reload(c); }

        /// <summary>
        /// Flattens the skill tree depth-first, each skill before its children, treating null
        /// children as none. Searches therefore reach specialisations such as Slug under Gun
        /// Combat.
        /// </summary>
        static IEnumerable<SkillDM> All(IEnumerable<SkillDM> skills) => skills.SelectMany(s => new[] { s }.Concat(All(s.children ?? new List<SkillDM>())));
        /// <summary>
        /// Takes the first skill with that title anywhere in the tree. First throws if none carries
        /// it.
        /// </summary>
        static SkillDM Skill(CharacterDM c, string title) => All(c.CategorySkills).First(s => s.title == title);

        /// <summary>
        /// One string holding the basics, each attribute's total/base, each term and each learned
        /// skill with its level, so comparing two summaries checks all of them at once. A null
        /// homeworld joins as an empty field.
        /// </summary>
        static string Summary(CharacterDM c) => string.Join("|", new object[] { c.Name, c.Age, c.Sex, c.Race.Name, c.Cash, c.HomeWorld?.Name }
            .Concat(c.Attributes().Select(a => a.Type + " " + a.TotalValue + "/" + a.BaseValue))
            .Concat(c.Terms().Select(t => t.Name + " " + t.Assignment + " " + t.Rank + " " + t.OutcomesAsText()))
            .Concat(All(c.CategorySkills).Where(s => s.IsLearned).Select(s => s.title + " " + s.Level)));

        /// <summary>
        /// Single throws when no catalogue entry, or more than one, carries the name.
        /// </summary>
        IEquipment Catalogue(string name) => _dm.Equipment.Single(e => e.Name == name);

        /// <summary>Buys the item into the inventory, as the equipment tab does, and returns the carried one.</summary>
        WeaponDM CarryWeapon(CharacterDM c, string name)
        {
            // The cast throws if the carried item with that name is not a WeaponDM.
            c.AddEquipment(EquipmentDM.Create(Catalogue(name))); return (WeaponDM)c.Inventory().Single(e => e.Name == name);
        }

        // 1. create, save, reload

        [Fact] public void RandomCharacter_SavedAsCreateFakeCharacterDoes_ReloadsWhole()
        {
            var c = Random();
            // These checks make the summary comparison cover skills and terms that are really
            // there, not empty lists.
            Assert.Contains(All(c.CategorySkills), s => s.IsLearned); Assert.NotEmpty(c.Terms());
            Assert.Equal(Summary(c), Summary(Reload(c)));
        }

        [Fact] public void NewCharacter_SavedThroughCharacterDM_ReloadsHere_AndFromTheCloudIntoAnEmptyFolder()
        {
            var c = Blank();
            c.OverwriteBasics("Jamison Vance", 30, "Human", Sex.MALE);
            Persist(c);
            Assert.Equal(Summary(c), Summary(Reload(c)));
            // The empty folder leaves only the cloud copy to load the character from.
            Assert.Equal(Summary(c), Summary(Reload(c, emptyFolder: true)));
        }

        [Fact] public void ASaveWhoseUploadNeverArrived_WinsOverTheCloudAtTheNextLogin()
        {
            var c = Blank();
            c.OverwriteBasics("Jamison Vance", 30, "Human", Sex.MALE);
            Persist(c);
            // Closed first, so no later save by this manager can overwrite the edited file.
            _dm.OnClosing();
            string id = c.RawCharacter.Id.ToString().ToLowerInvariant();   // a rename written here at quit, never uploaded
            string local = Path.Combine(_root, "TorbeLio", "DigitalCharacterSheet", "users", TestCloud.UserId, id + ".json");
            File.WriteAllText(local, File.ReadAllText(local).Replace("\"Jamison Vance\"", "\"Jamison Vance II\""));
            // Dated a minute ahead, the edited local file is newer than the cloud copy.
            File.SetLastWriteTimeUtc(local, DateTime.UtcNow.AddMinutes(1));
            Assert.Equal("Jamison Vance II", Reload(c).Name);
            // A fresh folder can only get the renamed character from the cloud, so the newer local
            // file must have been uploaded at the previous login.
            Assert.Equal("Jamison Vance II", Reload(c, emptyFolder: true).Name);
        }

        // 2. CharacterDM rules

        [Fact] public void ANewRaceMovesTheRacialBonus()
        {
            var c = Blank();
            c.OverwriteBasics("Kiraal", 34, "Aslan", Sex.FEMALE);
            // The expected totals assume blank attributes of 7, with Aslan adding 2 to Str (9) and
            // taking 2 from Dex (5).
            Assert.Equal((7 + 2, 7 - 2), (c.FindAttribute(Attr.Str).TotalValue, c.FindAttribute(Attr.Dex).TotalValue));
        }

        [Fact] public void TheSameGenderAgainKeepsTheAvatarsCustomGender()
        {
            var c = Blank();
            c.RawCharacter.Avatar.CustomGender = "Male_Tall";   // as the avatar editor leaves it
            c.OverwriteBasics("Jamison Vance", 31, "Human", Sex.MALE);
            // Choosing the gender it already has leaves the avatar's custom gender alone. The
            // switch to female below clears it.
            Assert.Equal(("Male", "Male_Tall"), (c.RawCharacter.Gender.name, c.RawCharacter.Avatar.CustomGender));
            c.OverwriteBasics("Jamison Vance", 31, "Human", Sex.FEMALE);
            Assert.Null(c.RawCharacter.Avatar.CustomGender);
        }

        [Fact] public void AShortfallBecomesDebt()
        {
            var c = Blank();
            c.OverwriteFinances(2000, 100, 500);
            c.SubtractCredits(800); c.AddCredits(50);
            // Worked example: cash 500 less 800 leaves cash 0 and adds the 300 shortfall to debt
            // 100, giving 400. The later 50 goes to cash, not to the debt, and the pension is
            // untouched.
            Assert.Equal((2000, 100 + 300, 50), (c.Pension, c.Debt, c.Cash));
        }

        [Fact] public void AManualHomeworldNameMakesACopyOfTheChosenWorld()
        {
            var c = Blank();
            var regina = _dm.Worlds.Single(w => w.Name == "Regina");
            // Setting a manual name must not rename the shared world. The homeworld becomes a copy
            // that keeps Regina's UWP and tech level.
            c.OverwriteHomeworld(new TravellerLocation { world = regina, ManualName = "Regina Downport" });
            Assert.Equal(("Regina Downport", regina.UWP, regina.techLevel), (c.HomeWorld.Name, c.HomeWorld.UWP, c.HomeWorld.techLevel));
            Assert.Equal("Regina", regina.Name);
        }

        // 3. SkillDM level rules (SkillsListingVC steps levels through TryChangeLevel)

        [Fact] public void SkillLevel_Runs0To15_AndNoLevelUnlearns()
        {
            var c = Blank();
            var admin = Skill(c, "Admin");
            // Levels 16 and -1 are both refused, and the refused changes do not make the skill
            // learned.
            Assert.Equal((WRONG_VALUE, WRONG_VALUE), (admin.TryChangeLevel(16), admin.TryChangeLevel(-1)));
            Assert.False(c.RawCharacter.hasSkill("Admin"));
            Assert.Equal(SUCCESS, admin.TryChangeLevel(15)); Assert.Equal(15, c.RawCharacter.getSkill("Admin").Level);
            // A null level unlearns the skill, and the modifier drops back to the untrained -3.
            Assert.Equal(SUCCESS, admin.TryChangeLevel(null)); Assert.Equal((false, -3), (c.RawCharacter.hasSkill("Admin"), admin.Modifier));
        }

        [Fact] public void ParentSkill_StaysAt0_AndIsKeptWhileASpecialisationIsAbove0()
        {
            var c = Blank();
            var gun = Skill(c, "Gun Combat");
            // A parent skill cannot rise above 0, but setting it to 0 learns it.
            Assert.Equal((PARENT_SKILL_LIMIT, SUCCESS), (gun.TryChangeLevel(1), gun.TryChangeLevel(0)));
            int updates = 0; c.onCharacterUpdated += () => updates++;
            Assert.Equal(SUCCESS, gun.children.Single(s => s.title == "Slug").TryChangeLevel(2));
            Assert.Equal(1, updates);   // the specialisation's change reaches the sheet and schedules a save
            // While Slug is above 0, Gun Combat cannot be unlearned.
            Assert.Equal(PARENT_SKILL_REQUIRED, gun.TryChangeLevel(null));
            var back = Reloaded(c);
            var gunBack = Skill(back, "Gun Combat");
            Assert.Equal((0, 2), (gunBack.Level, gunBack.children.Single(s => s.title == "Slug").Level));
            Assert.Equal("Gun Combat", back.RawCharacter.getSkill("Slug").Parent.Name);
        }

        [Fact] public void JackOfAllTrades_IsTheOneMarkedSkill_UntrainedAtMinus3()
        {
            var c = Blank();
            var jack = c.JackOfAllTradesSkill;
            // Assert.Single with a predicate returns the one matching skill, which must be the
            // very object the character exposes as its Jack of All Trades.
            Assert.Same(jack, Assert.Single(All(c.CategorySkills), s => s.IsJackOfAllTrades));
            Assert.Equal((null, -3), (jack.Level, jack.Modifier));
            Assert.Equal(SUCCESS, jack.TryChangeLevel(2));
            // Once learned at 2, its modifier equals its level.
            Assert.Equal((2, 2), (c.RawCharacter.getSkill(jack.title).Level, c.JackOfAllTradesSkill.Modifier));
        }

        [Fact] public void Talent_SetsItsPowersLevels_WhichCannotBeSetThemselves()
        {
            var c = Blank();
            var telepathy = c.CategorySkills.Single(s => s.type == SkillType.TALENT && s.title == "Telepathy");
            var read = telepathy.children.Single(p => p.title == "Read Surface Thoughts");   // difficulty 10
            // A power refuses a direct change. Its level follows the talent's.
            Assert.Equal((UNCHANGABLE, SUCCESS), (read.TryChangeLevel(1), telepathy.TryChangeLevel(4)));
            // Worked example: Telepathy at 4 gives this power 4 + 8 - 10 = 2. Setting the talent
            // also adds the Psionic trait.
            Assert.Equal((4 + 8 - 10, 4), (read.Level, c.RawCharacter.Talents.Single(t => t.Name == "Telepathy").Level));
            Assert.True(c.RawCharacter.hasTrait("Psionic"));
        }

        // 4. AttributeDM injury and healing

        [Fact] public void Injury_StopsAtZero_AndHealingAtTheUninjuredValue()
        {
            var str = Blank().FindAttribute(Attr.Str);
            // Worked example with Str 7: injury 3 leaves 4. Injury 50 caps the injury at 7 and the
            // total at 0. Healing 2 gives 2. Healing 50 clears the injury and restores 7.
            str.ApplyInjury(3); Assert.Equal((3, 4), (str.Injury, str.TotalValue));
            str.ApplyInjury(50); Assert.Equal((7, 0), (str.Injury, str.TotalValue));
            str.Heal(2); Assert.Equal(2, str.TotalValue);
            str.Heal(50); Assert.Equal((0, 7), (str.Injury, str.TotalValue));
        }

        // 5. WeaponDM ammunition (the reload panel lists AmmoAllowed; the attack window spends rounds)

        [Fact] public void LoadAmmo_TakesOnlyFittingAmmo_AndASecondLoadOnlyUnloads()
        {
            var rifle = CarryWeapon(Blank(), "Assault Rifle");
            var allowed = rifle.AmmoAllowed();
            // Exactly two magazines fit the rifle, and each is offered full.
            Assert.Equal(new[] { "Assault Rifle Magazine", "Assault Rifle Magazine (Armour Piercing)" }, allowed.Select(a => a.Name).OrderBy(n => n));
            Assert.All(allowed, a => Assert.Equal(a.MaxAmmount, a.CurrentAmount));
            var pistolMagazine = (AmmoDM)EquipmentDM.Create(Catalogue("Autopistol Magazine"));
            // The pistol magazine neither fits nor loads, and the refused load leaves the rifle
            // empty.
            Assert.Equal((false, false), (rifle.IsCompatible(pistolMagazine), rifle.LoadAmmo(pistolMagazine)));
            Assert.Null(rifle.LoadedAmmo());
            // A fitting magazine loads, and a full one sets the rounds left to the rifle's
            // capacity.
            Assert.True(rifle.LoadAmmo(allowed[0])); Assert.Equal(rifle.AmmoCapacity, rifle.AmmoLeft);
            Assert.True(rifle.LoadAmmo(allowed[1])); Assert.Null(rifle.LoadedAmmo());   // with a magazine in, a load only unloads
            // With the rifle now empty, the same call loads the magazine.
            Assert.True(rifle.LoadAmmo(allowed[1])); Assert.Equal(allowed[1].Name, rifle.LoadedAmmo().Name);
        }

        [Fact] public void UseAmmo_OfAWeaponThatIsNotAutomaticSpendsNothingOnABurst()
        {
            var pistol = CarryWeapon(Blank(), "Autopistol");
            pistol.LoadAmmo(pistol.AmmoAllowed()[0]);
            int full = pistol.AmmoLeft;
            // A burst from a weapon that is not automatic spends nothing, while a single shot
            // spends one round.
            pistol.UseAmmo(AttackMode.BURST); Assert.Equal(full, pistol.AmmoLeft);
            pistol.UseAmmo(AttackMode.SINGLE); Assert.Equal(full - 1, pistol.AmmoLeft);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>
    /// Character selection and import/export (J7, J8), driven from the start as the user clicks and types.
    /// </summary>
    public class SelectionJobTests : StartSession
    {
        static string UserFolder(string id) => Path.Combine(TestCloud.Server.DataFolder, "assets", id);

        static void Enter(string user)
        {
            LogIn(user);
            Do("call HintModalWindow.CloseWindow");
        }

        [Fact]
        public void NewCharacterIsSavedInTheCloudListedAfterARestartAndPreviewed()
        {
            var (user, id) = NewUser();
            Enter(user);
            Assert.Contains("_noCharactersText: \"No Characters\"", Do("show"));
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            Assert.StartsWith("saw", Do("wait screen: Sheet"));
            Do("quit");
            var saved = Directory.GetFiles(UserFolder(id)).Single();
            Assert.Contains("New Character", File.ReadAllText(saved));

            Start();
            Enter(user);
            var shown = Do("show");
            Assert.Contains("cellPrefab(Clone)/_name: \"New Character\"", shown);
            Assert.Contains("cellPrefab(Clone)/_ageRace: \"Age 18 • Human\"", shown);
            Do("click cellPrefab(Clone)");
            shown = Do("show");
            Assert.Contains("_sheet/_str: \"7\"", shown);
            Assert.Contains("_loadCharacterBtnText: \"Load Character\"", shown);
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            Assert.StartsWith("saw", Do("wait screen: Sheet"));
            Assert.Single(Directory.GetFiles(UserFolder(id)));
        }

        [Fact]
        public void PreviewShowsSkillsTermsContactsAndGear()
        {
            var (user, _) = NewUser();
            string skill = null;
            SeedCharacter("Mara", user, (dm, c) =>
            {
                skill = dm.Skills.First().Name;
                c.addSkill(dm.Skills.First());
                c.CareerHistory.Add(new Term { term = 1, careerName = "Scout", specializationName = "Courier" });
                c.Contacts.Add(new Contact { Name = "Old Jonas" });
                c.addEquipment(dm.Equipment.First(e => !(e is com.torbelio.Traveller.DataModel.Equipment.Weapon)), true);
            });
            Enter(user);
            Do("click cellPrefab(Clone)");
            var shown = Do("show");
            Assert.Contains("_skills/Skills 1/_leftName: \"" + skill + "\"", shown);
            Assert.Contains("_terms/Term 1/_branch: \"Courier\"", shown);
            Assert.Contains("_contacts/Contact 1/_name: \"Old Jonas\"", shown);
            Assert.Contains("_equipment/Equipment 1/_leftName: \"", shown);
        }

        [Fact]
        public void AHumanWhoseLastTermIsNavyLoadsItsModel()
        {
            var (user, _) = NewUser();
            SeedCharacter("Mara", user, (dm, c) => c.CareerHistory.Add(new Term { term = 1, careerName = "Navy" }));
            Enter(user);
            Do("click cellPrefab(Clone)");
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            Assert.StartsWith("saw", Do("wait Human_Navy_Male(Clone)"));
        }

        [Fact]
        public void SearchFiltersByNameAndDeleteRemovesLocallyAndInTheCloud()
        {
            var (user, id) = NewUser();
            SeedCharacter("Jamison", user);
            SeedCharacter("Mara", user);
            Enter(user);
            Do("type _searchBar jam");
            Do("call CharacterSelectionListingVC.OnSearchBarValueChanged jam");
            var shown = Do("show");
            Assert.Contains("\"Jamison\"", shown);
            Assert.DoesNotContain("\"Mara\"", shown);
            Do("type _searchBar zzz");
            Do("call CharacterSelectionListingVC.OnSearchBarValueChanged zzz");
            Assert.DoesNotContain("cellPrefab(Clone)", Do("show"));

            Do("type _searchBar mara");
            Do("call CharacterSelectionListingVC.OnSearchBarValueChanged mara");
            Do("click cellPrefab(Clone)");
            Do("call CharacterSelectionListingVC.OnDeleteCharacterBtn");
            Assert.DoesNotContain("\"Mara\"", Do("show"));
            Assert.True(Run(() => Directory.GetFiles(UserFolder(id)).Length == 1));
            Assert.DoesNotContain("Mara", File.ReadAllText(Directory.GetFiles(UserFolder(id)).Single()));
        }

        [Fact]
        public void ExportWritesTheFileAndImportListsItAgain()
        {
            var (user, _) = NewUser();
            SeedCharacter("Jamison", user);
            var file = Path.Combine(_data, "jamison.tchjson");
            Environment.SetEnvironmentVariable("RPGSUITE_PICK", file);
            try
            {
                Enter(user);
                Do("click cellPrefab(Clone)");
                Do("call CharacterSelectionListingVC.OnImportExportCharacterBtn");
                Assert.Contains("titleText: \"Export Succeeded\"", Do("show"));
                Assert.Contains("\"Jamison\"", File.ReadAllText(file));

                Do("call AlertModalWindow.CloseWindow");
                Do("click cellPrefab(Clone)");
                Do("call CharacterSelectionListingVC.OnImportExportCharacterBtn");
                Assert.Equal(2, Do("show").Split('\n').Count(l => l.EndsWith("_name: \"Jamison\"")));
            }
            finally { Environment.SetEnvironmentVariable("RPGSUITE_PICK", null); }
        }

        [Fact]
        public void ImportOfAFileThatIsNoCharacterFailsAndACancelledDialogChangesNothing()
        {
            var (user, _) = NewUser();
            var file = Path.Combine(_data, "notes.tchjson");
            File.WriteAllText(file, "{ \"just\": \"notes\" }");
            Environment.SetEnvironmentVariable("RPGSUITE_PICK", file);
            try
            {
                Enter(user);
                Do("call CharacterSelectionListingVC.OnImportExportCharacterBtn");
                var shown = Do("show");
                Assert.Contains("titleText: \"Import Failed!\"", shown);
                Assert.DoesNotContain("cellPrefab(Clone)", shown);

                Do("call AlertModalWindow.CloseWindow");
                Environment.SetEnvironmentVariable("RPGSUITE_PICK", null);
                Do("call CharacterSelectionListingVC.OnImportExportCharacterBtn");
                shown = Do("show");
                Assert.DoesNotContain("modal:", shown);
                Assert.Contains("_noCharactersText: \"No Characters\"", shown);
            }
            finally { Environment.SetEnvironmentVariable("RPGSUITE_PICK", null); }
        }
    }
}

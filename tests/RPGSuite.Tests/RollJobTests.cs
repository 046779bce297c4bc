/*
 * Drives rolls, skills, psionics, combat and healing on a loaded character through scripted UI
 * commands. Results are checked against totals recomputed from the dice each panel kept and from
 * panel fields read by name. Each test first calls OpenSheet. Select reveals a skill category and
 * clicks a row, which the skill and roll handlers then act on. AssertSaved quits the app, so it
 * comes last in any test that uses it. One test logs in again through a separate DataManager to
 * read the stored skills back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _scripts.data_source.data_models;
using com.torbelio.DCS.UI;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>
    /// Rolls and health (J22-J26), run from the start's Sheet scene on a new character, as the user drives them.
    /// </summary>
    public class RollJobTests : StartSession
    {
        static CharacterDM Character => Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel()).Character;
        /// <summary>
        /// Unity's FindObjectOfType returns null when no such object exists, which lets tests
        /// assert that a window has closed.
        /// </summary>
        static T Shown<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
        static int Value(object panel, string field) => Get<ColoredValueTextVC>(panel, field).RawValue;
        /// <summary>
        /// Only dice that are active and have rolled are counted, so a boon roll of three dice
        /// yields just the two dice it keeps.
        /// </summary>
        static int[] Dice(object panel) => Get<List<DieHexVC>>(panel, "_dice").Where(d => d.Active && d.LastRoll.HasValue).Select(d => d.LastRoll.Value).ToArray();
        /// <summary>
        /// Categories are flattened with only their direct children, and the first title match
        /// wins; First throws if no skill has that title.
        /// </summary>
        static SkillDM Skill(string title) => Character.CategorySkills.SelectMany(s => new[] { s }.Concat(s.children)).First(s => s.title == title);

        void OpenSheet()
        {
            LogIn();
            // The test requires the startup hint to be shown before it can be closed.
            Assert.NotNull(HintShown());
            Do("call HintModalWindow.CloseWindow");
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            // Both the skills list and the attribute list must exist before tests select rows or
            // drag attributes.
            Assert.True(Run(() => Shown<SkillsListingVC>() != null && Shown<AttributeListVC>() != null), Logged());
        }

        /// <summary>Shows every skill of one category (the dropdown's option), then selects the row titled so.</summary>
        static void Select(int category, string title)
        {
            // Passing false lists unpossessed skills too, so a row can be found for a skill at
            // level 0.
            Do("call SkillsListingVC.OnDisplayOnlyPosessedBtn false");
            Do("call UnityEngine.UI.Dropdown.set_value " + category);
            Do("call SkillsListingVC.OnCategoryDropdownChanged");
            // A row matches either the upper-cased title in brackets, such as "[DEXTERITY]", or
            // the plain title.
            var row = UnityEngine.Object.FindObjectsOfType<SkillsTableCellRowVC>().First(r => r.Columns[0].text == "[" + title.ToUpper() + "]" || r.Columns[0].text == title);
            var cell = row.transform.parent.parent;
            // Active sibling cells can share a name, and the click path must say which one is
            // meant.
            var cells = Enumerable.Range(0, cell.parent.childCount).Select(cell.parent.GetChild).Where(t => t.gameObject.activeSelf && t.name == cell.name).ToList();
            // A 1-based index is added only when names repeat. For example, the second of three
            // cells named C gives "C#2/_subcells/<row>".
            Do("click " + cell.name + (cells.Count > 1 ? "#" + (cells.IndexOf(cell) + 1) : "") + "/_subcells/" + row.name);
        }

        /// <summary>Quits (the app saves) and waits for the character's copy in the user's cloud to hold the text.</summary>
        void AssertSaved(string text)
        {
            // The character id is lower-cased to form the file name in the cloud folder.
            var file = Path.Combine(TestCloud.Server.DataFolder, "assets", TestCloud.UserId, Character.rawCharacter.Id.ToString().ToLowerInvariant());
            UnityEngine.Application.Quit();
            // Two frames are run so that quitting can process and start the save.
            UnityEngine.HeadlessPlayer.RunFrames(2);
            // The wait lasts up to 20 seconds. An IOException, which includes a missing file or
            // directory, counts as not saved yet.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { try { return File.ReadAllText(file).Contains(text); } catch (IOException) { return false; } }, 20000), text);
        }

        [Fact]
        public void SimpleRollTotalsTheDiceTheModifierAndADroppedAttribute()
        {
            OpenSheet();
            Do("call SheetScreen.OnRollBtn");
            // Three dice are chosen, and 274 adds a +1 modifier.
            Do("click Die 3");
            Do("call SimpleRollPanelVC.OnArbitraryModifierBtns true");
            // Dragging the second attribute into the drop box is expected to add DEX to the roll.
            Assert.StartsWith("dragged", Do("drag attrViewTemplate(Clone)#2 _attributeDropBox"));
            Do("call SimpleRollPanelVC.OnRollBtn");
            var panel = Shown<SimpleRollPanelVC>();
            Assert.Equal("DEX", Get<AttributeVC>(panel, "_attribute").Abbreviature.text);
            Assert.Equal(3, Dice(panel).Length);
            Assert.Equal(Dice(panel).Sum() + 1 + Character.FindAttribute(Attr.Dex).Modifier, Value(panel, "_rollResult"));

            Do("click _boonToggle");
            Do("call SimpleRollPanelVC.OnBoonBaneBtns true");
            Do("call SimpleRollPanelVC.OnRollBtn");
            var kept = Dice(panel);
            Assert.Equal(2, kept.Length);
            // The kept dice must be the two highest of the three rolled, in descending order.
            Assert.Equal(Get<List<DieHexVC>>(panel, "_dice").Take(3).Select(d => d.LastRoll.Value).OrderByDescending(r => r).Take(2), kept);
            Assert.Equal(kept.Sum() + 1 + Character.FindAttribute(Attr.Dex).Modifier, Value(panel, "_rollResult"));
        }

        [Fact]
        public void SkillsTabRaisesSkillsUnderTheParentRulesAndAddsACustomSkill()
        {
            OpenSheet();
            Select(4, "Dexterity");
            Do("call SkillsListingVC.OnChangeSelectedSkillValueBtn true");
            // Raising Dexterity once leaves Athletics at 0.
            Assert.Equal(0, Skill("Athletics").Level);
            Select(4, "Dexterity");
            Do("call SkillsListingVC.OnChangeSelectedSkillValueBtn true");
            Do("call SkillsListingVC.OnChangeSelectedSkillValueBtn true");
            Select(4, "Athletics");
            Do("call SkillsListingVC.OnChangeSelectedSkillValueBtn false");
            // Decreasing Athletics is refused with this hint, and its level stays 0.
            Assert.Equal("Decrease child skill values before decreasing the root skill value!", HintShown());
            Do("call HintModalWindow.CloseWindow");
            Assert.Equal(0, Skill("Athletics").Level);

            Select(2, "Custom Skill");
            // Raising the Custom Skill row opens a window for naming the skill.
            Do("call SkillsListingVC.OnChangeSelectedSkillValueBtn true");
            Do("type _customSkill Starship Cook");
            Do("call CustomSkillModalWindow.OnApplyBtn");
            Assert.Contains("\"Starship Cook\"", Do("show"));
            Assert.Equal(1, Skill("Dexterity").Level);
            // The id is captured before quitting so the stored character can be found after the
            // second login.
            var id = Character.rawCharacter.Id;
            AssertSaved("Starship Cook");

            com.torbelio.Traveller.DataManager dm = null;
            // The second DataManager uses its own data path under _data, so it reads the cloud
            // copy rather than the running app's data.
            com.torbelio.Traveller.DataManager.CustomPath = Path.Combine(_data, "again");
            com.torbelio.Traveller.DataManager.LogIn(new com.torbelio.Traveller.ClientSettings { LogonType = RPGSuiteCloud.LogonType.WordPress,
                WordPressUsername = TestCloud.User, WordPressPassword = TestCloud.Password }, (d, r, f) => dm = d);
            // dm is read right after LogIn, so the login callback must have run by then.
            var again = new CharacterDM(dm.Characters.Single(c => c.Id == id), dm).CategorySkills.SelectMany(s => new[] { s }.Concat(s.children)).ToList();
            dm.OnClosing();
            Assert.Equal(1, again.First(s => s.title == "Dexterity").Level);
            // The custom skill is stored under the Profession parent.
            Assert.Equal("Profession", again.First(s => s.title == "Starship Cook").parent.title);
        }

        [Fact]
        public void SkillCheckFallsBackOnJackOfAllTradesPresetsTheBaneAndGivesTheEffect()
        {
            OpenSheet();
            Do("click _fatigueToggle");
            // Fatigue is set first, and the roll panel shows it as the preset bane.
            Do("call CharacterStatesVC.OnFatigueToggle");
            Select(2, "Jack-of-all-Trades");
            // Three raises are expected to display Jack-of-all-Trades as 2.
            for (int i = 0; i < 3; i++) Do("call SkillsListingVC.OnChangeSelectedSkillValueBtn true");
            Select(2, "Profession");
            Do("call SkillsListingVC.OnRollBtn");
            Do("click Difficult");
            Do("call SkillRollingPanelVC.OnDifficultyToggles");
            Do("call SkillRollingPanelVC.OnArbitraryModifierBtns true");
            Do("call SkillRollingPanelVC.OnRollBtn");
            var panel = Shown<SkillRollingPanelVC>();
            // Profession is selected, yet the roll panel names Jack-of-all-Trades as the skill
            // used.
            Assert.Equal("Jack-of-all-Trades 2", Get<SkillInfoVC>(panel, "_skillInfo").Name.text);
            Assert.Equal("BANE: fatigued", Get<UnityEngine.UI.Toggle>(panel, "_baneToggle").GetComponentInChildren<UnityEngine.UI.Text>().text);
            // The bane keeps two dice.
            Assert.Equal(2, Dice(panel).Length);
            // The total adds the dice, the +1 modifier, the (2 - 3) term and INT's modifier. The
            // effect against Difficult is that total minus 10.
            int total = Dice(panel).Sum() + 1 + (2 - 3) + Character.FindAttribute(Attr.Int).Modifier;
            Assert.Equal(total, Value(panel, "_rollResult"));
            Assert.Equal(total - 10, Value(panel, "_effectValue"));
        }

        [Fact]
        public void SkillCheckResultFollowsAGearRowSwitchedOff()
        {
            OpenSheet();
            var kit = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel()).Equipment().First(e => e.Name == "Electronics Toolkit");
            Character.AddEquipment(kit);
            // The toolkit is added and equipped so that the Electronics roll lists it as a gear
            // row.
            Character.Equip(kit);
            Select(6, "Electronics");
            Do("call SkillsListingVC.OnRollBtn");
            Do("call SkillRollingPanelVC.OnRollBtn");
            var panel = Shown<SkillRollingPanelVC>();
            int result = Value(panel, "_rollResult");
            Do("click Bonus 1/Toggle");
            // Switching off the gear row lowers the result by one, and the effect is that result
            // minus 8.
            Assert.Equal(result - 1, Value(panel, "_rollResult"));
            Assert.Equal(result - 1 - 8, Value(panel, "_effectValue"));
        }

        [Fact]
        public void PsionicRollPaysWhatPsiCanAndTheRestHurtsHealth()
        {
            OpenSheet();
            Do("call AttributeListVC.OnShowAttributeModalBtn");
            // The seventh attribute template is toggled on before PSI is edited.
            Do("click templateAttributeVC(Clone)#7/_toggle");
            Do("call AttributesModalWindow.OnApplyBtn");
            Do("call AttributeListVC.OnShowAttributeModalBtn");
            // This makes one minus click for each point PSI's base is above 2. For example, a base
            // of 9 takes 7 clicks.
            for (int i = Character.FindAttribute(Attr.Psi).BaseValue; i > 2; i--) Do("call EditableAttributeVC.OnPlusMinusBtns false");
            Do("call AttributesModalWindow.OnApplyBtn");
            Select(0, "Regeneration");
            Do("call SkillsListingVC.OnRollBtn");
            var panel = Shown<PsiRollPanelVC>();
            Assert.Equal(2, Value(panel, "_psiCostField"));
            Assert.Equal(1, Value(panel, "_healthCostField"));
            Assert.Contains("/_rangeMinusBtn: button disabled", Do("show"));   // Personal: no shorter range
            foreach (var power in new[] { "Regeneration", "custom power", "Regeneration" })   // the dropdown holds its first option
                Do("pick _powerChoice " + power);
            Do("click _rangePlusBtn");
            Assert.Equal("CLOSE", Get<UnityEngine.UI.Text>(panel, "_rangeTitleLablel").text);
            // At CLOSE range the health cost is expected to be 6 - 2, that is 4.
            Assert.Equal(6 - 2, Value(panel, "_healthCostField"));
            Do("click _rangeMinusBtn");
            Assert.Equal(1, Value(panel, "_healthCostField"));
            // Five modifier clicks add +5 to the psionic roll.
            for (int i = 0; i < 5; i++) Do("click Roll/_modifierPlus");
            Do("click Roll/_rollBtn");
            var roll = Shown<RollPanel>();
            // The psionic total is the dice plus 5, PSI's modifier and Awareness's modifier; the
            // effect is that total minus 8.
            int result = Dice(roll).Sum() + 5 + Character.FindAttribute(Attr.Psi).Modifier + Skill("Awareness").Modifier;
            Assert.Equal(result, Value(roll, "_rollResult"));
            Assert.Equal(result - 8, Value(Shown<RollResultPanel>(), "_effectValue"));

            Do("click Psionic Roll Modal Window(Clone)/_applyBtn");
            // A single STR minus click in the damage window puts 1 point of injury on STR.
            Do("click STR/_minusBtn");
            Do("click Damage/_applyBtn");
            Assert.Null(Shown<PsiRollModalWindow>());
            // After the apply and the damage, PSI's total is 0 and the psionic window has closed.
            Assert.Equal(0, Character.FindAttribute(Attr.Psi).TotalValue);
            Assert.Equal(1, Character.FindAttribute(Attr.Str).Injury);
        }

        [Fact]
        public void CombatSkillUseListsTheSkillsFirstAndAddsTheActionModifier()
        {
            OpenSheet();
            Do("click _buttons/COMBAT");
            Do("call CombatPanelVC.OnDodgeParryDiveBtns false");
            // The dodge/parry/dive handler is called twice with false before the skill switch.
            Do("call CombatPanelVC.OnDodgeParryDiveBtns false");
            Do("click _majorSwitches/SKILL");
            // The skill roll window must open before Select can find rows in it.
            Do("wait Skill Roll Modal Window");
            Select(5, "Broker");
            Do("call SkillsListingVC.OnRollBtn");
            var panel = Shown<SkillRollingPanelVC>();
            Assert.Equal("Broker -", Get<SkillInfoVC>(panel, "_skillInfo").Name.text);
            Do("call SkillRollingPanelVC.OnRollBtn");
            // The expected result subtracts 2 and 3 from the dice sum and adds INT's modifier.
            Assert.Equal(Dice(panel).Sum() - 2 - 3 + Character.FindAttribute(Attr.Int).Modifier, Value(panel, "_rollResult"));
        }

        static AttributeDM Health(Attr a) => Character.FindAttribute(a);

        [Fact]
        public void HealthStatesFollowTheInjuriesAndSurgeryHealsTheToggledAttributes()
        {
            OpenSheet();
            foreach (var a in new[] { Attr.Str, Attr.End, Attr.Dex }) Health(a).ApplyInjury(1);
            // Forcing the model-updated message and running two frames lets the state text follow
            // the injuries set directly on the model.
            Character.ForceModelUpdatedMessage();
            UnityEngine.HeadlessPlayer.RunFrames(2);
            var states = Shown<CharacterStatesVC>();
            Assert.Equal("need surgery", Get<UnityEngine.UI.Text>(states, "_stateText").text);
            Do("call CharacterStatesVC.OnEnterExitSwitch");
            Do("call HealingPanelModalVC.OnHealModifierBtns true");
            Do("call HealingPanelModalVC.OnHealModifierBtns true");
            // STR and END are toggled for healing, DEX is not, and after apply only DEX keeps its
            // injury.
            Do("click StrAttribute");
            Do("click EndAttribute");
            Do("call HealingModalWindow.OnApplyBtn");
            Assert.Equal(new[] { 0, 0, 1 }, new[] { Attr.Str, Attr.End, Attr.Dex }.Select(a => Health(a).Injury));
            Assert.Equal("natural healing required", Get<UnityEngine.UI.Text>(states, "_stateText").text);
            // With one injury left, the state text asks for natural healing and the switch reads
            // "rest".
            Assert.Equal("rest", Get<UnityEngine.UI.Text>(states, "_switchText").text);

            Do("click _fatigueToggle");
            Do("call CharacterStatesVC.OnFatigueToggle");
            Do("click _unconsciousToggle");
            Do("call CharacterStatesVC.OnUnconsciousToggle");
            AssertSaved("\"States\":[8,2]");
        }

        [Fact]
        public void HealingGoesToTheToggledAttributesInTurnAndCareStoresTheDaysValue()
        {
            OpenSheet();
            Health(Attr.Str).ApplyInjury(3);
            Health(Attr.End).ApplyInjury(1);
            // The Wounded state is added directly, and first aid is then opened on that wounded
            // character.
            Character.AddState(com.torbelio.Traveller.DataModel.ManualHealthState.Wounded);   // as combat damage leaves it
            Character.ForceModelUpdatedMessage();
            Do("call CharacterStatesVC.OnFirstAidBtn");
            for (int i = 0; i < 3; i++) Do("call HealingPanelModalVC.OnHealModifierBtns true");
            Do("click EndAttribute");
            // END is toggled before STR. After apply END is healed to 0 and STR keeps 1 of its 3
            // injury points.
            Do("click StrAttribute");
            Do("call HealingModalWindow.OnApplyBtn");
            Assert.Equal(1, Health(Attr.Str).Injury);
            Assert.Equal(0, Health(Attr.End).Injury);

            // END's modifier is read before the next day so it can be added to the healing die.
            int end = Character.rawCharacter.getAttributeModifier("END");
            Do("call CharacterStatesVC.OnEnterExitSwitch");   // one injury left: rest, and the next day heals
            Do("call NextDayButtonVC.OnNextDayBtn");
            // Clicking the hex rolls the healing die, whose value is read below.
            Do("click _hex");
            int die = Get<DieHexVC>(Shown<HealingPanelModalVC>(), "_hex").LastRoll.Value;
            Do("call HealingModalWindow.CloseWindow");
            // The day's stored healing value is expected to equal END's modifier plus the die.
            Assert.Equal(end + die, Character.TodayHealingValue);
        }
    }
}

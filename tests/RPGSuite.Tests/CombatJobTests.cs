/*
 * Drives the app's combat screens through text commands given to Do (click, call, wait, type,
 * pick, show, quit) and checks both what show prints and the shared data model. Shown and
 * SubWeapons read the show listing with regular expressions: text values come back in quotes,
 * while buttons and toggles come back as words such as "button disabled" or "toggle on". Gear is
 * put straight onto the character through the model before the screens are used. Dice are
 * predicted by seeding Random, drawing the expected values, then seeding again with the same
 * number just before the app rolls.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using _scripts.data_source.data_models;
using com.torbelio.Traveller.DataModel.Equipment;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>
    /// The combat jobs (attack roll, combat rounds, initiative, taking damage) on a new character opened from the
    /// character selection, driven through the start's commands; dice are seeded with the player's Random.
    /// </summary>
    public class CombatJobTests : StartSession
    {
        /// <summary>
        /// The model is asked of the locator on every use; the tests change it directly and expect
        /// the screens to show and save those changes.
        /// </summary>
        static IDataModel Model => Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());

        /// <summary>
        /// Each step needs the one before it: the hint window is closed before the load button is
        /// called, and COMBAT is clicked only once the switch to the SKILLS tab has been seen.
        /// </summary>
        void OpenCombat()
        {
            LogIn();
            Do("call HintModalWindow.CloseWindow");
            Do("call CharacterSelectionListingVC.OnLoadCharacterBtn");
            Do("wait switching tab to: SKILLS");
            Do("click _buttons/COMBAT");
        }

        /// <summary>What show prints for the object whose path ends with PATH (its last line when several do).</summary>
        static string Shown(string path) =>
            Regex.Matches(Do("show"), "^\\S.*?" + Regex.Escape(path) + ": (.*)$", RegexOptions.Multiline).Last().Groups[1].Value;

        static int[] Dice(int seed, int n)
        {
            // Random.Range with ints excludes its upper bound, so each die is 1 to 6. The caller
            // seeds again with the same number just before the app rolls, so the app's first n
            // draws equal these as long as it draws in the same order.
            Random.InitState(seed);
            return Enumerable.Range(0, n).Select(_ => Random.Range(1, 7)).ToArray();
        }

        /// <summary>The character's assault rifle from the core equipment, worn, with a carried magazine loaded.</summary>
        static WeaponDM Arm(bool loaded = true)
        {
            var character = Model.Character;
            var rifle = Model.Equipment().First(e => e.Name == "Assault Rifle");
            character.AddEquipment(rifle);
            character.Equip(rifle);
            // The rifle is looked up again among the equipped items, so the object loaded and
            // returned is the one InventoryEquipped lists, not the entry passed to Equip.
            var worn = (WeaponDM)character.InventoryEquipped().First(e => e.Name == rifle.Name);
            if (loaded)
            {
                character.AddEquipment(Model.Equipment().First(e => e.Name == "Assault Rifle Magazine"));
                // The first AmmoDM in the inventory is taken to be the magazine just added, so the
                // character must carry no other ammunition.
                var magazine = (AmmoDM)character.Inventory().First(e => e is AmmoDM);
                worn.LoadAmmo(magazine);
                character.DropEquipment(magazine.rawData);
            }
            return worn;
        }

        /// <summary>
        /// Rounds left in the loaded magazine, read through the weapon's raw data.
        /// </summary>
        static int Rounds(WeaponDM rifle) => ((IMultishotRangedWeapon)rifle.rawData).ConsumableLoaded.CurrentAmount;

        void OpenAttackOnTheRifle()
        {
            Do("click _majorSwitches/ATTACK");
            Do("wait AttackWindow");
            // Entry #2 of the equipment list is the rifle's group; entry #1 is Unarmed Strike, as
            // the first attack test checks.
            Do("click equipmentList/scrolllink/Viewport/Content/listPrefab(Clone)#2/buttonLink");
        }

        [Fact]
        public void AttackWindowListsTheGroupsAndRollsTheChosenWeaponAndMode()
        {
            OpenCombat();
            var rifle = Arm();
            Do("click _minorSwitches/Aim");
            OpenAttackOnTheRifle();
            Assert.Equal("\"Unarmed Strike\"", Shown("equipmentList/scrolllink/Viewport/Content/listPrefab(Clone)#1/textLinks/Name"));
            Assert.Equal("\"Assault Rifle\"", Shown("subWeaponList/scrolllink/Viewport/Content/listPrefab(Clone)/textLinks/Name"));
            Do("click links/Burst/button");

            // The first seed from 1 to 500 whose first two dice sum to at least 10 gives an attack
            // of at least 10 - 3 + 1 = 8, so the roll hits; First throws if no seed qualifies. Two
            // of the five dice are for the attack and three are for damage.
            int seed = Enumerable.Range(1, 500).First(s => Dice(s, 2).Sum() >= 10);
            var d = Dice(seed, 5);
            Random.InitState(seed);
            Do("click Content/listPrefab(Clone)/Roll");
            // 2D6, Gun Combat untrained -3, DEX 7 +0, one aim +1; a hit adds its effect and the burst the dice count.
            int attack = d[0] + d[1] - 3 + 1;
            Assert.Equal("\"" + attack + "\"", Shown("textLinks/Attack"));
            // For example, dice 6, 5, 3, 4, 2 give an attack of 6 + 5 - 3 + 1 = 9 and an effect of
            // 9 - 8 = 1, so damage is 3 + 4 + 2 + 1 + 3 = 13.
            Assert.Equal("\"" + (d[2] + d[3] + d[4] + attack - 8 + 3) + "\"", Shown("textLinks/Damage"));

            Do("click applyButton");
            // The magazine is expected to hold 30 rounds, and a burst uses 2.
            Assert.Equal(30 - 2, Rounds(rifle));
        }

        /// <summary>The names in the attack window's list of the chosen group's weapons.</summary>
        static string[] SubWeapons() =>
            Regex.Matches(Do("show"), "^\\S.*?subWeaponList/.*?/textLinks/Name: \"(.*)\"$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void AttackWindowListsSixMountedWeaponsAndTheRacesNaturalAttackOnceAtEachOpening()
        {
            OpenCombat();
            Do("call SheetScreen.OnMenuBtn");
            Do("click templateOption(Clone)#1");
            Do("call SheetMenuModalWindow.OnCloseBtn");
            // Switching the race to Aslan before arming puts the natural attack Claws into the
            // default group.
            Do("pick _raceDropdown Aslan");
            Do("call BasicInfoPanelVC.OnApplyBtn");
            var rifle = Arm();
            var shotgun = (IEquipmentOption)Model.Equipment().First(e => e.Name == "Underbarrel Shotgun").rawData;
            for (int i = 0; i < 6; i++)
            {
                // Each clone gets its own InstanceID, so the rifle carries six separate mounted
                // shotguns.
                var mounted = shotgun.Clone();
                mounted.InstanceID = System.Guid.NewGuid();
                ((IUpgradable)rifle.rawData).AddOption(mounted);
            }
            // The window is opened twice with a new round in between, and each opening must list
            // Unarmed Strike and Claws exactly once.
            for (int opening = 0; opening < 2; opening++)
            {
                Do("click _majorSwitches/ATTACK");
                Do("wait AttackWindow");
                Assert.Equal(new[] { "Unarmed Strike", "Claws" }, SubWeapons());
                Do("call FFD_AttackWindow.CloseWindow");
                Do("call CombatPanelVC.OnRoundBtn");
            }
            OpenAttackOnTheRifle();
            Assert.Equal(new[] { "Assault Rifle" }.Concat(Enumerable.Repeat("Underbarrel Shotgun", 6)), SubWeapons());
        }

        [Fact]
        public void AmmunitionGoesByFireModeAndAnEmptyWeaponOffersTheReloadWindow()
        {
            OpenCombat();
            var rifle = Arm();
            // Each tuple is (fire mode, rows to roll, rounds used): Single rolls one row for 1
            // round, Fullauto two rows for 6, and Burst one row for 2.
            foreach (var (mode, rows, used) in new[] { ("Single", 1, 1), ("Fullauto", 2, 6), ("Burst", 1, 2) })
            {
                int before = Rounds(rifle);
                OpenAttackOnTheRifle();
                Do("click links/" + mode + "/button");
                // Apply stays disabled until every row of the chosen mode has been rolled.
                Assert.Equal("button disabled", Shown("applyButton"));
                for (int i = 1; i <= rows; i++)
                    Do("click Content/listPrefab(Clone)" + (rows > 1 ? "#" + i : "") + "/Roll");
                Do("click applyButton");
                Assert.Equal(before - used, Rounds(rifle));
                // A new round starts before the next mode is tried.
                Do("call CombatPanelVC.OnRoundBtn");
            }

            ((IMultishotRangedWeapon)rifle.rawData).Unload();
            OpenAttackOnTheRifle();
            Assert.Equal("button disabled", Shown("links/Single/button"));
            Do("click links/Reload/button");
            Assert.Contains("modal: ReloadWindow(Clone)", Do("show"));
        }

        [Fact]
        public void AfterAReloadApplyWaitsForTheNewRowsRoll()
        {
            OpenCombat();
            Arm();
            OpenAttackOnTheRifle();
            Do("click links/Reload/button");
            // The reload window is closed without loading; choosing Single afterwards must still
            // keep apply disabled until the new row is rolled.
            Do("call ReloadWindow.CloseWindow");
            Do("click links/Single/button");
            Assert.Equal("button disabled", Shown("applyButton"));
        }

        [Fact]
        public void CombatRoundsKeepActionsStanceAndAimAndAreSaved()
        {
            OpenCombat();
            // Round 1 takes Aim twice and then the stance call, which the saved file below holds
            // as Aim, Aim, Prone.
            Do("click _minorSwitches/Aim");
            Do("click _minorSwitches/Aim");
            Do("click _crouchBtn");
            Do("call CombatPanelVC.OnStandCrouchLieProneBtns");
            // Leaving and reopening the combat tab must keep round 1's state, with Move disabled
            // and ATTACK off and disabled.
            Do("click _buttons/SKILLS");
            Do("click _buttons/COMBAT");
            Assert.Equal("button disabled", Shown("_minorSwitches/Move"));
            Assert.Equal("toggle off disabled", Shown("_majorSwitches/ATTACK"));
            Do("call CombatPanelVC.OnRoundBtn");
            Assert.Equal("toggle on", Shown("_roundSwitches/2"));
            // In round 2 the attack value shows +2 from the two aims, which the file keeps as
            // saved_aim.
            Assert.Equal("\"+2\"", Shown("_attackValue/_value"));
            Do("click _minorSwitches/Move");
            Do("click _majorSwitches/SKILL");
            // The wait's output and the show listing are joined, and the modal line is looked for
            // in the combined text.
            Assert.Contains("modal: Skill Roll Modal Window(Clone)", Do("wait Skill Roll Modal Window") + Do("show"));
            Do("call SkillRollingModalWindow.CloseWindow");
            Do("click _buttons/SKILLS");

            var file = Path.Combine(TestCloud.Server.DataFolder, "assets", TestCloud.UserId, Model.Character.GetCharacter().Id.ToString());
            Do("quit");
            Assert.True(Run(() => File.Exists(file) && JObject.Parse(File.ReadAllText(file))["currentCombat"]["rounds"].Count() == 2));
            var rounds = JObject.Parse(File.ReadAllText(file))["currentCombat"]["rounds"];
            Assert.Equal(new[] { "Aim", "Aim", "Prone" }, rounds[0]["selectedActions"].Select(a => ((com.torbelio.Traveller.DataModel.CombatActions)(int)a).ToString()));
            Assert.Equal(2, (int)rounds[1]["saved_aim"]);
            Assert.Equal(new[] { "Step", "Skill" }, rounds[1]["selectedActions"].Select(a => ((com.torbelio.Traveller.DataModel.CombatActions)(int)a).ToString()));
        }

        [Fact]
        public void PickingAnEarlierRoundKeepsTheRoundLeftUnderItsOwnNumber()
        {
            OpenCombat();
            Do("call CombatPanelVC.OnRoundBtn");
            Do("click _minorSwitches/Aim");
            // Going back from round 2 by clicking the round 1 toggle and calling its handler must
            // leave round 2 under number 2 and turn round 1 on.
            Do("click _roundSwitches/1");
            Do("call CombatPanelVC.OnRoundToggle _roundSwitches/1");
            Assert.Equal(new[] { 1, 2 }, Model.Character.CombatRounds().Select(r => r.number));
            Assert.Equal("toggle on", Shown("_roundSwitches/1"));
        }

        [Fact]
        public void InitiativeAddsDiceIntHastenAndTheTacticsRoll()
        {
            OpenCombat();
            Do("call CombatPanelVC.OnInitiativeBtn");
            Do("call CombatInitiativeRollPanelVC.OnAttributeBtn");
            Do("click _hastenToggle");
            Do("call CombatInitiativeRollPanelVC.OnHastenModifierBtn");
            // Random is seeded once for four dice: the first two make the initiative roll and the
            // next two the tactics roll, which continues the same sequence.
            var d = Dice(7, 4);
            Random.InitState(7);
            Do("call CombatInitiativeRollPanelVC.OnRollBtn");
            Assert.Equal("\"INT\"", Shown("_panel/_attribute/Abbreviature"));
            Assert.Equal("\"" + (d[0] + d[1] + 2) + "\"", Shown("_panel/_rollResult/_value"));
            Do("call CombatInitiativeRollPanelVC.OnShowTacticsPopover");
            Do("call CombatInitiativeRollTacticsPopoverVC.OnAttributeBtn");
            Do("call CombatInitiativeRollTacticsPopoverVC.OnRollBtn");
            // 2D6 + Tactics (untrained -3) + EDU 7 (+0) - 8.
            int tactics = d[2] + d[3] - 3 - 8;
            Assert.Equal("\"EDU\"", Shown("_tacticsPopover/_attribute/Abbreviature"));
            // The format always shows a sign and writes zero as +0; for example, dice 3 and 4 give
            // 7 - 3 - 8 = -4, shown as "-4".
            Assert.Equal("\"" + tactics.ToString("+0;-0;+0") + "\"", Shown("_tacticsPopover/_arbitraryModifier/_value"));
            Do("call CombatInitiativeRollTacticsPopoverVC.OnApplyBtn");
            Do("call CombatInitiativeRollPanelVC.OnApplyBtn");
            Assert.Equal("\"" + (d[0] + d[1] + 2 + tactics) + "\"", Shown("_initiativeValue/_value"));
            // Hasten leaves an action modifier of -1.
            Assert.Equal("\"-1\"", Shown("_actionModifierValue/_value"));
            // Reopening loads the tactics modifier back, and applying again must give the same
            // initiative and keep the -1.
            Do("call CombatPanelVC.OnInitiativeBtn");
            Do("call CombatInitiativeRollPanelVC.OnShowTacticsPopover");
            Assert.Equal("\"" + tactics.ToString("+0;-0;+0") + "\"", Shown("_tacticsPopover/_arbitraryModifier/_value"));
            Do("call CombatInitiativeRollTacticsPopoverVC.OnApplyBtn");
            Do("call CombatInitiativeRollPanelVC.OnApplyBtn");   // applied again as loaded: still hastened
            Assert.Equal("\"" + (d[0] + d[1] + 2 + tactics) + "\"", Shown("_initiativeValue/_value"));
            Assert.Equal("\"-1\"", Shown("_actionModifierValue/_value"));
        }

        [Fact]
        public void APlainInitiativeRollIsApplied()
        {
            OpenCombat();
            Do("call CombatPanelVC.OnInitiativeBtn");
            var d = Dice(5, 2);
            Random.InitState(5);
            Do("call CombatInitiativeRollPanelVC.OnRollBtn");
            Do("call CombatInitiativeRollPanelVC.OnApplyBtn");
            // Without hasten or tactics the initiative is just the sum of the two dice.
            Assert.Equal("\"" + (d[0] + d[1]) + "\"", Shown("_initiativeValue/_value"));
        }

        [Fact]
        public void DamageSplitsOverEndThenTheChosenAttributeApplyInjuresAndFirstAidTreatsTheWound()
        {
            OpenCombat();
            var character = Model.Character;
            character.AddEquipment(Model.Equipment().First(e => e.Name == "Flak Jacket"));
            character.Equip(Model.Equipment().First(e => e.Name == "Flak Jacket"));
            Do("call CombatPanelVC.OnTakeDamageBtn");
            // The worn Flak Jacket fills the armour field with 3 and is named in the armour info.
            Assert.Equal("input \"3\"", Shown("_armorModifier/Value/_value"));
            Assert.Equal("\"Armor: Flak Jacket, \"", Shown("_armorInfo"));
            Do("type _damageModifier/Value/_value 13");
            Do("call CombatDamagePanelVC.OnCoverBtns true");
            // With 13 typed and cover on, END drops to 0 and 2 points are still left to place, so
            // apply stays disabled.
            Do("click EndAttribute");
            Assert.Equal("\"0\"", Shown("EndAttribute/Value"));
            Assert.Equal("\"2\"", Shown("_panel/_value"));
            Assert.Equal("button disabled", Shown("_applyBtn"));
            Do("click DexAttribute");
            Do("click StrAttribute");
            // DEX takes the last 2 points and shows 5, while STR, clicked with nothing left, stays
            // at 7.
            Assert.Equal("\"5\"", Shown("DexAttribute/Value"));
            Assert.Equal("\"7\"", Shown("StrAttribute/Value"));
            Assert.Equal("\"0\"", Shown("_panel/_value"));
            Do("call CombatDamageModalWindow.OnApplyBtn");
            Assert.Equal(new[] { 7, 5, 0 }, new[] { Attr.Str, Attr.Dex, Attr.End }.Select(a => character.FindAttribute(a).RawAttribute.Value));
            // The damage marks the character Wounded, and the COMBAT tab stays on.
            Assert.Contains(com.torbelio.Traveller.DataModel.ManualHealthState.Wounded, character.States());
            Assert.Equal("toggle on", Shown("_buttons/COMBAT"));
            // The two texts are joined so that one assertion checks that heal and first aid are
            // both enabled.
            Assert.Equal("button button", Shown("_healBtn") + " " + Shown("_firstAidBtn/_button"));
            Do("call CombatPanelVC.OnHealBtn");
            Do("call HealingPanelModalVC.OnHealModifierBtns true");
            Do("click EndAttribute");
            // Healing with the modifier on and END chosen raises END from 0 to 1, and first aid is
            // disabled afterwards.
            Do("call HealingModalWindow.OnApplyBtn");
            Assert.Equal(1, character.FindAttribute(Attr.End).RawAttribute.Value);
            Assert.Equal("button disabled", Shown("_firstAidBtn/_button"));
        }

        [Fact]
        public void LaserModeTakesTheArmourWornAgainstLasers()
        {
            OpenCombat();
            Model.Character.AddEquipment(Model.Equipment().First(e => e.Name == "Reflec"));
            Model.Character.Equip(Model.Equipment().First(e => e.Name == "Reflec"));
            Do("call CombatPanelVC.OnTakeDamageBtn");
            Do("click Modes/Laser");
            // Laser mode switches the armour value to the Reflec's 10.
            Do("call CombatDamagePanelVC.OnModeBtns Modes/Laser");
            Assert.Equal("input \"10\"", Shown("_armorModifier/Value/_value"));
        }

        [Fact]
        public void StunToZeroEnduranceLeavesTheCharacterUnconsciousAndLocksTheCombatTab()
        {
            OpenCombat();
            Do("call CombatPanelVC.OnTakeDamageBtn");
            Do("click Modes/Stun");
            Do("call CombatDamagePanelVC.OnModeBtns Modes/Stun");
            Do("type _damageModifier/Value/_value 9");
            // With 9 stun on END, STR becomes off and disabled, and show reports the Unconscious
            // state before apply.
            Do("click EndAttribute");
            Assert.Equal("toggle off disabled", Shown("StrAttribute"));
            Assert.Contains("Character State:\nUnconscious", Do("show"));
            Do("call CombatDamageModalWindow.OnApplyBtn");
            Assert.Contains(com.torbelio.Traveller.DataModel.ManualHealthState.Unconscious, Model.Character.States());
            // Once the character is unconscious, leaving the combat tab leaves its button
            // disabled.
            Do("click _buttons/SKILLS");
            Assert.Equal("toggle off disabled", Shown("_buttons/COMBAT"));
        }
    }
}

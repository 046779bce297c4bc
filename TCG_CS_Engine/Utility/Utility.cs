/*
 * Holds the shared dice and the helpers that read the equipment catalogue, from the current
 * DataManager or from CoreContent. Comma-separated category and type lists are matched through
 * anyCommaSeperatedMatches, which decides which options, battle-dress weapons and ammunition fit a
 * given item. The remaining helpers format costs, damage and item statistics as text, merge loose
 * ammunition, and write or read a character as a .tchjson file through the engine JSON. Import and
 * export log failures through EngineLog and report them as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;

namespace com.torbelio.Traveller
{
    /// <summary>Thread-safe dice.</summary>
    public static class Dice
    {
        /// <summary>
        /// The shared generator seeds each thread's own generator and is locked while doing so.
        /// </summary>
        private static readonly Random Seed = new Random();
        /// <summary>
        /// Thread-static, so each thread keeps its own generator and never shares a Random
        /// instance.
        /// </summary>
        [ThreadStatic] private static Random _local;
        /// <summary>
        /// Created on a thread's first roll from a seed drawn under the lock.
        /// </summary>
        private static Random R { get { if (_local == null) lock (Seed) _local = new Random(Seed.Next()); return _local; } }

        /// <summary>
        /// The upper bound is exclusive, so results are 1 to 6.
        /// </summary>
        public static int D6() => R.Next(1, 7);
        /// <summary>
        /// Sums that many D6; zero or negative dice give 0.
        /// </summary>
        public static int Roll(int dice) { int s = 0; for (int i = 0; i < dice; i++) s += D6(); return s; }
        /// <summary>
        /// Returns 0 to max - 1.
        /// </summary>
        public static int Next(int max) => R.Next(max);
    }
}

namespace com.torbelio.Traveller.utility
{
    public static class Utility
    {
        /// <summary>
        /// Read on every call, so a DataManager set later is picked up.
        /// </summary>
        private static IEnumerable<IEquipment> Catalogue => DataManager.Current != null ? DataManager.Current.Equipment : CoreContent.Equipment;

        internal static bool SameName(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Flattens entries that hold several comma-separated values. For example, {"Pistol,
        /// Rifle", null, " "} gives "Pistol" and "Rifle". Null lists and null entries are skipped,
        /// and blank pieces are dropped.
        /// </summary>
        private static IEnumerable<string> Split(IEnumerable<string> items) =>
            (items ?? Enumerable.Empty<string>()).Where(s => s != null).SelectMany(s => s.Split(',')).Select(s => s.Trim()).Where(s => s.Length > 0);

        /// <summary>True when any comma-separated entry of one side equals one of the other, ignoring case.</summary>
        public static bool anyCommaSeperatedMatches(this IEnumerable<string> a, IEnumerable<string> b)
        {
            // If either side has no entries, the result is false.
            var left = new HashSet<string>(Split(a), StringComparer.OrdinalIgnoreCase);
            return Split(b).Any(left.Contains);
        }
        public static bool anyCommaSeperatedMatches(this string a, string b) => anyCommaSeperatedMatches(new[] { a }, new[] { b });
        public static bool anyCommaSeperatedMatches(this IEnumerable<string> a, string b) => anyCommaSeperatedMatches(a, new[] { b });
        public static bool anyCommaSeperatedMatches(this string a, IEnumerable<string> b) => anyCommaSeperatedMatches(new[] { a }, b);

        /// <summary>"Cr950", "Cr12,500", "MCr1.25".</summary>
        public static string formatCost(int cost)
        {
            // A million or more, in either sign, is shown in MCr with up to three decimals:
            // 1,250,000 gives "MCr1.25". Below that, thousands are separated: 12,500 gives
            // "Cr12,500".
            if (Math.Abs(cost) >= 1000000) return "MCr" + (cost / 1000000.0).ToString("0.###", CultureInfo.InvariantCulture);
            return "Cr" + cost.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>"3D+2", "2D", "1D-1"; a multiplier shows as "x10".</summary>
        public static string GetDamageString(IWeapon weapon)
        {
            if (weapon == null || (weapon.Damage == 0 && weapon.DamageModifier == 0)) return "-";
            // Damage 3 with modifier -1 gives "3D-1". Damage 0 with modifier 2 still prints
            // "0D+2", since only both being zero gives "-".
            var s = weapon.Damage + "D" + (weapon.DamageModifier != 0 ? weapon.DamageModifier.ToString("+0;-0") : "");
            // The multiplier is shown only when it is greater than 1, as in "4D x10".
            return weapon.DamageMultiplier > 1 ? s + " x" + weapon.DamageMultiplier : s;
        }

        /// <summary>A short text of an item's numbers: TL, cost, mass and what its kind adds.</summary>
        public static string GetStatistics(IEquipment item)
        {
            if (item == null) return string.Empty;
            var sb = new StringBuilder();
            // Invariant culture keeps the decimal point a dot, for example "Mass 1.5 kg".
            sb.Append("TL ").Append(item.TechLevel).Append("   Cost ").Append(formatCost(item.Cost)).Append("   Mass ")
              .Append(item.Weight.ToString("0.##", CultureInfo.InvariantCulture)).Append(" kg");
            if (item is IWeapon w)
            {
                sb.Append("\nDamage ").Append(GetDamageString(w));
                if (w is IRangedWeapon r) sb.Append("   Range ").Append(r.RangeInMeters).Append(" m");
                if (w is IAutomaticWeapon a) sb.Append("   Auto ").Append(a.AutoRating);
                if (w is IMultishotRangedWeapon m) sb.Append("   Magazine ").Append(m.UnlimitedAmmunition ? "unlimited" : m.Capacity.ToString());
            }
            // These checks are not exclusive. An item that is both a weapon and ammunition, for
            // example, gets both sections.
            if (item is IAmmunition am) sb.Append("\nRounds ").Append(am.CurrentAmount).Append('/').Append(am.MaxAmount).Append("   Damage ").Append(am.DamageString);
            if (item is Armor ar) sb.Append("\nProtection +").Append(ar.ProtectionKinetic).Append(ar.ProtectionRadiation > 0 ? "   Rad " + ar.ProtectionRadiation : "");
            if (item is BattleDress bd) sb.Append("   Slots ").Append(bd.AvailableSlots).Append('/').Append(bd.TotalSlots);
            if (item is BattleDressMod mod) sb.Append("\nSlots ").Append(mod.Slots);
            if (item is IComputer c) sb.Append("\nRating ").Append(c.Rating);
            if (item is Software sw) sb.Append("\nRating ").Append(sw.MaxRating);
            if (!string.IsNullOrEmpty(item.Skill)) sb.Append("\nSkill ").Append(item.Skill).Append(string.IsNullOrEmpty(item.SubSkill) ? "" : " (" + item.SubSkill + ")");
            if (!string.IsNullOrWhiteSpace(item.Traits)) sb.Append("\nTraits ").Append(item.Traits);
            return sb.ToString();
        }

        /// <summary>
        /// Catalogue options (weapons included) sharing a category with the item's allowed ones;
        /// with excludeInstalled, those already fitted (same Id) are left out.
        /// </summary>
        public static List<IEquipmentOption> GetAvailableOptions(this IUpgradable item, bool excludeInstalled = true)
        {
            if (item == null) return new List<IEquipmentOption>();
            // Fitted options are matched by Id, so any catalogue option of a kind already
            // installed is hidden, not just the same instance.
            return Catalogue.OfType<IEquipmentOption>()
                .Where(o => !excludeInstalled || !item.Options.Any(i => i.Id == o.Id))
                .Where(o => anyCommaSeperatedMatches(item.AllowedUpgradeCategories, o.UpgradeCategories))
                .OrderBy(o => o.Name).ToList();
        }

        /// <summary>Catalogue weapons a battle dress can mount (all battle dress weapons when not onlyFitting).</summary>
        public static List<IWeapon> GetBattleDressWeapons(BattleDress dress, bool onlyFitting = true)
        {
            // Only catalogue battle-dress mods that are also weapons are returned. A null dress,
            // or onlyFitting set to false, skips the category check.
            return Catalogue.OfType<BattleDressMod>().OfType<IWeapon>()
                .Where(w => !onlyFitting || dress == null || anyCommaSeperatedMatches(dress.AllowedUpgradeCategories, ((IEquipmentOption)w).UpgradeCategories))
                .OrderBy(w => w.Name).ToList();
        }

        /// <summary>Full, fresh loads of each catalogue ammunition the weapon takes.</summary>
        public static List<IAmmunition> GenerateAmmunition(IMultishotRangedWeapon weapon)
        {
            var list = new List<IAmmunition>();
            if (weapon == null) return list;
            // A weapon's allowed consumable types are matched against each ammunition's type.
            foreach (var a in Catalogue.OfType<IAmmunition>().Where(a => anyCommaSeperatedMatches(weapon.ConsumableTypeAllowed, a.ConsumableType)))
            {
                // Each copy gets a new InstanceID so it is told apart from the catalogue entry and
                // from other loads, and it starts full.
                var copy = a.Clone();
                copy.InstanceID = Guid.NewGuid();
                copy.CurrentAmount = copy.MaxAmount;
                list.Add(copy);
            }
            return list;
        }

        /// <summary>
        /// Tops up partly used magazines of one kind from each other (not the loaded ones) and drops
        /// the empty non-rechargeable ones.
        /// </summary>
        public static void ConsolidateConsumables(Character character)
        {
            // Consumables currently loaded in a weapon are found by InstanceID and kept out of the
            // merge.
            var loaded = new HashSet<Guid>(character.Equipment.OfType<IConsumer>().Where(c => c.ConsumableLoaded != null).Select(c => c.ConsumableLoaded.InstanceID));
            // Rechargeable items, loaded items and items with no capacity are skipped. The rest
            // are grouped by catalogue Id, so only the same kind of consumable is merged.
            foreach (var group in character.Equipment.OfType<IConsumable>().Where(c => !c.Rechargable && !loaded.Contains(c.InstanceID) && c.MaxAmount > 0)
                         .GroupBy(c => c.Id).ToList())
            {
                var items = group.OrderByDescending(c => c.CurrentAmount).ToList();
                int total = items.Sum(c => c.CurrentAmount);
                foreach (var c in items)
                {
                    // Rounds fill the fullest items first. With a capacity of 30 and amounts 20,
                    // 15 and 5, the total of 40 becomes 30, 10 and 0, and the empty one is then
                    // removed.
                    c.CurrentAmount = Math.Min(c.MaxAmount, total);
                    total -= c.CurrentAmount;
                }
                // This loop runs over the copied items list, so removing from the character's
                // equipment does not disturb it.
                foreach (var empty in items.Where(c => c.CurrentAmount == 0)) character.removeEquipment(empty);
            }
        }

        /// <summary>Writes the character (with its images) as a .tchjson file.</summary>
        public static bool ExportCharacter(Character character, string path)
        {
            try
            {
                if (character == null || string.IsNullOrEmpty(path)) return false;
                // A missing extension is added, so "hero" is written as "hero.tchjson".
                if (!path.EndsWith(".tchjson", StringComparison.OrdinalIgnoreCase)) path += ".tchjson";
                File.WriteAllText(path, EngineJson.Serialize(character, true));
                return true;
            }
            catch (Exception e)
            {
                EngineLog.Error("Export failed: " + e.Message);
                return false;
            }
        }

        /// <summary>Reads a .tchjson file and saves it as a new character of the user.</summary>
        public static bool ImportCharacter(DataManager dataManager, string path)
        {
            try
            {
                // Unlike export, import refuses a path without the .tchjson extension instead of
                // adding one.
                if (dataManager == null || string.IsNullOrEmpty(path) || !path.EndsWith(".tchjson", StringComparison.OrdinalIgnoreCase)) return false;
                var character = EngineJson.Deserialize<Character>(File.ReadAllText(path));
                // A file with no name or no attributes is rejected rather than saved.
                if (character == null || string.IsNullOrEmpty(character.Name) || character.Attributes.Count == 0) return false;
                // An Id already used by one of the manager's characters is replaced, so the import
                // is saved as a new character rather than over the existing one.
                if (dataManager.Characters.Any(c => c.Id == character.Id)) character.Id = Guid.NewGuid();
                // The character is always re-owned by the current user, whoever exported it.
                character.UserID = DataManager.UserID;
                dataManager.Save(character);
                return true;
            }
            catch (Exception e)
            {
                EngineLog.Error("Import failed: " + e.Message);
                return false;
            }
        }
    }
}

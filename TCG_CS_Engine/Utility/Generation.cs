/*
 * Builds a random character. The generator takes races, skills and worlds from the current
 * DataManager or from CoreContent. It asks an ICharacteristicsAlgorithm for race, gender, name and
 * characteristic rolls, then asks an ICareerAlgorithm for each term's career, specialisation and
 * skills, which Train applies to the character. RandomCharacterCreationAlgorithm implements both
 * interfaces on top of the shared Dice. CharacterStringWriter renders a finished character as
 * wrapped text, and BaneBoonCalculator, in its own namespace, decides whether a check gets a bane,
 * a boon or neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using Attribute = com.torbelio.Traveller.DataModel.Attribute;

namespace com.torbelio.Traveller
{
    /// <summary>Chooses race, gender, name and rolls the characteristics.</summary>
    public interface ICharacteristicsAlgorithm
    {
        Race ChooseRace(IReadOnlyList<Race> races);
        Gender ChooseGender(Race race);
        string ChooseName(Gender gender);
        int RollCharacteristic(string attribute);
    }

    /// <summary>Chooses the careers, terms and what each term teaches.</summary>
    public interface ICareerAlgorithm
    {
        int TermCount();
        Career ChooseCareer(IReadOnlyList<Career> careers);
        string ChooseSpecialization(Career career);
        string ChooseSkill(Career career);
    }

    /// <summary>Everything by the dice: 2D6 characteristics, 1-4 terms in random careers.</summary>
    public class RandomCharacterCreationAlgorithm : ICharacteristicsAlgorithm, ICareerAlgorithm
    {
        private static readonly string[] Male = { "Alexei", "Marcus", "Tomas", "Hiro", "Dmitri", "Kofi", "Jonah", "Rafael" };
        private static readonly string[] Female = { "Anya", "Lena", "Mirela", "Yuki", "Sasha", "Adaeze", "Ines", "Talia" };
        private static readonly string[] Family = { "Vance", "Okoro", "Larsen", "Ibarra", "Kestrel", "Nakamura", "Drummond", "Sato" };

        /// <summary>
        /// A null or empty list yields default(T) rather than throwing, so callers such as
        /// ChooseCareer can return null, and the generator stops adding terms when that happens.
        /// </summary>
        private static T Pick<T>(IReadOnlyList<T> list) => list == null || list.Count == 0 ? default(T) : list[Dice.Next(list.Count)];

        /// <summary>
        /// If the list holds a race named "Human", a D6 above 1 (5 chances in 6) picks it directly.
        /// Otherwise a uniform pick over all races runs, which can still land on Human. An empty
        /// list gives null.
        /// </summary>
        public Race ChooseRace(IReadOnlyList<Race> races) => races.FirstOrDefault(r => r.Name == "Human") != null && Dice.D6() > 1 ? races.First(r => r.Name == "Human") : Pick(races);
        /// <summary>
        /// Uses the race's own genders when it has any. With no race, or a race without genders, it
        /// makes a Male or Female gender on a D6 (4 to 6 Male, 1 to 3 Female).
        /// </summary>
        public Gender ChooseGender(Race race) => race != null && race.Genders.Count > 0 ? Pick(race.Genders) : new Gender { name = Dice.D6() > 3 ? "Male" : "Female" };
        /// <summary>
        /// Only a gender named exactly "Female" draws from the female list; a null or any other
        /// gender uses the male list. A family name is always appended after a space.
        /// </summary>
        public string ChooseName(Gender gender) => Pick(gender != null && gender.name == "Female" ? Female : Male) + " " + Pick(Family);
        /// <summary>
        /// Every characteristic is 2D6, giving 2 to 12 whatever the attribute name.
        /// </summary>
        public int RollCharacteristic(string attribute) => Dice.Roll(2);
        /// <summary>
        /// Dice.Next(4) gives 0 to 3, so the result is 1 to 4 terms.
        /// </summary>
        public int TermCount() => 1 + Dice.Next(4);
        public Career ChooseCareer(IReadOnlyList<Career> careers) => Pick(careers);
        public string ChooseSpecialization(Career career) => Pick(career.Specializations);
        public string ChooseSkill(Career career) => Pick(career.Skills);
    }

    public static class TravellerCharacterGenerator
    {
        private static readonly string[] Events = { "Made a useful friend", "Survived a dangerous mission", "Was injured in an accident", "Uncovered a scandal", "Spent a quiet term" };

        /// <summary>A complete character: race, characteristics, terms with skills, cash and a homeworld.</summary>
        public static Character produceCharacter(ICharacteristicsAlgorithm characteristics, ICareerAlgorithm careers)
        {
            // With no current DataManager, the built-in CoreContent lists are used instead. ToList
            // snapshots each one so Train can search it repeatedly.
            var dm = DataManager.Current;
            var races = (dm != null ? dm.Races : CoreContent.Races).ToList();
            var skills = (dm != null ? dm.Skills : CoreContent.Skills).ToList();
            var worlds = (dm != null ? dm.Worlds : CoreContent.Worlds).ToList();

            var c = new Character { UserID = DataManager.UserID };
            var race = characteristics.ChooseRace(races);
            c.Gender = characteristics.ChooseGender(race);
            c.Name = characteristics.ChooseName(c.Gender);
            // A null race falls back to the six standard characteristic names; otherwise the race
            // decides which attributes exist.
            foreach (var n in race != null ? race.AttributeNames : new List<string> { "Str", "Dex", "End", "Int", "Edu", "Soc" })
                c.Attributes.Add(new Attribute(n, characteristics.RollCharacteristic(n)));
            c.Race = race;
            if (worlds.Count > 0) c.HomeWorld = worlds[Dice.Next(worlds.Count)];

            int terms = careers.TermCount();
            // Careers always come from CoreContent, even when a DataManager is loaded.
            var careerList = CoreContent.Careers;
            for (int i = 0; i < terms; i++)
            {
                var career = careers.ChooseCareer(careerList);
                // A null career ends the loop early, so fewer terms than TermCount can be
                // recorded.
                if (career == null) break;
                // Dice.Next(i + 2) gives a rank from 0 to i + 1. The first term (i = 0) is rank 0
                // or 1, and the third term (i = 2) is rank 0 to 3.
                var term = new Term { term = i, careerName = career.Name, specializationName = careers.ChooseSpecialization(career), rank = Dice.Next(i + 2) };
                // Rank 0 carries no title.
                term.title = term.rank == 0 ? null : career.Name + " rank " + term.rank;
                term.events.Add(new Event(Events[Dice.Next(Events.Length)], null));
                // Cash per term is 1,000 to 6,000 credits. It is recorded as a benefit and also
                // added to the character's credits.
                int cash = Dice.D6() * 1000;
                term.benefits.Add(new Outcome("Cr" + cash, "Mustering-out cash"));
                c.Credits += cash;
                // Each term trains two skill picks; they can name the same skill twice, which
                // raises it twice.
                for (int k = 0; k < 2; k++) Train(c, skills, careers.ChooseSkill(career));
                c.CareerHistory.Add(term);
            }
            // Age counts the terms actually recorded, not the rolled count. Three terms give 18 +
            // 12 = 30; a loop broken on the first term gives 18.
            c.Age = 18 + 4 * c.CareerHistory.Count;
            return c;
        }

        /// <summary>Learns the skill at 0, or raises it (a specialisation for skills that have them).</summary>
        private static void Train(Character c, List<ISkill> skills, string name)
        {
            // Matching ignores case. A name not in the skill list, including null, trains nothing.
            var skill = skills.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (skill == null) return;
            var own = c.getSkill(skill.Name);
            // A skill the character lacks is added at level 0. Its level is set through getSkill
            // because the added object may not be the one passed in.
            if (own == null) { c.addSkill(skill); c.getSkill(skill.Name).Level = 0; return; }
            // A negative level is first brought up to 0. Only a skill already at 0 or above can
            // rise further.
            if (own.Level < 0) { own.Level = 0; return; }
            // Free-form specialisations are never chosen at random.
            var specs = skill.SpecializationSkills.Where(s => !(s is FreeFormSkill)).ToList();
            // A skill without fixed specialisations rises by one, capped at 4. Level 3 becomes 4,
            // and 4 stays 4.
            if (specs.Count == 0) { own.Level = Math.Min(4, own.Level + 1); return; }
            var spec = specs[Dice.Next(specs.Count)];
            var mine = c.getSkill(spec.Name);
            // A new specialisation is linked to its parent skill and starts at level 1. An
            // existing one rises by one, is lifted to at least 1, and is capped at 4; a
            // specialisation at 0 becomes 1.
            if (mine == null) { spec.SetParent(skill); c.addSkill(spec); c.getSkill(spec.Name).Level = 1; }
            else mine.Level = Math.Min(4, Math.Max(1, mine.Level + 1));
        }
    }

    /// <summary>Writes a character as plain text, wrapped at ColumnWidth.</summary>
    public class CharacterStringWriter
    {
        /// <summary>
        /// Widths below 10 are treated as 10 when wrapping.
        /// </summary>
        public int ColumnWidth { get; set; } = 60;

        public string write(Character c)
        {
            if (c == null) return string.Empty;
            var sb = new StringBuilder();
            // Every output line passes through Wrap, and a null text becomes an empty line.
            void Line(string text) { foreach (var l in Wrap(text ?? string.Empty)) sb.AppendLine(l); }

            Line(c.Name);
            // A missing race or gender is skipped along with its comma, so a bare character prints
            // just "age 30".
            Line(string.Join(", ", new[] { c.Race?.Name, c.Gender?.name, "age " + c.Age }.Where(s => !string.IsNullOrEmpty(s))));
            // The format string shows a sign on non-zero modifiers: +1, -2, and plain 0.
            Line(string.Join("  ", c.Attributes.Select(a => a.Name + " " + a.Value + " (" + a.Modifier.ToString("+0;-0;0") + ")")));
            if (c.HomeWorld != null) Line("Homeworld: " + c.HomeWorld.Name + (string.IsNullOrEmpty(c.HomeWorld.UWP) ? "" : " " + c.HomeWorld.UWP));
            // Skills whose level is int.MinValue are left out.
            var learned = c.Skills.Where(s => s.Level > int.MinValue).Select(s => s.Name + " " + s.Level).ToList();
            if (learned.Count > 0) Line("Skills: " + string.Join(", ", learned));
            if (c.Talents.Count > 0) Line("Talents: " + string.Join(", ", c.Talents.Select(t => t.Name + " " + t.Level)));
            foreach (var t in c.CareerHistory)
                Line("Term " + (t.term + 1) + ": " + t.careerName + (string.IsNullOrEmpty(t.specializationName) ? "" : " (" + t.specializationName + ")") + (t.rank > 0 ? ", rank " + t.rank : ""));
            if (c.Equipment.Count > 0) Line("Equipment: " + string.Join(", ", c.Equipment.Select(e => e.Name)));
            Line("Credits: " + utility.Utility.formatCost(c.Credits) + "  Pension: " + c.Pension + "  Debt: " + c.Debt);
            if (!string.IsNullOrEmpty(c.Description)) Line(c.Description);
            // TrimEnd removes the newline after the last line, along with any trailing blank text.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Splits on single spaces and packs words greedily into lines no wider than the width.
        /// </summary>
        private IEnumerable<string> Wrap(string text)
        {
            int width = Math.Max(10, ColumnWidth);
            var line = new StringBuilder();
            foreach (var word in text.Split(' '))
            {
                // A line is closed only if it already holds text. A single word longer than the
                // width therefore sits alone on an over-long line instead of being cut. For
                // example, at width 10, "a verylongwordhere b" gives "a", "verylongwordhere", "b".
                if (line.Length > 0 && line.Length + 1 + word.Length > width) { yield return line.ToString(); line.Clear(); }
                if (line.Length > 0) line.Append(' ');
                line.Append(word);
            }
            // The last line is always yielded, so empty text still produces one empty line.
            yield return line.ToString();
        }
    }
}

namespace com.torbelio.Traveller.DataModel.CharacterCreation.Rolling
{
    public enum BaneBoonBonus { None, Bane, Boon }

    public class BaneBoonResult
    {
        public BaneBoonBonus baneBoonBonus { get; set; }
        public string baneDetails { get; set; } = string.Empty;
        public string boonDetails { get; set; } = string.Empty;
    }

    /// <summary>
    /// Works out whether a check starts with a bane or a boon: from the gear used (its Bane/Boon
    /// traits, a required skill the character lacks) and, with includeStates, from fatigue and
    /// injury. A bane and a boon cancel out.
    /// </summary>
    public static class BaneBoonCalculator
    {
        /// <summary>
        /// Bane and boon sources are collected as readable names in two lists. The names become the
        /// detail strings and the counts decide the result.
        /// </summary>
        public static BaneBoonResult calculate(IEquipment equipment, Character character, string skillName, string attributeName, bool includeStates)
        {
            var banes = new List<string>();
            var boons = new List<string>();
            if (equipment != null)
            {
                if (equipment.hasTrait("Bane")) banes.Add(equipment.Name);
                if (equipment.hasTrait("Boon")) boons.Add(equipment.Name);
                // Gear that needs a skill the character lacks adds a bane named after that skill.
                // This is checked only when a character is given.
                if (character != null && equipment.hasRequiredSkill() && !character.hasSkill(equipment.getRequiredSkill()))
                    banes.Add("no " + equipment.getRequiredSkill());
            }
            if (character != null && includeStates)
            {
                // Fatigue and injury count only when includeStates is true.
                if (character.States.Contains(ManualHealthState.FATIGUE)) banes.Add("fatigued");
                if (character.States.Contains(ManualHealthState.INJURED)) banes.Add("injured");
            }
            var r = new BaneBoonResult { baneDetails = string.Join(", ", banes), boonDetails = string.Join(", ", boons) };
            // Banes and boons do not stack or outweigh each other. Any bane with no boon gives
            // Bane, any boon with no bane gives Boon, and having both or neither gives None. For
            // example, two banes and one boon give None.
            r.baneBoonBonus = banes.Count > 0 && boons.Count == 0 ? BaneBoonBonus.Bane : boons.Count > 0 && banes.Count == 0 ? BaneBoonBonus.Boon : BaneBoonBonus.None;
            return r;
        }
    }
}

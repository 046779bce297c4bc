/*
 * Holds the data types a character sheet is built from: attribute kinds and health states as enums
 * whose aliases share values, the Attribute score with its current, healthy and augmented values,
 * and the races, careers, terms, contacts, worlds, dates and journal entries that Character stores
 * and the PDF sheet prints. Race.BonusFor supplies the racial bonus that Character's Race setter
 * moves into each Attribute. World keeps trade codes as trimmed strings that are compared ignoring
 * case. GameDate moves forward one day at a time and rolls over into the next year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.DataModel.Equipment;
using Newtonsoft.Json;

namespace com.torbelio.Traveller.DataModel
{
    /// <summary>Attribute kinds; the numbers match the app's own Attr enum.</summary>
    public enum Attr
    {
        /// <summary>
        /// Non, None and Other are one value, so they compare equal, and ToString on that value may
        /// return any of the three names.
        /// </summary>
        Non = 0, None = 0, Other = 0,
        Str = 1, Dex = 2, End = 3, Int = 4, Edu = 5, Soc = 6, Ter = 7, Cha = 8, Cst = 9, Chr = 10, Psi = 11,
    }

    /// <summary>
    /// States a player sets or the sheet derives. Spellings the app uses for one state share its
    /// value (e.g. Dead = STATE_Dead, Medical = ENTER_MEDICAL, Natural = RESTING).
    /// </summary>
    public enum ManualHealthState
    {
        /// <summary>
        /// Aliases are the same value, so a HashSet of states (Character.States) holds Dead and
        /// STATE_Dead as a single member, and removing either name removes both.
        /// </summary>
        Dead = 1, STATE_Dead = 1,
        Unconscious = 2, UNCONSCIOUS = 2, STATE_Unconscious = 2,
        Medical = 4, ENTER_MEDICAL = 4,
        Natural = 5, RESTING = 5,
        // Combat damage adds Wounded: first aid is then offered (the states panel, the healing window, the combat tab).
        Wounded = 6, needsFirstAid = 6, OPERATION_REQUIRED = 6, STATE_Conscious = 6,
        /// <summary>
        /// INJURED and BANE are one state, so setting one also makes the other present.
        /// </summary>
        INJURED = 7, BANE = 7,
        FATIGUE = 8,
        Untrained = 10,
    }

    public enum TalentRangeBands { Personal, Close, Short, Medium, Long, VeryLong, Distant, VeryDistant, Continental, Planetary }

    /// <summary>
    /// A characteristic. Value is the current (possibly injured) score, UninjuredValue the healthy
    /// one; TotalValue adds the temporary augmentation from worn gear.
    /// </summary>
    public class Attribute
    {
        public Attribute() { }
        /// <summary>
        /// Both Value and UninjuredValue get the starting score, so a new attribute is not Injured.
        /// </summary>
        public Attribute(string name, int value) { Name = name; InitializeValue(value); }

        public string Name { get; set; }
        public int Value { get; set; }
        public int UninjuredValue { get; set; }
        public int TemporaryAugmentation { get; set; }
        public int RacialBonus { get; set; }

        /// <summary>
        /// Worn gear raises only this total, not Value; for example, Value 6 with augmentation +2
        /// gives 8.
        /// </summary>
        [JsonIgnore] public int TotalValue => Value + TemporaryAugmentation;
        [JsonIgnore] public int Modifier => ModifierFor(TotalValue);
        /// <summary>
        /// Only Value is compared here, so augmentation neither causes nor hides an injury.
        /// </summary>
        [JsonIgnore] public bool Injured => Value < UninjuredValue;

        public void InitializeValue(int value) { Value = value; UninjuredValue = value; }
        /// <summary>
        /// Add and Subtract change only Value. Subtracting 3 from 8 leaves Value 5 and
        /// UninjuredValue 8, so Injured becomes true. Nothing clamps the result at zero.
        /// </summary>
        public void Add(int amount) { Value += amount; }
        public void Subtract(int amount) { Value -= amount; }
        /// <summary>Rolls 2D6 for the score.</summary>
        public void Generate() { InitializeValue(Dice.Roll(2)); }

        /// <summary>
        /// Maps a score to a dice modifier by bands: 7 gives 0, 10 gives +1, 2 gives -2, and any
        /// score of 15 or more gives +3. Zero and negative scores give -3.
        /// </summary>
        public static int ModifierFor(int v)
        {
            if (v <= 0) return -3;
            if (v <= 2) return -2;
            if (v <= 5) return -1;
            if (v <= 8) return 0;
            if (v <= 11) return 1;
            if (v <= 14) return 2;
            return 3;
        }

        /// <summary>
        /// Shows the augmented total, so Value 7 with +2 from gear prints as "Str 9".
        /// </summary>
        public override string ToString() => Name + " " + TotalValue;
    }

    public class Gender
    {
        public string name { get; set; }
        public override string ToString() => name;
    }

    public class Race : AssetBase
    {
        public string Notes { get; set; }
        public List<Gender> Genders { get; set; } = new List<Gender>();
        /// <summary>Attribute names this race rolls, e.g. Soc or Ter.</summary>
        public List<string> AttributeNames { get; set; } = new List<string> { "Str", "Dex", "End", "Int", "Edu", "Soc" };
        /// <summary>Bonus per attribute name, applied as RacialBonus.</summary>
        public Dictionary<string, int> AttributeBonuses { get; set; } = new Dictionary<string, int>();
        public Weapon NaturalAttack { get; set; }

        /// <summary>
        /// Keys are matched ignoring case by a linear scan, so "str" finds a bonus stored under
        /// "Str". If two keys differ only by case, the first one enumerated wins. A missing key
        /// gives 0, and the Race setter then removes any old bonus.
        /// </summary>
        public int BonusFor(string attribute)
        {
            foreach (var kv in AttributeBonuses)
                if (string.Equals(kv.Key, attribute, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return 0;
        }
    }

    /// <summary>The race-less defaults, e.g. the unarmed attack everyone has.</summary>
    public class BlankRace : Race
    {
        private static IWeapon _natural;
        /// <summary>
        /// The weapon is built on first use and cached in the static field. Its id is a fixed Guid,
        /// so it is the same on every run. Character.Unarmed clones it, so changes made through
        /// Unarmed do not touch this shared instance.
        /// </summary>
        public static IWeapon naturalAttack => _natural ?? (_natural = new Weapon
        {
            Id = new Guid("5c1e3f7a-0b8e-4f43-9c57-0d7f7f3e2a11"), Name = "Unarmed Strike", OriginalName = "Unarmed Strike",
            Description = "Punches and kicks.", Damage = 1, Skill = "Melee", SubSkill = "Unarmed",
            PrimaryAttribute = "Str", Categories = new List<string> { "weapon", "natural" },
            AllowedUpgradeCategories = new List<string> { "unarmed", "natural" },
        });
    }

    public class Career : AssetBase
    {
        public List<string> Specializations { get; set; } = new List<string>();
        public string Qualification { get; set; }
        public List<string> Skills { get; set; } = new List<string>();
    }

    public class Outcome
    {
        public Outcome() { }
        public Outcome(string name, string description) { Name = name; Description = description; }
        public string Name { get; set; }
        public string Description { get; set; }
        public override string ToString() => Name;
    }

    public class Event
    {
        public Event() { }
        public Event(string name, string description) { Name = name; Description = description; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// With Name "Injured", an empty Description gives "Injured", and Description "Lost a leg"
        /// gives "Injured: Lost a leg".
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(Description) || Description == Name ? Name : Name + ": " + Description;
    }

    /// <summary>One term of a career.</summary>
    public class Term
    {
        /// <summary>
        /// The PDF sheet prints term + 1, so term 0 appears as "Term 1".
        /// </summary>
        public int term { get; set; }
        public string careerName { get; set; }
        public string specializationName { get; set; }
        public string title { get; set; }
        public int rank { get; set; }
        public string Notes { get; set; }
        public List<Outcome> benefits { get; set; } = new List<Outcome>();
        public List<Event> events { get; set; } = new List<Event>();
    }

    public class Contact
    {
        public enum ContactType { Contact, Ally, Enemy, Rival }
        public string Name { get; set; }
        public ContactType Type { get; set; }
        public string Location { get; set; }
        public string Notes { get; set; }
    }

    public class World : AssetBase
    {
        /// <summary>Trade classifications; each has a two-letter code.</summary>
        public enum WorldType
        {
            Agricultural, Asteroid, Barren, Desert, Fluid_Oceans, Garden, High_Population, High_Tech, Ice_Capped,
            Industrial, Low_Population, Low_Tech, Non_Agricultural, Non_Industrial, Poor, Rich, Vacuum, Water_World,
        }
        /// <summary>
        /// Indexed by WorldType's numeric value, so the order must follow the enum: Agricultural
        /// (0) gives "Ag" and Water_World (17) gives "Wa". An enum member without a matching code
        /// makes the lookups throw IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] Codes = { "Ag", "As", "Ba", "De", "Fl", "Ga", "Hi", "Ht", "Ic", "In", "Lo", "Lt", "Na", "Ni", "Po", "Ri", "Va", "Wa" };

        public string UWP { get; set; }
        public string SectorName { get; set; }
        public string SubsectorName { get; set; }
        public int hexNumber { get; set; }
        public string starport { get; set; }
        public string size { get; set; }
        public int techLevel { get; set; }
        /// <summary>
        /// Alias of techLevel that JSON ignores, so the value is stored only once.
        /// </summary>
        [JsonIgnore] public int TechLevel { get => techLevel; set => techLevel = value; }
        public int Population { get; set; }
        public string PopulationInHex { get; set; }
        public int lawLevel { get; set; }
        public int DiameterInKm { get; set; }
        public float SufaceGravityInGs { get; set; }
        public bool isCustomWorld { get; set; }
        public List<string> Classifications { get; set; } = new List<string>();

        public void addClassification(WorldType type) => addClassification(Codes[(int)type]);

        /// <summary>Adds a trade code (e.g. "De"); empty codes are ignored.</summary>
        public void addClassification(string code)
        {
            // Codes are stored trimmed and checked without regard to case, so adding " de" after
            // "De" is a duplicate and is skipped.
            if (string.IsNullOrWhiteSpace(code) || containsCode(code)) return;
            Classifications.Add(code.Trim());
        }

        public bool containsClassification(WorldType type) => containsCode(Codes[(int)type]);

        /// <summary>
        /// Stored entries are trimmed as well, so a padded code placed directly in Classifications
        /// still matches.
        /// </summary>
        private bool containsCode(string code) => Classifications.Any(c => string.Equals(c.Trim(), code.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    public class Sector : AssetBase
    {
        public List<World> Worlds { get; set; } = new List<World>();
    }

    public class TravellerLocation
    {
        public World world { get; set; }
        public string Sector { get; set; }
        public int Hex { get; set; }
        public string ManualName { get; set; }
    }

    /// <summary>An in-game date: day of the year (0-356, as the date window counts) and year.</summary>
    public class GameDate
    {
        /// <summary>
        /// A new date is day 1 of 1105, although the wrap in NextDay restarts years at day 0.
        /// </summary>
        public int ImperialDay { get; set; } = 1;
        public int ImperialYear { get; set; } = 1105;

        /// <summary>
        /// After day 356 the date rolls to day 0 of the next year, so 356-1105 becomes 000-1106.
        /// </summary>
        public void NextDay()
        {
            ImperialDay++;
            if (ImperialDay > 356) { ImperialDay = 0; ImperialYear++; }
        }

        /// <summary>
        /// The day is padded to three digits, so day 5 of 1105 reads "005-1105".
        /// </summary>
        public override string ToString() => ImperialDay.ToString("000") + "-" + ImperialYear;
    }

    public class JournalEntry : AssetBase
    {
        public JournalEntry() { }
        public JournalEntry(string userId) { UserID = userId; }
        /// <summary>
        /// Title and Notes are JSON-ignored aliases of the base Name and Description, so the entry
        /// is serialized under those base names only.
        /// </summary>
        [JsonIgnore] public string Title { get => Name; set => Name = value; }
        [JsonIgnore] public string Notes { get => Description; set => Description = value; }
        public GameDate EntryDate { get; set; }
        public TravellerLocation Location { get; set; }
    }
}

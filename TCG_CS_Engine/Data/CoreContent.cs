/*
 * Reads the embedded core.json once, lazily, into one ContentFile and serves its lists through
 * static properties. Load fills any blank world SectorName from its sector. Skills is flattened
 * into masters and specialisations on first read and kept in _skills. All chains every list,
 * worlds included, for code that wants all assets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;

namespace com.torbelio.Traveller
{
    /// <summary>The rules content shipped in the engine (resources/core.json), read once.</summary>
    public static class CoreContent
    {
        /// <summary>
        /// Shape of the JSON root; the initialisers leave an empty list wherever the deserialiser
        /// does not set one.
        /// </summary>
        private class ContentFile
        {
            public List<Skill> Skills { get; set; } = new List<Skill>();
            public List<Talent> Talents { get; set; } = new List<Talent>();
            public List<Race> Races { get; set; } = new List<Race>();
            public List<Career> Careers { get; set; } = new List<Career>();
            public List<IEquipment> Equipment { get; set; } = new List<IEquipment>();
            public List<Sector> Sectors { get; set; } = new List<Sector>();
        }

        /// <summary>
        /// Lazy runs Load on the first read of Value and keeps the result; in its default mode,
        /// concurrent first reads run Load once, and an exception from Load is kept and thrown
        /// again on later reads.
        /// </summary>
        private static readonly Lazy<ContentFile> File = new Lazy<ContentFile>(Load);

        private static ContentFile Load()
        {
            // A missing resource gives a null stream, and StreamReader then throws
            // ArgumentNullException.
            using (var stream = typeof(CoreContent).Assembly.GetManifestResourceStream("TCG_CS_Engine.resources.core.json"))
            using (var reader = new StreamReader(stream))
            {
                var c = EngineJson.Deserialize<ContentFile>(reader.ReadToEnd());
                // A world that names its own sector keeps that name; only null or empty names take
                // the enclosing sector's Name.
                foreach (var s in c.Sectors)
                    foreach (var w in s.Worlds) if (string.IsNullOrEmpty(w.SectorName)) w.SectorName = s.Name;
                return c;
            }
        }

        /// <summary>Master skills followed by their specialisations (each with Parent set).</summary>
        public static IReadOnlyList<ISkill> Skills => _skills ?? (_skills = Flatten(File.Value.Skills));
        /// <summary>
        /// Filled on the first read of Skills; later reads return that same list.
        /// </summary>
        private static IReadOnlyList<ISkill> _skills;

        /// <summary>
        /// Keeps each master before its specialisations: masters A (a1, a2) and B give A, a1, a2,
        /// B. Each call sets the specialisations' parent again.
        /// </summary>
        internal static List<ISkill> Flatten(IEnumerable<ISkill> masters)
        {
            var all = new List<ISkill>();
            foreach (var m in masters)
            {
                all.Add(m);
                foreach (var s in m.SpecializationSkills) { s.SetParent(m); all.Add(s); }
            }
            return all;
        }

        /// <summary>
        /// These hand out the deserialised lists themselves, typed as read-only.
        /// </summary>
        public static IReadOnlyList<Talent> Talents => File.Value.Talents;
        public static IReadOnlyList<Race> Races => File.Value.Races;
        public static IReadOnlyList<Career> Careers => File.Value.Careers;
        public static IReadOnlyList<IEquipment> Equipment => File.Value.Equipment;
        public static IReadOnlyList<Sector> Sectors => File.Value.Sectors;
        /// <summary>
        /// Built anew on each enumeration, in sector order and then world order.
        /// </summary>
        public static IEnumerable<World> Worlds => File.Value.Sectors.SelectMany(s => s.Worlds);

        /// <summary>Every content asset, specialisations and worlds included.</summary>
        public static IEnumerable<IAsset> All =>
            Skills.Cast<IAsset>().Concat(Talents).Concat(Races).Concat(Careers).Concat(Equipment).Concat(Sectors).Concat(Worlds);
    }
}

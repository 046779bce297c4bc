/*
 * Wraps a raw Character record in a view model that the UI reads and edits, and that writes each
 * change back to the record and then to the DataManager store. The constructor builds wrapper
 * lists for attributes, skills and talents, career terms and contacts from the record and from the
 * manager's skill and talent catalogues. Mutating methods edit the raw record and then either call
 * OnModelUpdated, which notifies listeners and marks the model dirty, or call Save. Both routes
 * share a dirty flag and one pending 30-second DOTween timer, so a burst of edits leads to a
 * single write unless a caller asks for an instant save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;
using Crosstales.ExtensionMethods;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Attribute = com.torbelio.Traveller.DataModel.Attribute;


namespace _scripts.data_source.data_models {

    public class CharacterDM
    {
        public       string      Name                => rawCharacter.Name ?? string.Empty;
        public       string      Description         => rawCharacter.Description ?? string.Empty;
        public       int         Age                 => rawCharacter.Age;
        /// <summary>
        /// Parses the stored gender name, upper-cased, into the Gender enum; Enum.Parse throws when
        /// the name matches no member.
        /// </summary>
        public       Gender      Sex                 => (Gender) Enum.Parse(typeof(Gender), rawCharacter.Gender.name.ToUpper());
        public       RaceDM      Race                { get; private set; }
        public       World       HomeWorld           => rawCharacter.HomeWorld;
        public       World       CurrentWorld        { get; set; }
        public       string      CurrentSector       { get; set; }
        public       GameDateDM  CurrentDate         { get; private set; }
        /// <summary>
        /// Returns a fresh list over the backing array, so callers can reorder or trim it without
        /// touching the character's skills; the SkillDM objects themselves are shared.
        /// </summary>
        public List<SkillDM> CategorySkills => new List<SkillDM>(categorySkills);
        private readonly SkillDM[] categorySkills;
        public       SkillDM     JackOfAllTradesSkill
        {
            get
            {
                // Linear scan that returns the first skill flagged as jack-of-all-trades; when
                // none is flagged it logs an error and yields null, so callers must handle null.
                foreach (var skill in categorySkills)
                {
                    if (skill.IsJackOfAllTrades) {
                        return skill;
                    }
                }
                Log.Error("CharacterDoesn't have jack-of-all-trades skill, should have it at least at level -3");
                return null;
            }
        }

        private List<AttributeDM> _attributes;
        private List<TermDM>  _terms;
        private List<ContactDM>  _contacts;

        public       int         Pension             => rawCharacter.Pension;
        public       int         Debt                => rawCharacter.Debt;
        public       int         Cash                => rawCharacter.Credits;
        public       int         TodayHealingValue      { get; set; }
        public       string      Notes               => rawCharacter.Notes ?? string.Empty;
        public       Character   RawCharacter        => rawCharacter;

        private readonly DataManager dataManager;
        /// <summary>
        /// The underlying record that every accessor reads through and every mutator writes to; it
        /// is the object handed to DataManager.Save.
        /// </summary>
        public readonly Character rawCharacter;

        /// <summary>
        /// Dirty flag: set by every change path and cleared only after a successful write, so a
        /// timer firing with nothing changed does no write.
        /// </summary>
        private bool _saveRequired;
        /// <summary>
        /// The pending delayed save, or null when no countdown is running; a null value is what
        /// lets the next change start a new timer.
        /// </summary>
        private Tween _saveDelay;
        public List<Texture2D> StoredSectors = new List<Texture2D>();

        public CharacterDM(Character character, DataManager dataSource)
        {
            dataManager  = dataSource;
            rawCharacter = character;
            Race         = new RaceDM(rawCharacter.Race);
            // OnModelUpdated is passed as the date's change callback, so advancing the in-game
            // date notifies listeners and schedules a save like any other edit.
            CurrentDate  = new GameDateDM(rawCharacter.CurrentDate, OnModelUpdated);

            _attributes = new List<AttributeDM>();

            foreach (var rawAttribute in rawCharacter.getAttributes()) {
                _attributes.Add(new AttributeDM(rawAttribute, this));
            }

            // The catalogue is copied to a list once so that it can be enumerated twice, first to
            // gather specializations and then as the base of the filtered list.
            var rawSkillsAndTalents = dataManager.Skills.ToList();
            var specializationSkills = new List<ISkill>();
            foreach (var masterSkill in rawSkillsAndTalents) {
                foreach (ISkill specialization in masterSkill.SpecializationSkills) {
                    specializationSkills.Add(specialization);
                }
            }


            // Removes every skill that appears as a specialization of some master skill, leaving
            // only top-level skills; List.Remove drops only the first equal entry per call.
            var allSkillsWithoutSpecializations = new List<ISkill>(rawSkillsAndTalents);
            foreach (var specialization in specializationSkills) {
                allSkillsWithoutSpecializations.Remove(specialization);
            }
            var buildUpSkills = new List<SkillDM>();
            foreach (var rawSkill in allSkillsWithoutSpecializations)
            {
                buildUpSkills.Add( new SkillDM(rawSkill, this, OnModelUpdated));
            }
            // Talents are appended after the skills, so the skill array holds top-level skills
            // first and then talents, all wired to OnModelUpdated.
            foreach (var talent in dataManager.Talents)
            {
                buildUpSkills.Add( new SkillDM(talent, this, OnModelUpdated));
            }
            categorySkills = buildUpSkills.ToArray();

            _terms = new List<TermDM>();
            foreach (var rawTerm in rawCharacter.CareerHistory) {
                _terms.Add(new TermDM(rawTerm));
            }

            _contacts = new List<ContactDM>();
            foreach (var contact in rawCharacter.EntityIKnow) {
                _contacts.Add(new ContactDM(contact));
            }
        }

        public event UnityAction onCharacterUpdated;

        /// <summary>
        /// With instant true the write happens at once; otherwise a 30-second countdown starts
        /// unless one is already pending, and a later Save in that window only sets the flag the
        /// pending timer will see.
        /// </summary>
        public void Save(bool instant = false) {
            _saveRequired = true;
            if (instant) {
                SaveToDatamodel();
            } else {
                if (_saveDelay == null) {
                    StartSaveCountdown();
                }
            }
        }

        public void ForceModelUpdatedMessage() {
            OnModelUpdated();
        }

        /// <summary>
        /// Listeners are told first through the C# event and then through the hub message; after
        /// that the model is marked dirty, and a countdown starts only if none is pending.
        /// </summary>
        public void OnModelUpdated() {
            if (onCharacterUpdated != null) {
                onCharacterUpdated();
            }

            Hub.H.Send(new MsgDataModelWasUpdated());
            _saveRequired = true;
            if (_saveDelay == null) {
                StartSaveCountdown();
            }
        }

        /// <summary>
        /// Writes only when the dirty flag is set; a pending countdown is not stopped.
        /// </summary>
        public void SaveInstantly()
        {
            SaveToDatamodel();
        }

        /// <summary>
        /// Runs the write on the main thread, where the character is edited, so it never reads a
        /// character that is changing and one save ends before the next begins; the data store
        /// uploads in the background.
        /// </summary>
        void SaveToDatamodel()
        {
            if (_saveRequired) {
                dataManager.Save(rawCharacter);
                _saveDelay    = null;
                _saveRequired = false;
            }
        }

        void StartSaveCountdown() {
            // DOVirtual.DelayedCall counts the 30 in seconds; the returned tween is kept so that
            // later changes see a save already queued.
            _saveDelay = DOVirtual.DelayedCall(30, SaveToDatamodel);
        }

        public void OverwriteBasics(string name, int age, string raceName, Gender gender) {
            rawCharacter.Name = name;
            rawCharacter.Age  = age;

            if (rawCharacter.Race.Name != raceName) {
                // The replacement race is looked up by exact name in the manager's race list; Find
                // returns the first match or null.
                var newRaceData = dataManager.Races.ToList().Find(obj => {
                    return obj.Name == raceName;
                });
                rawCharacter.Race = newRaceData;
                Race = new RaceDM(rawCharacter.Race);

                //race was changed so we to discard avatar of previous race
                rawCharacter.Avatar.CustomRace   = null;
                rawCharacter.Avatar.CustomCareer = null;
                rawCharacter.Avatar.CustomGender = null;
                rawCharacter.Avatar.BodyType = null;

                // The wrapper list is rebuilt from the raw record, so that after a race change
                // every AttributeDM again wraps an attribute the record actually holds.
                _attributes.Clear();
                foreach (var attribute in rawCharacter.getAttributes()) {
                    _attributes.Add(new AttributeDM(attribute, this));
                }
            }

            // Compares in upper case, as the Sex property parses it, since the name is stored in
            // title case.
            if (rawCharacter.Gender.name?.ToUpper() != gender.ToString()) {
                // A new Gender instance replaces the old one, so the previous object is not
                // mutated.
                rawCharacter.Gender = new com.torbelio.Traveller.DataModel.Gender();
                rawCharacter.Gender.name = gender.ToString();
                // The enum name is stored in title case; for example MALE becomes "Male", which
                // the Sex property upper-cases back to MALE.
                rawCharacter.Gender.name = rawCharacter.Gender.name.CTToTitleCase();

                //if gender is changed we have to change avatar
                rawCharacter.Avatar.CustomGender = null;
            }

            OnModelUpdated();
        }

        public void OverwriteHomeworld(TravellerLocation newValue) {
            // A null location clears the homeworld and still notifies listeners and schedules a
            // save.
            if (newValue == null) {
                rawCharacter.HomeWorld = null;
                OnModelUpdated();
                return;
            }
            // A manual name produces a new World that carries that name; when a catalogue world is
            // also linked, its population, tech level, size, hex, starport and UWP are copied
            // across, otherwise only the name is set.
            if (!String.IsNullOrEmpty(newValue.ManualName)) {
                var data = new World();
                data.Name = newValue.ManualName;
                if (newValue.world != null) {
                    var rawWorld = newValue.world;
                    data.PopulationInHex = rawWorld.PopulationInHex;
                    data.Population      = rawWorld.Population;
                    data.techLevel       = rawWorld.techLevel;
                    data.size            = rawWorld.size;
                    data.hexNumber       = rawWorld.hexNumber;
                    data.starport        = rawWorld.starport;
                    data.UWP             = rawWorld.UWP;
                }

                rawCharacter.HomeWorld = data;
            } else {
                // Without a manual name the linked catalogue world is stored as it is, which may
                // itself be null.
                rawCharacter.HomeWorld = newValue.world;
            }

            OnModelUpdated();
        }

        public byte[] LoadAvatar() {
            var avatarAsset = FindAvatar();
            // Returns the stored bytes of the first matching avatar asset, or null when the
            // character has none.
            return (avatarAsset != null) ? avatarAsset.Contents : null;
        }

        public void SaveAvatar(byte[] bytes) {
            var avatarAsset = FindAvatar();
            // An existing avatar asset is updated in place and re-registered as a child; otherwise
            // a new asset is created for the current user and tagged as an avatar.
            if (avatarAsset != null) {
                avatarAsset.Contents = bytes;
                rawCharacter.UpdateChild(avatarAsset);
            } else {
                avatarAsset = NonLicensedBinaryAsset.CreateFrom(bytes, DataManager.UserID, default(AssetTag), AssetTag.AVATAR);
                rawCharacter.AddChild(avatarAsset);
            }
            // Uses the delayed save, so the avatar reaches storage when the countdown fires, not
            // at once.
            Save();
        }

        NonLicensedBinaryAsset FindAvatar() {
            // Both the default tag and the AVATAR tag are passed as the category that GetChildren
            // filters the character's binary assets by; the first result found is used.
            var avatarAssetCategory = new[]
            {
                default(AssetTag),
                AssetTag.AVATAR
            };
            var avatarAssets = rawCharacter.GetChildren<NonLicensedBinaryAsset>(avatarAssetCategory);
            return avatarAssets.FirstOrDefault();
        }

        public Character GetCharacter() {
            return rawCharacter;
        }

        public void AddCredits(int value) {
            // Only positive amounts are added; zero or a negative value logs an error but
            // listeners are still notified and a save is still scheduled.
            if (value > 0) {
                rawCharacter.Credits += value;
            }
            else {
                Log.Error("Wrong credits value: " + value);
            }
            OnModelUpdated();
        }

        public void SubtractCredits(int value)
        {
            if (value > 0) {
                // An overdraft moves to debt and cash stops at zero; for example 100 credits minus
                // 150 gives -50, so debt grows by 50 and credits become 0.
                var newCashValue = rawCharacter.Credits - value;
                if (newCashValue < 0) {
                    rawCharacter.Debt += -newCashValue;
                }
                rawCharacter.Credits = Mathf.Max(0, newCashValue);
            }
            else {
                Log.Error("Wrong credits value: " + value);
            }
            OnModelUpdated();
        }

        /// <summary>
        /// Sets all three values directly with no range checks, unlike AddCredits and
        /// SubtractCredits.
        /// </summary>
        public void OverwriteFinances(int pension, int debt, int cash) {
            rawCharacter.Pension = pension;
            rawCharacter.Debt    = debt;
            rawCharacter.Credits = cash;
            OnModelUpdated();
        }

        public void EnableOptionalAttribute(Attr attr, bool isToBeEnabled) {
            // Only attributes that AttributeDM lists as optional can be toggled; any other request
            // logs an error and changes nothing.
            if (!AttributeDM.OptionalAttributes().Contains(attr)) {
                Log.Error("can't enable/disable attribute which is not optional");
                return;
            }

            var attribute = FindAttribute(attr);

            // When the character lacks the attribute, a generated attribute is appended to the raw
            // list and wrapped, starting disabled, and the required trait is added if missing; the
            // final SetDisabledValue call then sets the requested state.
            if (attribute == null) {
                var psi = new Attribute("Psi", 6);
                psi.Generate();
                var rawAttributes = rawCharacter.getAttributes().ToList();
                rawAttributes.Add(psi);
                rawCharacter.setAttributes(rawAttributes);
                attribute = new AttributeDM(psi, this);
                attribute.SetDisabledValue(true);
                _attributes.Add(attribute);
                Log.Warning("hardcoded Psi attribute, while should be created based on *Attr* param");

                if (!rawCharacter.hasTrait(AttributeDM.RequiredTrait(attr))) {
                    rawCharacter.addTrait(Trait.PSIONIC);
                }

                Log.Warning("hardcoded Psi trait, while should be created based on *Attr* param");
            }

            if (attribute.IsEnabled == isToBeEnabled) {
                Debug.LogWarning("ehm - why this call to set optional attribute to state in which it is already");
            }

            // The wrapper stores a disabled flag, so enabling passes false and disabling passes
            // true.
            attribute.SetDisabledValue(isToBeEnabled == false);
            OnModelUpdated();
        }

        public List<AttributeDM> Attributes()
        {
            return new List<AttributeDM>(_attributes);
        }

        public Attr NextAttribute(Attr type)
        {
            // FindIndex gives -1 for a type not in the list, so after the increment the first
            // attribute is returned.
            var currentIndex = _attributes.FindIndex(attribute => {
                return attribute.Type == type;
            });
            currentIndex++;
            // Wraps around: with six attributes the last one at index 5 steps to 6, which resets
            // to 0.
            if (currentIndex == _attributes.Count) {
                currentIndex = 0;
            }

            return _attributes[currentIndex].Type;
        }

        public AttributeDM FindAttribute(Attr type)
        {
            AttributeDM attributeDm = null;

            // A Soc request also matches the first attribute whose type comes after Soc and is
            // below Psi in the enum. This lets a replacement social attribute stand in when Soc
            // itself is absent. It returns null if none of them is present.
            if (attributeDm == null && type == Attr.Soc) {
                Attr atr = Attr.Soc;
                // Steps forward from Soc through the enum order; Psi ends the search.
                while (atr < Attr.Psi && attributeDm == null) {
                    attributeDm = _attributes.Find(attr => {
                        return attr.Type == atr;
                    });
                    atr++;
                }
            } else {
                attributeDm = _attributes.Find(attr => {
                    return attr.Type == type;
                });
            }

            return attributeDm;
        }

        public int CountInjuredAttributes(Attr[] subset) {
            // Counts attributes whose type is in the subset and whose injury is above zero; an
            // empty subset gives 0.
            return _attributes.Count(attribute => subset.Contains(attribute.Type) && attribute.Injury > 0);
        }

        public int CountZeroAttributes(Attr[] subset) {
            // Counts attributes in the subset whose total value is exactly zero.
            return _attributes.Count(attribute => subset.Contains(attribute.Type) && attribute.TotalValue == 0);
        }

        public List<EquipmentDM> Inventory(bool includingCopies = false)
        {
            var rawItems = new List<EquipmentDM>();

            // A fresh EquipmentDM is created for each raw item on every call, so wrappers are not
            // kept between calls.
            foreach (var item in rawCharacter.Equipment) {
                rawItems.Add(EquipmentDM.Create(item));
            }

            if (includingCopies) {
                return rawItems;
            }

            var cleanedItems = new List<EquipmentDM>();
            // Items of the UpgradableEquipment type are always kept individually; any other item
            // is kept only the first time its Id appears, so three identical rations show as one
            // entry, whose count InventoryCount gives.
            foreach (var item in rawItems) {
                if (item.rawData is UpgradableEquipment) {
                    cleanedItems.Add(item);
                } else {
                    var isCopy = false;
                    foreach (var kept in cleanedItems) {
                        if (kept.rawData.Id == item.rawData.Id) {
                            isCopy = true;
                        }
                    }

                    if (!isCopy) {
                        cleanedItems.Add(item);
                    }
                }
            }

            return cleanedItems;
        }

        public int InventoryCount(EquipmentDM thingToCount)
        {
            // Counts raw items sharing the catalogue Id; IUpgradable items report at most 1, since
            // each such item is listed on its own.
            var count = rawCharacter.Equipment.Where(thing => thing.Id == thingToCount.rawData.Id).Count();
            if (thingToCount.rawData is IUpgradable) {
                if (count > 0) {
                    return 1;
                }

                return 0;
            }
            return count;
        }

        public void AddEquipment(EquipmentDM data) {
            // A non-empty instance id already present in the inventory marks the item as one that
            // is already owned, so the add is refused and nothing is saved.
            if (!data.rawData.InstanceID.Equals(Guid.Empty) && rawCharacter.Equipment.Where(s => {
                return s.InstanceID == data.rawData.InstanceID;
            }).Count() > 0) {
                Debug.LogErrorFormat("Can't add thing to inventory which was there previously! [{0}] with instanceId: {1}", data.Name, data.rawData.InstanceID);
                return;
            }

            // A non-rechargeable consumable with nothing left is dropped silently and no save
            // happens.
            if (data.rawData is IConsumable) {
                var asConsumable = (data.rawData as IConsumable);
                if (asConsumable.Rechargable == false) {
                    if (asConsumable.CurrentAmount == 0) {
                        return;
                    }

                    if (asConsumable.CurrentAmount < asConsumable.MaxAmount) {
                        Log.Error("not implemented -> combining multiple containers into single more loaded");
                    }
                }
            }

            Debug.LogFormat("adding {0}, there is {1} pieces before adding...", data.Name, rawCharacter.Equipment.Count);
            // Any exception from the add is logged and swallowed, and the delayed save still runs
            // afterwards.
            try {
                rawCharacter.addEquipment(data.rawData, true);
                Log.Warning("can't call to consolidate consumables, as it's not there in current version of engine");
                Utility.ConsolidateConsumables(rawCharacter);
            }
            catch (Exception e) {
                Debug.LogErrorFormat("failed to addEquipment: {0}", e);
            }

            Save();
        }

        public void DropEquipment(IEquipment item) {
            // The item is unequipped before it is removed from the inventory, so that it does not
            // stay in the equipped set.
            rawCharacter.UnEquip(item);
            rawCharacter.removeEquipment(item);
            Save();
        }
        
        IEquipment ExtractEquipment(IEquipment item)
        {
            // Matches on instance id and returns null when no owned copy has that id.
            return rawCharacter.Equipment.FirstOrDefault(eq => eq.InstanceID == item.InstanceID);
        }

        public List<EquipmentDM> InventoryEquipped()
        {
            var equipedItems = new List<EquipmentDM>();

            foreach (var item in rawCharacter.Equipped) {
                equipedItems.Add(EquipmentDM.Create(item));
            }

            return equipedItems;
        }

        public bool CanEquip(EquipmentDM data) {
            return true;
        }

        public void Equip(EquipmentDM data)
        {
            // The raw item is matched by display name, and First throws InvalidOperationException
            // when no owned item has that name.
            var rawItem = rawCharacter.Equipment.First(item => item.Name == data.Name);
            rawCharacter.Equip(rawItem, false);

            // Each attribute wrapper is refreshed after the equipped set changes, before listeners
            // are notified.
            foreach (var attribute in _attributes) {
                attribute.UpdateAugumentation();
            }

            OnModelUpdated();
        }

        public void Unequip(EquipmentDM data)
        {
            // Matches by display name among equipped items only; First throws when none matches.
            var rawItem = rawCharacter.Equipped.First(item => item.Name == data.Name);
            rawCharacter.UnEquip(rawItem);

            foreach (var attribute in _attributes) {
                attribute.UpdateAugumentation();
            }

            OnModelUpdated();
        }

        public HashSet<ManualHealthState> States()
        {
            // Returns a copy, so callers can change the set without editing the record.
            return new HashSet<ManualHealthState>(rawCharacter.States);
        }

        public void AddState(ManualHealthState state) {
            // The Contains check keeps a state from being added twice; this and RemoveState
            // neither notify nor save, so the change reaches storage with the next save another
            // call triggers.
            if (!rawCharacter.States.Contains(state)) {
                rawCharacter.States.Add(state);
            }
        }

        public void RemoveState(ManualHealthState state) {
            rawCharacter.States.Remove(state);
        }

        public List<TermDM> Terms()
        {
            return new List<TermDM>(_terms);
        }

        public void AddTerm(string name, string assignment, string title, string rank, string outcomes, string events, string notes) {
            var rawTerm = new Term();
            // The current count is passed where OverwriteTerm passes the term's own term value;
            // with three terms recorded, the new one gets 3.
            TermDM.UpdateTerm(rawTerm, _terms.Count, name, assignment, title, rank, outcomes, events, notes);
            rawCharacter.CareerHistory.Add(rawTerm);
            
            // The wrapper shares the raw Term just added, so later edits through OverwriteTerm
            // reach the career history.
            var termdm = new TermDM(rawTerm);
            _terms.Add(termdm);

            Save();
        }

        public void OverwriteTerm(TermDM termData, string name, string assignment, string title, string rank, string outcomes, string events, string notes) {            
            // The term's existing value is passed back unchanged, so editing text fields never
            // renumbers it.
            TermDM.UpdateTerm(termData.Term, termData.Term.term, name, assignment, title, rank, outcomes, events, notes);
            Save();
        }

        public void RemoveTerm(TermDM termData) {
            // Removes the entry from both the wrapper list and the raw history; the numbers of the
            // remaining terms stay as they were.
            _terms.Remove(termData);

            rawCharacter.CareerHistory.Remove(termData.Term);
            Save();
        }

        public List<ContactDM> Contacts()
        {
            return new List<ContactDM>(_contacts);
        }

        public void AddContact(string name, ContactType type, string location, string notes) {
            var rawContact = new Contact();
            ContactDM.UpdateContact(rawContact, name, type, location, notes);
            // The record is updated first and then wrapped, so the wrapper and the record hold the
            // same Contact object.
            rawCharacter.addEntityIKnow(rawContact);

            var contact = new ContactDM(rawContact);
            _contacts.Add(contact);

            Save();
        }

        public void OverwriteContact(ContactDM contactData, string name, ContactType type, string location, string notes) {
            // Edits the shared Contact in place, so the wrapper list needs no rebuild.
            ContactDM.UpdateContact(contactData.Contact, name, type, location, notes);
            Save();
        }

        public void RemoveContact(ContactDM contactData) {
            _contacts.Remove(contactData);
            rawCharacter.removeEntityIKnow(contactData.Contact);
            Save();
        }

        public List<CombatRound> CombatRounds()
        {
            // Returns a copy of the current rounds, or an empty list when there is no combat or no
            // round list.
            if (rawCharacter.currentCombat != null && rawCharacter.currentCombat.rounds != null) {
                return new List<CombatRound>(rawCharacter.currentCombat.rounds);
            }

            return new List<CombatRound>();
        }
        public void SaveCombatRound(CombatRound round)
        {
            // The combat and its round list are created on demand, so the first saved round starts
            // a combat.
            if (rawCharacter.currentCombat == null) {
                rawCharacter.currentCombat = new Combat();
            }
            if (rawCharacter.currentCombat.rounds == null) {
                rawCharacter.currentCombat.rounds = new List<CombatRound>();
            }
            // A round already present by equality is not added again, so saving an edited round a
            // second time only schedules a save.
            if (!rawCharacter.currentCombat.rounds.Contains(round)) {
                rawCharacter.currentCombat.rounds.Add(round);
            }

            Save();
        }
        public void ResetCombat() {
            // Saves only when there was a combat to clear.
            if (rawCharacter.currentCombat != null) {
                rawCharacter.currentCombat = null;
                Save();
            }
        }

        public void OverwriteNotes(string notes)
        {
            rawCharacter.Notes = notes;
            // The dirty flag is set by hand because the immediate write skips when it is clear;
            // notes are thus written at once without notifying listeners.
            _saveRequired      = true;
            SaveToDatamodel();
        }

        public List<JournalEntry> JournalEntries()
        {
            // Returns a copy of the journal; adding or removing entries goes through the methods
            // below, which also schedule a save.
            return new List<JournalEntry>(rawCharacter.Journal);
        }

        public void AddJournalEntry(JournalEntry entry)
        {
            rawCharacter.Journal.Add(entry);
            Save();
        }

        public void RemoveJournalEntry(JournalEntry entry)
        {
            rawCharacter.Journal.Remove(entry);
            Save();
        }
    }
}

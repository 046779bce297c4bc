/*
 * Turns a race, gender and career into an addressable label and a prefab name, then swaps a child
 * avatar model in under this object. Each Show overload reduces its input to race, gender and
 * career strings and calls Show(string, string, string). That method checks the career against
 * per-race lists, builds the prefab name and compares it with the ModelSettings of the current
 * model. Only when the label or prefab differs does InstantiateModel hide the loading animation,
 * destroy the old model and start a load through RemoteAddressableManager. That load's callback,
 * SetupInstantiatedModel, parents a copy and raises OnAvatarChanged. The label and prefab name
 * pass between these steps in static fields that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.DataModel;
using DASUnityFramework.Scripts.ExtensionMethods;
using RPGSuiteUnityFramework.CharacterAvatars.GyroLoadingAnimation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;


namespace RPGSuiteUnityFramework.CharacterAvatars
{
    public class AvatarManager : MonoBehaviour
    {
        /// <summary>
        /// These values are compared with races that have been lowercased and stripped of spaces,
        /// and some are also returned as labels. Aslan is capitalized, so the lists and switches
        /// below match the literal "aslan" instead.
        /// </summary>
        public const string Human = "human";
        public const string Aslan = "Aslan";
        public const string HierateAslan = "hierate_aslan";
        public const string Hiver = "hiver";
        public const string Bwap = "bwap";
        public const string Droyne = "droyne";
        public const string Chokari = "chokari";
        public const string Saurian = "saurian";
        public const string Jonkeereen = "jonkeereen";
        /// <summary>
        /// GetModelPrefabName uses Male when a race whose prefabs carry gender arrives without one.
        /// </summary>
        public const string Male = "Male";
        public const string Female = "Female";
        public const string NoCareer = "";
        /// <summary>
        /// Drifter and Citizen also appear in the Imperial and Jonkeereen career lists, and Outcast
        /// appears in the Hierate list.
        /// </summary>
        public const string HierateDefaultCareer = "Outcast";
        public const string ImperialDefaultCareer = "Drifter";
        public const string JonkeereenDefaultCareer = "Citizen";

        /// <summary>
        /// This flag is static, so every AvatarManager shares it, and StaticInitialization sets it
        /// at most once.
        /// </summary>
        private static bool _initialized;

        public GyroLoadingAnimationController loadingAnimationController;

        /// <summary>
        /// A new list is built on each access. It is matched against the lowercased race with
        /// spaces removed, so "Hierate Aslan" matches "hierateaslan".
        /// </summary>
        public static List<string> RacesWhosePrefabsIncludeGender =>
            new List<string>
            {
                "hierateaslan",
                Human,
                "vargr",
                "aslan",
                Bwap,
                Chokari,
                Saurian,
                Jonkeereen
            };

        public static List<string> RacesWhosePrefabsIncludeCareer =>
            new List<string>
            {
                "hierateaslan",
                Human,
                Jonkeereen
            };

        private bool PrefabFilesIncludeGender(string race)
        {
            var formattedRace = race.ToLower().Replace(" ", "");
            if (RacesWhosePrefabsIncludeGender.Contains(formattedRace))
            {
                return true;
            }

            return false;
        }

        private bool PrefabFilesIncludeCareer(string race)
        {
            var formattedRace = race.ToLower().Replace(" ", "");
            if (RacesWhosePrefabsIncludeCareer.Contains(formattedRace))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Normalizes the race the same way as the lists above. Hierate Aslan gets Outcast,
        /// Jonkeereen gets Citizen, and every other race, including unknown ones, gets Drifter.
        /// </summary>
        private string GetDefaultCareerName(string race)
        {
            var formattedRace = race.ToLower().Replace(" ", "");
            if (formattedRace == "hierateaslan")
            {
                return HierateDefaultCareer;
            }

            if (formattedRace == Jonkeereen)
            {
                return JonkeereenDefaultCareer;
            }

            return ImperialDefaultCareer;
        }

        /// <summary>
        /// Holds the label and prefab name of the model currently requested, so Show can tell
        /// whether a new request needs a reload.
        /// </summary>
        private class ModelSettings
        {
            public readonly string addressableLabelName;
            public readonly string prefabName;
            /// <summary>
            /// Stays null until the load callback stores the spawned copy.
            /// </summary>
            public GameObject instantiatedModel;

            public ModelSettings(string addressableLabelName, string prefabName,
                GameObject instantiatedModel)
            {
                this.addressableLabelName = addressableLabelName;
                this.prefabName = prefabName;
                this.instantiatedModel = instantiatedModel;
            }

            public bool Matches(string addressableLabelName, string prefabName)
            {
                return this.addressableLabelName == addressableLabelName &&
                       this.prefabName == prefabName;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void StaticInitialization()
        {
            // you can move/change the name of this method if you need anything else to
            // happen after the scene loads
            if (_initialized)
            {
                return;
            }

            _initialized = true;
        }

        /// <summary>
        /// Every Show call overwrites these fields, so they hold the last request and Update can
        /// replay it.
        /// </summary>
        [Header("Debug Options")] public string debugRace;
        public string debugGender;
        public string debugCareer;

        private ModelSettings _currentModelSettings;
        /// <summary>
        /// Static, so all managers share them: Show writes them, and InstantiateModel reads and
        /// clears them in the same call when the model changes.
        /// </summary>
        private static string addressableLabelString;
        private static string addressablePrefabName;
        public bool triggerShow;
        public UnityEvent<AvatarManager> OnAvatarChanged;

        /// <summary>
        /// Calls Show every frame while triggerShow is set. The comparison in Show keeps unchanged
        /// values from reloading the model each frame.
        /// </summary>
        private void Update()
        {
            if (triggerShow)
            {
                Show(debugRace, debugGender, debugCareer);
            }
        }


        public void Show(string race, string gender = "", string career = "")
        {
            debugRace = race;
            debugGender = gender;
            debugCareer = career;
            // Computed before the object is renamed, so the name shows the corrected career, for
            // example "AvatarManager: Human-Male-Drifter" for an unknown human career.
            var formattedCareerName = GetValidCareerNameForAssetBundle(race, career);
            gameObject.name = "AvatarManager: " + race;

            if (!string.IsNullOrEmpty(gender))
            {
                gameObject.name += "-" + gender;
            }

            if (!string.IsNullOrEmpty(formattedCareerName))
            {
                gameObject.name += "-" + formattedCareerName;
            }

            // Races outside the known set fall back to the human label.
            addressableLabelString = GetRaceLabelName(race);
            var assetBundleStatus = "";
            addressablePrefabName = GetModelPrefabName(race, gender, formattedCareerName);
            Debug.Log("AssetBundle--PrefabName: " + addressablePrefabName + "--" + assetBundleStatus);

            // GetValidCareerNameForAssetBundle never returns null, so this is true exactly when
            // the corrected career is non-empty.
            var hasCareer = !string.IsNullOrEmpty(formattedCareerName) ||
                            formattedCareerName != NoCareer;
            // The first call always counts as changed, because no settings exist yet.
            var modelHasChanged = _currentModelSettings == null ||
                                  addressablePrefabName !=
                                  _currentModelSettings.prefabName ||
                                  addressableLabelString !=
                                  _currentModelSettings.addressableLabelName;

            InstantiateModel(modelHasChanged, hasCareer);
        }

        /// <summary>
        /// Uses the most recent career in the history; an empty or null history shows the race and
        /// gender with no career.
        /// </summary>
        public void Show(Character character)
        {
            if (character.CareerHistory != null && character.CareerHistory.Any())
            {
                Show(character.Race.Name, character.Gender.name,
                    character.CareerHistory.Last().careerName);
            }
            else
            {
                Show(character.Race.Name, character.Gender.name);
            }
        }

        public void Show(Character character, Career career)
        {
            // A character without a gender falls back to the race's first gender, so the race
            // needs at least one.
            var characterGender = character.Gender ?? character.Race.Genders.First();
            Show(character.Race.Name, characterGender.name, career?.Name);
        }

        public void Show(Character character, string careerName)
        {
            var characterGender = character.Gender ?? character.Race.Genders.First();
            // Career races always get a non-empty name here, so the else branch is reached only for
            // races without career prefabs, which take no career; it keeps the gender fallback.
            var formattedCareerName =
                GetValidCareerNameForAssetBundle(character.Race.Name, careerName);
            if (formattedCareerName != null && !formattedCareerName.Equals(""))
            {
                Show(character.Race.Name, characterGender.name, formattedCareerName);
            }
            else
            {
                Show(character.Race.Name, characterGender.name);
            }
        }

        /// <summary>
        /// Range with integers excludes its upper bound, so the index runs from 0 to Count - 1,
        /// which needs at least one gender.
        /// </summary>
        public void Show(Race race)
        {
            var gender =
                race.Genders[UnityEngine.Random.Range(0, race.Genders.Count)];
            Show(race.Name, gender.name);
        }

        /// <summary>
        /// Does nothing when the model is unchanged. Otherwise it hides the loading animation,
        /// destroys the current model, records the new names and starts the load.
        /// </summary>
        private void InstantiateModel(bool modelHasChanged, bool hasCareer)
        {
            if (modelHasChanged)
            {
                if (loadingAnimationController)
                {
                    loadingAnimationController.gameObject.SetActive(false);
                }

                if (_currentModelSettings != null &&
                    _currentModelSettings.instantiatedModel != null)
                {
                    Destroy(_currentModelSettings.instantiatedModel);
                }

                // Since the model has changed, either no settings exist or the names differ, so a
                // fresh settings object with no instance is always created here.
                if (_currentModelSettings == null || !_currentModelSettings.Matches(
                        addressableLabelString, addressablePrefabName))
                {
                    _currentModelSettings = new ModelSettings(
                        addressableLabelString,
                        addressablePrefabName, null);
                }

                InstantiateAddressableModel(addressablePrefabName, hasCareer);

                // The prefab name has already been passed by value to the load, and the settings
                // object keeps its own copy, so clearing these shared fields does not disturb
                // either.
                addressablePrefabName = "";
                addressableLabelString = "";
            }
        }

        /// <summary>
        /// Runs when a load completes. It copies the loaded object under this manager, resets that
        /// copy's transform and records it as the current model.
        /// </summary>
        private void SetupInstantiatedModel(GameObject instance)
        {
            var go = Instantiate(instance, transform);
            go.transform.Reset();
            go.SetLayerRecursively(gameObject.layer);
            // The callback reads _currentModelSettings when it runs. If two loads complete for
            // this manager, the instance stored first is destroyed, so only the last copy stays.
            if (_currentModelSettings.instantiatedModel &&
                _currentModelSettings.instantiatedModel != go)
            {
                Destroy(_currentModelSettings.instantiatedModel);
            }

            _currentModelSettings.instantiatedModel = go;
            OnAvatarChanged?.Invoke(this);
        }


        /// <summary>
        /// The coroutine runs on this component, so disabling or destroying the manager stops it
        /// before the callback fires.
        /// </summary>
        private void InstantiateAddressableModel(string prefabName, bool hasCareer)
        {
            StartCoroutine(RemoteAddressableManager.Instance
                .InstantiateAddressableModel(prefabName,
                    SetupInstantiatedModel, hasCareer));
        }

        /// <summary>
        /// Builds the name as race, then career, then gender, each joined by underscores with
        /// spaces removed and the race's casing kept. For example, "Hierate Aslan", "Female",
        /// "Envoy" gives "HierateAslan_Envoy_Female", while "Hiver" gives just "Hiver".
        /// </summary>
        private string GetModelPrefabName(string race, string gender, string career)
        {
            var prefabName = "";
            prefabName += race.Replace(" ", "");
            if (PrefabFilesIncludeCareer(race))
            {
                if (string.IsNullOrEmpty(career))
                {
                    prefabName += "_" + GetDefaultCareerName(race);
                }
                else
                {
                    prefabName += "_" + career.Replace(" ", "");
                }
            }

            if (PrefabFilesIncludeGender(race))
            {
                if (string.IsNullOrEmpty(gender))
                {
                    gender = Male;
                }

                prefabName += "_" + gender;
            }

            return prefabName;
        }

        /// <summary>
        /// Example: "Hierate Aslan" gives "hierate_aslan" and "aslan" gives "Aslan"; any race not
        /// listed, such as "vargr", gives "human".
        /// </summary>
        private string GetRaceLabelName(string race)
        {
            var formattedRace = race.ToLower().Replace(" ", "");
            switch (formattedRace)
            {
                case Human:
                    return Human;
                case "aslan":
                    return Aslan;
                case "hierateaslan":
                    return HierateAslan;
                case Droyne:
                    return Droyne;
                case Hiver:
                    return Hiver;
                case Bwap:
                    return Bwap;
                case Chokari:
                    return Chokari;
                case Saurian:
                    return Saurian;
                case Jonkeereen:
                    return Jonkeereen;
            }

            return Human;
        }

        /// <summary>
        /// Keeps the career only when it appears exactly in the race's list; otherwise it
        /// substitutes a default. Races with no career prefabs always get "". Example: ("Human",
        /// "Space Pirate") becomes "SpacePirate", which is not listed, so the result is "Drifter";
        /// ("Hiver", "Navy") gives "".
        /// </summary>
        private string GetValidCareerNameForAssetBundle(string raceName, string careerName)
        {
            var prefabFileCareerName = "";
            var imperialCareers = new List<string>
            {
                "Agent",
                "Army",
                JonkeereenDefaultCareer,
                ImperialDefaultCareer,
                "Entertainer",
                "Marines",
                "Merchant",
                "Navy",
                "Ninja",
                "Noble",
                "Prison",
                "Psion",
                "Rogue",
                "Scholar",
                "Scouts",
            };
            var hierateCareers = new List<string>
            {
                "Ceremonial",
                "Envoy",
                "Management",
                "Military",
                "MilitaryOfficer",
                HierateDefaultCareer,
                "Outlaw",
                "Scientist",
                "Spacer",
                "SpacerOfficer",
                "Wanderer",
            };
            var jonkeereenCareers = new List<string>
            {
                "Agent",
                "Army",
                JonkeereenDefaultCareer,
                ImperialDefaultCareer,
                "Entertainer",
                "Marines",
                "Merchant",
                "Navy",
                "Noble",
                "Prison",
                "Rogue",
                "Scholar",
                "Scouts",
            };

            var formattedRaceName = raceName.ToLower().Replace(" ", "");
            // Null becomes "", and spaces are removed so "Military Officer" can match
            // "MilitaryOfficer".
            careerName = string.IsNullOrEmpty(careerName)
                ? ""
                : careerName.Replace(" ", "");
            switch (formattedRaceName)
            {
                case Human:
                    // Equals is case-sensitive here, so "navy" does not match "Navy" and falls
                    // back to the default.
                    if (imperialCareers.Any(career => career.Equals(careerName)))
                    {
                        prefabFileCareerName = careerName;
                    }
                    else
                    {
                        prefabFileCareerName = ImperialDefaultCareer;
                    }

                    break;
                case "hierateaslan":
                    if (hierateCareers.Any(career => career.Equals(careerName)))
                    {
                        prefabFileCareerName = careerName;
                    }
                    else
                    {
                        // The Hierate fallback is Wanderer, not the Outcast default used by
                        // GetDefaultCareerName.
                        prefabFileCareerName = "Wanderer";
                    }

                    break;
                case Jonkeereen:
                    if (jonkeereenCareers.Any(career => career.Equals(careerName)))
                    {
                        prefabFileCareerName = careerName;
                    }
                    else
                    {
                        // Jonkeereen falls back to the Imperial default, Drifter, not to Citizen.
                        prefabFileCareerName = ImperialDefaultCareer;
                    }

                    break;
                default:
                    prefabFileCareerName = "";
                    break;
            }

            return prefabFileCareerName;
        }
    }
}

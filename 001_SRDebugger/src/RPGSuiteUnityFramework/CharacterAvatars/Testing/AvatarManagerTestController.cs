/*
 * Test scene that waits for the shared addressable content to finish loading. It then spawns
 * AvatarManager instances with fixed race, gender and career combinations under a grid layout, and
 * can return to the configured scene.
 */
using System.Collections;
using DASUnityFramework.Scripts.ExtensionMethods;
using RPGSuiteCharacterAvatars.Testing;
using RPGSuiteUnityFramework.Scripts.RPGSuiteCore;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RPGSuiteUnityFramework.CharacterAvatars.Testing
{


    public class AvatarManagerTestController : MonoBehaviour
    {

        public ModelGridLayout avatarManagerLayout;
        public AvatarManager avatarManagerPrefab;
        
        IEnumerator Start()
        {
            // Opened on its own, without a login: the content every user has is loaded first.
            var addressables = RemoteAddressableManager.Instance;
            addressables.Initialize(AvatarManager.Human);
            // Models are created only after processing completes, so every Show call below starts
            // after initialization.
            yield return new WaitUntil(() => addressables.isProcessingComplete);
            CreateModel("Chokari", "Male");
            CreateModel("Human", "Male", "Rogue");
            CreateModel("Hiver");
            CreateModel("Bwap");
            CreateModel("Bwap", "Female");
            CreateModel("Droyne");
            CreateModel("hierate_aslan", "Female", "Envoy");
        }

        /// <summary>
        /// Show runs before parenting, so the instance is already renamed and loading when it joins
        /// the layout.
        /// </summary>
        void CreateModel(string race, string gender = "", string career = "")
        {
            var manager = Instantiate(avatarManagerPrefab);
            manager.Show(race, gender, career);
            manager.transform.parent = avatarManagerLayout.transform;
            manager.transform.Reset();
        }

        public void ReturnToMenu()
        {
            // Loads whichever scene RPGSuiteCore.Config.sceneAfterLoad names.
            SceneManager.LoadScene(RPGSuiteCore.Config.sceneAfterLoad);
        }
    }
}

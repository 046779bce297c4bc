/*
 * Contract for a handler that receives a Character through OnCharacterFinished.
 */
using com.torbelio.Traveller.DataModel;

namespace RPGSuiteUnityFramework.PackageBasedCharacterCreation {
    public interface ICharacterFinishedActionProvider {
        void OnCharacterFinished(Character character);
    }
}

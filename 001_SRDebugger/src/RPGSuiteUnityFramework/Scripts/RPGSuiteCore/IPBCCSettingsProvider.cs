/*
 * Settings contract supplying a float roll duration and a start-psionics flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RPGSuiteUnityFramework.Scripts.RPGSuiteCore { 
    public interface IPBCCSettingsProvider {
        float GetRollDuration();
        bool GetStartPsionics();
    }
}

/*
 * Draws the character's eye status icon from the FATIGUE and UNCONSCIOUS entries in the
 * character's health-state set. UpdateView reads the states fresh from DataModel.Character on
 * every call, so callers change the states first and then refresh. Each of the four branches turns
 * on exactly one of the three eye images, hides the other two, and recolours the background and
 * stroke to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;

public class CharacterStatesEyeVC : UpdatableVC
{
    [SerializeField] private Image _background;
    [SerializeField] private Image _stroke;
    [SerializeField] private Image _eyeOpen;
    [SerializeField] private Image _eyeFatigue;
    [SerializeField] private Image _eyeUnconscious;

    /// <summary>
    /// Public entry point that the state toggles in CharacterStatesVC call after changing a state;
    /// it only forwards to UpdateView.
    /// </summary>
    public void UpdateColors()
    {
        UpdateView();
    }

    public override void UpdateView()
    {
        base.UpdateView();

        HashSet<ManualHealthState> states = DataModel.Character.States();
        bool isFatigue = states.Contains(ManualHealthState.FATIGUE);
        bool isUnconscious = states.Contains(ManualHealthState.UNCONSCIOUS);

        // The combined case must be tested first: with both states set, either single-state branch
        // below would otherwise match and show the wrong eye. Both bools are already computed, so
        // the non-short-circuit & gives the same result as &&.
        if (isFatigue & isUnconscious)
        {
            _background.color = UIColorValues.Color(UIColor.RED);
            _stroke.color = UIColorValues.Color(UIColor.YELLOW);

            _eyeUnconscious.gameObject.SetActive(true);
            _eyeUnconscious.color = UIColorValues.Color(UIColor.YELLOW);

            _eyeOpen.gameObject.SetActive(false);
            _eyeFatigue.gameObject.SetActive(false);
        }
        else if (isUnconscious)
        {
            _background.color = UIColorValues.Color(UIColor.NAVY);
            _stroke.color = UIColorValues.Color(UIColor.RED);

            _eyeUnconscious.gameObject.SetActive(true);
            _eyeUnconscious.color = UIColorValues.Color(UIColor.RED);

            _eyeOpen.gameObject.SetActive(false);
            _eyeFatigue.gameObject.SetActive(false);
        }
        else if (isFatigue)
        {
            _background.color = UIColorValues.Color(UIColor.NAVY);
            _stroke.color = UIColorValues.Color(UIColor.YELLOW);

            _eyeFatigue.gameObject.SetActive(true);
            _eyeFatigue.color = UIColorValues.Color(UIColor.YELLOW);

            _eyeOpen.gameObject.SetActive(false);
            _eyeUnconscious.gameObject.SetActive(false);
        }
        else
        {
            // With neither state set, the stroke takes the background's navy, so only the
            // light-blue open eye stands out.
            _background.color = UIColorValues.Color(UIColor.NAVY);
            _stroke.color = UIColorValues.Color(UIColor.NAVY);

            _eyeOpen.gameObject.SetActive(true);
            _eyeOpen.color = UIColorValues.Color(UIColor.BLUE_LIGHT);

            _eyeFatigue.gameObject.SetActive(false);
            _eyeUnconscious.gameObject.SetActive(false);
        }
    }
}

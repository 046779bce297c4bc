using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;

/// <summary>
/// The panel's toggles are joined into this group in Awake, so only one difficulty is on at a time.
/// </summary>
[RequireComponent(typeof(ToggleGroup))]
public class RollResultPanel : MonoBehaviour {

	[SerializeField] private Text _difficultyTitle = null;
	[SerializeField] private Toggle _defaultDifficulty = null;
	[SerializeField] private ColoredValueTextVC _effectValue = null;

	/// <summary>
	/// Difficulty as required to succeed.
	/// </summary>
	public int RollRequirement { get; private set; }
	/// <summary>
	/// Roll result with modifiers relative to difficulty.
	/// </summary>
	public int RollEffect { get; private set; }

	private int? rollResult;
	private Toggle difficulty;
	private Toggle[] toggles;


	public void SetRollValue(int? resultWithModifiers) {
		rollResult = resultWithModifiers;

		// Null or a result of zero or below shows an effect of 0 rather than a negative distance
		// to the difficulty.
		if (resultWithModifiers != null && resultWithModifiers > 0) {
			_effectValue.RawValue = (int)resultWithModifiers - RollRequirement;
		}
		else {
			_effectValue.RawValue = 0;
		}
	}

	public void Reset() {
		var difficultyGroup = GetComponent<ToggleGroup>();
		// Clearing all first lets the default toggle fire its change event even if it was already
		// on.
		difficultyGroup.SetAllTogglesOff(true);
		_defaultDifficulty.isOn = true;
		SetRollValue(null);
	}

	private void Awake() {
		var group = GetComponent<ToggleGroup>();
		group.allowSwitchOff = false;

		toggles = GetComponentsInChildren<Toggle>();
		foreach (var toggle in toggles) {
			toggle.group = group;
			// The toggle is captured per iteration, so each listener reports its own toggle.
			toggle.onValueChanged.AddListener(isOn => DifficultySwitched(toggle));
		}
		Reset();
	}

	/// <summary>
	/// Responder to <see cref="Toggle.onValueChanged"/> (<code>bool IsOn</code>) to which we subscribed.
	/// <para/>
	/// Although <see cref="ToggleGroup"/> will have one <see cref="Toggle"/> always on in default configuration, triggering the event as false-to-true, we provoke that event ourselves when needed by some fail-over logic.
	/// Hence we must not guess the toggle to be on or off, but take it as parametrized.
	/// </summary>
	private void DifficultySwitched(Toggle difficultyToggle) {
		// Switching also fires for the toggle turning off; only the one turning on sets the
		// difficulty.
		if (!difficultyToggle.isOn)
			return;

		this.difficulty = difficultyToggle;

		var difficulty = difficultyToggle.GetComponent<SkillRollingDifficultyButtonVC>();

		RollRequirement = difficulty.Value;
		_difficultyTitle.text = difficulty.Title;
		// Recomputes the effect from the stored result against the new requirement.
		SetRollValue(rollResult);
	}

	public void SetDisabled(bool isToBeDisabled) {
		foreach (Toggle tog in toggles) {
			tog.interactable = !isToBeDisabled;
		}

		Color tColor = _difficultyTitle.color;

		if (isToBeDisabled) {
			_effectValue.RawValue = 0;
			_difficultyTitle.text = "IMPOSSIBLE";
			tColor.a = 0.6f;
			_difficultyTitle.color = tColor;
		}
		else {
			tColor.a = 1;
			_difficultyTitle.color = tColor;

			// difficulty is dereferenced before the null fallback below, so at least one toggle
			// must have been switched on first, which Awake's Reset provides.
			if (!difficulty.group.AnyTogglesOn()) {
				(difficulty ?? _defaultDifficulty).isOn = true;
			}

			// Called directly because setting isOn to an unchanged value fires no event.
			DifficultySwitched(difficulty ?? _defaultDifficulty);
		}
	}
}

/*
 * Runs a dice-roll panel with three die views, a +/- arbitrary modifier, an optional boon/bane
 * toggle pair and a roll button. A roll is either a boon/bane roll or a plain d6 roll over the
 * active dice, using the arbitrary modifier plus the rules modifier. The dice are redrawn from the
 * individual rolls, and the total goes through SetResult, which shows it and raises onRollDone. A
 * positive shown total also marks the panel as rolled, so later modifier changes shift that total
 * instead of rolling again.
 */
using System.Collections.Generic;
using System.Linq;
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class RollPanel : UpdatableVC {
	[SerializeField] private ColoredValueTextVC _arbitraryModifier = null;
	[SerializeField] private Toggle _boonToggle = null;
	[SerializeField] private Toggle _baneToggle = null;
	[SerializeField] private Button _modifierPlus = null;
	[SerializeField] private Button _modifierMinus = null;
	[SerializeField] private List<DieHexVC> _dice = null;
	[SerializeField] private ColoredValueTextVC _rollResult = null;
	[SerializeField] private MultilabelButton _rollBtn = null;

	/// <summary>
	/// Set by SetModifiers and kept so a later change can be applied to a shown result as a
	/// difference.
	/// </summary>
	private int rulesModifier;


	public delegate void OnDiceRollResultChanged(int modifiedDiceResult);
	public event OnDiceRollResultChanged onRollDone;


	/// <summary>
	/// Determines if a roll has been made since the last <see cref="Reset"/>, practically shared with the result text.
	/// </summary>
	public bool IsRolled { get { return _rollResult.RawValue > 0; } }


	public void Reset() {
		_arbitraryModifier.RawValue = 0;
		rulesModifier = 0;

		if (IsBoonBaneUI) {
			_boonToggle.isOn = false;
			// Bane starts on whenever the character's states include INJURED.
			_baneToggle.isOn = DataModel.Character.States().Contains(com.torbelio.Traveller.DataModel.ManualHealthState.INJURED);
		}
		ResetDice();
	}

	public void SetModifiers(int atValue) {
		if (IsRolled) {
			int currentResult = _rollResult.RawValue;
			// Example: shown result 9 with old rules modifier 1 and new value 3 gives diff 2, so
			// the result becomes 11.
			int diffRules = atValue - rulesModifier;

			SetResult(currentResult + diffRules);
		}
		rulesModifier = atValue;
	}

	public void SetDisabled(bool isToBeDisabled) {
		_rollBtn.interactable = !isToBeDisabled;
		_modifierMinus.interactable = !isToBeDisabled;
		_modifierPlus.interactable = !isToBeDisabled;

		if (isToBeDisabled) {
			_dice[0].Setup(false);
			_dice[1].Setup(false);
			_dice[2].Setup(false);
		}
		else {
			// Re-enabling redraws the dice blank but keeps the current result value.
			ResetDice(_rollResult.RawValue);
		}
		if (IsBoonBaneUI) {
			_boonToggle.interactable = !isToBeDisabled;
			_baneToggle.interactable = !isToBeDisabled;
		}
	}

	private bool IsBoonBaneUI { get { return _boonToggle != null && _baneToggle != null; } }
	private bool IsBoonOrBane { get { return IsBoonBaneUI && (_boonToggle.isOn || _baneToggle.isOn); } }

	protected override void Awake() {
		base.Awake();

		if (IsBoonBaneUI) {
			// Switching boon or bane clears any shown roll, because it changes how many dice are
			// used.
			_boonToggle.onValueChanged.AddListener((bool noMatter) => { ResetDice(); });
			_baneToggle.onValueChanged.AddListener((bool noMatter) => { ResetDice(); });
		}

		_modifierPlus.onClick.AddListener(() => {
			_arbitraryModifier.RawValue += 1;

			if (IsRolled) {
				// Once a result is shown, each click shifts it by one as well as changing the
				// modifier, without a new roll.
				SetResult(_rollResult.RawValue + 1);
			}
		});
		_modifierMinus.onClick.AddListener(() => {
			_arbitraryModifier.RawValue -= 1;

			if (IsRolled) {
				SetResult(_rollResult.RawValue - 1);
			}

		});
		_rollBtn.AddListener(() => { RollDice(); });

		Reset();
	}

	private void ResetDice(int atValue = 0) {
		_dice[0].Setup(true);
		_dice[1].Setup(true);
		// The third die is only set active when boon or bane is on.
		_dice[2].Setup(IsBoonOrBane);

		SetResult(atValue);
	}

	/// <summary>
	/// Service the Roll Button.
	/// 
	/// Integrate arbitrary, plus von <see cref="rulesModifier"/> into end result.
	/// </summary>
	private void RollDice() {
		DiceRollBasic roll = null;
		int modifier = _arbitraryModifier.RawValue + rulesModifier;

		Log.Debug("modifiers: rules= >>{0}<<, arbitrary= {1}", rulesModifier, _arbitraryModifier.RawValue);

		// In plain mode, the number of dice flagged Active sets how many d6 are rolled.
		int activeDice = _dice.Count(die => die.Active);

		if (IsBoonOrBane) {
			if (_boonToggle.isOn) {
				roll = new DiceRollBoonBane(true, modifier);
			}
			else if (_baneToggle.isOn) {
				roll = new DiceRollBoonBane(false, modifier);
			}
		}
		else {
			roll = new DiceRollDSix(activeDice, modifier);
		}

		for (int iDie = 0; iDie < _dice.Count; iDie++) {
			if (iDie < roll.Rolls.Count) {
				// In boon/bane mode, dice past the first two still show their rolled value but are
				// marked inactive.
				bool isDieActive = IsBoonOrBane ? iDie < 2 : true;

				_dice[iDie].Setup(isDieActive, roll.Rolls[iDie]);
			}
			else {
				// Dice with no matching roll entry are cleared.
				_dice[iDie].Setup(false);
			}
		}
		SetResult(roll.Result);
	}

	private void SetResult(int withValue) {
		_rollResult.RawValue = withValue;
		// This event fires for resets to 0 and for modifier shifts, not only for real rolls.
		if (onRollDone != null) {
			onRollDone(withValue);
		}
		else {
			Log.Error("No delegate for roll result");
		}
	}
}

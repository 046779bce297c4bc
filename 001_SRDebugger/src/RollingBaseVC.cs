/*
 * Dice-rolling panel that rolls its dice, shows the roll result plus a modifier, lets boon or bane
 * add a third die, and accepts an attribute dropped onto a target box. RollDice stores the roll in
 * _lastRoll and UpdateView redraws from it, so later modifier changes update the shown total
 * without rerolling.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RollingBaseVC : UpdatableVC {
	#region Fields
	[SerializeField] protected AttributeVC _attribute;
	[SerializeField] RectTransform _attributeDropBox;
	[SerializeField] protected com.torbelio.DCS.UI.ColoredValueTextVC _arbitraryModifier;
	[SerializeField] protected Toggle _boonToggle, _baneToggle;
	[SerializeField] protected List<DieHexVC> _dice;
	[SerializeField] protected com.torbelio.DCS.UI.ColoredValueTextVC _rollResult;


	protected AttributeListVC _attributeList;
	protected DiceRollBasic _lastRoll;
	#endregion

	#region Hub
	protected override void OnEnable () {
		base.OnEnable ();
		_arbitraryModifier.RawValue = 0;

		// Boon always starts off; bane starts on only when the character carries the BANE health
		// state.
		if(_boonToggle != null && _baneToggle != null) {
			_boonToggle.isOn = false;

			if(DataModel.Character.States().Contains(com.torbelio.Traveller.DataModel.ManualHealthState.BANE)) {
				_baneToggle.isOn = true;
			} else {
				_baneToggle.isOn = false;
			}
		}

		// Drop messages are listened to only when both the attribute view and its drop box exist;
		// OnDisable unsubscribes under the same test.
		if(_attribute != null && _attributeDropBox != null) {
			Hub.H.Subscribe<MsgDraggableAttributeWasDropped>(OnDraggableAttributeWasDropped);
		}
	}		

	protected override void OnDisable () {
		if(_attributeList != null) {
			_attributeList.EnableDraggableAttributes(false);
		}

		if(_attribute != null && _attributeDropBox != null) {
			Hub.H.Unsubscribe<MsgDraggableAttributeWasDropped>(OnDraggableAttributeWasDropped);
		}

		base.OnDisable ();
	}
	#endregion

	public override void UpdateView () {
		base.UpdateView();

		if(_lastRoll != null) {
			if(_rollResult != null)_rollResult.RawValue = _lastRoll.Result + RollModifier();
		} else {
			if(_rollResult != null) _rollResult.RawValue = 0;
			ResetDice();
		}
	}			

	/// <summary>
	/// Expects at least three dice; the third is set up as active only while boon or bane is on.
	/// </summary>
	protected virtual void ResetDice() {
		_dice[0].Setup();
		_dice[1].Setup();

		bool thirdDie = _boonToggle != null && _baneToggle != null && (_boonToggle.isOn || _baneToggle.isOn);
		_dice[2].Setup(thirdDie);
	}

	protected virtual int RollModifier() {
		return _arbitraryModifier.RawValue;
	}	

	protected virtual void RollDice() {
		var activeDiceCount = _dice.Count(die => die.Active);
		_lastRoll = CreateRoll(activeDiceCount);

		for (int i = 0; i < _dice.Count; i++) {
			if(i < _lastRoll.Rolls.Count) {
				bool dieIsActive = true;
				if(_boonToggle != null && _baneToggle != null) {
					if(_boonToggle.isOn || _baneToggle.isOn) {
						// Under boon or bane only the first two dice are marked active; the third
						// still receives its rolled value.
						dieIsActive = i < 2;
					}
				}

				_dice[i].Setup(dieIsActive, _lastRoll.Rolls[i]);
			} else {
				_dice[i].Setup(false);
			}
		}

		UpdateView();
	}

	protected virtual DiceRollBasic CreateRoll(int activeDiceCount) {
		if(_boonToggle != null && _baneToggle != null) {
			// Boon is checked first, so it wins if both toggles are on; with neither on,
			// DiceRollDSix receives the active die count.
			if(_boonToggle.isOn) {
				return new DiceRollBoonBane(true);
			} else if(_baneToggle.isOn) {
				return new DiceRollBoonBane(false);
			}
		}

		return new DiceRollDSix(activeDiceCount);
	}

	public virtual void OnArbitraryModifierBtns(bool increase) {
		if(increase) {
			_arbitraryModifier.RawValue ++;
		} else {
			_arbitraryModifier.RawValue --;
		}
		UpdateView();
	}

	public void OnBoonBaneBtns(bool boon) {
		ResetDice();
	}

	public void OnRollBtn() {
		RollDice();
	}		

	private void OnDraggableAttributeWasDropped (MsgDraggableAttributeWasDropped msg) {
		// The dropped object's world position is converted into the box's local space so it can be
		// tested against the box's rect.
		Vector3 position = _attributeDropBox.InverseTransformPoint(msg.DraggableAttribute.transform.position);

		if(_attributeDropBox.rect.Contains(position)) {
			_attribute.Setup(msg.DraggableAttribute.Type);
			UpdateView();
		}
	}

	protected void OnPointerDown(bool down) {
	}
}

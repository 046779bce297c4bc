/*
 * Plain dice roll panel on top of RollingBaseVC: it tags each die with its position, keeps the
 * selected dice as a run starting from the first, and shows the last roll's result plus an
 * arbitrary modifier and the chosen attribute's modifier. Setup hooks the attribute list's
 * pointer-down callback and makes its attributes draggable.
 */
using System;
using com.torbelio.DCS.UI;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel;

public class SimpleRollPanelVC : RollingBaseVC
{
     protected override void Awake()
     {
          base.Awake();
          // Each die's Index is its list position, which OnDieWasPressed compares against.
          for (int i = 0; i < _dice.Count; i++) {
               _dice[i].Index = i;
               _dice[i].OnPressedCallback = OnDieWasPressed;
          }
     }
     protected override void OnEnable()
     {
          base.OnEnable();
     }

     public void Setup(AttributeListVC attributeList) {
          _attributeList = attributeList;
          _attributeList.SetOnPointerDownCallback(OnPointerDown);
          _attributeList.EnableDraggableAttributes(true);
     }
     protected override void ResetDice() {
          // With boon or bane on, exactly the first three dice are on; otherwise die 0 is forced
          // on and the others keep their state.
          bool boonBaneEnvolved = _boonToggle != null && _baneToggle != null && (_boonToggle.isOn || _baneToggle.isOn);
          for (int i = 0; i < _dice.Count; i++) {
               if (boonBaneEnvolved) {
                    _dice[i].Setup(i < 3);
               } else if(i == 0){
                    _dice[0].Setup(true);
               } else {
                    _dice[i].Setup(_dice[i].IsOn);
               }
          }
     }

     /// <summary>
     /// The arbitrary modifier, plus the chosen attribute's modifier unless none (Non) is chosen.
     /// </summary>
     protected override int RollModifier() {
          int modifier = _arbitraryModifier.RawValue;
          if(_attribute.Type != Attr.Non) {
               modifier += DataModel.Character.FindAttribute(_attribute.Type).Modifier;
          }
          return modifier;
     }

     public virtual void OnArbitraryModifierBtns(bool increase) {
          if (increase) {
               _arbitraryModifier.RawValue++;
          }else{
               _arbitraryModifier.RawValue--;
          }
          UpdateView();
     }

     public override void UpdateView() {
          // Without a last roll the result reads 0.
          if (_lastRoll != null) {
               if (_rollResult != null) {
                    _rollResult.RawValue = _lastRoll.Result + RollModifier();
               }
          } else if(_rollResult != null){
               _rollResult.RawValue = 0;
          }
     }

     private void OnDieWasPressed(DieHexVC pressedDie) {
          // Pressing die index 2 leaves the toggles alone; any other die turns boon off, or bane
          // if boon is already off.
          if (pressedDie.Index == 2 || _boonToggle == null || _baneToggle == null) {
          } else if (_boonToggle.isOn) {
               _boonToggle.isOn = false;
          } else  if (_baneToggle.isOn) {
               _baneToggle.isOn = false;
          }

          // Dice up to and including the pressed one turn on, the rest off: pressing index 3 of
          // five leaves dice 0 to 3 on and 4 off.
          bool curSateOfDiePendingToBeSet = true;
          for (int i = 0; i < _dice.Count; i++) {
               if (i == pressedDie.Index) {
                    pressedDie.Setup(true);
                    curSateOfDiePendingToBeSet = false;
               } else {
                    _dice[i].Setup(curSateOfDiePendingToBeSet);
               }
          }
     }
}

/*
 * Counter widget: plus and minus buttons step an integer held in a colored value field by one, and
 * after each step the single registered listener, if any, gets the new value. The buttons are
 * wired once, on the first OnEnable or EnableModification call, and that first call also zeroes
 * the value.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using com.torbelio.DCS.UI;

public class AdjustableValueVC : MonoBehaviour
{
     [SerializeField] private Button plusBtn;
     [SerializeField] private Button minusBtn;
     [SerializeField] private ColoredValueTextVC valueField;

     private UnityAction<int> onValueChanged;
     private bool isInitialized;

     public int Value {
          get{
               return valueField.RawValue;
          }
     }

     /// <summary>
     /// Replaces any earlier listener; only one is kept.
     /// </summary>
     public void SetListner(UnityAction<int> onValueAdjusted) {
          onValueChanged = onValueAdjusted;
     }

     public void Reset() {
          valueField.RawValue = 0;
     }

     public void EnableModification(bool isToBeEnabled) {
          EnsureInitialization();
          plusBtn.interactable = isToBeEnabled;
          minusBtn.interactable = isToBeEnabled;
     }

     private void OnEnable()
     {
          EnsureInitialization();
     }

     private void EnsureInitialization() {
          if (isInitialized) {
               return;
          }
          // Set before wiring so repeated calls never add duplicate click handlers.
          isInitialized = true;
          valueField.RawValue = 0;
          plusBtn.onClick.AddListener(() => {
               valueField.RawValue ++;
               if(onValueChanged != null) onValueChanged(Value);
          });
          minusBtn.onClick.AddListener(() => {
               valueField.RawValue --;
               if(onValueChanged != null) onValueChanged(Value);
          });
     }

}

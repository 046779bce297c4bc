/*
 * Wraps a Button so its interactable state also switches between two labels: the normal label
 * shows while interactable, the disabled label otherwise. The Button is looked up, or added if
 * absent, on first use, and OnEnable reapplies its current state so the labels match it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultilabelButton : MonoBehaviour
{
     [SerializeField]
     private Text disabledLabel;
     [SerializeField]
     private Text normalLabel;

     #region UI

     private Button _btn;

     private Button Button
     {
          get{
               if(_btn == null){
                    _btn = GetComponent<Button>();
                    if(_btn == null){
                         _btn = gameObject.AddComponent<Button>();
                    }
               }
               return _btn;
          }
     }

     private void OnEnable()
     {
          interactable = Button.interactable;
     }

     public void AddListener(UnityAction listener){
          Button.onClick.AddListener(listener);
     }

     public bool interactable{
          get { return Button.interactable; }
          set {
               Button.interactable = value;
               disabledLabel.gameObject.SetActive(!value);
               normalLabel.gameObject.SetActive(value);}
          }

     #endregion
}

/*
 * Roll window that needs the attribute list visible: Setup shows the list if it was hidden,
 * remembering that, and wires it into the panel, and CloseWindow hides it again only when this
 * window had revealed it.
 */
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class SimpleRollModalWindow : DraggableAttributeModalWindow {
     [SerializeField] private SimpleRollPanelVC _panel;

     private AttributeListVC _attributeList;
     private bool _attributeListWasHidden;


     public void Setup(AttributeListVC attributeList) {
          _attributeList = attributeList;
          if (!_attributeList.gameObject.activeSelf) {
               _attributeListWasHidden = true;
               _attributeList.gameObject.SetActive(true);
          }
          SetupAttributeList(_attributeList);
          _panel.Setup(_attributeList);
     }
     public override void CloseWindow() {
          if(_attributeListWasHidden) {
               _attributeList.gameObject.SetActive(false);
          }
          base.CloseWindow();
     }

}

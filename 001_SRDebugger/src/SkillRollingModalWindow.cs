/*
 * Modal window that first lists skills and, once one is picked, hides the list and shows the
 * rolling panel for that skill. SetupSelection runs first: it stores the action modifier and close
 * callback, creates the listing prefab under the window and hands it CloseWindow and SetupRoll.
 */
using System;
using UnityEngine;

public class SkillRollingModalWindow : DraggableAttributeModalWindow {
  [SerializeField]
  private SkillRollingPanelVC _rolling = null;

  private SkillsListingVC _listing;
  /// <summary>
  /// Stays null until SetupSelection runs and is passed unchanged to the rolling panel.
  /// </summary>
  private int? _actionModifier;
  private Action _onClose;

  public void SetupRoll(SkillDM selectedSkill) {
    if (_listing != null) {
      _listing.gameObject.SetActive(false);
    }
    _rolling.gameObject.SetActive(true);

    // The attribute list is requested through the locator each time a roll is set up.
    AttributeListVC attributeList = Locator.L.Request<ReqAttributeList, AttributeListVC>(new ReqAttributeList());
    SetupAttributeList(attributeList);

    _rolling.Setup(selectedSkill, attributeList, _actionModifier);
  }

  public void SetupSelection(Action onClose, int actionModifier) {
    _rolling.gameObject.SetActive(false);

    _actionModifier = actionModifier;
    _onClose = onClose;
    GameObject clone = (GameObject)Instantiate(Resources.Load("prefabs/panels/Skills Listing"));
    clone.transform.SetParent(transform, false);
    clone.transform.localPosition = new Vector3(0, -136);
    _listing = clone.GetComponent<SkillsListingVC>();
    _listing.SetupForModal(CloseWindow, SetupRoll);
  }

  public void AdjustActionMod() {    
    _onClose();
  }
}

/*
 * Adds no members to ModalWindowInstant. BasicInfoPanelVC holds it in order to close it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicInfoModalWindow : ModalWindowInstant
{
  
}

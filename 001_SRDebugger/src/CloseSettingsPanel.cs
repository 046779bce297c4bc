/*
 * A button handler that hides the panel it is attached to.
 */
using UnityEngine;

public class CloseSettingsPanel : MonoBehaviour
{

	public void CloseSettingsPanelOnClick()
    {
		gameObject.SetActive(false);
    }
}

/*
 * Switches the first-aid button between an interactable look (white fill, red icon) and a disabled
 * look (clear fill, navy icon); CharacterStatesVC drives it from the OPERATION_REQUIRED state.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;

public class CharacterStatesFirstAidVC : MonoBehaviour
{
    [SerializeField] private Button _button;

    [SerializeField] private Image _background;
    [SerializeField] private Image _stroke;
    [SerializeField] private Image _icon;

    /// <summary>
    /// The stroke stays navy in both modes; only interactivity, fill and icon colour change.
    /// </summary>
    public void SetDisabled(bool disabled)
    {
        if (disabled)
        {
            _button.interactable = false;

            _background.color = UIColorValues.Color(UIColor.CLEAR);
            _stroke.color = UIColorValues.Color(UIColor.NAVY);
            _icon.color = UIColorValues.Color(UIColor.NAVY);
        }
        else
        {
            _button.interactable = true;

            _background.color = UIColorValues.Color(UIColor.WHITE);
            _stroke.color = UIColorValues.Color(UIColor.NAVY);
            _icon.color = UIColorValues.Color(UIColor.RED);
        }
    }
}

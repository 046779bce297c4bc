/*
 * A modal hint window that shows a text next to one of three colored icons, chosen by Setup.
 */
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class HintModalWindow : ModalWindowInstant
{
    [SerializeField]
    private Image greenIcon;

    [SerializeField]
    private Image yellowIcon;

    [SerializeField]
    private Image redIcon;

    [SerializeField]
    private Text hintText;

    public void Setup(HintIcon iconType, string text)
    {
        ShowIcon(iconType);
        hintText.text = text;
    }

    private void ShowIcon(HintIcon iconType)
    {
        // All icons are hidden first, so at most one stays visible even when the window is reused;
        // a value other than the three shows none.
        greenIcon.gameObject.SetActive(false);
        yellowIcon.gameObject.SetActive(false);
        redIcon.gameObject.SetActive(false);

        if (iconType == HintIcon.Green)
        {
            greenIcon.gameObject.SetActive(true);
        }
        else if ( iconType == HintIcon.Yellow)
        {
            yellowIcon.gameObject.SetActive(true);
        }
        else if (iconType == HintIcon.Red)
        {
            redIcon.gameObject.SetActive(true);
        }
    }
}

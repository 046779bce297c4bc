using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a title and a longer description text, such as an item's stats or a contact's notes.
/// </summary>
public class DescriptionModalWindow : ModalWindowInstant
{
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text descriptionText;

    public void Setup(string title, string description)
    {
        titleText.text = title;
        descriptionText.text = description;
    }
}

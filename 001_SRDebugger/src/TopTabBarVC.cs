/*
 * A tab bar with Character, Log, Notes and World tabs that shows or hides parts of the sheet per
 * tab. Selecting Log while it is already active opens the date editor. Selecting World opens the
 * world picker instead of switching tabs; picking a world sets the homeworld and turns off every
 * button except the one for the still-active tab. Any other choice switches tabs normally and
 * refreshes the buttons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TopTabBarVC : TabBarVC
{
    [SerializeField] private GameObject _attributeList;
    [SerializeField] private GameObject _attributeButton;
    [SerializeField] private GameObject _logBtnHolder;
    [SerializeField] private GameObject _notesButton;
    [SerializeField] private AvatarVC _avatar;

    public override List<Tabs> tabs()
    {
        return new List<Tabs>() { Tabs.CHARACTER,Tabs.LOG,Tabs.NOTES, Tabs.WORLD };
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }
    protected override void ShowTab(Tabs nextOne)
    {
        base.ShowTab(nextOne);
        // The attribute list and its button show only on Character, the avatar on Character and
        // Log, and the notes button on Log and Notes.
        _attributeList.gameObject.SetActive(nextOne==Tabs.CHARACTER);
        _attributeButton.gameObject.SetActive(nextOne == Tabs.CHARACTER);
        _avatar.gameObject.SetActive(nextOne== Tabs.CHARACTER || nextOne== Tabs.LOG);
        _notesButton.SetActive(nextOne == Tabs.LOG || nextOne == Tabs.NOTES);
        if (nextOne == Tabs.LOG || nextOne == Tabs.NOTES)
            _logBtnHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(581, 0);
        else
            _logBtnHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(496, 0);

    }

    public void SwitchToCharacter()
    {
        // Turns the first button on, matching Character as the first entry of tabs().
        _buttons[0].IsOn = true;
        SwitchToTab(Tabs.CHARACTER);
    }

    public override void SwitchToTab(Tabs next)
    {
        if (next == ActiveTab && next==Tabs.LOG)
        {
            // The FindObjectOfType checks keep a second date or world modal from opening while one
            // already exists.
            if (FindObjectOfType<GameDateModalWindow>()==null)
                NavManager.ShowModalWindow(ModalID.EDIT_DATE, null, ModalWindowMode.NEXT);
        }
        else if (next ==Tabs.WORLD)
        {
            if (FindObjectOfType<WorldSelectionModalWindow>()==null)
            {
                System.Action<ModalWindow>callback = delegate(ModalWindow window) {
                    ((WorldSelectionModalWindow)window).Setup(delegate (
                        com.torbelio.Traveller.DataModel.TravellerLocation selected) {
                            DataModel.Character.OverwriteHomeworld(selected);
                        SetButton(ActiveTab);
                    } , true);
                    
                };
                NavManager.ShowModalWindow(ModalID.SELECT_WORLD, callback, ModalWindowMode.NEXT);
                // Turns off every button but World without firing callbacks; ActiveTab is not
                // changed, so the picker's callback can return the buttons to it.
                SetButton(Tabs.WORLD);
            }
        }
        else
        {
            base.SwitchToTab(next);
            RefreshButtons();
        } 
    }

    /// <summary>
    /// Only turns buttons off; the button for oneToBeOn is left as it is.
    /// </summary>
    private void SetButton(Tabs oneToBeOn)
    {
        Debug.Log(">>> settingButton: " + oneToBeOn);
        foreach (TabButtonVC b in _buttons)
            if (b.tab!=oneToBeOn)
                b.SetValueWithoutCallback(false);
    }
}

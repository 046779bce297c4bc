/*
 * Drives the character health-state panel. It counts injured End, Str and Dex attributes and uses
 * that count to choose the rest, medical or surgery step. It also keeps the fatigue and
 * unconscious toggles, the eye icon and the first-aid button in step with the character's state
 * set. Touch handlers change states in DataModel.Character and then call UpdateView, which
 * re-reads everything. UpdateView also removes RESTING or ENTER_MEDICAL whenever the injury count
 * no longer allows them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;

public class CharacterStatesVC : UpdatableVC
{
    [SerializeField] private CharacterTabBarVC _characterTabBar;
    [SerializeField] private Toggle _fatigueToggle;
    [SerializeField] private Toggle _unconsciousToggle;
    [SerializeField] private CharacterStatesEyeVC _eye;
    [SerializeField] private CharacterStatesFirstAidVC _firstAidBtn;

    [SerializeField] private Image _blueIcon;
    [SerializeField] private Image _greenIcon;
    [SerializeField] private Image _yellowIcon;
    [SerializeField] private Image _redCover;

    [SerializeField] private Text _switchText;
    [SerializeField] private Text _stateText;

    [SerializeField] private ColoredValueTextVC _healingResult;

    /// <summary>
    /// Set for the length of UpdateView. Assigning isOn raises the toggles' value-changed events,
    /// and the toggle handlers return early while this is set, so a refresh never writes states
    /// back or nests another refresh.
    /// </summary>
    private bool _blockUpdates;

    public override void UpdateView()
    {
        base.UpdateView();
        if (this._blockUpdates)
            return;
        this._blockUpdates = true;
        HashSet<ManualHealthState> states = DataModel.Character.States();

        // The first-aid button is enabled only while the character has OPERATION_REQUIRED.
        bool isOperatable = states.Contains(ManualHealthState.OPERATION_REQUIRED);
        _firstAidBtn.SetDisabled(!isOperatable);

        // Ranges from 0 to 3: 3 means surgery, 2 medical care and 1 natural rest, so each branch
        // also drops any rest or medical state that belongs to another count.
        int injuredCount = CountInjured();
        if (injuredCount == 3)
        {
            _switchText.text = "surgery";
            _stateText.text = "need surgery";
            ShowIcon(_redCover);

            DataModel.Character.RemoveState(ManualHealthState.RESTING);
            DataModel.Character.RemoveState(ManualHealthState.ENTER_MEDICAL);
        }
        else if (injuredCount == 2)
        {
            if (states.Contains(ManualHealthState.ENTER_MEDICAL))
            {
                _switchText.text = "go active";
                _stateText.text = "under medical care";
                // false places the icon on the right (x = 68) to show the character is already
                // under care; the "required" case keeps it on the left.
                ShowIcon(_yellowIcon, false);
            }
            else
            {
                _switchText.text = "enter medical";
                _stateText.text = "medical care required";
                ShowIcon(_yellowIcon);
            }
            DataModel.Character.RemoveState(ManualHealthState.RESTING);
        }
        else if (injuredCount == 1)
        {
            if (states.Contains(ManualHealthState.RESTING))
            {
                _switchText.text = "go active";
                _stateText.text = "resting up to natural health";
                ShowIcon(_greenIcon, false);
            }
            else
            {
                _switchText.text = "rest";
                _stateText.text = "natural healing required";
                ShowIcon(_greenIcon);
            }
            DataModel.Character.RemoveState(ManualHealthState.ENTER_MEDICAL);
        }
        else
        {
            DataModel.Character.RemoveState(ManualHealthState.ENTER_MEDICAL);
            DataModel.Character.RemoveState(ManualHealthState.RESTING);
            ResetSwitch();
        }

        // With no injuries the healing value is shown as 0 instead of today's value.
        if (injuredCount > 0)
        {
            _healingResult.RawValue = DataModel.Character.TodayHealingValue;
        }
        else
        {
            _healingResult.RawValue = 0;
        }

        // States() is queried again because the branches above may have removed states since the
        // set at the top was read.
        if (DataModel.Character.States().Contains(ManualHealthState.UNCONSCIOUS))
        {
            _unconsciousToggle.isOn = true;
        }
        else
        {
            _unconsciousToggle.isOn = false;
        }

        if (DataModel.Character.States().Contains(ManualHealthState.FATIGUE))
        {
            _fatigueToggle.isOn = true;
        }
        else
        {
            _fatigueToggle.isOn = false;
        }
        // Cleared only at the end, so the toggle assignments above ran while the handlers were
        // blocked.
        this._blockUpdates = false;
    }

    private void ResetSwitch()
    {
        _switchText.text = string.Empty;
        _stateText.text = string.Empty;
        ShowIcon(_blueIcon);
    }

    /// <summary>
    /// Hides all four icons, then shows the one passed in; passing null leaves every icon hidden.
    /// </summary>
    private void ShowIcon(Image icon, bool left = true)
    {
        _blueIcon.gameObject.SetActive(false);
        _greenIcon.gameObject.SetActive(false);
        _yellowIcon.gameObject.SetActive(false);
        _redCover.gameObject.SetActive(false);

        if (icon != null)
        {
            icon.gameObject.SetActive(true);

            if (icon == _greenIcon || icon == _yellowIcon)
            {
                // Only the green and yellow icons slide: left = -68 means care is still required,
                // and 68 means the character is resting or under care.
                X_GameObject.SetLocalPositionX(icon.transform, (left ? -68 : 68));
            }
        }
    }

    #region Touch Events
    public void OnFatigueToggle()
    {
        // Ignores the value-changed event that UpdateView raises when it sets isOn.
        if (_blockUpdates) return;

        if (_fatigueToggle.isOn)
        {
            DataModel.Character.AddState(ManualHealthState.FATIGUE);
        }
        else
        {
            DataModel.Character.RemoveState(ManualHealthState.FATIGUE);
        }
        // Only the eye is refreshed here, not the whole panel.
        _eye.UpdateColors();
    }

    public void OnUnconsciousToggle()
    {
        if (_blockUpdates) return;
        
        if (_unconsciousToggle.isOn)
        {
            DataModel.Character.AddState(ManualHealthState.UNCONSCIOUS);
        }
        else
        {
            DataModel.Character.RemoveState(ManualHealthState.UNCONSCIOUS);
        }
        _eye.UpdateColors();
    }

    public void OnFirstAidBtn()
    {
        // Configures the healing modal once it is created; UpdateValues refreshes this panel when
        // healing finishes.
        System.Action<ModalWindow> initAction = delegate (ModalWindow window)
        {
            HealingModalWindow healingWindow = (HealingModalWindow)window;
            healingWindow.Setup(HealingMode.FirstAid, UpdateValues);
        };

        Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager()).ShowModalWindow(ModalID.HEALING, initAction, ModalWindowMode.NEXT);
    }

    /// <summary>
    /// An active rest or medical state is always left first, whatever the count. Only after that
    /// does the injury count pick the next step; with zero injuries and neither state set, nothing
    /// changes except the refresh.
    /// </summary>
    public void OnEnterExitSwitch()
    {
        HashSet<ManualHealthState> states = DataModel.Character.States();
        int injuredCount = CountInjured();

        if (states.Contains(ManualHealthState.ENTER_MEDICAL))
        {
            DataModel.Character.RemoveState(ManualHealthState.ENTER_MEDICAL);
        }
        else if (states.Contains(ManualHealthState.RESTING))
        {
            DataModel.Character.RemoveState(ManualHealthState.RESTING);
        }
        else if (injuredCount == 3)
        {
            // Surgery goes through the healing modal, and OnSurgeryDone clears OPERATION_REQUIRED
            // afterwards.
            System.Action<ModalWindow> initAction = delegate (ModalWindow window)
            {
                HealingModalWindow healingWindow = (HealingModalWindow)window;
                healingWindow.Setup(HealingMode.Surgery, OnSurgeryDone);
            };

            this.NavManager.ShowModalWindow(ModalID.HEALING, initAction, ModalWindowMode.NEXT);
        }
        else if (injuredCount == 2)
        {
            DataModel.Character.AddState(ManualHealthState.ENTER_MEDICAL);
            // Entering medical care or rest also takes the character out of combat through the tab
            // bar.
            this._characterTabBar.ExitCombat();
        }
        else if (injuredCount == 1)
        {
            DataModel.Character.AddState(ManualHealthState.RESTING);
            this._characterTabBar.ExitCombat();
        }

        // Runs on every path so that the labels and icons reflect the new state.
        UpdateView();
    }

    public void OnSurgeryDone()
    {
        DataModel.Character.RemoveState(ManualHealthState.OPERATION_REQUIRED);
        UpdateValues();
    }

    public void UpdateValues()
    {
        UpdateView();
    }
    #endregion

    /// <summary>
    /// Only endurance, strength and dexterity count toward the injury level.
    /// </summary>
    private int CountInjured()
    {
        Attr[] attrs = new Attr[] { Attr.End, Attr.Str, Attr.Dex };
        return DataModel.Character.CountInjuredAttributes(attrs);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each click fills the toggle on one ring, going forward from the first ring, or clears one, going
/// backward from the last, and reports each change to the panel.
/// </summary>
public class CombatMinorActionSwitchVC : MonoBehaviour {
    public CombatMinorAction Type;
    [SerializeField] private List<RingToggleVC> _toggleRings;

    private CombatPanelVC _panel;
    /// <summary>
    /// When true, clicks clear toggles from the last visible ring backward instead of filling from
    /// the first.
    /// </summary>
    private bool _reversed;
    private Button _button;

    #region Monobehaviour

    private void Awake() {
        _button = GetComponent<Button>();
    }

    private void OnEnable() {
        _button.onClick.AddListener(OnClicked);
    }

    private void OnDisable() {
        _button.onClick.RemoveListener(OnClicked);
    }

    #endregion

    /// <summary>
    /// Must run before the first click, because UpdateToggles calls the panel without a null check.
    /// </summary>
    public void Setup(CombatPanelVC panel) {
        _panel = panel;
    }

    public int Count() {
        // activeSelf, not activeInHierarchy: CombatPanelVC.OnDisable saves the round while the tab is inactive.
        return _toggleRings.Count(ring => ring.gameObject.activeSelf && ring.Toggle.gameObject.activeSelf);
    }

    /// <summary>
    /// Only a switch with no active toggles is locked, so one that already holds toggles stays
    /// clickable and can still clear them.
    /// </summary>
    public void Block(bool block) {
        if (Count() == 0 && _button != null) {
            _button.interactable = !block;
        }
    }

    public void Reset() {
        ShowRings(_toggleRings.Count);
        foreach (RingToggleVC toggleVC in _toggleRings) {
            toggleVC.Toggle.gameObject.SetActive(false);
        }
        _reversed = false;
    }


    public void OnClicked() {
        UpdateToggles(firstTime: true);
    }

    /// <summary>
    /// Shows the first number rings and hides the rest, so the visible rings always form a prefix
    /// of the list.
    /// </summary>
    public void ShowRings(int number) {
        for (int i = 0; i < _toggleRings.Count; i++) {
            _toggleRings[i].gameObject.SetActive(i < number);
        }
    }

    private void UpdateToggles(bool firstTime) {
        // The visible rings form a prefix, so this count bounds both loops.
        int currentRings = _toggleRings.Count(ring => ring.gameObject.activeSelf);

        if (_reversed) {
            for (int i = currentRings - 1; i >= 0; i--) {
                if (_toggleRings[i].Toggle.gameObject.activeSelf) {
                    _toggleRings[i].Toggle.gameObject.SetActive(false);
                    _panel.IncreaseMinorSwitchCount(increase: true);
                    return;
                }
            }
        } else {
            for (int i = 0; i < currentRings; i++) {
                // Filling stops when the panel has no slot left, and that also leads to the
                // direction flip below.
                if (!_toggleRings[i].Toggle.gameObject.activeSelf && _panel.HasSlotForMinorAction()) {
                    _toggleRings[i].Toggle.gameObject.SetActive(true);
                    _panel.IncreaseMinorSwitchCount(increase: false);
                    return;
                }
            }
        }

        // If no toggle changed, the direction flips and one retry runs. For example, with 2 rings
        // both on in forward mode, nothing is filled, _reversed becomes true and the toggle on
        // ring 1 is cleared.
        if (firstTime) {
            _reversed = !_reversed;
            UpdateToggles(firstTime: false);
        }
    }
}

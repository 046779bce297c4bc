/*
 * A result slot on an attack panel. Its button rolls an attack or, for damage slots, damage
 * through the AttackPanelVC found among its parents. The rolled value is shown in the slot's
 * ColoredNumber label. The manager, label and button are looked up lazily on first use and then
 * cached. SetResult, SetDisabled and SetDimmed control whether the slot can be clicked, what it
 * shows and whether it is covered.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatSlot : MonoBehaviour
{
    /// <summary>
    /// Chooses which manager call a click makes.
    /// </summary>
    [SerializeField]
    private bool _isDamage;

    private AttackPanelVC _manager;

    private Text _valueField;

    private Button _button;

    private Image fader;

    public bool IsDamage => _isDamage;

    private AttackPanelVC Manager
    {
        get
        {
            // Searches parents, inactive ones included, on first access and caches what it finds.
            if (_manager == null)
            {
                _manager = gameObject.GetComponentInParent<AttackPanelVC>(includeInactive: true);
            }

            return _manager;
        }
    }

    private Text ValueField
    {
        get
        {
            if (_valueField == null)
            {
                // The value label is the FirstLabel of the first ColoredNumber below this slot;
                // without one, an error is logged and null returned.
                ColoredNumber firstLabel = GetComponentInChildren<ColoredNumber>(includeInactive: true);
                if (firstLabel == null)
                {
                    Debug.LogError("CombatSlot does need ColoredNumber to find ValueField... at: " + base.transform.Path());
                    return null;
                }

                _valueField = firstLabel.FirstLabel;
            }

            return _valueField;
        }
    }

    private Button MyButton
    {
        get
        {
            if (_button == null)
            {
                _button = GetComponentInChildren<Button>(includeInactive: true);
            }

            return _button;
        }
    }

    private void Awake()
    {
        // IsDamage is read at click time: a damage slot passes itself to RollDamage, while an
        // attack slot calls RollAttack.
        MyButton.onClick.AddListener(delegate
        {
            if (IsDamage)
            {
                Manager.RollDamage(this);
            }
            else
            {
                Manager.RollAttack();
            }
        });
    }

    public void SetResult(int? value)
    {
        Setup(isToBeEnabled: true, value);
    }

    public void SetDisabled()
    {
        Setup(isToBeEnabled: false);
    }

    private void Setup(bool isToBeEnabled, int? value = null)
    {
        if (MyButton == null)
        {
            Debug.LogError("no button on CombatSlot: " + base.transform.Path());
            return;
        }

        // The button is clickable only while enabled and empty, so a shown result locks it.
        // SetResult(null) gives an empty, clickable slot, and SetDisabled an empty, locked one.
        MyButton.interactable = isToBeEnabled && !value.HasValue;
        ValueField.text = (value.HasValue ? value.Value.ToString() : "");
    }

    public void SetDimmed(bool isToBeDimmed)
    {
        Text[] texts = GetComponentsInChildren<Text>(includeInactive: true);
        // Dimming also clears and locks the slot; undimming shows the texts again but leaves the
        // button as it was.
        if (isToBeDimmed)
        {
            Setup(isToBeEnabled: false);
        }

        foreach (Text text in texts)
        {
            text.enabled = !isToBeDimmed;
        }

        // The dim overlay is the child named "Cover"; if it is absent, a warning and the last
        // child's path are logged and nothing is covered.
        Transform child = base.transform.Find("Cover");
        if (child != null)
        {
            child.gameObject.SetActive(isToBeDimmed);
            return;
        }

        Debug.LogWarning("couldn't find cover on: " + base.transform.Path());
        child = base.transform.GetChild(base.transform.childCount - 1);
        Debug.Log("lastChild: " + child.Path());
    }

    private void SetHalfVisible(Transform onTransform, bool isToBeDimmed)
    {
        Text text = onTransform.GetComponent<Text>();
        if (text != null)
        {
            text.color = text.color.WithAlpha(isToBeDimmed ? 0.4f : 1f);
            text.enabled = !isToBeDimmed;
        }

        Image image = onTransform.GetComponent<Image>();
        if (image != null)
        {
            image.color = image.color.WithAlpha(isToBeDimmed ? 0.4f : 1f);
        }

        ColoredText coloredText = GetComponent<ColoredText>();
        if (coloredText != null)
        {
            coloredText.enabled = !isToBeDimmed;
        }

        ColoredButton coloredButton = GetComponent<ColoredButton>();
        if (coloredButton != null)
        {
            coloredButton.enabled = !isToBeDimmed;
        }

        foreach (Transform item in onTransform)
        {
            SetDimmed(isToBeDimmed);
        }
    }
}

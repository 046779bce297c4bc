using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attack or damage slot: clicking it asks the parent AttackPanelVC to roll attack or damage.
/// </summary>
public class CombatSlot : MonoBehaviour
{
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
                // The text field is found through the first ColoredNumber child; without one,
                // ValueField returns null.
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

        // A slot that already holds a value is not clickable, so a result cannot be rolled twice.
        MyButton.interactable = isToBeEnabled && !value.HasValue;
        ValueField.text = (value.HasValue ? value.Value.ToString() : "");
    }

    public void SetDimmed(bool isToBeDimmed)
    {
        Text[] componentsInChildren = GetComponentsInChildren<Text>(includeInactive: true);
        if (isToBeDimmed)
        {
            Setup(isToBeEnabled: false);
        }

        Text[] array = componentsInChildren;
        foreach (Text text in array)
        {
            text.enabled = !isToBeDimmed;
        }

        // Dimming relies on a child called "Cover"; if it is absent, only a warning and the last
        // child's path are logged.
        Transform transform = base.transform.Find("Cover");
        if (transform != null)
        {
            transform.gameObject.SetActive(isToBeDimmed);
            return;
        }

        Debug.LogWarning("couldn't find cover on: " + base.transform.Path());
        transform = base.transform.GetChild(base.transform.childCount - 1);
        Debug.Log("lastChild: " + transform.Path());
    }

    private void SetHalfVisible(Transform onTransform, bool isToBeDimmed)
    {
        Text component = onTransform.GetComponent<Text>();
        if (component != null)
        {
            component.color = component.color.WithAlpha(isToBeDimmed ? 0.4f : 1f);
            component.enabled = !isToBeDimmed;
        }

        Image component2 = onTransform.GetComponent<Image>();
        if (component2 != null)
        {
            component2.color = component2.color.WithAlpha(isToBeDimmed ? 0.4f : 1f);
        }

        ColoredText component3 = GetComponent<ColoredText>();
        if (component3 != null)
        {
            component3.enabled = !isToBeDimmed;
        }

        ColoredButton component4 = GetComponent<ColoredButton>();
        if (component4 != null)
        {
            component4.enabled = !isToBeDimmed;
        }

        foreach (Transform item in onTransform)
        {
            SetDimmed(isToBeDimmed);
        }
    }
}

using UnityEngine;
using _scripts.data_source.data_models;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Lets the player spread a fixed amount of damage across STR, END and DEX (in that array order)
/// before applying it.
/// </summary>
public class DamagePanel : MonoBehaviour
{
    [SerializeField]
    private ModifyAttrVC[] healthAttributes;
    [SerializeField] private Button _applyBtn = null;
    [SerializeField] private Button _cancelBtn = null;
    [SerializeField] private Text _leftDamageLabel = null;
    [SerializeField] private GameObject _damageReadyBackground = null;
    [SerializeField] private GameObject _damageNeededBackground = null;

    [SerializeField]
    private Text _healthDescription = null;

    private int requiredDamage;

    public void Set(int damageToApply, CharacterDM toCharacter, UnityAction<bool> whenDone)
    {
        requiredDamage = damageToApply;
        AttributeDM attrDm = toCharacter.FindAttribute(Attr.Str);
        healthAttributes[0].Set(attrDm, OnDmgValueChanged);
        AttributeDM attrDm2 = toCharacter.FindAttribute(Attr.End);
        healthAttributes[1].Set(attrDm2, OnDmgValueChanged);
        AttributeDM attrDm3 = toCharacter.FindAttribute(Attr.Dex);
        healthAttributes[2].Set(attrDm3, OnDmgValueChanged);
        // Old listeners are removed first so that repeated Set calls do not apply damage more than
        // once.
        _applyBtn.onClick.RemoveAllListeners();
        _applyBtn.onClick.AddListener(delegate
        {
            // Adjustments are negative for damage, so negating them gives a positive injury
            // amount.
            int num = -healthAttributes[0].Adjustment;
            if (num > 0)
            {
                attrDm.ApplyInjury(num);
            }

            int num2 = -healthAttributes[1].Adjustment;
            if (num2 > 0)
            {
                attrDm2.ApplyInjury(num2);
            }

            int num3 = -healthAttributes[2].Adjustment;
            if (num3 > 0)
            {
                attrDm3.ApplyInjury(num3);
            }

            if (Mathf.Min(num, num2, num3) < 0)
            {
                Log.Error("DamagePanel increasing attributes not implemented");
            }

            // whenDone(true) is called even when nothing was applied.
            whenDone(arg0: true);
        });
        _cancelBtn.onClick.RemoveAllListeners();
        _cancelBtn.onClick.AddListener(delegate
        {
            whenDone(arg0: false);
        });
        OnDmgValueChanged();
    }

    private void OnDmgValueChanged()
    {
        int num = 0;
        ModifyAttrVC[] array = healthAttributes;
        for (int i = 0; i < array.Length; i++)
        {
            num -= array[i].Adjustment;
        }

        // Apply is enabled only when the damage placed equals the required amount exactly; further
        // decreases are then blocked.
        bool flag = num == requiredDamage;
        ModifyAttrVC[] array2 = healthAttributes;
        foreach (ModifyAttrVC modifyAttrVC in array2)
        {
            modifyAttrVC.BlockFurtherDecrease(flag);
        }

        _leftDamageLabel.text = (requiredDamage - num).ToString();
        _damageNeededBackground.SetActive(!flag);
        _damageReadyBackground.SetActive(flag);
        _applyBtn.interactable = flag;
        bool flag2 = healthAttributes[0].AdjustedValue > 0;
        bool flag3 = healthAttributes[1].AdjustedValue > 0;
        // Counts attributes that would be at zero or below: three means Dead, two means
        // Unconscious.
        int num2 = ((healthAttributes[2].AdjustedValue <= 0) ? 1 : 0) + (flag3 ? 0 : 1) + (flag2 ? 0 : 1);
        if (num2 == 3)
        {
            _healthDescription.text = "Character will become:\nDead";
        }
        else if (num2 == 2)
        {
            _healthDescription.text = "Character will become:\nUnconscious";
        }
        else
        {
            _healthDescription.text = "";
        }
    }
}

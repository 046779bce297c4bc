/*
 * Lets the user spread a fixed amount of damage over Str, End and Dex and then applies it as
 * injuries. Set binds the three attribute controls to the character's attributes and wires apply
 * and cancel to report back through whenDone. OnDmgValueChanged runs after each change. It counts
 * the damage placed, blocks further decreases once the amount is met, and previews whether the
 * character will end up unconscious or dead.
 */
using UnityEngine;
using _scripts.data_source.data_models;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

public class DamagePanel : MonoBehaviour
{
    /// <summary>
    /// Order matters: index 0 is Str, 1 End and 2 Dex, as bound in Set and read in
    /// OnDmgValueChanged.
    /// </summary>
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
        AttributeDM strDm = toCharacter.FindAttribute(Attr.Str);
        healthAttributes[0].Set(strDm, OnDmgValueChanged);
        AttributeDM endDm = toCharacter.FindAttribute(Attr.End);
        healthAttributes[1].Set(endDm, OnDmgValueChanged);
        AttributeDM dexDm = toCharacter.FindAttribute(Attr.Dex);
        healthAttributes[2].Set(dexDm, OnDmgValueChanged);
        // Listeners are cleared first so a repeated Set does not keep handlers bound to an earlier
        // character or callback.
        _applyBtn.onClick.RemoveAllListeners();
        _applyBtn.onClick.AddListener(delegate
        {
            // A decrease shows as a negative Adjustment, so damage is its negation; only positive
            // amounts are applied as injuries.
            int strDamage = -healthAttributes[0].Adjustment;
            if (strDamage > 0)
            {
                strDm.ApplyInjury(strDamage);
            }

            int endDamage = -healthAttributes[1].Adjustment;
            if (endDamage > 0)
            {
                endDm.ApplyInjury(endDamage);
            }

            int dexDamage = -healthAttributes[2].Adjustment;
            if (dexDamage > 0)
            {
                dexDm.ApplyInjury(dexDamage);
            }

            if (Mathf.Min(strDamage, endDamage, dexDamage) < 0)
            {
                Log.Error("DamagePanel increasing attributes not implemented");
            }

            whenDone(true);
        });
        _cancelBtn.onClick.RemoveAllListeners();
        _cancelBtn.onClick.AddListener(delegate
        {
            whenDone(false);
        });
        // Sets the labels and apply button for the new amount before any change is made.
        OnDmgValueChanged();
    }

    private void OnDmgValueChanged()
    {
        // Example: required 5 with Str adjusted by -2 and End by -3 gives placed 5 and 0 left, so
        // decreases are blocked and apply is enabled.
        int placedDamage = 0;
        for (int i = 0; i < healthAttributes.Length; i++)
        {
            placedDamage -= healthAttributes[i].Adjustment;
        }

        bool isDamagePlaced = placedDamage == requiredDamage;
        foreach (ModifyAttrVC modifyAttrVC in healthAttributes)
        {
            modifyAttrVC.BlockFurtherDecrease(isDamagePlaced);
        }

        _leftDamageLabel.text = (requiredDamage - placedDamage).ToString();
        _damageNeededBackground.SetActive(!isDamagePlaced);
        _damageReadyBackground.SetActive(isDamagePlaced);
        _applyBtn.interactable = isDamagePlaced;
        bool strAboveZero = healthAttributes[0].AdjustedValue > 0;
        bool endAboveZero = healthAttributes[1].AdjustedValue > 0;
        // An attribute counts as zero when its adjusted value is 0 or less; three give Dead, two
        // Unconscious, otherwise no text.
        int zeroAttributes = ((healthAttributes[2].AdjustedValue <= 0) ? 1 : 0) + (endAboveZero ? 0 : 1) + (strAboveZero ? 0 : 1);
        if (zeroAttributes == 3)
        {
            _healthDescription.text = "Character will become:\nDead";
        }
        else if (zeroAttributes == 2)
        {
            _healthDescription.text = "Character will become:\nUnconscious";
        }
        else
        {
            _healthDescription.text = "";
        }
    }
}

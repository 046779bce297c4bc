/*
 * Describes the component selected in the enclosing ManageWeaponWindow, or the managed item itself
 * when nothing is selected. Its fire button calls the window's FireWeapon. When the selection is
 * ammo, five extra rows show its damage, range, per-round cost, traits and tech level; otherwise
 * those rows are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponComponentDescriptionPanel : UpdatableVC
{
    ManageWeaponWindow _manager;

    [SerializeField] Text _title;
    [SerializeField] Text _description;
    [SerializeField] Button _fireBtn;


    //ammo panel
    [SerializeField] Text _ammoTech;
    [SerializeField] Text _ammoCost;
    [SerializeField] Text _ammoRange;
    [SerializeField] Text _ammoDmg;
    [SerializeField] Text _ammoTraits;



    ManageWeaponWindow Manager
    {
        get
        {
            if (_manager == null)
            {
                _manager = gameObject.GetComponentInParent<ManageWeaponWindow>(true);
            }
            return _manager;
        }

    }

    Text TitleLable
    {
        get {
            return _title;
        }
    }

    Text DescriptionField
    {
        get
        {
            return _description;

        }
    }

    Button FireButton
    {
        get
        {
            return _fireBtn;
        }
    }

    Text AmmoTechLabel
    {
        get
        {
            return _ammoTech;
        }
    }

    Text AmmoCostLabel
    {
        get
        {
            return _ammoCost;
        }
    }

    Text AmmoRangeLabel
    {
        get
        {
            return _ammoRange;
        }
    }

    Text AmmoDamageLabel
    {
        get
        {
            return _ammoDmg;
        }
    }

    Text AmmoTraitsLabel
    {
        get
        {
            return _ammoTraits;
        }
    }


    EquipmentDM Displayed {
        get
        {
            // A selected component takes precedence over the managed item.
            if (Manager.SelectedComponent != null)
            {
                return Manager.SelectedComponent;
            }
            else
            {
                return Manager.Managed;
            }
        }
    }


   


    protected override void Awake()
    {

        base.Awake();

        FireButton.onClick.AddListener(() =>
        {
            Manager.FireWeapon();
        });
    }

    public void Refresh()
    {
        UpdateView();
    }

    public override void UpdateView()
    {

        if (Displayed == null)
        {
            Debug.LogWarning("WeaponComponentDescriptionPanel.UpdateView() should not be called before manger is set up");
            return;
        }

        base.UpdateView();
        TitleLable.text = Displayed.Name;
        DescriptionField.text = Displayed.Description;

        // The test reads SelectedComponent, not Displayed, so with nothing selected the ammo rows
        // stay hidden even if the managed item is ammo.
        bool isAmmo = Manager.SelectedComponent is AmmoDM;

        // Each label's parent is toggled, so the whole row appears or disappears, not only its
        // text.
        AmmoDamageLabel.transform.parent.gameObject.SetActive(isAmmo);
        AmmoTraitsLabel.transform.parent.gameObject.SetActive(isAmmo);
        AmmoRangeLabel.transform.parent.gameObject.SetActive(isAmmo);
        AmmoCostLabel.transform.parent.gameObject.SetActive(isAmmo);
        AmmoTechLabel.transform.parent.gameObject.SetActive(isAmmo);
        if (isAmmo)
        {
            var ammo = Manager.SelectedComponent as AmmoDM;
            AmmoDamageLabel.text = ammo.DescribeDamage();
            AmmoRangeLabel.text = ammo.DescribeRange();
            // Rechargeable ammo shows "-". Otherwise the cost is divided over MaxAmmount rounds
            // and rounded: Cost 100 over 30 rounds gives 3.33, shown as 3. Cost 75 over 30 gives
            // 2.5, which Mathf.RoundToInt turns into the even 2.
            AmmoCostLabel.text = ammo.IsRechargable ? "-" : Mathf.RoundToInt(ammo.Cost / (float)ammo.MaxAmmount).ToString();
            AmmoTraitsLabel.text = ammo.Traits;
            AmmoTechLabel.text = ammo.TechLevel.ToString();
        }

        Log.Warning("NOT_IMPLEMENTED: UpdateView of WeaponComponentDescriptionPanel");
    }
}

/*
 * Shows the item held by the enclosing ManageWeaponWindow: its name, traits and image, plus one
 * AmmoPanel per weapon found in the item itself and its subcomponents. The first AmmoPanel child
 * is kept hidden as a template. UpdateView destroys every earlier clone beside it and builds fresh
 * ones under the same parent. All data is read through Manager.Managed, so UpdateView only logs a
 * warning until the window has an item set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ManagedWeaponPanel : UpdatableVC
{

    public Text titleText;
    [SerializeField] private Text _traitsLabel;
    private RawImage _image;


    private ManageWeaponWindow _manager;

    private AmmoPanel _ammoPanel;

    Text TraitsLabel
    {
        get
        {
            return _traitsLabel;
        }
    }

    RawImage Ilustartion
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponentInChildren<RawImage>(true);
            }
            return _image;
        }
    }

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

    AmmoPanel AmmoPanelTemplate
    {
        get
        {
            if (_ammoPanel == null)
            {
                // This search finds only active children, so it must first run while the template
                // is still active. The template is then hidden at once and cached, and later
                // clones are placed beside it.
                _ammoPanel = GetComponentInChildren<AmmoPanel>();
                _ammoPanel.gameObject.SetActive(false);
            }
            return _ammoPanel;
        }
    }

    Transform AmmoPanelsContainer
    {
        get
        {
            return AmmoPanelTemplate.transform.parent;
        }
    }


    EquipmentDM displayed
    {
        get
        {
            return Manager.Managed;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void Refresh()
    {
        UpdateView();
    }

    public override void UpdateView()
    {

        if (displayed == null)
        {
            Debug.LogWarning("MangedWeaponPanel.UpdateView() shouldn't be called before displayed is set up in manager");
            return;
        }

        base.UpdateView();


        titleText.text = displayed.Name;

        // Empty or null traits clear the label instead of leaving a bare prefix; e.g. traits "Auto
        // 3" become "Traits: Auto 3".
        TraitsLabel.text = string.IsNullOrEmpty(displayed.Traits) ? "" : "Traits: " + displayed.Traits;

        Texture2D texture = Manager.Managed.Image();
        if (texture != null)
        {   
            Ilustartion.texture = texture;
        }
        // With no texture, the old texture stays assigned but the image object is hidden.
        Ilustartion.gameObject.SetActive(texture != null);

        //weapon
        List<EquipmentDM> componentSource = new List<EquipmentDM>();
        // The item itself goes first in the list, and only when it is a WeaponDM; its WeaponDM
        // subcomponents follow in their returned order.
        if (Manager.Managed is WeaponDM)
        {
            componentSource.Add(Manager.Managed);
        }

        //weapon attachments
        foreach (var item in Manager.Managed.Subcomponents())
        {
            if (item is WeaponDM)
            {
                componentSource.Add(item);
            }
        }

        foreach (Transform child in AmmoPanelsContainer)
        {
            // The template shares the container with the clones, so it is skipped here. Destroy
            // takes effect after the loop, which keeps the iteration over the children intact.
            if (child.GetComponent<AmmoPanel>() != AmmoPanelTemplate)
            {
                Destroy(child.gameObject);
            }
        }

        foreach (var wep in componentSource)
        {
            AmmoPanel ammoPanel = Instantiate(AmmoPanelTemplate, AmmoPanelsContainer);
            ammoPanel.gameObject.SetActive(true);
            ammoPanel.Setup(wep as WeaponDM);
        }
    }
}

/*
 * One row of the reload list, bound to an AmmoDM by Setup. Its toggle selects that ammo in the
 * parent ReloadWindow. Its single button either loads the ammo or buys it, depending on whether
 * the window's owner holds any. Setup must run before either control is used, because both
 * listeners read the ammo and the owned flag it stores. Child controls are looked up lazily and
 * cached.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using _scripts.character_sheet.modal_windows;

public class ReloadPanelCell : MonoBehaviour
{
    private Button _actionBtn;
    private Text _actionLbl;
    private Toggle _self;
    private Text _titleLbl;

    private ReloadWindow _manager;


    AmmoDM displayed;
    bool isOwned;


    Button Action {
        get
        {
            if (_actionBtn == null)
            {
                _actionBtn = GetComponentInChildren<Button>(true);
            }
            return _actionBtn;
        }
    }
    Text ActionLabel
    {
        get
        {
            if (_actionLbl == null)
            {
                _actionLbl = Action.GetComponentInChildren<Text>(true);
            }
            return _actionLbl;

        }
    }
    Toggle Self
    {
        get
        {
            if (_self == null)
            {
                _self = GetComponentInChildren<Toggle>(true);
            }
            return _self;
        }
    }
    Text TitleLabel
    {
        get
        {
            if (_titleLbl == null)
            {
                _titleLbl = Self.GetComponentInChildren<Text>();
            }
            return _titleLbl;
        }
    }

    ReloadWindow Manager
    {
        get
        {
            if (_manager == null)
            {
                _manager = GetComponentInParent<ReloadWindow>();
            }
            return _manager;
        }
    }

    private void Awake()
    {
        // This fires on every change, on or off, and always passes this cell's ammo to Select.
        Self.onValueChanged.AddListener((bool isOn) =>
        {
            Manager.Select(displayed);
        });

       Action.onClick.AddListener(() =>
       {
           Debug.Log("onClick on [owned?= " + isOwned + "]: " + displayed.Name);
           // isOwned is the value computed in the last Setup; it is not checked again at click
           // time.
           if (isOwned)
           {
               Manager.Load(displayed);
           }
           else
           {
               Manager.Buy(displayed);
           }
       });
    }


    public void Setup(AmmoDM withAmmo)
    {

        displayed =withAmmo;

        gameObject.SetActive(withAmmo != null);

        // Selection is decided by IsTheSameTemplate against the window's current selection.
        var isSelected = displayed.IsTheSameTemplate(Manager.Selected);
        isOwned = Manager.Owner.InventoryCount(withAmmo) > 0;

        //self's color
        Self.GetComponent<Image>().color = UIColorValues.Color(isSelected ? UIColor.GREEN : UIColor.YELLOW);

        ActionLabel.text = isOwned ? "Load" : "Buy";
        ActionLabel.color = UIColorValues.Color(isOwned ? UIColor.GREEN : UIColor.RED);

        TitleLabel.text = displayed.Name;
        //black if ==selection and owned
        //blue if ==selection
        //white if (!=selection && owned)
        //blue if (!=selection && !owned)
        if (isSelected && isOwned)
        {
            TitleLabel.color = UIColorValues.Color(UIColor.BLACK);
        }
        else if (isSelected)
        {
            TitleLabel.color = UIColorValues.Color(UIColor.BLUE_ALT);
        }
        else if (isOwned)
        {
            TitleLabel.color = UIColorValues.Color(UIColor.WHITE);
        }
        else
        {
            TitleLabel.color = UIColorValues.Color(UIColor.BLUE_ALT);
        }

        Debug.LogFormat("set up ReloadPanelCell for [{2}]... isOwned?= {0}, isSelected?= {1}", isOwned, isSelected, displayed.Name);
    }
}

/*
 * Fills the reload window from its parent ReloadWindow: a title with the managed item's name, the
 * stats of the selected ammo, and a rebuilt list with one ReloadPanelCell per entry of
 * Manager.Possibilities. The first ReloadPanelCell child, found even when inactive, is kept hidden
 * as the template. Every other child of its parent is destroyed on each Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using _scripts.character_sheet.modal_windows;

public class ReloadPanel : UpdatableVC
{
    [SerializeField] private Text _windowTitle;
    [SerializeField] private Text _statsLabel;

    private ReloadWindow _manager;
    private ReloadPanelCell _cellTemplate;

    private bool lockRefresh;

    Text TitleLabel { get => _windowTitle; }
    Text StatsLabel { get => _statsLabel; }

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

    ReloadPanelCell CellTemplate
    {
        get
        {
            if (_cellTemplate == null)
            {
                _cellTemplate = GetComponentInChildren<ReloadPanelCell>(true);
                _cellTemplate.gameObject.SetActive(false);
            }
            return _cellTemplate;
        }
    }

    Transform ListContainer
    {
        get
        {
            return CellTemplate.transform.parent;
        }
    }


    public void Refresh()
    {
        if (Manager.Managed != null)
        {
            try
            {
                // lockRefresh is true only while the view is being rebuilt; the finally block
                // clears it even if a step throws.
                lockRefresh = true;

                TitleLabel.text = "Reload " + Manager.Managed.Name;

                if (Manager.Selected == null)
                {
                    // With no selection, the stats label is blanked rather than left showing an
                    // earlier selection.
                    StatsLabel.text = "";
                }
                else
                {
                    StatsLabel.text = Manager.Selected.StatsDescription();
                }

                foreach (Transform item in ListContainer)
                {
                    if (item != CellTemplate.transform)
                    {
                        Destroy(item.gameObject);
                    }
                }

                foreach (var item in Manager.Possibilities)
                {
                    // Each clone is made from the hidden template; its Setup activates it only
                    // when its ammo is not null.
                    Instantiate(CellTemplate, ListContainer).Setup(item);
                }
            }
            finally
            {
                lockRefresh = false;
            }
        }
        else
        {
            Debug.Log("We made it here where Managed is null");
        }

    }

}

/*
 * Registers the serialized sheet screen under ScreenID.Sheet in the inherited screen map.
 */
using UnityEngine;

public class SheetReferences : NavigationReferences
{
    [SerializeField] private SheetScreen _sheetScreen = null;

    protected override void AddScreens()
    {
        _screens[ScreenID.Sheet] = this._sheetScreen;
    }
}

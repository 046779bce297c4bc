/*
 * Each time the world tab is enabled it opens the world selection modal as the next window and,
 * once it is created, sets it up so the chosen world overwrites the character's home world.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldProfileTabContentVC : TabContentVC
{
    public override Tabs tab
    {
        get { return Tabs.WORLD; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        System.Action<ModalWindow> onWindowCreated = (window) =>
        {
            WorldSelectionModalWindow selectionWindow = (WorldSelectionModalWindow)window;
            selectionWindow.Setup((selected) =>
            {
                DataModel.Character.OverwriteHomeworld(selected);
            }, true);

        };
        NavManager.ShowModalWindow(ModalID.SELECT_WORLD, onWindowCreated, ModalWindowMode.NEXT);
    }
}

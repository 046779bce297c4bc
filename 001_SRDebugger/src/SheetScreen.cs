/*
 * The character sheet screen's menu and roll buttons open modal windows and pass the avatar or the
 * attribute list into them through a callback that receives the window shown.
 */
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.UI;
using TorbeLio.NavigationStack;

public class SheetScreen : NavigationScreen
{
    [SerializeField] private AvatarVC _avatar;
    [SerializeField] private AttributeListVC _attributeList;


    public void OnMenuBtn()
    {

        System.Action<ModalWindow>callback = delegate (ModalWindow window) {
            ((SheetMenuModalWindow)window).Setup(_avatar);
            ((SheetMenuModalWindow)window).GetDataModel().Character.Save(true);
        };
        navigationManager.ShowModalWindow(ModalID.SHEET_MENU, callback, ModalWindowMode.NEXT);
    }

    

    public void OnRollBtn()
    {
        System.Action<ModalWindow>callback = delegate (ModalWindow window) {
        ((SimpleRollModalWindow)window).Setup(_attributeList);
        };
        navigationManager.ShowModalWindow(ModalID.ROLL_SIMPLE, callback, ModalWindowMode.NEXT);
    }
}

/*
 * Contacts tab (Tabs.CONTACTS). ShowEditor opens the contact editor for a contact, or for null
 * when adding one, and refreshes the listing when the editor closes.
 */
using System;
using UnityEngine;

public class ContactsTabContentVC : TabContentVC
{
    [SerializeField] private ContactsListingVC _listing;

    public override Tabs tab { get { return Tabs.CONTACTS; } }

    public void ShowEditor(ContactDM data)
    {
        Action<ModalWindow> setup = (window) => {
            (window as ContactEditorModalWindow).Setup(data, _listing.OnEditorClosed);
        };

        NavManager.ShowModalWindow(ModalID.EDIT_CONTACTS, setup, ModalWindowMode.NEXT);
    }
}

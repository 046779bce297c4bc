/*
 * Lists the character's contacts in a paged table. Each UpdateView rereads the contacts, sorts
 * them by the current sort mode and reloads the table. Each table cell holds up to nine contacts.
 * The selected contact drives the notes text and the edit and delete buttons. Adding and editing
 * go through the tab content's editor modal, which refreshes the listing through OnEditorClosed on
 * close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.torbelio.DCS.UI;

public class ContactsListingVC : ListingBaseVC
{
    [SerializeField] private ContactsTabContentVC _tabContent;

    [SerializeField] private ColoredSelectableVC _editBtn;
    [SerializeField] private ColoredSelectableVC _deleteBtn;

    [SerializeField] private TextWithEllipsis _notes;

    /// <summary>
    /// Sorted list, rebuilt from the data model on every UpdateView.
    /// </summary>
    List<ContactDM> _contacts;

    /// <summary>
    /// Kept across reloads; cells find it again by reference.
    /// </summary>
    private ContactDM _selectedContact;

    public override void UpdateView()
    {
        base.UpdateView();

        _contacts = DataModel.Character.Contacts();
        SortContacts();

        table.ReloadData();

        UpdateDescription();
        UpdateRowControls();
        columnSwitcher.UpdateSwitches();
    }

    protected override void UpdateDescription()
    {
        if (_selectedContact == null)
        {
            _notes.SetText("–");
        }
        else
        {
            _notes.SetText(_selectedContact.Notes);
        }
    }

    public override void Unselect()
    {
        _selectedContact = null;
    }

    void UpdateRowControls()
    {
        _editBtn.SetDisabled(_selectedContact == null);
        _deleteBtn.SetDisabled(_selectedContact == null);
    }

    public override int NumberOfSectionsForTable(TableVC table)
    {
        // One section per nine contacts, rounded up: 19 contacts give 3 sections, and an empty
        // list gives 0.
        return Mathf.CeilToInt(_contacts.Count / 9f);
    }

    protected override TableCellVC SetupCell(TableCellVC cell, int index)
    {
        ContactsTableCellVC contactsCell = (ContactsTableCellVC)cell;
        List<ContactDM> contacts = new List<ContactDM>();

        for (int i = 0; i < 9; i++)
        {
            // Section index picks its slice: section 2 takes contacts 18 to 26, stopping at the
            // end of the list.
            int contactIndex = i + (index * 9);
            if (contactIndex < _contacts.Count)
            {
                ContactDM contact = _contacts[contactIndex];
                contacts.Add(contact);
            }
        }

        // IndexOf gives -1 when the selected contact is not among this cell's contacts.
        int selectedIndex = contacts.IndexOf(_selectedContact);

        contactsCell.Setup<ContactDM>(_tableRowsGroup, OnRowWasSelected, contacts, selectedIndex);

        contactsCell.HighlightColumn(FindSortedColumnIndex());

        return contactsCell;
    }

    public override void OnRowWasSelected(SegmentedTableCellSubcellVC row)
    {
        ContactsTableCellRowVC subcell = (ContactsTableCellRowVC)row;
        // A null row clears the selection.
        _selectedContact = subcell != null ? subcell.Contact : null;

        UpdateDescription();
        UpdateRowControls();
    }

    public void OnFullNotesBtn()
    {
        if (_selectedContact != null)
        {
            Action<ModalWindow> setup = (window) => {
                (window as DescriptionModalWindow).Setup(_selectedContact.Name, _selectedContact.Notes);
            };

            NavManager.ShowModalWindow(ModalID.DESCRIPTION, setup, ModalWindowMode.NEXT);
        }
    }

    public void OnAddBtn()
    {
        _tabContent.ShowEditor(null);
    }

    public void OnEditBtn()
    {
        if (_selectedContact != null)
        {
            _tabContent.ShowEditor(_selectedContact);
        }
    }

    public void OnDeleteBtn()
    {
        if (_selectedContact != null)
        {
            DataModel.Character.RemoveContact(_selectedContact);
            Unselect();
        }
        // The view refreshes even when nothing was selected.
        UpdateView();
    }

    public void OnEditorClosed()
    {
        UpdateView();
    }

    void SortContacts()
    {
        // The six modes map the first, second and third columns to name, location and type; any
        // other mode keeps the data model's order.
        if (_sortingMode == TableSortingMode.ASC_FIRST)
        {
            _contacts = ContactsFilter.SortByName(_contacts, ascending: true);
        }
        else if (_sortingMode == TableSortingMode.DESC_FIRST)
        {
            _contacts = ContactsFilter.SortByName(_contacts, ascending: false);
        }
        else if (_sortingMode == TableSortingMode.ASC_SECOND)
        {
            _contacts = ContactsFilter.SortByLocation(_contacts, ascending: true);
        }
        else if (_sortingMode == TableSortingMode.DESC_SECOND)
        {
            _contacts = ContactsFilter.SortByLocation(_contacts, ascending: false);
        }
        else if (_sortingMode == TableSortingMode.ASC_THIRD)
        {
            _contacts = ContactsFilter.SortByType(_contacts, ascending: true);
        }
        else if (_sortingMode == TableSortingMode.DESC_THIRD)
        {
            _contacts = ContactsFilter.SortByType(_contacts, ascending: false);
        }
    }
}

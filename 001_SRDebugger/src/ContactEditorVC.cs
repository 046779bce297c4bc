/*
 * Edits a single contact through a type toggle group and three text fields. Setup must run first.
 * It chooses between editing an existing contact and creating a new one. Save later reads the
 * fields back and writes them into the character's contact list.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactEditorVC : UpdatableVC
{
    [SerializeField]
    private ContactsTabContentVC _tabContent;
    
    [SerializeField]
    private ToggleGroup _typeGroup;
    
    [SerializeField]
    private InputField _nameInput;
    [SerializeField]
    private InputField _locationInput;
    [SerializeField]
    private InputField _notesInput;
    
    private ContactDM _selectedContact;

    /// <summary>
    /// A null contact puts the view in create mode: the type resets to Contact and every field is
    /// blanked. Null text properties on an existing contact become empty strings.
    /// </summary>
    public void Setup(ContactDM contact) {
        _selectedContact = contact;
        if(contact != null) {
            TurnOnToggle(contact.Type);
            _nameInput.text = contact.Name ?? string.Empty;
            _locationInput.text = contact.Location ?? string.Empty;
            _notesInput.text = contact.Notes ?? string.Empty;
        } else {
            TurnOnToggle(ContactType.Contact);
            _nameInput.text = string.Empty;
            _locationInput.text = string.Empty;
            _notesInput.text = string.Empty;
        }
    }

    public void Save() {
        // The contact type comes from the component on whichever toggle is currently active in the
        // group.
        ContactType newContactType = _typeGroup.ActiveToggle().GetComponent<ContactTypeToggleVC>().Type;

        string newName = _nameInput.text;
        string newLocation = _locationInput.text;
        string newNotes = _notesInput.text;
        // The contact passed to Setup decides the outcome: a non-null one is overwritten in place,
        // and null appends a new contact.
        if (_selectedContact != null) {
            DataModel.Character.OverwriteContact(
                _selectedContact, newName, newContactType, newLocation, newNotes);
        } else {
            DataModel.Character.AddContact(
                newName, newContactType, newLocation, newNotes);
        }
    }

    private void TurnOnToggle(ContactType type) {
        // All toggles are cleared first, so at most one ends up on. If no child matches, the error
        // is logged and every toggle is left off.
        _typeGroup.SetAllTogglesOff();
        foreach (var toggle in _typeGroup.ChildToggles()) {
            if(toggle.GetComponent<ContactTypeToggleVC>().Type.Equals(type)) {
                toggle.isOn = true;
                return;
            }
        }
        
        Log.Error($"Can't find toggle of type: {type.ToString()}");
    }
}

using com.torbelio.Traveller.DataModel;
using System;

/// <summary>
/// Wraps a data-model Contact. It maps that model's own contact type enum to and from the
/// ContactType used by callers.
/// </summary>
public class ContactDM {
    public Contact Contact { get; private set; }
    public string Name => Contact.Name;
    /// <summary>
    /// Any raw type not matched below is reported as ContactType.Error.
    /// </summary>
    public ContactType Type
    {
        get
        {
            if (Contact.Type == Contact.ContactType.Ally)
                return ContactType.Ally;
            if (Contact.Type == Contact.ContactType.Contact)
                return ContactType.Contact;
            if (Contact.Type == Contact.ContactType.Enemy)
                return ContactType.Enemy;
            if (Contact.Type == Contact.ContactType.Rival)
                return ContactType.Rival;

            return ContactType.Error;
        }
    }
    public string Location => Contact.Location;
    public string Notes => Contact.Notes;

    public ContactDM(Contact contact)
    {
        Contact = contact;
    }

    /// <summary>
    /// Writes the fields straight onto the given raw contact, so no wrapper is needed to edit one.
    /// </summary>
    public static void UpdateContact(Contact contact, string name, ContactType type, string location,string notes)
    {
        contact.Name = name;
        contact.Type = DMTypeFromDCSType(type);
        contact.Location = location;
        contact.Notes = notes;
    }

    private static Contact.ContactType DMTypeFromDCSType(ContactType type)
    {
        if (type == ContactType.Ally) return Contact.ContactType.Ally;
        if (type == ContactType.Contact) return Contact.ContactType.Contact;
        if (type == ContactType.Enemy) return Contact.ContactType.Enemy;
        if (type == ContactType.Rival) return Contact.ContactType.Rival;

        // Error, or any other value not listed, falls back to the default of the raw enum.
        return default(Contact.ContactType);
    }
}

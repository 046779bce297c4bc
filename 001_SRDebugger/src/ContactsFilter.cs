/*
 * Static helpers that return a new list of contacts ordered by name, location or type, leaving the
 * input list as it is. Descending order reverses the ascending result, so contacts with equal keys
 * also come out in reverse of their input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ContactsFilter
{
    public static List<ContactDM> SortByName(List<ContactDM> contacts, bool ascending = true)
    {
        if (ascending)
        {
            return contacts.OrderBy(obj => obj.Name).ToList();
        }
        else
        {
            return contacts.OrderBy(obj => obj.Name).Reverse().ToList();
        }
    }

    public static List<ContactDM> SortByLocation(List<ContactDM> contacts, bool ascending = true)
    {
        if (ascending)
        {
            return contacts.OrderBy(obj => obj.Location).ToList();
        }
        else
        {
            return contacts.OrderBy(obj => obj.Location).Reverse().ToList();
        }
    }

    public static List<ContactDM> SortByType(List<ContactDM> contacts, bool ascending = true)
    {
        if (ascending)
        {
            return contacts.OrderBy(obj => obj.Type).ToList();
        }
        else
        {
            return contacts.OrderBy(obj => obj.Type).Reverse().ToList();
        }
    }
}

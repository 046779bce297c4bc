/*
 * Static helpers that narrow or reorder equipment lists. The category filters test membership in
 * each item's category list, and the weapon filters test the type of the raw data. The sort
 * methods order by mass, tech level, cost or name, and each method returns a new list without
 * changing its input.
 */
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.DataModel.Equipment;

public static class EquipmentFilter
{

    public const string kArmorCategory = "Armour";

    /// <summary>
    /// Returns a filtered list with only the equipment that belongs to the specified category
    /// </summary>
    public static List<EquipmentDM> FindCategory(List<EquipmentDM> equipment, string category)
    {
        return equipment.FindAll(obj => obj.Categories.Contains(category));
    }

    /// <summary>
    /// Returns a filtered list with equipment that does not belong to the specified category
    /// </summary>
    public static List<EquipmentDM> ExcludeCategory(List<EquipmentDM> equipment, string category)
    {
        return equipment.FindAll(obj => !obj.Categories.Contains(category));
    }

    public static List<EquipmentDM> FindWeapons(List<EquipmentDM> equipment)
    {
        // Items whose raw data is an equipment option are left out, even when they are also
        // weapons.
        return equipment.FindAll(obj => obj.rawData is IWeapon && !(obj.rawData is IEquipmentOption));
    }

    public static List<EquipmentDM> ExcludeWeapons(List<EquipmentDM> equipment)
    {
        // Keeps only items that are neither weapons nor weapon options.
        return equipment.FindAll(obj => !(obj.rawData is IWeapon) && !(obj.rawData is WeaponOption));
    }

    public static List<EquipmentDM> SortByMass(List<EquipmentDM> equipment, bool ascending = true)
    {
        if (ascending)
        {
            return equipment.OrderBy(obj => obj.Mass).ToList();
        }
        else
        {
            // Descending order reverses the ascending sort, so items with equal mass also come out
            // in the reverse of their input order.
            return equipment.OrderBy(obj => obj.Mass).Reverse().ToList();
        }

    }

    public static List<EquipmentDM> SortByTech(List<EquipmentDM> equipment, bool ascending = true)
    {
        if (ascending)
        {
            return equipment.OrderBy(obj => obj.TechLevel).ToList();
        }
        else
        {
            return equipment.OrderBy(obj => obj.TechLevel).Reverse().ToList();
        }
    }


    public static List<EquipmentDM> SortByCost(List<EquipmentDM> equipment, bool ascending = true)
    {
        if (ascending)
        {
            return equipment.OrderBy(obj => obj.Cost).ToList();
        }
        else
        {
            return equipment.OrderBy(obj => obj.Cost).Reverse().ToList();
        }
    }

    public static List<EquipmentDM> SortByName(List<EquipmentDM> equipment, bool ascending = true)
    {
        if (ascending)
        {
            return equipment.OrderBy(obj => obj.Name).ToList();
        }
        else
        {
            return equipment.OrderBy(obj => obj.Name).Reverse().ToList();
        }
    }
}

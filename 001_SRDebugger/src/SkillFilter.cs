/*
 * Static helpers that filter, order and look up SkillDM lists. A skill may have a parent and
 * children, and its Level is nullable. The filters, SortByRank and SortByName return new lists,
 * while SortBySkills and SortByCategories reorder the list they are given. SortByCategories builds
 * one group per parent and orders each group's children through SortBySkills before flattening the
 * groups back into the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class SkillFilter
{
	/// <summary>
	/// A skill counts as available when it has no parent or its parent has a level.
	/// </summary>
	public static List<SkillDM> FindAvailable(List<SkillDM> skills)
	{
		return skills.FindAll(obj => { return obj.parent == null || obj.parent.Level.HasValue; });
	}

	public static List<SkillDM> FindPosessed(List<SkillDM> skills)
	{
		return skills.FindAll(obj => { return obj.Level.HasValue; });
	}

	public static List<SkillDM> FindCategory(List<SkillDM> skills, string category)
	{
		var filteredSkills = skills.FindAll(obj => { return obj.Categories().Contains(category); });

		return filteredSkills;
	}

	public static List<SkillDM> SortByRank(List<SkillDM> skills, bool ascending = true)
	{
		if (ascending)
		{
			// OrderBy places null levels before any value. The descending form reverses the whole
			// ascending result, so skills with equal keys also come out in reverse of their input
			// order.
			return skills.OrderBy(obj => obj.Level).ToList();
		}
		else
		{
			return skills.OrderBy(obj => obj.Level).Reverse().ToList();
		}
	}

	/// <summary>
	/// Reorders the list in place. For any mode not handled below it logs an error and leaves the
	/// list untouched.
	/// </summary>
	public static void SortBySkills(List<SkillDM> skills, TableSortingMode inOrder)
	{
		var sortedSkills = new List<SkillDM>();
		switch (inOrder)
		{
			case TableSortingMode.ASC_SECOND:
				sortedSkills = skills.OrderBy(s => s.title).ToList();
				break;
			case TableSortingMode.ASC_THIRD:
				sortedSkills = skills.OrderBy(s => s.Level).ToList();
				break;
			case TableSortingMode.DESC_SECOND:
				sortedSkills = skills.OrderBy(s => s.title).Reverse().ToList();
				break;
			case TableSortingMode.DESC_THIRD:
				sortedSkills = skills.OrderBy(s => s.Level).Reverse().ToList();
				break;
			default: // DEFAULT_ORDER
				Log.Error("NOT_IMPLEMENTED sorting order: " + inOrder.ToString());
				return;
		}

		skills.Clear();
		skills.AddRange(sortedSkills);
	}

	/// <summary>
	/// Groups each top-level skill with its children, sorts the children by title and puts the
	/// parent first in its group. The groups are then ordered by parent title and written back into
	/// source. For example, parents B and A, with A's children z and y, give A, y, z, B; reversed,
	/// they give B, A, z, y.
	/// </summary>
	public static void SortByCategories(List<SkillDM> source, bool isReversed)
	{
		// 1. Find all parents
		// 2. Create list for each parent and their children (including above)
		var categories = new Dictionary<SkillDM, List<SkillDM>>();
		foreach (var s in source)
		{
			if (s.parent == null)
			{
                categories.Add(s, new List<SkillDM>());
			}
		}
		// 3. Sort remaining skills into the correct list
		var remaining = new List<SkillDM>(source);
		foreach (var parent in categories.Keys)
		{
			remaining.Remove(parent);
		}
        foreach (var r in remaining)
		{
			// Any exception while filing a child, such as a null parent used as a dictionary key,
			// is logged, and that skill is left out of the result.
			try
			{
				if (!categories.ContainsKey(r.parent))
				{
					// A parent that is not itself in the source list still gets a group, so it
					// appears in the output ahead of its children.
					categories.Add(r.parent, new List<SkillDM>());
				}
				categories[r.parent].Add(r);
            }
			catch (Exception)
			{
				System.Console.Out.WriteLine("Ummm.");
				Debug.Log("Broken skill: " + r);
			}
		}
		// 4. sort by name each category
		var sortName = isReversed ? TableSortingMode.DESC_SECOND : TableSortingMode.ASC_SECOND;
		foreach (var cat in categories)
		{
			SortBySkills(cat.Value, sortName);
			// re-append parent to front.
            cat.Value.Insert(0, cat.Key);
		}
		// 5. sort category lists by parent's names
        var parentList = new List<List<SkillDM>>();
        // Each group holds its parent at index 0, so this orders the groups by parent title.
        parentList = categories.Values.OrderBy(s => s[0].title).ToList();
		if (isReversed)
		{
			parentList.Reverse();
		}

		source.Clear();
        for (int i = 0; i < parentList.Count; ++i)
		{ 
			source.AddRange(parentList[i]);
		}
	}

	static int CategoryValue(SkillDM categoryParent)
	{
		var val = categoryParent.Level.HasValue ? categoryParent.Level.Value * 10 : 0;
		foreach (var skill in categoryParent.children)
		{
			if (skill.Level.HasValue)
			{
				val += skill.Level.Value;
			}
		}

		return val;
	}

	public static List<SkillDM> SortByName(List<SkillDM> skills, bool ascending = true)
	{
		if (ascending)
		{
			return skills.OrderBy(obj => obj.title).ToList();
		}
		else
		{
			return skills.OrderBy(obj => obj.title).Reverse().ToList();
		}
	}

	/// <summary>
	/// Returns the best match by title. Top-level skills match ignoring case, and a higher level
	/// replaces the current match. Children match by exact title only. A matching child under an
	/// unlevelled parent always replaces the current match. Under a levelled parent, the child wins
	/// when its level is at least the parent's and the current match's; otherwise the parent can
	/// win if its level beats the current match. Comparisons involving a null Level are false.
	/// </summary>
	public static SkillDM FindByName(List<SkillDM> skills, string skillName)
	{
		SkillDM match = null;
		foreach (var s in skills)
		{
			if (s.title.ToLowerInvariant().Equals(skillName.ToLowerInvariant()))
			{
				if (match == null || s.Level > match.Level)
				{
					match = s;
                }
			}

			var children = s.children;

			if (children == null)
			{
				continue;
			}
			
			foreach (var ss in children)
			{
				if (ss.title == skillName)
				{
					if (s.Level == null)
					{
						match = ss;
					}
					else
					{
						if (ss.Level >= s.Level)
						{
							if (match == null || ss.Level >= match.Level)
							{
								match = ss;
								continue;
							}
						}

						if (match != null && !(s.Level > match.Level))
						{
							continue;
						}
						match = s;
					}
				}
			}
		}

		return match;
	}

	public enum SortOrder
	{
		ASCENDING_NAME = 0,
		DESCENDING_NAME,
		ASCENDING_VALUE,
		DESCENDING_VALUE,
	}

}

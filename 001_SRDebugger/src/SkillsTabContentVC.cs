/*
 * Tab content that the tab bar identifies as SKILLS.
 */
using UnityEngine;

public class SkillsTabContentVC : TabContentVC
{
    public override Tabs tab { get { return Tabs.SKILLS; } }

    [SerializeField] private SkillsListingVC _listing;
}

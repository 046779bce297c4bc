/*
 * Tab content that the tab bar identifies as WEAPONS.
 */
using UnityEngine;

public class WeaponsTabContentVC : TabContentVC
{
    public override Tabs tab { get { return Tabs.WEAPONS; } }
}

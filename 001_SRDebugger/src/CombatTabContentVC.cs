/*
 * Combat tab content reporting Tabs.COMBAT; each time it is enabled, it also activates the combat
 * panel's GameObject.
 */
using UnityEngine;

public class CombatTabContentVC : TabContentVC
{
    [SerializeField] CharacterTabBarVC _tabBar;

    [SerializeField] CombatPanelVC _combat;

    public override Tabs tab { get { return Tabs.COMBAT; } }

    protected override void OnEnable()
    {
        base.OnEnable();
        _combat.gameObject.SetActive(true);
    }
}

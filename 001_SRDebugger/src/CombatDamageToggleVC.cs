/*
 * Holds the damage mode a mode toggle stands for, read by CombatDamagePanelVC.OnModeBtns.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatDamageToggleVC : MonoBehaviour
{
	public CombatDamageMode Type;
}

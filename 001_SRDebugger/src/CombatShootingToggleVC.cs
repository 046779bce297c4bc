/*
 * Holds the shooting mode a toggle selects.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatShootingToggleVC : MonoBehaviour
{
	public CombatShootingMode Mode;
}

/*
 * Component tagging a UI object with the healing mode it represents.
 */
using UnityEngine;

public class HealingToggleVC : MonoBehaviour
{
    public HealingMode Mode;
}

/*
 * Healing panel behaviour exposing an OnExitBtn handler for its exit button.
 */
using UnityEngine;

public class HealingPanelVC : MonoBehaviour
{
    public void OnExitBtn()
    {
    }
}

/*
 * Tags a toggle with the ContactType it stands for.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactTypeToggleVC : MonoBehaviour
{
    public ContactType Type;
}

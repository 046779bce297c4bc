/*
 * Holds two inspector-assigned images, Toggle and Ring, for other code to use.
 */
using UnityEngine;
using UnityEngine.UI;

public class RingToggleVC : MonoBehaviour {
	public Image Toggle, Ring;
}

using UnityEngine;

/// <summary>
/// Delete confirmation.
/// </summary>
public class DeleteConfirmation : MonoBehaviour
{
	public GameObject confirmationWindow;

	/// <summary>
	/// Toggles the window.
	/// </summary>
	public void ToggleWindow()
	{
		// Flips the window's own active flag without looking at its parents' state.
		confirmationWindow.SetActive(!confirmationWindow.activeSelf);
	}
}

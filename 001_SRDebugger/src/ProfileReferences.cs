/*
 * Maps the login and character selection screen IDs to their scene objects for the navigation
 * system. Assigning by key replaces any earlier entry with the same ID.
 */
using UnityEngine;
using TorbeLio.NavigationStack;

public class ProfileReferences : NavigationReferences
{
	[SerializeField] private LoginScreen _loginScreen;
	[SerializeField] private CharacterSelectionScreen _characterSelectionScreen;

	protected override void AddScreens()
    {
		_screens[ScreenID.Login] = _loginScreen;
		_screens[ScreenID.CharacterSelection] = _characterSelectionScreen;
    }
}

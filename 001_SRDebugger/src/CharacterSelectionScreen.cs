/*
 * Empty NavigationScreen subclass that gives character selection its own screen type.
 */
using UnityEngine;

using TorbeLio.NavigationStack;

public class CharacterSelectionScreen : NavigationScreen
{
}

/*
 * Picks a colour-scheme state from the button's interaction state; Unity's own Button transition
 * is switched off so it doesn't draw over that scheme.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class ColoredButton : ColoredSelectable
{
	void Awake()
	{
		Button btn = GetComponent<Button>();
		btn.transition = Selectable.Transition.None;
	}

	/// <summary>
	/// Press outranks hover: pressed gives HIGHLIGHTED, hover alone gives ON, neither gives OFF,
	/// and a non-interactable button is DISABLED whatever the pointer does.
	/// </summary>
	protected override SelectableColorScheme.SelectableState ActualState()
    {
		return this.Self.IsInteractable()
		    ? (IsPressed 
            ? SelectableColorScheme.SelectableState.HIGHLIGHTED 
            : (IsPointerOver 
                ? SelectableColorScheme.SelectableState.ON
			    : SelectableColorScheme.SelectableState.OFF
                ))
			: SelectableColorScheme.SelectableState.DISABLED;
    }		
}

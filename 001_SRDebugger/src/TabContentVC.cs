/*
 * Abstract tab page that reports which tab it shows and holds a PanelTransition for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TabContentVC : UpdatableVC {
	public abstract Tabs tab { get; }

	#region Fields
	protected PanelTransition _transition;
	#endregion
}

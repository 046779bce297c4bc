/*
 * Opens the career editor modal for a given term, or for a new one when passed null, and has the
 * listing refresh when the editor closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CareerTabContentVC : TabContentVC
{
	[SerializeField]
	CareerListingVC _listing;

	public override Tabs tab
	{
		get{ return Tabs.CAREER; }
	}

	public void ShowEditor(TermDM data)
	{
		Action<ModalWindow> setup = (window) =>
		{
			var winCasted = (CareerEditorModalWindow)window;
			winCasted.Setup(data, _listing.OnEditorClosed);
		};
		NavManager.ShowModalWindow(ModalID.EDIT_CAREER, setup);
	}
}

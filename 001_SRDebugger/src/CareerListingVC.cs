/*
 * Lists a character's career terms in a table that packs up to nine terms into each cell, keeps
 * one selected term, and shows its outcomes, events and notes in three truncated text fields.
 * UpdateView reloads the terms from the data model, then refreshes the table, the description and
 * the edit and delete buttons. Row selection and deletion go back through the same refresh. Adding
 * and editing open the tab content's editor, which calls OnEditorClosed to refresh when it closes.
 */
using System;
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CareerListingVC : ListingBaseVC
{
	[SerializeField]
	CareerTabContentVC _tabContent;

	[SerializeField]
	Button _addBtn;

	[SerializeField]
	Button _editBtn;

	[SerializeField]
	Button _deleteBtn;

	[SerializeField]
	TextWithEllipsis _outcomesDescription;

	[SerializeField]
	TextWithEllipsis _eventsDescription;

	[SerializeField]
	TextWithEllipsis _notesDescription;

	List<TermDM> _terms;

	private TermDM _selectedTerm;

	public override void UpdateView()
	{
		base.UpdateView();

		_terms = DataModel.Character.Terms();

		table.ReloadData();
		UpdateDescription();
		UpdateRowControls();
		columnSwitcher.UpdateSwitches();
	}

	protected override void UpdateDescription()
	{
		if (_selectedTerm == null)
		{
			_outcomesDescription.SetText("–");
			_eventsDescription.SetText("–");
			_notesDescription.SetText("–");
			return;
		}

		_outcomesDescription.SetText(_selectedTerm.OutcomesAsText());
		_eventsDescription.SetText(_selectedTerm.EventsAsText());
		_notesDescription.SetText(_selectedTerm.Notes);
	}

	public override void Unselect()
	{
		_selectedTerm = null;
	}


	private void UpdateRowControls()
	{
		_editBtn.gameObject.SetActive(_selectedTerm != null);
		_deleteBtn.gameObject.SetActive(_selectedTerm != null);
	}

	// TableVCDelegate methods

	public override int NumberOfSectionsForTable(TableVC table)
	{
		// Each table cell holds up to nine term rows, so 19 terms give ceil(19 / 9) = 3 sections,
		// and an empty list gives 0.
		var count = Mathf.CeilToInt(_terms.Count / 9.0f);
		return count;
	}

	protected override TableCellVC SetupCell(TableCellVC cell, int index)
	{
		var cellCasted = (CareerTableCellVC)cell;

		var tableRows = new List<TermDM>();
		for (var i = 0; i < 9; ++i)
		{
			// Maps row i of a cell onto the flat term list: cell 2, row 3 reads term 21. The last
			// cell stops early when the list runs out.
			var dataIndex = i + (index * 9);
			if (dataIndex >= _terms.Count)
			{
				break;
			}

			var term = _terms[dataIndex];
			tableRows.Add(term);
		}

		var selectedIndex = tableRows.IndexOf(_selectedTerm);
		cellCasted.Setup(_tableRowsGroup, OnRowWasSelected, tableRows, selectedIndex);

		return cellCasted;
	}

	public override void OnRowWasSelected(SegmentedTableCellSubcellVC row)
	{
		var casted = (CareerTableCellRowVC)row;
		_selectedTerm	= casted != null ? casted.Term : null;

		UpdateDescription();
		UpdateRowControls();
	}

	// TERM DESCRIPTON
	public void OnFullDescriptionBtn(TextWithEllipsis sender)
	{
		if (_selectedTerm != null)
		{
			var desc = string.Empty;

			if (sender == _outcomesDescription)
			{
				desc = _selectedTerm.OutcomesAsText();
			}
			else if (sender == _eventsDescription)
			{
				desc = _selectedTerm.EventsAsText();
			}
			else if (sender == _notesDescription)
			{
				desc = _selectedTerm.Notes;
			}

			Action<ModalWindow> setup = (window) =>
			{
				var winCasted = (DescriptionModalWindow)window;
				winCasted.Setup(_selectedTerm.Name, desc);
			};
			NavManager.ShowModalWindow(ModalID.DESCRIPTION, setup);
		}
	}

	public void OnAddBtn()
	{
		_tabContent.ShowEditor(null);
	}

	public void OnEditBtn()
	{
		if (_selectedTerm != null)
		{
			_tabContent.ShowEditor(_selectedTerm);
		}
	}

	public void OnDeleteBtn()
	{
		if (_selectedTerm != null)
		{
			DataModel.Character.RemoveTerm(_selectedTerm);
			// Clearing the selection before UpdateView makes the description and row controls show
			// the empty state instead of the removed term.
			Unselect();
		}

		UpdateView();
	}

	public void OnEditorClosed()
	{
		UpdateView();
	}
}

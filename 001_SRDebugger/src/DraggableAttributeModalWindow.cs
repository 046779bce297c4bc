using UnityEngine;

/// <summary>
/// Modal that takes attributes dragged from the sheet's attribute list: while it is open the list
/// is drawn above it so its rows can be picked up; closing puts the list back and ends dragging.
/// </summary>
public class DraggableAttributeModalWindow : ModalWindowInstant
{
	private AttributeListVC _draggableList;
	private Canvas _listCanvas;
	private bool _listCanvasAdded, _oldOverrideSorting;
	private int _oldSortingOrder;

	protected void SetupAttributeList(AttributeListVC attributeList)
	{
		if (_draggableList == attributeList) return;
		_draggableList = attributeList;
		_listCanvas = attributeList.GetComponent<Canvas>();
		_listCanvasAdded = _listCanvas == null;
		if (_listCanvasAdded)
		{
			_listCanvas = attributeList.gameObject.AddComponent<Canvas>();
		}
		_oldOverrideSorting = _listCanvas.overrideSorting;
		_oldSortingOrder = _listCanvas.sortingOrder;
		Canvas windowCanvas = GetComponentInParent<Canvas>();
		_listCanvas.overrideSorting = true;
		_listCanvas.sortingOrder = (windowCanvas != null ? windowCanvas.sortingOrder : 0) + 1;
	}

	public override void CloseWindow()
	{
		if (_draggableList != null)
		{
			_draggableList.EnableDraggableAttributes(false);
			if (_listCanvasAdded)
			{
				Destroy(_listCanvas);
			}
			else
			{
				_listCanvas.overrideSorting = _oldOverrideSorting;
				_listCanvas.sortingOrder = _oldSortingOrder;
			}
			_draggableList = null;
		}
		base.CloseWindow();
	}
}
